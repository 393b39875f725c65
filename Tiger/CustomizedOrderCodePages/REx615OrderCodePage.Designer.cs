namespace DRAVEVIO.FI.CustomizedOrderCodePages
{
    using Crownwood.DotNetMagic.Forms;
    using DRAVEVIO.PCM.PCMInterfaces;
    using System;
    using System.Windows.Forms;
    using DRAVEVIO.PCM.Utility.Exceptions;
    using DRAVEVIO.PCM.Utility.Logging;
    using DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard;
    
    
    public class REx615OrderCodePage : WizardDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        public System.Windows.Forms.ComboBox cmbReserved;
        public System.Windows.Forms.ComboBox cmbVersion;
        public System.Windows.Forms.ComboBox cmbPowerSupply;
        public System.Windows.Forms.ComboBox cmbOption_2;
        public System.Windows.Forms.ComboBox cmbOption_1;
        public System.Windows.Forms.ComboBox cmbFrontPanel;
        public System.Windows.Forms.ComboBox cmbLanguage;
        public System.Windows.Forms.ComboBox cmbCommProtocol;
        public System.Windows.Forms.ComboBox cmbCommEthernet;
        public System.Windows.Forms.ComboBox cmbCommSerial;
        public System.Windows.Forms.ComboBox cmbBIO;
        public System.Windows.Forms.ComboBox cmbAIO;
        public System.Windows.Forms.ComboBox cmbFunctionalApp;
        public System.Windows.Forms.ComboBox cmbMainApp;
        public System.Windows.Forms.ComboBox cmbStandard;
        public System.Windows.Forms.ComboBox cmbMounting;
        public System.Windows.Forms.ComboBox cmbOption_3;
        public System.Windows.Forms.Label lblReserved;
        public System.Windows.Forms.Label lblVersion;
        public System.Windows.Forms.Label lblPowerSupply;
        public System.Windows.Forms.Label lblOption_2;
        public System.Windows.Forms.Label lblOption_1;
        public System.Windows.Forms.Label lblFrontPanel;
        public System.Windows.Forms.Label lblLanguage;
        public System.Windows.Forms.Label lblCommProtocol;
        public System.Windows.Forms.Label lblCommEthernet;
        public System.Windows.Forms.Label lblCommSerial;
        public System.Windows.Forms.Label lblBIO;
        public System.Windows.Forms.Label lblAIO;
        public System.Windows.Forms.Label lblFunctionalApp;
        public System.Windows.Forms.Label lblMainApp;
        public System.Windows.Forms.Label lblStandard;
        public System.Windows.Forms.Label lblMounting;
        public System.Windows.Forms.Label lblOrderCode;
        public System.Windows.Forms.Button btnOrderCodeGenerate;
        public WTextBox txtVersion;
        public WTextBox txtReserved;
        public WTextBox txtPowerSupply;
        public WTextBox txtOption_2;
        public WTextBox txtOption_1;
        public WTextBox txtFrontPanel;
        public WTextBox txtLanguage;
        public WTextBox txtCommProtocol;
        public WTextBox txtCommEthernet;
        public WTextBox txtCommSerial;
        public WTextBox txtBIO;
        public WTextBox txtAIO;
        public WTextBox txtFunctionalApp;
        public WTextBox txtMainApp;
        public WTextBox txtStandard;
        public WTextBox txtMounting;
        public System.Windows.Forms.Label lblOption_3;
        public WTextBox txtOption_3;
        public System.Windows.Forms.Label lblVersionInfo;
        public System.Windows.Forms.Label lblPowerSupplyInfo;
        public System.Windows.Forms.Label lblOption_2Info;
        public System.Windows.Forms.Label lblOption_1Info;
        public System.Windows.Forms.Label lblFrontPanelInfo;
        public System.Windows.Forms.Label lblLanguageInfo;
        public System.Windows.Forms.Label lblCommProtocolInfo;
        public System.Windows.Forms.Label lblCommEthernetInfo;
        public System.Windows.Forms.Label lblCommSerialInfo;
        public System.Windows.Forms.Label lblBIOInfo;
        public System.Windows.Forms.Label lblAIOInfo;
        public System.Windows.Forms.Label lblFunctionalAppInfo1;
        public System.Windows.Forms.Label lblMainAppInfo;
        public System.Windows.Forms.Label lblStandardInfo;
        public System.Windows.Forms.Label lblReservedInfo;
        public System.Windows.Forms.Label lblMountingInfo;
        public System.Windows.Forms.Label lblOption_3Info;
        public System.Windows.Forms.GroupBox grpOrdNumFields;
        public Crownwood.DotNetMagic.Controls.WizardPage OrderCodePage;
        public System.Windows.Forms.Label lblNote;
        private System.Windows.Forms.ContextMenuStrip cmbContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem cmbCopyStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cmbPasteStripMenuItem;
        public System.Windows.Forms.Label lblFunctionalAppInfo;
        
        #region Constructors
        
        public REx615OrderCodePage(IPCMNavigatorStructureObject nso,HelpProvider m_helpProvider)
        {
            this.InitializeComponent();
            this.NSO = nso;
            this.InitializeTabSettings();
            this.WizardControl.WizardPages[0].Show();
            
            m_helpProvider.SetHelpKeyword(this.OrderCodePage, "DRAVEVIO.FI.ConfigurationWizard.SpecifyingHardwareConfiguration.html");
            m_helpProvider.SetHelpNavigator(this.OrderCodePage, HelpNavigator.Topic);
            m_helpProvider.SetShowHelp(this.OrderCodePage, true);
        }
        #endregion
        
        #region Other Methods

		private void FilterDELkey(System.Object sender, KeyEventArgs e) {
			
			if (e.KeyCode == Keys.Delete)
				e.Handled = true;
		}
		
        private void InitializeTabSettings()
        {
            try
            {
				//for tab index
				

               this.txtMounting.TabIndex = 0;
               this.txtStandard.TabIndex = 1;
               this.txtMainApp.TabIndex = 2;
               this.txtFunctionalApp.TabIndex = 3;
               this.txtAIO.TabIndex = 4;
               this.txtBIO.TabIndex = 5;
               this.txtCommSerial.TabIndex = 6;
               this.txtCommEthernet.TabIndex = 7;
               this.txtCommProtocol.TabIndex = 8;
               this.txtLanguage.TabIndex = 9;
               this.txtFrontPanel.TabIndex = 10;
               this.txtOption_1.TabIndex = 11;
               this.txtOption_2.TabIndex = 12;
               this.txtOption_3.TabIndex = 13;
               this.txtPowerSupply.TabIndex = 14;
               this.txtReserved.TabIndex = 15;
               this.txtVersion.TabIndex = 16;
               this.cmbMounting.TabIndex = 17;
               this.cmbStandard.TabIndex = 18;
               this.cmbMainApp.TabIndex = 19;
               this.cmbFunctionalApp.TabIndex = 20;
               this.cmbAIO.TabIndex = 21;
               this.cmbBIO.TabIndex = 22;
               this.cmbCommSerial.TabIndex = 23;
               this.cmbCommEthernet.TabIndex = 24;
               this.cmbCommProtocol.TabIndex = 25;
               this.cmbLanguage.TabIndex = 26;
               this.cmbFrontPanel.TabIndex = 27;
               this.cmbOption_1.TabIndex = 28;
               this.cmbOption_2.TabIndex = 29;
               this.cmbOption_3.TabIndex = 30;
               this.cmbPowerSupply.TabIndex = 31;
               this.cmbReserved.TabIndex = 32;
               this.cmbVersion.TabIndex = 33;
               this.btnOrderCodeGenerate.TabIndex=34;
            }
            catch (Exception ex)
            {
				new DRAVEVIO.PCM.Utility.Exceptions.PCMToolException(ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Exception);
            }
        }

		public DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject NSO {
			get { return nso; }
			set { nso = value; }
		} private DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso;

		public DRAVEVIO.PCM.PCMConfigurationWizard.IPCMConfigurationWizardControl ParentWizard {
			get { return parentWizard; }
			set { parentWizard = value; }
		} private DRAVEVIO.PCM.PCMConfigurationWizard.IPCMConfigurationWizardControl parentWizard;
		
		#region Events

		#region ComboBox
		public delegate void ComboBoxDelegate (System.Object sender, EventArgs e);

		public event ComboBoxDelegate comboMounting_SelectedIndexChanged;
		
		private void cmbMounting_SelectedIndexChanged(object sender, EventArgs e)
		{
			if ((comboMounting_SelectedIndexChanged != null))
				comboMounting_SelectedIndexChanged(sender, e);
		}
		
		public event ComboBoxDelegate comboStandard_SelectedIndexChanged;
		
		private void cmbStandard_SelectedIndexChanged(object sender, EventArgs e)
		{
			if ((comboStandard_SelectedIndexChanged != null))
				comboStandard_SelectedIndexChanged(sender, e);
		}
		
		public event ComboBoxDelegate comboMainApp_SelectedIndexChanged;
		
		private void cmbMainApp_SelectedIndexChanged(object sender, EventArgs e)
		{
			if ((comboMainApp_SelectedIndexChanged != null))
				comboMainApp_SelectedIndexChanged(sender, e);
		}
		
		public event ComboBoxDelegate comboFunctionalApp_SelectedIndexChanged;
		
		private void cmbFunctionalApp_SelectedIndexChanged(object sender, EventArgs e)
		{
			if ((comboFunctionalApp_SelectedIndexChanged != null))
				comboFunctionalApp_SelectedIndexChanged(sender, e);
		}
		
		public event ComboBoxDelegate comboAIO_SelectedIndexChanged;
		
		private void cmbAIO_SelectedIndexChanged(object sender, EventArgs e)
		{
			if ((comboAIO_SelectedIndexChanged != null))
				comboAIO_SelectedIndexChanged(sender, e);
		}
		
		public event ComboBoxDelegate comboBIO_SelectedIndexChanged;
		
		private void cmbBIO_SelectedIndexChanged(object sender, EventArgs e)
		{
			if ((comboBIO_SelectedIndexChanged != null))
				comboBIO_SelectedIndexChanged(sender, e);
		}
		
		public event ComboBoxDelegate comboCommSerial_SelectedIndexChanged;
		
		private void cmbCommSerial_SelectedIndexChanged(object sender, EventArgs e)
		{
			if ((comboCommSerial_SelectedIndexChanged != null))
				comboCommSerial_SelectedIndexChanged(sender, e);
		}
		
		public event ComboBoxDelegate comboCommEthernet_SelectedIndexChanged;
		
		private void cmbCommEthernet_SelectedIndexChanged(object sender, EventArgs e)
		{
			if ((comboCommEthernet_SelectedIndexChanged != null))
				comboCommEthernet_SelectedIndexChanged(sender, e);
		}
		
		public event ComboBoxDelegate comboCommProtocol_SelectedIndexChanged;
		
		private void cmbCommProtocol_SelectedIndexChanged(object sender, EventArgs e)
		{
			if ((comboCommProtocol_SelectedIndexChanged != null))
				comboCommProtocol_SelectedIndexChanged(sender, e);
		}
		
		public event ComboBoxDelegate comboLanguage_SelectedIndexChanged;
		
		private void cmbLanguage_SelectedIndexChanged(object sender, EventArgs e)
		{
			if ((comboLanguage_SelectedIndexChanged != null))
				comboLanguage_SelectedIndexChanged(sender, e);
		}
		
		public event ComboBoxDelegate comboFrontPanel_SelectedIndexChanged;
		
		private void cmbFrontPanel_SelectedIndexChanged(object sender, EventArgs e)
		{
			if ((comboFrontPanel_SelectedIndexChanged != null))
				comboFrontPanel_SelectedIndexChanged(sender, e);
		}
		
		public event ComboBoxDelegate comboOption_1_SelectedIndexChanged;
		
		private void cmbOption_1_SelectedIndexChanged(object sender, EventArgs e)
		{
			if ((comboOption_1_SelectedIndexChanged != null))
				comboOption_1_SelectedIndexChanged(sender, e);
		}
		
		public event ComboBoxDelegate comboOption_2_SelectedIndexChanged;
		
		private void cmbOption_2_SelectedIndexChanged(object sender, EventArgs e)
		{
			if ((comboOption_2_SelectedIndexChanged != null))
				comboOption_2_SelectedIndexChanged(sender, e);
		}
		
		public event ComboBoxDelegate comboOption_3_SelectedIndexChanged;
		
		private void cmbOption_3_SelectedIndexChanged(object sender, EventArgs e)
		{
			if ((comboOption_3_SelectedIndexChanged != null))
				comboOption_3_SelectedIndexChanged(sender, e);
		}
		
		public event ComboBoxDelegate comboPowerSupply_SelectedIndexChanged;
		
		private void cmbPowerSupply_SelectedIndexChanged(object sender, EventArgs e)
		{
			if ((comboPowerSupply_SelectedIndexChanged != null))
				comboPowerSupply_SelectedIndexChanged(sender, e);
		}
		
		public event ComboBoxDelegate comboReserved_SelectedIndexChanged;
		
		private void cmbReserved_SelectedIndexChanged(object sender, EventArgs e)
		{
			if ((comboReserved_SelectedIndexChanged != null))
				comboReserved_SelectedIndexChanged(sender, e);
		}
		
		public event ComboBoxDelegate comboVersion_SelectedIndexChanged;
		
		private void cmbVersion_SelectedIndexChanged(object sender, EventArgs e)
		{
			if ((comboVersion_SelectedIndexChanged != null))
				comboVersion_SelectedIndexChanged(sender, e);
		}
		#endregion

		#region TextBox
		public delegate void TextBoxDelegate (System.Object sender, EventArgs e);

		public event TextBoxDelegate textMounting_TextChanged;

		private void txtMounting_TextChanged(object sender, EventArgs e)
		{
			if ((textMounting_TextChanged != null))
				textMounting_TextChanged(sender, e);
		}

		public event TextBoxDelegate textStandard_TextChanged;
		
		private void txtStandard_TextChanged(object sender, EventArgs e)
		{
			if ((textStandard_TextChanged != null))
				textStandard_TextChanged(sender, e);
		}
		
		public event TextBoxDelegate textMainApp_TextChanged;
		
		private void txtMainApp_TextChanged(object sender, EventArgs e)
		{
			if ((textMainApp_TextChanged != null))
				textMainApp_TextChanged(sender, e);
		}
		
		public event TextBoxDelegate textFunctionalApp_TextChanged;
		
		private void txtFunctionalApp_TextChanged(object sender, EventArgs e)
		{
			if ((textFunctionalApp_TextChanged != null))
				textFunctionalApp_TextChanged(sender, e);
		}
		
		public event TextBoxDelegate textAIO_TextChanged;
		
		private void txtAIO_TextChanged(object sender, EventArgs e)
		{
			if ((textAIO_TextChanged != null))
				textAIO_TextChanged(sender, e);
		}
		
		public event TextBoxDelegate textBIO_TextChanged;
		
		private void txtBIO_TextChanged(object sender, EventArgs e)
		{
			if ((textBIO_TextChanged != null))
				textBIO_TextChanged(sender, e);
		}
		
		public event TextBoxDelegate textCommSerial_TextChanged;
		
		private void txtCommSerial_TextChanged(object sender, EventArgs e)
		{
			if ((textCommSerial_TextChanged != null))
				textCommSerial_TextChanged(sender, e);
		}
		
		public event TextBoxDelegate textCommEthernet_TextChanged;
		
		private void txtCommEthernet_TextChanged(object sender, EventArgs e)
		{
			if ((textCommEthernet_TextChanged != null))
				textCommEthernet_TextChanged(sender, e);
		}
		
		public event TextBoxDelegate textCommProtocol_TextChanged;
		
		private void txtCommProtocol_TextChanged(object sender, EventArgs e)
		{
			if ((textCommProtocol_TextChanged != null))
				textCommProtocol_TextChanged(sender, e);
		}
		
		public event TextBoxDelegate textLanguage_TextChanged;
		
		private void txtLanguage_TextChanged(object sender, EventArgs e)
		{
			if ((textLanguage_TextChanged != null))
				textLanguage_TextChanged(sender, e);
		}
		
		public event TextBoxDelegate textFrontPanel_TextChanged;
		
		private void txtFrontPanel_TextChanged(object sender, EventArgs e)
		{
			if ((textFrontPanel_TextChanged != null))
				textFrontPanel_TextChanged(sender, e);
		}
		
		public event TextBoxDelegate textOption_1_TextChanged;
		
		private void txtOption_1_TextChanged(object sender, EventArgs e)
		{
			if ((textOption_1_TextChanged != null))
				textOption_1_TextChanged(sender, e);
		}
		
		public event TextBoxDelegate textOption_2_TextChanged;
		
		private void txtOption_2_TextChanged(object sender, EventArgs e)
		{
			if ((textOption_2_TextChanged != null))
				textOption_2_TextChanged(sender, e);
		}
		
		public event TextBoxDelegate textOption_3_TextChanged;
		
		private void txtOption_3_TextChanged(object sender, EventArgs e)
		{
			if ((textOption_3_TextChanged != null))
				textOption_3_TextChanged(sender, e);
		}
		
		public event TextBoxDelegate textPowerSupply_TextChanged;
		
		private void txtPowerSupply_TextChanged(object sender, EventArgs e)
		{
			if ((textPowerSupply_TextChanged != null))
				textPowerSupply_TextChanged(sender, e);
		}
		
		public event TextBoxDelegate textReserved_TextChanged;
		
		private void txtReserved_TextChanged(object sender, EventArgs e)
		{
			if ((textReserved_TextChanged != null))
				textReserved_TextChanged(sender, e);
		}
		
		public event TextBoxDelegate textVersion_TextChanged;

		private void txtVersion_TextChanged(object sender, EventArgs e)
		{
			if ((textVersion_TextChanged != null))
				textVersion_TextChanged(sender, e);
		}
		#endregion

		#region Keypress
		private void cmbctrl_KeyPress(System.Object sender, KeyPressEventArgs e)
		{
			try
			{
				ComboBox cmb = sender as ComboBox;
				int index = cmb.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
				if (index >= 0)
				{
					cmb.SelectedIndex = index;
					cmb.SelectAll();
				}
				e.Handled = true;
			}
			catch (Exception ex)
			{ 
				new DRAVEVIO.PCM.Utility.Exceptions.PCMToolException(ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Exception);	
			}
		}

		private void cmbStandard_KeyPress(System.Object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			this.cmbctrl_KeyPress(sender, e);
		}
		
		private void cmbMounting_KeyPress(System.Object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			this.cmbctrl_KeyPress(sender, e);
		}
		
		private void cmbMainApp_KeyPress(System.Object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			this.cmbctrl_KeyPress(sender, e);
		}
		
		private void cmbFunctionalApp_KeyPress(object sender, KeyPressEventArgs e)
		{
			this.cmbctrl_KeyPress(sender, e);
		}

		private void cmbAIO_KeyPress(object sender, KeyPressEventArgs e)
		{
			this.cmbctrl_KeyPress(sender, e);
		}

		private void cmbBIO_KeyPress(object sender, KeyPressEventArgs e)
		{
			this.cmbctrl_KeyPress(sender, e);
		}
		private void cmbCommSerial_KeyPress(object sender, KeyPressEventArgs e)
		{
			this.cmbctrl_KeyPress(sender, e);
		}
		private void cmbCommEthernet_KeyPress(object sender, KeyPressEventArgs e)
		{
			this.cmbctrl_KeyPress(sender, e);
		}

		private void cmbCommProtocol_KeyPress(System.Object sender, KeyPressEventArgs e)
		{
			this.cmbctrl_KeyPress(sender, e);
		}

		private void cmbLanguage_KeyPress(System.Object sender, KeyPressEventArgs e)
		{
			this.cmbctrl_KeyPress(sender, e);
		}

		private void cmbFrontPanel_KeyPress(object sender, KeyPressEventArgs e)
		{
			this.cmbctrl_KeyPress(sender, e);
		}

		private void cmbOption_1_KeyPress(object sender, KeyPressEventArgs e)
		{
			this.cmbctrl_KeyPress(sender, e);
		}

		private void cmbOption_2_KeyPress(object sender, KeyPressEventArgs e)
		{
			this.cmbctrl_KeyPress(sender, e);
		}

		private void cmbOption_3_KeyPress(object sender, KeyPressEventArgs e)
		{
			this.cmbctrl_KeyPress(sender, e);
		}

		private void cmbPowerSupply_KeyPress(object sender, KeyPressEventArgs e)
		{
			this.cmbctrl_KeyPress(sender, e);
		}

		private void cmbReserved_KeyPress(object sender, KeyPressEventArgs e)
		{
			this.cmbctrl_KeyPress(sender, e);
		}
		
		private void cmbVersion_KeyPress(object sender, KeyPressEventArgs e)
		{
			this.cmbctrl_KeyPress(sender, e);
		}

		#endregion KeyPress
		
		#region OrderCodeGenerate
		
public delegate void OrderCodeGenerateDelegate(object sender,System.EventArgs e);

		public event OrderCodeGenerateDelegate GenerateOrderCodeForREx615;
		
		private void btnOrderCodeGenerate_Click(object sender, System.EventArgs e)
		{
			try
			{
			if (this.GenerateOrderCodeForREx615 != null)
				this.GenerateOrderCodeForREx615(sender,e);
			}
			catch (Exception ex)
			{ 
				new DRAVEVIO.PCM.Utility.Exceptions.PCMToolException(ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Exception);	
			}
		}

		#endregion OrderCodeGenerate

		#region SetSCLTechnicalKey
		public delegate bool SetSCLTechnicalKeyDelegate(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso);
	
		public event SetSCLTechnicalKeyDelegate SetTechnicalKey;
		#endregion SetTechnicalKey
		
		#region Read OrderCode
		public delegate bool ReadOrderCodeDelegate(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso,out string t_OrderCode,out string t_ProductTypeCode, out string t_IED_version);
	
		public event ReadOrderCodeDelegate ReadOrderCode;

		#endregion Read OrderCode
		
		#endregion

		 #endregion
		 
        #region Dispose( bool disposing )
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        #endregion
                
        #region Windows Form Designer generated code
        // the entire function is read-only in the designer
        /// <summary>
        /// This is required by the Windows.Forms Designer.
        /// </summary>
        private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(REx615OrderCodePage));
			this.OrderCodePage = new Crownwood.DotNetMagic.Controls.WizardPage();
			this.lblNote = new System.Windows.Forms.Label();
			this.lblReserved = new System.Windows.Forms.Label();
			this.cmbReserved = new System.Windows.Forms.ComboBox();
			this.cmbContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.cmbCopyStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.cmbPasteStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.cmbVersion = new System.Windows.Forms.ComboBox();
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
			this.cmbFunctionalApp = new System.Windows.Forms.ComboBox();
			this.lblFunctionalApp = new System.Windows.Forms.Label();
			this.cmbMainApp = new System.Windows.Forms.ComboBox();
			this.lblMainApp = new System.Windows.Forms.Label();
			this.cmbStandard = new System.Windows.Forms.ComboBox();
			this.lblStandard = new System.Windows.Forms.Label();
			this.cmbMounting = new System.Windows.Forms.ComboBox();
			this.lblMounting = new System.Windows.Forms.Label();
			this.lblOrderCode = new System.Windows.Forms.Label();
			this.btnOrderCodeGenerate = new System.Windows.Forms.Button();
			this.grpOrdNumFields = new System.Windows.Forms.GroupBox();
			this.lblFunctionalAppInfo = new System.Windows.Forms.Label();
			this.lblOption_3Info = new System.Windows.Forms.Label();
			this.lblVersionInfo = new System.Windows.Forms.Label();
			this.cmbOption_3 = new System.Windows.Forms.ComboBox();
			this.lblPowerSupplyInfo = new System.Windows.Forms.Label();
			this.lblOption_3 = new System.Windows.Forms.Label();
			this.lblOption_2Info = new System.Windows.Forms.Label();
			this.lblMountingInfo = new System.Windows.Forms.Label();
			this.lblOption_1Info = new System.Windows.Forms.Label();
			this.lblFunctionalAppInfo1 = new System.Windows.Forms.Label();
			this.lblFrontPanelInfo = new System.Windows.Forms.Label();
			this.lblBIOInfo = new System.Windows.Forms.Label();
			this.lblLanguageInfo = new System.Windows.Forms.Label();
			this.lblStandardInfo = new System.Windows.Forms.Label();
			this.lblCommProtocolInfo = new System.Windows.Forms.Label();
			this.lblReservedInfo = new System.Windows.Forms.Label();
			this.lblCommEthernetInfo = new System.Windows.Forms.Label();
			this.lblMainAppInfo = new System.Windows.Forms.Label();
			this.lblCommSerialInfo = new System.Windows.Forms.Label();
			this.lblAIOInfo = new System.Windows.Forms.Label();
			this.txtOption_3 = new WTextBox();
			this.txtVersion = new WTextBox();
			this.txtReserved = new WTextBox();
			this.txtPowerSupply = new WTextBox();
			this.txtOption_2 = new WTextBox();
			this.txtOption_1 = new WTextBox();
			this.txtFrontPanel = new WTextBox();
			this.txtLanguage = new WTextBox();
			this.txtCommProtocol = new WTextBox();
			this.txtCommEthernet = new WTextBox();
			this.txtCommSerial = new WTextBox();
			this.txtBIO = new WTextBox();
			this.txtAIO = new WTextBox();
			this.txtFunctionalApp = new WTextBox();
			this.txtMainApp = new WTextBox();
			this.txtStandard = new WTextBox();
			this.txtMounting = new WTextBox();
			this.OrderCodePage.SuspendLayout();
			this.cmbContextMenuStrip.SuspendLayout();
			this.grpOrdNumFields.SuspendLayout();
			this.SuspendLayout();
			// 
			// wizardControl
			// 
			this.wizardControl.AutoScroll = true;
			this.wizardControl.HeaderPanel.BackColor = System.Drawing.SystemColors.Window;
			this.wizardControl.HeaderPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.wizardControl.HeaderPanel.Location = new System.Drawing.Point(0, 0);
			this.wizardControl.HeaderPanel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.wizardControl.HeaderPanel.Name = "_panelTop";
			this.wizardControl.HeaderPanel.Size = new System.Drawing.Size(871, 56);
			this.wizardControl.HeaderPanel.TabIndex = 1;
			this.wizardControl.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.wizardControl.SelectedIndex = 0;
			this.wizardControl.Size = new System.Drawing.Size(871, 742);
			this.wizardControl.Title = "REx615 Configuration Wizard";
			// 
			// wizardControl.TrailerPanel
			// 
			this.wizardControl.TrailerPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.wizardControl.TrailerPanel.Location = new System.Drawing.Point(0, 683);
			this.wizardControl.TrailerPanel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.wizardControl.TrailerPanel.Name = "_panelBottom";
			this.wizardControl.TrailerPanel.Size = new System.Drawing.Size(871, 59);
			this.wizardControl.TrailerPanel.TabIndex = 2;
			// 
			// wizardControl.WizardPages
			// 
			this.wizardControl.WizardPages.AddRange(new Crownwood.DotNetMagic.Controls.WizardPage[] {
															this.OrderCodePage});
			// 
			// OrderCodePage
			// 
			this.OrderCodePage.AutoScroll = true;
			this.OrderCodePage.CaptionTitle = "Order code selection Page";
			this.OrderCodePage.Controls.Add(this.txtOption_3);
			this.OrderCodePage.Controls.Add(this.lblNote);
			this.OrderCodePage.Controls.Add(this.lblReserved);
			this.OrderCodePage.Controls.Add(this.cmbReserved);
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
			this.OrderCodePage.Controls.Add(this.cmbFunctionalApp);
			this.OrderCodePage.Controls.Add(this.lblFunctionalApp);
			this.OrderCodePage.Controls.Add(this.cmbMainApp);
			this.OrderCodePage.Controls.Add(this.lblMainApp);
			this.OrderCodePage.Controls.Add(this.cmbStandard);
			this.OrderCodePage.Controls.Add(this.lblStandard);
			this.OrderCodePage.Controls.Add(this.cmbMounting);
			this.OrderCodePage.Controls.Add(this.lblMounting);
			this.OrderCodePage.Controls.Add(this.lblOrderCode);
			this.OrderCodePage.Controls.Add(this.btnOrderCodeGenerate);
			this.OrderCodePage.Controls.Add(this.grpOrdNumFields);
			this.OrderCodePage.Controls.Add(this.txtVersion);
			this.OrderCodePage.Controls.Add(this.txtReserved);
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
			this.OrderCodePage.InactiveBackColor = System.Drawing.Color.Empty;
			this.OrderCodePage.InactiveTextBackColor = System.Drawing.Color.Empty;
			this.OrderCodePage.InactiveTextColor = System.Drawing.Color.Empty;
			this.OrderCodePage.Location = new System.Drawing.Point(0, 0);
			this.OrderCodePage.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.OrderCodePage.Name = "OrderCodePage";
			this.OrderCodePage.SelectBackColor = System.Drawing.Color.Empty;
			this.OrderCodePage.SelectTextBackColor = System.Drawing.Color.Empty;
			this.OrderCodePage.SelectTextColor = System.Drawing.Color.Empty;
			this.OrderCodePage.Size = new System.Drawing.Size(871, 627);
			this.OrderCodePage.SubTitle = "Order code selection";
			this.OrderCodePage.TabIndex = 3;
			this.OrderCodePage.ToolTip = "Page";
			this.OrderCodePage.Visible = false;
			// 
			// lblNote
			// 
			this.lblNote.AutoSize = true;
			this.lblNote.Location = new System.Drawing.Point(7, 1);
			this.lblNote.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblNote.Name = "lblNote";
			this.lblNote.Size = new System.Drawing.Size(693, 20);
			this.lblNote.TabIndex = 137;
			this.lblNote.Text = "Please paste the order code to the order code field or use the selections below " +
				"to insert the order code.";
			// 
			// lblReserved
			// 
			this.lblReserved.AutoSize = true;
			this.lblReserved.Location = new System.Drawing.Point(8, 559);
			this.lblReserved.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblReserved.Name = "lblReserved";
			this.lblReserved.Size = new System.Drawing.Size(64, 20);
			this.lblReserved.TabIndex = 117;
			this.lblReserved.Text = "Revision";
			// 
			// cmbReserved
			// 
			this.cmbReserved.ContextMenuStrip = this.cmbContextMenuStrip;
			this.cmbReserved.FormattingEnabled = true;
			this.cmbReserved.Location = new System.Drawing.Point(203, 554);
			this.cmbReserved.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.cmbReserved.Name = "cmbReserved";
			this.cmbReserved.Size = new System.Drawing.Size(59, 28);
			this.cmbReserved.TabIndex = 120;
			this.cmbReserved.Text = "X";
			this.cmbReserved.SelectedIndexChanged += new System.EventHandler(this.cmbReserved_SelectedIndexChanged);
			this.cmbReserved.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbReserved.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbReserved_KeyPress);
			// 
			// cmbContextMenuStrip
			// 
			this.cmbContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
																							 this.cmbCopyStripMenuItem,
																							 this.cmbPasteStripMenuItem});
			this.cmbContextMenuStrip.Name = "cmbContextMenuStrip";
			this.cmbContextMenuStrip.Size = new System.Drawing.Size(165, 52);
			// 
			// cmbCopyStripMenuItem
			// 
			this.cmbCopyStripMenuItem.Name = "cmbCopyStripMenuItem";
			this.cmbCopyStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
			this.cmbCopyStripMenuItem.Size = new System.Drawing.Size(164, 24);
			this.cmbCopyStripMenuItem.Text = "Copy";
			// 
			// cmbPasteStripMenuItem
			// 
			this.cmbPasteStripMenuItem.Name = "cmbPasteStripMenuItem";
			this.cmbPasteStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
			this.cmbPasteStripMenuItem.Size = new System.Drawing.Size(164, 24);
			this.cmbPasteStripMenuItem.Text = "Paste";
			// 
			// cmbVersion
			// 
			this.cmbVersion.ContextMenuStrip = this.cmbContextMenuStrip;
			this.cmbVersion.FormattingEnabled = true;
			this.cmbVersion.Location = new System.Drawing.Point(203, 581);
			this.cmbVersion.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.cmbVersion.Name = "cmbVersion";
			this.cmbVersion.Size = new System.Drawing.Size(59, 28);
			this.cmbVersion.TabIndex = 121;
			this.cmbVersion.Text = "F";
			this.cmbVersion.SelectedIndexChanged += new System.EventHandler(this.cmbVersion_SelectedIndexChanged);
			this.cmbVersion.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbVersion.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbVersion_KeyPress);
			// 
			// cmbPowerSupply
			// 
			this.cmbPowerSupply.ContextMenuStrip = this.cmbContextMenuStrip;
			this.cmbPowerSupply.FormattingEnabled = true;
			this.cmbPowerSupply.Location = new System.Drawing.Point(203, 527);
			this.cmbPowerSupply.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.cmbPowerSupply.Name = "cmbPowerSupply";
			this.cmbPowerSupply.Size = new System.Drawing.Size(59, 28);
			this.cmbPowerSupply.TabIndex = 119;
			this.cmbPowerSupply.Text = "2";
			this.cmbPowerSupply.SelectedIndexChanged += new System.EventHandler(this.cmbPowerSupply_SelectedIndexChanged);
			this.cmbPowerSupply.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbPowerSupply.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbPowerSupply_KeyPress);
			// 
			// lblVersion
			// 
			this.lblVersion.AutoSize = true;
			this.lblVersion.Location = new System.Drawing.Point(8, 586);
			this.lblVersion.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(58, 20);
			this.lblVersion.TabIndex = 118;
			this.lblVersion.Text = "Version";
			// 
			// lblPowerSupply
			// 
			this.lblPowerSupply.AutoSize = true;
			this.lblPowerSupply.Location = new System.Drawing.Point(8, 529);
			this.lblPowerSupply.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblPowerSupply.Name = "lblPowerSupply";
			this.lblPowerSupply.Size = new System.Drawing.Size(97, 20);
			this.lblPowerSupply.TabIndex = 116;
			this.lblPowerSupply.Text = "Power supply";
			// 
			// cmbOption_2
			// 
			this.cmbOption_2.ContextMenuStrip = this.cmbContextMenuStrip;
			this.cmbOption_2.FormattingEnabled = true;
			this.cmbOption_2.Location = new System.Drawing.Point(203, 475);
			this.cmbOption_2.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.cmbOption_2.Name = "cmbOption_2";
			this.cmbOption_2.Size = new System.Drawing.Size(59, 28);
			this.cmbOption_2.TabIndex = 115;
			this.cmbOption_2.Text = "A";
			this.cmbOption_2.SelectedIndexChanged += new System.EventHandler(this.cmbOption_2_SelectedIndexChanged);
			this.cmbOption_2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbOption_2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbOption_2_KeyPress);
			// 
			// lblOption_2
			// 
			this.lblOption_2.AutoSize = true;
			this.lblOption_2.Location = new System.Drawing.Point(8, 479);
			this.lblOption_2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblOption_2.Name = "lblOption_2";
			this.lblOption_2.Size = new System.Drawing.Size(67, 20);
			this.lblOption_2.TabIndex = 114;
			this.lblOption_2.Text = "Option 2";
			// 
			// cmbOption_1
			// 
			this.cmbOption_1.ContextMenuStrip = this.cmbContextMenuStrip;
			this.cmbOption_1.FormattingEnabled = true;
			this.cmbOption_1.Location = new System.Drawing.Point(203, 449);
			this.cmbOption_1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.cmbOption_1.Name = "cmbOption_1";
			this.cmbOption_1.Size = new System.Drawing.Size(59, 28);
			this.cmbOption_1.TabIndex = 113;
			this.cmbOption_1.Text = "A";
			this.cmbOption_1.SelectedIndexChanged += new System.EventHandler(this.cmbOption_1_SelectedIndexChanged);
			this.cmbOption_1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbOption_1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbOption_1_KeyPress);
			// 
			// lblOption_1
			// 
			this.lblOption_1.AutoSize = true;
			this.lblOption_1.Location = new System.Drawing.Point(8, 452);
			this.lblOption_1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblOption_1.Name = "lblOption_1";
			this.lblOption_1.Size = new System.Drawing.Size(67, 20);
			this.lblOption_1.TabIndex = 112;
			this.lblOption_1.Text = "Option 1";
			// 
			// cmbFrontPanel
			// 
			this.cmbFrontPanel.ContextMenuStrip = this.cmbContextMenuStrip;
			this.cmbFrontPanel.FormattingEnabled = true;
			this.cmbFrontPanel.Location = new System.Drawing.Point(203, 422);
			this.cmbFrontPanel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.cmbFrontPanel.Name = "cmbFrontPanel";
			this.cmbFrontPanel.Size = new System.Drawing.Size(59, 28);
			this.cmbFrontPanel.TabIndex = 111;
			this.cmbFrontPanel.Text = "A";
			this.cmbFrontPanel.SelectedIndexChanged += new System.EventHandler(this.cmbFrontPanel_SelectedIndexChanged);
			this.cmbFrontPanel.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbFrontPanel.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbFrontPanel_KeyPress);
			// 
			// lblFrontPanel
			// 
			this.lblFrontPanel.AutoSize = true;
			this.lblFrontPanel.Location = new System.Drawing.Point(8, 422);
			this.lblFrontPanel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblFrontPanel.Name = "lblFrontPanel";
			this.lblFrontPanel.Size = new System.Drawing.Size(84, 20);
			this.lblFrontPanel.TabIndex = 110;
			this.lblFrontPanel.Text = "Front panel";
			// 
			// cmbLanguage
			// 
			this.cmbLanguage.ContextMenuStrip = this.cmbContextMenuStrip;
			this.cmbLanguage.FormattingEnabled = true;
			this.cmbLanguage.Location = new System.Drawing.Point(203, 395);
			this.cmbLanguage.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.cmbLanguage.Name = "cmbLanguage";
			this.cmbLanguage.Size = new System.Drawing.Size(59, 28);
			this.cmbLanguage.TabIndex = 109;
			this.cmbLanguage.Text = "1";
			this.cmbLanguage.SelectedIndexChanged += new System.EventHandler(this.cmbLanguage_SelectedIndexChanged);
			this.cmbLanguage.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbLanguage.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbLanguage_KeyPress);
			// 
			// lblLanguage
			// 
			this.lblLanguage.AutoSize = true;
			this.lblLanguage.Location = new System.Drawing.Point(8, 394);
			this.lblLanguage.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblLanguage.Name = "lblLanguage";
			this.lblLanguage.Size = new System.Drawing.Size(74, 20);
			this.lblLanguage.TabIndex = 108;
			this.lblLanguage.Text = "Language";
			// 
			// cmbCommProtocol
			// 
			this.cmbCommProtocol.ContextMenuStrip = this.cmbContextMenuStrip;
			this.cmbCommProtocol.FormattingEnabled = true;
			this.cmbCommProtocol.Location = new System.Drawing.Point(203, 368);
			this.cmbCommProtocol.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.cmbCommProtocol.Name = "cmbCommProtocol";
			this.cmbCommProtocol.Size = new System.Drawing.Size(59, 28);
			this.cmbCommProtocol.TabIndex = 107;
			this.cmbCommProtocol.Text = "A";
			this.cmbCommProtocol.SelectedIndexChanged += new System.EventHandler(this.cmbCommProtocol_SelectedIndexChanged);
			this.cmbCommProtocol.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbCommProtocol.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbCommProtocol_KeyPress);
			// 
			// lblCommProtocol
			// 
			this.lblCommProtocol.AutoSize = true;
			this.lblCommProtocol.Location = new System.Drawing.Point(8, 370);
			this.lblCommProtocol.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblCommProtocol.Name = "lblCommProtocol";
			this.lblCommProtocol.Size = new System.Drawing.Size(178, 20);
			this.lblCommProtocol.TabIndex = 106;
			this.lblCommProtocol.Text = "Communication, protocol";
			// 
			// cmbCommEthernet
			// 
			this.cmbCommEthernet.ContextMenuStrip = this.cmbContextMenuStrip;
			this.cmbCommEthernet.FormattingEnabled = true;
			this.cmbCommEthernet.Location = new System.Drawing.Point(203, 341);
			this.cmbCommEthernet.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.cmbCommEthernet.Name = "cmbCommEthernet";
			this.cmbCommEthernet.Size = new System.Drawing.Size(59, 28);
			this.cmbCommEthernet.TabIndex = 105;
			this.cmbCommEthernet.Text = "N";
			this.cmbCommEthernet.SelectedIndexChanged += new System.EventHandler(this.cmbCommEthernet_SelectedIndexChanged);
			this.cmbCommEthernet.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbCommEthernet.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbCommEthernet_KeyPress);
			// 
			// lblCommEthernet
			// 
			this.lblCommEthernet.AutoSize = true;
			this.lblCommEthernet.Location = new System.Drawing.Point(8, 346);
			this.lblCommEthernet.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblCommEthernet.Name = "lblCommEthernet";
			this.lblCommEthernet.Size = new System.Drawing.Size(176, 20);
			this.lblCommEthernet.TabIndex = 104;
			this.lblCommEthernet.Text = "Communication, ethernet";
			// 
			// cmbCommSerial
			// 
			this.cmbCommSerial.ContextMenuStrip = this.cmbContextMenuStrip;
			this.cmbCommSerial.FormattingEnabled = true;
			this.cmbCommSerial.Location = new System.Drawing.Point(203, 315);
			this.cmbCommSerial.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.cmbCommSerial.Name = "cmbCommSerial";
			this.cmbCommSerial.Size = new System.Drawing.Size(59, 28);
			this.cmbCommSerial.TabIndex = 103;
			this.cmbCommSerial.Text = "N";
			this.cmbCommSerial.SelectedIndexChanged += new System.EventHandler(this.cmbCommSerial_SelectedIndexChanged);
			this.cmbCommSerial.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbCommSerial.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbCommSerial_KeyPress);
			// 
			// lblCommSerial
			// 
			this.lblCommSerial.AutoSize = true;
			this.lblCommSerial.Location = new System.Drawing.Point(8, 320);
			this.lblCommSerial.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblCommSerial.Name = "lblCommSerial";
			this.lblCommSerial.Size = new System.Drawing.Size(156, 20);
			this.lblCommSerial.TabIndex = 102;
			this.lblCommSerial.Text = "Communication, serial";
			// 
			// cmbBIO
			// 
			this.cmbBIO.FormattingEnabled = true;
			this.cmbBIO.Location = new System.Drawing.Point(203, 289);
			this.cmbBIO.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.cmbBIO.Name = "cmbBIO";
			this.cmbBIO.Size = new System.Drawing.Size(59, 28);
			this.cmbBIO.TabIndex = 101;
			this.cmbBIO.Text = "A";
			this.cmbBIO.SelectedIndexChanged += new System.EventHandler(this.cmbBIO_SelectedIndexChanged);
			this.cmbBIO.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbBIO.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbBIO_KeyPress);
			// 
			// lblBIO
			// 
			this.lblBIO.AutoSize = true;
			this.lblBIO.Location = new System.Drawing.Point(8, 294);
			this.lblBIO.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblBIO.Name = "lblBIO";
			this.lblBIO.Size = new System.Drawing.Size(151, 20);
			this.lblBIO.TabIndex = 100;
			this.lblBIO.Text = "Binary inputs, outputs";
			// 
			// cmbAIO
			// 
			this.cmbAIO.ContextMenuStrip = this.cmbContextMenuStrip;
			this.cmbAIO.FormattingEnabled = true;
			this.cmbAIO.Location = new System.Drawing.Point(203, 263);
			this.cmbAIO.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.cmbAIO.Name = "cmbAIO";
			this.cmbAIO.Size = new System.Drawing.Size(59, 28);
			this.cmbAIO.TabIndex = 99;
			this.cmbAIO.Text = "AA";
			this.cmbAIO.SelectedIndexChanged += new System.EventHandler(this.cmbAIO_SelectedIndexChanged);
			this.cmbAIO.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbAIO.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbAIO_KeyPress);
			// 
			// lblAIO
			// 
			this.lblAIO.AutoSize = true;
			this.lblAIO.Location = new System.Drawing.Point(8, 268);
			this.lblAIO.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblAIO.Name = "lblAIO";
			this.lblAIO.Size = new System.Drawing.Size(158, 20);
			this.lblAIO.TabIndex = 98;
			this.lblAIO.Text = "Analog inputs, outputs";
			// 
			// cmbFunctionalApp
			// 
			this.cmbFunctionalApp.ContextMenuStrip = this.cmbContextMenuStrip;
			this.cmbFunctionalApp.FormattingEnabled = true;
			this.cmbFunctionalApp.Location = new System.Drawing.Point(203, 170);
			this.cmbFunctionalApp.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.cmbFunctionalApp.Name = "cmbFunctionalApp";
			this.cmbFunctionalApp.Size = new System.Drawing.Size(59, 28);
			this.cmbFunctionalApp.TabIndex = 97;
			this.cmbFunctionalApp.Text = "N";
			this.cmbFunctionalApp.SelectedIndexChanged += new System.EventHandler(this.cmbFunctionalApp_SelectedIndexChanged);
			this.cmbFunctionalApp.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbFunctionalApp.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbFunctionalApp_KeyPress);
			// 
			// lblFunctionalApp
			// 
			this.lblFunctionalApp.AutoSize = true;
			this.lblFunctionalApp.Location = new System.Drawing.Point(8, 180);
			this.lblFunctionalApp.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblFunctionalApp.Name = "lblFunctionalApp";
			this.lblFunctionalApp.Size = new System.Drawing.Size(156, 20);
			this.lblFunctionalApp.TabIndex = 96;
			this.lblFunctionalApp.Text = "Functional application";
			// 
			// cmbMainApp
			// 
			this.cmbMainApp.ContextMenuStrip = this.cmbContextMenuStrip;
			this.cmbMainApp.FormattingEnabled = true;
			this.cmbMainApp.Location = new System.Drawing.Point(203, 146);
			this.cmbMainApp.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.cmbMainApp.Name = "cmbMainApp";
			this.cmbMainApp.Size = new System.Drawing.Size(59, 28);
			this.cmbMainApp.TabIndex = 95;
			this.cmbMainApp.Text = "R";
			this.cmbMainApp.SelectedIndexChanged += new System.EventHandler(this.cmbMainApp_SelectedIndexChanged);
			this.cmbMainApp.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbMainApp.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbMainApp_KeyPress);
			// 
			// lblMainApp
			// 
			this.lblMainApp.AutoSize = true;
			this.lblMainApp.Location = new System.Drawing.Point(8, 154);
			this.lblMainApp.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblMainApp.Name = "lblMainApp";
			this.lblMainApp.Size = new System.Drawing.Size(121, 20);
			this.lblMainApp.TabIndex = 94;
			this.lblMainApp.Text = "Main application";
			// 
			// cmbStandard
			// 
			this.cmbStandard.ContextMenuStrip = this.cmbContextMenuStrip;
			this.cmbStandard.FormattingEnabled = true;
			this.cmbStandard.Location = new System.Drawing.Point(203, 121);
			this.cmbStandard.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.cmbStandard.Name = "cmbStandard";
			this.cmbStandard.Size = new System.Drawing.Size(59, 28);
			this.cmbStandard.TabIndex = 93;
			this.cmbStandard.Text = "B";
			this.cmbStandard.SelectedIndexChanged += new System.EventHandler(this.cmbStandard_SelectedIndexChanged);
			this.cmbStandard.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbStandard.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbStandard_KeyPress);
			// 
			// lblStandard
			// 
			this.lblStandard.AutoSize = true;
			this.lblStandard.Location = new System.Drawing.Point(8, 126);
			this.lblStandard.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblStandard.Name = "lblStandard";
			this.lblStandard.Size = new System.Drawing.Size(69, 20);
			this.lblStandard.TabIndex = 92;
			this.lblStandard.Text = "Standard";
			// 
			// cmbMounting
			// 
			this.cmbMounting.ContextMenuStrip = this.cmbContextMenuStrip;
			this.cmbMounting.FormattingEnabled = true;
			this.cmbMounting.Location = new System.Drawing.Point(203, 94);
			this.cmbMounting.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.cmbMounting.Name = "cmbMounting";
			this.cmbMounting.Size = new System.Drawing.Size(59, 28);
			this.cmbMounting.TabIndex = 91;
			this.cmbMounting.Text = "H";
			this.cmbMounting.SelectedIndexChanged += new System.EventHandler(this.cmbMounting_SelectedIndexChanged);
			this.cmbMounting.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbMounting.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbMounting_KeyPress);
			// 
			// lblMounting
			// 
			this.lblMounting.AutoSize = true;
			this.lblMounting.Location = new System.Drawing.Point(8, 98);
			this.lblMounting.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblMounting.Name = "lblMounting";
			this.lblMounting.Size = new System.Drawing.Size(32, 20);
			this.lblMounting.TabIndex = 90;
			this.lblMounting.Text = "IED";
			// 
			// lblOrderCode
			// 
			this.lblOrderCode.AutoSize = true;
			this.lblOrderCode.Location = new System.Drawing.Point(15, 53);
			this.lblOrderCode.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblOrderCode.Name = "lblOrderCode";
			this.lblOrderCode.Size = new System.Drawing.Size(84, 20);
			this.lblOrderCode.TabIndex = 89;
			this.lblOrderCode.Text = "Order code";
			this.lblOrderCode.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// btnOrderCodeGenerate
			// 
			this.btnOrderCodeGenerate.AutoSize = true;
			this.btnOrderCodeGenerate.Location = new System.Drawing.Point(752, 47);
			this.btnOrderCodeGenerate.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.btnOrderCodeGenerate.Name = "btnOrderCodeGenerate";
			this.btnOrderCodeGenerate.Size = new System.Drawing.Size(100, 37);
			this.btnOrderCodeGenerate.TabIndex = 72;
			this.btnOrderCodeGenerate.Text = "Scan";
			this.btnOrderCodeGenerate.UseVisualStyleBackColor = true;
			this.btnOrderCodeGenerate.Click += new System.EventHandler(this.btnOrderCodeGenerate_Click);
			// 
			// grpOrdNumFields
			// 
			this.grpOrdNumFields.Controls.Add(this.lblFunctionalAppInfo);
			this.grpOrdNumFields.Controls.Add(this.lblOption_3Info);
			this.grpOrdNumFields.Controls.Add(this.lblVersionInfo);
			this.grpOrdNumFields.Controls.Add(this.cmbOption_3);
			this.grpOrdNumFields.Controls.Add(this.lblPowerSupplyInfo);
			this.grpOrdNumFields.Controls.Add(this.lblOption_3);
			this.grpOrdNumFields.Controls.Add(this.lblOption_2Info);
			this.grpOrdNumFields.Controls.Add(this.lblMountingInfo);
			this.grpOrdNumFields.Controls.Add(this.lblOption_1Info);
			this.grpOrdNumFields.Controls.Add(this.lblFunctionalAppInfo1);
			this.grpOrdNumFields.Controls.Add(this.lblFrontPanelInfo);
			this.grpOrdNumFields.Controls.Add(this.lblBIOInfo);
			this.grpOrdNumFields.Controls.Add(this.lblLanguageInfo);
			this.grpOrdNumFields.Controls.Add(this.lblStandardInfo);
			this.grpOrdNumFields.Controls.Add(this.lblCommProtocolInfo);
			this.grpOrdNumFields.Controls.Add(this.lblReservedInfo);
			this.grpOrdNumFields.Controls.Add(this.lblCommEthernetInfo);
			this.grpOrdNumFields.Controls.Add(this.lblMainAppInfo);
			this.grpOrdNumFields.Controls.Add(this.lblCommSerialInfo);
			this.grpOrdNumFields.Controls.Add(this.lblAIOInfo);
			this.grpOrdNumFields.Location = new System.Drawing.Point(0, 79);
			this.grpOrdNumFields.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.grpOrdNumFields.Name = "grpOrdNumFields";
			this.grpOrdNumFields.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.grpOrdNumFields.Size = new System.Drawing.Size(867, 537);
			this.grpOrdNumFields.TabIndex = 138;
			this.grpOrdNumFields.TabStop = false;
			this.grpOrdNumFields.Text = "Order code selection";
			// 
			// lblFunctionalAppInfo
			// 
			this.lblFunctionalAppInfo.AutoSize = true;
			this.lblFunctionalAppInfo.Location = new System.Drawing.Point(268, 92);
			this.lblFunctionalAppInfo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblFunctionalAppInfo.Name = "lblFunctionalAppInfo";
			this.lblFunctionalAppInfo.Size = new System.Drawing.Size(501, 80);
			this.lblFunctionalAppInfo.TabIndex = 138;
			this.lblFunctionalAppInfo.Text = resources.GetString("lblFunctionalAppInfo.Text");
			// 
			// lblOption_3Info
			// 
			this.lblOption_3Info.AutoSize = true;
			this.lblOption_3Info.Location = new System.Drawing.Point(268, 423);
			this.lblOption_3Info.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblOption_3Info.Name = "lblOption_3Info";
			this.lblOption_3Info.Size = new System.Drawing.Size(77, 20);
			this.lblOption_3Info.TabIndex = 136;
			this.lblOption_3Info.Text = "No option";
			// 
			// lblVersionInfo
			// 
			this.lblVersionInfo.AutoSize = true;
			this.lblVersionInfo.Location = new System.Drawing.Point(268, 507);
			this.lblVersionInfo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblVersionInfo.Name = "lblVersionInfo";
			this.lblVersionInfo.Size = new System.Drawing.Size(81, 20);
			this.lblVersionInfo.TabIndex = 135;
			this.lblVersionInfo.Text = "Version 1.1";
			// 
			// cmbOption_3
			// 
			this.cmbOption_3.ContextMenuStrip = this.cmbContextMenuStrip;
			this.cmbOption_3.FormattingEnabled = true;
			this.cmbOption_3.Location = new System.Drawing.Point(203, 422);
			this.cmbOption_3.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.cmbOption_3.Name = "cmbOption_3";
			this.cmbOption_3.Size = new System.Drawing.Size(59, 28);
			this.cmbOption_3.TabIndex = 135;
			this.cmbOption_3.Text = "N";
			this.cmbOption_3.SelectedIndexChanged += new System.EventHandler(this.cmbOption_3_SelectedIndexChanged);
			this.cmbOption_3.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			this.cmbOption_3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbOption_3_KeyPress);
			// 
			// lblPowerSupplyInfo
			// 
			this.lblPowerSupplyInfo.AutoSize = true;
			this.lblPowerSupplyInfo.Location = new System.Drawing.Point(268, 450);
			this.lblPowerSupplyInfo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblPowerSupplyInfo.Name = "lblPowerSupplyInfo";
			this.lblPowerSupplyInfo.Size = new System.Drawing.Size(181, 20);
			this.lblPowerSupplyInfo.TabIndex = 134;
			this.lblPowerSupplyInfo.Text = "48-250 VDC, 100-240 VAC";
			// 
			// lblOption_3
			// 
			this.lblOption_3.AutoSize = true;
			this.lblOption_3.Location = new System.Drawing.Point(11, 423);
			this.lblOption_3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblOption_3.Name = "lblOption_3";
			this.lblOption_3.Size = new System.Drawing.Size(67, 20);
			this.lblOption_3.TabIndex = 134;
			this.lblOption_3.Text = "Option 3";
			// 
			// lblOption_2Info
			// 
			this.lblOption_2Info.AutoSize = true;
			this.lblOption_2Info.Location = new System.Drawing.Point(268, 396);
			this.lblOption_2Info.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblOption_2Info.Name = "lblOption_2Info";
			this.lblOption_2Info.Size = new System.Drawing.Size(77, 20);
			this.lblOption_2Info.TabIndex = 133;
			this.lblOption_2Info.Text = "No option";
			// 
			// lblMountingInfo
			// 
			this.lblMountingInfo.AutoSize = true;
			this.lblMountingInfo.Location = new System.Drawing.Point(268, 17);
			this.lblMountingInfo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblMountingInfo.Name = "lblMountingInfo";
			this.lblMountingInfo.Size = new System.Drawing.Size(240, 20);
			this.lblMountingInfo.TabIndex = 56;
			this.lblMountingInfo.Text = "Complete RER 615 (including case)";
			// 
			// lblOption_1Info
			// 
			this.lblOption_1Info.AutoSize = true;
			this.lblOption_1Info.Location = new System.Drawing.Point(268, 370);
			this.lblOption_1Info.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblOption_1Info.Name = "lblOption_1Info";
			this.lblOption_1Info.Size = new System.Drawing.Size(231, 20);
			this.lblOption_1Info.TabIndex = 132;
			this.lblOption_1Info.Text = "Arc protection and auto reclosing";
			// 
			// lblFunctionalAppInfo1
			// 
			this.lblFunctionalAppInfo1.AutoSize = true;
			this.lblFunctionalAppInfo1.Location = new System.Drawing.Point(280, 210);
			this.lblFunctionalAppInfo1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblFunctionalAppInfo1.MaximumSize = new System.Drawing.Size(133, 25);
			this.lblFunctionalAppInfo1.Name = "lblFunctionalAppInfo1";
			this.lblFunctionalAppInfo1.Size = new System.Drawing.Size(0, 20);
			this.lblFunctionalAppInfo1.TabIndex = 124;
			this.lblFunctionalAppInfo1.Visible = false;
			// 
			// lblFrontPanelInfo
			// 
			this.lblFrontPanelInfo.AutoSize = true;
			this.lblFrontPanelInfo.Location = new System.Drawing.Point(268, 347);
			this.lblFrontPanelInfo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblFrontPanelInfo.Name = "lblFrontPanelInfo";
			this.lblFrontPanelInfo.Size = new System.Drawing.Size(77, 20);
			this.lblFrontPanelInfo.TabIndex = 131;
			this.lblFrontPanelInfo.Text = "Small LCD";
			// 
			// lblBIOInfo
			// 
			this.lblBIOInfo.AutoSize = true;
			this.lblBIOInfo.Location = new System.Drawing.Point(268, 214);
			this.lblBIOInfo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblBIOInfo.Name = "lblBIOInfo";
			this.lblBIOInfo.Size = new System.Drawing.Size(72, 20);
			this.lblBIOInfo.TabIndex = 126;
			this.lblBIOInfo.Text = "6BI+ 3BO";
			// 
			// lblLanguageInfo
			// 
			this.lblLanguageInfo.AutoSize = true;
			this.lblLanguageInfo.Location = new System.Drawing.Point(268, 320);
			this.lblLanguageInfo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblLanguageInfo.Name = "lblLanguageInfo";
			this.lblLanguageInfo.Size = new System.Drawing.Size(56, 20);
			this.lblLanguageInfo.TabIndex = 130;
			this.lblLanguageInfo.Text = "English";
			// 
			// lblStandardInfo
			// 
			this.lblStandardInfo.AutoSize = true;
			this.lblStandardInfo.Location = new System.Drawing.Point(268, 44);
			this.lblStandardInfo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblStandardInfo.Name = "lblStandardInfo";
			this.lblStandardInfo.Size = new System.Drawing.Size(30, 20);
			this.lblStandardInfo.TabIndex = 122;
			this.lblStandardInfo.Text = "IEC";
			// 
			// lblCommProtocolInfo
			// 
			this.lblCommProtocolInfo.AutoSize = true;
			this.lblCommProtocolInfo.Location = new System.Drawing.Point(268, 293);
			this.lblCommProtocolInfo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblCommProtocolInfo.Name = "lblCommProtocolInfo";
			this.lblCommProtocolInfo.Size = new System.Drawing.Size(74, 20);
			this.lblCommProtocolInfo.TabIndex = 129;
			this.lblCommProtocolInfo.Text = "IEC 61850";
			// 
			// lblReservedInfo
			// 
			this.lblReservedInfo.AutoSize = true;
			this.lblReservedInfo.Location = new System.Drawing.Point(268, 479);
			this.lblReservedInfo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblReservedInfo.Name = "lblReservedInfo";
			this.lblReservedInfo.Size = new System.Drawing.Size(46, 20);
			this.lblReservedInfo.TabIndex = 136;
			this.lblReservedInfo.Text = "Initial";
			// 
			// lblCommEthernetInfo
			// 
			this.lblCommEthernetInfo.AutoSize = true;
			this.lblCommEthernetInfo.Location = new System.Drawing.Point(268, 267);
			this.lblCommEthernetInfo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblCommEthernetInfo.Name = "lblCommEthernetInfo";
			this.lblCommEthernetInfo.Size = new System.Drawing.Size(188, 20);
			this.lblCommEthernetInfo.TabIndex = 128;
			this.lblCommEthernetInfo.Text = "Ethernet 100Base TX (RJ45)";
			// 
			// lblMainAppInfo
			// 
			this.lblMainAppInfo.AutoSize = true;
			this.lblMainAppInfo.Location = new System.Drawing.Point(268, 70);
			this.lblMainAppInfo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblMainAppInfo.Name = "lblMainAppInfo";
			this.lblMainAppInfo.Size = new System.Drawing.Size(65, 20);
			this.lblMainAppInfo.TabIndex = 123;
			this.lblMainAppInfo.Text = "Recloser";
			// 
			// lblCommSerialInfo
			// 
			this.lblCommSerialInfo.AutoSize = true;
			this.lblCommSerialInfo.Location = new System.Drawing.Point(268, 240);
			this.lblCommSerialInfo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblCommSerialInfo.Name = "lblCommSerialInfo";
			this.lblCommSerialInfo.Size = new System.Drawing.Size(175, 20);
			this.lblCommSerialInfo.TabIndex = 127;
			this.lblCommSerialInfo.Text = "No serial communication";
			// 
			// lblAIOInfo
			// 
			this.lblAIOInfo.AutoSize = true;
			this.lblAIOInfo.Location = new System.Drawing.Point(268, 190);
			this.lblAIOInfo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblAIOInfo.Name = "lblAIOInfo";
			this.lblAIOInfo.Size = new System.Drawing.Size(120, 20);
			this.lblAIOInfo.TabIndex = 125;
			this.lblAIOInfo.Text = "4I + U0 (Io 1/5A)";
			// 
			// txtOption_3
			// 
			this.txtOption_3.Location = new System.Drawing.Point(612, 49);
			this.txtOption_3.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.txtOption_3.Name = "txtOption_3";
			this.txtOption_3.Size = new System.Drawing.Size(28, 27);
			this.txtOption_3.TabIndex = 139;
			this.txtOption_3.Text = "N";
			this.txtOption_3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txtOption_3.TextChanged += new System.EventHandler(this.txtOption_3_TextChanged);
			this.txtOption_3.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			// 
			// txtVersion
			// 
			this.txtVersion.Location = new System.Drawing.Point(717, 49);
			this.txtVersion.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.txtVersion.Name = "txtVersion";
			this.txtVersion.Size = new System.Drawing.Size(28, 27);
			this.txtVersion.TabIndex = 88;
			this.txtVersion.Text = "F";
			this.txtVersion.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txtVersion.TextChanged += new System.EventHandler(this.txtVersion_TextChanged);
			this.txtVersion.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			// 
			// txtReserved
			// 
			this.txtReserved.BackColor = System.Drawing.SystemColors.Control;
			this.txtReserved.Enabled = false;
			this.txtReserved.ForeColor = System.Drawing.SystemColors.InactiveCaption;
			this.txtReserved.Location = new System.Drawing.Point(681, 49);
			this.txtReserved.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.txtReserved.Name = "txtReserved";
			this.txtReserved.Size = new System.Drawing.Size(28, 27);
			this.txtReserved.TabIndex = 87;
			this.txtReserved.Text = "X";
			this.txtReserved.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txtReserved.TextChanged += new System.EventHandler(this.txtReserved_TextChanged);

			// 
			// txtPowerSupply
			// 
			this.txtPowerSupply.Location = new System.Drawing.Point(645, 49);
			this.txtPowerSupply.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.txtPowerSupply.Name = "txtPowerSupply";
			this.txtPowerSupply.Size = new System.Drawing.Size(28, 27);
			this.txtPowerSupply.TabIndex = 86;
			this.txtPowerSupply.Text = "2";
			this.txtPowerSupply.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txtPowerSupply.TextChanged += new System.EventHandler(this.txtPowerSupply_TextChanged);
			this.txtPowerSupply.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			// 
			// txtOption_2
			// 
			this.txtOption_2.Location = new System.Drawing.Point(576, 49);
			this.txtOption_2.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.txtOption_2.Name = "txtOption_2";
			this.txtOption_2.Size = new System.Drawing.Size(28, 27);
			this.txtOption_2.TabIndex = 85;
			this.txtOption_2.Text = "A";
			this.txtOption_2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txtOption_2.TextChanged += new System.EventHandler(this.txtOption_2_TextChanged);
			this.txtOption_2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			// 
			// txtOption_1
			// 
			this.txtOption_1.Location = new System.Drawing.Point(540, 49);
			this.txtOption_1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.txtOption_1.Name = "txtOption_1";
			this.txtOption_1.Size = new System.Drawing.Size(28, 27);
			this.txtOption_1.TabIndex = 84;
			this.txtOption_1.Text = "A";
			this.txtOption_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txtOption_1.TextChanged += new System.EventHandler(this.txtOption_1_TextChanged);
			this.txtOption_1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			// 
			// txtFrontPanel
			// 
			this.txtFrontPanel.Location = new System.Drawing.Point(504, 49);
			this.txtFrontPanel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.txtFrontPanel.Name = "txtFrontPanel";
			this.txtFrontPanel.Size = new System.Drawing.Size(28, 27);
			this.txtFrontPanel.TabIndex = 83;
			this.txtFrontPanel.Text = "A";
			this.txtFrontPanel.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txtFrontPanel.TextChanged += new System.EventHandler(this.txtFrontPanel_TextChanged);
			this.txtFrontPanel.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			// 
			// txtLanguage
			// 
			this.txtLanguage.Location = new System.Drawing.Point(468, 49);
			this.txtLanguage.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.txtLanguage.Name = "txtLanguage";
			this.txtLanguage.Size = new System.Drawing.Size(28, 27);
			this.txtLanguage.TabIndex = 82;
			this.txtLanguage.Text = "1";
			this.txtLanguage.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txtLanguage.TextChanged += new System.EventHandler(this.txtLanguage_TextChanged);
			this.txtLanguage.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			// 
			// txtCommProtocol
			// 
			this.txtCommProtocol.Location = new System.Drawing.Point(432, 49);
			this.txtCommProtocol.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.txtCommProtocol.Name = "txtCommProtocol";
			this.txtCommProtocol.Size = new System.Drawing.Size(28, 27);
			this.txtCommProtocol.TabIndex = 81;
			this.txtCommProtocol.Text = "A";
			this.txtCommProtocol.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txtCommProtocol.TextChanged += new System.EventHandler(this.txtCommProtocol_TextChanged);
			this.txtCommProtocol.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			// 
			// txtCommEthernet
			// 
			this.txtCommEthernet.Location = new System.Drawing.Point(396, 49);
			this.txtCommEthernet.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.txtCommEthernet.Name = "txtCommEthernet";
			this.txtCommEthernet.Size = new System.Drawing.Size(28, 27);
			this.txtCommEthernet.TabIndex = 80;
			this.txtCommEthernet.Text = "N";
			this.txtCommEthernet.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txtCommEthernet.TextChanged += new System.EventHandler(this.txtCommEthernet_TextChanged);
			this.txtCommEthernet.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			// 
			// txtCommSerial
			// 
			this.txtCommSerial.Location = new System.Drawing.Point(360, 49);
			this.txtCommSerial.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.txtCommSerial.Name = "txtCommSerial";
			this.txtCommSerial.Size = new System.Drawing.Size(28, 27);
			this.txtCommSerial.TabIndex = 79;
			this.txtCommSerial.Text = "N";
			this.txtCommSerial.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txtCommSerial.TextChanged += new System.EventHandler(this.txtCommSerial_TextChanged);
			this.txtCommSerial.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			// 
			// txtBIO
			// 
			this.txtBIO.Location = new System.Drawing.Point(312, 49);
			this.txtBIO.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.txtBIO.Name = "txtBIO";
			this.txtBIO.Size = new System.Drawing.Size(40, 27);
			this.txtBIO.TabIndex = 78;
			this.txtBIO.Text = "A";
			this.txtBIO.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txtBIO.TextChanged += new System.EventHandler(this.txtBIO_TextChanged);
			this.txtBIO.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			// 
			// txtAIO
			// 
			this.txtAIO.Location = new System.Drawing.Point(264, 49);
			this.txtAIO.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.txtAIO.Name = "txtAIO";
			this.txtAIO.Size = new System.Drawing.Size(40, 27);
			this.txtAIO.TabIndex = 77;
			this.txtAIO.Text = "AA";
			this.txtAIO.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txtAIO.TextChanged += new System.EventHandler(this.txtAIO_TextChanged);
			this.txtAIO.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			// 
			// txtFunctionalApp
			// 
			this.txtFunctionalApp.Location = new System.Drawing.Point(228, 49);
			this.txtFunctionalApp.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.txtFunctionalApp.Name = "txtFunctionalApp";
			this.txtFunctionalApp.Size = new System.Drawing.Size(28, 27);
			this.txtFunctionalApp.TabIndex = 76;
			this.txtFunctionalApp.Text = "N";
			this.txtFunctionalApp.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txtFunctionalApp.TextChanged += new System.EventHandler(this.txtFunctionalApp_TextChanged);
			this.txtFunctionalApp.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			// 
			// txtMainApp
			// 
			this.txtMainApp.Location = new System.Drawing.Point(192, 49);
			this.txtMainApp.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.txtMainApp.Name = "txtMainApp";
			this.txtMainApp.Size = new System.Drawing.Size(28, 27);
			this.txtMainApp.TabIndex = 75;
			this.txtMainApp.Text = "R";
			this.txtMainApp.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txtMainApp.TextChanged += new System.EventHandler(this.txtMainApp_TextChanged);
			this.txtMainApp.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			// 
			// txtStandard
			// 
			this.txtStandard.Location = new System.Drawing.Point(156, 49);
			this.txtStandard.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.txtStandard.Name = "txtStandard";
			this.txtStandard.Size = new System.Drawing.Size(28, 27);
			this.txtStandard.TabIndex = 74;
			this.txtStandard.Text = "B";
			this.txtStandard.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txtStandard.TextChanged += new System.EventHandler(this.txtStandard_TextChanged);
			this.txtStandard.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			// 
			// txtMounting
			// 
			this.txtMounting.Location = new System.Drawing.Point(120, 49);
			this.txtMounting.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.txtMounting.Name = "txtMounting";
			this.txtMounting.Size = new System.Drawing.Size(28, 27);
			this.txtMounting.TabIndex = 73;
			this.txtMounting.Text = "H";
			this.txtMounting.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txtMounting.TextChanged += new System.EventHandler(this.txtMounting_TextChanged);
			this.txtMounting.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilterDELkey);
			// 
			// REx615OrderCodePage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(871, 742);
			this.Location = new System.Drawing.Point(0, 15);
			this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.Name = "REx615OrderCodePage";
			this.Text = "REx615OrderCodePage";
			this.TitleMode = Crownwood.DotNetMagic.Forms.WizardDialog.TitleModes.None;
			this.Controls.SetChildIndex(this.wizardControl, 0);
			this.OrderCodePage.ResumeLayout(false);
			this.OrderCodePage.PerformLayout();
			this.cmbContextMenuStrip.ResumeLayout(false);
			this.grpOrdNumFields.ResumeLayout(false);
			this.grpOrdNumFields.PerformLayout();
			this.ResumeLayout(false);

		}
        #endregion
	}
}
