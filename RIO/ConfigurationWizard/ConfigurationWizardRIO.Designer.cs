using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard
{
	/// <summary>
	/// PCM600 Configuration Wizard for the RIO.
	/// </summary>
	public partial class ConfigurationWizardRIO : Crownwood.DotNetMagic.Forms.WizardDialog, DRAVEVIO.PCM.PCMConfigurationWizard.IPCMConfigurationWizard, DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.IProgressReportingDispatcher
	{
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager("DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard.Dyn_WizardUITexts", System.Reflection.Assembly.GetExecutingAssembly());
			this.onlineOfflinePage = new Crownwood.DotNetMagic.Controls.WizardPage();
			this.label1 = new System.Windows.Forms.Label();
			this.configurationModeGroupBox = new System.Windows.Forms.GroupBox();
			this.offlineRadioButton = new System.Windows.Forms.RadioButton();
			this.onlineRadioButton = new System.Windows.Forms.RadioButton();
			this.orderCodePage = new Crownwood.DotNetMagic.Controls.WizardPage();
			this.grpOrdNumFields = new System.Windows.Forms.GroupBox();
			this.tbpComposition = new System.Windows.Forms.TableLayoutPanel();
			this.cmbSWPosition10 = new System.Windows.Forms.ComboBox();
			this.cmsEmpty = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.cmbSWPosition3 = new System.Windows.Forms.ComboBox();
			this.cmbSWPosition9 = new System.Windows.Forms.ComboBox();
			this.cmbSWPosition4 = new System.Windows.Forms.ComboBox();
			this.cmbSWPosition8 = new System.Windows.Forms.ComboBox();
			this.cmbSWPosition5 = new System.Windows.Forms.ComboBox();
			this.cmbSWPosition7 = new System.Windows.Forms.ComboBox();
			this.cmbSWPosition6 = new System.Windows.Forms.ComboBox();
			this.cmbSWPosition2 = new System.Windows.Forms.ComboBox();
			this.cmbSWPosition1 = new System.Windows.Forms.ComboBox();
			this.cmbSWComMod = new System.Windows.Forms.ComboBox();
			this.lblConfiguredChannel = new System.Windows.Forms.Label();
			this.lblSWVersion = new System.Windows.Forms.Label();
			this.lblModuleType = new System.Windows.Forms.Label();
			this.cmbSWPowerSupply1 = new System.Windows.Forms.ComboBox();
			this.lblHWVersion = new System.Windows.Forms.Label();
			this.lblPowerSupply1 = new System.Windows.Forms.Label();
			this.cmbHWPowerSupply1 = new System.Windows.Forms.ComboBox();
			this.lblComMod = new System.Windows.Forms.Label();
			this.cmbComMod = new System.Windows.Forms.ComboBox();
			this.cmbHWPosition10 = new System.Windows.Forms.ComboBox();
			this.cmbHWPosition3 = new System.Windows.Forms.ComboBox();
			this.cmbHWPosition9 = new System.Windows.Forms.ComboBox();
			this.cmbHWPosition4 = new System.Windows.Forms.ComboBox();
			this.cmbHWPosition8 = new System.Windows.Forms.ComboBox();
			this.cmbHWPosition5 = new System.Windows.Forms.ComboBox();
			this.cmbHWPosition7 = new System.Windows.Forms.ComboBox();
			this.cmbHWPosition6 = new System.Windows.Forms.ComboBox();
			this.cmbHWPosition2 = new System.Windows.Forms.ComboBox();
			this.cmbHWPosition1 = new System.Windows.Forms.ComboBox();
			this.lblPosition1 = new System.Windows.Forms.Label();
			this.lblPosition2 = new System.Windows.Forms.Label();
			this.lblPosition3 = new System.Windows.Forms.Label();
			this.lblPosition4 = new System.Windows.Forms.Label();
			this.lblPosition5 = new System.Windows.Forms.Label();
			this.lblPosition6 = new System.Windows.Forms.Label();
			this.lblPosition7 = new System.Windows.Forms.Label();
			this.lblPosition8 = new System.Windows.Forms.Label();
			this.lblPosition9 = new System.Windows.Forms.Label();
			this.cmbPosition10 = new System.Windows.Forms.ComboBox();
			this.cmbPosition3 = new System.Windows.Forms.ComboBox();
			this.cmbPosition9 = new System.Windows.Forms.ComboBox();
			this.cmbPosition4 = new System.Windows.Forms.ComboBox();
			this.cmbPosition8 = new System.Windows.Forms.ComboBox();
			this.cmbPosition5 = new System.Windows.Forms.ComboBox();
			this.cmbPosition7 = new System.Windows.Forms.ComboBox();
			this.cmbPosition6 = new System.Windows.Forms.ComboBox();
			this.cmbPosition2 = new System.Windows.Forms.ComboBox();
			this.cmbPosition1 = new System.Windows.Forms.ComboBox();
			this.lblPosition10 = new System.Windows.Forms.Label();
			this.cmbPowerSupply1 = new System.Windows.Forms.ComboBox();
			this.cmbHWComMod = new System.Windows.Forms.ComboBox();
			this.cmbPowerSupply2 = new System.Windows.Forms.ComboBox();
			this.cmbHWPowerSupply2 = new System.Windows.Forms.ComboBox();
			this.cmbSWPowerSupply2 = new System.Windows.Forms.ComboBox();
			this.lblPowerSupply2 = new System.Windows.Forms.Label();
			this.btnOrderCodeGenerate = new System.Windows.Forms.Button();
			this.btnGenerate = new System.Windows.Forms.Button();
			this.generateConfPage = new Crownwood.DotNetMagic.Controls.WizardPage();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.adFileNameTextBox = new System.Windows.Forms.TextBox();
			this.radioButton2 = new System.Windows.Forms.RadioButton();
			this.radioButton1 = new System.Windows.Forms.RadioButton();
			this.generateButton = new System.Windows.Forms.Button();
			this.generateLabel = new System.Windows.Forms.Label();
			this.finishPage = new Crownwood.DotNetMagic.Controls.WizardPage();
			this.label2 = new System.Windows.Forms.Label();
			this.lblIedType = new System.Windows.Forms.Label();
			this.lblIedVersion = new System.Windows.Forms.Label();
			this.lblIpAddress = new System.Windows.Forms.Label();
			this.lblOrderNumber = new System.Windows.Forms.Label();
			this.txtIedType = new WTextBox();
			this.txtIedVersion = new WTextBox();
			this.txtIpAddress = new WTextBox();
			this.txtOrderNumber = new WTextBox();
			this.EditionSelectionPage = new Crownwood.DotNetMagic.Controls.WizardPage();
			this.lblEdition2 = new System.Windows.Forms.Label();
			this.lblEdition2Note = new System.Windows.Forms.Label();
			this.cmbEdition2 = new System.Windows.Forms.ComboBox();
			this.testCommunicationPage = new Crownwood.DotNetMagic.Controls.WizardPage();
			this.testResultLabel = new System.Windows.Forms.Label();
			this.testCommLabel = new System.Windows.Forms.Label();
			this.testCommButton = new System.Windows.Forms.Button();
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.adOpenFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.printPreviewDialog1 = new System.Windows.Forms.PrintPreviewDialog();
			this.onlineOfflinePage.SuspendLayout();
			this.configurationModeGroupBox.SuspendLayout();
			this.orderCodePage.SuspendLayout();
			this.grpOrdNumFields.SuspendLayout();
			this.tbpComposition.SuspendLayout();
			this.generateConfPage.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.finishPage.SuspendLayout();
			this.EditionSelectionPage.SuspendLayout();
			this.testCommunicationPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// wizardControl
			// 
			this.wizardControl.HeaderPanel.BackColor = System.Drawing.SystemColors.Window;
			this.wizardControl.HeaderPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.wizardControl.HeaderPanel.Location = new System.Drawing.Point(0, 0);
			this.wizardControl.HeaderPanel.Name = "_panelTop";
			this.wizardControl.HeaderPanel.Size = new System.Drawing.Size(513, 34);
			this.wizardControl.HeaderPanel.TabIndex = 1;
			this.helpProvider1.SetHelpNavigator(this.wizardControl, System.Windows.Forms.HelpNavigator.Topic);
			this.wizardControl.SelectedIndex = 0;
			this.helpProvider1.SetShowHelp(this.wizardControl, true);
			this.wizardControl.Size = new System.Drawing.Size(513, 543);
			this.wizardControl.Title = Dyn_WizardUITexts.RIO600ConfigurationWizard;
			this.wizardControl.TrailerPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.wizardControl.TrailerPanel.Location = new System.Drawing.Point(0, 482);
			this.wizardControl.TrailerPanel.Name = "_panelBottom";
			this.wizardControl.TrailerPanel.Size = new System.Drawing.Size(513, 61);
			this.wizardControl.TrailerPanel.TabIndex = 2;
			this.wizardControl.WizardPages.AddRange(new Crownwood.DotNetMagic.Controls.WizardPage[] {
            this.orderCodePage,
            this.finishPage,
            this.onlineOfflinePage,
            this.generateConfPage,
            this.testCommunicationPage});
			// 
			// onlineOfflinePage
			// 
			this.onlineOfflinePage.CaptionTitle = Dyn_WizardUITexts.ConfigurationModeSelectionPage;
			this.onlineOfflinePage.Controls.Add(this.label1);
			this.onlineOfflinePage.Controls.Add(this.configurationModeGroupBox);
			this.onlineOfflinePage.FullPage = false;
			this.helpProvider1.SetHelpKeyword(this.onlineOfflinePage, "DRAVEVIO.PCM.RIO.SelectingOnlineOrOfflineMode.html");
			this.helpProvider1.SetHelpNavigator(this.onlineOfflinePage, System.Windows.Forms.HelpNavigator.Topic);
			this.onlineOfflinePage.InactiveBackColor = System.Drawing.Color.Empty;
			this.onlineOfflinePage.InactiveTextBackColor = System.Drawing.Color.Empty;
			this.onlineOfflinePage.InactiveTextColor = System.Drawing.Color.Empty;
			this.onlineOfflinePage.Location = new System.Drawing.Point(0, 0);
			this.onlineOfflinePage.Name = "OnlineOfflinePage";
			this.onlineOfflinePage.SelectBackColor = System.Drawing.Color.Empty;
			this.onlineOfflinePage.Selected = false;
			this.onlineOfflinePage.SelectTextBackColor = System.Drawing.Color.Empty;
			this.onlineOfflinePage.SelectTextColor = System.Drawing.Color.Empty;
			this.helpProvider1.SetShowHelp(this.onlineOfflinePage, true);
			this.onlineOfflinePage.Size = new System.Drawing.Size(513, 448);
			this.onlineOfflinePage.SubTitle = resourceManager.GetString("OnlineOfflinePage.SubTitle");
			this.onlineOfflinePage.TabIndex = 0;
			this.onlineOfflinePage.Title = resourceManager.GetString("OnlineOfflinePage.Title");
			this.onlineOfflinePage.ToolTip = "Page";
			this.onlineOfflinePage.Visible = false;
			this.onlineOfflinePage.Enter += new System.EventHandler(this.OnlineOfflinePage_Enter);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(10, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(412, 190);
			this.label1.TabIndex = 0;
			this.label1.Text = resourceManager.GetString("label1.Text");
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// configurationModeGroupBox
			// 
			this.configurationModeGroupBox.Controls.Add(this.offlineRadioButton);
			this.configurationModeGroupBox.Controls.Add(this.onlineRadioButton);
			this.configurationModeGroupBox.Location = new System.Drawing.Point(8, 200);
			this.configurationModeGroupBox.Name = "ConfigurationModeGroupBox";
			this.configurationModeGroupBox.Size = new System.Drawing.Size(405, 88);
			this.configurationModeGroupBox.TabIndex = 0;
			this.configurationModeGroupBox.TabStop = false;
			this.configurationModeGroupBox.Text = "Configuration mode";
			// 
			// OfflineRadioButton
			// 
			this.offlineRadioButton.Checked = true;
			this.helpProvider1.SetHelpKeyword(this.offlineRadioButton, "DRAVEVIO.PCM.RIO.SelectingOnlineOrOfflineMode.html");
			this.helpProvider1.SetHelpNavigator(this.offlineRadioButton, System.Windows.Forms.HelpNavigator.Topic);
			this.offlineRadioButton.Location = new System.Drawing.Point(8, 56);
			this.offlineRadioButton.Name = "OfflineRadioButton";
			this.helpProvider1.SetShowHelp(this.offlineRadioButton, true);
			this.offlineRadioButton.Size = new System.Drawing.Size(144, 24);
			this.offlineRadioButton.TabIndex = 0;
			this.offlineRadioButton.TabStop = true;
			this.offlineRadioButton.Text = resourceManager.GetString("OfflineRadioButton.Text");
			this.offlineRadioButton.CheckedChanged += new System.EventHandler(this.OfflineRadioButton_CheckedChanged);
			// 
			// OnlineRadioButton
			// 
			this.helpProvider1.SetHelpKeyword(this.onlineRadioButton, "DRAVEVIO.PCM.RIO.SelectingOnlineOrOfflineMode.html");
			this.helpProvider1.SetHelpNavigator(this.onlineRadioButton, System.Windows.Forms.HelpNavigator.Topic);
			this.onlineRadioButton.Location = new System.Drawing.Point(8, 24);
			this.onlineRadioButton.Name = "OnlineRadioButton";
			this.helpProvider1.SetShowHelp(this.onlineRadioButton, true);
			this.onlineRadioButton.Size = new System.Drawing.Size(144, 24);
			this.onlineRadioButton.TabIndex = 0;
			this.onlineRadioButton.Text = resourceManager.GetString("OnlineRadioButton.Text");
			this.onlineRadioButton.CheckedChanged += new System.EventHandler(this.OnlineRadioButton_CheckedChanged);
			// 
			// orderCodePage
			// 
			this.orderCodePage.CaptionTitle = resourceManager.GetString("OrderCodePage.CaptionTitle_Sel");
			this.orderCodePage.Controls.Add(this.grpOrdNumFields);
			this.orderCodePage.FullPage = false;
			this.helpProvider1.SetHelpNavigator(this.orderCodePage, System.Windows.Forms.HelpNavigator.Topic);
			this.orderCodePage.InactiveBackColor = System.Drawing.Color.Empty;
			this.orderCodePage.InactiveTextBackColor = System.Drawing.Color.Empty;
			this.orderCodePage.InactiveTextColor = System.Drawing.Color.Empty;
			this.orderCodePage.Location = new System.Drawing.Point(0, 0);
			this.orderCodePage.Name = "OrderCodePage";
			this.orderCodePage.Enter += new System.EventHandler(this.OrderCodePage_Enter);
			this.orderCodePage.SelectBackColor = System.Drawing.Color.Empty;
			this.orderCodePage.SelectTextBackColor = System.Drawing.Color.Empty;
			this.orderCodePage.SelectTextColor = System.Drawing.Color.Empty;
			this.helpProvider1.SetShowHelp(this.orderCodePage, true);
			this.orderCodePage.Size = new System.Drawing.Size(513, 448);
			this.orderCodePage.SubTitle = resourceManager.GetString("OrderCodePage.SubTitle_Sel");
			this.orderCodePage.TabIndex = 0;
			this.orderCodePage.ToolTip = "Page";
			this.orderCodePage.Visible = false;
			// 
			// grpOrdNumFields
			// 
			this.grpOrdNumFields.Controls.Add(this.tbpComposition);
			this.grpOrdNumFields.Location = new System.Drawing.Point(0, 1);
			this.grpOrdNumFields.Name = "grpOrdNumFields";
			this.grpOrdNumFields.Size = new System.Drawing.Size(511, 434);
			this.grpOrdNumFields.TabIndex = 0;
			this.grpOrdNumFields.TabStop = false;
			this.grpOrdNumFields.Text = resourceManager.GetString("grpOrdNumFields.Text");
			// 
			// tbpComposition
			// 
			this.tbpComposition.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right))));
			this.tbpComposition.AutoSize = true;
			this.tbpComposition.ColumnCount = 4;
			this.tbpComposition.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 29.57747F));
			this.tbpComposition.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 23.47418F));
			this.tbpComposition.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 23.47418F));
			this.tbpComposition.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 23.47418F));
			this.tbpComposition.Controls.Add(this.cmbSWPosition10, 3, 13);
			this.tbpComposition.Controls.Add(this.cmbSWPosition3, 3, 6);
			this.tbpComposition.Controls.Add(this.cmbSWPosition9, 3, 12);
			this.tbpComposition.Controls.Add(this.cmbSWPosition4, 3, 7);
			this.tbpComposition.Controls.Add(this.cmbSWPosition8, 3, 11);
			this.tbpComposition.Controls.Add(this.cmbSWPosition5, 3, 8);
			this.tbpComposition.Controls.Add(this.cmbSWPosition7, 3, 10);
			this.tbpComposition.Controls.Add(this.cmbSWPosition6, 3, 9);
			this.tbpComposition.Controls.Add(this.cmbSWPosition2, 3, 5);
			this.tbpComposition.Controls.Add(this.cmbSWPosition1, 3, 4);
			this.tbpComposition.Controls.Add(this.cmbSWComMod, 3, 3);
			this.tbpComposition.Controls.Add(this.lblConfiguredChannel, 0, 14);
			this.tbpComposition.Controls.Add(this.lblSWVersion, 3, 0);
			this.tbpComposition.Controls.Add(this.lblModuleType, 1, 0);
			this.tbpComposition.Controls.Add(this.cmbSWPowerSupply1, 3, 1);
			this.tbpComposition.Controls.Add(this.lblHWVersion, 2, 0);
			this.tbpComposition.Controls.Add(this.lblPowerSupply1, 0, 1);
			this.tbpComposition.Controls.Add(this.cmbHWPowerSupply1, 2, 1);
			this.tbpComposition.Controls.Add(this.lblComMod, 0, 3);
			this.tbpComposition.Controls.Add(this.cmbComMod, 1, 3);
			this.tbpComposition.Controls.Add(this.cmbHWPosition10, 2, 13);
			this.tbpComposition.Controls.Add(this.cmbHWPosition3, 2, 6);
			this.tbpComposition.Controls.Add(this.cmbHWPosition9, 2, 12);
			this.tbpComposition.Controls.Add(this.cmbHWPosition4, 2, 7);
			this.tbpComposition.Controls.Add(this.cmbHWPosition8, 2, 11);
			this.tbpComposition.Controls.Add(this.cmbHWPosition5, 2, 8);
			this.tbpComposition.Controls.Add(this.cmbHWPosition7, 2, 10);
			this.tbpComposition.Controls.Add(this.cmbHWPosition6, 2, 9);
			this.tbpComposition.Controls.Add(this.cmbHWPosition2, 2, 5);
			this.tbpComposition.Controls.Add(this.cmbHWPosition1, 2, 4);
			this.tbpComposition.Controls.Add(this.lblPosition1, 0, 4);
			this.tbpComposition.Controls.Add(this.lblPosition2, 0, 5);
			this.tbpComposition.Controls.Add(this.lblPosition3, 0, 6);
			this.tbpComposition.Controls.Add(this.lblPosition4, 0, 7);
			this.tbpComposition.Controls.Add(this.lblPosition5, 0, 8);
			this.tbpComposition.Controls.Add(this.lblPosition6, 0, 9);
			this.tbpComposition.Controls.Add(this.lblPosition7, 0, 10);
			this.tbpComposition.Controls.Add(this.lblPosition8, 0, 11);
			this.tbpComposition.Controls.Add(this.lblPosition9, 0, 12);
			this.tbpComposition.Controls.Add(this.cmbPosition10, 1, 13);
			this.tbpComposition.Controls.Add(this.cmbPosition3, 1, 6);
			this.tbpComposition.Controls.Add(this.cmbPosition9, 1, 12);
			this.tbpComposition.Controls.Add(this.cmbPosition4, 1, 7);
			this.tbpComposition.Controls.Add(this.cmbPosition8, 1, 11);
			this.tbpComposition.Controls.Add(this.cmbPosition5, 1, 8);
			this.tbpComposition.Controls.Add(this.cmbPosition7, 1, 10);
			this.tbpComposition.Controls.Add(this.cmbPosition6, 1, 9);
			this.tbpComposition.Controls.Add(this.cmbPosition2, 1, 5);
			this.tbpComposition.Controls.Add(this.cmbPosition1, 1, 4);
			this.tbpComposition.Controls.Add(this.lblPosition10, 0, 13);
			this.tbpComposition.Controls.Add(this.cmbPowerSupply1, 1, 1);
			this.tbpComposition.Controls.Add(this.cmbHWComMod, 2, 3);
			this.tbpComposition.Controls.Add(this.cmbPowerSupply2, 1, 2);
			this.tbpComposition.Controls.Add(this.cmbHWPowerSupply2, 2, 2);
			this.tbpComposition.Controls.Add(this.cmbSWPowerSupply2, 3, 2);
			this.tbpComposition.Controls.Add(this.lblPowerSupply2, 0, 2);
			this.tbpComposition.Controls.Add(this.btnOrderCodeGenerate, 3, 14);
			this.tbpComposition.Location = new System.Drawing.Point(3, 19);
			this.tbpComposition.Name = "tbpComposition";
			this.tbpComposition.RowCount = 15;
			this.tbpComposition.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.666667F));
			this.tbpComposition.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.666667F));
			this.tbpComposition.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.666667F));
			this.tbpComposition.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.666667F));
			this.tbpComposition.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.666667F));
			this.tbpComposition.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.666667F));
			this.tbpComposition.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.666667F));
			this.tbpComposition.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.666667F));
			this.tbpComposition.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.666667F));
			this.tbpComposition.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.666667F));
			this.tbpComposition.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.666667F));
			this.tbpComposition.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.666667F));
			this.tbpComposition.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.666667F));
			this.tbpComposition.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.666667F));
			this.tbpComposition.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.666667F));
			this.tbpComposition.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tbpComposition.Size = new System.Drawing.Size(508, 412);
			this.tbpComposition.TabIndex = 37;
			// 
			// cmbSWPosition10
			// 
			this.cmbSWPosition10.ContextMenuStrip = this.cmsEmpty;
			this.cmbSWPosition10.FormattingEnabled = true;
			this.cmbSWPosition10.Location = new System.Drawing.Point(391, 354);
			this.cmbSWPosition10.Name = "cmbSWPosition10";
			this.cmbSWPosition10.Size = new System.Drawing.Size(106, 23);
			this.cmbSWPosition10.TabIndex = 39;
			this.cmbSWPosition10.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbSWPosition10.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbSWPosition10_KeyPress);
			// 
			// cmsEmpty
			// 
			this.cmsEmpty.Name = "cmsEmpty";
			this.cmsEmpty.Size = new System.Drawing.Size(61, 4);
			// 
			// cmbSWPosition3
			// 
			this.cmbSWPosition3.ContextMenuStrip = this.cmsEmpty;
			this.cmbSWPosition3.FormattingEnabled = true;
			this.cmbSWPosition3.Location = new System.Drawing.Point(391, 165);
			this.cmbSWPosition3.Name = "cmbSWPosition3";
			this.cmbSWPosition3.Size = new System.Drawing.Size(106, 23);
			this.cmbSWPosition3.TabIndex = 18;
			this.cmbSWPosition3.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbSWPosition3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbSWPosition3_KeyPress);
			// 
			// cmbSWPosition9
			// 
			this.cmbSWPosition9.ContextMenuStrip = this.cmsEmpty;
			this.cmbSWPosition9.FormattingEnabled = true;
			this.cmbSWPosition9.Location = new System.Drawing.Point(391, 327);
			this.cmbSWPosition9.Name = "cmbSWPosition9";
			this.cmbSWPosition9.Size = new System.Drawing.Size(106, 23);
			this.cmbSWPosition9.TabIndex = 36;
			this.cmbSWPosition9.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbSWPosition9.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbSWPosition9_KeyPress);
			// 
			// cmbSWPosition4
			// 
			this.cmbSWPosition4.ContextMenuStrip = this.cmsEmpty;
			this.cmbSWPosition4.FormattingEnabled = true;
			this.cmbSWPosition4.Location = new System.Drawing.Point(391, 192);
			this.cmbSWPosition4.Name = "cmbSWPosition4";
			this.cmbSWPosition4.Size = new System.Drawing.Size(106, 23);
			this.cmbSWPosition4.TabIndex = 21;
			this.cmbSWPosition4.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbSWPosition4.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbSWPosition4_KeyPress);
			// 
			// cmbSWPosition8
			// 
			this.cmbSWPosition8.ContextMenuStrip = this.cmsEmpty;
			this.cmbSWPosition8.FormattingEnabled = true;
			this.cmbSWPosition8.Location = new System.Drawing.Point(391, 300);
			this.cmbSWPosition8.Name = "cmbSWPosition8";
			this.cmbSWPosition8.Size = new System.Drawing.Size(106, 23);
			this.cmbSWPosition8.TabIndex = 33;
			this.cmbSWPosition8.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbSWPosition8.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbSWPosition8_KeyPress);
			// 
			// cmbSWPosition5
			// 
			this.cmbSWPosition5.ContextMenuStrip = this.cmsEmpty;
			this.cmbSWPosition5.FormattingEnabled = true;
			this.cmbSWPosition5.Location = new System.Drawing.Point(391, 219);
			this.cmbSWPosition5.Name = "cmbSWPosition5";
			this.cmbSWPosition5.Size = new System.Drawing.Size(106, 23);
			this.cmbSWPosition5.TabIndex = 24;
			this.cmbSWPosition5.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbSWPosition5.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbSWPosition5_KeyPress);
			// 
			// cmbSWPosition7
			// 
			this.cmbSWPosition7.ContextMenuStrip = this.cmsEmpty;
			this.cmbSWPosition7.FormattingEnabled = true;
			this.cmbSWPosition7.Location = new System.Drawing.Point(391, 273);
			this.cmbSWPosition7.Name = "cmbSWPosition7";
			this.cmbSWPosition7.Size = new System.Drawing.Size(106, 23);
			this.cmbSWPosition7.TabIndex = 30;
			this.cmbSWPosition7.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbSWPosition7.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbSWPosition7_KeyPress);
			// 
			// cmbSWPosition6
			// 
			this.cmbSWPosition6.ContextMenuStrip = this.cmsEmpty;
			this.cmbSWPosition6.FormattingEnabled = true;
			this.cmbSWPosition6.Location = new System.Drawing.Point(391, 246);
			this.cmbSWPosition6.Name = "cmbSWPosition6";
			this.cmbSWPosition6.Size = new System.Drawing.Size(106, 23);
			this.cmbSWPosition6.TabIndex = 27;
			this.cmbSWPosition6.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbSWPosition6.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbSWPosition6_KeyPress);
			// 
			// cmbSWPosition2
			// 
			this.cmbSWPosition2.ContextMenuStrip = this.cmsEmpty;
			this.cmbSWPosition2.FormattingEnabled = true;
			this.cmbSWPosition2.Location = new System.Drawing.Point(391, 138);
			this.cmbSWPosition2.Name = "cmbSWPosition2";
			this.cmbSWPosition2.Size = new System.Drawing.Size(106, 23);
			this.cmbSWPosition2.TabIndex = 15;
			this.cmbSWPosition2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbSWPosition2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbSWPosition2_KeyPress);
			// 
			// cmbSWPosition1
			// 
			this.cmbSWPosition1.ContextMenuStrip = this.cmsEmpty;
			this.cmbSWPosition1.FormattingEnabled = true;
			this.cmbSWPosition1.Location = new System.Drawing.Point(391, 111);
			this.cmbSWPosition1.Name = "cmbSWPosition1";
			this.cmbSWPosition1.Size = new System.Drawing.Size(106, 23);
			this.cmbSWPosition1.TabIndex = 12;
			this.cmbSWPosition1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbSWPosition1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbSWPosition1_KeyPress);
			// 
			// cmbSWComMod
			// 
			this.cmbSWComMod.ContextMenuStrip = this.cmsEmpty;
			this.cmbSWComMod.FormattingEnabled = true;
			this.cmbSWComMod.Location = new System.Drawing.Point(391, 84);
			this.cmbSWComMod.Name = "cmbSWComMod";
			this.cmbSWComMod.Size = new System.Drawing.Size(106, 23);
			this.cmbSWComMod.TabIndex = 9;
			this.cmbSWComMod.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbSWComMod.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbSWComMod_KeyPress);
			// 
			// lblConfiguredChannel
			// 
			this.lblConfiguredChannel.AutoSize = true;
			this.tbpComposition.SetColumnSpan(this.lblConfiguredChannel, 2);
			this.lblConfiguredChannel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblConfiguredChannel.Location = new System.Drawing.Point(3, 378);
			this.lblConfiguredChannel.Name = "lblConfiguredChannel";
			this.lblConfiguredChannel.Size = new System.Drawing.Size(263, 34);
			this.lblConfiguredChannel.TabIndex = 0;
			this.lblConfiguredChannel.Text = resourceManager.GetString("lblConfiguredChannel.Text");
			this.lblConfiguredChannel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblSWVersion
			// 
			this.lblSWVersion.AutoSize = true;
			this.lblSWVersion.Dock = System.Windows.Forms.DockStyle.Left;
			this.lblSWVersion.Location = new System.Drawing.Point(391, 0);
			this.lblSWVersion.Name = "lblSWVersion";
			this.lblSWVersion.Size = new System.Drawing.Size(90, 27);
			this.lblSWVersion.TabIndex = 0;
			this.lblSWVersion.Text = resourceManager.GetString("lbl_SWVersion.Text");
			this.lblSWVersion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblModuleType
			// 
			this.lblModuleType.AutoSize = true;
			this.lblModuleType.Dock = System.Windows.Forms.DockStyle.Left;
			this.lblModuleType.Location = new System.Drawing.Point(153, 0);
			this.lblModuleType.Name = "lblModuleType";
			this.lblModuleType.Size = new System.Drawing.Size(77, 27);
			this.lblModuleType.TabIndex = 0;
			this.lblModuleType.Text = resourceManager.GetString("lbl_SWVersion.Text");
			this.lblModuleType.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// cmbSWPowerSupply1
			// 
			this.cmbSWPowerSupply1.ContextMenuStrip = this.cmsEmpty;
			this.cmbSWPowerSupply1.FormattingEnabled = true;
			this.cmbSWPowerSupply1.Location = new System.Drawing.Point(391, 30);
			this.cmbSWPowerSupply1.Name = "cmbSWPowerSupply1";
			this.cmbSWPowerSupply1.Size = new System.Drawing.Size(106, 23);
			this.cmbSWPowerSupply1.TabIndex = 3;
			this.cmbSWPowerSupply1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbSWPowerSupply1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbSWPowerSupply_KeyPress);
			// 
			// lblHWVersion
			// 
			this.lblHWVersion.AutoSize = true;
			this.lblHWVersion.Dock = System.Windows.Forms.DockStyle.Left;
			this.lblHWVersion.Location = new System.Drawing.Point(272, 0);
			this.lblHWVersion.Name = "lblHWVersion";
			this.lblHWVersion.Size = new System.Drawing.Size(61, 27);
			this.lblHWVersion.TabIndex = 0;
			this.lblHWVersion.Text = "H/W Type";
			this.lblHWVersion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblPowerSupply1
			// 
			this.lblPowerSupply1.AutoSize = true;
			this.lblPowerSupply1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblPowerSupply1.Location = new System.Drawing.Point(3, 27);
			this.lblPowerSupply1.Name = "lblPowerSupply1";
			this.lblPowerSupply1.Size = new System.Drawing.Size(144, 27);
			this.lblPowerSupply1.TabIndex = 0;
			this.lblPowerSupply1.Text = resourceManager.GetString("lblPowerSupply1.Text");
			this.lblPowerSupply1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cmbHWPowerSupply1
			// 
			this.cmbHWPowerSupply1.ContextMenuStrip = this.cmsEmpty;
			this.cmbHWPowerSupply1.FormattingEnabled = true;
			this.cmbHWPowerSupply1.Location = new System.Drawing.Point(272, 30);
			this.cmbHWPowerSupply1.Name = "cmbHWPowerSupply1";
			this.cmbHWPowerSupply1.Size = new System.Drawing.Size(106, 23);
			this.cmbHWPowerSupply1.TabIndex = 2;
			this.cmbHWPowerSupply1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbHWPowerSupply1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbHWPowerSupply_KeyPress);
			// 
			// lblComMod
			// 
			this.lblComMod.AutoSize = true;
			this.lblComMod.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblComMod.Location = new System.Drawing.Point(3, 81);
			this.lblComMod.Name = "lblComMod";
			this.lblComMod.Size = new System.Drawing.Size(144, 27);
			this.lblComMod.TabIndex = 0;
			this.lblComMod.Text = resourceManager.GetString("lblComMod_Text");
			this.lblComMod.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cmbComMod
			// 
			this.cmbComMod.ContextMenuStrip = this.cmsEmpty;
			this.cmbComMod.FormattingEnabled = true;
			this.cmbComMod.Location = new System.Drawing.Point(153, 84);
			this.cmbComMod.Name = "cmbComMod";
			this.cmbComMod.Size = new System.Drawing.Size(105, 23);
			this.cmbComMod.TabIndex = 7;
			this.cmbComMod.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbComMod.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbComMod_KeyPress);
			// 
			// cmbHWPosition10
			// 
			this.cmbHWPosition10.ContextMenuStrip = this.cmsEmpty;
			this.cmbHWPosition10.FormattingEnabled = true;
			this.cmbHWPosition10.Location = new System.Drawing.Point(272, 354);
			this.cmbHWPosition10.Name = "cmbHWPosition10";
			this.cmbHWPosition10.Size = new System.Drawing.Size(106, 23);
			this.cmbHWPosition10.TabIndex = 38;
			this.cmbHWPosition10.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbHWPosition10.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbHWPosition10_KeyPress);
			// 
			// cmbHWPosition3
			// 
			this.cmbHWPosition3.ContextMenuStrip = this.cmsEmpty;
			this.cmbHWPosition3.FormattingEnabled = true;
			this.cmbHWPosition3.Location = new System.Drawing.Point(272, 165);
			this.cmbHWPosition3.Name = "cmbHWPosition3";
			this.cmbHWPosition3.Size = new System.Drawing.Size(106, 23);
			this.cmbHWPosition3.TabIndex = 17;
			this.cmbHWPosition3.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbHWPosition3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbHWPosition3_KeyPress);
			// 
			// cmbHWPosition9
			// 
			this.cmbHWPosition9.ContextMenuStrip = this.cmsEmpty;
			this.cmbHWPosition9.FormattingEnabled = true;
			this.cmbHWPosition9.Location = new System.Drawing.Point(272, 327);
			this.cmbHWPosition9.Name = "cmbHWPosition9";
			this.cmbHWPosition9.Size = new System.Drawing.Size(106, 23);
			this.cmbHWPosition9.TabIndex = 35;
			this.cmbHWPosition9.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbHWPosition9.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbHWPosition9_KeyPress);
			// 
			// cmbHWPosition4
			// 
			this.cmbHWPosition4.ContextMenuStrip = this.cmsEmpty;
			this.cmbHWPosition4.FormattingEnabled = true;
			this.cmbHWPosition4.Location = new System.Drawing.Point(272, 192);
			this.cmbHWPosition4.Name = "cmbHWPosition4";
			this.cmbHWPosition4.Size = new System.Drawing.Size(106, 23);
			this.cmbHWPosition4.TabIndex = 20;
			this.cmbHWPosition4.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbHWPosition4.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbHWPosition4_KeyPress);
			// 
			// cmbHWPosition8
			// 
			this.cmbHWPosition8.ContextMenuStrip = this.cmsEmpty;
			this.cmbHWPosition8.FormattingEnabled = true;
			this.cmbHWPosition8.Location = new System.Drawing.Point(272, 300);
			this.cmbHWPosition8.Name = "cmbHWPosition8";
			this.cmbHWPosition8.Size = new System.Drawing.Size(106, 23);
			this.cmbHWPosition8.TabIndex = 32;
			this.cmbHWPosition8.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbHWPosition8.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbHWPosition8_KeyPress);
			// 
			// cmbHWPosition5
			// 
			this.cmbHWPosition5.ContextMenuStrip = this.cmsEmpty;
			this.cmbHWPosition5.FormattingEnabled = true;
			this.cmbHWPosition5.Location = new System.Drawing.Point(272, 219);
			this.cmbHWPosition5.Name = "cmbHWPosition5";
			this.cmbHWPosition5.Size = new System.Drawing.Size(106, 23);
			this.cmbHWPosition5.TabIndex = 23;
			this.cmbHWPosition5.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbHWPosition5.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbHWPosition5_KeyPress);
			// 
			// cmbHWPosition7
			// 
			this.cmbHWPosition7.ContextMenuStrip = this.cmsEmpty;
			this.cmbHWPosition7.FormattingEnabled = true;
			this.cmbHWPosition7.Location = new System.Drawing.Point(272, 273);
			this.cmbHWPosition7.Name = "cmbHWPosition7";
			this.cmbHWPosition7.Size = new System.Drawing.Size(106, 23);
			this.cmbHWPosition7.TabIndex = 29;
			this.cmbHWPosition7.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbHWPosition7.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbHWPosition7_KeyPress);
			// 
			// cmbHWPosition6
			// 
			this.cmbHWPosition6.ContextMenuStrip = this.cmsEmpty;
			this.cmbHWPosition6.FormattingEnabled = true;
			this.cmbHWPosition6.Location = new System.Drawing.Point(272, 246);
			this.cmbHWPosition6.Name = "cmbHWPosition6";
			this.cmbHWPosition6.Size = new System.Drawing.Size(106, 23);
			this.cmbHWPosition6.TabIndex = 26;
			this.cmbHWPosition6.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbHWPosition6.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbHWPosition6_KeyPress);
			// 
			// cmbHWPosition2
			// 
			this.cmbHWPosition2.ContextMenuStrip = this.cmsEmpty;
			this.cmbHWPosition2.FormattingEnabled = true;
			this.cmbHWPosition2.Location = new System.Drawing.Point(272, 138);
			this.cmbHWPosition2.Name = "cmbHWPosition2";
			this.cmbHWPosition2.Size = new System.Drawing.Size(106, 23);
			this.cmbHWPosition2.TabIndex = 14;
			this.cmbHWPosition2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbHWPosition2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbHWPosition2_KeyPress);
			// 
			// cmbHWPosition1
			// 
			this.cmbHWPosition1.ContextMenuStrip = this.cmsEmpty;
			this.cmbHWPosition1.FormattingEnabled = true;
			this.cmbHWPosition1.Location = new System.Drawing.Point(272, 111);
			this.cmbHWPosition1.Name = "cmbHWPosition1";
			this.cmbHWPosition1.Size = new System.Drawing.Size(106, 23);
			this.cmbHWPosition1.TabIndex = 11;
			this.cmbHWPosition1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbHWPosition1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbHWPosition1_KeyPress);
			// 
			// lblPosition1
			// 
			this.lblPosition1.AutoSize = true;
			this.lblPosition1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblPosition1.Location = new System.Drawing.Point(3, 108);
			this.lblPosition1.Name = "lblPosition1";
			this.lblPosition1.Size = new System.Drawing.Size(144, 27);
			this.lblPosition1.TabIndex = 0;
			this.lblPosition1.Text = resourceManager.GetString("lblPosition1.Text");
			this.lblPosition1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblPosition2
			// 
			this.lblPosition2.AutoSize = true;
			this.lblPosition2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblPosition2.Location = new System.Drawing.Point(3, 135);
			this.lblPosition2.Name = "lblPosition2";
			this.lblPosition2.Size = new System.Drawing.Size(144, 27);
			this.lblPosition2.TabIndex = 0;
			this.lblPosition2.Text = resourceManager.GetString("lblPosition2.Text");
			this.lblPosition2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblPosition3
			// 
			this.lblPosition3.AutoSize = true;
			this.lblPosition3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblPosition3.Location = new System.Drawing.Point(3, 162);
			this.lblPosition3.Name = "lblPosition3";
			this.lblPosition3.Size = new System.Drawing.Size(144, 27);
			this.lblPosition3.TabIndex = 0;
			this.lblPosition3.Text = resourceManager.GetString("lblPosition3.Text");
			this.lblPosition3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblPosition4
			// 
			this.lblPosition4.AutoSize = true;
			this.lblPosition4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblPosition4.Location = new System.Drawing.Point(3, 189);
			this.lblPosition4.Name = "lblPosition4";
			this.lblPosition4.Size = new System.Drawing.Size(144, 27);
			this.lblPosition4.TabIndex = 0;
			this.lblPosition4.Text = resourceManager.GetString("lblPosition4.Text");
			this.lblPosition4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblPosition5
			// 
			this.lblPosition5.AutoSize = true;
			this.lblPosition5.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblPosition5.Location = new System.Drawing.Point(3, 216);
			this.lblPosition5.Name = "lblPosition5";
			this.lblPosition5.Size = new System.Drawing.Size(144, 27);
			this.lblPosition5.TabIndex = 0;
			this.lblPosition5.Text = resourceManager.GetString("lblPosition5.Text");
			this.lblPosition5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblPosition6
			// 
			this.lblPosition6.AutoSize = true;
			this.lblPosition6.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblPosition6.Location = new System.Drawing.Point(3, 243);
			this.lblPosition6.Name = "lblPosition6";
			this.lblPosition6.Size = new System.Drawing.Size(144, 27);
			this.lblPosition6.TabIndex = 0;
			this.lblPosition6.Text = resourceManager.GetString("lblPosition6.Text");
			this.lblPosition6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblPosition7
			// 
			this.lblPosition7.AutoSize = true;
			this.lblPosition7.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblPosition7.Location = new System.Drawing.Point(3, 270);
			this.lblPosition7.Name = "lblPosition7";
			this.lblPosition7.Size = new System.Drawing.Size(144, 27);
			this.lblPosition7.TabIndex = 0;
			this.lblPosition7.Text = resourceManager.GetString("lblPosition7.Text");
			this.lblPosition7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblPosition8
			// 
			this.lblPosition8.AutoSize = true;
			this.lblPosition8.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblPosition8.Location = new System.Drawing.Point(3, 297);
			this.lblPosition8.Name = "lblPosition8";
			this.lblPosition8.Size = new System.Drawing.Size(144, 27);
			this.lblPosition8.TabIndex = 0;
			this.lblPosition8.Text = resourceManager.GetString("lblPosition8.Text");
			this.lblPosition8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblPosition9
			// 
			this.lblPosition9.AutoSize = true;
			this.lblPosition9.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblPosition9.Location = new System.Drawing.Point(3, 324);
			this.lblPosition9.Name = "lblPosition9";
			this.lblPosition9.Size = new System.Drawing.Size(144, 27);
			this.lblPosition9.TabIndex = 0;
			this.lblPosition9.Text = resourceManager.GetString("lblPosition9.Text");
			this.lblPosition9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cmbPosition10
			// 
			this.cmbPosition10.ContextMenuStrip = this.cmsEmpty;
			this.cmbPosition10.FormattingEnabled = true;
			this.cmbPosition10.Location = new System.Drawing.Point(153, 354);
			this.cmbPosition10.Name = "cmbPosition10";
			this.cmbPosition10.Size = new System.Drawing.Size(105, 23);
			this.cmbPosition10.TabIndex = 37;
			this.cmbPosition10.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbPosition10.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbPosition10_KeyPress);
			// 
			// cmbPosition3
			// 
			this.cmbPosition3.ContextMenuStrip = this.cmsEmpty;
			this.cmbPosition3.FormattingEnabled = true;
			this.cmbPosition3.Location = new System.Drawing.Point(153, 165);
			this.cmbPosition3.Name = "cmbPosition3";
			this.cmbPosition3.Size = new System.Drawing.Size(105, 23);
			this.cmbPosition3.TabIndex = 16;
			this.cmbPosition3.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbPosition3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbPosition3_KeyPress);
			// 
			// cmbPosition9
			// 
			this.cmbPosition9.ContextMenuStrip = this.cmsEmpty;
			this.cmbPosition9.FormattingEnabled = true;
			this.cmbPosition9.Location = new System.Drawing.Point(153, 327);
			this.cmbPosition9.Name = "cmbPosition9";
			this.cmbPosition9.Size = new System.Drawing.Size(105, 23);
			this.cmbPosition9.TabIndex = 34;
			this.cmbPosition9.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbPosition9.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbPosition9_KeyPress);
			// 
			// cmbPosition4
			// 
			this.cmbPosition4.ContextMenuStrip = this.cmsEmpty;
			this.cmbPosition4.FormattingEnabled = true;
			this.cmbPosition4.Location = new System.Drawing.Point(153, 192);
			this.cmbPosition4.Name = "cmbPosition4";
			this.cmbPosition4.Size = new System.Drawing.Size(105, 23);
			this.cmbPosition4.TabIndex = 19;
			this.cmbPosition4.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbPosition4.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbPosition4_KeyPress);
			// 
			// cmbPosition8
			// 
			this.cmbPosition8.ContextMenuStrip = this.cmsEmpty;
			this.cmbPosition8.FormattingEnabled = true;
			this.cmbPosition8.Location = new System.Drawing.Point(153, 300);
			this.cmbPosition8.Name = "cmbPosition8";
			this.cmbPosition8.Size = new System.Drawing.Size(105, 23);
			this.cmbPosition8.TabIndex = 31;
			this.cmbPosition8.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbPosition8.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbPosition8_KeyPress);
			// 
			// cmbPosition5
			// 
			this.cmbPosition5.ContextMenuStrip = this.cmsEmpty;
			this.cmbPosition5.FormattingEnabled = true;
			this.cmbPosition5.Location = new System.Drawing.Point(153, 219);
			this.cmbPosition5.Name = "cmbPosition5";
			this.cmbPosition5.Size = new System.Drawing.Size(105, 23);
			this.cmbPosition5.TabIndex = 22;
			this.cmbPosition5.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbPosition5.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbPosition5_KeyPress);
			// 
			// cmbPosition7
			// 
			this.cmbPosition7.ContextMenuStrip = this.cmsEmpty;
			this.cmbPosition7.FormattingEnabled = true;
			this.cmbPosition7.Location = new System.Drawing.Point(153, 273);
			this.cmbPosition7.Name = "cmbPosition7";
			this.cmbPosition7.Size = new System.Drawing.Size(105, 23);
			this.cmbPosition7.TabIndex = 28;
			this.cmbPosition7.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbPosition7.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbPosition7_KeyPress);
			// 
			// cmbPosition6
			// 
			this.cmbPosition6.ContextMenuStrip = this.cmsEmpty;
			this.cmbPosition6.FormattingEnabled = true;
			this.cmbPosition6.Location = new System.Drawing.Point(153, 246);
			this.cmbPosition6.Name = "cmbPosition6";
			this.cmbPosition6.Size = new System.Drawing.Size(105, 23);
			this.cmbPosition6.TabIndex = 25;
			this.cmbPosition6.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbPosition6.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbPosition6_KeyPress);
			// 
			// cmbPosition2
			// 
			this.cmbPosition2.ContextMenuStrip = this.cmsEmpty;
			this.cmbPosition2.FormattingEnabled = true;
			this.cmbPosition2.Location = new System.Drawing.Point(153, 138);
			this.cmbPosition2.Name = "cmbPosition2";
			this.cmbPosition2.Size = new System.Drawing.Size(105, 23);
			this.cmbPosition2.TabIndex = 13;
			this.cmbPosition2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbPosition2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbPosition2_KeyPress);
			// 
			// cmbPosition1
			// 
			this.cmbPosition1.ContextMenuStrip = this.cmsEmpty;
			this.cmbPosition1.FormattingEnabled = true;
			this.cmbPosition1.Location = new System.Drawing.Point(153, 111);
			this.cmbPosition1.Name = "cmbPosition1";
			this.cmbPosition1.Size = new System.Drawing.Size(105, 23);
			this.cmbPosition1.TabIndex = 10;
			this.cmbPosition1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbPosition1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbPosition1_KeyPress);
			// 
			// lblPosition10
			// 
			this.lblPosition10.AutoSize = true;
			this.lblPosition10.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblPosition10.Location = new System.Drawing.Point(3, 351);
			this.lblPosition10.Name = "lblPosition10";
			this.lblPosition10.Size = new System.Drawing.Size(144, 27);
			this.lblPosition10.TabIndex = 0;
			this.lblPosition10.Text = resourceManager.GetString("lblPosition10.Text");
			this.lblPosition10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cmbPowerSupply1
			// 
			this.cmbPowerSupply1.ContextMenuStrip = this.cmsEmpty;
			this.cmbPowerSupply1.FormattingEnabled = true;
			this.cmbPowerSupply1.Location = new System.Drawing.Point(153, 30);
			this.cmbPowerSupply1.Name = "cmbPowerSupply1";
			this.cmbPowerSupply1.Size = new System.Drawing.Size(105, 23);
			this.cmbPowerSupply1.TabIndex = 1;
			this.cmbPowerSupply1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbPowerSupply1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbPowerSupply_KeyPress);
			// 
			// cmbHWComMod
			// 
			this.cmbHWComMod.ContextMenuStrip = this.cmsEmpty;
			this.cmbHWComMod.FormattingEnabled = true;
			this.cmbHWComMod.Location = new System.Drawing.Point(272, 84);
			this.cmbHWComMod.Name = "cmbHWComMod";
			this.cmbHWComMod.Size = new System.Drawing.Size(106, 23);
			this.cmbHWComMod.TabIndex = 8;
			this.cmbHWComMod.SelectedIndexChanged += new System.EventHandler(this.cmbHWComMod_SelectedIndexChanged);
			this.cmbHWComMod.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbHWComMod.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbHWComMod_KeyPress);
			// 
			// cmbPowerSupply2
			// 
			this.cmbPowerSupply2.ContextMenuStrip = this.cmsEmpty;
			this.cmbPowerSupply2.FormattingEnabled = true;
			this.cmbPowerSupply2.Location = new System.Drawing.Point(153, 57);
			this.cmbPowerSupply2.Name = "cmbPowerSupply2";
			this.cmbPowerSupply2.Size = new System.Drawing.Size(105, 23);
			this.cmbPowerSupply2.TabIndex = 4;
			this.cmbPowerSupply2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbPowerSupply2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbPowerSupply_KeyPress);
			// 
			// cmbHWPowerSupply2
			// 
			this.cmbHWPowerSupply2.ContextMenuStrip = this.cmsEmpty;
			this.cmbHWPowerSupply2.FormattingEnabled = true;
			this.cmbHWPowerSupply2.Location = new System.Drawing.Point(272, 57);
			this.cmbHWPowerSupply2.Name = "cmbHWPowerSupply2";
			this.cmbHWPowerSupply2.Size = new System.Drawing.Size(106, 23);
			this.cmbHWPowerSupply2.TabIndex = 5;
			this.cmbHWPowerSupply2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbHWPowerSupply2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbHWPowerSupply_KeyPress);
			// 
			// cmbSWPowerSupply2
			// 
			this.cmbSWPowerSupply2.ContextMenuStrip = this.cmsEmpty;
			this.cmbSWPowerSupply2.FormattingEnabled = true;
			this.cmbSWPowerSupply2.Location = new System.Drawing.Point(391, 57);
			this.cmbSWPowerSupply2.Name = "cmbSWPowerSupply2";
			this.cmbSWPowerSupply2.Size = new System.Drawing.Size(106, 23);
			this.cmbSWPowerSupply2.TabIndex = 6;
			this.cmbSWPowerSupply2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbSWPowerSupply2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbSWPowerSupply_KeyPress);
			// 
			// lblPowerSupply2
			// 
			this.lblPowerSupply2.AutoSize = true;
			this.lblPowerSupply2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblPowerSupply2.Location = new System.Drawing.Point(3, 54);
			this.lblPowerSupply2.Name = "lblPowerSupply2";
			this.lblPowerSupply2.Size = new System.Drawing.Size(144, 27);
			this.lblPowerSupply2.TabIndex = 0;
			this.lblPowerSupply2.Text = "Power Supply 2";
			this.lblPowerSupply2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// btnOrderCodeGenerate
			// 
			this.btnOrderCodeGenerate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOrderCodeGenerate.Location = new System.Drawing.Point(391, 382);
			this.btnOrderCodeGenerate.Name = "btnOrderCodeGenerate";
			this.btnOrderCodeGenerate.Size = new System.Drawing.Size(114, 25);
			this.btnOrderCodeGenerate.TabIndex = 40;
			this.btnOrderCodeGenerate.Text = resourceManager.GetString("generate");
			this.btnOrderCodeGenerate.UseVisualStyleBackColor = true;
			this.btnOrderCodeGenerate.Click += new System.EventHandler(this.btnOrderCodeGenerate_Click);
			// 
			// btnGenerate
			// 
			this.btnGenerate.Location = new System.Drawing.Point(0, 0);
			this.btnGenerate.Name = "btn_Generate";
			this.btnGenerate.Size = new System.Drawing.Size(75, 23);
			this.btnGenerate.TabIndex = 0;
			// 
			// generateConfPage
			// 
			this.generateConfPage.CaptionTitle = resourceManager.GetString("GenerateConfPage.CaptionTitle");
			this.generateConfPage.Controls.Add(this.groupBox1);
			this.generateConfPage.Controls.Add(this.generateButton);
			this.generateConfPage.Controls.Add(this.generateLabel);
			this.generateConfPage.FullPage = false;
			this.helpProvider1.SetHelpKeyword(this.generateConfPage, "DRAVEVIO.FI.ConfigurationWizard.GeneratingConfiguration.html");
			this.helpProvider1.SetHelpNavigator(this.generateConfPage, System.Windows.Forms.HelpNavigator.Topic);
			this.generateConfPage.InactiveBackColor = System.Drawing.Color.Empty;
			this.generateConfPage.InactiveTextBackColor = System.Drawing.Color.Empty;
			this.generateConfPage.InactiveTextColor = System.Drawing.Color.Empty;
			this.generateConfPage.Location = new System.Drawing.Point(0, 0);
			this.generateConfPage.Name = "GenerateConfPage";
			this.generateConfPage.SelectBackColor = System.Drawing.Color.Empty;
			this.generateConfPage.Selected = false;
			this.generateConfPage.SelectTextBackColor = System.Drawing.Color.Empty;
			this.generateConfPage.SelectTextColor = System.Drawing.Color.Empty;
			this.helpProvider1.SetShowHelp(this.generateConfPage, true);
			this.generateConfPage.Size = new System.Drawing.Size(513, 448);
			this.generateConfPage.SubTitle = resourceManager.GetString("GenerateConfPage.SubTitle");
			this.generateConfPage.TabIndex = 0;
			this.generateConfPage.ToolTip = "Page";
			this.generateConfPage.Visible = false;
			this.generateConfPage.Enter += new System.EventHandler(this.GenerateConfPage_Enter);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.adFileNameTextBox);
			this.groupBox1.Controls.Add(this.radioButton2);
			this.groupBox1.Controls.Add(this.radioButton1);
			this.groupBox1.Location = new System.Drawing.Point(3, 3);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(425, 122);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Choose Application Design";
			// 
			// adFileNameTextBox
			// 
			this.adFileNameTextBox.Enabled = false;
			this.adFileNameTextBox.Location = new System.Drawing.Point(11, 68);
			this.adFileNameTextBox.Name = "adFileNameTextBox";
			this.adFileNameTextBox.Size = new System.Drawing.Size(408, 23);
			this.adFileNameTextBox.TabIndex = 0;
			// 
			// radioButton2
			// 
			this.radioButton2.AutoSize = true;
			this.radioButton2.Location = new System.Drawing.Point(29, 43);
			this.radioButton2.Name = "radioButton2";
			this.radioButton2.Size = new System.Drawing.Size(201, 19);
			this.radioButton2.TabIndex = 0;
			this.radioButton2.Text = resourceManager.GetString("radioButton2.Text");
			this.radioButton2.UseVisualStyleBackColor = true;
			this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton2_CheckedChanged);
			// 
			// radioButton1
			// 
			this.radioButton1.AutoSize = true;
			this.radioButton1.Checked = true;
			this.radioButton1.Location = new System.Drawing.Point(29, 20);
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.Size = new System.Drawing.Size(159, 19);
			this.radioButton1.TabIndex = 0;
			this.radioButton1.TabStop = true;
			this.radioButton1.Text = resourceManager.GetString("radioButton1.Text");
			this.radioButton1.UseVisualStyleBackColor = true;
			this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
			// 
			// generateButton
			// 
			this.generateButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.helpProvider1.SetHelpKeyword(this.generateButton, "DRAVEVIO.FI.ConfigurationWizard.GeneratingConfiguration.html");
			this.helpProvider1.SetHelpNavigator(this.generateButton, System.Windows.Forms.HelpNavigator.Topic);
			this.generateButton.Location = new System.Drawing.Point(299, 141);
			this.generateButton.Name = "GenerateButton";
			this.helpProvider1.SetShowHelp(this.generateButton, true);
			this.generateButton.Size = new System.Drawing.Size(75, 23);
			this.generateButton.TabIndex = 0;
			this.generateButton.Text = resourceManager.GetString("btn_Generate.Text");
			this.generateButton.Click += new System.EventHandler(this.GenerateButton_Click);
			// 
			// generateLabel
			// 
			this.generateLabel.Location = new System.Drawing.Point(29, 128);
			this.generateLabel.Name = "GenerateLabel";
			this.generateLabel.Size = new System.Drawing.Size(264, 48);
			this.generateLabel.TabIndex = 0;
			this.generateLabel.Text = resourceManager.GetString("GenerateLabel.Text");
			this.generateLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// finishPage
			// 
			this.finishPage.CaptionTitle = resourceManager.GetString("FinishPage.CaptionTitle");
			this.finishPage.Controls.Add(this.label2);
			this.finishPage.Controls.Add(this.lblIedType);
			this.finishPage.Controls.Add(this.lblIedVersion);
			this.finishPage.Controls.Add(this.lblIpAddress);
			this.finishPage.Controls.Add(this.lblOrderNumber);
			this.finishPage.Controls.Add(this.txtIedType);
			this.finishPage.Controls.Add(this.txtIedVersion);
			this.finishPage.Controls.Add(this.txtIpAddress);
			this.finishPage.Controls.Add(this.txtOrderNumber);
			this.finishPage.FullPage = false;
			this.helpProvider1.SetHelpNavigator(this.finishPage, System.Windows.Forms.HelpNavigator.Topic);
			this.finishPage.InactiveBackColor = System.Drawing.Color.Empty;
			this.finishPage.InactiveTextBackColor = System.Drawing.Color.Empty;
			this.finishPage.InactiveTextColor = System.Drawing.Color.Empty;
			this.finishPage.Location = new System.Drawing.Point(0, 0);
			this.finishPage.Name = "FinishPage";
			this.finishPage.SelectBackColor = System.Drawing.Color.Empty;
			this.finishPage.Selected = false;
			this.finishPage.SelectTextBackColor = System.Drawing.Color.Empty;
			this.finishPage.SelectTextColor = System.Drawing.Color.Empty;
			this.helpProvider1.SetShowHelp(this.finishPage, true);
			this.finishPage.Size = new System.Drawing.Size(513, 448);
			this.finishPage.SubTitle = resourceManager.GetString("FinishPage.SubTitle");
			this.finishPage.TabIndex = 0;
			this.finishPage.ToolTip = "Page";
			this.finishPage.Visible = false;
			this.finishPage.Enter += new System.EventHandler(this.FinishPage_Enter);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(29, 40);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(385, 30);
			this.label2.TabIndex = 0;
			this.label2.Text = resourceManager.GetString("label2.Text");
			// 
			// lblIedType
			// 
			this.lblIedType.AutoSize = true;
			this.lblIedType.Location = new System.Drawing.Point(29, 75);
			this.lblIedType.Name = "lbl_IED_Type";
			this.lblIedType.Size = new System.Drawing.Size(53, 15);
			this.lblIedType.TabIndex = 0;
			this.lblIedType.Text = resourceManager.GetString("lbl_IED_Type.Text");
			// 
			// lblIedVersion
			// 
			this.lblIedVersion.AutoSize = true;
			this.lblIedVersion.Location = new System.Drawing.Point(29, 120);
			this.lblIedVersion.Name = "lbl_IED_Version";
			this.lblIedVersion.Size = new System.Drawing.Size(138, 15);
			this.lblIedVersion.TabIndex = 0;
			this.lblIedVersion.Text = resourceManager.GetString("lbl_IED_Version.Text");
			// 
			// lblIpAddress
			// 
			this.lblIpAddress.AutoSize = true;
			this.lblIpAddress.Location = new System.Drawing.Point(29, 165);
			this.lblIpAddress.Name = "lbl_IP_Address";
			this.lblIpAddress.Size = new System.Drawing.Size(96, 15);
			this.lblIpAddress.TabIndex = 0;
			this.lblIpAddress.Text = resourceManager.GetString("lbl_IP_Address.Text");
			// 
			// lblOrderNumber
			// 
			this.lblOrderNumber.AutoSize = true;
			this.lblOrderNumber.Location = new System.Drawing.Point(29, 210);
			this.lblOrderNumber.Name = "lbl_OrderNumber";
			this.lblOrderNumber.Size = new System.Drawing.Size(58, 15);
			this.lblOrderNumber.TabIndex = 0;
			this.lblOrderNumber.Text = resourceManager.GetString("lbl_OrderNumber.Text");
			// 
			// txtIedType
			// 
			this.txtIedType.BackColor = System.Drawing.SystemColors.Control;
			this.txtIedType.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtIedType.CausesValidation = false;
			this.txtIedType.Location = new System.Drawing.Point(176, 73);
			this.txtIedType.Margin = new System.Windows.Forms.Padding(6);
			this.txtIedType.Name = "txt_IED_Type";
			this.txtIedType.ReadOnly = true;
			this.txtIedType.Size = new System.Drawing.Size(275, 23);
			this.txtIedType.TabIndex = 0;
			this.txtIedType.TabStop = false;
			// 
			// txtIedVersion
			// 
			this.txtIedVersion.BackColor = System.Drawing.SystemColors.Control;
			this.txtIedVersion.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtIedVersion.CausesValidation = false;
			this.txtIedVersion.Location = new System.Drawing.Point(176, 118);
			this.txtIedVersion.Margin = new System.Windows.Forms.Padding(6);
			this.txtIedVersion.Name = "txt_IED_Version";
			this.txtIedVersion.ReadOnly = true;
			this.txtIedVersion.Size = new System.Drawing.Size(275, 23);
			this.txtIedVersion.TabIndex = 0;
			this.txtIedVersion.TabStop = false;
			// 
			// txtIpAddress
			// 
			this.txtIpAddress.BackColor = System.Drawing.SystemColors.Control;
			this.txtIpAddress.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtIpAddress.CausesValidation = false;
			this.txtIpAddress.Location = new System.Drawing.Point(176, 163);
			this.txtIpAddress.Margin = new System.Windows.Forms.Padding(6);
			this.txtIpAddress.Name = "txt_IP_Address";
			this.txtIpAddress.ReadOnly = true;
			this.txtIpAddress.Size = new System.Drawing.Size(275, 23);
			this.txtIpAddress.TabIndex = 0;
			this.txtIpAddress.TabStop = false;
			// 
			// txtOrderNumber
			// 
			this.txtOrderNumber.BackColor = System.Drawing.SystemColors.Control;
			this.txtOrderNumber.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtOrderNumber.CausesValidation = false;
			this.txtOrderNumber.Location = new System.Drawing.Point(176, 208);
			this.txtOrderNumber.Margin = new System.Windows.Forms.Padding(6);
			this.txtOrderNumber.Multiline = true;
			this.txtOrderNumber.Name = "txt_OrderNumber";
			this.txtOrderNumber.ReadOnly = true;
			this.txtOrderNumber.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtOrderNumber.Size = new System.Drawing.Size(275, 195);
			this.txtOrderNumber.TabIndex = 0;
			this.txtOrderNumber.TabStop = false;
			this.txtOrderNumber.Text = resources.GetString("txt_OrderNumber.Text");
			// 
			// EditionSelectionPage
			// 
			this.EditionSelectionPage.CaptionTitle = resourceManager.GetString("EditionSelectionPage_CaptionTitle");
			this.EditionSelectionPage.Controls.Add(this.lblEdition2);
			this.EditionSelectionPage.Controls.Add(this.lblEdition2Note);
			this.EditionSelectionPage.Controls.Add(this.cmbEdition2);
			this.EditionSelectionPage.FullPage = false;
			this.helpProvider1.SetHelpKeyword(this.EditionSelectionPage, resourceManager.GetString("RIO_EditionSelection_Help"));
			this.helpProvider1.SetHelpNavigator(this.EditionSelectionPage, System.Windows.Forms.HelpNavigator.Topic);
			this.EditionSelectionPage.InactiveBackColor = System.Drawing.Color.Empty;
			this.EditionSelectionPage.InactiveTextBackColor = System.Drawing.Color.Empty;
			this.EditionSelectionPage.InactiveTextColor = System.Drawing.Color.Empty;
			this.EditionSelectionPage.Location = new System.Drawing.Point(0, 0);
			this.EditionSelectionPage.Name = "EditionSelectionPage";
			this.EditionSelectionPage.SelectBackColor = System.Drawing.Color.Empty;
			this.EditionSelectionPage.Selected = false;
			this.EditionSelectionPage.SelectTextBackColor = System.Drawing.Color.Empty;
			this.EditionSelectionPage.SelectTextColor = System.Drawing.Color.Empty;
			this.helpProvider1.SetShowHelp(this.EditionSelectionPage, true);
			this.EditionSelectionPage.Size = new System.Drawing.Size(432, 316);
			this.EditionSelectionPage.SubTitle = resourceManager.GetString("EditionSelectionPage_SubTitle");
			this.EditionSelectionPage.TabIndex = 2;
			this.EditionSelectionPage.ToolTip = "Page";
			this.EditionSelectionPage.Visible = false;
			this.EditionSelectionPage.Enter += new System.EventHandler(this.EditionSelectionPage_Enter);
			// 
			// lblEdition2
			// 
			this.lblEdition2.Location = new System.Drawing.Point(29, 97);
			this.lblEdition2.Name = "lblEdition2";
			this.lblEdition2.Size = new System.Drawing.Size(150, 20);
			this.lblEdition2.TabIndex = 3;
			this.lblEdition2.Text = resourceManager.GetString("lblEdition2_Text");
			this.lblEdition2.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblEdition2Note
			// 
			this.lblEdition2Note.AutoSize = true;
			this.lblEdition2Note.Location = new System.Drawing.Point(8, 16);
			this.lblEdition2Note.Name = "lblEdition2Note";
			this.lblEdition2Note.Size = new System.Drawing.Size(356, 13);
			this.lblEdition2Note.TabIndex = 70;
			this.lblEdition2Note.Text = resourceManager.GetString("lblEdition2Note_Text");
			// 
			// cmbEdition2
			// 
			this.cmbEdition2.FormattingEnabled = true;
			this.helpProvider1.SetHelpKeyword(this.cmbEdition2, resourceManager.GetString("RIO_EditionSelection_Help"));
			this.helpProvider1.SetHelpNavigator(this.cmbEdition2, System.Windows.Forms.HelpNavigator.Topic);
			this.cmbEdition2.Location = new System.Drawing.Point(189, 93);
			this.cmbEdition2.Name = "cmbEdition2";
			this.helpProvider1.SetShowHelp(this.cmbEdition2, true);
			this.cmbEdition2.Size = new System.Drawing.Size(100, 21);
			this.cmbEdition2.TabIndex = 1;
			this.cmbEdition2.Text = "Edition 2";
			this.cmbEdition2.SelectedIndexChanged += new System.EventHandler(this.cmbEdition2SelectedIndexChanged);
			this.cmbEdition2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbEdition2KeyPress);
			// 
			// testCommunicationPage
			// 
			this.testCommunicationPage.CaptionTitle = resourceManager.GetString("TestCommunicationPage.CaptionTitle");
			this.testCommunicationPage.Controls.Add(this.testResultLabel);
			this.testCommunicationPage.Controls.Add(this.testCommLabel);
			this.testCommunicationPage.Controls.Add(this.testCommButton);
			this.testCommunicationPage.FullPage = false;
			this.helpProvider1.SetHelpKeyword(this.testCommunicationPage, "DRAVEVIO.FI.ConfigurationWizard.TestingCommunication.html");
			this.helpProvider1.SetHelpNavigator(this.testCommunicationPage, System.Windows.Forms.HelpNavigator.Topic);
			this.testCommunicationPage.InactiveBackColor = System.Drawing.Color.Empty;
			this.testCommunicationPage.InactiveTextBackColor = System.Drawing.Color.Empty;
			this.testCommunicationPage.InactiveTextColor = System.Drawing.Color.Empty;
			this.testCommunicationPage.Location = new System.Drawing.Point(0, 0);
			this.testCommunicationPage.Name = "TestCommunicationPage";
			this.testCommunicationPage.SelectBackColor = System.Drawing.Color.Empty;
			this.testCommunicationPage.Selected = false;
			this.testCommunicationPage.SelectTextBackColor = System.Drawing.Color.Empty;
			this.testCommunicationPage.SelectTextColor = System.Drawing.Color.Empty;
			this.helpProvider1.SetShowHelp(this.testCommunicationPage, true);
			this.testCommunicationPage.Size = new System.Drawing.Size(513, 448);
			this.testCommunicationPage.SubTitle = resourceManager.GetString("TestCommunicationPage.SubTitle");
			this.testCommunicationPage.TabIndex = 0;
			this.testCommunicationPage.ToolTip = "Page";
			this.testCommunicationPage.Visible = false;
			this.testCommunicationPage.Enter += new System.EventHandler(this.TestCommunicationPage_Enter);
			// 
			// testResultLabel
			// 
			this.testResultLabel.Location = new System.Drawing.Point(88, 168);
			this.testResultLabel.Name = "TestResultLabel";
			this.testResultLabel.Size = new System.Drawing.Size(272, 40);
			this.testResultLabel.TabIndex = 0;
			this.testResultLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// testCommLabel
			// 
			this.testCommLabel.Location = new System.Drawing.Point(88, 116);
			this.testCommLabel.Name = "testCommLabel";
			this.testCommLabel.Size = new System.Drawing.Size(192, 23);
			this.testCommLabel.TabIndex = 0;
			this.testCommLabel.Text = resourceManager.GetString("testCommLabel.Text");
			this.testCommLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// testCommButton
			// 
			this.helpProvider1.SetHelpKeyword(this.testCommButton, "DRAVEVIO.FI.ConfigurationWizard.TestingCommunication.html");
			this.helpProvider1.SetHelpNavigator(this.testCommButton, System.Windows.Forms.HelpNavigator.Topic);
			this.testCommButton.Location = new System.Drawing.Point(304, 116);
			this.testCommButton.Name = "testCommButton";
			this.helpProvider1.SetShowHelp(this.testCommButton, true);
			this.testCommButton.Size = new System.Drawing.Size(75, 23);
			this.testCommButton.TabIndex = 0;
			this.testCommButton.Text = resourceManager.GetString("testCommButton.Text");
			this.testCommButton.Click += new System.EventHandler(this.testCommButton_Click);
			// 
			// adOpenFileDialog
			// 
			this.adOpenFileDialog.FileName = "openFileDialog1";
			// 
			// printPreviewDialog1
			// 
			this.printPreviewDialog1.AutoScrollMargin = new System.Drawing.Size(0, 0);
			this.printPreviewDialog1.AutoScrollMinSize = new System.Drawing.Size(0, 0);
			this.printPreviewDialog1.ClientSize = new System.Drawing.Size(400, 300);
			this.printPreviewDialog1.Enabled = true;
			this.printPreviewDialog1.Icon = ((System.Drawing.Icon)(resources.GetObject("printPreviewDialog1.Icon")));
			this.printPreviewDialog1.Name = "printPreviewDialog1";
			this.printPreviewDialog1.Visible = false;
			// 
			// ConfigurationWizardRIO
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(513, 543);
			this.helpProvider1.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConfigurationWizardRIO";
			this.helpProvider1.SetShowHelp(this, true);
			this.Load += new System.EventHandler(this.ConfigurationWizardRIO_Load);
			this.Controls.SetChildIndex(this.wizardControl, 0);
			this.onlineOfflinePage.ResumeLayout(false);
			this.configurationModeGroupBox.ResumeLayout(false);
			this.orderCodePage.ResumeLayout(false);
			this.grpOrdNumFields.ResumeLayout(false);
			this.grpOrdNumFields.PerformLayout();
			this.tbpComposition.ResumeLayout(false);
			this.tbpComposition.PerformLayout();
			this.generateConfPage.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.finishPage.ResumeLayout(false);
			this.finishPage.PerformLayout();
			this.EditionSelectionPage.ResumeLayout(false);
			this.EditionSelectionPage.PerformLayout();
			this.testCommunicationPage.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
