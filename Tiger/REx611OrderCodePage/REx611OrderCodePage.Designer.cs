namespace DRAVEVIO.FI.REx611OrderCodePage
{
    partial class REx611OrderCodePage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(REx611OrderCodePage));
            this.wizardPageOrderCodeSelection = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.buttonScanGenerate = new System.Windows.Forms.Button();
            this.txtVersion = new System.Windows.Forms.TextBox();
            this.txtReserved = new System.Windows.Forms.TextBox();
            this.txtPowerSupply = new System.Windows.Forms.TextBox();
            this.txtOption_2 = new System.Windows.Forms.TextBox();
            this.txtLanguage = new System.Windows.Forms.TextBox();
            this.txtOption_1 = new System.Windows.Forms.TextBox();
            this.txtCommProtocol = new System.Windows.Forms.TextBox();
            this.txtCommEthernet = new System.Windows.Forms.TextBox();
            this.txtAIO = new System.Windows.Forms.TextBox();
            this.txtFunctionalApp = new System.Windows.Forms.TextBox();
            this.txtStandard = new System.Windows.Forms.TextBox();
            this.groupBoxOrderCodeSelection = new System.Windows.Forms.GroupBox();
            this.labelVersionDescription = new System.Windows.Forms.Label();
            this.comboBoxVersion = new System.Windows.Forms.ComboBox();
            this.cmsEmpty = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.lblVersion = new System.Windows.Forms.Label();
            this.labelPowerSupplyDescription = new System.Windows.Forms.Label();
            this.comboBoxPowerSupply = new System.Windows.Forms.ComboBox();
            this.labelPowerSupply = new System.Windows.Forms.Label();
            this.labelReservedDescription = new System.Windows.Forms.Label();
            this.comboBoxReserved = new System.Windows.Forms.ComboBox();
            this.labelReserved = new System.Windows.Forms.Label();
            this.labelOption2Description = new System.Windows.Forms.Label();
            this.comboBoxOption2 = new System.Windows.Forms.ComboBox();
            this.labelOption2 = new System.Windows.Forms.Label();
            this.labelOption1Description = new System.Windows.Forms.Label();
            this.comboBoxOption1 = new System.Windows.Forms.ComboBox();
            this.labelOption1 = new System.Windows.Forms.Label();
            this.labelLanguageDescription = new System.Windows.Forms.Label();
            this.comboBoxLanguage = new System.Windows.Forms.ComboBox();
            this.labelLanguage = new System.Windows.Forms.Label();
            this.labelComProtocolDescription = new System.Windows.Forms.Label();
            this.comboBoxComProtocol = new System.Windows.Forms.ComboBox();
            this.labelComProtocol = new System.Windows.Forms.Label();
            this.labelCommModuleDescription = new System.Windows.Forms.Label();
            this.comboBoxCommModule = new System.Windows.Forms.ComboBox();
            this.labelCommModule = new System.Windows.Forms.Label();
            this.labelAIMIoDescription = new System.Windows.Forms.Label();
            this.comboBoxAIMIo = new System.Windows.Forms.ComboBox();
            this.labelAIMIo = new System.Windows.Forms.Label();
            this.labelConfigurationDescription = new System.Windows.Forms.Label();
            this.comboBoxConfiguration = new System.Windows.Forms.ComboBox();
            this.labelConfiguration = new System.Windows.Forms.Label();
            this.labelStandardDescription = new System.Windows.Forms.Label();
            this.comboBoxStandard = new System.Windows.Forms.ComboBox();
            this.labelStandard = new System.Windows.Forms.Label();
            this.labelCaseDescription = new System.Windows.Forms.Label();
            this.comboBoxCase = new System.Windows.Forms.ComboBox();
            this.labelCase = new System.Windows.Forms.Label();
            this.labelProductDescription = new System.Windows.Forms.Label();
            this.comboBoxProduct = new System.Windows.Forms.ComboBox();
            this.labelProduct = new System.Windows.Forms.Label();
            this.txtMounting = new System.Windows.Forms.TextBox();
            this.txtProduct = new System.Windows.Forms.TextBox();
            this.labelOrdeCode = new System.Windows.Forms.Label();
            this.labelInstruction = new System.Windows.Forms.Label();
            this.wizardPageOrderCodeSelection.SuspendLayout();
            this.groupBoxOrderCodeSelection.SuspendLayout();
            this.SuspendLayout();
            // 
            // wizardControl
            // 
            this.wizardControl.HeaderPanel.BackColor = System.Drawing.SystemColors.Window;
            this.wizardControl.HeaderPanel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("wizardControl.HeaderPanel.Dock")));
            this.wizardControl.HeaderPanel.Location = ((System.Drawing.Point)(resources.GetObject("wizardControl.HeaderPanel.Location")));
            this.wizardControl.HeaderPanel.Name = "_panelTop";
            this.wizardControl.HeaderPanel.Size = ((System.Drawing.Size)(resources.GetObject("wizardControl.HeaderPanel.Size")));
            this.wizardControl.HeaderPanel.TabIndex = ((int)(resources.GetObject("wizardControl.HeaderPanel.TabIndex")));
            this.wizardControl.SelectedIndex = 0;
            resources.ApplyResources(this.wizardControl, "wizardControl");
            this.wizardControl.TrailerPanel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("wizardControl.TrailerPanel.Dock")));
            this.wizardControl.TrailerPanel.Location = ((System.Drawing.Point)(resources.GetObject("wizardControl.TrailerPanel.Location")));
            this.wizardControl.TrailerPanel.Name = "_panelBottom";
            this.wizardControl.TrailerPanel.Size = ((System.Drawing.Size)(resources.GetObject("wizardControl.TrailerPanel.Size")));
            this.wizardControl.TrailerPanel.TabIndex = ((int)(resources.GetObject("wizardControl.TrailerPanel.TabIndex")));
            this.wizardControl.WizardPages.AddRange(new Crownwood.DotNetMagic.Controls.WizardPage[] {
            this.wizardPageOrderCodeSelection});
            // 
            // wizardPageOrderCodeSelection
            // 
            resources.ApplyResources(this.wizardPageOrderCodeSelection, "wizardPageOrderCodeSelection");
            this.wizardPageOrderCodeSelection.Controls.Add(this.buttonScanGenerate);
            this.wizardPageOrderCodeSelection.Controls.Add(this.txtVersion);
            this.wizardPageOrderCodeSelection.Controls.Add(this.txtReserved);
            this.wizardPageOrderCodeSelection.Controls.Add(this.txtPowerSupply);
            this.wizardPageOrderCodeSelection.Controls.Add(this.txtOption_2);
            this.wizardPageOrderCodeSelection.Controls.Add(this.txtLanguage);
            this.wizardPageOrderCodeSelection.Controls.Add(this.txtOption_1);
            this.wizardPageOrderCodeSelection.Controls.Add(this.txtCommProtocol);
            this.wizardPageOrderCodeSelection.Controls.Add(this.txtCommEthernet);
            this.wizardPageOrderCodeSelection.Controls.Add(this.txtAIO);
            this.wizardPageOrderCodeSelection.Controls.Add(this.txtFunctionalApp);
            this.wizardPageOrderCodeSelection.Controls.Add(this.txtStandard);
            this.wizardPageOrderCodeSelection.Controls.Add(this.groupBoxOrderCodeSelection);
            this.wizardPageOrderCodeSelection.Controls.Add(this.txtMounting);
            this.wizardPageOrderCodeSelection.Controls.Add(this.txtProduct);
            this.wizardPageOrderCodeSelection.Controls.Add(this.labelOrdeCode);
            this.wizardPageOrderCodeSelection.Controls.Add(this.labelInstruction);
            this.wizardPageOrderCodeSelection.FullPage = false;
            this.wizardPageOrderCodeSelection.InactiveBackColor = System.Drawing.Color.Empty;
            this.wizardPageOrderCodeSelection.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.wizardPageOrderCodeSelection.InactiveTextColor = System.Drawing.Color.Empty;
            this.wizardPageOrderCodeSelection.Name = "wizardPageOrderCodeSelection";
            this.wizardPageOrderCodeSelection.SelectBackColor = System.Drawing.Color.Empty;
            this.wizardPageOrderCodeSelection.SelectTextBackColor = System.Drawing.Color.Empty;
            this.wizardPageOrderCodeSelection.SelectTextColor = System.Drawing.Color.Empty;
            // 
            // buttonScanGenerate
            // 
            resources.ApplyResources(this.buttonScanGenerate, "buttonScanGenerate");
            this.buttonScanGenerate.Name = "buttonScanGenerate";
            this.buttonScanGenerate.UseVisualStyleBackColor = true;
            this.buttonScanGenerate.Click += new System.EventHandler(this.buttonScanGenerate_Click);
            // 
            // txtVersion
            // 
            resources.ApplyResources(this.txtVersion, "txtVersion");
            this.txtVersion.Name = "txtVersion";
            this.txtVersion.TextChanged += new System.EventHandler(this.txtVersion_TextChanged1);
            this.txtVersion.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
            // 
            // txtReserved
            // 
            resources.ApplyResources(this.txtReserved, "txtReserved");
            this.txtReserved.Name = "txtReserved";
            this.txtReserved.TextChanged += new System.EventHandler(this.txtReserved_TextChanged1);
            this.txtReserved.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
            // 
            // txtPowerSupply
            // 
            resources.ApplyResources(this.txtPowerSupply, "txtPowerSupply");
            this.txtPowerSupply.Name = "txtPowerSupply";
            this.txtPowerSupply.TextChanged += new System.EventHandler(this.txtPowerSupply_TextChanged1);
            this.txtPowerSupply.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
            this.txtPowerSupply.Leave += new System.EventHandler(this.txtPowerSupply_Leave);
            // 
            // txtOption_2
            // 
            resources.ApplyResources(this.txtOption_2, "txtOption_2");
            this.txtOption_2.Name = "txtOption_2";
            this.txtOption_2.TextChanged += new System.EventHandler(this.txtOption_2_TextChanged1);
            this.txtOption_2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
            // 
            // txtLanguage
            // 
            resources.ApplyResources(this.txtLanguage, "txtLanguage");
            this.txtLanguage.Name = "txtLanguage";
            this.txtLanguage.TextChanged += new System.EventHandler(this.txtLanguage_TextChanged1);
            this.txtLanguage.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
            // 
            // txtOption_1
            // 
            resources.ApplyResources(this.txtOption_1, "txtOption_1");
            this.txtOption_1.Name = "txtOption_1";
            this.txtOption_1.TextChanged += new System.EventHandler(this.txtOption_1_TextChanged1);
            this.txtOption_1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
            // 
            // txtCommProtocol
            // 
            resources.ApplyResources(this.txtCommProtocol, "txtCommProtocol");
            this.txtCommProtocol.Name = "txtCommProtocol";
            this.txtCommProtocol.TextChanged += new System.EventHandler(this.txtCommProtocol_TextChanged1);
            this.txtCommProtocol.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
            // 
            // txtCommEthernet
            // 
            resources.ApplyResources(this.txtCommEthernet, "txtCommEthernet");
            this.txtCommEthernet.Name = "txtCommEthernet";
            this.txtCommEthernet.TextChanged += new System.EventHandler(this.txtCommEthernet_TextChanged1);
            this.txtCommEthernet.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
            // 
            // txtAIO
            // 
            resources.ApplyResources(this.txtAIO, "txtAIO");
            this.txtAIO.Name = "txtAIO";
            this.txtAIO.TextChanged += new System.EventHandler(this.txtAIO_TextChanged1);
            this.txtAIO.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
            this.txtAIO.Leave += new System.EventHandler(this.txtAIO_Leave);
            // 
            // txtFunctionalApp
            // 
            resources.ApplyResources(this.txtFunctionalApp, "txtFunctionalApp");
            this.txtFunctionalApp.Name = "txtFunctionalApp";
            this.txtFunctionalApp.TextChanged += new System.EventHandler(this.txtFunctionalApp_TextChanged1);
            this.txtFunctionalApp.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
            this.txtFunctionalApp.Leave += new System.EventHandler(this.txtFunctionalApp_Leave);
            // 
            // txtStandard
            // 
            resources.ApplyResources(this.txtStandard, "txtStandard");
            this.txtStandard.Name = "txtStandard";
            this.txtStandard.TextChanged += new System.EventHandler(this.txtStandard_TextChanged1);
            this.txtStandard.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
            // 
            // groupBoxOrderCodeSelection
            // 
            resources.ApplyResources(this.groupBoxOrderCodeSelection, "groupBoxOrderCodeSelection");
            this.groupBoxOrderCodeSelection.Controls.Add(this.labelVersionDescription);
            this.groupBoxOrderCodeSelection.Controls.Add(this.comboBoxVersion);
            this.groupBoxOrderCodeSelection.Controls.Add(this.lblVersion);
            this.groupBoxOrderCodeSelection.Controls.Add(this.labelPowerSupplyDescription);
            this.groupBoxOrderCodeSelection.Controls.Add(this.comboBoxPowerSupply);
            this.groupBoxOrderCodeSelection.Controls.Add(this.labelPowerSupply);
            this.groupBoxOrderCodeSelection.Controls.Add(this.labelReservedDescription);
            this.groupBoxOrderCodeSelection.Controls.Add(this.comboBoxReserved);
            this.groupBoxOrderCodeSelection.Controls.Add(this.labelReserved);
            this.groupBoxOrderCodeSelection.Controls.Add(this.labelOption2Description);
            this.groupBoxOrderCodeSelection.Controls.Add(this.comboBoxOption2);
            this.groupBoxOrderCodeSelection.Controls.Add(this.labelOption2);
            this.groupBoxOrderCodeSelection.Controls.Add(this.labelOption1Description);
            this.groupBoxOrderCodeSelection.Controls.Add(this.comboBoxOption1);
            this.groupBoxOrderCodeSelection.Controls.Add(this.labelOption1);
            this.groupBoxOrderCodeSelection.Controls.Add(this.labelLanguageDescription);
            this.groupBoxOrderCodeSelection.Controls.Add(this.comboBoxLanguage);
            this.groupBoxOrderCodeSelection.Controls.Add(this.labelLanguage);
            this.groupBoxOrderCodeSelection.Controls.Add(this.labelComProtocolDescription);
            this.groupBoxOrderCodeSelection.Controls.Add(this.comboBoxComProtocol);
            this.groupBoxOrderCodeSelection.Controls.Add(this.labelComProtocol);
            this.groupBoxOrderCodeSelection.Controls.Add(this.labelCommModuleDescription);
            this.groupBoxOrderCodeSelection.Controls.Add(this.comboBoxCommModule);
            this.groupBoxOrderCodeSelection.Controls.Add(this.labelCommModule);
            this.groupBoxOrderCodeSelection.Controls.Add(this.labelAIMIoDescription);
            this.groupBoxOrderCodeSelection.Controls.Add(this.comboBoxAIMIo);
            this.groupBoxOrderCodeSelection.Controls.Add(this.labelAIMIo);
            this.groupBoxOrderCodeSelection.Controls.Add(this.labelConfigurationDescription);
            this.groupBoxOrderCodeSelection.Controls.Add(this.comboBoxConfiguration);
            this.groupBoxOrderCodeSelection.Controls.Add(this.labelConfiguration);
            this.groupBoxOrderCodeSelection.Controls.Add(this.labelStandardDescription);
            this.groupBoxOrderCodeSelection.Controls.Add(this.comboBoxStandard);
            this.groupBoxOrderCodeSelection.Controls.Add(this.labelStandard);
            this.groupBoxOrderCodeSelection.Controls.Add(this.labelCaseDescription);
            this.groupBoxOrderCodeSelection.Controls.Add(this.comboBoxCase);
            this.groupBoxOrderCodeSelection.Controls.Add(this.labelCase);
            this.groupBoxOrderCodeSelection.Controls.Add(this.labelProductDescription);
            this.groupBoxOrderCodeSelection.Controls.Add(this.comboBoxProduct);
            this.groupBoxOrderCodeSelection.Controls.Add(this.labelProduct);
            this.groupBoxOrderCodeSelection.Name = "groupBoxOrderCodeSelection";
            this.groupBoxOrderCodeSelection.TabStop = false;
            // 
            // labelVersionDescription
            // 
            resources.ApplyResources(this.labelVersionDescription, "labelVersionDescription");
            this.labelVersionDescription.Name = "labelVersionDescription";
            // 
            // comboBoxVersion
            // 
            this.comboBoxVersion.ContextMenuStrip = this.cmsEmpty;
            this.comboBoxVersion.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxVersion, "comboBoxVersion");
            this.comboBoxVersion.Name = "comboBoxVersion";
            this.comboBoxVersion.SelectedIndexChanged += new System.EventHandler(this.comboBoxVersion_SelectedIndexChanged);
            this.comboBoxVersion.Leave += new System.EventHandler(this.comboBoxVersion_Leave);
            this.comboBoxVersion.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
            // 
            // cmsEmpty
            // 
            this.cmsEmpty.Name = "cmsEmpty";
            resources.ApplyResources(this.cmsEmpty, "cmsEmpty");
            // 
            // lblVersion
            // 
            resources.ApplyResources(this.lblVersion, "lblVersion");
            this.lblVersion.Name = "lblVersion";
            // 
            // labelPowerSupplyDescription
            // 
            resources.ApplyResources(this.labelPowerSupplyDescription, "labelPowerSupplyDescription");
            this.labelPowerSupplyDescription.Name = "labelPowerSupplyDescription";
            // 
            // comboBoxPowerSupply
            // 
            this.comboBoxPowerSupply.ContextMenuStrip = this.cmsEmpty;
            this.comboBoxPowerSupply.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxPowerSupply, "comboBoxPowerSupply");
            this.comboBoxPowerSupply.Name = "comboBoxPowerSupply";
            this.comboBoxPowerSupply.SelectedIndexChanged += new System.EventHandler(this.comboBoxPowerSupply_SelectedIndexChanged);
            this.comboBoxPowerSupply.Leave += new System.EventHandler(this.comboBoxPowerSupply_Leave);
            this.comboBoxPowerSupply.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
            // 
            // labelPowerSupply
            // 
            resources.ApplyResources(this.labelPowerSupply, "labelPowerSupply");
            this.labelPowerSupply.Name = "labelPowerSupply";
            // 
            // labelReservedDescription
            // 
            resources.ApplyResources(this.labelReservedDescription, "labelReservedDescription");
            this.labelReservedDescription.Name = "labelReservedDescription";
            // 
            // comboBoxReserved
            // 
            this.comboBoxReserved.ContextMenuStrip = this.cmsEmpty;
            this.comboBoxReserved.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxReserved, "comboBoxReserved");
            this.comboBoxReserved.Name = "comboBoxReserved";
            this.comboBoxReserved.SelectedIndexChanged += new System.EventHandler(this.comboBoxReserved_SelectedIndexChanged);
            this.comboBoxReserved.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
            // 
            // labelReserved
            // 
            resources.ApplyResources(this.labelReserved, "labelReserved");
            this.labelReserved.Name = "labelReserved";
            // 
            // labelOption2Description
            // 
            resources.ApplyResources(this.labelOption2Description, "labelOption2Description");
            this.labelOption2Description.Name = "labelOption2Description";
            // 
            // comboBoxOption2
            // 
            this.comboBoxOption2.ContextMenuStrip = this.cmsEmpty;
            this.comboBoxOption2.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxOption2, "comboBoxOption2");
            this.comboBoxOption2.Name = "comboBoxOption2";
            this.comboBoxOption2.SelectedIndexChanged += new System.EventHandler(this.comboBoxOption2_SelectedIndexChanged);
            this.comboBoxOption2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
            // 
            // labelOption2
            // 
            resources.ApplyResources(this.labelOption2, "labelOption2");
            this.labelOption2.Name = "labelOption2";
            // 
            // labelOption1Description
            // 
            resources.ApplyResources(this.labelOption1Description, "labelOption1Description");
            this.labelOption1Description.Name = "labelOption1Description";
            // 
            // comboBoxOption1
            // 
            this.comboBoxOption1.ContextMenuStrip = this.cmsEmpty;
            this.comboBoxOption1.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxOption1, "comboBoxOption1");
            this.comboBoxOption1.Name = "comboBoxOption1";
            this.comboBoxOption1.SelectedIndexChanged += new System.EventHandler(this.comboBoxOption1_SelectedIndexChanged);
            this.comboBoxOption1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
            // 
            // labelOption1
            // 
            resources.ApplyResources(this.labelOption1, "labelOption1");
            this.labelOption1.Name = "labelOption1";
            // 
            // labelLanguageDescription
            // 
            resources.ApplyResources(this.labelLanguageDescription, "labelLanguageDescription");
            this.labelLanguageDescription.Name = "labelLanguageDescription";
            // 
            // comboBoxLanguage
            // 
            this.comboBoxLanguage.ContextMenuStrip = this.cmsEmpty;
            this.comboBoxLanguage.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxLanguage, "comboBoxLanguage");
            this.comboBoxLanguage.Name = "comboBoxLanguage";
            this.comboBoxLanguage.SelectedIndexChanged += new System.EventHandler(this.comboBoxLanguage_SelectedIndexChanged);
            this.comboBoxLanguage.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
            // 
            // labelLanguage
            // 
            resources.ApplyResources(this.labelLanguage, "labelLanguage");
            this.labelLanguage.Name = "labelLanguage";
            // 
            // labelComProtocolDescription
            // 
            resources.ApplyResources(this.labelComProtocolDescription, "labelComProtocolDescription");
            this.labelComProtocolDescription.Name = "labelComProtocolDescription";
            // 
            // comboBoxComProtocol
            // 
            this.comboBoxComProtocol.ContextMenuStrip = this.cmsEmpty;
            this.comboBoxComProtocol.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxComProtocol, "comboBoxComProtocol");
            this.comboBoxComProtocol.Name = "comboBoxComProtocol";
            this.comboBoxComProtocol.SelectedIndexChanged += new System.EventHandler(this.comboBoxComProtocol_SelectedIndexChanged);
            this.comboBoxComProtocol.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
            // 
            // labelComProtocol
            // 
            resources.ApplyResources(this.labelComProtocol, "labelComProtocol");
            this.labelComProtocol.Name = "labelComProtocol";
            // 
            // labelCommModuleDescription
            // 
            resources.ApplyResources(this.labelCommModuleDescription, "labelCommModuleDescription");
            this.labelCommModuleDescription.Name = "labelCommModuleDescription";
            // 
            // comboBoxCommModule
            // 
            this.comboBoxCommModule.ContextMenuStrip = this.cmsEmpty;
            this.comboBoxCommModule.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxCommModule, "comboBoxCommModule");
            this.comboBoxCommModule.Name = "comboBoxCommModule";
            this.comboBoxCommModule.SelectedIndexChanged += new System.EventHandler(this.comboBoxCommModule_SelectedIndexChanged);
            this.comboBoxCommModule.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
            // 
            // labelCommModule
            // 
            resources.ApplyResources(this.labelCommModule, "labelCommModule");
            this.labelCommModule.Name = "labelCommModule";
            // 
            // labelAIMIoDescription
            // 
            resources.ApplyResources(this.labelAIMIoDescription, "labelAIMIoDescription");
            this.labelAIMIoDescription.Name = "labelAIMIoDescription";
            // 
            // comboBoxAIMIo
            // 
            this.comboBoxAIMIo.ContextMenuStrip = this.cmsEmpty;
            this.comboBoxAIMIo.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxAIMIo, "comboBoxAIMIo");
            this.comboBoxAIMIo.Name = "comboBoxAIMIo";
            this.comboBoxAIMIo.SelectedIndexChanged += new System.EventHandler(this.comboBoxAIMIo_SelectedIndexChanged);
            this.comboBoxAIMIo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
            // 
            // labelAIMIo
            // 
            resources.ApplyResources(this.labelAIMIo, "labelAIMIo");
            this.labelAIMIo.Name = "labelAIMIo";
            // 
            // labelConfigurationDescription
            // 
            resources.ApplyResources(this.labelConfigurationDescription, "labelConfigurationDescription");
            this.labelConfigurationDescription.Name = "labelConfigurationDescription";
            // 
            // comboBoxConfiguration
            // 
            this.comboBoxConfiguration.ContextMenuStrip = this.cmsEmpty;
            this.comboBoxConfiguration.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxConfiguration, "comboBoxConfiguration");
            this.comboBoxConfiguration.Name = "comboBoxConfiguration";
            this.comboBoxConfiguration.SelectedIndexChanged += new System.EventHandler(this.comboBoxConfiguration_SelectedIndexChanged);
            this.comboBoxConfiguration.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
            // 
            // labelConfiguration
            // 
            resources.ApplyResources(this.labelConfiguration, "labelConfiguration");
            this.labelConfiguration.Name = "labelConfiguration";
            // 
            // labelStandardDescription
            // 
            resources.ApplyResources(this.labelStandardDescription, "labelStandardDescription");
            this.labelStandardDescription.Name = "labelStandardDescription";
            // 
            // comboBoxStandard
            // 
            this.comboBoxStandard.ContextMenuStrip = this.cmsEmpty;
            this.comboBoxStandard.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxStandard, "comboBoxStandard");
            this.comboBoxStandard.Name = "comboBoxStandard";
            this.comboBoxStandard.SelectedIndexChanged += new System.EventHandler(this.comboBoxStandard_SelectedIndexChanged);
            this.comboBoxStandard.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
            // 
            // labelStandard
            // 
            resources.ApplyResources(this.labelStandard, "labelStandard");
            this.labelStandard.Name = "labelStandard";
            // 
            // labelCaseDescription
            // 
            resources.ApplyResources(this.labelCaseDescription, "labelCaseDescription");
            this.labelCaseDescription.Name = "labelCaseDescription";
            // 
            // comboBoxCase
            // 
            this.comboBoxCase.ContextMenuStrip = this.cmsEmpty;
            this.comboBoxCase.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxCase, "comboBoxCase");
            this.comboBoxCase.Name = "comboBoxCase";
            this.comboBoxCase.SelectedIndexChanged += new System.EventHandler(this.comboBoxCase_SelectedIndexChanged);
            this.comboBoxCase.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
            // 
            // labelCase
            // 
            resources.ApplyResources(this.labelCase, "labelCase");
            this.labelCase.Name = "labelCase";
            // 
            // labelProductDescription
            // 
            resources.ApplyResources(this.labelProductDescription, "labelProductDescription");
            this.labelProductDescription.Name = "labelProductDescription";
            // 
            // comboBoxProduct
            // 
            this.comboBoxProduct.ContextMenuStrip = this.cmsEmpty;
            this.comboBoxProduct.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxProduct, "comboBoxProduct");
            this.comboBoxProduct.Name = "comboBoxProduct";
            this.comboBoxProduct.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
            // 
            // labelProduct
            // 
            resources.ApplyResources(this.labelProduct, "labelProduct");
            this.labelProduct.Name = "labelProduct";
            // 
            // txtMounting
            // 
            resources.ApplyResources(this.txtMounting, "txtMounting");
            this.txtMounting.Name = "txtMounting";
            this.txtMounting.TextChanged += new System.EventHandler(this.txtMounting_TextChanged1);
            this.txtMounting.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
            // 
            // txtProduct
            // 
            resources.ApplyResources(this.txtProduct, "txtProduct");
            this.txtProduct.Name = "txtProduct";
            this.txtProduct.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
            // 
            // labelOrdeCode
            // 
            resources.ApplyResources(this.labelOrdeCode, "labelOrdeCode");
            this.labelOrdeCode.Name = "labelOrdeCode";
            // 
            // labelInstruction
            // 
            resources.ApplyResources(this.labelInstruction, "labelInstruction");
            this.labelInstruction.Name = "labelInstruction";
            // 
            // REx611OrderCodePage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "REx611OrderCodePage";
            this.Controls.SetChildIndex(this.wizardControl, 0);
            this.wizardPageOrderCodeSelection.ResumeLayout(false);
            this.wizardPageOrderCodeSelection.PerformLayout();
            this.groupBoxOrderCodeSelection.ResumeLayout(false);
            this.groupBoxOrderCodeSelection.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        public Crownwood.DotNetMagic.Controls.WizardPage wizardPageOrderCodeSelection;
        public System.Windows.Forms.Label labelInstruction;
        public System.Windows.Forms.TextBox txtProduct;
        public System.Windows.Forms.Label labelOrdeCode;
        public System.Windows.Forms.TextBox txtMounting;
        public System.Windows.Forms.GroupBox groupBoxOrderCodeSelection;
        public System.Windows.Forms.Label labelProduct;
        public System.Windows.Forms.Label labelProductDescription;
        public System.Windows.Forms.ComboBox comboBoxProduct;
        public System.Windows.Forms.Label labelCaseDescription;
        public System.Windows.Forms.ComboBox comboBoxCase;
        public System.Windows.Forms.Label labelCase;
        public System.Windows.Forms.Button buttonScanGenerate;
        public System.Windows.Forms.TextBox txtVersion;
        public System.Windows.Forms.TextBox txtReserved;
        public System.Windows.Forms.TextBox txtPowerSupply;
        public System.Windows.Forms.TextBox txtOption_2;
        public System.Windows.Forms.TextBox txtLanguage;
        public System.Windows.Forms.TextBox txtOption_1;
        public System.Windows.Forms.TextBox txtCommProtocol;
        public System.Windows.Forms.TextBox txtCommEthernet;
        public System.Windows.Forms.TextBox txtAIO;
        public System.Windows.Forms.TextBox txtFunctionalApp;
        public System.Windows.Forms.TextBox txtStandard;
        public System.Windows.Forms.Label labelCommModuleDescription;
        public System.Windows.Forms.ComboBox comboBoxCommModule;
        public System.Windows.Forms.Label labelCommModule;
        public System.Windows.Forms.Label labelAIMIoDescription;
        public System.Windows.Forms.ComboBox comboBoxAIMIo;
        public System.Windows.Forms.Label labelAIMIo;
        public System.Windows.Forms.Label labelConfigurationDescription;
        public System.Windows.Forms.ComboBox comboBoxConfiguration;
        public System.Windows.Forms.Label labelConfiguration;
        public System.Windows.Forms.Label labelStandardDescription;
        public System.Windows.Forms.ComboBox comboBoxStandard;
        public System.Windows.Forms.Label labelStandard;
        public System.Windows.Forms.Label labelVersionDescription;
        public System.Windows.Forms.ComboBox comboBoxVersion;
        public System.Windows.Forms.Label lblVersion;
        public System.Windows.Forms.Label labelPowerSupplyDescription;
        public System.Windows.Forms.ComboBox comboBoxPowerSupply;
        public System.Windows.Forms.Label labelPowerSupply;
        public System.Windows.Forms.Label labelReservedDescription;
        public System.Windows.Forms.ComboBox comboBoxReserved;
        public System.Windows.Forms.Label labelReserved;
        public System.Windows.Forms.Label labelOption2Description;
        public System.Windows.Forms.ComboBox comboBoxOption2;
        public System.Windows.Forms.Label labelOption2;
        public System.Windows.Forms.Label labelOption1Description;
        public System.Windows.Forms.ComboBox comboBoxOption1;
        public System.Windows.Forms.Label labelOption1;
        public System.Windows.Forms.Label labelLanguageDescription;
        public System.Windows.Forms.ComboBox comboBoxLanguage;
        public System.Windows.Forms.Label labelLanguage;
        public System.Windows.Forms.Label labelComProtocolDescription;
        public System.Windows.Forms.ComboBox comboBoxComProtocol;
        public System.Windows.Forms.Label labelComProtocol;
        private System.Windows.Forms.ContextMenuStrip cmsEmpty;
    }
}
