/*
 * Declares the state of a multi-page wizard dialog built on the DotNetMagic WizardDialog, which
 * also implements the configuration-wizard and progress-reporting interfaces, plus its constructor
 * and Dispose. Fields hold the controls for the online/offline, order-code, generate,
 * test-communication, edition and finish pages, constants for help, remote and parameter file
 * names, and working state shared across pages. The constructor resolves the package folder,
 * clears static order-code state on ConPackUtilitiesRIO, builds the controls and then places the
 * order-code controls. Dispose repeats the RemoveIedUserPassword call the constructor makes, then
 * releases components.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using DRAVEVIO.PCM.PCMInterfaces;
using Crownwood.DotNetMagic.Forms;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard
{
    public partial class ConfigurationWizardRIO : WizardDialog, DRAVEVIO.PCM.PCMConfigurationWizard.IPCMConfigurationWizard, IProgressReportingDispatcher
    {
        /// <summary>
        /// The page and control fields below have no initializer, so each one is null until it is
        /// assigned elsewhere in the class.
        /// </summary>
        Crownwood.DotNetMagic.Controls.WizardPage onlineOfflinePage;
        System.Windows.Forms.GroupBox configurationModeGroupBox;
        Label label1;
        RadioButton onlineRadioButton;
        RadioButton offlineRadioButton;
        System.Windows.Forms.Button btnGenerate;
        Crownwood.DotNetMagic.Controls.WizardPage orderCodePage;
        System.Windows.Forms.Label lblPowerSupply1;
        System.Windows.Forms.ComboBox cmbPowerSupply1;
        System.Windows.Forms.Label lblComMod;
        System.Windows.Forms.ComboBox cmbComMod;
        /// <summary>
        /// There are ten numbered position combo boxes, 1 to 10, which matches NO_OF_POSITIONS, and
        /// each one has a label with the same number.
        /// </summary>
        System.Windows.Forms.Label lblPosition1;
        System.Windows.Forms.ComboBox cmbPosition1;
        System.Windows.Forms.Label lblPosition2;
        System.Windows.Forms.ComboBox cmbPosition2;
        System.Windows.Forms.Label lblPosition3;
        System.Windows.Forms.ComboBox cmbPosition3;
        System.Windows.Forms.Label lblPosition4;
        System.Windows.Forms.ComboBox cmbPosition4;
        System.Windows.Forms.Label lblPosition5;
        System.Windows.Forms.ComboBox cmbPosition5;
        System.Windows.Forms.Label lblPosition6;
        System.Windows.Forms.ComboBox cmbPosition6;
        System.Windows.Forms.Label lblPosition7;
        System.Windows.Forms.ComboBox cmbPosition7;
        System.Windows.Forms.Label lblPosition8;
        System.Windows.Forms.ComboBox cmbPosition8;
        System.Windows.Forms.Label lblPosition9;
        System.Windows.Forms.ComboBox cmbPosition9;
        System.Windows.Forms.Label lblPosition10;
        System.Windows.Forms.ComboBox cmbPosition10;

        System.Windows.Forms.GroupBox grpOrdNumFields;
        Crownwood.DotNetMagic.Controls.WizardPage generateConfPage;
        System.Windows.Forms.Label generateLabel;
        System.Windows.Forms.Button generateButton;
        Crownwood.DotNetMagic.Controls.WizardPage finishPage;
        Crownwood.DotNetMagic.Controls.WizardPage testCommunicationPage;

        System.Windows.Forms.Button testCommButton;
        System.Windows.Forms.Label testCommLabel;
        Label label2;
        Label lblIedType;
        Label lblIedVersion;
        Label lblIpAddress;
        Label lblOrderNumber;
        WTextBox txtIedType;
        WTextBox txtIedVersion;
        WTextBox txtIpAddress;
        WTextBox txtOrderNumber;

        /// <summary>
        /// maxIo and the three limits after it are public, writable and not set here, so they read
        /// zero until they are assigned.
        /// </summary>
        public int maxIo;
        public int MAX_POINTS; //PD #26651
        public int SINGLE_PSM_LIMITED_POINT;
        public int SINGLE_PSM_LIMITED_CHANNELS;
        public const string EMPTY_COMPOSITION_STRING = "---";
        /// <summary>
        /// This equals the number of cmbPosition fields, 1 through 10. Changing it without adding
        /// or removing the matching controls leaves the two out of step.
        /// </summary>
        private const int NO_OF_POSITIONS = 10;
        private const string INVALID_STRING = "invalid";

        ArrayList asHwCollection;
        ArrayList asSwCollection;
        const string HelpFilePath = @"Documents";
        const string HelpFileName = "IED Configuration Wizard RIO600.chm";
        const string NotConfigStr = "Not configured";
        const string NotAppStr = "Not applicable";
        const string NotConfigChar = "-";
        const string ConfigRemoteFile = "RioConf.xml";
        const string RemoteFilePath = @"C:\IOParams_Backup.xml";
        const string IoParamFileName = "IOParams.xml";
        /// <summary>
        /// These three names go unchanged to RemoveIedUserPassword from both the constructor and
        /// Dispose, so both calls target the same table and properties.
        /// </summary>
        const string _tableName = "PD_IEDValue";
        const string _userNameProp = "CWUsername";
        const string _passwdProp = "CWPassword";
        string strSlotComposition = string.Empty;
        /// <summary>
        /// Both lists start null and are not created in the code shown, so any reader of them has
        /// to allow for null.
        /// </summary>
        List<ComboBox> enabledControlList = null;
        List<ComboBox> disabledControlList = null;

        string sIED;
        string actualType;

        /// <summary>
        /// The stack is created in the constructor before InitializeComponent, so it is never null
        /// once construction finishes.
        /// </summary>
        Stack backIndex;
        /// <summary>
        /// Only xDoc is created up front; xNode starts null and xPath starts empty.
        /// </summary>
        private System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
        System.Xml.XmlNode xNode = null;
        string xPath = string.Empty;
        int[] wizardPageOnlineOffsetValues;
        int[] wizardPageOfflineOffsetValues;
        
        private System.Windows.Forms.Label lblEdition2;
        Crownwood.DotNetMagic.Controls.WizardPage EditionSelectionPage;
        
        string DefaultOrderCode = "";
        /// <summary>
        /// This instance default is separate from the static ConPackUtilitiesRIO.OrderCodeVersion,
        /// which the constructor clears.
        /// </summary>
        string OrderCodeVersion = "F";
        const string DefaultIedName = "RIO600";
        const string DefaultIedName2 = "BAY1";
        bool ConfGenerationCancelOperation = false;

        private System.Windows.Forms.Label lblEdition2Note;
        private System.Windows.Forms.ComboBox cmbEdition2;

        int totalStepsInOperation;
        int currentStepInOperation;
        private System.Windows.Forms.HelpProvider helpProvider1;

        string pcmDataLocation = "";
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.RadioButton radioButton1;
        /// <summary>
        /// These are copied once at construction from the static constants on ConPackUtilitiesRIO.
        /// IEDusername and IEDpasswd below take the same values as independent fields, so changing
        /// one pair leaves the other unchanged.
        /// </summary>
        private string ftpUserName = DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO.FTP_USER_NAME;
        private string ftpPassword = DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO.FTP_PASSWORD;
        private System.Windows.Forms.OpenFileDialog adOpenFileDialog;
        private System.Windows.Forms.TextBox adFileNameTextBox;
        
        private DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso = null;
        private DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject iedNso;
        private DRAVEVIO.PCM.Communication.PCMCommunicationWrapper communicationWrapper;

        int numOfCommunicationWizardPages = 0;
        /// <summary>
        /// volatile makes a write on one thread visible to reads on another without a lock. This
        /// applies to the field references only, not to the elements inside the array.
        /// </summary>
        volatile DRAVEVIO.PCM.PCMInterfaces.Communication.PCMParameterDescription[] jobDesc = null;
        volatile DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobStatus jobStatus;
        private DRAVEVIO.PCM.PCMConfigurationWizard.IPCMConfigurationWizardControl parentWizard;
        DRAVEVIO.PCM.PCMConfigurationWizard.IPCMConfigurationWizard communicationWizard;

        string connectivityPackagePath;

        /// <summary>
        /// No event object is created here, so mre stays null until it is assigned.
        /// </summary>
        System.Threading.ManualResetEvent mre;
        Crownwood.DotNetMagic.Controls.WizardPage[] wizardPages;
        Crownwood.DotNetMagic.Controls.WizardPage[] importedWizardPages;
        string conPackRootPath = "";
        DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO conpackUtilities = null;
        /// <summary>
        /// Offline starts selected and online does not, so offline is the default path before the
        /// user chooses.
        /// </summary>
        bool onlinePathSelected = false;
        bool offlinePathSelected = true;
        string timeOut = "";
        string communicationFailed = "";
        string onGoingOperation = "";

        private System.Windows.Forms.PrintPreviewDialog printPreviewDialog1;

        string _strOrderCodeTemp = string.Empty;        
        bool _IsOrderCodeGeneratedOnce = false;

        private System.Windows.Forms.Label testResultLabel;

        /// <summary>
        /// Collection of function block nso for parsing the hardware template
        /// </summary>
        private List<DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject> fbNSOCollection = new List<DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject>();

        // OD_Cfg : Module Hardware Structure Table | Order Code generation - new wizard page {Int Version & AddOn HW updation}
        private System.Windows.Forms.Label lblSWVersion;
        private System.Windows.Forms.Label lblHWVersion;
        private System.Windows.Forms.Label lblModuleType;
        private System.Windows.Forms.ComboBox cmbSWComMod;
        private System.Windows.Forms.ComboBox cmbSWPosition1;
        private System.Windows.Forms.ComboBox cmbSWPowerSupply1;
        private System.Windows.Forms.ComboBox cmbSWPosition2;
        private System.Windows.Forms.ComboBox cmbSWPosition3;
        private System.Windows.Forms.ComboBox cmbSWPosition10;
        private System.Windows.Forms.ComboBox cmbSWPosition4;
        private System.Windows.Forms.ComboBox cmbSWPosition9;
        private System.Windows.Forms.ComboBox cmbSWPosition5;
        private System.Windows.Forms.ComboBox cmbSWPosition8;
        private System.Windows.Forms.ComboBox cmbSWPosition6;
        private System.Windows.Forms.ComboBox cmbSWPosition7;
        private System.Windows.Forms.ComboBox cmbHWComMod;
        private System.Windows.Forms.ComboBox cmbHWPosition1;
        private System.Windows.Forms.ComboBox cmbHWPowerSupply1;
        private System.Windows.Forms.ComboBox cmbHWPosition2;
        private System.Windows.Forms.ComboBox cmbHWPosition3;
        private System.Windows.Forms.ComboBox cmbHWPosition10;
        private System.Windows.Forms.ComboBox cmbHWPosition4;
        private System.Windows.Forms.ComboBox cmbHWPosition9;
        private System.Windows.Forms.ComboBox cmbHWPosition5;
        private System.Windows.Forms.ComboBox cmbHWPosition8;
        private System.Windows.Forms.ComboBox cmbHWPosition6;
        private System.Windows.Forms.ComboBox cmbHWPosition7;
        private System.Windows.Forms.Label lblConfiguredChannel;
        private System.Windows.Forms.Button btnOrderCodeGenerate;
        private System.Windows.Forms.ContextMenuStrip cmsEmpty;
        private System.Windows.Forms.TableLayoutPanel tbpComposition;

        bool isOrderCodePageEnteredFromBack = false;

        private System.Windows.Forms.ComboBox cmbPowerSupply2;
        private System.Windows.Forms.ComboBox cmbHWPowerSupply2;
        private System.Windows.Forms.ComboBox cmbSWPowerSupply2;
        private System.Windows.Forms.Label lblPowerSupply2;
        const string LECMHWCOMMOD = "Optical";
        System.Windows.Forms.Form thisForm = null;
        
        string strPrevScannedIPAdd = string.Empty;
        string strPrevValueOFSWCombo = string.Empty;
        string IEDusername=DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO.FTP_USER_NAME;
        string IEDpasswd=DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO.FTP_PASSWORD;
        // RIO600 PA2 start - Application type selection page
        DRAVEVIO.PCM.RIO.CustomizedOrderCodePages.ApplicationTypeSelectionPage applicationTypePage = null;
        bool _isGenerateDefConfig = false;
        private bool _FromFinishPage = false;
        bool _isOnlineOrderCode = false;
        /// <summary>
        /// The event has no subscribers at construction. Raising it while it is still null would
        /// throw, so it needs a null check first.
        /// </summary>
        private event ReadOrderCodeOnline OnlineOrderCodeRead;
        // RIO600 PA2 end

        System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Being internal lets other types in the same assembly reach the progress controller. It
        /// is not created in this code.
        /// </summary>
        internal ProgressBarController progressBarController;

        public ConfigurationWizardRIO()
        {
            // nso is set to null explicitly, so the RemoveIedUserPassword call at the end of the
            // constructor runs with a null object.
            nso = null;
            string packagePath = "";
            // GetCallingAssembly returns the assembly whose code called this constructor, not
            // necessarily this class's own assembly, so the starting folder depends on the caller.
            packagePath = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
            // When the parent folder is named PCMFrame, compared without regard to case, the path
            // climbs two levels. For example, A\PCMFrame\Bin has parent A\PCMFrame, whose parent
            // is A, so packagePath becomes A. A path such as A\Other\Bin stays unchanged.
            if (string.Compare(Directory.GetParent(packagePath).Name, "PCMFrame", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                packagePath = Directory.GetParent(packagePath).Parent.FullName;
            }
            connectivityPackagePath = packagePath;
            // The helper must exist before RemoveIedUserPassword is called on it later in the
            // constructor, and Dispose calls it again.
            conpackUtilities = new DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO();
            // The localized timeout and communication-error texts are read once here and kept in
            // fields.
            timeOut = Dyn_WizardUITexts.timeout;
            communicationFailed = Dyn_WizardUITexts.CommunicationError;
            backIndex = new Stack();
            // InitializeComponent runs first, so whatever it sets up is already in place when
            // InitializeOrderCodeCtrlLocations runs on the next line.
            InitializeComponent();
            InitializeOrderCodeCtrlLocations();
            communicationWizard = new DRAVEVIO.PCM.Communication.CommunicationConfigWizard();
            // These three are assigned through the type name, so they are static and shared by
            // every wizard instance. Resetting them here stops values left by an earlier wizard
            // from carrying into this one.
            DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO.OrderCodeVersions = null;
            DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO.OrderCodeVersion = "";
            DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO.OrderNumber = null;
            conpackUtilities.RemoveIedUserPassword(nso, _tableName, _userNameProp, _passwdProp);
            // The form reference is stored last, after all other setup has finished.
            thisForm = this;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The RemoveIedUserPassword call and component disposal happen only on an explicit
            // Dispose, when disposing is true. A finalizer call skips them, but base.Dispose
            // always runs.
            if (disposing)
            {
                // This uses nso as it stands at disposal, which may no longer be the null value
                // the constructor passed.
                conpackUtilities.RemoveIedUserPassword(nso, _tableName, _userNameProp, _passwdProp);
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
