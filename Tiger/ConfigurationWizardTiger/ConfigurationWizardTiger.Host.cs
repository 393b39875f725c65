/*
 * Hosts the configuration wizard: it holds the designer's control fields and the wizard's state,
 * builds the page sequence and connects the host wizard's buttons to this class's handlers. The
 * host must call SetWizardControl before SetTargetObject, because SetTargetObject writes
 * parentWizard.Title. SetTargetObject then creates the order code page objects, and GetWizardPages
 * builds the page list from them. ConPackUtilities.OrderNumber is a static order code model shared
 * with the other parts of the class. The constructor, OrderCodePageInit and GenerateOrderCode fill
 * or replace it. The progress counters must be set before any step raises ReportProgressEvent, or
 * OnReportProgressEvent throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Crownwood.DotNetMagic.Controls;
using Crownwood.DotNetMagic.Forms;
using DRAVEVIO.FI.CustomizedOrderCodePages;
using REx611Page = DRAVEVIO.FI.REx611OrderCodePage.REx611OrderCodePage;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackGenUtilities.Progress;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.FI.ConfigurationWizardTiger
{
    /// <summary>
    /// The part of the wizard the pieces use but do not hold: the Designer's control fields, the wizard's
    /// state, its constructor and the host's IPCMConfigurationWizard members (modelled on ConfigurationWizardRIO).
    /// </summary>
    public partial class ConfigurationWizardTiger : WizardDialog, IPCMConfigurationWizard, IProgressReportingDispatcher, IDisposable
    {
        /// <summary>
        /// Container of designer-created components; Dispose releases it only when it exists and
        /// disposal is explicit.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Crownwood.DotNetMagic.Controls.WizardPage OnlineOfflinePage;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox ConfigurationModeGroupBox;
        private System.Windows.Forms.RadioButton OfflineRadioButton;
        private System.Windows.Forms.RadioButton OnlineRadioButton;
        private Crownwood.DotNetMagic.Controls.WizardPage OrderCodePage;
        private System.Windows.Forms.Label lblNote;
        private System.Windows.Forms.Label lblVersionInfo;
        private System.Windows.Forms.Label lblPowerSupplyInfo;
        private System.Windows.Forms.Label lblOption_2Info;
        private System.Windows.Forms.Label lblOption_1Info;
        private System.Windows.Forms.Label lblFrontPanelInfo;
        private System.Windows.Forms.Label lblLanguageInfo;
        private System.Windows.Forms.Label lblCommProtocolInfo;
        private System.Windows.Forms.Label lblCommEthernetInfo;
        private System.Windows.Forms.Label lblCommSerialInfo;
        private System.Windows.Forms.Label lblBIOInfo;
        private System.Windows.Forms.ComboBox cmbVersion;
        private System.Windows.Forms.ContextMenuStrip cmbContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem cmbCopyStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cmbPasteStripMenuItem;
        private System.Windows.Forms.ComboBox cmbPowerSupply;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.Label lblPowerSupply;
        private System.Windows.Forms.ComboBox cmbOption_2;
        private System.Windows.Forms.Label lblOption_2;
        private System.Windows.Forms.ComboBox cmbOption_1;
        private System.Windows.Forms.Label lblOption_1;
        private System.Windows.Forms.ComboBox cmbFrontPanel;
        private System.Windows.Forms.Label lblFrontPanel;
        private System.Windows.Forms.ComboBox cmbLanguage;
        private System.Windows.Forms.Label lblLanguage;
        private System.Windows.Forms.ComboBox cmbCommProtocol;
        private System.Windows.Forms.Label lblCommProtocol;
        private System.Windows.Forms.ComboBox cmbCommEthernet;
        private System.Windows.Forms.Label lblCommEthernet;
        private System.Windows.Forms.ComboBox cmbCommSerial;
        private System.Windows.Forms.Label lblCommSerial;
        private System.Windows.Forms.ComboBox cmbBIO;
        private System.Windows.Forms.Label lblBIO;
        private System.Windows.Forms.ComboBox cmbAIO;
        private System.Windows.Forms.Label lblAIO;
        private System.Windows.Forms.Label lblOrderCode;
        private System.Windows.Forms.GroupBox grpOrdNumFields;
        private System.Windows.Forms.Label lblMountingInfo;
        private System.Windows.Forms.Label lblStandard;
        private System.Windows.Forms.ComboBox cmbStandard;
        private System.Windows.Forms.Label lblStandardInfo;
        private System.Windows.Forms.Label lblMainApp;
        private System.Windows.Forms.ComboBox cmbMainApp;
        private System.Windows.Forms.Label lblMainAppInfo;
        private System.Windows.Forms.Label lblFunctionalApp;
        private System.Windows.Forms.ComboBox cmbFunctionalApp;
        private System.Windows.Forms.Label lblFunctionalAppInfo;
        private System.Windows.Forms.ComboBox cmbMounting;
        private System.Windows.Forms.Label lblAIOInfo;
        private System.Windows.Forms.Label lblMounting;
        private DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox txtVersion;
        private DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox txtPowerSupply;
        private DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox txtOption_2;
        private DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox txtOption_1;
        private DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox txtFrontPanel;
        private DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox txtLanguage;
        private DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox txtCommProtocol;
        private DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox txtCommEthernet;
        private DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox txtCommSerial;
        private DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox txtBIO;
        private DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox txtAIO;
        private DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox txtFunctionalApp;
        private DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox txtMainApp;
        private DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox txtStandard;
        private DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox txtMounting;
        private Crownwood.DotNetMagic.Controls.WizardPage EditionSelectionPage;
        private System.Windows.Forms.Label lblEdition2;
        private System.Windows.Forms.Label lblEdition2Note;
        private System.Windows.Forms.ComboBox cmbEdition2;
        private Crownwood.DotNetMagic.Controls.WizardPage FinishPage;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lbl_IED_Type;
        private System.Windows.Forms.Label lbl_IED_Version;
        private System.Windows.Forms.Label lbl_IP_Address;
        private System.Windows.Forms.Label lbl_OrderNumber;
        private DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox txt_IED_Type;
        private DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox txt_IED_Version;
        private DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox txt_IP_Address;
        private DRAVEVIO.FI.ConfigurationWizardTiger.WTextBox txt_OrderNumber;
        private System.Windows.Forms.HelpProvider helpProvider1;
        private System.Windows.Forms.ContextMenuStrip txtContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem txtCopyStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem txtPasteStripMenuItem;
    

        /// <summary>
        /// Matched as a case-sensitive substring of the object type's name in SetTargetObject, so
        /// any type name containing it gets the separate 611 order code page.
        /// </summary>
        private const string IED_611_SERIES = "611";
        private const string DEFAULT_IED_NAME = "TIGER";
        private const string DEFAULT_IED_NAME2 = "BAY1";
        /// <summary>
        /// Folder under the package root; Init appends a language folder and a standard folder to
        /// it before the file name below.
        /// </summary>
        private const string HelpFilePath = "Documents";
        private const string HelpFileName = "IED Configuration Wizard REx615.chm";

        /// <summary>
        /// The object the wizard was opened on; iedNso is its parent IED found by GetParentIEDNso
        /// and may be null.
        /// </summary>
        private IPCMNavigatorStructureObject nso;
        private IPCMNavigatorStructureObject iedNso;
        /// <summary>
        /// Null until SetWizardControl runs; SetTargetObject, GetWizardPages and the button helpers
        /// dereference it, some without a null check.
        /// </summary>
        private IPCMConfigurationWizardControl parentWizard;
        private IPCMConfigurationWizard communicationWizard;
        private DRAVEVIO.PCM.Communication.PCMCommunicationWrapper communicationWrapper;
        private REx611Page rex611OrderCodePage;
        private ConfigurationSelectionPage configSelectionPage;
        private ANSICatalogNumberWizardPageManager m_ANSIWizardManager;
        private ConPackUtilities conpackUtilities;
        private ProgressBarController progressBarController;
        private ProgressIndication progress;
        /// <summary>
        /// Set once in the constructor; Init looks for help files under it and SetWizardRelayImage
        /// looks for the IED picture there.
        /// </summary>
        private string connectivityPackagePath;
        /// <summary>
        /// Stays empty when no parent IED or no IEDType property is found, and the wizard title and
        /// the picture path are then built from the empty string.
        /// </summary>
        private string iedType = string.Empty;
        private bool onlinePathSelected;
        private bool isFactoryIed;
        private Action<IPCMNavigatorStructureObject> showSclEditionMissmatchDialog;
        /// <summary>
        /// Pages supplied by the communication wizard; an empty array for the excluded product ID,
        /// and numOfCommunicationWizardPages holds its length.
        /// </summary>
        private WizardPage[] importedWizardPages;
        private WizardPage[] wizardPages;
        private int numOfCommunicationWizardPages;
        /// <summary>
        /// Both offset arrays are recreated zero-filled with the same length as wizardPages each
        /// time the page list is rebuilt, so a page index is always a valid index into them.
        /// </summary>
        private int[] WizardPageOnlineOffsetValues;
        private int[] WizardPageOfflineOffsetValues;
        private Stack BackIndex = new Stack();
        private bool _FromFinishPage;
        private bool _isFuncGenDone;
        private bool _IsEmptyConfig;
        private int _widestInfoLabel;
        private IPCMNavigatorStructureObject tempPcmiNSO;
        private bool ConfGenerationCancelOperation;
        private ManualResetEvent mre = new ManualResetEvent(false);
        /// <summary>
        /// Marked volatile so a write made on one thread is seen by reads on another, without a
        /// lock.
        /// </summary>
        private volatile DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobStatus jobStatus;
        private volatile DRAVEVIO.PCM.PCMInterfaces.Communication.PCMParameterDescription[] jobDesc;
        /// <summary>
        /// Progress counters: each OnReportProgressEvent call adds one to currentStepInOperation
        /// and reports it against totalStepsInOperation, which must be nonzero.
        /// </summary>
        private int totalStepsInOperation;
        private int currentStepInOperation;
        private string OrderCodeVersion = string.Empty;
        /// <summary>Validity per order code field, indexed by the field's OrderNumber.FieldType value.</summary>
        private bool[] ValidOrderNumberFields = new bool[35];
        private string DefaultOrderCode = string.Empty;
        /// <summary>Reads the order code from the IED when the order code page is entered on the online path.</summary>
        private EventHandler w;
        /// <summary>Whether the last generation (GenerateOrderCode) succeeded.</summary>
        private bool _isGenerateDefConfig;

        /// <summary>The shared order code model (so that OrderNumber.X reaches both its static and instance members).</summary>
        private OrderNumber OrderNumber { get { return ConPackUtilities.OrderNumber; } }

        /// <summary>
        /// The order matters: InitializeComponent creates the WTextBox fields that the loop at the
        /// end subscribes to, so the loop must run after it.
        /// </summary>
        public ConfigurationWizardTiger()
        {
            // As in ConfigurationWizardRIO: the package root is the folder of the calling assembly, or the folder
            // above PCMFrame when the assembly sits in PCMFrame\<bin>.
            string packagePath = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
            // Case-insensitive match on the parent folder's name. Example: an assembly in
            // Pkg\PCMFrame\bin gives packagePath Pkg\PCMFrame\bin, whose parent is PCMFrame, so
            // the root becomes Pkg. An assembly in Pkg\bin keeps Pkg\bin.
            if (string.Compare(Directory.GetParent(packagePath).Name, "PCMFrame", StringComparison.InvariantCultureIgnoreCase) == 0)
                packagePath = Directory.GetParent(packagePath).Parent.FullName;
            connectivityPackagePath = packagePath;
            conpackUtilities = new ConPackUtilities();
            InitializeComponent();
            communicationWizard = new DRAVEVIO.PCM.Communication.CommunicationConfigWizard();
            // Starts the shared static order code model fresh for this wizard instance, replacing
            // any model an earlier instance left behind.
            ConPackUtilities.OrderNumber = new OrderNumber();
            // All fifteen order code text boxes send their paste to OrderNumberPasteEvent, so a
            // whole pasted code can be split across the fields instead of landing in one box.
            foreach (WTextBox textBox in new[] { txtMounting, txtStandard, txtMainApp, txtFunctionalApp, txtAIO, txtBIO, txtCommSerial,
                txtCommEthernet, txtCommProtocol, txtLanguage, txtFrontPanel, txtOption_1, txtOption_2, txtPowerSupply, txtVersion })
                textBox.OnPasteEvent += OrderNumberPasteEvent;
        }

        /// <summary>
        /// Standard dispose pattern: managed components are released only when called through
        /// Dispose(true), and the base class always gets the call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #region IPCMConfigurationWizard Members
        /// <summary>SetWizardControl comes first (as in ConfigurationWizardRIO): the pages of the IED type are built here.</summary>
        public void SetTargetObject(IPCMNavigatorStructureObject nso)
        {
            // The nso field is set first because Init and the page constructors below read it.
            this.nso = nso;
            iedNso = GetParentIEDNso(nso);
            communicationWizard.SetTargetObject(nso);
            // Without a parent IED, or without an IEDType property, iedType keeps its previous
            // value, which is empty on the first call.
            if (iedNso != null && iedNso.Dso.HasProperty("IEDType"))
                iedType = iedNso.Dso.GetPropertyValue("IEDType").ToString();
            parentWizard.Title = string.Format(Dyn_WizardUITexts.objectTypeWizard, iedType);

            // The cast throws InvalidCastException if the object type does not implement
            // IPropertyDescriptorBroker; the descriptor provides the default order code and the
            // ANSI check.
            IPropertyDescriptor descriptor = ((IPropertyDescriptorBroker)nso.PCMObjectType).GetDescriptor();
            DefaultOrderCode = descriptor.DefaultOrderCode;
            // Init must run after nso is assigned, since it asks ConPackUtilities for nso's
            // language and standard.
            Init();

            // The configuration selection page is created for every object type, and
            // InitializeWizardPageArray always adds it.
            configSelectionPage = new ConfigurationSelectionPage(nso, helpProvider1);
            // An object type can get both the 611 page and the ANSI manager; when both exist,
            // InitializeWizardPageArray uses the 611 page as the order code page.
            if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
            {
                // The 611 page forwards its fields' changes, its Scan/Generate and the online reads to the wizard.
                rex611OrderCodePage = new REx611Page(nso, helpProvider1);
                rex611OrderCodePage.cmbMounting_SelectedIndexChanged += cmbMounting_SelectedIndexChanged;
                rex611OrderCodePage.cmbStandard_SelectedIndexChanged += cmbStandard_SelectedIndexChanged;
                rex611OrderCodePage.cmbFunctionalApp_SelectedIndexChanged += cmbFunctionalApp_SelectedIndexChanged;
                rex611OrderCodePage.cmbAIO_SelectedIndexChanged += cmbAIO_SelectedIndexChanged;
                rex611OrderCodePage.cmbCommEthernet_SelectedIndexChanged += cmbCommEthernet_SelectedIndexChanged;
                rex611OrderCodePage.cmbCommProtocol_SelectedIndexChanged += cmbCommProtocol_SelectedIndexChanged;
                rex611OrderCodePage.cmbLanguage_SelectedIndexChanged += cmbLanguage_SelectedIndexChanged;
                rex611OrderCodePage.cmbOption_1_SelectedIndexChanged += cmbOption_1_SelectedIndexChanged;
                rex611OrderCodePage.cmbOption_2_SelectedIndexChanged += cmbOption_2_SelectedIndexChanged;
                rex611OrderCodePage.cmbPowerSupply_SelectedIndexChanged += cmbPowerSupply_SelectedIndexChanged;
                rex611OrderCodePage.cmbVersion_SelectedIndexChanged += cmbVersion_SelectedIndexChanged;
                rex611OrderCodePage.txtMounting_TextChanged += txtMounting_TextChanged;
                rex611OrderCodePage.txtStandard_TextChanged += txtStandard_TextChanged;
                rex611OrderCodePage.txtFunctionalApp_TextChanged += txtFunctionalApp_TextChanged;
                rex611OrderCodePage.txtAIO_TextChanged += txtAIO_TextChanged;
                rex611OrderCodePage.txtCommEthernet_TextChanged += txtCommEthernet_TextChanged;
                rex611OrderCodePage.txtCommProtocol_TextChanged += txtCommProtocol_TextChanged;
                rex611OrderCodePage.txtLanguage_TextChanged += txtLanguage_TextChanged;
                rex611OrderCodePage.txtOption_1_TextChanged += txtOption_1_TextChanged;
                rex611OrderCodePage.txtOption_2_TextChanged += txtOption_2_TextChanged;
                rex611OrderCodePage.txtPowerSupply_TextChanged += txtPowerSupply_TextChanged;
                rex611OrderCodePage.txtVersion_TextChanged += txtVersion_TextChanged;
                rex611OrderCodePage.SetTechnicalKey += SetSCLTechnicalKey_Click;
                rex611OrderCodePage.ReadOrderCode += ReadOrderCode;
                rex611OrderCodePage.GenerateOrderCodeFor611 += btnOrderCodeGenerate_Click;
            }
            if (descriptor.IsAnsi())
            {
                // The static package path is set before the manager is constructed, so the manager
                // already has it when the constructor runs.
                ANSICatalogNumberWizardPageManager.ConnPackPath = nso.ConnPackRootDirectory();
                m_ANSIWizardManager = new ANSICatalogNumberWizardPageManager(nso, helpProvider1, label2);
                // Every catalog number update re-enables Next through
                // m_ANSIWizardManager_CatalogNumberUpdatedEvent.
                m_ANSIWizardManager.CatalogNumberUpdatedEvent += new ANSICatalogNumberWizardPageManager.CatalogNumberUpdated(m_ANSIWizardManager_CatalogNumberUpdatedEvent);
                m_ANSIWizardManager.IedNameSet += new ANSICatalogNumberWizardPageManager.SetIedNameDelegate(SetSCLTechnicalKey_Click);
            }
            // The order code read from the IED takes the same path as a typed one.
            w = new EventHandler((sender, e) => ReadOrderCodeOnline());
        }

        /// <summary>
        /// Rebuilds the page array on every call, replaces the pages of this dialog's own
        /// wizardControl with it and selects the first page. SetTargetObject must have run first,
        /// because the builder reads nso and configSelectionPage.
        /// </summary>
        public WizardPage[] GetWizardPages()
        {
            InitializeWizardPageArray();
            wizardControl.WizardPages.Clear();
            wizardControl.WizardPages.AddRange(wizardPages);
            wizardControl.SelectedIndex = 0;
            return wizardPages;
        }

        /// <summary>
        /// The four button events are routed to this class's handlers and the same host is passed
        /// to the communication wizard. Finish stays hidden until a later step shows it.
        /// </summary>
        public void SetWizardControl(IPCMConfigurationWizardControl wizardControl)
        {
            parentWizard = wizardControl;
            parentWizard.NextClick += new CancelEventHandler(wizardControl_NextClick);
            parentWizard.BackClick += new CancelEventHandler(wizardControl_BackClick);
            parentWizard.FinishClick += new EventHandler(wizardControl_FinishClick);
            parentWizard.CancelClick += new EventHandler(wizardControl_CancelClick);
            communicationWizard.SetWizardControl(parentWizard);
            // Hides Finish at the start of the wizard.
            parentWizard.ShowFinishButton = Status.No;
        }
        #endregion

        /// <summary>The help file of the package (Documents\&lt;language&gt;\&lt;standard&gt;, else EN and IEC), as in ConfigurationWizardRIO.</summary>
        private void Init()
        {
            // Tries four folders in order: (language, standard), (language, IEC), (EN, standard),
            // (EN, IEC). The empty-string check keeps the first one found. Example: with language
            // DE and standard ANSI, DE\IEC is used if DE\ANSI has no file. If none has the file,
            // HelpNamespace is set to the empty string.
            string help = "";
            foreach (string language in new[] { ConPackUtilities.GetLanguage(nso), "EN" })
                foreach (string standard in new[] { ConPackUtilities.GetStandard(nso), "IEC" })
                    if (help == "" && File.Exists(Path.Combine(connectivityPackagePath, HelpFilePath, language, standard, HelpFileName)))
                        help = Path.Combine(connectivityPackagePath, HelpFilePath, language, standard, HelpFileName);
            helpProvider1.HelpNamespace = help;
        }

        /// <summary>
        /// The pages: online/offline, the host's communication pages (not for COM600), the order code page (the 611
        /// page for the 611 series, the ANSI catalog number page for ANSI IEDs), configuration selection, edition
        /// and finish. The offsets skip the order code page's followers as NextClick sets them.
        /// </summary>
        private void InitializeWizardPageArray()
        {
            // Reset to an empty array first, so the page count is zero whenever the communication
            // pages are not imported.
            importedWizardPages = new WizardPage[0];
            // The communication wizard's pages are imported for every kernel product ID except the
            // one compared here (case-insensitive).
            if (string.Compare(nso.Kernel.ProductID, "COM600", StringComparison.InvariantCultureIgnoreCase) != 0)
                importedWizardPages = communicationWizard.GetWizardPages();
            numOfCommunicationWizardPages = importedWizardPages.Length;

            // Order code page precedence: the 611 page when it exists, else the ANSI catalog
            // number page, else this dialog's own designer page.
            WizardPage orderCodePage = OrderCodePage;
            if (rex611OrderCodePage != null)
                orderCodePage = rex611OrderCodePage.wizardControl.WizardPages[0];
            else if (m_ANSIWizardManager != null)
                orderCodePage = m_ANSIWizardManager.GetOrderCodeWizardPage();

            // Resulting order, for example with two communication pages: 0 online/offline, 1–2
            // communication, 3 order code, 4 configuration selection, 5 edition, 6 finish, for a
            // length of 7.
            List<WizardPage> pages = new List<WizardPage> { OnlineOfflinePage };
            pages.AddRange(importedWizardPages);
            pages.Add(orderCodePage);
            pages.Add(configSelectionPage.wizardPageConfigurationSelection);
            pages.Add(EditionSelectionPage);
            pages.Add(FinishPage);
            wizardPages = pages.ToArray();
            WizardPageOnlineOffsetValues = new int[wizardPages.Length];
            WizardPageOfflineOffsetValues = new int[wizardPages.Length];
            // Page objects receive nso and parentWizard only here, so they stay unset until
            // GetWizardPages has run at least once.
            configSelectionPage.NSO = nso;
            configSelectionPage.ParentWizard = parentWizard;
            if (rex611OrderCodePage != null)
            {
                rex611OrderCodePage.NSO = nso;
                rex611OrderCodePage.ParentWizard = parentWizard;
            }
            if (m_ANSIWizardManager != null)
                m_ANSIWizardManager.ParentWizardControl = parentWizard;
        }

        #region Progress
        public event EventHandler<ReportProgressEventArgs> ReportProgressEvent;

        /// <summary>
        /// Throws when no total was set, then counts the step before reporting. Example: with a
        /// total of 2, the first call reports 1/2 and the second 2/2; a third would report 3/2,
        /// since nothing caps the count.
        /// </summary>
        protected virtual void OnReportProgressEvent()
        {
            if (totalStepsInOperation == 0)
                throw new InvalidOperationException("TotalStepsInOperation must be set before progress is reported.");
            currentStepInOperation++;
            // The delegate is copied to a local so a handler removed on another thread between the
            // null check and the call cannot cause a NullReferenceException.
            EventHandler<ReportProgressEventArgs> reportProgressEvent = ReportProgressEvent;
            if (reportProgressEvent != null)
                reportProgressEvent(this, new ReportProgressEventArgs(currentStepInOperation, totalStepsInOperation));
        }
        #endregion

        #region Pages and buttons
        /// <summary>The IED type's picture (&lt;package&gt;\&lt;IED type&gt;.jpg) in the frame; without one the frame keeps its picture.</summary>
        private void SetWizardRelayImage()
        {
            try
            {
                // Image.FromFile throws when <package>\<iedType>.jpg is missing or unreadable; the
                // catch then only logs at debug level and the frame keeps its current picture.
                Image img = Image.FromFile(Path.Combine(connectivityPackagePath, iedType + ".jpg"));
                // The thumbnail is scaled to the frame's current picture size, so the frame
                // picture must already exist.
                Size rect = parentWizard.Picture.Size;
                parentWizard.Picture = img.GetThumbnailImage(rect.Width, rect.Height, null, IntPtr.Zero);
            }
            catch (Exception ex)
            {
                new PCMToolMessage("SetWizardRelayImage: " + ex.Message, Category.Debug);
            }
        }

        /// <summary>
        /// Calls the host's help methods by reflection, because IPCMConfigurationWizardControl does
        /// not expose them. The host must publicly declare both methods; otherwise nothing happens.
        /// Help is unset before the new file, navigator and keyword are set.
        /// </summary>
        private void SetWizardControlHelp(string helpFile, HelpNavigator helpNavigator, string helpKeyword)
        {
            Type ty = parentWizard.GetType();
            if (null != ty.GetMethod("UnsetWizardControlHelp") && null != ty.GetMethod("SetWizardControlHelp"))
            {
                BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.InvokeMethod;
                ty.InvokeMember("UnsetWizardControlHelp", flags, null, parentWizard, null);
                ty.InvokeMember("SetWizardControlHelp", flags, null, parentWizard, new object[] { helpFile, helpNavigator, helpKeyword });
            }
        }

        private void UnsetWizardControlHelp()
        {
            // Returns without effect before SetWizardControl has supplied a host.
            if (parentWizard == null)
                return;
            Type ty = parentWizard.GetType();
            if (null != ty.GetMethod("UnsetWizardControlHelp"))
            {
                BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.InvokeMethod;
                ty.InvokeMember("UnsetWizardControlHelp", flags, null, parentWizard, null);
            }
        }

        /// <summary>
        /// Records the chosen path for the navigation code and passes it to the ANSI manager, when
        /// there is one, so its page can switch to online or offline mode.
        /// </summary>
        private void ChangeOnlineOffline(bool onlineSelected)
        {
            onlinePathSelected = onlineSelected;
            if (m_ANSIWizardManager != null)
                m_ANSIWizardManager.SetOnlineMode(onlineSelected);
        }

        private void EnableOrDisableGenerateButton611(bool enable)
        {
            // Does nothing without the 611 page; otherwise the button's Enabled state is set
            // through ControlUtils.SafeInvoke, so it can be called from a worker thread.
            if (rex611OrderCodePage != null)
                ControlUtils.SafeInvoke(rex611OrderCodePage.buttonScanGenerate, () => { rex611OrderCodePage.buttonScanGenerate.Enabled = enable; }, false);
        }

        private void EnableOrDisableGenerateButtonRED615(bool enable)
        {
            // For this page the generate step is gated by the host's Next button instead of a page
            // button.
            EnableDisableNextButton(enable);
        }

        private void EnableDisableNextButton(bool enable)
        {
            // Ignored before SetWizardControl; the bool is mapped to the host's Status values.
            if (parentWizard != null)
                parentWizard.EnableNextButton = enable ? Status.Yes : Status.No;
        }

        /// <summary>The 611 page holds a valid, complete order code.</summary>
        private bool isPageCompleted()
        {
            // Short-circuits: false at once without the 611 page, then requires the assembled
            // field text to have exactly ORDER_CODE_LENGTH characters before the 611 validity
            // rules are checked.
            return rex611OrderCodePage != null && GetOrderNumberFromFields().Length == ConPackUtilities.ORDER_CODE_LENGTH && IsValidOrderCodeFor611();
        }

        /// <summary>Every field of the order code page is valid and the code passes the rules.</summary>
        private bool isRED615PageCompleted()
        {
            // Both checks must pass: each field's own validity first, then the cross-field rules.
            return IsValidOrderNumberFields() && IsValidRules_RED615();
        }

        private void AddRangeToComboBoxItems(ComboBox comboBox, object[] items)
        {
            // Goes through ControlUtils.SafeInvoke, so the combo box can be filled from a non-UI
            // thread.
            ControlUtils.SafeInvoke(comboBox, () => comboBox.Items.AddRange(items), true);
        }

        /// <summary>Fills the edition list on the first visit: edition 2 unless the IED's stored edition is 1 (as in ConfigurationWizardRIO).</summary>
        private void InitEdition2Control()
        {
            // Filled only when the list is empty, so a later visit keeps the user's selection.
            if (cmbEdition2.Items.Count < 1)
            {
                AddRangeToComboBoxItems(cmbEdition2, new string[] { Dyn_WizardUITexts.Edition_1, Dyn_WizardUITexts.Edition_2 });
                SclEdition.Scl61850Editions edition = nso.GetSclEdition(SclEdition.Of.PCM);
                // Index 0 is edition 1 and index 1 is edition 2; any stored edition other than
                // Edition1 selects edition 2.
                cmbEdition2.SelectedIndex = edition == SclEdition.Scl61850Editions.Edition1 ? 0 : 1;
            }
        }
        #endregion

        #region Order code page
        /// <summary>
        /// As ConfigurationWizardRIO's: a new order code model of the IED's product type, the given code (else the
        /// IED's, else the default) in the fields; on the online path the fields wait for the code read from the IED.
        /// </summary>
        private void OrderCodePageInit(string tDefaultOrderCode, bool clearControls)
        {
            // Replaces the shared model, dropping whatever the previous code had set in it.
            ConPackUtilities.OrderNumber = new OrderNumber();
            // The model is loaded with the code as given, before the default is substituted, so an
            // empty code leaves the model's values unset while the fields still show the default.
            ProcessXML(tDefaultOrderCode);
            // Only the empty string is replaced; a null code would already have thrown in
            // ProcessXML when it reads the length.
            if (tDefaultOrderCode == "")
                tDefaultOrderCode = DefaultOrderCode;
            // With clearControls set, the text boxes, combo boxes and info labels are emptied and
            // no code is shown; otherwise the code is split into the fields.
            if (clearControls)
            {
                ClearOrderNumberTextFields();
                ClearOrderNumberCombos();
                ClearOrderNumberInfoLabels();
            }
            else
                SetOrderNumberToFields(tDefaultOrderCode);
        }

        /// <summary>Reads the option lists of the IED's product type into the order code model and the combo boxes.</summary>
        private void ProcessXML(string orderCode)
        {
            // The option data must be loaded before Set, which interprets the code against it.
            ConPackUtilities.OrderNumber.Init_OrderCodeData(nso);
            // Codes shorter than ORDER_CODE_LENGTH are not applied to the model; longer ones are
            // passed to Set as they are.
            if (orderCode.Length >= ConPackUtilities.ORDER_CODE_LENGTH)
                ConPackUtilities.OrderNumber.Set(orderCode);
            OrderCodeVersion = ConPackUtilities.GetOrderCodeVersion(nso);
            // The combo boxes are refilled from the model just loaded, so they match the IED's
            // product type.
            PopulateOrderCodeControls();
        }

        /// <summary>The option lists of the model in the combo boxes; the widest description sizes the info column.</summary>
        private void PopulateOrderCodeControls()
        {
            // Three parallel arrays of fifteen entries: the i-th combo box gets the i-th option
            // list, and the i-th description list is measured for the info column width.
            OrderNumber on = ConPackUtilities.OrderNumber;
            ComboBox[] combos = { cmbMounting, cmbStandard, cmbMainApp, cmbFunctionalApp, cmbAIO, cmbBIO, cmbCommSerial, cmbCommEthernet,
                cmbCommProtocol, cmbLanguage, cmbFrontPanel, cmbOption_1, cmbOption_2, cmbPowerSupply, cmbVersion };
            ArrayList[] options = { on.asMountings, on.asStandards, on.asMainApps, on.asFunctionalApps, on.asAios, on.asBios, on.asCommSerials,
                on.asCommEthernets, on.asCommProtocols, on.asLanguages, on.asFrontPanels, on.asOptions_1, on.asOptions_2, on.asPowerSupplies, on.asVersions };
            ArrayList[] descriptions = { on.asMountingDescriptions, on.asStandardDescriptions, on.asMainAppDescriptions, on.asFunctionalAppDescriptions,
                on.asAioDescriptions, on.asBioDescriptions, on.asCommSerialDescriptions, on.asCommEthernetDescriptions, on.asCommProtocolDescriptions,
                on.asLanguageDescriptions, on.asFrontPanelDescriptions, on.asOption_1_Descriptions, on.asOption_2_Descriptions,
                on.asPowerSupplyDescriptions, on.asVersionDescriptions };
            for (int i = 0; i < combos.Length; i++)
            {
                ComboBox combo = combos[i];
                // Cleared before adding, so filling the lists again for a new model does not
                // duplicate items.
                ControlUtils.SafeInvoke(combo, () => combo.Items.Clear(), true);
                AddRangeToComboBoxItems(combo, options[i].ToArray());
                foreach (object description in descriptions[i])
                    _widestInfoLabel = Math.Max(_widestInfoLabel, TextRenderer.MeasureText(description.ToString(), lblMainAppInfo.Font).Width);
            }
        }

        /// <summary>Online: the order code read from the IED (ReadOrderCode) into the fields; a failed read leaves them empty.</summary>
        private void ReadOrderCodeOnline()
        {
            string orderCode, productTypeCode, iedVersion, productVersion;
            // ReadOrderCode reports one progress step at its end.
            totalStepsInOperation = 1;
            currentStepInOperation = 0;
            // A failed read or a code shorter than ORDER_CODE_LENGTH changes nothing. Otherwise
            // the code is stored on the object's OrderCode property before the fields are filled.
            if (ReadOrderCode(nso, out orderCode, out productTypeCode, out iedVersion, out productVersion) && orderCode.Length >= ConPackUtilities.ORDER_CODE_LENGTH)
            {
                nso.Dso.SetPropertyValue("OrderCode", orderCode);
                SetOrderNumberToFields(orderCode);
            }
        }

        private void m_ANSIWizardManager_CatalogNumberUpdatedEvent()
        {
            // Any catalog number change re-enables Next without checking the number here.
            EnableDisableNextButton(true);
        }
        #endregion

        #region Generation
        /// <summary>
        /// Generates the configuration of the IED's order code (as ConfigurationWizardRIO does on Next, through its
        /// Generate handler): Next is disabled while it runs; the result of the generation is returned.
        /// </summary>
        private bool GenerateOnConfigurationSelection(object sender, EventArgs e)
        {
            // Next stays disabled after generation; re-enabling it is left to the code that
            // handles the result.
            parentWizard.EnableNextButton = Status.No;
            // Reset first, so the method returns false when the generate handler throws or does
            // not set the flag.
            _isGenerateDefConfig = false;
            try
            {
                // The empty-configuration choice is read before generation, because the generate
                // handler runs with the flag that is set here.
                _IsEmptyConfig = configSelectionPage.rdbEmptyConfig.Checked;
                btnOrderCodeGenerate_Click(sender, e);
            }
            catch (Exception ex)
            {
                // The exception is only reported as an error message and not rethrown; the caller
                // sees just the false result.
                new PCMToolException(ex.Message, Category.Error);
            }
            return _isGenerateDefConfig;
        }

        /// <summary>
        /// The configuration of the catalog number's order code (CatalogNumberKeyValuesGeneration: order code, product
        /// type code, IED type): its option set configuration, then the configuration generated into the tools; the
        /// progress bar of the generation is closed at its end (as ConfigurationWizardRIO's Generate handler does).
        /// </summary>
        private bool GenerateOrderCode(string[] catNoData)
        {
            try
            {
                // Index 0 is the order code and index 2 the IED type passed on to the generation,
                // so the array needs at least three entries.
                string orderCode = catNoData[0];
                // The order code model of the IED's product type (its options and versions), as the order code page
                // reads it; the ANSI catalog number page does not.
                ConPackUtilities.OrderNumber.Init_OrderCodeData(nso);
                ConPackUtilities.OrderNumber.Set(orderCode);
                // When the model has a product type code list, the option set is looked up from
                // the product type code formed from the model's values; otherwise it is looked up
                // from the object and the raw order code.
                OptionSetConfiguration osc = ConPackUtilities.OrderNumber.l_ProductTypeCodes != null
                    ? ConPackUtilities.OrderNumber.GetValidOptionsConfiguration(ConPackUtilities.OrderNumber.FormProductTypeCode())
                    : ConPackUtilities.OrderNumber.GetConfiguration_of_OrderCode(nso, orderCode);
                // No matching option set ends the generation with false; the finally block still
                // closes the progress bar.
                if (osc == null)
                {
                    new PCMToolMessage("Configuration not found", Category.Informational);
                    return _isGenerateDefConfig = false;
                }
                OrderCodeVersion = ConPackUtilities.GetOrderCodeVersion(nso);
                // The generation reports against a total of two steps, counted from zero.
                totalStepsInOperation = 2;
                currentStepInOperation = 0;
                List<string> functions = new List<string>();
                // The assignment stores the result in _isGenerateDefConfig and returns the same
                // value, so GenerateOnConfigurationSelection can read it afterwards.
                return _isGenerateDefConfig = GenerateIedConfiguration(ref functions, osc, catNoData[2], SynchronizationContext.Current);
            }
            finally
            {
                // Runs on every return and exception path, only when a progress bar controller
                // exists.
                if (progressBarController != null)
                    progressBarController.CloseProgressBar();
            }
        }

        /// <summary>As ConfigurationWizardRIO's: "2006" in the root attributes of the SCL file becomes "2003".</summary>
        private bool ChangeSCLVersion(string fileLocation)
        {
            // Loading and saving errors are not caught here and propagate to the caller.
            XmlDocument document = new XmlDocument();
            bool changed = false;
            document.Load(fileLocation);
            // Works on a clone of the root, so its attributes can be iterated while the live
            // root's attributes are removed and appended again. The original attribute order is
            // kept.
            XmlElement root = (XmlElement)document.DocumentElement.Clone();
            document.DocumentElement.RemoveAllAttributes();
            foreach (XmlAttribute attribute in root.Attributes)
            {
                XmlAttribute copy = (XmlAttribute)attribute.Clone();
                // Replace changes every occurrence in the value; for example "2006" becomes
                // "2003". Values without "2006" are copied back unchanged.
                if (attribute.Value.Contains("2006"))
                {
                    copy.Value = attribute.Value.Replace("2006", "2003");
                    changed = true;
                    new PCMToolMessage("Changed SCL version.", Category.Information);
                }
                document.DocumentElement.Attributes.Append(copy);
            }
            // The file is written only when at least one attribute changed, and the return value
            // tells the caller whether it was.
            if (changed)
                document.Save(fileLocation);
            return changed;
        }
        #endregion

        #region Online
        /// <summary>Waits until the IED answers MMS after its restart, then keeps the user for the IED.</summary>
        private void SetUpMMSCommunication(IPCMNavigatorStructureObject nso, CommunicationHelper communicationHelper, string username, string password)
        {
            // Blocks in CommunicationHelper until the object answers MMS; the user name and
            // password are not used by this method.
            communicationHelper.WaitUntilMMSPossible(nso);
        }

        /// <summary>Deletes the temporary object of an example configuration (communication structure first), as the newer wizard does.</summary>
        private void DeleteTempNso(ref IPCMNavigatorStructureObject tempNso)
        {
            try
            {
                // Returns early for a null object or one without a kernel; the finally block still
                // clears the caller's reference.
                if (tempNso == null || tempNso.Kernel == null)
                    return;
                // The communication structure's counterpart, found by the same data object, is
                // removed first if it exists, then the object itself is removed from the active
                // structure.
                IPCMNavigatorStructure structure = tempNso.Kernel.Navigator.GetStructure(DataStructureType.Communication);
                if (structure.GetObject(tempNso.Dso) != null)
                    structure.DeleteObject(structure.GetObject(tempNso.Dso));
                tempNso.Kernel.Navigator.ActiveStructure.DeleteObject(tempNso);
            }
            catch (Exception ex)
            {
                // Failures are logged with the full exception text and not rethrown, so the wizard
                // carries on.
                new PCMToolMessage(ex.ToString(), Category.Error);
            }
            finally
            {
                // Passed by ref, so the caller's variable is set to null whether or not the
                // deletion succeeded.
                tempNso = null;
            }
        }
        #endregion
    }
}
