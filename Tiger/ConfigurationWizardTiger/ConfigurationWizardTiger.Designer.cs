namespace DRAVEVIO.FI.ConfigurationWizardTiger
{
    partial class ConfigurationWizardTiger
    {
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigurationWizardTiger));
            this.OnlineOfflinePage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.label1 = new System.Windows.Forms.Label();
            this.ConfigurationModeGroupBox = new System.Windows.Forms.GroupBox();
            this.OfflineRadioButton = new System.Windows.Forms.RadioButton();
            this.OnlineRadioButton = new System.Windows.Forms.RadioButton();
            this.OrderCodePage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.lblNote = new System.Windows.Forms.Label();
            this.lblVersionInfo = new System.Windows.Forms.Label();
            this.lblPowerSupplyInfo = new System.Windows.Forms.Label();
            this.lblOption_2Info = new System.Windows.Forms.Label();
            this.lblOption_1Info = new System.Windows.Forms.Label();
            this.lblFrontPanelInfo = new System.Windows.Forms.Label();
            this.lblLanguageInfo = new System.Windows.Forms.Label();
            this.lblCommProtocolInfo = new System.Windows.Forms.Label();
            this.lblCommEthernetInfo = new System.Windows.Forms.Label();
            this.lblCommSerialInfo = new System.Windows.Forms.Label();
            this.lblBIOInfo = new System.Windows.Forms.Label();
            this.cmbVersion = new System.Windows.Forms.ComboBox();
            this.cmbContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmbCopyStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cmbPasteStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cmbPowerSupply = new System.Windows.Forms.ComboBox();
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblPowerSupply = new System.Windows.Forms.Label();
            this.cmbOption_2 = new System.Windows.Forms.ComboBox();
            this.lblOption_2 = new System.Windows.Forms.Label();
            this.cmbOption_1 = new System.Windows.Forms.ComboBox();
            this.lblOption_1 = new System.Windows.Forms.Label();
            this.cmbFrontPanel = new System.Windows.Forms.ComboBox();
            this.lblFrontPanel = new System.Windows.Forms.Label();
            this.cmbLanguage = new System.Windows.Forms.ComboBox();
            this.lblLanguage = new System.Windows.Forms.Label();
            this.cmbCommProtocol = new System.Windows.Forms.ComboBox();
            this.lblCommProtocol = new System.Windows.Forms.Label();
            this.cmbCommEthernet = new System.Windows.Forms.ComboBox();
            this.lblCommEthernet = new System.Windows.Forms.Label();
            this.cmbCommSerial = new System.Windows.Forms.ComboBox();
            this.lblCommSerial = new System.Windows.Forms.Label();
            this.cmbBIO = new System.Windows.Forms.ComboBox();
            this.lblBIO = new System.Windows.Forms.Label();
            this.cmbAIO = new System.Windows.Forms.ComboBox();
            this.lblAIO = new System.Windows.Forms.Label();
            this.lblOrderCode = new System.Windows.Forms.Label();
            this.grpOrdNumFields = new System.Windows.Forms.GroupBox();
            this.lblMountingInfo = new System.Windows.Forms.Label();
            this.lblStandard = new System.Windows.Forms.Label();
            this.cmbStandard = new System.Windows.Forms.ComboBox();
            this.lblStandardInfo = new System.Windows.Forms.Label();
            this.lblMainApp = new System.Windows.Forms.Label();
            this.cmbMainApp = new System.Windows.Forms.ComboBox();
            this.lblMainAppInfo = new System.Windows.Forms.Label();
            this.lblFunctionalApp = new System.Windows.Forms.Label();
            this.cmbFunctionalApp = new System.Windows.Forms.ComboBox();
            this.lblFunctionalAppInfo = new System.Windows.Forms.Label();
            this.cmbMounting = new System.Windows.Forms.ComboBox();
            this.lblAIOInfo = new System.Windows.Forms.Label();
            this.lblMounting = new System.Windows.Forms.Label();
            this.txtVersion = new DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox();
            this.txtPowerSupply = new DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox();
            this.txtOption_2 = new DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox();
            this.txtOption_1 = new DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox();
            this.txtFrontPanel = new DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox();
            this.txtLanguage = new DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox();
            this.txtCommProtocol = new DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox();
            this.txtCommEthernet = new DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox();
            this.txtCommSerial = new DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox();
            this.txtBIO = new DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox();
            this.txtAIO = new DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox();
            this.txtFunctionalApp = new DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox();
            this.txtMainApp = new DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox();
            this.txtStandard = new DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox();
            this.txtMounting = new DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox();
            this.EditionSelectionPage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.lblEdition2 = new System.Windows.Forms.Label();
            this.lblEdition2Note = new System.Windows.Forms.Label();
            this.cmbEdition2 = new System.Windows.Forms.ComboBox();
            this.FinishPage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.label2 = new System.Windows.Forms.Label();
            this.lbl_IED_Type = new System.Windows.Forms.Label();
            this.lbl_IED_Version = new System.Windows.Forms.Label();
            this.lbl_IP_Address = new System.Windows.Forms.Label();
            this.lbl_OrderNumber = new System.Windows.Forms.Label();
            this.txt_IED_Type = new DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox();
            this.txt_IED_Version = new DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox();
            this.txt_IP_Address = new DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox();
            this.txt_OrderNumber = new DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox();
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.txtContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.txtCopyStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.txtPasteStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.OnlineOfflinePage.SuspendLayout();
            this.ConfigurationModeGroupBox.SuspendLayout();
            this.OrderCodePage.SuspendLayout();
            this.cmbContextMenuStrip.SuspendLayout();
            this.grpOrdNumFields.SuspendLayout();
            this.EditionSelectionPage.SuspendLayout();
            this.FinishPage.SuspendLayout();
            this.txtContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // wizardControl.HeaderPanel
            // 
            this.wizardControl.HeaderPanel.BackColor = System.Drawing.SystemColors.Window;
            this.wizardControl.HeaderPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.wizardControl.HeaderPanel.Location = new System.Drawing.Point(0, 0);
            this.wizardControl.HeaderPanel.Name = "_panelTop";
            this.wizardControl.HeaderPanel.Size = new System.Drawing.Size(706, 45);
            this.wizardControl.HeaderPanel.TabIndex = 1;
            // 
            // wizardControl
            // 
            this.helpProvider1.SetHelpKeyword(this.wizardControl, "DRAVEVIO.FI.ConfigurationWizard.IEDConfigurationWizard.html");
            this.helpProvider1.SetHelpNavigator(this.wizardControl, System.Windows.Forms.HelpNavigator.Topic);
            this.wizardControl.SelectedIndex = 0;
            this.helpProvider1.SetShowHelp(this.wizardControl, true);
            this.wizardControl.Size = new System.Drawing.Size(706, 585);
            this.wizardControl.Title = "REF615 Configuration Wizard";
            // 
            // wizardControl.TrailerPanel
            // 
            this.wizardControl.TrailerPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.wizardControl.TrailerPanel.Location = new System.Drawing.Point(0, 537);
            this.wizardControl.TrailerPanel.Name = "_panelBottom";
            this.wizardControl.TrailerPanel.Size = new System.Drawing.Size(706, 48);
            this.wizardControl.TrailerPanel.TabIndex = 2;
            this.wizardControl.WizardPages.AddRange(new Crownwood.DotNetMagic.Controls.WizardPage[] {
            this.OrderCodePage,
            this.OnlineOfflinePage,
            this.FinishPage});
            // 
            // OnlineOfflinePage
            // 
            this.OnlineOfflinePage.CaptionTitle = "Configuration mode selection page";
            this.OnlineOfflinePage.Controls.Add(this.label1);
            this.OnlineOfflinePage.Controls.Add(this.ConfigurationModeGroupBox);
            this.OnlineOfflinePage.FullPage = false;
            this.helpProvider1.SetHelpKeyword(this.OnlineOfflinePage, "DRAVEVIO.FI.ConfigurationWizard.SelectingOnlineOrOfflineMode.html");
            this.helpProvider1.SetHelpNavigator(this.OnlineOfflinePage, System.Windows.Forms.HelpNavigator.Topic);
            this.OnlineOfflinePage.InactiveBackColor = System.Drawing.Color.Empty;
            this.OnlineOfflinePage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.OnlineOfflinePage.InactiveTextColor = System.Drawing.Color.Empty;
            this.OnlineOfflinePage.Location = new System.Drawing.Point(0, 0);
            this.OnlineOfflinePage.Name = "OnlineOfflinePage";
            this.OnlineOfflinePage.SelectBackColor = System.Drawing.Color.Empty;
            this.OnlineOfflinePage.Selected = false;
            this.OnlineOfflinePage.SelectTextBackColor = System.Drawing.Color.Empty;
            this.OnlineOfflinePage.SelectTextColor = System.Drawing.Color.Empty;
            this.helpProvider1.SetShowHelp(this.OnlineOfflinePage, true);
            this.OnlineOfflinePage.Size = new System.Drawing.Size(706, 492);
            this.OnlineOfflinePage.SubTitle = "Configuration mode selection page";
            this.OnlineOfflinePage.TabIndex = 3;
            this.OnlineOfflinePage.Title = "Configuration mode selection page";
            this.OnlineOfflinePage.ToolTip = "Page";
            this.OnlineOfflinePage.Visible = false;
            this.OnlineOfflinePage.Enter += new System.EventHandler(this.OnlineOfflinePage_Enter);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(10, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(412, 190);
            this.label1.TabIndex = 1;
            this.label1.Text = "This wizard helps you to create configuration for your IED. Configuration wizard s" +
                "ets the basic hardware and communication properties. The configuration can be ma" +
                "de either online or offline.";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ConfigurationModeGroupBox
            // 
            this.ConfigurationModeGroupBox.Controls.Add(this.OfflineRadioButton);
            this.ConfigurationModeGroupBox.Controls.Add(this.OnlineRadioButton);
            this.ConfigurationModeGroupBox.Location = new System.Drawing.Point(0, 200);
            this.ConfigurationModeGroupBox.Name = "ConfigurationModeGroupBox";
            this.ConfigurationModeGroupBox.Size = new System.Drawing.Size(432, 120);
            this.ConfigurationModeGroupBox.TabIndex = 0;
            this.ConfigurationModeGroupBox.TabStop = false;
            this.ConfigurationModeGroupBox.Text = "Configuration mode";
            // 
            // OfflineRadioButton
            // 
            this.OfflineRadioButton.Checked = true;
            this.helpProvider1.SetHelpKeyword(this.OfflineRadioButton, "DRAVEVIO.FI.ConfigurationWizard.SelectingOnlineOrOfflineMode.html");
            this.helpProvider1.SetHelpNavigator(this.OfflineRadioButton, System.Windows.Forms.HelpNavigator.Topic);
            this.OfflineRadioButton.Location = new System.Drawing.Point(8, 56);
            this.OfflineRadioButton.Name = "OfflineRadioButton";
            this.helpProvider1.SetShowHelp(this.OfflineRadioButton, true);
            this.OfflineRadioButton.Size = new System.Drawing.Size(420, 24);
            this.OfflineRadioButton.TabIndex = 1;
            this.OfflineRadioButton.TabStop = true;
            this.OfflineRadioButton.Text = "Offline configuration";
            // 
            // OnlineRadioButton
            // 
            this.helpProvider1.SetHelpKeyword(this.OnlineRadioButton, "DRAVEVIO.FI.ConfigurationWizard.SelectingOnlineOrOfflineMode.html");
            this.helpProvider1.SetHelpNavigator(this.OnlineRadioButton, System.Windows.Forms.HelpNavigator.Topic);
            this.OnlineRadioButton.Location = new System.Drawing.Point(8, 24);
            this.OnlineRadioButton.Name = "OnlineRadioButton";
            this.helpProvider1.SetShowHelp(this.OnlineRadioButton, true);
            this.OnlineRadioButton.Size = new System.Drawing.Size(420, 24);
            this.OnlineRadioButton.TabIndex = 0;
            this.OnlineRadioButton.Text = "Online configuration";
            this.OnlineRadioButton.CheckedChanged += new System.EventHandler(this.OnlineRadioButton_CheckedChanged);
            // 
            // OrderCodePage
            // 
            this.OrderCodePage.CaptionTitle = "Order Code selection page";
            this.OrderCodePage.Controls.Add(this.lblNote);
            this.OrderCodePage.Controls.Add(this.lblVersionInfo);
            this.OrderCodePage.Controls.Add(this.lblPowerSupplyInfo);
            this.OrderCodePage.Controls.Add(this.lblOption_2Info);
            this.OrderCodePage.Controls.Add(this.lblOption_1Info);
            this.OrderCodePage.Controls.Add(this.lblFrontPanelInfo);
            this.OrderCodePage.Controls.Add(this.lblLanguageInfo);
            this.OrderCodePage.Controls.Add(this.lblCommProtocolInfo);
            this.OrderCodePage.Controls.Add(this.lblCommEthernetInfo);
            this.OrderCodePage.Controls.Add(this.lblCommSerialInfo);
            this.OrderCodePage.Controls.Add(this.lblBIOInfo);
            this.OrderCodePage.Controls.Add(this.cmbVersion);
            this.OrderCodePage.Controls.Add(this.cmbPowerSupply);
            this.OrderCodePage.Controls.Add(this.lblVersion);
            this.OrderCodePage.Controls.Add(this.lblPowerSupply);
            this.OrderCodePage.Controls.Add(this.cmbOption_2);
            this.OrderCodePage.Controls.Add(this.lblOption_2);
            this.OrderCodePage.Controls.Add(this.cmbOption_1);
            this.OrderCodePage.Controls.Add(this.lblOption_1);
            this.OrderCodePage.Controls.Add(this.cmbFrontPanel);
            this.OrderCodePage.Controls.Add(this.lblFrontPanel);
            this.OrderCodePage.Controls.Add(this.cmbLanguage);
            this.OrderCodePage.Controls.Add(this.lblLanguage);
            this.OrderCodePage.Controls.Add(this.cmbCommProtocol);
            this.OrderCodePage.Controls.Add(this.lblCommProtocol);
            this.OrderCodePage.Controls.Add(this.cmbCommEthernet);
            this.OrderCodePage.Controls.Add(this.lblCommEthernet);
            this.OrderCodePage.Controls.Add(this.cmbCommSerial);
            this.OrderCodePage.Controls.Add(this.lblCommSerial);
            this.OrderCodePage.Controls.Add(this.cmbBIO);
            this.OrderCodePage.Controls.Add(this.lblBIO);
            this.OrderCodePage.Controls.Add(this.cmbAIO);
            this.OrderCodePage.Controls.Add(this.lblAIO);
            this.OrderCodePage.Controls.Add(this.lblOrderCode);
            this.OrderCodePage.Controls.Add(this.grpOrdNumFields);
            this.OrderCodePage.Controls.Add(this.txtVersion);
            this.OrderCodePage.Controls.Add(this.txtPowerSupply);
            this.OrderCodePage.Controls.Add(this.txtOption_2);
            this.OrderCodePage.Controls.Add(this.txtOption_1);
            this.OrderCodePage.Controls.Add(this.txtFrontPanel);
            this.OrderCodePage.Controls.Add(this.txtLanguage);
            this.OrderCodePage.Controls.Add(this.txtCommProtocol);
            this.OrderCodePage.Controls.Add(this.txtCommEthernet);
            this.OrderCodePage.Controls.Add(this.txtCommSerial);
            this.OrderCodePage.Controls.Add(this.txtBIO);
            this.OrderCodePage.Controls.Add(this.txtAIO);
            this.OrderCodePage.Controls.Add(this.txtFunctionalApp);
            this.OrderCodePage.Controls.Add(this.txtMainApp);
            this.OrderCodePage.Controls.Add(this.txtStandard);
            this.OrderCodePage.Controls.Add(this.txtMounting);
            this.OrderCodePage.FullPage = false;
            this.helpProvider1.SetHelpKeyword(this.OrderCodePage, "DRAVEVIO.FI.ConfigurationWizard.SpecifyingHardwareConfiguration.html");
            this.helpProvider1.SetHelpNavigator(this.OrderCodePage, System.Windows.Forms.HelpNavigator.Topic);
            this.OrderCodePage.InactiveBackColor = System.Drawing.Color.Empty;
            this.OrderCodePage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.OrderCodePage.InactiveTextColor = System.Drawing.Color.Empty;
            this.OrderCodePage.Location = new System.Drawing.Point(0, 0);
            this.OrderCodePage.Name = "OrderCodePage";
            this.OrderCodePage.SelectBackColor = System.Drawing.Color.Empty;
            this.OrderCodePage.SelectTextBackColor = System.Drawing.Color.Empty;
            this.OrderCodePage.SelectTextColor = System.Drawing.Color.Empty;
            this.helpProvider1.SetShowHelp(this.OrderCodePage, true);
            this.OrderCodePage.Size = new System.Drawing.Size(706, 492);
            this.OrderCodePage.SubTitle = "Order Code selection";
            this.OrderCodePage.TabIndex = 4;
            this.OrderCodePage.ToolTip = "Page";
            this.OrderCodePage.Visible = false;
            this.OrderCodePage.Enter += new System.EventHandler(this.OrderCodePage_Enter);
            // 
            // lblNote
            // 
            this.lblNote.AutoSize = true;
            this.lblNote.Location = new System.Drawing.Point(8, 16);
            this.lblNote.Name = "lblNote";
            this.lblNote.Size = new System.Drawing.Size(545, 15);
            this.lblNote.TabIndex = 70;
            this.lblNote.Text = "Please paste the order code to the order code field or use the selections below to insert the order code.";
            // 
            // lblVersionInfo
            // 
            this.lblVersionInfo.AutoSize = true;
            this.lblVersionInfo.Location = new System.Drawing.Point(252, 438);
            this.lblVersionInfo.Name = "lblVersionInfo";
            this.lblVersionInfo.Size = new System.Drawing.Size(64, 15);
            this.lblVersionInfo.TabIndex = 69;
            this.lblVersionInfo.Text = "Version 1.1";
            // 
            // lblPowerSupplyInfo
            // 
            this.lblPowerSupplyInfo.AutoSize = true;
            this.lblPowerSupplyInfo.Location = new System.Drawing.Point(252, 414);
            this.lblPowerSupplyInfo.Name = "lblPowerSupplyInfo";
            this.lblPowerSupplyInfo.Size = new System.Drawing.Size(141, 15);
            this.lblPowerSupplyInfo.TabIndex = 68;
            this.lblPowerSupplyInfo.Text = "48-250 VDC, 100-240 VAC";
            // 
            // lblOption_2Info
            // 
            this.lblOption_2Info.AutoSize = true;
            this.lblOption_2Info.Location = new System.Drawing.Point(252, 390);
            this.lblOption_2Info.Name = "lblOption_2Info";
            this.lblOption_2Info.Size = new System.Drawing.Size(61, 15);
            this.lblOption_2Info.TabIndex = 67;
            this.lblOption_2Info.Text = "No option";
            // 
            // lblOption_1Info
            // 
            this.lblOption_1Info.AutoSize = true;
            this.lblOption_1Info.Location = new System.Drawing.Point(252, 366);
            this.lblOption_1Info.Name = "lblOption_1Info";
            this.lblOption_1Info.Size = new System.Drawing.Size(184, 15);
            this.lblOption_1Info.TabIndex = 66;
            this.lblOption_1Info.Text = "Arc protection and auto reclosing";
            // 
            // lblFrontPanelInfo
            // 
            this.lblFrontPanelInfo.AutoSize = true;
            this.lblFrontPanelInfo.Location = new System.Drawing.Point(252, 342);
            this.lblFrontPanelInfo.Name = "lblFrontPanelInfo";
            this.lblFrontPanelInfo.Size = new System.Drawing.Size(61, 15);
            this.lblFrontPanelInfo.TabIndex = 65;
            this.lblFrontPanelInfo.Text = "Small LCD";
            // 
            // lblLanguageInfo
            // 
            this.lblLanguageInfo.AutoSize = true;
            this.lblLanguageInfo.Location = new System.Drawing.Point(252, 318);
            this.lblLanguageInfo.Name = "lblLanguageInfo";
            this.lblLanguageInfo.Size = new System.Drawing.Size(45, 15);
            this.lblLanguageInfo.TabIndex = 64;
            this.lblLanguageInfo.Text = "English";
            // 
            // lblCommProtocolInfo
            // 
            this.lblCommProtocolInfo.AutoSize = true;
            this.lblCommProtocolInfo.Location = new System.Drawing.Point(252, 294);
            this.lblCommProtocolInfo.Name = "lblCommProtocolInfo";
            this.lblCommProtocolInfo.Size = new System.Drawing.Size(57, 15);
            this.lblCommProtocolInfo.TabIndex = 63;
            this.lblCommProtocolInfo.Text = "IEC 61850";
            // 
            // lblCommEthernetInfo
            // 
            this.lblCommEthernetInfo.AutoSize = true;
            this.lblCommEthernetInfo.Location = new System.Drawing.Point(252, 270);
            this.lblCommEthernetInfo.Name = "lblCommEthernetInfo";
            this.lblCommEthernetInfo.Size = new System.Drawing.Size(147, 15);
            this.lblCommEthernetInfo.TabIndex = 62;
            this.lblCommEthernetInfo.Text = "Ethernet 100Base TX (RJ45)";
            // 
            // lblCommSerialInfo
            // 
            this.lblCommSerialInfo.AutoSize = true;
            this.lblCommSerialInfo.Location = new System.Drawing.Point(252, 246);
            this.lblCommSerialInfo.Name = "lblCommSerialInfo";
            this.lblCommSerialInfo.Size = new System.Drawing.Size(141, 15);
            this.lblCommSerialInfo.TabIndex = 61;
            this.lblCommSerialInfo.Text = "No serial communication";
            // 
            // lblBIOInfo
            // 
            this.lblBIOInfo.AutoSize = true;
            this.lblBIOInfo.Location = new System.Drawing.Point(252, 222);
            this.lblBIOInfo.Name = "lblBIOInfo";
            this.lblBIOInfo.Size = new System.Drawing.Size(56, 15);
            this.lblBIOInfo.TabIndex = 60;
            this.lblBIOInfo.Text = "3BI+ 6BO";
            // 
            // cmbVersion
            // 
            this.cmbVersion.ContextMenuStrip = this.cmbContextMenuStrip;
            this.cmbVersion.FormattingEnabled = true;
            this.cmbVersion.Location = new System.Drawing.Point(160, 458);
            this.cmbVersion.Name = "cmbVersion";
            this.cmbVersion.Size = new System.Drawing.Size(67, 23);
            this.cmbVersion.TabIndex = 52;
            this.cmbVersion.Text = "A";
            this.cmbVersion.SelectedIndexChanged += new System.EventHandler(this.cmbVersion_SelectedIndexChanged);
            this.cmbVersion.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbVersion_KeyPress);
            // 
            // cmbContextMenuStrip
            // 
            this.cmbContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmbCopyStripMenuItem,
            this.cmbPasteStripMenuItem});
            this.cmbContextMenuStrip.Name = "cmbContextMenuStrip";
            this.cmbContextMenuStrip.Size = new System.Drawing.Size(145, 48);
            // 
            // cmbCopyStripMenuItem
            // 
            this.cmbCopyStripMenuItem.Name = "cmbCopyStripMenuItem";
            this.cmbCopyStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
            this.cmbCopyStripMenuItem.Size = new System.Drawing.Size(144, 22);
            this.cmbCopyStripMenuItem.Text = "Copy";
            this.cmbCopyStripMenuItem.Click += new System.EventHandler(this.cmbCopyStripMenuItem_click);
            // 
            // cmbPasteStripMenuItem
            // 
            this.cmbPasteStripMenuItem.Name = "cmbPasteStripMenuItem";
            this.cmbPasteStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
            this.cmbPasteStripMenuItem.Size = new System.Drawing.Size(144, 22);
            this.cmbPasteStripMenuItem.Text = "Paste";
            this.cmbPasteStripMenuItem.Click += new System.EventHandler(this.cmbPasteStripMenuItem_click);
            // 
            // cmbPowerSupply
            // 
            this.cmbPowerSupply.ContextMenuStrip = this.cmbContextMenuStrip;
            this.cmbPowerSupply.FormattingEnabled = true;
            this.cmbPowerSupply.Location = new System.Drawing.Point(160, 410);
            this.cmbPowerSupply.Name = "cmbPowerSupply";
            this.cmbPowerSupply.Size = new System.Drawing.Size(67, 23);
            this.cmbPowerSupply.TabIndex = 50;
            this.cmbPowerSupply.Text = "1";
            this.cmbPowerSupply.SelectedIndexChanged += new System.EventHandler(this.cmbPowerSupply_SelectedIndexChanged);
            this.cmbPowerSupply.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbPowerSupply_KeyPressed);
            // 
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.Location = new System.Drawing.Point(13, 438);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(46, 15);
            this.lblVersion.TabIndex = 49;
            this.lblVersion.Text = "Version";
            // 
            // lblPowerSupply
            // 
            this.lblPowerSupply.AutoSize = true;
            this.lblPowerSupply.Location = new System.Drawing.Point(13, 414);
            this.lblPowerSupply.Name = "lblPowerSupply";
            this.lblPowerSupply.Size = new System.Drawing.Size(78, 15);
            this.lblPowerSupply.TabIndex = 48;
            this.lblPowerSupply.Text = "Power supply";
            // 
            // cmbOption_2
            // 
            this.cmbOption_2.ContextMenuStrip = this.cmbContextMenuStrip;
            this.cmbOption_2.FormattingEnabled = true;
            this.cmbOption_2.Location = new System.Drawing.Point(160, 386);
            this.cmbOption_2.Name = "cmbOption_2";
            this.cmbOption_2.Size = new System.Drawing.Size(67, 23);
            this.cmbOption_2.TabIndex = 47;
            this.cmbOption_2.Text = "N";
            this.cmbOption_2.SelectedIndexChanged += new System.EventHandler(this.cmbOption_2_SelectedIndexChanged);
            this.cmbOption_2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbOption_2_KeyPress);
            // 
            // lblOption_2
            // 
            this.lblOption_2.AutoSize = true;
            this.lblOption_2.Location = new System.Drawing.Point(13, 390);
            this.lblOption_2.Name = "lblOption_2";
            this.lblOption_2.Size = new System.Drawing.Size(53, 15);
            this.lblOption_2.TabIndex = 46;
            this.lblOption_2.Text = "Option 2";
            // 
            // cmbOption_1
            // 
            this.cmbOption_1.ContextMenuStrip = this.cmbContextMenuStrip;
            this.cmbOption_1.FormattingEnabled = true;
            this.cmbOption_1.Location = new System.Drawing.Point(160, 362);
            this.cmbOption_1.Name = "cmbOption_1";
            this.cmbOption_1.Size = new System.Drawing.Size(67, 23);
            this.cmbOption_1.TabIndex = 45;
            this.cmbOption_1.Text = "C";
            this.cmbOption_1.SelectedIndexChanged += new System.EventHandler(this.cmbOption_1_SelectedIndexChanged);
            this.cmbOption_1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbOption_1_KeyPress);
            // 
            // lblOption_1
            // 
            this.lblOption_1.AutoSize = true;
            this.lblOption_1.Location = new System.Drawing.Point(13, 366);
            this.lblOption_1.Name = "lblOption_1";
            this.lblOption_1.Size = new System.Drawing.Size(53, 15);
            this.lblOption_1.TabIndex = 44;
            this.lblOption_1.Text = "Option 1";
            // 
            // cmbFrontPanel
            // 
            this.cmbFrontPanel.ContextMenuStrip = this.cmbContextMenuStrip;
            this.cmbFrontPanel.FormattingEnabled = true;
            this.cmbFrontPanel.Location = new System.Drawing.Point(160, 338);
            this.cmbFrontPanel.Name = "cmbFrontPanel";
            this.cmbFrontPanel.Size = new System.Drawing.Size(67, 23);
            this.cmbFrontPanel.TabIndex = 43;
            this.cmbFrontPanel.Text = "A";
            this.cmbFrontPanel.SelectedIndexChanged += new System.EventHandler(this.cmbFrontPanel_SelectedIndexChanged);
            this.cmbFrontPanel.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbFrontPanel_KeyPress);
            // 
            // lblFrontPanel
            // 
            this.lblFrontPanel.AutoSize = true;
            this.lblFrontPanel.Location = new System.Drawing.Point(13, 342);
            this.lblFrontPanel.Name = "lblFrontPanel";
            this.lblFrontPanel.Size = new System.Drawing.Size(67, 15);
            this.lblFrontPanel.TabIndex = 42;
            this.lblFrontPanel.Text = "Front panel";
            // 
            // cmbLanguage
            // 
            this.cmbLanguage.ContextMenuStrip = this.cmbContextMenuStrip;
            this.cmbLanguage.FormattingEnabled = true;
            this.cmbLanguage.Location = new System.Drawing.Point(160, 314);
            this.cmbLanguage.Name = "cmbLanguage";
            this.cmbLanguage.Size = new System.Drawing.Size(67, 23);
            this.cmbLanguage.TabIndex = 41;
            this.cmbLanguage.Text = "1";
            this.cmbLanguage.SelectedIndexChanged += new System.EventHandler(this.cmbLanguage_SelectedIndexChanged);
            this.cmbLanguage.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbLanguage_KeyPress);
            // 
            // lblLanguage
            // 
            this.lblLanguage.AutoSize = true;
            this.lblLanguage.Location = new System.Drawing.Point(13, 318);
            this.lblLanguage.Name = "lblLanguage";
            this.lblLanguage.Size = new System.Drawing.Size(59, 15);
            this.lblLanguage.TabIndex = 40;
            this.lblLanguage.Text = "Language";
            // 
            // cmbCommProtocol
            // 
            this.cmbCommProtocol.ContextMenuStrip = this.cmbContextMenuStrip;
            this.cmbCommProtocol.FormattingEnabled = true;
            this.cmbCommProtocol.Location = new System.Drawing.Point(160, 290);
            this.cmbCommProtocol.Name = "cmbCommProtocol";
            this.cmbCommProtocol.Size = new System.Drawing.Size(67, 23);
            this.cmbCommProtocol.TabIndex = 39;
            this.cmbCommProtocol.Text = "A";
            this.cmbCommProtocol.SelectedIndexChanged += new System.EventHandler(this.cmbCommProtocol_SelectedIndexChanged);
            this.cmbCommProtocol.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbCommProtocol_KeyPress);
            // 
            // lblCommProtocol
            // 
            this.lblCommProtocol.AutoSize = true;
            this.lblCommProtocol.Location = new System.Drawing.Point(13, 294);
            this.lblCommProtocol.Name = "lblCommProtocol";
            this.lblCommProtocol.Size = new System.Drawing.Size(145, 15);
            this.lblCommProtocol.TabIndex = 38;
            this.lblCommProtocol.Text = "Communication, protocol";
            // 
            // cmbCommEthernet
            // 
            this.cmbCommEthernet.ContextMenuStrip = this.cmbContextMenuStrip;
            this.cmbCommEthernet.FormattingEnabled = true;
            this.cmbCommEthernet.Location = new System.Drawing.Point(160, 266);
            this.cmbCommEthernet.Name = "cmbCommEthernet";
            this.cmbCommEthernet.Size = new System.Drawing.Size(67, 23);
            this.cmbCommEthernet.TabIndex = 37;
            this.cmbCommEthernet.Text = "B";
            this.cmbCommEthernet.SelectedIndexChanged += new System.EventHandler(this.cmbCommEthernet_SelectedIndexChanged);
            this.cmbCommEthernet.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbCommEthernet_KeyPress);
            // 
            // lblCommEthernet
            // 
            this.lblCommEthernet.AutoSize = true;
            this.lblCommEthernet.Location = new System.Drawing.Point(13, 270);
            this.lblCommEthernet.Name = "lblCommEthernet";
            this.lblCommEthernet.Size = new System.Drawing.Size(144, 15);
            this.lblCommEthernet.TabIndex = 36;
            this.lblCommEthernet.Text = "Communication, ethernet";
            // 
            // cmbCommSerial
            // 
            this.cmbCommSerial.ContextMenuStrip = this.cmbContextMenuStrip;
            this.cmbCommSerial.FormattingEnabled = true;
            this.cmbCommSerial.Location = new System.Drawing.Point(160, 242);
            this.cmbCommSerial.Name = "cmbCommSerial";
            this.cmbCommSerial.Size = new System.Drawing.Size(67, 23);
            this.cmbCommSerial.TabIndex = 35;
            this.cmbCommSerial.Text = "N";
            this.cmbCommSerial.SelectedIndexChanged += new System.EventHandler(this.cmbCommSerial_SelectedIndexChanged);
            this.cmbCommSerial.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbCommSerial_KeyPress);
            // 
            // lblCommSerial
            // 
            this.lblCommSerial.AutoSize = true;
            this.lblCommSerial.Location = new System.Drawing.Point(13, 246);
            this.lblCommSerial.Name = "lblCommSerial";
            this.lblCommSerial.Size = new System.Drawing.Size(127, 15);
            this.lblCommSerial.TabIndex = 33;
            this.lblCommSerial.Text = "Communication, serial";
            // 
            // cmbBIO
            // 
            this.cmbBIO.ContextMenuStrip = this.cmbContextMenuStrip;
            this.cmbBIO.FormattingEnabled = true;
            this.cmbBIO.Location = new System.Drawing.Point(160, 218);
            this.cmbBIO.Name = "cmbBIO";
            this.cmbBIO.Size = new System.Drawing.Size(67, 23);
            this.cmbBIO.TabIndex = 32;
            this.cmbBIO.Text = "AB";
            this.cmbBIO.SelectedIndexChanged += new System.EventHandler(this.cmbBIO_SelectedIndexChanged);
            this.cmbBIO.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbBIO_KeyPress);
            // 
            // lblBIO
            // 
            this.lblBIO.AutoSize = true;
            this.lblBIO.Location = new System.Drawing.Point(13, 222);
            this.lblBIO.Name = "lblBIO";
            this.lblBIO.Size = new System.Drawing.Size(123, 15);
            this.lblBIO.TabIndex = 31;
            this.lblBIO.Text = "Binary inputs, outputs";
            // 
            // cmbAIO
            // 
            this.cmbAIO.ContextMenuStrip = this.cmbContextMenuStrip;
            this.cmbAIO.FormattingEnabled = true;
            this.cmbAIO.Location = new System.Drawing.Point(160, 194);
            this.cmbAIO.Name = "cmbAIO";
            this.cmbAIO.Size = new System.Drawing.Size(67, 23);
            this.cmbAIO.TabIndex = 30;
            this.cmbAIO.Text = "AC";
            this.cmbAIO.SelectedIndexChanged += new System.EventHandler(this.cmbAIO_SelectedIndexChanged);
            this.cmbAIO.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbAIO_KeyPress);
            // 
            // lblAIO
            // 
            this.lblAIO.AutoSize = true;
            this.lblAIO.Location = new System.Drawing.Point(13, 198);
            this.lblAIO.Name = "lblAIO";
            this.lblAIO.Size = new System.Drawing.Size(128, 15);
            this.lblAIO.TabIndex = 29;
            this.lblAIO.Text = "Analog inputs, outputs";
            // 
            // lblOrderCode
            // 
            this.lblOrderCode.AutoSize = true;
            this.lblOrderCode.Location = new System.Drawing.Point(8, 46);
            this.lblOrderCode.Name = "lblOrderCode";
            this.lblOrderCode.Size = new System.Drawing.Size(66, 15);
            this.lblOrderCode.TabIndex = 20;
            this.lblOrderCode.Text = "Order code";
            this.lblOrderCode.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // grpOrdNumFields
            // 
            this.grpOrdNumFields.Controls.Add(this.lblMountingInfo);
            this.grpOrdNumFields.Controls.Add(this.lblStandard);
            this.grpOrdNumFields.Controls.Add(this.cmbStandard);
            this.grpOrdNumFields.Controls.Add(this.lblStandardInfo);
            this.grpOrdNumFields.Controls.Add(this.lblMainApp);
            this.grpOrdNumFields.Controls.Add(this.cmbMainApp);
            this.grpOrdNumFields.Controls.Add(this.lblMainAppInfo);
            this.grpOrdNumFields.Controls.Add(this.lblFunctionalApp);
            this.grpOrdNumFields.Controls.Add(this.cmbFunctionalApp);
            this.grpOrdNumFields.Controls.Add(this.lblFunctionalAppInfo);
            this.grpOrdNumFields.Controls.Add(this.cmbMounting);
            this.grpOrdNumFields.Controls.Add(this.lblAIOInfo);
            this.grpOrdNumFields.Controls.Add(this.lblMounting);
            this.grpOrdNumFields.Location = new System.Drawing.Point(0, 72);
            this.grpOrdNumFields.Name = "grpOrdNumFields";
            this.grpOrdNumFields.Size = new System.Drawing.Size(703, 419);
            this.grpOrdNumFields.TabIndex = 71;
            this.grpOrdNumFields.TabStop = false;
            this.grpOrdNumFields.Text = "Order code selection";
            // 
            // lblMountingInfo
            // 
            this.lblMountingInfo.AutoSize = true;
            this.lblMountingInfo.Location = new System.Drawing.Point(252, 16);
            this.lblMountingInfo.Name = "lblMountingInfo";
            this.lblMountingInfo.Size = new System.Drawing.Size(189, 15);
            this.lblMountingInfo.TabIndex = 55;
            this.lblMountingInfo.Text = "Complete REF 615 (including case)";
            // 
            // lblStandard
            // 
            this.lblStandard.AutoSize = true;
            this.lblStandard.Location = new System.Drawing.Point(13, 39);
            this.lblStandard.Name = "lblStandard";
            this.lblStandard.Size = new System.Drawing.Size(54, 15);
            this.lblStandard.TabIndex = 23;
            this.lblStandard.Text = "Standard";
            // 
            // cmbStandard
            // 
            this.cmbStandard.ContextMenuStrip = this.cmbContextMenuStrip;
            this.cmbStandard.FormattingEnabled = true;
            this.cmbStandard.Location = new System.Drawing.Point(160, 36);
            this.cmbStandard.Name = "cmbStandard";
            this.cmbStandard.Size = new System.Drawing.Size(67, 23);
            this.cmbStandard.TabIndex = 24;
            this.cmbStandard.Text = "B";
            this.cmbStandard.SelectedIndexChanged += new System.EventHandler(this.cmbStandard_SelectedIndexChanged);
            this.cmbStandard.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbStandard_KeyPress);
            // 
            // lblStandardInfo
            // 
            this.lblStandardInfo.AutoSize = true;
            this.lblStandardInfo.Location = new System.Drawing.Point(252, 39);
            this.lblStandardInfo.Name = "lblStandardInfo";
            this.lblStandardInfo.Size = new System.Drawing.Size(24, 15);
            this.lblStandardInfo.TabIndex = 56;
            this.lblStandardInfo.Text = "IEC";
            // 
            // lblMainApp
            // 
            this.lblMainApp.AutoSize = true;
            this.lblMainApp.Location = new System.Drawing.Point(13, 60);
            this.lblMainApp.Name = "lblMainApp";
            this.lblMainApp.Size = new System.Drawing.Size(96, 15);
            this.lblMainApp.TabIndex = 25;
            this.lblMainApp.Text = "Main application";
            // 
            // cmbMainApp
            // 
            this.cmbMainApp.ContextMenuStrip = this.cmbContextMenuStrip;
            this.cmbMainApp.FormattingEnabled = true;
            this.cmbMainApp.Location = new System.Drawing.Point(160, 60);
            this.cmbMainApp.Name = "cmbMainApp";
            this.cmbMainApp.Size = new System.Drawing.Size(67, 23);
            this.cmbMainApp.TabIndex = 26;
            this.cmbMainApp.Text = "F";
            this.cmbMainApp.SelectedIndexChanged += new System.EventHandler(this.cmbMainApp_SelectedIndexChanged);
            this.cmbMainApp.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbMainApp_KeyPress);
            // 
            // lblMainAppInfo
            // 
            this.lblMainAppInfo.AutoSize = true;
            this.lblMainAppInfo.Location = new System.Drawing.Point(252, 63);
            this.lblMainAppInfo.Name = "lblMainAppInfo";
            this.lblMainAppInfo.Size = new System.Drawing.Size(164, 15);
            this.lblMainAppInfo.TabIndex = 57;
            this.lblMainAppInfo.Text = "Feeder protection and control";
            // 
            // lblFunctionalApp
            // 
            this.lblFunctionalApp.AutoSize = true;
            this.lblFunctionalApp.Location = new System.Drawing.Point(13, 85);
            this.lblFunctionalApp.Name = "lblFunctionalApp";
            this.lblFunctionalApp.Size = new System.Drawing.Size(125, 15);
            this.lblFunctionalApp.TabIndex = 27;
            this.lblFunctionalApp.Text = "Functional application";
            // 
            // cmbFunctionalApp
            // 
            this.cmbFunctionalApp.ContextMenuStrip = this.cmbContextMenuStrip;
            this.cmbFunctionalApp.FormattingEnabled = true;
            this.cmbFunctionalApp.Location = new System.Drawing.Point(160, 85);
            this.cmbFunctionalApp.Name = "cmbFunctionalApp";
            this.cmbFunctionalApp.Size = new System.Drawing.Size(67, 23);
            this.cmbFunctionalApp.TabIndex = 28;
            this.cmbFunctionalApp.Text = "C";
            this.cmbFunctionalApp.SelectedIndexChanged += new System.EventHandler(this.cmbFunctionalApp_SelectedIndexChanged);
            this.cmbFunctionalApp.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbFunctionalApp_KeyPress);
            // 
            // lblFunctionalAppInfo
            // 
            this.lblFunctionalAppInfo.AutoSize = true;
            this.lblFunctionalAppInfo.Location = new System.Drawing.Point(252, 85);
            this.lblFunctionalAppInfo.Name = "lblFunctionalAppInfo";
            this.lblFunctionalAppInfo.Size = new System.Drawing.Size(638, 45);
            this.lblFunctionalAppInfo.TabIndex = 58;
            this.lblFunctionalAppInfo.Text = resources.GetString("lblFunctionalAppInfo.Text");
            // 
            // cmbMounting
            // 
            this.cmbMounting.ContextMenuStrip = this.cmbContextMenuStrip;
            this.cmbMounting.FormattingEnabled = true;
            this.cmbMounting.Location = new System.Drawing.Point(160, 13);
            this.cmbMounting.Name = "cmbMounting";
            this.cmbMounting.Size = new System.Drawing.Size(67, 23);
            this.cmbMounting.TabIndex = 22;
            this.cmbMounting.Text = "H";
            this.cmbMounting.SelectedIndexChanged += new System.EventHandler(this.cmbMounting_SelectedIndexChanged);
            this.cmbMounting.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbMounting_KeyPress);
            // 
            // lblAIOInfo
            // 
            this.lblAIOInfo.AutoSize = true;
            this.lblAIOInfo.Location = new System.Drawing.Point(252, 130);
            this.lblAIOInfo.Name = "lblAIOInfo";
            this.lblAIOInfo.Size = new System.Drawing.Size(93, 15);
            this.lblAIOInfo.TabIndex = 59;
            this.lblAIOInfo.Text = "4I + U0 (Io 1/5A)";
            // 
            // lblMounting
            // 
            this.lblMounting.AutoSize = true;
            this.lblMounting.Location = new System.Drawing.Point(13, 16);
            this.lblMounting.Name = "lblMounting";
            this.lblMounting.Size = new System.Drawing.Size(24, 15);
            this.lblMounting.TabIndex = 21;
            this.lblMounting.Text = "IED";
            // 
            // txtVersion
            // 
            this.txtVersion.ContextMenuStrip = this.txtContextMenuStrip;
            this.txtVersion.Location = new System.Drawing.Point(484, 43);
            this.txtVersion.Name = "txtVersion";
            this.txtVersion.Size = new System.Drawing.Size(31, 23);
            this.txtVersion.TabIndex = 17;
            this.txtVersion.Text = "A";
            this.txtVersion.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtVersion.TextChanged += new System.EventHandler(this.txtVersion_TextChanged);
            // 
            // txtPowerSupply
            // 
            this.txtPowerSupply.ContextMenuStrip = this.txtContextMenuStrip;
            this.txtPowerSupply.Location = new System.Drawing.Point(456, 43);
            this.txtPowerSupply.Name = "txtPowerSupply";
            this.txtPowerSupply.Size = new System.Drawing.Size(22, 23);
            this.txtPowerSupply.TabIndex = 15;
            this.txtPowerSupply.Text = "1";
            this.txtPowerSupply.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtPowerSupply.TextChanged += new System.EventHandler(this.txtPowerSupply_TextChanged);
            // 
            // txtOption_2
            // 
            this.txtOption_2.ContextMenuStrip = this.txtContextMenuStrip;
            this.txtOption_2.Location = new System.Drawing.Point(429, 43);
            this.txtOption_2.Name = "txtOption_2";
            this.txtOption_2.Size = new System.Drawing.Size(22, 23);
            this.txtOption_2.TabIndex = 14;
            this.txtOption_2.Text = "N";
            this.txtOption_2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtOption_2.TextChanged += new System.EventHandler(this.txtOption_2_TextChanged);
            // 
            // txtOption_1
            // 
            this.txtOption_1.ContextMenuStrip = this.txtContextMenuStrip;
            this.txtOption_1.Location = new System.Drawing.Point(402, 43);
            this.txtOption_1.Name = "txtOption_1";
            this.txtOption_1.Size = new System.Drawing.Size(22, 23);
            this.txtOption_1.TabIndex = 13;
            this.txtOption_1.Text = "C";
            this.txtOption_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtOption_1.TextChanged += new System.EventHandler(this.txtOption_1_TextChanged);
            // 
            // txtFrontPanel
            // 
            this.txtFrontPanel.ContextMenuStrip = this.txtContextMenuStrip;
            this.txtFrontPanel.Location = new System.Drawing.Point(375, 43);
            this.txtFrontPanel.Name = "txtFrontPanel";
            this.txtFrontPanel.Size = new System.Drawing.Size(22, 23);
            this.txtFrontPanel.TabIndex = 12;
            this.txtFrontPanel.Text = "A";
            this.txtFrontPanel.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtFrontPanel.TextChanged += new System.EventHandler(this.txtFrontPanel_TextChanged);
            // 
            // txtLanguage
            // 
            this.txtLanguage.ContextMenuStrip = this.txtContextMenuStrip;
            this.txtLanguage.Location = new System.Drawing.Point(348, 43);
            this.txtLanguage.Name = "txtLanguage";
            this.txtLanguage.Size = new System.Drawing.Size(22, 23);
            this.txtLanguage.TabIndex = 11;
            this.txtLanguage.Text = "1";
            this.txtLanguage.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtLanguage.TextChanged += new System.EventHandler(this.txtLanguage_TextChanged);
            // 
            // txtCommProtocol
            // 
            this.txtCommProtocol.ContextMenuStrip = this.txtContextMenuStrip;
            this.txtCommProtocol.Location = new System.Drawing.Point(321, 43);
            this.txtCommProtocol.Name = "txtCommProtocol";
            this.txtCommProtocol.Size = new System.Drawing.Size(22, 23);
            this.txtCommProtocol.TabIndex = 10;
            this.txtCommProtocol.Text = "A";
            this.txtCommProtocol.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtCommProtocol.TextChanged += new System.EventHandler(this.txtCommProtocol_TextChanged);
            // 
            // txtCommEthernet
            // 
            this.txtCommEthernet.ContextMenuStrip = this.txtContextMenuStrip;
            this.txtCommEthernet.Location = new System.Drawing.Point(294, 43);
            this.txtCommEthernet.Name = "txtCommEthernet";
            this.txtCommEthernet.Size = new System.Drawing.Size(22, 23);
            this.txtCommEthernet.TabIndex = 9;
            this.txtCommEthernet.Text = "B";
            this.txtCommEthernet.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtCommEthernet.TextChanged += new System.EventHandler(this.txtCommEthernet_TextChanged);
            // 
            // txtCommSerial
            // 
            this.txtCommSerial.ContextMenuStrip = this.txtContextMenuStrip;
            this.txtCommSerial.Location = new System.Drawing.Point(267, 43);
            this.txtCommSerial.Name = "txtCommSerial";
            this.txtCommSerial.Size = new System.Drawing.Size(22, 23);
            this.txtCommSerial.TabIndex = 8;
            this.txtCommSerial.Text = "N";
            this.txtCommSerial.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtCommSerial.TextChanged += new System.EventHandler(this.txtCommSerial_TextChanged);
            // 
            // txtBIO
            // 
            this.txtBIO.ContextMenuStrip = this.txtContextMenuStrip;
            this.txtBIO.Location = new System.Drawing.Point(231, 43);
            this.txtBIO.Name = "txtBIO";
            this.txtBIO.Size = new System.Drawing.Size(31, 23);
            this.txtBIO.TabIndex = 7;
            this.txtBIO.Text = "AB";
            this.txtBIO.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtBIO.TextChanged += new System.EventHandler(this.txtBIO_TextChanged);
            // 
            // txtAIO
            // 
            this.txtAIO.ContextMenuStrip = this.txtContextMenuStrip;
            this.txtAIO.Location = new System.Drawing.Point(195, 43);
            this.txtAIO.Name = "txtAIO";
            this.txtAIO.Size = new System.Drawing.Size(31, 23);
            this.txtAIO.TabIndex = 6;
            this.txtAIO.Text = "AC";
            this.txtAIO.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtAIO.TextChanged += new System.EventHandler(this.txtAIO_TextChanged);
            // 
            // txtFunctionalApp
            // 
            this.txtFunctionalApp.ContextMenuStrip = this.txtContextMenuStrip;
            this.txtFunctionalApp.Location = new System.Drawing.Point(168, 43);
            this.txtFunctionalApp.Name = "txtFunctionalApp";
            this.txtFunctionalApp.Size = new System.Drawing.Size(22, 23);
            this.txtFunctionalApp.TabIndex = 5;
            this.txtFunctionalApp.Text = "C";
            this.txtFunctionalApp.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtFunctionalApp.TextChanged += new System.EventHandler(this.txtFunctionalApp_TextChanged);
            // 
            // txtMainApp
            // 
            this.txtMainApp.ContextMenuStrip = this.txtContextMenuStrip;
            this.txtMainApp.Location = new System.Drawing.Point(141, 43);
            this.txtMainApp.Name = "txtMainApp";
            this.txtMainApp.Size = new System.Drawing.Size(22, 23);
            this.txtMainApp.TabIndex = 4;
            this.txtMainApp.Text = "F";
            this.txtMainApp.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtMainApp.TextChanged += new System.EventHandler(this.txtMainApp_TextChanged);
            // 
            // txtStandard
            // 
            this.txtStandard.ContextMenuStrip = this.txtContextMenuStrip;
            this.txtStandard.Location = new System.Drawing.Point(114, 43);
            this.txtStandard.Name = "txtStandard";
            this.txtStandard.Size = new System.Drawing.Size(22, 23);
            this.txtStandard.TabIndex = 3;
            this.txtStandard.Text = "B";
            this.txtStandard.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtStandard.TextChanged += new System.EventHandler(this.txtStandard_TextChanged);
            // 
            // txtMounting
            // 
            this.txtMounting.ContextMenuStrip = this.txtContextMenuStrip;
            this.txtMounting.Location = new System.Drawing.Point(87, 43);
            this.txtMounting.Name = "txtMounting";
            this.txtMounting.Size = new System.Drawing.Size(22, 23);
            this.txtMounting.TabIndex = 2;
            this.txtMounting.Text = "H";
            this.txtMounting.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtMounting.TextChanged += new System.EventHandler(this.txtMounting_TextChanged);
            // 
            // EditionSelectionPage
            // 
            this.EditionSelectionPage.CaptionTitle = "Version Selection";
            this.EditionSelectionPage.Controls.Add(this.lblEdition2);
            this.EditionSelectionPage.Controls.Add(this.lblEdition2Note);
            this.EditionSelectionPage.Controls.Add(this.cmbEdition2);
            this.EditionSelectionPage.FullPage = false;
            this.helpProvider1.SetHelpKeyword(this.EditionSelectionPage, "DRAVEVIO.FI.ConfigurationWizard.EditionSelection.html");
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
            this.EditionSelectionPage.SubTitle = "Version Selection Page";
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
            this.lblEdition2.Text = "IEC 61850 protocol edition";
            this.lblEdition2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblEdition2Note
            // 
            this.lblEdition2Note.AutoSize = true;
            this.lblEdition2Note.Location = new System.Drawing.Point(8, 16);
            this.lblEdition2Note.Name = "lblEdition2Note";
            this.lblEdition2Note.Size = new System.Drawing.Size(362, 13);
            this.lblEdition2Note.TabIndex = 70;
            this.lblEdition2Note.Text = "Select SCL edition and click the \'Next\' button to generate the configuration.";
            // 
            // cmbEdition2
            // 
            this.cmbEdition2.ContextMenuStrip = this.cmbContextMenuStrip;
            this.cmbEdition2.FormattingEnabled = true;
            this.helpProvider1.SetHelpKeyword(this.cmbEdition2, "DRAVEVIO.FI.ConfigurationWizard.SelectingOnlineOrOfflineMode.html");
            this.helpProvider1.SetHelpNavigator(this.cmbEdition2, System.Windows.Forms.HelpNavigator.Topic);
            this.cmbEdition2.Location = new System.Drawing.Point(189, 93);
            this.cmbEdition2.Name = "cmbEdition2";
            this.helpProvider1.SetShowHelp(this.cmbEdition2, true);
            this.cmbEdition2.Size = new System.Drawing.Size(100, 21);
            this.cmbEdition2.TabIndex = 1;
            this.cmbEdition2.Text = "Ed 2";
            this.cmbEdition2.SelectedIndexChanged += new System.EventHandler(this.cmbEdition2_SelectedIndexChanged);
            this.cmbEdition2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbEdition2_KeyPress);
            // 
            // FinishPage
            // 
            this.FinishPage.CaptionTitle = "Setup complete";
            this.FinishPage.Controls.Add(this.label2);
            this.FinishPage.Controls.Add(this.lbl_IED_Type);
            this.FinishPage.Controls.Add(this.lbl_IED_Version);
            this.FinishPage.Controls.Add(this.lbl_IP_Address);
            this.FinishPage.Controls.Add(this.lbl_OrderNumber);
            this.FinishPage.Controls.Add(this.txt_IED_Type);
            this.FinishPage.Controls.Add(this.txt_IED_Version);
            this.FinishPage.Controls.Add(this.txt_IP_Address);
            this.FinishPage.Controls.Add(this.txt_OrderNumber);
            this.FinishPage.FullPage = false;
            this.helpProvider1.SetHelpKeyword(this.FinishPage, "DRAVEVIO.FI.ConfigurationWizard.CompletingTheSetup.html");
            this.helpProvider1.SetHelpNavigator(this.FinishPage, System.Windows.Forms.HelpNavigator.Topic);
            this.FinishPage.InactiveBackColor = System.Drawing.Color.Empty;
            this.FinishPage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.FinishPage.InactiveTextColor = System.Drawing.Color.Empty;
            this.FinishPage.Location = new System.Drawing.Point(0, 0);
            this.FinishPage.Name = "FinishPage";
            this.FinishPage.SelectBackColor = System.Drawing.Color.Empty;
            this.FinishPage.Selected = false;
            this.FinishPage.SelectTextBackColor = System.Drawing.Color.Empty;
            this.FinishPage.SelectTextColor = System.Drawing.Color.Empty;
            this.helpProvider1.SetShowHelp(this.FinishPage, true);
            this.FinishPage.Size = new System.Drawing.Size(706, 492);
            this.FinishPage.SubTitle = "Setup complete";
            this.FinishPage.TabIndex = 5;
            this.FinishPage.ToolTip = "Page";
            this.FinishPage.Visible = false;
            this.FinishPage.Enter += new System.EventHandler(this.FinishPage_Enter);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(29, 40);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(385, 30);
            this.label2.TabIndex = 0;
            this.label2.Text = "Setup is complete. The configuration that is made for the selected IED is below";
            // 
            // lbl_IED_Type
            // 
            this.lbl_IED_Type.AutoSize = true;
            this.lbl_IED_Type.Location = new System.Drawing.Point(29, 97);
            this.lbl_IED_Type.Name = "lbl_IED_Type";
            this.lbl_IED_Type.Size = new System.Drawing.Size(53, 15);
            this.lbl_IED_Type.TabIndex = 77;
            this.lbl_IED_Type.Text = "IED Type";
            // 
            // lbl_IED_Version
            // 
            this.lbl_IED_Version.AutoSize = true;
            this.lbl_IED_Version.Location = new System.Drawing.Point(29, 142);
            this.lbl_IED_Version.Name = "lbl_IED_Version";
            this.lbl_IED_Version.Size = new System.Drawing.Size(66, 15);
            this.lbl_IED_Version.TabIndex = 78;
            this.lbl_IED_Version.Text = "IED Version";
            // 
            // lbl_IP_Address
            // 
            this.lbl_IP_Address.AutoSize = true;
            this.lbl_IP_Address.Location = new System.Drawing.Point(29, 187);
            this.lbl_IP_Address.Name = "lbl_IP_Address";
            this.lbl_IP_Address.Size = new System.Drawing.Size(96, 15);
            this.lbl_IP_Address.TabIndex = 79;
            this.lbl_IP_Address.Text = "IP Address of IED";
            // 
            // lbl_OrderNumber
            // 
            this.lbl_OrderNumber.AutoSize = true;
            this.lbl_OrderNumber.Location = new System.Drawing.Point(29, 232);
            this.lbl_OrderNumber.Name = "lbl_OrderNumber";
            this.lbl_OrderNumber.Size = new System.Drawing.Size(84, 15);
            this.lbl_OrderNumber.TabIndex = 80;
            this.lbl_OrderNumber.Text = "Order Number";
            // 
            // txt_IED_Type
            // 
            this.txt_IED_Type.BackColor = System.Drawing.SystemColors.Control;
            this.txt_IED_Type.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txt_IED_Type.CausesValidation = false;
            this.txt_IED_Type.Location = new System.Drawing.Point(189, 93);
            this.txt_IED_Type.Margin = new System.Windows.Forms.Padding(6);
            this.txt_IED_Type.Name = "txt_IED_Type";
            this.txt_IED_Type.ReadOnly = true;
            this.txt_IED_Type.Size = new System.Drawing.Size(220, 23);
            this.txt_IED_Type.TabIndex = 81;
            this.txt_IED_Type.TabStop = false;
            // 
            // txt_IED_Version
            // 
            this.txt_IED_Version.BackColor = System.Drawing.SystemColors.Control;
            this.txt_IED_Version.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txt_IED_Version.CausesValidation = false;
            this.txt_IED_Version.Location = new System.Drawing.Point(189, 138);
            this.txt_IED_Version.Margin = new System.Windows.Forms.Padding(6);
            this.txt_IED_Version.Name = "txt_IED_Version";
            this.txt_IED_Version.ReadOnly = true;
            this.txt_IED_Version.Size = new System.Drawing.Size(220, 23);
            this.txt_IED_Version.TabIndex = 82;
            this.txt_IED_Version.TabStop = false;
            // 
            // txt_IP_Address
            // 
            this.txt_IP_Address.BackColor = System.Drawing.SystemColors.Control;
            this.txt_IP_Address.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txt_IP_Address.CausesValidation = false;
            this.txt_IP_Address.Location = new System.Drawing.Point(189, 183);
            this.txt_IP_Address.Margin = new System.Windows.Forms.Padding(6);
            this.txt_IP_Address.Name = "txt_IP_Address";
            this.txt_IP_Address.ReadOnly = true;
            this.txt_IP_Address.Size = new System.Drawing.Size(220, 23);
            this.txt_IP_Address.TabIndex = 83;
            this.txt_IP_Address.TabStop = false;
            // 
            // txt_OrderNumber
            // 
            this.txt_OrderNumber.BackColor = System.Drawing.SystemColors.Control;
            this.txt_OrderNumber.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txt_OrderNumber.CausesValidation = false;
            this.txt_OrderNumber.Location = new System.Drawing.Point(189, 228);
            this.txt_OrderNumber.Margin = new System.Windows.Forms.Padding(6);
            this.txt_OrderNumber.Name = "txt_OrderNumber";
            this.txt_OrderNumber.ReadOnly = true;
            this.txt_OrderNumber.Size = new System.Drawing.Size(220, 23);
            this.txt_OrderNumber.TabIndex = 84;
            this.txt_OrderNumber.TabStop = false;
            // 
            // txtContextMenuStrip
            // 
            this.txtContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.txtCopyStripMenuItem,
            this.txtPasteStripMenuItem});
            this.txtContextMenuStrip.Name = "txtContextMenuStrip";
            this.txtContextMenuStrip.Size = new System.Drawing.Size(145, 48);
            // 
            // txtCopyStripMenuItem
            // 
            this.txtCopyStripMenuItem.Name = "txtCopyStripMenuItem";
            this.txtCopyStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
            this.txtCopyStripMenuItem.Size = new System.Drawing.Size(32, 19);
            this.txtCopyStripMenuItem.Text = "Copy";
            this.txtCopyStripMenuItem.Click += new System.EventHandler(this.txtCopyStripMenuItem_click);
            // 
            // txtPasteStripMenuItem
            // 
            this.txtPasteStripMenuItem.Name = "txtPasteStripMenuItem";
            this.txtPasteStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
            this.txtPasteStripMenuItem.Size = new System.Drawing.Size(32, 19);
            this.txtPasteStripMenuItem.Text = "Paste";
            this.txtPasteStripMenuItem.Click += new System.EventHandler(this.txtPasteStripMenuItem_click);
            // 
            // ConfigurationWizardTiger
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(706, 585);
            this.helpProvider1.SetHelpKeyword(this, "DRAVEVIO.FI.ConfigurationWizard.IEDConfigurationWizard.html");
            this.helpProvider1.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigurationWizardTiger";
            this.helpProvider1.SetShowHelp(this, true);
            this.Controls.SetChildIndex(this.wizardControl, 0);
            this.OnlineOfflinePage.ResumeLayout(false);
            this.ConfigurationModeGroupBox.ResumeLayout(false);
            this.OrderCodePage.ResumeLayout(false);
            this.OrderCodePage.PerformLayout();
            this.cmbContextMenuStrip.ResumeLayout(false);
            this.grpOrdNumFields.ResumeLayout(false);
            this.grpOrdNumFields.PerformLayout();
            this.EditionSelectionPage.ResumeLayout(false);
            this.EditionSelectionPage.PerformLayout();
            this.FinishPage.ResumeLayout(false);
            this.FinishPage.PerformLayout();
            this.txtContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
