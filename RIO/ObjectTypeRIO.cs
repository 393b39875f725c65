/*
 * Defines one IED object type for a host engineering framework: it implements many broker and hook
 * interfaces that return verbs, tool lists, property hooks, dispatchers and localized text for
 * objects of this type. Parameter type data and parameter menus are parsed from an application
 * design XML file together with a file-based ad.resources set, which is picked by language and
 * terminology folders with fallbacks. Parsed parameters are cached per parent IED GUID in
 * collectedParameters and nsosWithSGs. SCL and CDS type data instead use per-object XmlDocument
 * caches, which ht_ad_type_data keeps small and which reset the static list of SCL temp folders
 * whenever a document is reloaded. Both Initialize overloads must run before the other members,
 * because most of them read kernel or propertyHandler. wizard_Click sets activeWizNso, which the
 * tool lists and localization lookups read, and the finish, cancel and close handlers clear it
 * again.
 */
using System;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using System.Xml;
using System.Linq;
using System.Windows.Forms;

using DRAVEVIO.PCM.ObjectTypes.RIO.ICM;
using DRAVEVIO.PCM.Tools.ICMInterfaces;

using DRAVEVIO.PCM.ObjectTypes.RIO.ACT;
using DRAVEVIO.PCM.Tools.ACTInterfaces;

using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Forms;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.ObjectTypes.RIO.ObjectType;
using DRAVEVIO.PCM.ObjectTypes.RIO.PropertyDefinitions;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Tools;
using DRAVEVIO.PCM.PCMInterfaces.Tools.CRW;
using DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability;

using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.RIO
{
    public class ObjectTypeRIO: GlobalizedObject, IPCMObjectType_v3, IPCMObjectType_v2, IPCMObjectType, IPCMStructureHooks, IDisposable,
        IPCMCDSMemoryHandling, IPCMPaDSMemoryHandling, IPCMParameterDispatcherBrokerWithIedNso, IPCMParameterTypeDataBroker,
        IPCMParameterTypeDataInterfaceVersionBroker, IPCMConfigurationWizardBroker, IPCMLanguageMappingBroker,
        IPCMParameterDispatcherInterfaceVersionBroker, IPCMCDSTypeDataBroker, IPCMCommunicationMode_v2, IPCMLocalization,
        ISCLDispatcherBroker, ISCLTypeDataBroker, IPCMTransactionDispatcherBroker, IIEDUMDispatcherBroker, IPCMProjectHooks,
        IPCMDocumentViewer, IPCMLocalization_v3, IPCMLocalization_v2, IPCMSMTCapabilityBroker, IPCMIEDConnectionStatus,
        IPropertyDescriptorBroker, ICMBroker, IPCMCDSDispatcherBroker, ISCLCapabilityTypeDataBroker, IPCMACTDispatcherBroker
    {
        #region Private constants

        private const string RIOGLOBALPATHENABLED = "GLOBALPATHENABLED";
        private const string RIOGLOBALPATH = "RIOGLOBALPATH";
        /// <summary>
        /// Folder name placed under a resolved root directory by every path builder here that
        /// locates version folders, language folders and mapping files.
        /// </summary>
        public const string APPLICATION_DESIGNS_PATH = "Application Designs";
        /// <summary>
        /// Base name given to ResourceManager.CreateFileBasedResourceManager, so it reads the
        /// "ad.resources" file in the chosen directory; the existence checks below test for that
        /// exact file name.
        /// </summary>
        public const string AD_RES_PATH = "ad";
        /// <summary>
        /// Used as the exclusive upper bound of a setting-group loop that starts at 1. A value of 5
        /// therefore produces groups 1 to 4; the raised bound of 7 produces groups 1 to 6.
        /// </summary>
        private const int SETTINGGROUPCOUNT = 5;
        /// <summary>
        /// Returned by Name, so ProjectOpen and the resync handler compare against it to recognise
        /// objects of this type. It is also a folder name under the imported CID data location and
        /// the key of the wizard icon resource.
        /// </summary>
        private const string DEFAULT_IED_NAME = "RIO600";
        private const string DEFAULT_IED_NAME2 = "BAY1";

        #endregion

        #region Class private fields

        // Static
        private static ResourceManager resourceManager = new ResourceManager("DRAVEVIO.PCM.ObjectTypes.RIO.ObjectType.Dyn_ObjectType",
            Assembly.GetExecutingAssembly());

        /// <summary>
        /// Loaded once, when the class is first used, and shared by all instances. GetDescriptor
        /// returns it, the resync handler reads its type enum, and GetSupportedCultures(IED) asks
        /// it for the default terminology.
        /// </summary>
        private static IPropertyDescriptor _descriptors = ProductPropertyDescriptorLoader.GetPropertyDescriptor();

        /// <summary>
        /// Static, so all instances share it. It is passed by ref into the SCL type data objects,
        /// which record temp folders in it. DeleteSCLDispatcherTempFiles deletes those folders and
        /// sets the field to null, so every caller except Dispose assigns a new list right after.
        /// </summary>
        private static List<string> l_SclDispTempFolders = new List<string>();

        // Instance fields
        private Import import = new Import();
        /// <summary>
        /// Caption of the export-to-all-configuration-files verb that GetVerbs offers from IED
        /// version 1.7.
        /// </summary>
        private string ToolName = Dyn_ObjectType.ExportConfInWriteToIed;
        /// <summary>
        /// Set by Initialize and again in the PRE phase of ObjectCreate. Most members dereference
        /// it without a null check, so it must be set before they run.
        /// </summary>
        private IPCMKernel kernel = null;
        /// <summary>
        /// Outer key is the parent IED GUID and inner key is a function object GUID. The value
        /// starts false and becomes true once a Settings-category parameter is found for that
        /// function in GetSettingGroupParameterNames.
        /// </summary>
        private Dictionary<Guid, Dictionary<Guid, bool>> nsosWithSGs = new Dictionary<Guid, Dictionary<Guid, bool>>();
        /// <summary>
        /// Outer key is the parent IED GUID. The inner key is "parameterName+category" as built by
        /// GetParameters, for example "Func+Settings_2", and its list holds the parsed parameters,
        /// including the per-setting-group copies.
        /// </summary>
        private Dictionary<Guid, Dictionary<string, List<IParameterTypeData>>> collectedParameters = new Dictionary<Guid, Dictionary<string, List<IParameterTypeData>>>();
        private Hashtable activeSGParameters = new Hashtable();
        private Timer timer = new Timer();
        private IPCMNavigatorStructureObject activeWizNso = null;
        /// <summary>
        /// Set only by the wizard finish handler. The close handler checks it so that a finished
        /// wizard does not delete its object; the close handler's finally block resets it.
        /// </summary>
        private bool _isFinishClick = false;

        /// <summary>
        /// Doubles as the version folder name under the application designs path and as the value
        /// written to each IED's ConPackRevision property when a project opens.
        /// </summary>
        private string connpackVersion = "1.8";

        // debug counters
        private long fileReadTime = 0;
        /// <summary>
        /// Each of these counters adds up DateTime ticks (100 ns units) spent in one phase, or
        /// counts loop iterations. The code only ever increments them; nothing here reads them
        /// back.
        /// </summary>
        private long extraMenuBuilding = 0;
        private long parameterTypeDataReading = 0;
        private long menuTypeDataReading = 0;
        private long parameterReaderReading = 0;
        private long menubuilder = 0;
        private long parameterLooperCount = 0;
        private long parameterInnerLooperCount = 0;
        private long menuLooperCount = 0;
        private long menuInnerLooperCount = 0;
        // debug counters

        List<string> sgParameterNames = new List<string>();
        /// <summary>
        /// Maps a boxed IED GUID to an int usage count. HandleTypeDataDictionaryMemoryUsage keeps
        /// it at about five entries by unloading the cached documents of the least used IED.
        /// </summary>
        Hashtable ht_ad_type_data = new Hashtable();
        /// <summary>
        /// Replaced on every wizard_Click. The finish handler disposes it.
        /// </summary>
        private PCMConfigurationWizard.PCMConfigurationWizard configWizard = null;
        /// <summary>
        /// Created by GetConfigurationWizard. While it is non-null, GetCDSTypeData subscribes each
        /// new CDS dispatcher to its progress bar controller.
        /// </summary>
        private ConfigurationWizard.ConfigurationWizardRIO configWizardRIO = null;

        /// <summary>
        /// Only holds the last result of the explicit IPCMObjectType.GetProperties.
        /// </summary>
        private PropertyDescriptorCollection properties = null;
        /// <summary>
        /// Created only in the explicit IPCMObjectType.Initialize. GetString,
        /// GetCommunicationEventDescriptions and GetDocumentVerbs read its ConPackRevision without
        /// a null check, so that entry point must have run first.
        /// </summary>
        private PropertyHandler propertyHandler = null;
        /// <summary>
        /// Per-object caches keyed by the requesting object's GUID. ad_documents holds the device
        /// file and ad_type_data_documents holds the AD type file; the two entries can refer to the
        /// same XmlDocument. Unload_ad_documents(null) sets both fields to null, and GetSCLTypeData
        /// recreates them.
        /// </summary>
        private Dictionary<Guid, XmlDocument> ad_documents = new Dictionary<Guid, XmlDocument>();
        private Dictionary<Guid, XmlDocument> ad_type_data_documents = new Dictionary<Guid, XmlDocument>();


        #endregion

        /// <summary>
        /// Hands the shared static resource manager to the base class; no other construction work
        /// happens here.
        /// </summary>
        public ObjectTypeRIO() : base(resourceManager)
        {
        }

        #region private methods

        private void ExportToAllConfigurationFiles_Click(Object sender, PCMVerbEventArgs e)
        {
            // The tree is built before the modal dialog opens, and the dialog starts centered on
            // the screen.
            ExportConfigurationWindow ECWin = new ExportConfigurationWindow(e.Nso);
            ECWin.StartPosition = FormStartPosition.CenterScreen;
            ECWin.ConstructTree();
            ECWin.ShowDialog();
        }

        private void modbusPointListTool_Click(object sender, PCMVerbEventArgs e)
        {
            // Builds the path from the root directory, then the application designs folder, then
            // connpackVersion, then the mapping file name. If the file is missing, the verb does
            // nothing and shows no message. The dialog result is not used.
            string masterXMLFile = Path.Combine(Path.Combine(Path.Combine(GetConPackRootDirectory(), APPLICATION_DESIGNS_PATH), connpackVersion), "RIO01_Modbus_Mappings.xml");
            if (File.Exists(masterXMLFile) == true)
            {
                MBSFileTypeSelector mdbFileSelector = new MBSFileTypeSelector(e.Nso, masterXMLFile);
                DialogResult MBSResult = mdbFileSelector.ShowDialog();
            }
        }

        private void act_layout_load_Click(object sender, PCMVerbEventArgs e)
        {
            // Any exception from the order-code setup, the path building or the layout reader is
            // shown to the user in a message box rather than passed on.
            try
            {
                IPCMConfigurationDataServer cds = (IPCMConfigurationDataServer)e.Nso.Kernel.GetServiceTool("ConfigurationDataServer");
                OptionSetConfiguration conf = null;
                // The shared static OrderNumber is built only when none exists yet. The init calls
                // run in this order, and Set then receives this object's OrderCode property. If an
                // OrderNumber already exists, it is reused as it stands.
                if (ConPackUtilitiesRIO.OrderNumber == null)
                {
                    ConPackUtilitiesRIO.OrderNumber = new OrderNumber();
                    ConPackUtilitiesRIO.OrderNumber.Init_ProductTypes(e.Nso);
                    ConPackUtilitiesRIO.OrderNumber.Xml_LoadProductTypeCodesDoc(e.Nso);
                    ConPackUtilitiesRIO.OrderNumber.Xml_ReadOrderCode_Versions();
                    ConPackUtilitiesRIO.OrderNumber.InitOptions();
                    ConPackUtilitiesRIO.OrderNumber.Set(e.Nso.Dso.GetPropertyValue("OrderCode").ToString());
                }



                // The configuration of the current order code supplies LayoutFile, which is
                // combined with the description directory and the ConPack version folder of this
                // object's order code.
                conf = ConPackUtilitiesRIO.OrderNumber.GetConfiguration_of_OrderCode(e.Nso, ConPackUtilitiesRIO.OrderNumber.Get());

                string ACTLayoutFilePath = Path.Combine(Path.Combine(ConPackUtilitiesRIO.GetDescriptionFileDirectory(e.Nso), ConPackUtilitiesRIO.GetOrderCodeVersionInfo(e.Nso).ConPack_Version), conf.LayoutFile);

                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Title = resourceManager.GetString("LoadActLayoutFile");
                dlg.InitialDirectory = Path.GetDirectoryName(ACTLayoutFilePath);
                // If the expected layout file exists, the dialog preselects it; otherwise the
                // dialog opens in its initial directory with filter index 0.
                if (File.Exists(ACTLayoutFilePath))
                    dlg.FileName = ACTLayoutFilePath;
                else
                    dlg.FilterIndex = 0;

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    ACTLayoutReader rdr = new ACTLayoutReader(e.Nso);
                    rdr.ReadACTLayout(dlg.FileName);
                    rdr = null;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Unlike the load verb, this always rebuilds the shared OrderNumber and also runs the
        /// hardware/software option and plus-code steps. InitHardwareSoftwareOption gets orderCode
        /// by ref, but Set is then given the property value read again, not the local variable.
        /// </summary>
        void act_layout_save_Click(object sender, PCMVerbEventArgs e)
        {

            try
            {
                IPCMConfigurationDataServer cds = (IPCMConfigurationDataServer)e.Nso.Kernel.GetServiceTool("ConfigurationDataServer");
                OptionSetConfiguration conf = null;

                string orderCode = e.Nso.Dso.GetPropertyValue("OrderCode").ToString();
                ConPackUtilitiesRIO.OrderNumber = new OrderNumber();
                ConPackUtilitiesRIO.OrderNumber.Init_ProductTypes(e.Nso);
                ConPackUtilitiesRIO.OrderNumber.Xml_LoadProductTypeCodesDoc(e.Nso);
                ConPackUtilitiesRIO.OrderNumber.Xml_ReadOrderCode_Versions();
                    ConPackUtilitiesRIO.OrderNumber.InitOptions();
                    ConPackUtilitiesRIO.OrderNumber.InitHardwareSoftwareOption(ref orderCode);
                    ConPackUtilitiesRIO.OrderNumber.InitPlusCodes();
                
                ConPackUtilitiesRIO.OrderNumber.Set(e.Nso.Dso.GetPropertyValue("OrderCode").ToString());

                conf = ConPackUtilitiesRIO.OrderNumber.GetConfiguration_of_OrderCode(e.Nso, ConPackUtilitiesRIO.OrderNumber.Get());

                // The save target adds "_saved.xml" after the full layout file name, so a layout
                // file "L.xml" is proposed as "L.xml_saved.xml" next to it.
                string ACTLayoutFilePath = Path.Combine(Path.Combine(ConPackUtilitiesRIO.GetDescriptionFileDirectory(e.Nso), ConPackUtilitiesRIO.GetOrderCodeVersionInfo(e.Nso).ConPack_Version), conf.LayoutFile) + "_saved.xml";

                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Title = resourceManager.GetString("SaveActLayoutFile");
                dlg.InitialDirectory = Path.GetDirectoryName(ACTLayoutFilePath);
                if (File.Exists(ACTLayoutFilePath))
                    dlg.FileName = ACTLayoutFilePath;
                else
                    dlg.FilterIndex = 0;

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    ACTLayoutWriter wrt = new ACTLayoutWriter(e.Nso);
                    wrt.WriteACTLayout(dlg.FileName);
                    wrt = null;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Keeps ht_ad_type_data as a small usage table. A new IED is added with count 1. With more
        /// than four entries, the least used other IED is unloaded; otherwise the current IED's
        /// count goes up. Example: with four existing entries A=3, B=1, C=2, D=5, adding E gives
        /// five entries, so B (the lowest other than E) is unloaded and removed, and E stays at 1.
        /// </summary>
        private void HandleTypeDataDictionaryMemoryUsage(IPCMNavigatorStructureObject thisNso)
        {
            IPCMNavigatorStructureObject iedNso = GetParentIEDNso(thisNso);

            if (!ht_ad_type_data.ContainsKey(iedNso.GuidValue))
            {
                ht_ad_type_data.Add(iedNso.GuidValue, 1);
            }

            // The current IED is left out of the minimum search, so the document that is about to
            // be used is never evicted.
            if (ht_ad_type_data.Count > 4)
             {
                 IDictionaryEnumerator myEnumerator = ht_ad_type_data.GetEnumerator();
                string lowestIndexKey = string.Empty;
                 int lowerstIndexValue = -1;
                 while (myEnumerator.MoveNext())
                 {
                     // The -1 start value makes the first non-current entry the initial minimum; a
                     // later entry replaces it only when its count is strictly lower, so on ties
                     // the first one enumerated wins.
                     if (int.Parse(myEnumerator.Value.ToString()) < lowerstIndexValue || lowerstIndexValue == -1)
                     {
                         if (myEnumerator.Key.ToString() != iedNso.GuidValue.ToString())
                         {
                             lowerstIndexValue = int.Parse(myEnumerator.Value.ToString());
                            lowestIndexKey = myEnumerator.Key.ToString();
                         }
                     }
                }
                // At least five entries exist here and at most one of them is the current IED, so
                // lowestIndexKey has always been set before this parse.
                Guid lowerstIndexGuid = new Guid(lowestIndexKey);
                // The GUID is looked up only in the active structure. If it is not found there,
                // nothing is unloaded and the entry stays, so the table can hold more than five
                // entries.
                IPCMNavigatorStructureObject lowerstIndexNso = iedNso.Kernel.Navigator.ActiveStructure.GetObject(lowerstIndexGuid);
                if (lowerstIndexNso != null)
                {
                    Unload_ad_documents(lowerstIndexNso);
                    ht_ad_type_data.Remove(lowerstIndexNso.GuidValue);
                }
            }
            else
            {
                // Below the limit, the current count is read by comparing keys as strings, then
                // removed and added back as count + 1. A newly added IED therefore goes from 1 to
                // 2 within the same call.
                IDictionaryEnumerator myEnumerator = ht_ad_type_data.GetEnumerator();
                int currentValue = 0;
                while (myEnumerator.MoveNext())
                {
                     
                     if (myEnumerator.Key.ToString() == iedNso.GuidValue.ToString())
                     {
                         currentValue = int.Parse(myEnumerator.Value.ToString());
                         break;
                     }
                 }
                ht_ad_type_data.Remove(iedNso.GuidValue);
                ht_ad_type_data.Add(iedNso.GuidValue, currentValue + 1);
            }
        }

        private void import_Click(object sender, PCMVerbEventArgs e)
        {
            import.ImportPreConfiguration(e.Nso,false,false,ConPackUtilitiesRIO.GetDeviceFilePath(e.Nso));
        }

        private void CompositionUpdateTool_Click(object sender, PCMVerbEventArgs e)
        {
            // Refuses to start while any base engineering tool is running on this object; the user
            // is told to close the tools and no property is changed.
            foreach (IPCMTool tool in e.Nso.Kernel.GetRunningTools(e.Nso))
            {
                if (tool.Type == PCMToolType.BaseEngineering)
                {
                    MessageBox.Show(resourceManager.GetString("plsCloseAllToolsPlantStruct"), resourceManager.GetString("updatePlantStruct"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
            }
            // The property spec is created on first use. wizard_Click reads the flag to hide the
            // control box and to require an order code, and the wizard close and cancel handlers
            // read it to keep the object instead of deleting it.
            if (!e.Nso.Dso.HasProperty("IsCompositionUpdateTool"))
                e.Nso.Dso.CreatePropertySpec(new PropertySpec("IsCompositionUpdateTool", typeof(bool)));
            e.Nso.Dso.SetPropertyValue("IsCompositionUpdateTool", true);
            wizard_Click(sender, e);

        }

        void setSCLTechnicalKey_Click(Object sender, PCMVerbEventArgs e)
        {
            bool result = false;
            IEDNameSetter setter = new IEDNameSetter();
            // If Initialize returns false, no dialog is shown and nothing is reported.
            result = setter.Initialize(e.Nso, false);
            {
                if (result)
                {
                    setter.StartPosition = FormStartPosition.CenterParent;
                    DialogResult setterResult = DialogResult.OK;
                    // Shows the setter again for as long as it returns Retry. Abort reports
                    // failure and OK reports success; any other result ends the loop silently.
                    do
                    {
                        setterResult = setter.ShowDialog();
                        if (setterResult == DialogResult.Abort)
                            MessageBox.Show(resourceManager.GetString("setTechnicalKeyFailed"),
                                    resourceManager.GetString("setTechKey"), MessageBoxButtons.OK,
                                    MessageBoxIcon.Hand);
                        if (setterResult == DialogResult.OK)
                            MessageBox.Show(resourceManager.GetString("setTechnicalKeySucceeded"),
                                                        resourceManager.GetString("setTechKey"), MessageBoxButtons.OK,
                                                        MessageBoxIcon.Asterisk);
                    } while (setterResult == DialogResult.Retry);
                }
            }
        }

        /// <summary>
        /// Handles the resync controls event.
        /// </summary>
        void cds_CDSResyncControlsEvent(IPCMTool originatorTool, Guid rootObjectId)
        {
            IPCMNavigatorStructureObject iedNso = null;
            List<IPCMNavigatorStructureObject> formerSCLMembers = new List<IPCMNavigatorStructureObject>();
            string typeDataTableName = "SCLTypeDataTable"; // Hard-coded to avoid making cross-reference.
            string SignalTableName = "UsedLogicalSignals";
            // The root object is looked up in the IED parameter hierarchy and must be of this
            // object type. The signal table property is deleted only when both the SCL type data
            // table and the property exist in it.
            iedNso = kernel.Navigator.GetStructure(DataStructureType.IEDParameterDataHierarchy).GetObject(rootObjectId);
            if (iedNso.PCMObjectType.Name == this.Name)
            {
                if ((iedNso.Dso.HasPropertyTable(typeDataTableName) && iedNso.Dso.HasProperty(SignalTableName, typeDataTableName)))
                    iedNso.Dso.DeletePropertySpec(SignalTableName, typeDataTableName);
            }
        }
        #endregion

        #region IIPCMObjectType_v3 members

        public void Initialize(IPCMKernel ker)
        {
            // kernel must be stored first, because the one-time cleanup below reads
            // kernel.PCMDataLocation.
            kernel = ker;

            RemoveOnce_PossiblePreviousSubTypeConfigurations();

            ProjectDataServer pds = kernel.ProjectDataServer as ProjectDataServer;
            // The open/close post events are wired only when the project data server is the
            // concrete ProjectDataServer type; they add and remove the resync handler for each
            // project.
            if (pds != null)
            {
                pds.OpenProjectPostEvent += pds_OpenProjectPostEvent;
                pds.CloseProjectPostEvent += pds_CloseProjectPostEvent;
            }
        }

        [Browsable(false)]
        public string[] DataServers
        {
            get
            {
                // No data servers are declared for this type.
                return null;
            }
        }

        [LocalizableCategory("CaLbl_Appearance")]
        [GlobalizedProperty("PrLbl_Description")]
        public string Description
        {
            get { return Dyn_ObjectType.description; }
        }

        [Browsable(false)]
        public bool Visible
        {
            get
            {
                return true;
            }
        }

        [LocalizableCategory("CaLbl_Appearance")]
        [GlobalizedProperty("PrLbl_Caption", Table = "Dyn_ObjectType.resx")]
        public string Caption
        {
            get
            {
                return Dyn_ObjectType.caption;
            }
        }

        #endregion

        #region IPCMObjectType_v2 members

        PropertyDescriptorCollection IPCMObjectType.GetProperties(IPCMNavigatorStructureObject nso)
        {
            // Stores the base property collection in the field and returns it. The public
            // GetProperties(nso) returns propertyHandler instead, so the result depends on which
            // interface the caller uses.
            properties = base.GetProperties();
            return properties;
        }

        /// <summary>
        /// Builds the context verbs for an object. An empty family code gives an empty collection.
        /// The frame counts as the main product when the family code equals either of the two names
        /// compared below. Example: main product, not in debug mode, IED version 1.6 gives
        /// set-technical-key, composition update and Modbus export; version 1.7 adds the export
        /// verb; debug mode also adds the wizard verb and the ACT layout load/save verbs.
        /// </summary>
        public PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject nso)
        {
            PCMVerbCollection verbCol = new PCMVerbCollection();
            bool PCM600 = false;
            bool debugMode = false;
            if(string.IsNullOrEmpty(nso.Kernel.ProductFamilyCode)) return verbCol;
            string prodName = nso.Kernel.ProductFamilyCode;

            if (nso.Kernel.DebugModeEnabled)
                debugMode = true;

            // The first comparison is culture-aware and the second is invariant; both ignore case.
            if (prodName.Equals("PCM600", StringComparison.CurrentCultureIgnoreCase) || prodName.Equals("PCMFRAME", StringComparison.InvariantCultureIgnoreCase))
            {
                PCM600 = true;
            }

            // add default verbs
            if ((PCM600 && debugMode) || !PCM600)
            {
                PCMVerb wizard = new PCMVerb(Dyn_ObjectType.wizardname);
                wizard.Click += wizard_Click;
                verbCol.Add(wizard);
            }
            // only in PCM600
            if (PCM600)
            {
                // Version.Parse throws on an IED version string it cannot read. There is no catch
                // here, so the exception reaches the caller of GetVerbs.
                System.Version thisRIOVersion = System.Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(nso));

                PCMVerb setSCLTechnicalKey = new PCMVerb(resourceManager.GetString("mnuSetIEDName"));
                setSCLTechnicalKey.Click += setSCLTechnicalKey_Click;
                verbCol.Add(setSCLTechnicalKey);

                PCMVerb CompositionUpdateTool = new PCMVerb(resourceManager.GetString("mnuSetCompositionUpdateTool"));
                CompositionUpdateTool.Click += CompositionUpdateTool_Click;
                verbCol.Add(CompositionUpdateTool);

                if (thisRIOVersion >= new Version(1, 5))
                {
                    PCMVerb modbusPointListTool = new PCMVerb(resourceManager.GetString("ExportModbusPointList"));
                    modbusPointListTool.Click += modbusPointListTool_Click;
                    verbCol.Add(modbusPointListTool);
                }
                if (thisRIOVersion >= new System.Version(1, 7))
                {
                    PCMVerb exportToAllConfigurationFiles = new PCMVerb(ToolName);

                    object chkState = null;
                    // The verb's check mark mirrors the ExportConfigurationFilesChecked property
                    // when it exists; the stored value must be a bool for the cast to work.
                    if (nso.TryGetPropertyValue("ExportConfigurationFilesChecked", ref chkState))
                    {
                        exportToAllConfigurationFiles.Checked = (bool)chkState;
                    }
                    else
                    {
                        exportToAllConfigurationFiles.Checked = false;
                    }
                    exportToAllConfigurationFiles.Click += ExportToAllConfigurationFiles_Click;
                    verbCol.Add(exportToAllConfigurationFiles);
                }
            }
            // Outside debug mode, the ACT layout verbs are never offered.
            if (debugMode == false)
                return verbCol;

            PCMVerb act_layout_load = new PCMVerb(resourceManager.GetString("LoadActLayout"));
            act_layout_load.Click += act_layout_load_Click;
            verbCol.Add(act_layout_load);

            PCMVerb act_layout_save = new PCMVerb(resourceManager.GetString("SaveActLayout"));
            act_layout_save.Click += act_layout_save_Click;
            verbCol.Add(act_layout_save);

            return verbCol;
        }

        [Browsable(false)]
        public string Name
        {
            get
            {
       
                // Returns the same constant for every object; other members compare an object's
                // type name against this value to recognise objects of this type.
                return DEFAULT_IED_NAME;
            }
        }

        [PCMPropertyAppendContent(true)]
        [Browsable(false)]
        public string[] ObjectTools
        {

            // Returns null unless a kernel is set and the IED parameter hierarchy is active.
            // Without a wizard object, a fixed four-tool list is returned. With one, the list
            // follows its IED version: 1.6 or higher gives six tools, 1.2 to below 1.6 five, 1.0
            // to below 1.2 four with ICM but without the IEDUM tool, and below 1.0 three.
            get
            {
                if (kernel != null)
                {
                    if (kernel.Navigator.ActiveStructure.StructureType == DataStructureType.IEDParameterDataHierarchy)
                    {
                        if (activeWizNso != null)
                        {
                            System.Version thisRIOVersion = System.Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(activeWizNso));
                            if (thisRIOVersion >= new System.Version(1, 2))
                            {
                                if (thisRIOVersion >= new System.Version(1, 6))
                                    return new string[] { "PST", "SMT", "CMTFor61850", "IedUmConfigurationTool", "ICM", "ACTMain" };
                                else
                                    return new string[] { "PST", "SMT", "CMTFor61850", "IedUmConfigurationTool", "ICM" };
                            }
                            if (thisRIOVersion >= new System.Version(1, 0))
                                return new string[] { "PST", "SMT", "CMTFor61850", "ICM" };
                            return new string[] { "PST", "SMT", "CMTFor61850" };
                        }
                        else
                        {
                            return new string[] { "PST", "SMT", "CMTFor61850", "IedUmConfigurationTool" };
                        }
                    }
                    else
                        return null;
                }
                else
                    return null;
            }
        }

        [Browsable(false)]
        public DataStructureObjectType Type
        {
            get
            {
                return DataStructureObjectType.IED;
            }
        }

        public string GetMemberObjectType(IPCMNavigatorStructureObject nso)
        {
            return "IED";
        }

        [Browsable(false)]
        public bool ParentControlByTypeEnabled
        {
            get
            {
                return true;
            }
        }

        [Browsable(false)]
        public bool ParentControlByNameEnabled
        {
            get
            {
                return true;
            }
        }

        [Browsable(false)]
        public string Group
        {
            get
            {
                // The group caption comes from the resource table on each call.
                return resourceManager.GetString("group");
            }
        }
        /// <summary>
        /// Replaces the first BrowsableAttribute found in the spec's attribute array, in place. A
        /// spec without one is left unchanged; no attribute is added.
        /// </summary>
        private static void SetBrowsableAttribute(PropertySpec ps, bool yes)
        {
            for (int i = 0; i < ps.Attributes.Length; ++i)
            {
                if (ps.Attributes[i].GetType() == typeof(BrowsableAttribute))
                {
                    ps.Attributes[i] = yes ? BrowsableAttribute.Yes : BrowsableAttribute.No;
                    return;
                }
            }
        }

        [Browsable(false)]
        public Image Icon
        {
            get
            {
                    // Loads the icon file from two folder levels above the assembly's directory on
                    // every get, creating a new Image each time; Image.FromFile throws if the file
                    // is missing.
                    return Image.FromFile(Path.Combine(Directory.GetParent(Path.GetDirectoryName(GetType().Assembly.Location)).Parent.FullName, "RIO600.ico"));
            }
        }

        #region IPCMPlantStructure members

        /// <summary>
        /// Returns an array of all DataStructureObjectTypes that are accepted to exist as parents to this object type for the given structure type
        /// </summary>
        /// <param name="dst">Structure for which the valid parents are queried</param>
        /// <returns>Array of all DataStructureObjectTypes that are accepted to exist as parents to this object type for the given structure type</returns>
            public DataStructureObjectType[] GetAcceptedParentsByType(DataStructureType dst)
            {
                // Any structure type other than the two handled gets null rather than an empty
                // array.
                if (dst.Equals(DataStructureType.PlantStructure))
                    return new DataStructureObjectType[] { DataStructureObjectType.Subnetwork };
                else if (dst.Equals(DataStructureType.IEDParameterDataHierarchy))
                    return new DataStructureObjectType[] {DataStructureObjectType.Bay, DataStructureObjectType.IEDGroup};
                else
                    return null;
            }

        /// <summary>
        /// Returns an array of Names for the valid parents for this object type including all kinds of IED's and and Bays
        /// </summary>
        /// <returns>Array of Names for the valid parents for this object type including all kinds of IED's and and Bays</returns>
        public string[] GetAcceptedParentsByName(DataStructureType dst)
        {
                // The dst argument is ignored; the same three parent names are accepted in every
                // structure.
                return new[]{"IEC61850 Subnetwork","Bay","IEDGroup"};
        }

        #endregion

        #region IPCMPlantStructureHooks members

        void IPCMObjectType.Initialize(IPCMKernel kernel)
        {
            // Runs the shared Initialize first, then creates propertyHandler. This is the only
            // place the handler is created.
            Initialize(kernel);
            propertyHandler = new PropertyHandler(kernel);
        }

        public object GetProperties(IPCMNavigatorStructureObject nso)
        {
            // Returns the property handler object, not a descriptor collection.
            return propertyHandler;
        }

        public void ObjectCaptionChange(IPCMNavigatorStructureObject selectedNso, string currentCaption, string newCaption)
        {
        }

        /// <summary>
        /// Two properties are handled. IEDType is rewritten to the exact casing of a matching enum
        /// name, or reset to its spec default when nothing matches. MacAddress is checked from IED
        /// version 1.7 and forced to the zero text below that. Any other property change passes
        /// through unchanged.
        /// </summary>
        public void PropertyChange(string tableName, string propertyName, object oldPropertyValue, object newPropertyValue, IPCMNavigatorStructureObject selectedNso)
        {
            if (propertyName == "IEDType")
            {
                if (oldPropertyValue.Equals(newPropertyValue))
                    return;

                object value = null;
                bool success = false;
                // Matching ignores case, so a value typed in another casing is stored again with
                // the enum name's casing; an unchanged value returned earlier.
                foreach (string name in Enum.GetNames(typeof(PropertyDescriptorsRIO.RIO600Type)))
                {
                    if (name.ToUpperInvariant().Equals(newPropertyValue.ToString().ToUpperInvariant()))
                    {
                        value = name;
                        success = true;
                        break;
                    }
                }
                if (success)
                {
                    selectedNso.Dso.SetPropertyValue(propertyName, tableName, value);
                }
                else
                {
                    // Constructing the exception does not interrupt the method; the property is
                    // then reset to the spec default, and a failure of that reset only produces a
                    // message.
                    new PCMToolException(newPropertyValue + resourceManager.GetString("isNotValidPropertyFor") + resourceManager.GetString("IEDType"));
                    try
                    {
                        selectedNso.Dso.SetPropertyValue(propertyName, tableName, selectedNso.Dso.GetPropertySpec(propertyName).DefaultValue);
                    }
                    catch (Exception e)
                    {
                        new PCMToolMessage(string.Format("PropertyChange : {0}", e.Message));
                    }
                }
            }
            if (propertyName == "MacAddress")
            {
                System.Version thisRIOVersion = System.Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(selectedNso));
                // A null old value is treated as the all-zero MAC text, so entering that same text
                // again returns early as unchanged.
                if (oldPropertyValue == null)
                {
                    oldPropertyValue = "00-00-00-00-00-00";
                }
                if (oldPropertyValue.Equals(newPropertyValue))
                    return;
                if (thisRIOVersion >= new System.Version(1, 7))
                {
                    object value = null;
                    // Dots are turned into dashes only for validation; the value stored is the
                    // original text. Example: "00.1A.2B.3C.4D.5E" is validated as
                    // "00-1A-2B-3C-4D-5E" but saved with its dots.
                    string newMACvalue = newPropertyValue.ToString();
                    newMACvalue = newMACvalue.Replace(".", "-");

                    if (ConPackUtilitiesRIO.IsValidMAC(newMACvalue))
                    {
                        value = newPropertyValue.ToString();
                        if (!selectedNso.Dso.HasProperty("MacAddress"))
                        {
                            selectedNso.Dso.CreatePropertySpec(new PropertySpec("MacAddress", typeof(string)));
                        }
                        selectedNso.Dso.SetPropertyValue("MacAddress", tableName, value);
                    }
                    else
                    {
                        // An invalid address is reported as an error and the old value is written
                        // back, so the property never keeps the rejected text.
                        new PCMToolMessage(resourceManager.GetString("InvalidMacAddr"), Category.Error);
                        if (!selectedNso.Dso.HasProperty("MacAddress"))
                        {
                            selectedNso.Dso.CreatePropertySpec(new PropertySpec("MacAddress", typeof(string)));
                        }
                        selectedNso.Dso.SetPropertyValue("MacAddress", tableName, oldPropertyValue);
                    }
                }
                else
                {
                    // Below version 1.7, any entered address is replaced by the zero text.
                    if (!selectedNso.Dso.HasProperty("MacAddress"))
                    {
                        selectedNso.Dso.CreatePropertySpec(new PropertySpec("MacAddress", typeof(string)));
                    }
                    selectedNso.Dso.SetPropertyValue("MacAddress", tableName, "00-00-00-00-00-00");
                }
            }
        }

        public void ObjectDelete(IPCMNavigatorStructureObject parentNso, IPCMNavigatorStructureObject sentencedToDeathNso, HookPhase phase)
        {
        }

        /// <summary>
        /// In the PRE phase, only the kernel is taken from the parent. In the POST phase, when the
        /// user management tool allows wizards and the product ID differs from the one compared
        /// below, the new object gets fresh empty module dictionaries and false flags, and the
        /// configuration wizard starts for it.
        /// </summary>
        public void ObjectCreate(IPCMNavigatorStructureObject parentNso, IPCMNavigatorStructureObject newNso, HookPhase phase)
        {
            if (phase == HookPhase.PRE)
            {
                kernel = parentNso.Kernel;
            }

            if (phase == HookPhase.POST)
            {
                // The POST phase uses the kernel field, so either the PRE phase or Initialize must
                // already have set it.
                IPCMUserManagement userManager = (IPCMUserManagement) kernel.GetToolDescriptorInstance("UMS");
                bool showWizards =userManager.ShowWizards;

                if (showWizards)
                {
                    if (string.Compare(parentNso.Kernel.ProductID, "COM600", StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        // New objects start with the composition update flag false, so cancelling
                        // or closing the wizard deletes them.
                        if (!newNso.Dso.HasProperty("IsCompositionUpdateTool"))
                            newNso.Dso.CreatePropertySpec(new PropertySpec("IsCompositionUpdateTool", typeof(bool)));
                        newNso.Dso.SetPropertyValue("IsCompositionUpdateTool", false);

                        Dictionary<string, int> moduleInformation = new Dictionary<string, int>();
                        Dictionary<string, int> moduleposinformation = new Dictionary<string, int>();
                        Dictionary<string, string> LNFDMapping = new Dictionary<string, string>();

                        // Each property spec is created only if missing, then set, so calling this
                        // again on an object that already has the specs resets their values
                        // without adding specs twice.
                        if (!newNso.Dso.HasProperty("ModulesInformation"))
                            newNso.Dso.CreatePropertySpec(new PropertySpec("ModulesInformation", typeof(Dictionary<string, int>)));
                        newNso.Dso.SetPropertyValue("ModulesInformation", moduleInformation);

                        if (!newNso.Dso.HasProperty("ModulesPosInformation"))
                           newNso.Dso.CreatePropertySpec(new PropertySpec("ModulesPosInformation", typeof(Dictionary<string , int>)));
                        newNso.Dso.SetPropertyValue("ModulesPosInformation", moduleposinformation);

                        if (!newNso.Dso.HasProperty("diffInComposition"))
                            newNso.Dso.CreatePropertySpec(new PropertySpec("diffInComposition", typeof(bool)));
                        newNso.Dso.SetPropertyValue("diffInComposition", false);

                        if (!newNso.Dso.HasProperty("ismoduleRemoved"))
                            newNso.Dso.CreatePropertySpec(new PropertySpec("ismoduleRemoved", typeof(bool)));
                        newNso.Dso.SetPropertyValue("ismoduleRemoved", false);

                        if (!newNso.Dso.HasProperty("ModulesPrevPosInformation"))
                            newNso.Dso.CreatePropertySpec(new PropertySpec("ModulesPrevPosInformation", typeof(Dictionary<string, int>)));
                        newNso.Dso.SetPropertyValue("ModulesPrevPosInformation", moduleposinformation);

                        if (!newNso.Dso.HasProperty("LNFDMapping"))
                            newNso.Dso.CreatePropertySpec(new PropertySpec("LNFDMapping", typeof(Dictionary<string, string>)));
                        newNso.Dso.SetPropertyValue("LNFDMapping", LNFDMapping);

                        // Starts the wizard after creating the type.
                        wizard_Click(null, new PCMVerbEventArgs(newNso));
                    }
                }
            }
        }

        public void ObjectCopy(IPCMNavigatorStructureObject sourceNso, IPCMNavigatorStructureObject newParentNso, IPCMNavigatorStructureObject newNso, HookPhase phase)
        {
        }

        public void ObjectMove(IPCMNavigatorStructureObject toBeMovedNso, IPCMNavigatorStructureObject sourceParentNso, IPCMNavigatorStructureObject targetParentNso, HookPhase phase)
        {
        }

        public void ObjectInsert(IPCMNavigatorStructureObject toBeMovedNso, IPCMNavigatorStructureObject sourceParentNso, IPCMNavigatorStructureObject targetParentNso, HookPhase phase)
        {
        }

        #endregion


        #endregion

        #region Private methods

        /// <summary>
        /// Locates the assembly of the parent IED's object type descriptor and goes three folder
        /// levels above the assembly file. Example: "C:\p\a\b\c.dll" gives "C:\p" and returns
        /// "C:\p\Application Designs". On any failure, it logs and returns an empty string.
        /// </summary>
        private string GetDescriptionFileDirectory(IPCMNavigatorStructureObject nso)
        {
            string descFileDirectory = "";
            string descFileDirectory2 = "";

            try
            {
                descFileDirectory =nso.Kernel.GetObjectTypeDescriptorInstance((GetParentIEDNso(nso).PCMObjectType.Name)).GetType().Assembly.Location.ToString();
                descFileDirectory = Directory.GetParent(descFileDirectory).Parent.Parent.FullName;

                descFileDirectory2 = Path.Combine(descFileDirectory, APPLICATION_DESIGNS_PATH);
            }
            catch (Exception ex)
            {
                new PCMToolMessage(string.Format("GetDescriptionFileDirectory : {0}", ex.Message));
            }

            return descFileDirectory2;
        }

        /// <summary>
        /// Same walk as GetDescriptionFileDirectory, but from this class's own assembly, so it
        /// needs no structure object; it also returns an empty string on failure.
        /// </summary>
        private string GetThisDescriptionFileDirectory()
        {
            string descFileDirectory = "";
            string descFileDirectory2 = "";
            try
            {
                descFileDirectory = GetType().Assembly.Location.ToString();
                descFileDirectory = Directory.GetParent(descFileDirectory).Parent.Parent.FullName;

                descFileDirectory2 = Path.Combine(descFileDirectory, APPLICATION_DESIGNS_PATH);
            }
            catch (Exception ex)
            {
                new PCMToolMessage(string.Format("GetThisDescriptionFileDirectory : {0}", ex.Message));
            }
            return descFileDirectory2;
        }

        /// <summary>
        /// Walks up from the object until it reaches one of type IED; an IED object returns itself.
        /// It returns null when a parent is missing, when the root is reached, or when a call
        /// throws. Callers here mostly read GuidValue from the result directly.
        /// </summary>
        private IPCMNavigatorStructureObject GetParentIEDNso(IPCMNavigatorStructureObject selectedNso)
        {
            IPCMNavigatorStructureObject currentNso = selectedNso;
            try
            {
                while (currentNso.Dso.DataStructureObjectType != DataStructureObjectType.IED)
                {
                    currentNso = currentNso.GetParent();
                    if (currentNso == null || currentNso.Dso.DataStructureObjectType == DataStructureObjectType.Root)
                    {
                        currentNso = null;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage(string.Format("GetParentIEDNso : {0}", ex.Message));
                currentNso = null;
            }
            return currentNso;
        }

        /// <summary>
        /// Finds the protocol by walking parents in the plant structure until an object has a
        /// ProtocolName property. If the object is not in the plant structure, or the mapping
        /// throws, "IEC61850" is returned. If the root is reached first, the result is an empty
        /// string.
        /// </summary>
        private string GetProtocol(IPCMNavigatorStructureObject nso)
        {
            IPCMNavigatorStructureObject iedNso = null;
            string protocol = "";
            if (!nso.Kernel.Navigator.ActiveStructure.StructureType.Equals(DataStructureType.PlantStructure))
            {
                IPCMNavigatorStructure[] allStructures = nso.Kernel.Navigator.GetStructures();
                IPCMNavigatorStructure plantStruct = null;

                foreach (IPCMNavigatorStructure tempStrcut in allStructures)
                {
                    if (tempStrcut.StructureType.Equals(DataStructureType.PlantStructure))
                    {
                        plantStruct = tempStrcut;
                        break;
                    }
                }

                try
                {
                    if (((DataStructureObject)nso.Dso).DataStructureTypeCollection.Contains(DataStructureType.PlantStructure))
                    {
                        iedNso = plantStruct.GetObject(nso.Dso);
                    }
                    else
                        return "IEC61850";
                }
                catch (Exception ex)
                {
                    new PCMToolMessage(string.Format("GetProtocol : {0}", ex.Message));
                    return "IEC61850";
                }
            }
            else
                iedNso = nso;
            while (iedNso!=null)
            {
                if (iedNso.Dso.DataStructureObjectType.Equals(DataStructureObjectType.Root))
                    break;
                else
                {
                    if (iedNso.Dso.HasProperty("ProtocolName"))
                    {
                        protocol = (string)iedNso.Dso.GetPropertyValue("ProtocolName");
                        break;
                    }
                }
                iedNso = iedNso.GetParent();

            }
            return protocol;
        }

        /// <summary>
        /// Starts from the assembly's folder. If that folder's parent has the name compared here
        /// (ignoring case), it moves to the grandparent instead. Example: "C:\x\Frame\bin" with
        /// "Frame" matching gives "C:\x".
        /// </summary>
        private string GetConPackRootDirectory()
        {
            string conPackLocation = "";
            conPackLocation = Path.GetDirectoryName(GetType().Assembly.Location);
            if (string.Compare(Directory.GetParent(conPackLocation).Name, "PCMFrame", StringComparison.InvariantCultureIgnoreCase) == 0)
            conPackLocation = Directory.GetParent(conPackLocation).Parent.FullName;
            return conPackLocation;
        }

        /// <summary>
        /// Returns the base names of the Settings-category parameters of one function. The function
        /// is first registered as false in nsosWithSGs, and the cached parameters are loaded
        /// through GetParameters when missing. The ID must contain "+" (or "_" for the other
        /// product ID). Without that delimiter, or after any failure, the method logs and returns
        /// an empty or partial list; it does not throw.
        /// </summary>
        private List<string> GetSettingGroupParameterNames(string funcID, string revID, IPCMNavigatorStructureObject nso, Guid IEDNsoGuid)
        {
            List<string> sgParamNames = new List<string>();
            string tempFuncID = "";
            try
            {
                if (!nsosWithSGs.ContainsKey(IEDNsoGuid))
                    nsosWithSGs.Add(IEDNsoGuid, new Dictionary<Guid, bool>());
                if (!nsosWithSGs[IEDNsoGuid].ContainsKey(nso.GuidValue))
                {
                   nsosWithSGs[IEDNsoGuid].Add(nso.GuidValue, false);
                }
           }
            catch (Exception ex)
            {
                new PCMToolMessage(string.Format("GetSettingGroupParameterNames : {0}", ex.Message));
            }
            try
            {
                tempFuncID = funcID;
                if (string.Compare(nso.Kernel.ProductID, "COM600", StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    // The delimiter check decides whether any names are produced at all; an ID
                    // without it skips straight to the final log line.
                    if (tempFuncID.Contains("+"))
                    {
                        if (!collectedParameters.ContainsKey(IEDNsoGuid) || !collectedParameters[IEDNsoGuid].ContainsKey(tempFuncID))
                        {
                            // GetParameters fills collectedParameters for the whole application
                            // design file, so this single call can also satisfy later requests for
                            // other functions of the same IED.
                            GetParameters(nso);
                        }
                        if ((collectedParameters.ContainsKey(IEDNsoGuid)) && 
                            collectedParameters[IEDNsoGuid].ContainsKey(tempFuncID))
                        {
                            string tempSGName = "";
                            foreach (IParameterTypeData p in collectedParameters[IEDNsoGuid][tempFuncID])
                            {
                            if (((IParameterTypeData_v11)p).Category == ParameterFunction.Settings)
                            {
                            tempSGName = "";
                            tempSGName = p.NativeName;
                            // Cuts off the last two underscore segments of the per-group native
                            // name to get the shared base name. Example: "LD0.F.Par_SG_3" becomes
                            // "LD0.F.Par_SG" and then "LD0.F.Par". Each group copy adds the same
                            // base name again, so the list can hold duplicates.
                            tempSGName = tempSGName.Substring(0, tempSGName.LastIndexOf("_"));
                            tempSGName = tempSGName.Substring(0, tempSGName.LastIndexOf("_"));
                            sgParamNames.Add(tempSGName);
                            try
                            {
                                // The first Settings parameter marks the function as having
                                // setting groups; later matches only set the same value again.
                                if (!nsosWithSGs.ContainsKey(IEDNsoGuid))
                                    nsosWithSGs.Add(IEDNsoGuid, new Dictionary<Guid, bool>());
                                if (!nsosWithSGs[IEDNsoGuid].ContainsKey(nso.GuidValue))
                                {
                                    nsosWithSGs[IEDNsoGuid].Add(nso.GuidValue, true);
                                }
                                else
                                    nsosWithSGs[IEDNsoGuid][nso.GuidValue] = true;
                            }
                            catch (Exception ex)
                            {
                                new PCMToolMessage(string.Format("GetSettingGroupParameterNames : {0}", ex.Message));
                            }
                            }
                            }
                            return sgParamNames;
                        }
                        else
                        {
                            new PCMToolMessage("Could not find parameters for wanted nso: " + nso.Caption + " with FunctionID: " + tempFuncID);
                            // This throw is caught by the outer catch of this method, which logs
                            // the error; the method then reaches the final message and returns the
                            // empty list.
                            throw new Exception(string.Format("{0}: ", resourceManager.GetString("ParamsNotFoundForNso")) + nso.Caption);
                        }
                    }
                }
                else
                {
                    if (tempFuncID.Contains("_"))
                    {
                        if (!collectedParameters.ContainsKey(IEDNsoGuid) || !collectedParameters[IEDNsoGuid].ContainsKey(tempFuncID))
                        {
                            GetParameters(nso);
                        }
                        if ((collectedParameters.ContainsKey(IEDNsoGuid)) &&
                            collectedParameters[IEDNsoGuid].ContainsKey(tempFuncID))
                        {
                            string tempSGName = "";
                            foreach (IParameterTypeData p in collectedParameters[IEDNsoGuid][tempFuncID])
                            {
                                if (((IParameterTypeData_v11)p).Category == ParameterFunction.Settings)
                                {
                                    tempSGName = "";
                                    tempSGName = p.NativeName;
                                    tempSGName = tempSGName.Substring(0, tempSGName.LastIndexOf("_"));
                                    tempSGName = tempSGName.Substring(0, tempSGName.LastIndexOf("_"));
                                    sgParamNames.Add(tempSGName);
                                    try
                                    {
                                        if (!nsosWithSGs.ContainsKey(IEDNsoGuid))
                                            nsosWithSGs.Add(IEDNsoGuid, new Dictionary<Guid, bool>());
                                        if (!nsosWithSGs[IEDNsoGuid].ContainsKey(nso.GuidValue))
                                        {
                                            nsosWithSGs[IEDNsoGuid].Add(nso.GuidValue, true);
                                        }
                                        else
                                            nsosWithSGs[IEDNsoGuid][nso.GuidValue] = true;
                                    }
                                    catch (Exception ex)
                                    {
                                        new PCMToolMessage(string.Format("GetSettingGroupParameterNames : {0}", ex.Message));
                                    }
                                }
                            }
                            return sgParamNames;
                        }
                        else
                        {
                            new PCMToolMessage("Could not find parameters for wanted nso: " + nso.Caption + " with FunctionID: " + tempFuncID);
                            throw new Exception(string.Format("{0}: ", resourceManager.GetString("ParamsNotFoundForNso")) + nso.Caption);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // A native name without an underscore makes Substring throw here, and the names
                // collected up to that point are returned.
                new PCMToolMessage(resourceManager.GetString("invalidProperties") + ". Message : " + ex.Message, Category.Error);
            }

            new PCMToolMessage("Could not find parameters for wanted nso: " + nso.Caption + " with FunctionID: " + tempFuncID);
            return sgParamNames;
        }

        /// <summary>
        /// Looks up the setting-group base names, then rebuilds the menu tree with per-group
        /// copies; the result is a new root and the given menu is only read.
        /// </summary>
        private IParameterMenu AddSettingGroupParameterMenus(IParameterMenu menu, IPCMNavigatorStructureObject nso, string funcID, string revID, Guid IEDNsoGuid)
        {
            List<string> sgParamNames = GetSettingGroupParameterNames(funcID, revID, nso, IEDNsoGuid);
            IParameterMenu root = AddChildSGMenus(menu, sgParamNames, GetParentIEDNso(nso));
            return root;
        }

        /// <summary>
        /// Copies the menu tree. A child linked to a setting-group base name is expanded into one
        /// copy per group, each placed under a "setting group i" parent menu; the group parents are
        /// appended after the other children. Other linked children are kept as they are, and
        /// unlinked children are handled recursively.
        /// </summary>
        private IParameterMenu AddChildSGMenus(IParameterMenu menu, List<string> sgNames, IPCMNavigatorStructureObject iedNso)
        {
            List<PST.ParameterMenu> newMenus = new List<PST.ParameterMenu>();
            PST.ParameterMenu root = new PST.ParameterMenu(menu.Name);
            root.Caption = menu.Caption;
            root.LinkedParameter = menu.LinkedParameter;
            root.Parent = menu.Parent;
            PST.ParameterMenu SGparent = new PST.ParameterMenu(menu.Name);
            SGparent.Caption = root.Caption;
            SGparent.LinkedParameter = root.LinkedParameter;
            SGparent.Parent = root.Parent;

            // Writing setting groups 5 and 6 to an IED with an older hardware option makes the IED unusable, so five is the default maximum.
            int maxAllowedSG = SETTINGGROUPCOUNT; // At the moment, there is maximum five settings groups in IED:s
            try
            {
                // Reads character index 17 of the OrderCode property. A missing or shorter code
                // makes this throw, so the catch keeps the default bound.
                string orderCode_postion17 = ((string)iedNso.Dso.GetPropertyValue("OrderCode")).Substring(17, 1);
                if (!(orderCode_postion17.CompareTo("D") < 0)) // From "D" upwards six setting groups are allowed.
                    maxAllowedSG = 7;
            }
            catch (Exception ex)
            {
                new PCMToolMessage(string.Format("AddChildSGMenus : {0}", ex.Message));
            }
            // maxAllowedSG = 7 means 6(max).

            foreach (IParameterMenu childMenu in menu.Menus)
            {
                if (childMenu.LinkedParameter != null && sgNames.Contains(childMenu.LinkedParameter))
                {
                    // Example with bound 5: a child named "M" linked to "P" becomes "M_1".."M_4",
                    // linked to "P_SG_1".."P_SG_4", under group parents captioned with the
                    // resource text plus 1..4.
                    for (int i = 1; i < maxAllowedSG; i++)
                    {
                        PST.ParameterMenu newMenu = new PST.ParameterMenu(childMenu.Name + "_" + i);
                        newMenu.Caption = childMenu.Caption;
                        newMenu.LinkedParameter = childMenu.LinkedParameter + "_SG_" + i;
                        newMenu.Parent = childMenu.Parent;
                        bool found = false;
                        foreach (PST.ParameterMenu existingSGParent in SGparent.Menus)
                        {
                            // Group parents are matched by caption, ignoring case, so the second
                            // and later expanded children of the same group join the parent menu
                            // that already exists.
                            if (string.Compare(existingSGParent.Caption, resourceManager.GetString("settingGroup") + " " + i, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                existingSGParent.addMenu(newMenu);
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            PST.ParameterMenu newSGparent = new PST.ParameterMenu(resourceManager.GetString("settingGroup") + " " + i);
                            newSGparent.Caption = resourceManager.GetString("settingGroup") + " " + i;
                            newSGparent.LinkedParameter = null;
                            newSGparent.Parent = SGparent.Parent;
                            newSGparent.addMenu(newMenu);
                            SGparent.addMenu(newSGparent);

                        }
                    }
                }
                else if (childMenu.LinkedParameter != null)
                {
                    // Linked children that are not setting-group parameters are moved into the
                    // copy as the same objects, not cloned.
                    root.addMenu(childMenu);
                }
                else if (childMenu.LinkedParameter == null)
                {
                    root.addMenu(AddChildSGMenus(childMenu, sgNames, iedNso));
                }
            }

            foreach (PST.ParameterMenu SGMenu in SGparent.Menus)
            {
                root.addMenu(SGMenu);
            }

            return root;
        }

        /// <summary>
        /// First merges sibling Menu elements that have the same id and name attributes, at the
        /// third level of the document and, through RecursiveMenuFixer, deeper down. Example:
        /// siblings A and B with equal id and name give A all of B's children, and B is removed.
        /// Changes are collected first and applied after the scan, so no ChildNodes list is changed
        /// while it is being enumerated. A second pass adds a wrapping menu layer.
        /// </summary>
        private void FixMultipleMenus(ref XmlDocument xmlDocument)
        {
            Dictionary<XmlNode, List<XmlNode>> removeNodes = new Dictionary<XmlNode, List<XmlNode>>();
            Dictionary<XmlNode, List<XmlNode>> addNodes = new Dictionary<XmlNode, List<XmlNode>>();
            List<XmlNode> markedNodes = new List<XmlNode>();

            foreach (XmlNode node1 in xmlDocument.ChildNodes)
            {
                foreach (XmlNode node2 in node1.ChildNodes)
                {
                    foreach (XmlNode node3 in node2.ChildNodes)
                    {
                        if (string.Compare(node3.LocalName, "Menu", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            foreach (XmlNode node4 in node3.ParentNode.ChildNodes)
                            {
                                if (node4 != node3 && string.Compare(node4.LocalName, "Menu", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    // Any Menu element without an id or name attribute makes this
                                    // indexer return null and the comparison throw; this first
                                    // pass has no catch.
                                    if (node4.Attributes["id"].Value == node3.Attributes["id"].Value && node4.Attributes["name"].Value == node3.Attributes["name"].Value)
                                    {
                                        foreach (XmlNode node5 in node4.ChildNodes)
                                        {
                                            if (addNodes.ContainsKey(node3))
                                                addNodes[node3].Add(node5);
                                            else
                                            {
                                                addNodes.Add(node3, new List<XmlNode>());
                                                addNodes[node3].Add(node5);
                                            }
                                        }
                                        // When A and B match, both orders are visited. B is marked
                                        // for removal while visiting A; A is not marked while
                                        // visiting B, because A is already a key of addNodes, so A
                                        // stays and B goes.
                                        if (!addNodes.ContainsKey(node4))
                                        {
                                            markedNodes.Add(node4);
                                            if (removeNodes.ContainsKey(node3.ParentNode))
                                                removeNodes[node3.ParentNode].Add(node4);
                                            else
                                            {
                                                removeNodes.Add(node3.ParentNode, new List<XmlNode>());
                                                removeNodes[node3.ParentNode].Add(node4);
                                            }
                                        }
                                    }
                                }
                                if (node3.HasChildNodes)
                                {
                                    RecursiveMenuFixer(node3);
                                }
                            }
                        }
                    }
                }
            }

            foreach (XmlNode node1 in removeNodes.Keys)
            {
                foreach (XmlNode node2 in removeNodes[node1])
                {
                    node1.RemoveChild(node2);
                }
            }

            foreach (XmlNode node1 in addNodes.Keys)
            {
                // Nodes that are being removed do not receive children, which leaves B's entry
                // from the reverse visit without effect.
                if (markedNodes.Contains(node1))
                    continue;
                foreach (XmlNode node2 in addNodes[node1])
                {
                    node1.AppendChild(node2);
                }

            }

            //Add one extra layer of menus to function node
            markedNodes.Clear();

            List<XmlNode> removalList = new List<XmlNode>();
            string functionNodeID = "";
            string functionNodeName = "";
            XmlNode newChild = null;
            try
            {

                foreach (XmlNode node1 in xmlDocument.ChildNodes)
                {
                    foreach (XmlNode node2 in node1.ChildNodes)
                    {

                        // For each FUNCTION object, the id and name of its Node element are
                        // recorded. The first Menu with more than one child then has those
                        // children moved into a new Menu carrying that id and name. Example:
                        // Menu{M1, M2} becomes Menu{Menu(id, name){M1, M2}}.
                        if (node2.Prefix.Equals("commonSA") && node2.LocalName.Equals("Object") && node2.NodeType != XmlNodeType.EndElement && string.Compare(node2.Attributes["type"].Value, "FUNCTION", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            foreach (XmlNode node3 in node2.ChildNodes)
                            {
                                if (string.Compare(node3.LocalName, "Node", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    functionNodeID = node3.Attributes["id"].Value;
                                    functionNodeName = node3.Attributes["name"].Value;
                                }
                                if (string.Compare(node3.LocalName, "Menu", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    if (node3.HasChildNodes && node3.ChildNodes.Count > 1)
                                    {
                                        newChild = node3;
                                        foreach (XmlNode node4 in node3.ChildNodes)
                                        {
                                            removalList.Add(node4);
                                            markedNodes.Add(node4);
                                        }
                                        break;
                                    }

                                }
                            }
                        }

                    }
                }

                if (newChild != null)
                {
                    // The new layer is added only when both the id and the name of a function Node
                    // were found; otherwise the document stays as merged by the first pass.
                    if (!string.IsNullOrEmpty(functionNodeID) && !string.IsNullOrEmpty(functionNodeName))
                    {
                        foreach (XmlNode node in markedNodes)
                        {
                            node.ParentNode.RemoveChild(node);
                        }
                        XmlElement newMenu = xmlDocument.CreateElement(newChild.Prefix, "Menu", newChild.NamespaceURI);
                        XmlAttribute idAttr = xmlDocument.CreateAttribute("id");
                        idAttr.Value = functionNodeID;
                        XmlAttribute nameAttr = xmlDocument.CreateAttribute("name");
                        nameAttr.Value = functionNodeName;
                        newMenu.Attributes.Append(idAttr);
                        newMenu.Attributes.Append(nameAttr);
                        foreach (XmlNode node in removalList)
                        {
                            newMenu.AppendChild(node);
                        }
                        newChild.AppendChild(newMenu);
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors in this second pass, such as a missing type attribute, are only logged at
                // debug level and leave the first pass's changes in place.
                new PCMToolMessage("Adding extra menu layer failed! " + ex.Message, Category.Debug, "");
            }
        }

        /// <summary>
        /// Merges duplicate Menu siblings under the given node in the same way as FixMultipleMenus,
        /// then recurses into the children of every child that is not marked for removal; the
        /// collected removals and additions are applied after the scan.
        /// </summary>
        private void RecursiveMenuFixer(XmlNode newParentNode)
        {
            Dictionary<XmlNode, List<XmlNode>> removeNodes = new Dictionary<XmlNode, List<XmlNode>>();
            Dictionary<XmlNode, List<XmlNode>> addNodes = new Dictionary<XmlNode, List<XmlNode>>();
            List<XmlNode> markedNodes = new List<XmlNode>();

            foreach (XmlNode node1 in newParentNode.ChildNodes)
            {
                if (string.Compare(node1.LocalName, "Menu", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    foreach (XmlNode node2 in newParentNode.ChildNodes)
                    {
                        // Nodes already marked are skipped as partners, so in a run of three equal
                        // siblings the later ones are merged into the first rather than into each
                        // other.
                        if (node2 != node1 && !markedNodes.Contains(node2) && string.Compare(node2.LocalName, "Menu", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            if (node2.Attributes["id"].Value == node1.Attributes["id"].Value && node2.Attributes["name"].Value == node1.Attributes["name"].Value)
                            {
                                foreach (XmlNode node3 in node2.ChildNodes)
                                {
                                    if (addNodes.ContainsKey(node1))
                                        addNodes[node1].Add(node3);
                                    else
                                    {
                                        addNodes.Add(node1, new List<XmlNode>());
                                        addNodes[node1].Add(node3);
                                    }
                                }
                                if (!addNodes.ContainsKey(node2))
                                {
                                    markedNodes.Add(node2);
                                    if (removeNodes.ContainsKey(newParentNode))
                                        removeNodes[newParentNode].Add(node2);
                                    else
                                    {
                                        removeNodes.Add(newParentNode, new List<XmlNode>());
                                        removeNodes[newParentNode].Add(node2);
                                    }
                                }
                            }
                        }
                    }
                }
                if (node1.HasChildNodes && !markedNodes.Contains(node1))
                {
                    foreach (XmlNode childNode in node1.ChildNodes)
                    {
                        RecursiveMenuFixer(childNode);
                    }
                }
            }

            foreach (XmlNode node1 in removeNodes.Keys)
            {
                foreach (XmlNode node2 in removeNodes[node1])
                {
                    node1.RemoveChild(node2);
                }
            }

            foreach (XmlNode node1 in addNodes.Keys)
            {
                if (!markedNodes.Contains(node1))
                {
                    foreach (XmlNode node2 in addNodes[node1])
                    {
                        node1.AppendChild(node2);
                    }
                }
            }
        }

        /// <summary>
        /// One-time cleanup that runs only while a marker file exists in the imported application
        /// designs folder. Every top-level file in the version subfolders listed in the table is
        /// deleted; other subfolders are left alone. The marker is removed only if no delete
        /// failed, so after a failure the cleanup runs again on the next Initialize.
        /// </summary>
        private void RemoveOnce_PossiblePreviousSubTypeConfigurations()
        {
            string parentDir = Path.Combine(Path.Combine(Path.Combine(kernel.PCMDataLocation, "FIConPackImportedCID"), DEFAULT_IED_NAME), APPLICATION_DESIGNS_PATH);
            if (!File.Exists(Path.Combine(parentDir, "upda2_0a.txt"))) return;
            Hashtable versionFolderFileDeletes = new Hashtable();
            versionFolderFileDeletes.Add("1.1", new[] { "" });
            versionFolderFileDeletes.Add("1.2", new[] { "" });
            versionFolderFileDeletes.Add("2.0", new[] { "" });
            versionFolderFileDeletes.Add("3.0", new[] { "" });
            // these are IED version folders
            string[] releasedVersionFolders = Directory.GetDirectories(parentDir, "*", SearchOption.TopDirectoryOnly);
            bool resetDetected = false;
            foreach (string releaseFolder in releasedVersionFolders)
            {
                string[] releaseFolderNameLevels = releaseFolder.Split(Path.DirectorySeparatorChar);
                // Folder names are lowercased before the lookup; the version keys contain only
                // digits and dots, so casing cannot affect the match.
                string releaseFolderName = releaseFolderNameLevels[releaseFolderNameLevels.Length - 1].ToLowerInvariant();
                if (versionFolderFileDeletes.ContainsKey(releaseFolderName))
                {
                    List<Regex> removeRegexes = new List<Regex>();
                    string[] removalNames = (string[])versionFolderFileDeletes[releaseFolderName];
                    foreach (string removalName in removalNames)
                    {
                        string pattern = '^' + Regex.Escape(removalName).Replace(@"\*", ".*").Replace(@"\?", ".?") + '$';
                        removeRegexes.Add(new Regex(pattern));
                    }

                    // these are the files that can be found in these older application design folders.
                    string[] files = Directory.GetFiles(releaseFolder, "*", SearchOption.TopDirectoryOnly);
                    foreach (string file in files)
                    {
                        string[] filePaths = file.Split(Path.DirectorySeparatorChar);
                        string fileName = filePaths[filePaths.Length - 1].ToLowerInvariant();
                        bool removeMatch = false;
                        if (!removeMatch)
                        {
                            try
                            {
                                File.Delete(file);
                            }
                            catch (Exception ex)
                            {
                                new PCMToolMessage(string.Format("RemoveOnce_PossiblePreviousSubTypeConfigurations : {0}", ex.Message));
                                resetDetected = true;
                            }
                        }
                    }
                    removeRegexes = null;
                }
            }
            if (!resetDetected)
            {
                try
                {
                    File.Delete(Path.Combine(parentDir, "upda2_0a.txt"));
                }
                catch (Exception ex)
                {
                    new PCMToolMessage(string.Format("RemoveOnce_PossiblePreviousSubType : {0}", ex.Message));
                }
            }
            versionFolderFileDeletes = null;
        }

        #endregion

        #region IIPCMParameterDispatcherBrokerWithNso Members

        public IPCMParameterDispatcher GetParameterDispatcher(IPCMNavigatorStructureObject nso)
        {
            // Returns a new parameter dispatcher bound to the given object on every call.
            return new ParameterDispatcher.ParameterDispatcherRIO(nso);
        }

        #endregion

        #region IPCMSettingGroupBroker Members

        /// <summary>
        /// Returns the whole setting-group table for all IEDs. When the object has no entry yet, it
        /// builds the menus of every function below it through GetMenu; the setting-group step of
        /// GetMenu fills the table. The time spent is added to the extraMenuBuilding counter.
        /// Errors are wrapped in an exception object that is not thrown, and the table is returned
        /// anyway.
        /// </summary>
        public Dictionary<Guid, Dictionary<Guid, bool>> GetNsosWithSettingGroups(IPCMNavigatorStructureObject nso)
        {
            try
            {
                Guid key = GetParentIEDNso(nso).GuidValue;
                if (!nsosWithSGs.ContainsKey(key) || !nsosWithSGs[key].ContainsKey(nso.GuidValue))
                {
                    new PCMToolMessage("Tiger object: The SGHash was not initialized yet!! Have to do some XML reading ", Category.Debug, "", nso.Caption);
                    ArrayList myChilds = new ArrayList();
                    myChilds.AddRange(GetFunctionChilds(nso));
                    DateTime tickStart = System.DateTime.Now;
                    foreach (IPCMNavigatorStructureObject child in myChilds)
                    {
                        GetMenu(child);
                    }

                    Int64 tickStop = System.DateTime.Now.Ticks;
                    tickStop = tickStop - tickStart.Ticks;
                    extraMenuBuilding += tickStop;
                }
            }
            catch (Exception ex)
            {
                new PCMToolException(ex);
            }
            return nsosWithSGs;
        }
        #endregion

        #region IPCMHealth Members

        /// <summary>
        /// Pings the IP property synchronously, so the call blocks until a reply arrives or Ping's
        /// default timeout passes. A successful ping gives true. A failed ping still gives true
        /// when configuration writes to the local disk are allowed. An empty IP, or any exception
        /// (such as a missing property), gives false.
        /// </summary>
        public bool GetConnectionStatus(IPCMNavigatorStructureObject nso)
        {
            bool connectionStatus = false;
            try
            {
                string IP = nso.Dso.GetPropertyValue("IP").ToString();
                // Checks that an IP address is set.
                if (!string.IsNullOrEmpty(IP))
                {
                    System.Net.NetworkInformation.Ping pingSender = new System.Net.NetworkInformation.Ping();
                    System.Net.NetworkInformation.PingReply reply = pingSender.Send(IP);
                    if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                    {
                        connectionStatus = true;
                    }
                    else
                    {
                        if (ConPackUtilitiesRIO.AllowConfigurationWriteToLocalDisk(nso)) // Writing to local disk is allowed even when there is no IP access to the IED.
                        {
                                    connectionStatus = true;
                        }
                    }

                }
               
          }
            catch (Exception ex)
            {
                new PCMToolMessage(ex.Message, Category.Debug);
            }
            return connectionStatus;
        }

        /// <summary>
        /// Unlike GetConnectionStatus, only a successful ping gives UP; there is no local-disk
        /// fallback, and empty addresses, failed pings and exceptions all give DOWN.
        /// </summary>
        public DRAVEVIO.PCM.PCMInterfaces.Communication.IEDHealthStatus GetIEDHealth(IPCMNavigatorStructureObject nso)
        {
            try
            {
                string IP = nso.Dso.GetPropertyValue("IP").ToString();
                if (!string.IsNullOrEmpty(IP))
                {
                    System.Net.NetworkInformation.Ping pingSender = new System.Net.NetworkInformation.Ping();
                    System.Net.NetworkInformation.PingReply reply = pingSender.Send(IP);
                    if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                    {
                        return DRAVEVIO.PCM.PCMInterfaces.Communication.IEDHealthStatus.UP;
                    }
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage(ex.Message, Category.Debug);
            }
            return DRAVEVIO.PCM.PCMInterfaces.Communication.IEDHealthStatus.DOWN;
        }

        #endregion

        #region IPCMParameterTypeDataBroker Members

        /// <summary>
        /// Returns the parameter type data of one function or function group, and null for any
        /// other object type. The function ID is normalized to a "name+category" key, and the
        /// cached list is returned when it is present and its module was not changed by a
        /// composition update. Otherwise the whole application design file is parsed again, every
        /// function's parameters are stored under their keys for the parent IED, and the requested
        /// key is returned, or null if it is not found.
        /// </summary>
        public IParameterTypeData[] GetParameters(IPCMNavigatorStructureObject nso)
        {
            XmlTextReader reader = null;
            ResourceManager resourceMgr = null;
            string funcName = "";
            string typeData = "";
            string parameterName = "";
            string nodeName = "";
            string tempSGFunctionID = "";
            string parameterCategory = "";
            string categoryName = "";
            string xmlString = "";
            int index = 0;

            object lstModifiedModulesDuringCUT = new List<string>();

            IPCMNavigatorStructureObject iedNso = GetParentIEDNso(nso);
            Guid key = iedNso.GuidValue;
            if (nso.PCMObjectType.Type == DataStructureObjectType.Function || nso.PCMObjectType.Type == DataStructureObjectType.FunctionGroup)
            {
                try
                {
                    if (nso.Dso.HasProperty("FunctionID"))
                        funcName = (string)nso.Dso.GetPropertyValue("FunctionID");
                    if (nso.Dso.HasProperty("FunctionRevision"))
                        typeData = (string)nso.Dso.GetPropertyValue("FunctionRevision");
                    try
                    {
                        Int64 tickStart1 = System.DateTime.Now.Ticks;
                        // IDs containing a hyphen are treated as GUIDs and replaced by their type
                        // name. A hyphenated ID that is not a GUID throws in new Guid; the catch
                        // logs it and the ID stays as it was.
                        if (funcName.Contains("-"))
                        {
                            Guid guidOfType = new Guid(funcName);
                            bool bmType = true;
                            tempSGFunctionID = ConPackUtilitiesRIO.GetTypeNameWithGuid(guidOfType, iedNso, bmType, typeData);
                            funcName = tempSGFunctionID;
                        }

                        Int64 tickStop = System.DateTime.Now.Ticks;
                        tickStop = tickStop - tickStart1;
                        fileReadTime += tickStop;
                    }
                    catch (Exception ex)
                    {
                        new PCMToolMessage(string.Format("GetParameters : {0}",ex.Message));
                    }

                    // Dots become underscores except in IDs containing the one protocol name
                    // excluded here. Example: "ABC.1+Settings" becomes "ABC_1+Settings".
                    if (funcName.Contains("."))
                    {
                        if (!funcName.Contains("DNP3.0"))
                            funcName = funcName.Replace(".", "_");
                    }

                    bool IsLstModifiedModulesNotEmpty = iedNso.TryGetPropertyValue("lstModifiedModulesDuringCUT", ref lstModifiedModulesDuringCUT);

                    // Only "+"-qualified IDs are served; an ID without "+" returns null at once.
                    if (funcName.Contains("+"))
                    {
                        if (collectedParameters.ContainsKey(key))
                        {
                            if (collectedParameters[key].ContainsKey(funcName))
                            {
                                // The module is the part of the key before "+". If the composition
                                // update marked that module as modified, the IED's cache is
                                // released and the file is read again instead of returning the
                                // stale list.
                                if (IsLstModifiedModulesNotEmpty && ((List<string>)lstModifiedModulesDuringCUT).Contains(funcName.Split('+')[0]))
                                {
                                    this.ReleaseTypedataReferences(nso);
                                }
                                else
                                {
                                    return collectedParameters[key][funcName].ToArray();
                                }
                            }
                            else
                            {
                                // When the IED has a cache but not this key, all of the IED's
                                // entries are cleared, so the parse below does not append
                                // duplicates to existing lists.
                                collectedParameters[key].Clear();
                            }
                        }

                    }
                    else
                    {
                        return null;
                    }
                }
                catch (Exception ex)
                {
                    new PCMToolMessage(resourceManager.GetString("invalidProperties") + ". Message : " + ex.Message, Category.Error);
                }

                if (string.IsNullOrEmpty(funcName)) return null;

                string filePath = "";
                filePath = ConPackUtilitiesRIO.GetADFilePath(nso);

                string resourceDirectoryPath = "";
                
                // Language folder resolution: description directory, then the ConPack version of
                // the order code, then "Language Support", then the object's language. A missing
                // language folder falls back to "EN". When the version info is null, the path
                // stays empty.
                ConPackUtilities.OrderCodeVersionInfo info = ConPackUtilitiesRIO.GetOrderCodeVersionInfo(nso);

                if (info!=null)
                    resourceDirectoryPath = Path.Combine(Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), info.ConPack_Version), "Language Support"), ConPackUtilitiesRIO.GetLanguage(nso));
                
                if (!Directory.Exists(resourceDirectoryPath))
                {
                    new PCMToolMessage(resourceManager.GetString("languageNotSupported") + ": " + ConPackUtilitiesRIO.GetLanguage(nso) + ". " + resourceManager.GetString("defaulting"), Category.Debug, "", nso.Caption);

                    if (info!=null)
                    resourceDirectoryPath = Path.Combine(Path.Combine(Path.Combine(GetDescriptionFileDirectory( nso), info.ConPack_Version), "Language Support"), "EN");
                    
                }


                resourceDirectoryPath = Path.Combine(resourceDirectoryPath, ConPackUtilitiesRIO.GetStandard(nso));

                // A missing terminology folder falls back to its sibling "IEC" folder. Example:
                // ".../Language Support/DE/ANSI" missing gives ".../Language Support/DE/IEC".
                if (!Directory.Exists(resourceDirectoryPath))
                {
                    new PCMToolMessage(resourceManager.GetString("standardNotSupported") + ": " + ConPackUtilitiesRIO.GetLanguage(nso) + ". " + resourceManager.GetString("defaulting"), Category.Debug, "", nso.Caption);
                    resourceDirectoryPath = Path.Combine(Directory.GetParent(resourceDirectoryPath).FullName, "IEC");

                }

                // Both the application design file and the ad.resources file must exist; otherwise
                // an invalid-path error is reported and null is returned.
                if (File.Exists(filePath) && File.Exists(Path.Combine(resourceDirectoryPath, "ad.resources")))
                {
                    try
                    {
                        reader = new XmlTextReader(filePath);
                        // With no resolver, the reader does not fetch external DTDs or entities
                        // named in the file.
                        reader.XmlResolver = null;
                    }
                    catch (Exception ex1)
                    {
                        new PCMToolMessage(resourceManager.GetString("invalidXMLFile") + ex1.Message, Category.Error);
                        return null;
                    }

                    try
                    {
                        resourceMgr = ResourceManager.CreateFileBasedResourceManager(AD_RES_PATH, resourceDirectoryPath, null);
                    }
                    catch (Exception ex1)
                    {
                        new PCMToolMessage(resourceManager.GetString("invalidResourceFile") + ex1.Message, Category.Error);
                        return null;
                    }
                    
                    List<IParameterTypeData> paramList = new List<IParameterTypeData>();

                    if (resourceMgr == null) return (null);

                    DateTime tickStart = System.DateTime.Now;
                    
                    // Streams the whole file up to the first Services element. A commonSA:Name
                    // element sets the current node name, and each commonSA:Node element starts
                    // the collection of that function's parameters.
                    while (reader.Read())
                    {
                        parameterLooperCount++;
                        // Looking for the Services part which contains information about the available functions in this unit. If, it is not found, there are no Functions to load.
                        if (string.Compare(reader.LocalName, "Services", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            break;
                        }
                        if (reader.Prefix.Equals("commonSA") && reader.LocalName.Equals("Name") && !(reader.NodeType == XmlNodeType.EndElement))
                        {
                            reader.Read();
                            nodeName = reader.Value;
                        }


                        categoryName = "";
                        index = 0;
                        // The category is taken from the current node name on every read. Example:
                        // "Func_Settings" gives "Settings". "Func_Settings_2" ends in a number, so
                        // the category becomes the node name after the second-to-last underscore,
                        // "Settings_2".
                        parameterCategory = nodeName.Substring(nodeName.LastIndexOf("_") + 1);
                        if (int.TryParse(parameterCategory, out index))
                        {
                            try
                            {
                                categoryName = nodeName.Substring(0, nodeName.LastIndexOf("_"));
                                parameterCategory = nodeName.Substring(categoryName.LastIndexOf("_") + 1);
                            }
                            catch (Exception ex)
                            {
                                new PCMToolMessage("Problematic category encountered in typedata. Message : " + ex.Message);
                            }
                        }
                        if (reader.Prefix.Equals("commonSA") && reader.LocalName.Equals("Node") && !(reader.NodeType == XmlNodeType.EndElement))
                        {
                            // Spaces, parentheses, commas and slashes are removed from the name.
                            // Example: "Phase (A/B), x" becomes "PhaseABx", which must match the
                            // keys built from function IDs.
                            parameterName = reader.GetAttribute("name");
                            // Taking care of the spaces in the node names
                            if (parameterName.Contains(" "))
                            {
                                parameterName = parameterName.Replace(" ", "");
                            }
                            // Taking care of the parentheses in the node names
                            if (parameterName.Contains("("))
                            {
                                parameterName = parameterName.Replace("(", "");
                            }
                            // Taking care of the parentheses in the node names
                            if (parameterName.Contains(")"))
                            {
                                parameterName = parameterName.Replace(")", "");
                            }
                            // Taking care of the commas in the node names
                            if (parameterName.Contains(","))
                            {
                                parameterName = parameterName.Replace(",", "");
                            }
                            if (parameterName.Contains("/"))
                            {
                                parameterName = parameterName.Replace("/", "");
                            }
                            // The list is cleared for each Node, so it holds only that function's
                            // parameters; it is copied into the cache below.
                            paramList.Clear();
                            bool wasParamFoundLoop = false;
                            // But before processing the data of the ruquested function name, we need to skip all the <Parameters> nodes which are children of the previous Service node
                            while (true)
                            {
                                wasParamFoundLoop = false;
                                parameterInnerLooperCount++;
                                // Collection stops at the closing Parameters element or at the
                                // next Object element, whichever comes first, or at the end of the
                                // file.
                                if (reader.Prefix.Equals("commonSA") && reader.LocalName.Equals("Parameters") && reader.NodeType == XmlNodeType.EndElement)
                                {
                                    break;
                                }
                                if (reader.Prefix.Equals("commonSA") && reader.LocalName.Equals("Object"))
                                {
                                    break;
                                }


                                // Function call parameters handling
                                if (reader.Prefix.Equals("commonSA") && reader.LocalName.Equals("Parameter") && !(reader.NodeType == XmlNodeType.EndElement))
                                {
                                    string cases = "0";
                                    cases = reader.GetAttribute("cases");

                                    // ReadOuterXml already moves the reader past the element, so
                                    // wasParamFoundLoop skips the extra Read that would otherwise
                                    // jump over the next sibling Parameter.
                                    xmlString = reader.ReadOuterXml();

                                    wasParamFoundLoop = true;
                                    string xmlStringSG = "";                                    
                                    // Parameters with a Celsius unit get an extra unitConversion
                                    // attribute added to their XML before parsing.
                                    xmlString = xmlString.Replace("unit=\"°C\"", "unit=\"°C\" unitConversion=\"absolutetemperature\"");
                                    PST.ParameterData param = null;

                                    param = new PST.ParameterData(cases, xmlString, resourceMgr, nso);

                                    PST.ParameterData parameterSG = null;

                                    param.IEC61850Name = param.NativeName;

                                    if (IsIPAddress(param.NativeName))
                                    {
                                        param.Format = "##0.##0.##0.##0";
                                    }

                                    // Settings parameters are never stored as they are. One copy
                                    // per setting group is made, with "_SG_i" appended to every
                                    // occurrence of the native name in the fragment and a
                                    // groupNumber attribute inserted just before dataCategory.
                                    // Example: "P" with bound 5 gives "P_SG_1".."P_SG_4". A
                                    // fragment without "dataCategory=" makes Insert throw.
                                    if (param.Category.Equals(ParameterFunction.Settings))
                                    {
                                        int noOfSG = 5;
                                        try
                                        {
                                            string secondLastPositionInOrdercode = ((string)iedNso.Dso.GetPropertyValue("OrderCode")).Substring(17, 1);
                                            if (!(secondLastPositionInOrdercode.CompareTo("D") < 0))
                                                noOfSG = 7;
                                        }
                                        catch (Exception ex)
                                        {
                                            new PCMToolMessage(string.Format("GetParameters : {0}",ex.Message));
                                        }
                                        for (int i = 1; i < noOfSG; i++)
                                        {
                                            parameterSG = null;

                                            xmlStringSG = xmlString.Replace(param.NativeName, param.NativeName + "_SG_" + i);

                                            xmlStringSG = xmlStringSG.Insert(xmlStringSG.IndexOf("dataCategory="), "groupNumber=\"" + i + "\" ");

                                            Int64 tickStart1 = System.DateTime.Now.Ticks;

                                            parameterSG = new PST.ParameterData(cases, xmlStringSG, resourceMgr, nso);

                                            Int64 tickStop = System.DateTime.Now.Ticks;
                                            tickStop = tickStop - tickStart1;
                                            parameterReaderReading += tickStop;

                                            parameterSG.IEC61850Name = parameterSG.NativeName; 

                                            paramList.Add(parameterSG);
                                        }
                                    }
                                    else
                                    {
                                        paramList.Add(param);
                                    }

                                }
                                if (!wasParamFoundLoop)
                                {
                                    if (!reader.Read())
                                    {
                                        break;
                                    }
                                }
                            }
                            if (paramList.Count > 0)
                            {

                                // Parameters are stored under "parameterName+category". An
                                // existing list is appended to, which is why stale entries are
                                // cleared or released before a parse.
                                if (!collectedParameters.ContainsKey(key))
                                    collectedParameters.Add(key, new Dictionary<string, List<IParameterTypeData>>());

                                if (collectedParameters[key].ContainsKey(parameterName + "+" + parameterCategory))
                                {
                                    collectedParameters[key][parameterName + "+" + parameterCategory].AddRange(paramList);
                                }
                                else
                                {

                                    collectedParameters[key].Add(parameterName + "+" + parameterCategory, new List<IParameterTypeData>());
                                    collectedParameters[key][parameterName + "+" + parameterCategory].AddRange(paramList);
                                }

                               // To be compatible when no N_SG has chosen
                                if (string.Compare(parameterCategory, "Settings", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    string functionWithoutNr = "";
                                    functionWithoutNr = nodeName.Substring(0, nodeName.LastIndexOf("_")) + "+" + parameterCategory;

                                    if (!collectedParameters.ContainsKey(key))
                                        collectedParameters.Add(key, new Dictionary<string, List<IParameterTypeData>>());
                                    if (collectedParameters[key].ContainsKey(functionWithoutNr))
                                    {
                                        // To be compatible when no N_SG has chosen
                                        collectedParameters[key][functionWithoutNr].Clear();
                                        collectedParameters[key][functionWithoutNr].AddRange(paramList);
                                    }
                                    else
                                    {

                                        // To be compatible when no N_SG has chosen
                                        collectedParameters[key].Add(functionWithoutNr, new List<IParameterTypeData>());
                                        collectedParameters[key][functionWithoutNr].AddRange(paramList);
                                    }
                                }
                            }
                        }
                    }
                    resourceMgr = null;
                    reader.Close();
                    Int64 tickStop2 = System.DateTime.Now.Ticks;
                    tickStop2 = tickStop2 - tickStart.Ticks;
                    parameterTypeDataReading += tickStop2;

                 // After a parse, the module is taken off the modified list and the list is
                 // written back, so the next request for it is served from the cache.
                 if (iedNso.TryGetPropertyValue("lstModifiedModulesDuringCUT", ref lstModifiedModulesDuringCUT))
                    {
                        ((List<string>)lstModifiedModulesDuringCUT).Remove(funcName.Split('+')[0]);
                        iedNso.SetPropertyValue("lstModifiedModulesDuringCUT", typeof(List<string>), lstModifiedModulesDuringCUT);
                    }
                    // If the parse produced no entry for the requested key, the method falls
                    // through to the final null.
                    if (collectedParameters.ContainsKey(key) && collectedParameters[key].ContainsKey(funcName))
                        return collectedParameters[key][funcName].ToArray();
                }
                else
                {
                    new PCMToolMessage(resourceManager.GetString("invalidPath"), Category.Error);
                    return null;
                }
            }
            else
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Marks the six name-plate address parameters, including the front-port one referred to in
        /// SupportedProtocols, so that GetParameters gives them a dotted address format. It is
        /// virtual, so a derived type can add names.
        /// </summary>
        public virtual bool IsIPAddress(string nativeName)
        {
            switch(nativeName)
            {
                case "LD0.LLN0.NamPlt.eIp":
                    {
                        return true;
                    }
                case "LD0.LLN0.NamPlt.eIpSubNet":
                    {
                        return true;
                    }
                case "LD0.LLN0.NamPlt.eIpFront":
                    {
                        return true;
                    }
                case "LD0.LLN0.NamPlt.eIpSNTPpri":
                    {
                        return true;
                    }
                case "LD0.LLN0.NamPlt.eIpSNTPsec":
                    {
                        return true;
                    }
                case "LD0.LLN0.NamPlt.eIpGateWay":
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }

        #endregion

        #region IPCMParameterTypeBroker Members

        /// <summary>
        /// Builds the parameter menu of one function or function group from the application design
        /// file. The function ID is normalized like in GetParameters, and its "+EXT" suffix is
        /// split off. The file is scanned for the matching FUNCTION object's name, node and menus
        /// and then for the FUNCTIONGROUP object that follows. A small XML document is assembled
        /// from these parts and its duplicate menus are merged. PST.MenuBuilder builds the menu,
        /// and setting-group menus are added. Missing parts give null.
        /// </summary>
        public IParameterMenu GetMenu(IPCMNavigatorStructureObject nso)
        {

            XmlDocument menuDoc = new XmlDocument();
            ResourceManager resourceMgr = null;
            XmlTextReader reader = null;
            string funcName = "";
            string typeName = "";
            string nodeName = "";
            string funcID = "";
            string settingParent = "";
            string xmlString = "";
            string functionNode = "";
            string menuNode = "";
            string menuNodeAddOn = "";
            string sgParentNode = "";
            int parentMenuCount = 0;
            bool settingParentFound = false;
            string EXT ="";

            if (nso.PCMObjectType.Type == DataStructureObjectType.Function || nso.PCMObjectType.Type == DataStructureObjectType.FunctionGroup)
            {
                try
                {
                    if (nso.Dso.HasProperty("FunctionID"))
                        funcName = (string)nso.Dso.GetPropertyValue("FunctionID");
                    if (nso.Dso.HasProperty("FunctionRevision"))
                        typeName = (string)nso.Dso.GetPropertyValue("FunctionRevision");

                    try
                    {
                        Int64 tickStart1 = System.DateTime.Now.Ticks;
                        if (funcName.Contains("-"))
                        {
                            Guid guidOfType = new Guid(funcName);
                            bool bmType = true;
                            funcName = ConPackUtilitiesRIO.GetTypeNameWithGuid(guidOfType, GetParentIEDNso(nso), bmType, typeName);
                        }

                        Int64 tickStop = System.DateTime.Now.Ticks;
                        tickStop = tickStop - tickStart1;
                        fileReadTime += tickStop;
                    }
                    catch (Exception ex)
                    {
                        new PCMToolMessage(string.Format("GetMenu : {0}",ex.Message));
                    }
                    // Appending the delimiter to a delimiter, changes this delimiter to an '_' whereas that kind of delimiter we should not have in the Xpath
                    if (funcName.Contains("."))
                    {
                        if (!funcName.Contains("DNP3.0"))
                            funcName = funcName.Replace(".", "_");
                    }
                    if (funcName.Contains("+"))
                    {
                        // Example: "ABC_1+Settings" gives EXT "Settings" and funcName "ABC_1". An
                        // ID without "+" leaves EXT empty, so every funcID ends with it.
                        EXT = funcName.Substring(funcName.LastIndexOf("+")+1);
                        funcName = funcName.Substring(0,funcName.LastIndexOf("+"));
                    }
                }
                catch (Exception ex)
                {
                    new PCMToolMessage(resourceManager.GetString("invalidProperties") + ". Message : " + ex.Message, Category.Error);
                }

                if (string.IsNullOrEmpty(funcName)) return null;

                string filePath = "";
                filePath = ConPackUtilitiesRIO.GetADFilePath(nso);

                string resourceDirectoryPath = "";
                ConPackUtilities.OrderCodeVersionInfo info = ConPackUtilitiesRIO.GetOrderCodeVersionInfo(nso);

                if (info!=null)
                    resourceDirectoryPath = Path.Combine(Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), info.ConPack_Version), "Language Support"), ConPackUtilitiesRIO.GetLanguage(nso));
                
                if (!Directory.Exists(resourceDirectoryPath))
                {
                    new PCMToolMessage(resourceManager.GetString("languageNotSupported") + ": " + ConPackUtilitiesRIO.GetLanguage(nso) + ". " + resourceManager.GetString("defaulting"), Category.Debug, "", nso.Caption);

                    if (info!=null)
                        resourceDirectoryPath = Path.Combine(Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), info.ConPack_Version), "Language Support"), "EN");
                    
                }
                resourceDirectoryPath = Path.Combine(resourceDirectoryPath, ConPackUtilitiesRIO.GetStandard(nso));

                // Unlike GetParameters, this falls back to "IEC" when ad.resources is missing from
                // the terminology folder, not only when the folder is missing.
                if (!File.Exists(Path.Combine(resourceDirectoryPath, "ad.resources")))
                {
                    new PCMToolMessage(resourceManager.GetString("standardNotSupported") + ": " + ConPackUtilitiesRIO.GetLanguage(nso) + ". " + resourceManager.GetString("defaulting"), Category.Debug, "", nso.Caption);
                    resourceDirectoryPath = Path.Combine(Directory.GetParent(resourceDirectoryPath).FullName, "IEC");

                }


                if (File.Exists(filePath) && File.Exists(Path.Combine(resourceDirectoryPath, "ad.resources")))
                {
                    try
                    {
                        
                        XmlParserContext context;
                        context = new XmlParserContext(null, null, null, System.Xml.XmlSpace.None);
                        XmlTextReader xmlFrag = null;
                        reader = new XmlTextReader(filePath);
                        reader.XmlResolver = null;
                        string menuXml = "";
                        string tempString = "";
                        bool isFunctionFound = false;
                        bool isFunctionGroupFound = false;
                        menuNode = "";
                        settingParent = "";
                        functionNode = "";
                        
                        
                        Int64 tickStart = System.DateTime.Now.Ticks;
                        bool skip = false;
                        // After ReadOuterXml the reader already stands on the next node, so the
                        // skip flags prevent one extra Read; without them, the following Object
                        // element could be passed over.
                        while (skip || reader.Read())
                        {
                            skip = false;
                            menuLooperCount++;
                            if (string.Compare(reader.LocalName, "Services", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                break;
                            }

                            if (reader.Prefix.Equals("commonSA") && reader.LocalName.Equals("Object") && reader.NodeType != XmlNodeType.EndElement && string.Compare(reader.GetAttribute("type"), "FUNCTION", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {

                                xmlString = "";
                                xmlString = reader.ReadOuterXml();
                                skip = true;
                                xmlFrag = new XmlTextReader(xmlString, System.Xml.XmlNodeType.Element, context);
                                bool skip2 = false;
                                while (skip2 || xmlFrag.Read())
                                {
                                    skip2 = false;
                                    menuInnerLooperCount++;
                                    // The first Name of a fragment is the function's own name and
                                    // is taken as text. Example:
                                    // "<commonSA:Name>ABC_Settings</commonSA:Name>" gives
                                    // "ABC_Settings". After a match, later Name elements are read
                                    // as their text node value.
                                    if (xmlFrag.Prefix.Equals("commonSA") && xmlFrag.LocalName.Equals("Name") && !(xmlFrag.NodeType == XmlNodeType.EndElement))
                                    {
                                        // If the first Name-tag is found , we have found Function-node, because all nodes have their name before all the other tags, whereas the Function node has its name inside, third tag.
                                        if (!isFunctionFound)
                                        {

                                            tempString = xmlFrag.ReadOuterXml();
                                            skip2 = true;
                                            funcID = tempString.Substring(tempString.IndexOf(">") + 1, tempString.LastIndexOf("<") - tempString.IndexOf(">") - 1);
                                        }
                                        // If we have found Function-node , we are interested in the the node which is inside third tag ("Node")
                                        else
                                        {
                                            xmlFrag.Read();
                                            funcID = xmlFrag.Value;
                                        }
                                    }

                                    // This filter is for the Case where the Function element has an extra menu layer which should be omited 
                                    if (funcID.EndsWith(EXT))
                                    {
                                        // If the function element is found, we are interested in the "Node" element which has the four attributes
                                        if (xmlFrag.Prefix.Equals("commonSA") && xmlFrag.LocalName.Equals("Node") && !(xmlFrag.NodeType == XmlNodeType.EndElement))
                                        {
                                           

                                            // If the Function node is not found, the atribute ID of the "Node" is the id of the Function element
                                            if (!isFunctionFound)
                                            {
                                                nodeName = xmlFrag.GetAttribute("name");
                                            }
                                            // If the Function node is found, the atribute ID of the "Node" is the id of a child element of the Function node
                                            else
                                            {
                                                nodeName = xmlFrag.GetAttribute("name");
                                            }
                                            // Taking care of the spaces in the node names
                                            if (nodeName.Contains(" "))
                                            {
                                                nodeName = nodeName.Replace(" ", "");
                                            }
                                            // Taking care of the parentheses in the node names
                                            if (nodeName.Contains("("))
                                            {
                                                nodeName = nodeName.Replace("(", "");
                                            }
                                            // Taking care of the parentheses in the node names
                                            if (nodeName.Contains(")"))
                                            {
                                                nodeName = nodeName.Replace(")", "");
                                            }
                                            // Taking care of the commas in the node names
                                            if (nodeName.Contains(","))
                                            {
                                                nodeName = nodeName.Replace(",", "");
                                            }
                                            if (nodeName.Contains("/"))
                                            {
                                                nodeName = nodeName.Replace("/", "");
                                            }

                                            // If we have found the the function with exactly the same id as the requested one, then start constructing the XML document for the menu in this function block
                                            if (string.Compare(nodeName, funcName, StringComparison.InvariantCultureIgnoreCase) == 0 || string.Compare(funcID, funcName + "_" + EXT, StringComparison.InvariantCultureIgnoreCase) == 0)
                                            {
                                                bool skip3 = false;
                                                while (true)
                                                {
                                                    skip3 = false;
                                                    //If back to the Object element, then stop the search
                                                    if (xmlFrag.NodeType == XmlNodeType.EndElement && xmlFrag.LocalName.Equals("Object"))
                                                    {
                                                        break;
                                                    }
                                                    // Anything comes after the node is what we need!
                                                    if (xmlFrag.NodeType != XmlNodeType.EndElement && xmlFrag.NodeType != XmlNodeType.Comment)
                                                    {
                                                        // Taking the first Node element as the overall function element.
                                                        if (!isFunctionFound)
                                                        {
                                                            if (xmlFrag.Prefix.Equals("commonSA") && xmlFrag.LocalName.Equals("Node") && !(xmlFrag.NodeType == XmlNodeType.EndElement))
                                                            {
                                                                // Only the first Node after a match becomes the
                                                                // function node. Every Menu element that follows is
                                                                // appended to menuNode and counted in
                                                                // parentMenuCount.
                                                                functionNode = xmlFrag.ReadOuterXml();
                                                                skip3 = true;
                                                                isFunctionFound = true;
                                                                isFunctionGroupFound = true;
                                                            }
                                                        }

                                                        //taking the first menu element as the upper node, no matter if it is nested inside another menu node or not. The other menu node will be taken as the children node.
                                                        if (xmlFrag.Prefix.Equals("commonSA") && xmlFrag.LocalName.Equals("Menu") && !(xmlFrag.NodeType == XmlNodeType.EndElement))
                                                        {
                                                            settingParent = menuNode;
                                                            menuNode += xmlFrag.ReadOuterXml();
                                                            skip3 = true;
                                                            parentMenuCount++;
                                                        }
                                                    }
                                                    if (!skip3 && !xmlFrag.Read())
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            // The fragment is left after its first Node element,
                                            // whether or not it matched.
                                            break;
                                        }
                                    }
                                    else if (!string.IsNullOrEmpty(funcID))
                                    {
                                        funcID = "";
                                        break;
                                    }
                                }
                            }
                            else if (isFunctionGroupFound && !settingParentFound && reader.Prefix.Equals("commonSA") && reader.LocalName.Equals("Object") && reader.NodeType != XmlNodeType.EndElement && string.Compare(reader.GetAttribute("type"), "FUNCTIONGROUP", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                
                                xmlString = "";
                                xmlString = reader.ReadOuterXml();
                                skip = true;
                                xmlFrag = new XmlTextReader(xmlString, System.Xml.XmlNodeType.Element, context);
                                while (xmlFrag.Read())
                                {
                                    if (xmlFrag.Prefix.Equals("commonSA") && xmlFrag.LocalName.Equals("Name") && !(xmlFrag.NodeType == XmlNodeType.EndElement))
                                    {

                                        xmlFrag.Read();
                                        nodeName = xmlFrag.Value;
                                        // If the current node in the .ad file is the setGRoupParent
                                         if (string.Compare(nodeName, funcID, StringComparison.InvariantCultureIgnoreCase) == 0 || string.Compare(funcID, funcName + "_" + EXT, StringComparison.InvariantCultureIgnoreCase) == 0)
                                        {
                                            // Then all we need next items!
                                                sgParentNode = xmlString;
                                                settingParentFound = true;
                                                isFunctionGroupFound = false;
                                                do
                                                {
                                                   if (xmlFrag.Prefix.Equals("commonSA") && xmlFrag.LocalName.Equals("Node") && !(xmlFrag.NodeType == XmlNodeType.EndElement))
                                                   {
                                                        menuNodeAddOn = "<commonSA:Menu id=\"" + xmlFrag.GetAttribute("id") + "\" name=\"" + xmlFrag.GetAttribute("name") + "\">";
                                                        break;
                                                    }
                                                } while (xmlFrag.Read());
                                                break;
                                        }
                                        break;
                                    }
                                }
                            }

                        }
                        Int64 tickStop2 = System.DateTime.Now.Ticks;
                        tickStop2 = tickStop2 - tickStart;
                        menuTypeDataReading += tickStop2;
                        // All four parts must be present. When more than one top-level menu was
                        // found, they are wrapped in one menu named after the function group node.
                        // Example: parentMenuCount 2 gives the wrapper start tag, both menus, then
                        // the closing tag.
                        if (!string.IsNullOrEmpty(sgParentNode) && !string.IsNullOrEmpty(menuNode) && !string.IsNullOrEmpty(tempString) && !string.IsNullOrEmpty(functionNode))
                        {
                            menuXml = tempString + "\n";
                            menuXml = menuXml + functionNode + "\n";
                            if (parentMenuCount > 1) menuXml = menuXml + menuNodeAddOn + "\n";
                            menuXml += menuNode;
                            if (parentMenuCount > 1) menuXml += "</commonSA:Menu>";
                            menuXml = menuXml.Insert(0, "<commonSA:Object type=\"Function\">");
                            menuXml += "</commonSA:Object>\n";
                            menuXml += sgParentNode;

                        }

                        if (menuXml != "" & isFunctionFound & settingParentFound)
                        {
                            // The wrapper root declares the commonSA prefix so that the fragment
                            // parses as one document.
                            menuXml = menuXml.Insert(0, "<XMLFrag xmlns:commonSA=\"commonSA.dravevio.com\">");
                            menuXml += "</XMLFrag>";
                            menuDoc.LoadXml(menuXml);
                            FixMultipleMenus(ref menuDoc);
                           
                        }
                            else return null;

                       
                        menuXml = "";
                        reader.Close();
                        xmlFrag.Close();
                    }
                    catch (Exception ex1)
                    {
                        new PCMToolMessage(resourceManager.GetString("invalidXMLFile") + ". Message : " + ex1.Message, Category.Error);
                        return null;
                    }

                    try
                    {
                        resourceMgr = ResourceManager.CreateFileBasedResourceManager(AD_RES_PATH, resourceDirectoryPath, null);
                    }
                    catch (Exception ex1)
                    {
                        new PCMToolMessage(resourceManager.GetString("invalidResourceFile") + ". Message : " + ex1.Message, Category.Error);
                        return null;
                    }

                }
                else
                {
                    new PCMToolMessage(resourceManager.GetString("invalidPath"), Category.Error);
                }

                // resourceMgr stays null when either file was missing, so that case returns null
                // after the invalid-path message.
                if (resourceMgr == null) return (null);

                PST.MenuBuilder builder = new PST.MenuBuilder();
                Int64 tickStart3 = System.DateTime.Now.Ticks;
                IParameterMenu root = builder.GetMenu(menuDoc, resourceMgr);
                Int64 tickStop3 = System.DateTime.Now.Ticks;
                tickStop3 = tickStop3 - tickStart3;
                menubuilder += tickStop3;
                // An empty caption from the builder is replaced by the object's caption; a null
                // caption is left as it is.
                if (((PST.ParameterMenu)root).Caption != null && ((PST.ParameterMenu)root).Caption == "")
                    ((PST.ParameterMenu)root).Caption = nso.Caption;
                resourceMgr = null;
                menuDoc = null;

                bool addSetGr = true;
                IParameterMenu newRoot = null;
                try
                {
                    // The cache key is rebuilt as funcName + "+" + EXT. With an empty EXT the bare
                    // name is passed, which under the default product ID has no "+", so no group
                    // names are found and the menu comes back without setting-group menus.
                    if (string.IsNullOrEmpty(EXT))
                        newRoot = AddSettingGroupParameterMenus(root, nso, funcName, typeName, GetParentIEDNso(nso).GuidValue);
                    else
                        newRoot = AddSettingGroupParameterMenus(root, nso, funcName+"+"+EXT, typeName, GetParentIEDNso(nso).GuidValue);

                }
                catch (Exception ex)
                {
                    new PCMToolMessage(string.Format("GetMenu : {0}",ex.Message));
                    addSetGr = false;
                }
                // If the setting-group step throws, the plain built menu is returned instead.
                if (addSetGr)
                    return newRoot;
                else
                    return root;
            }
            else
            {
                new PCMToolMessage("Tried to get parameter menu from wrong kind of nso (not IED)", Category.Debug);
                return null;
            }
        }
        #endregion

        #region IPCMProtocolSupport Members

        [Browsable(false)]
        public PCMProtocolDefinition_v2[] SupportedProtocols
        {
            get
            {
                List<PCMCommunicationPortDefinition_v2> commPorts = new List<PCMCommunicationPortDefinition_v2>();
                // The front port is linked to the name-plate front address parameter, which
                // IsIPAddress also formats as dotted.
                PCMIEC61850CommunicationPortDefinition_v2 port = new PCMIEC61850CommunicationPortDefinition_v2(resourceManager.GetString("frontPort"), false, "192.168.2.10", true, resourceManager.GetString("frontPort"), true, "LD0.LLN0.NamPlt.eIpFront");
                commPorts.Add(port);

                // A new single-protocol array is built on each get.
                PCMProtocolDefinition_v2 protocolDef = new PCMProtocolDefinition_v2("IEC61850", 100, "V203", FileTransferType.Protocol, ParameterAccessType.Protocol, commPorts.ToArray(), true, 0);
                return new PCMProtocolDefinition_v2[] { protocolDef};
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Clears the caches and references held by this instance. The temp folder list is static,
        /// so this also deletes folders recorded through other instances, and it leaves the field
        /// null. Passing null to Unload_ad_documents takes the branch that does not read kernel,
        /// which is already null at that point.
        /// </summary>
        public void Dispose()
        {
            import = null;
            kernel = null; 
            nsosWithSGs = null;
            DeleteSCLDispatcherTempFiles();
            collectedParameters = null;
            Unload_ad_documents(null);
        }

        #endregion

        #region IPCMConnectivityHooks Members

        public bool AcceptChildDelete(IPCMNavigatorStructureObject nso)
        {
            return true;
        }

        public bool AcceptChildCaptionChange(IPCMNavigatorStructureObject nso)
        {
            return true;
        }

        /// <summary>
        /// Children can be deleted and renamed, but not moved or copied.
        /// </summary>
        public bool AcceptChildMove(IPCMNavigatorStructureObject nso)
        {
            return false;
        }

        public bool AcceptChildCopy(IPCMNavigatorStructureObject nso)
        {
            return false;
        }

        #endregion

        #region IPCMParameterDispatcherInterfaceVersionBroker Members

        public IPCMParameterDispatcherInterfaceVersion GetSelectedIPCMParameterDispatcherInterfaceVersion()
        {
            return IPCMParameterDispatcherInterfaceVersion.ETERLOGIC;
        }

        #endregion

        #region IInitializePropertyAttributes Members

        /// <summary>
        /// Shows only the revision property that belongs to the current IED type. Example: IEDType
        /// "abc" makes "REVISIONABC" browsable and hides every other property whose name starts
        /// with "REVISION". The length check guarantees at least eight characters before
        /// Substring(0, 8).
        /// </summary>
        public void InitializePropertyAttributes(IDataStructureObject dso, IPCMObjectType objectType)
        {
            if (dso.HasProperty("IEDType"))
            {
                string type = dso.GetPropertyValue("IEDType").ToString().ToUpperInvariant();
                foreach (PropertySpec ps in ((PropertyBag)dso.GetPropertyTable()).Properties)
                {
                    if (ps.Name.Length > 7 && ps.Name.ToUpperInvariant().Substring(0, 8) == "REVISION")
                    {
                        if (type == ps.Name.ToUpperInvariant().Substring(8))
                            SetBrowsableAttribute(ps, true);
                        else
                            SetBrowsableAttribute(ps, false);
                    }
                }
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Collects function and function group objects below the given object, depth first. The
        /// search does not go below a function; the function test uses the Dso type, and the
        /// function group test uses the object type.
        /// </summary>
        private ArrayList GetFunctionChilds(IPCMNavigatorStructureObject nso)
        {
            ArrayList result = new ArrayList();
            if (nso.Dso.DataStructureObjectType == DataStructureObjectType.Function || nso.PCMObjectType.Type == DataStructureObjectType.FunctionGroup)
                result.Add(nso);
            else if (nso.GetAllNodesOnObject().Length > 0)
            {
                foreach (IPCMNavigatorStructureObject child in nso.GetAllNodesOnObject())
                {
                    result.AddRange(GetFunctionChilds(child));
                }
            }
            return result;
        }

        #endregion

        #region IPCMParameterTypeDataInterfaceVersionBroker Members

        public ParameterTypeDataInterfaceVersion GetSelectedInterfaceVersion(IPCMNavigatorStructureObject nso)
        {
            return ParameterTypeDataInterfaceVersion.ETERLOGIC;
        }

        #endregion

        #region IPCMConfigurationWizardBroker Members

        public IPCMConfigurationWizard GetConfigurationWizard()
        {
            // Creates a new wizard on each call and replaces the field that GetCDSTypeData checks
            // before it subscribes progress reporting.
            configWizardRIO = new ConfigurationWizard.ConfigurationWizardRIO();
            return configWizardRIO;
        }

        public void ImportConfigurationFromWizard(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso, String fileName)
        {
            // Clears the finish flag before importing the chosen file with both flags of
            // ImportPreConfiguration set to false.
            _isFinishClick = false;
            import.ImportPreConfiguration (nso,false,false,fileName);
        }

        #endregion

        #region IPCMLocalization Members

        public Hashtable GetACTDescriptions(CultureInfo culture, string standard)
        {
            // Of the description getters in this region, only GetCommunicationEventDescriptions
            // returns data; this one and the other getters throw.
            throw new Exception(resourceManager.GetString("MethodNotImplemented"));
        }

        /// <summary>
        /// Loads every entry of ad.resources into a table. The version folder is propertyHandler's
        /// revision, or the wizard object's order-code version when a wizard is active. Language:
        /// first the two-letter culture name, then the full name, then "EN". The terminology folder
        /// falls back to "IEC". Example: "de-DE" tries "de", then "de-DE". A missing file gives an
        /// empty table, and read errors are thrown again as a new exception.
        /// </summary>
        public Hashtable GetCommunicationEventDescriptions(CultureInfo culture, string standard)
        {
            Hashtable ht = new Hashtable();
            CultureInfo ci = culture;
            string notationStandardFolder = standard;
            string fol = "1.0";

            fol = propertyHandler.ConPackRevision;

            OrderCodeVersionInfo info = null;

            if (activeWizNso != null)
                info = ConPackUtilitiesRIO.GetOrderCodeVersionInfo(activeWizNso);

            if (info!=null)
                fol = info.ConPack_Version;

            string fileDirectory = "";

            fileDirectory = Path.Combine(Path.Combine(Path.Combine(GetThisDescriptionFileDirectory(), fol), "Language Support"), ci.Name.Substring(0, 2));

            if (!Directory.Exists(fileDirectory))
                fileDirectory = Path.Combine(Path.Combine(Path.Combine(GetThisDescriptionFileDirectory(), fol), "Language Support"), ci.Name);

            if (!Directory.Exists(fileDirectory))
            {
                new PCMToolMessage(resourceManager.GetString("languageNotSupported") + ": " + ci.Name.Substring(0, 2) + ". " + resourceManager.GetString("defaulting"), Category.Debug, "", Caption);

                fileDirectory = Path.Combine(Path.Combine(Path.Combine(GetThisDescriptionFileDirectory(), fol), "Language Support"), "EN");
            }

            fileDirectory = Path.Combine(fileDirectory, notationStandardFolder);

            if (!Directory.Exists(fileDirectory))
            {
                new PCMToolMessage(resourceManager.GetString("standardNotSupported") + ": " + notationStandardFolder + ". " + resourceManager.GetString("defaulting"), Category.Debug, "", Caption);
                fileDirectory = Path.Combine(Directory.GetParent(fileDirectory).FullName, "IEC");
            }
            
            if (File.Exists(Path.Combine(fileDirectory, "ad.resources")))
            {
                try
                {
                    IResourceReader reader = new ResourceReader(Path.Combine(fileDirectory, "ad.resources"));
                    IDictionaryEnumerator en = reader.GetEnumerator();
                    while (en.MoveNext())
                    {
                        // When a key appears more than once, its first value is kept.
                        if (!ht.Contains(en.Key))
                            ht.Add(en.Key, en.Value);
                    }
                    reader.Close();
                }
                catch (Exception ex)
                {
                    throw new Exception(resourceManager.GetString("ErrorInLanguageMapping") + "\n" + ex.Message);
                }
            }

            return ht;
        }

        public Hashtable GetEventListDescriptions(CultureInfo culture, string standard)
        {
            throw new Exception(resourceManager.GetString("MethodNotImplemented"));
        }

        public Hashtable GetGDEDescriptions(CultureInfo culture, string standard)
        {
            throw new Exception(resourceManager.GetString("MethodNotImplemented"));
        }

        public Hashtable GetParameterDescriptions(CultureInfo culture, string standard)
        {
            throw new Exception(resourceManager.GetString("MethodNotImplemented"));
        }

        public Hashtable GetSMTDescriptions(CultureInfo culture, string standard)
        {
            throw new Exception(resourceManager.GetString("MethodNotImplemented"));
        }

        public Hashtable GetSignalMonitoringDescriptions(CultureInfo culture, string standard)
        {
            throw new Exception(resourceManager.GetString("MethodNotImplemented"));
        }

        ArrayList IPCMLanguageMappingBroker.GetSupportedCultures()
        {
            throw new Exception(resourceManager.GetString("MethodNotImplemented"));
        }

        #endregion

        #region IPCMCDSTypeDataBroker Members

        /// <summary>
        /// Fills or refreshes the cached application design document for the object before creating
        /// the dispatcher. IED versions below 1.8 get the base dispatcher and later ones the _v6
        /// one. Any failure is logged and null is returned.
        /// </summary>
        public IPCMCDSTypeData GetCDSTypeData(IPCMNavigatorStructureObject nso)
        {
            CDS.CDSTypeDataDispatcherRIO result = null;
            try
            {
                XmlDocument ad_doc = GetCachedApplicationDesignDocument(nso);
               if( System.Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(nso))<new Version(1,8))
                   result = new CDS.CDSTypeDataDispatcherRIO();
               else
                   result = new CDS.CDSTypeDataDispatcherRIO_v6();

                if (configWizardRIO != null)
                {
                    RegisterWizardToDispatcherEvents(result);
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Error occured at GetCDSTypeData: " + ex.Message + ex.StackTrace, Category.Debug);
            }
            return result;
        }

        private XmlDocument GetCachedApplicationDesignDocument(IPCMNavigatorStructureObject nso)
        {
            // Get ad document cache
            // Get ad cache access indexer
            string device_ad_file = string.Empty;
            try
            {
                device_ad_file = ConPackUtilitiesRIO.GetDeviceFilePath(GetParentIEDNso(nso));
            }
            catch (Exception ex)
            {
                new PCMToolMessage(string.Format("GetCachedApplicationDesignDocument : {0}",ex.Message));
            }
            if (string.IsNullOrEmpty(device_ad_file) || !File.Exists(device_ad_file))
                device_ad_file = ConPackUtilitiesRIO.GetADFilePath(GetParentIEDNso(nso));
            if (!ht_ad_type_data.ContainsKey(nso.GuidValue))
                HandleTypeDataDictionaryMemoryUsage(nso);
            if (ad_type_data_documents == null)
                ad_type_data_documents = new Dictionary<Guid, XmlDocument>();
            if (!ad_type_data_documents.ContainsKey(nso.GuidValue))
                ad_type_data_documents.Add(nso.GuidValue, null);
            XmlDocument cachedAppDesDocument = null;
            {
                var ad_path = ConPackUtilitiesRIO.GetADFilePath(GetParentIEDNso(nso));
                if (ad_type_data_documents[nso.GuidValue] != null)
                {
                    // Invalidate the cached document if path doesn't match
                    string[] array = ad_type_data_documents[nso.GuidValue].BaseURI.Split('/');
                    string oldPath = "t_conf_1";
                    string newPath = "t_conf_2";
                    if (array.Length > 1)
                        oldPath = array[array.Length - 2].ToUpperInvariant().Trim() + "_" + array[array.Length - 1].ToUpperInvariant().Trim();
                    array = ad_path.Split('\\');
                    if (array.Length > 1)
                        newPath = array[array.Length - 2].ToUpperInvariant().Trim() + "_" + array[array.Length - 1].ToUpperInvariant().Trim();
                    if (oldPath != newPath)
                    {
                        ad_type_data_documents[nso.GuidValue] = null;
                    }
                } 
                if (ad_type_data_documents[nso.GuidValue] == null)
                {
                    ad_type_data_documents[nso.GuidValue] = new XmlDocument() { PreserveWhitespace = false };
                    ad_type_data_documents[nso.GuidValue].Load(ad_path);

                    // Each reload also deletes the SCL dispatcher temp folders and starts a new
                    // list.
                    DeleteSCLDispatcherTempFiles();
                    l_SclDispTempFolders = new List<string>();
                }

                cachedAppDesDocument = ad_type_data_documents[nso.GuidValue];
            }

            return cachedAppDesDocument;
        }

        private void RegisterWizardToDispatcherEvents(IProgressReportingDispatcher dispatcher)
        {
            // The caller checks configWizardRIO for null first; the dispatcher is subscribed only
            // if the wizard has a progress controller.
            ConfigurationWizard.ProgressBarController progressController = configWizardRIO.ProgressBarController;
            if (progressController != null)
            {
                progressController.SubscribeReporter(dispatcher);
            }
        }
        #endregion

        #region IPCMLanguageMappingBroker Members

//Localization of the datatypes
        public string GetString(string name, CultureInfo currentCulture, Terminology symbolStandard)
        {
            // Translates a data type name. The version folder is chosen as in
            // GetCommunicationEventDescriptions. The full culture name is tried first and the
            // two-letter name used when that folder is missing, with "EN" as the final fallback.
            // The terminology folder is the enum's text, with "IEC" as fallback. The name itself
            // is returned when the resource file is missing, the entry is empty or missing, or an
            // error occurs.
            string resourceDirectoryPath = "";
            ResourceManager resourceMgr = null;
            string culture;

            string fol = "1.0";
            
            fol = propertyHandler.ConPackRevision;

            OrderCodeVersionInfo info = null;

            if (activeWizNso != null)
            info = ConPackUtilitiesRIO.GetOrderCodeVersionInfo(activeWizNso);

            if (info!=null)
                fol = info.ConPack_Version;

            culture = currentCulture.Name;
            if(!Directory.Exists( Path.Combine(Path.Combine(Path.Combine(GetThisDescriptionFileDirectory(),fol),"Language Support"),culture)))
                culture = currentCulture.Name.Substring(0, 2);
            if (currentCulture != null && currentCulture.Name != null && culture.Length > 1)
                resourceDirectoryPath = Path.Combine(Path.Combine(Path.Combine(GetThisDescriptionFileDirectory(), fol), "Language Support"), culture);
            
            else
            {
                new PCMToolMessage("CurrentCulture argument in IPCMLocalization.GetString() was null or empty.", Category.Debug);
                return name;
            }

            if (!Directory.Exists(resourceDirectoryPath))
            {
                new PCMToolMessage(resourceManager.GetString("languageNotSupported") + ": " + currentCulture.Name + ". " + resourceManager.GetString("defaulting"), Category.Debug);
                resourceDirectoryPath = Path.Combine(Path.Combine(Path.Combine(GetThisDescriptionFileDirectory(), fol), "Language Support"), "EN");
            }

            resourceDirectoryPath = Path.Combine(resourceDirectoryPath, symbolStandard.ToString());

            if (!Directory.Exists(resourceDirectoryPath))
            {
                new PCMToolMessage(resourceManager.GetString("standardNotSupported") + ": " + symbolStandard.ToString() + ". " + resourceManager.GetString("defaulting"), Category.Debug);
                resourceDirectoryPath = Path.Combine(Directory.GetParent(resourceDirectoryPath).FullName, "IEC");
            }



            if (File.Exists(Path.Combine(resourceDirectoryPath,"ad.resources")))
            {
                try
                {
                    resourceMgr = ResourceManager.CreateFileBasedResourceManager(AD_RES_PATH, resourceDirectoryPath, null);
                }
                catch (Exception ex1)
                {
                    new PCMToolMessage(resourceManager.GetString("invalidResourceFile") + ex1.Message, Category.Error);
                    return name;
                }

                try
                {
                    string nameStringToBeReturned = name;// Return the same string in case of any mishap hereafter
                    if (resourceMgr != null)
                    {
                        // An empty or missing resource value gives back the input name, so callers
                        // always get some text.
                        if (!string.IsNullOrEmpty(nameStringToBeReturned = resourceMgr.GetString(name)))
                            return nameStringToBeReturned;
                        else
                            return name;
                    }
                }

                catch (Exception ex)
                {
                    new PCMToolMessage(string.Format("GetString : {0}",ex.Message));
                }
            }
            return name;
        }

        /// <summary>
        /// Same lookup, except that the version comes from the given IED and the culture goes
        /// through Map_to_InternalLanguageName first; the terminology enum is mapped to fixed
        /// folder names with "IEC" as default.
        /// </summary>
        public string GetString(string name, CultureInfo currentCulture, Terminology symbolStandard, IPCMNavigatorStructureObject iedNso)
        {
            string resourceDirectoryPath = "";
            ResourceManager resourceMgr = null;
            string culture = "";

            string fol = "1.0";

            fol = propertyHandler.ConPackRevision;

            OrderCodeVersionInfo info = null;

            if (iedNso != null)
                info = ConPackUtilitiesRIO.GetOrderCodeVersionInfo(iedNso);

            if (info != null)
                fol = info.ConPack_Version;

            culture = ConPackUtilitiesRIO.Map_to_InternalLanguageName(currentCulture);
            if (!Directory.Exists(Path.Combine(Path.Combine(Path.Combine(GetThisDescriptionFileDirectory(), fol), "Language Support"), culture)))
                culture = currentCulture.Name.Substring(0, 2);
            if (currentCulture != null && currentCulture.Name != null && culture.Length > 1)
                resourceDirectoryPath = Path.Combine(Path.Combine(Path.Combine(GetThisDescriptionFileDirectory(), fol), "Language Support"), culture);
            else
            {
                new PCMToolMessage("CurrentCulture argument in IPCMLocalization.GetString() was null or empty.", Category.Debug);
                return name;
            }

            if (!Directory.Exists(resourceDirectoryPath))
            {
                new PCMToolMessage(resourceManager.GetString("languageNotSupported") + ": " + currentCulture.Name + ". " + resourceManager.GetString("defaulting"), Category.Debug);
                resourceDirectoryPath = Path.Combine(Path.Combine(Path.Combine(GetThisDescriptionFileDirectory(), fol), "Language Support"), "EN");
            }

            switch (symbolStandard)
            {
                case Terminology.ANSI:
                    resourceDirectoryPath = Path.Combine(resourceDirectoryPath, "ANSI");
                    break;
                case Terminology.IEC:
                    resourceDirectoryPath = Path.Combine(resourceDirectoryPath, "IEC");
                    break;
                case Terminology.IEC61850:
                    resourceDirectoryPath = Path.Combine(resourceDirectoryPath, "IEC61850");
                    break;
                default:
                    resourceDirectoryPath = Path.Combine(resourceDirectoryPath, "IEC");
                    break;
            }

            if (!Directory.Exists(resourceDirectoryPath))
            {
                new PCMToolMessage(resourceManager.GetString("standardNotSupported") + ": " + symbolStandard.ToString() + ". " + resourceManager.GetString("defaulting"), Category.Debug);
                resourceDirectoryPath = Path.Combine(Directory.GetParent(resourceDirectoryPath).FullName, "IEC");
            }

            if (File.Exists(Path.Combine(resourceDirectoryPath, "ad.resources")))
            {
                try
                {
                    resourceMgr = ResourceManager.CreateFileBasedResourceManager(AD_RES_PATH, resourceDirectoryPath, null);
                }
                catch (Exception ex1)
                {
                    new PCMToolMessage(resourceManager.GetString("invalidResourceFile") + ex1.Message, Category.Error);
                    return name;
                }

                try
                {
                    string nameStringToBeReturned = name;// Return the same string in case of any mishap hereafter
                    if (resourceMgr != null)
                    {
                        if (!string.IsNullOrEmpty(nameStringToBeReturned = resourceMgr.GetString(name)))
                            return nameStringToBeReturned;
                        else
                            return name;
                    }
                }
                catch (Exception ex)
                {
                    new PCMToolMessage(string.Format("GetString : {0}", ex.Message));
                }
            }
            return name;
        }

        #endregion


        public ISCLDispatcher GetDispatcher()
        {
            // A new SCL dispatcher on each call.
            return new SCLDispatcher.SCLDispatcherRIO();
        }

        /// <summary>
        /// Keeps two cached documents per object: the device file (or the AD type file when the
        /// device file is missing) and the AD type file. When both paths are equal, one instance
        /// serves for both. Each reload resets the SCL temp folders. The frame version then picks
        /// the type data class: 2.4, or 2.8 up to below 4.8 gives the _4 class; 4.8 or higher the
        /// _9 class; any other version (for example 2.5) the base class.
        /// </summary>
        public ISCLTypeData GetSCLTypeData(IPCMNavigatorStructureObject nso)
        {
            // Get ad document cache
            // Get ad cache access indexer
            string device_ad_file = string.Empty;
            try
            {
                device_ad_file = ConPackUtilitiesRIO.GetDeviceFilePath(GetParentIEDNso(nso));
            }
            catch (Exception ex)
            {
                  new PCMToolMessage(string.Format("GetSCLTypeData : {0}",ex.Message));
            }
            if (string.IsNullOrEmpty(device_ad_file) || !File.Exists(device_ad_file))
                device_ad_file = ConPackUtilitiesRIO.GetADFilePath(GetParentIEDNso(nso));
            if (!ht_ad_type_data.ContainsKey(nso.GuidValue))
                HandleTypeDataDictionaryMemoryUsage(nso);
            if (ad_documents == null)
                ad_documents = new Dictionary<Guid, XmlDocument>();
            if (ad_type_data_documents == null)
                ad_type_data_documents = new Dictionary<Guid, XmlDocument>();
            if (!ad_documents.ContainsKey(nso.GuidValue))
                ad_documents.Add(nso.GuidValue, null);
            if (!ad_type_data_documents.ContainsKey(nso.GuidValue))
                ad_type_data_documents.Add(nso.GuidValue, null);
            {
                // Invalidate the cached document if path doesn't match
                if (ad_documents[nso.GuidValue] != null)
                {
                    string[] array = ad_documents[nso.GuidValue].BaseURI.Split('/');
                    string oldPath = "t_conf_1";
                    string newPath = "t_conf_2";
                    // Only the file name is compared here, ignoring case. A file with the same
                    // name in another folder therefore keeps its cached document, while
                    // GetCachedApplicationDesignDocument compares the last two segments.
                    if (array.Length > 0)
                        oldPath = array[array.Length - 1].ToUpperInvariant().Trim();
                    array = device_ad_file.Split('\\');
                    if (array.Length > 0)
                        newPath = array[array.Length - 1].ToUpperInvariant().Trim();
                    if (oldPath != newPath)
                    {
                        ad_documents[nso.GuidValue] = null;
                    }
                }

                var ad_type_path = ConPackUtilitiesRIO.GetADFilePath(GetParentIEDNso(nso));
                // Invalidate the cached document if path doesn't match
                if (ad_type_data_documents[nso.GuidValue] != null)
                {
                    string[] array = ad_type_data_documents[nso.GuidValue].BaseURI.Split('/');
                    string oldPath = "t_conf_1";
                    string newPath = "t_conf_2";
                    if (array.Length > 0)
                        oldPath = array[array.Length - 1].ToUpperInvariant().Trim();
                    array = ad_type_path.Split('\\');
                    if (array.Length > 0)
                        newPath = array[array.Length - 1].ToUpperInvariant().Trim();
                    if (oldPath != newPath)
                    {
                        ad_type_data_documents[nso.GuidValue] = null;
                    }
                }

                if (ad_documents[nso.GuidValue] == null)
                {
                    ad_documents[nso.GuidValue] = new XmlDocument();
                    ad_documents[nso.GuidValue].PreserveWhitespace = false;
                    ad_documents[nso.GuidValue].Load(device_ad_file);

                    DeleteSCLDispatcherTempFiles();
                    l_SclDispTempFolders = new List<string>();
                }

                // Equal paths make both caches point at the same document, so it is parsed only
                // once.
                if (ad_type_path == device_ad_file)
                {
                    ad_type_data_documents[nso.GuidValue] = ad_documents[nso.GuidValue];
                }
                else
                {

                    if (ad_type_data_documents[nso.GuidValue] == null)
                    {
                        ad_type_data_documents[nso.GuidValue] = new XmlDocument();
                        ad_type_data_documents[nso.GuidValue].PreserveWhitespace = false;
                        ad_type_data_documents[nso.GuidValue].Load(ad_type_path);
                        
                        DeleteSCLDispatcherTempFiles();
                        l_SclDispTempFolders = new List<string>();
                    }
                }
            }

            Version pcmFrameVer = nso.Kernel.PCMFrameVersion;
            if ((pcmFrameVer != null && pcmFrameVer.Major == 2 && pcmFrameVer.Minor == 4)
               || (pcmFrameVer.Major == 2 && pcmFrameVer.Minor >= 8) || pcmFrameVer.Major > 2)
            {
                if (pcmFrameVer < new Version(4, 8))
                {
                    return GetV4SCLTypeData(nso);
                }
                else
                {
                    return GetV9SCLTypeData(nso);
                }
            }
            else
            {
                return new SCLDispatcher.SCLTypeDataRIO(nso, ref l_SclDispTempFolders, ad_documents[nso.GuidValue], ad_type_data_documents[nso.GuidValue]);
            }

        }
        
        /// <summary>
        /// Returns SCL Parameter Type Data for newer versions of PCMFrame
        /// </summary>
        /// <param name="nso"></param>
        /// <returns></returns>
        private ISCLTypeData GetV9SCLTypeData(IPCMNavigatorStructureObject nso)
        {
            return new SCLDispatcher.SCLTypeData_9(nso, ref l_SclDispTempFolders, ad_documents[nso.GuidValue], ad_type_data_documents[nso.GuidValue]);
        }

        /// <summary>
        /// Returns SCL Parameter Type Data for PCMFrame versions before 4.8
        /// </summary>
        /// <param name="nso"></param>
        /// <returns></returns>
        private ISCLTypeData GetV4SCLTypeData(IPCMNavigatorStructureObject nso)
        {
            return new SCLDispatcher.SCLTypeData_4(nso, ref l_SclDispTempFolders, ad_documents[nso.GuidValue], ad_type_data_documents[nso.GuidValue]);
        }

        /// <summary>
        /// Deletes each recorded folder recursively. One try covers the whole loop, so the first
        /// failure stops the remaining deletes, and a null list throws and is logged. The field is
        /// always set to null at the end, so callers must assign a new list afterwards.
        /// </summary>
        private void DeleteSCLDispatcherTempFiles()
        {
            try
                {
                    foreach (string folder in l_SclDispTempFolders)
                    {
                        if (Directory.Exists(folder))
                            Directory.Delete(folder, true);
                    }
                }
                catch (Exception ex)
                {
                  new PCMToolMessage(string.Format("DeleteSCLDispatcherTempFiles : {0}",ex.Message));
                }
            l_SclDispTempFolders = null;
        }
        
        /// <summary>
        /// Removes cached document(s). If no valid nso is entered, removes all cached documents and creates new dictionaries
        /// </summary>
        /// <param name="nso"></param>
        public void Unload_ad_documents(IPCMNavigatorStructureObject nso)
        {
            // For a given object, when the frame major version is 4 or higher and a type document
            // is cached, the SCL cache is updated before both entries are removed. This path reads
            // kernel and both dictionaries, so they must not be null. With null, both dictionaries
            // are dropped.
            if(nso != null)
            {
                Version pcmFrameVer = kernel.PCMFrameVersion;
                if (pcmFrameVer != null && pcmFrameVer.Major >= 4)
                {
                    if (ad_type_data_documents.Any() && ad_type_data_documents.ContainsKey(nso.GuidValue))
                    {
                        SCLDispatcher.SCLTypeDataRIO.UpdateSclCache(nso);
                    }
                }
            
                ad_documents[nso.GuidValue] = null;
                ad_type_data_documents[nso.GuidValue] = null;
                ad_documents.Remove(nso.GuidValue);
                ad_type_data_documents.Remove(nso.GuidValue);
            }
            else
            {
                ad_documents = null;
                ad_type_data_documents = null;
            }
        }



        public ITransactionDispatcher GetTransactionDispatcher(IPCMNavigatorStructureObject nso)
        {
            // Drops the temp folders and sets the object's cached documents to null, keeping their
            // keys. The next SCL or CDS request therefore reloads the files from disk.
            DeleteSCLDispatcherTempFiles();
            l_SclDispTempFolders = new List<string>();
            if (ad_documents != null && ad_documents.ContainsKey(nso.GuidValue))
                ad_documents[nso.GuidValue] = null;
            if(ad_type_data_documents != null && ad_type_data_documents.ContainsKey(nso.GuidValue))
                ad_type_data_documents[nso.GuidValue] = null;
            return new TransactionDispatcher.TransactionDispatcherRIO();
        }

        #region IIEDUMDispatcherBroker Members

        public IIEDUMDispatcher GetIEDUMDispatcher()
        {
            // New dispatcher and type data broker objects are returned on each call.
            return new IEDUM.IEDUMDispatcher();
        }

        public IIEDUMTypeDataBroker GetIEDUMTypeDataBroker()
        {
            return new IEDUM.IEDUMTypeDataBroker();
        }

        #endregion

        #region IPCMProjectHooks Members

        public void ProjectClose(string serverName, string projectName, string projectGuidValue, HookPhase phase)
        {

        }

        public void ProjectCopy(string sourceServerName, string sourceProjectName, string sourceProjectGuidValue, string targetServerName, string targetProjectName, string targetProjectGuidValue, HookPhase phase)
        {

        }

        public void ProjectCreate(string serverName, string projectName, string projectGuidValue, HookPhase phase)
        {

        }

        public void ProjectDelete(string serverName, string projectName, string projectGuidValue, HookPhase phase)
        {

        }

        public void ProjectExport(string dataLocation, string serverName, string projectName, string projectGuidValue)
        {

        }

        public void ProjectImport(string dataLocation, string serverName, string projectName, string projectGuidValue)
        {

        }

        public void ProjectMove(string sourceServerName, string targetServerName, string projectName, string projectGuidValue, HookPhase phase)
        {

        }

        public void ProjectOpen(string serverName, string projectName, string projectGuidValue, HookPhase phase)
        {
            //create the delegate for PLANT
            if (phase == HookPhase.POST)
            {
                IPCMNavigatorStructureObject activeRootNso = null;
                List<IPCMNavigatorStructureObject> actualSCLMembers = new List<IPCMNavigatorStructureObject>();

                IPCMConfigurationDataServer cds = (IPCMConfigurationDataServer)kernel.GetServiceTool("ConfigurationDataServer");

                // This adds cds_CDSResyncControlsEvent; the open/close post event handlers
                // separately add and remove RIO600_CDSResyncControlsEvent on the same event.
                cds.CDSResyncControlsEvent += cds_CDSResyncControlsEvent;



                activeRootNso = kernel.Navigator.GetStructure(DataStructureType.IEDParameterDataHierarchy).GetRoot();
                actualSCLMembers = DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO.GetChildNsos(activeRootNso, DataStructureObjectType.IED);
                // Go through all the IEDs, which are the childen of current root, and find the real IED objects among them
                foreach (IPCMNavigatorStructureObject iedNso in actualSCLMembers)
                {
                    if (iedNso.PCMObjectType.Name == this.Name)
                    {
                        ConPackUtilitiesRIO.SetCRWOngoing(iedNso, false);
                        if (iedNso.Dso.HasProperty("ConPackRevision"))
                            iedNso.Dso.SetPropertyValue("ConPackRevision", connpackVersion);
                    }

                }
            }
        }
        #endregion

        #region IIDocumentationBroker4 Members

        /// <summary>
        /// Builds the document verbs from a folder two levels above the assembly's directory.
        /// Example: "C:\p\a\b\x.dll" gives "C:\p". The primary folder is
        /// Documents/language/standard; a documentation path registered for the current ConPack
        /// revision replaces it with its own Documents/EN/IEC; the fallbacks are
        /// Documents/language/IEC and then Documents/EN/IEC. Each manual and helper executable is
        /// taken from the primary folder, or else from the EN/IEC folder.
        /// </summary>
        public PCMDocumentVerbCollection GetDocumentVerbs(IPCMNavigatorStructureObject nso)
        {
            PCMDocumentVerbCollection col = new PCMDocumentVerbCollection();
            string path = string.Empty;
            string iedPath3 = "Documents";
            string iedPath2 = "Documents";
            string autoReclosingExeName = "";
            string lblPrintPath = "";
            string filedelimiter = "\\";
            char[] splitPathchar = filedelimiter.ToCharArray();
            string[] splittedPath = null;
            path = Path.GetDirectoryName(GetType().Assembly.Location);
            path = Directory.GetParent(path).Parent.FullName;
                splittedPath = path.Split(splitPathchar);
                iedPath2 = Path.Combine(Path.Combine(Path.Combine(path, iedPath3), "EN"), "IEC");
                iedPath3 = Path.Combine(Path.Combine(Path.Combine(path, iedPath3), ConPackUtilitiesRIO.GetLanguage(nso)), ConPackUtilitiesRIO.GetStandard(nso));
            
            string version = propertyHandler.ConPackRevision;
            
                // The 64-bit registry view is tried first, then the Wow6432Node view. The
                // registered path is used only if that directory exists.
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\DRAVEVIO\\Products\\Connpack Documentation\\RIO600\\" + version);
                if (key == null)
                {
                    key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\DRAVEVIO\\Products\\Connpack Documentation\\RIO600\\" + version);   
                }
                if (key != null)
                {
                    string docu_pathFromReg = (string) key.GetValue("DocumentPath");
                    if (Directory.Exists(docu_pathFromReg))
                    {
                        iedPath3 = Path.Combine(Path.Combine(Path.Combine(docu_pathFromReg, "Documents"), "EN"), "IEC");
                    }
                }
            
            if (!Directory.Exists(iedPath3))
            {
                iedPath3 = Path.Combine(Path.Combine(Path.Combine(path, "Documents"), ConPackUtilitiesRIO.GetLanguage(nso)), "IEC");
                if (!Directory.Exists(iedPath3))
                    iedPath3 = iedPath2;
            }

            try
            {
                // Executables are matched by file name prefix and an .exe extension, ignoring the
                // extension's case. When several files match, the last one listed wins.
                foreach (string file in Directory.GetFiles(iedPath3))
                {
                    if (Path.GetFileName(file).StartsWith("AutoReclosingHelp") && string.Compare(Path.GetExtension(file), ".exe", StringComparison.InvariantCultureIgnoreCase) == 0)
                        autoReclosingExeName = file;
                    if (Path.GetFileName(file).StartsWith("LabelPrint") && string.Compare(Path.GetExtension(file), ".exe", StringComparison.InvariantCultureIgnoreCase) == 0)
                        lblPrintPath = file;
                }
                if (autoReclosingExeName == "")
                {
                    foreach (string file in Directory.GetFiles(iedPath2))
                    {
                        if (Path.GetFileName(file).StartsWith("AutoReclosingHelp") && string.Compare(Path.GetExtension(file), ".exe", StringComparison.InvariantCultureIgnoreCase) == 0)
                            autoReclosingExeName = file;
                    }
                }
                if (lblPrintPath == "")
                {
                    foreach (string file in Directory.GetFiles(iedPath2))
                    {
                        if (Path.GetFileName(file).StartsWith("LabelPrint") && string.Compare(Path.GetExtension(file), ".exe", StringComparison.InvariantCultureIgnoreCase) == 0)
                            lblPrintPath = file;
                    }
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Getting AR Helper path failed. " + ex.Message);
            }

            try
            {
                // A manual missing from both folders simply gets no verb; errors while checking
                // are ignored.
                if (File.Exists(Path.Combine(iedPath3, "RIO600 Installation and Commissioning Manual_G.pdf")))
                    col.Add(new PCMDocumentVerb(resourceManager.GetString("installationManual"), Path.Combine(iedPath3, "RIO600 Installation and Commissioning Manual_G.pdf")));
                else if (File.Exists(Path.Combine(iedPath2, "RIO600 Installation and Commissioning Manual_G.pdf")))
                    col.Add(new PCMDocumentVerb(resourceManager.GetString("installationManual"), Path.Combine(iedPath2, "RIO600 Installation and Commissioning Manual_G.pdf")));
                if (File.Exists(Path.Combine(iedPath3, "RIO600 Product Guide_G.pdf")))
                    col.Add(new PCMDocumentVerb(resourceManager.GetString("productGuide"), Path.Combine(iedPath3, "RIO600 Product Guide_G.pdf")));
                else if (File.Exists(Path.Combine(iedPath2, "RIO600 Product Guide_G.pdf")))
                    col.Add(new PCMDocumentVerb(resourceManager.GetString("productGuide"), Path.Combine(iedPath2, "RIO600 Product Guide_G.pdf")));
                if (File.Exists(Path.Combine(iedPath3, "RIO600 Configurational Manual_G.pdf")))
                    col.Add(new PCMDocumentVerb(resourceManager.GetString("configurationManual"), Path.Combine(iedPath3, "RIO600 Configurational Manual_G.pdf")));
                else if (File.Exists(Path.Combine(iedPath2, "RIO600 Configurational Manual_G.pdf")))
                    col.Add(new PCMDocumentVerb(resourceManager.GetString("configurationManual"), Path.Combine(iedPath2, "RIO600 Configurational Manual_G.pdf")));

            }
            catch
            {
            }


            if (File.Exists(lblPrintPath))
            {

                string autoReclosingExeName2 = null;
                string parameterName = "";
                
                
                try
                {

                     // The label printing argument is '?"' plus the executable's folder plus two
                     // characters of the order-code value plus '"'. Example: "ABCDEFGHIJKLMNOP"
                     // takes index 3 'D' and index 13 'N', giving ?"<dir>\DN". Values of 14
                     // characters or fewer give an empty argument. A missing property, or an
                     // error, gives "default" in place of the two characters.
                     if (nso.Dso.HasProperty("OrderCode") && nso.Dso.GetPropertyValue("OrderCode") != null)
                     {
                        
                         autoReclosingExeName2 = ConPackUtilitiesRIO.GetOrderCodePropertyValue(nso);
                         if (autoReclosingExeName2.Length > 14)
                         {
                             parameterName += "?\"";
                             parameterName += Path.GetDirectoryName(lblPrintPath) + Path.DirectorySeparatorChar;
                             parameterName += autoReclosingExeName2.Substring(3, 1);
                             parameterName += autoReclosingExeName2.Substring(13, 1);
                             parameterName += "\"";
                         }
                     }
                     else 
                     {
                         parameterName += "?\"";
                         parameterName += Path.GetDirectoryName(lblPrintPath) + Path.DirectorySeparatorChar;
                         parameterName += "default";
                         parameterName += "\"";
                     }

                     
             }
                catch (Exception ex)
                {
                    new PCMToolMessage(string.Format("GetDocumentVerbs : {0}", ex.Message));
                    parameterName = "?\"";
                    parameterName += Path.GetDirectoryName(lblPrintPath) + Path.DirectorySeparatorChar;
                    parameterName += "default";
                    parameterName += "\"";
                }
                PCMDocumentVerb doc = new PCMDocumentVerb(resourceManager.GetString("labelPrinting"), lblPrintPath + parameterName);
                col.Add(doc);
            }
            return col;
        }

        #endregion

        #region IPCMGetSupportedCultures Members

        /// <summary>
        /// Lists the cultures found as language folders under the fixed connpackVersion folder.
        /// Each terminology subfolder gives one entry, and unknown folder names count as IEC. A
        /// missing root folder or an unknown culture name throws to the caller.
        /// </summary>
        public List<PCMCultureInfo> GetSupportedCultures()
        {

            List<PCMCultureInfo> cultures = new List<PCMCultureInfo>();
            string rootDirectory = Path.Combine(Path.Combine(Path.Combine(GetConPackRootDirectory(), APPLICATION_DESIGNS_PATH), connpackVersion), "Language Support");
            string[] directories = Directory.GetDirectories(rootDirectory, "*", SearchOption.TopDirectoryOnly);

            foreach (string dir in directories)
            {
                string[] parts = dir.Split(Path.DirectorySeparatorChar);
                string lang = parts[parts.Length - 1].ToLowerInvariant();
                string langMS = ConPackUtilitiesRIO.Map_to_CultureInfoName(lang);
                string[] notationDirs = Directory.GetDirectories(dir, "*", SearchOption.TopDirectoryOnly);
                foreach (string notDir in notationDirs)
                {
                    parts = notDir.Split(Path.DirectorySeparatorChar);
                    switch (parts[parts.Length - 1].ToUpperInvariant())
                    {
                        case "ANSI":
                            cultures.Add(new PCMCultureInfo(Terminology.ANSI, CultureInfo.GetCultureInfo(langMS)));
                            break;
                        case "IEC":
                            cultures.Add(new PCMCultureInfo(Terminology.IEC, CultureInfo.GetCultureInfo(langMS)));
                            break;
                        case "IEC61850":
                            cultures.Add(new PCMCultureInfo(Terminology.IEC61850, CultureInfo.GetCultureInfo(langMS)));
                            break;
                        default:
                            cultures.Add(new PCMCultureInfo(Terminology.IEC, CultureInfo.GetCultureInfo(langMS)));
                            break;
                    }
                }
            }
            return cultures;
        }

        /// <summary>
        /// Like the parameterless overload, but for one IED's version. The version starts at "1.8",
        /// is replaced by the ConPackRevision property when present, and then by the order-code
        /// version; each failure is logged and the previous value kept. Unknown terminology folders
        /// use the descriptor's default terminology.
        /// </summary>
        public List<PCMCultureInfo> GetSupportedCultures(IPCMNavigatorStructureObject iedNso)
        {
            List<PCMCultureInfo> cultures = new List<PCMCultureInfo>();
            string version = "1.8";
            try
            {
                object revision = null;
                if (GetParentIEDNso(iedNso).Dso.HasProperty("ConPackRevision"))
                {
                    revision = GetParentIEDNso(iedNso).Dso.GetPropertyValue("ConPackRevision");
                    version = revision.ToString();
                }
                else
                    new PCMToolMessage("Could not find ConnPack version for " + iedNso.Caption);
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Getting ConnPack version for " + iedNso.Caption + " failed. " + ex.Message);
            }
            try
            {
                OrderCodeVersionInfo info = ConPackUtilitiesRIO.GetOrderCodeVersionInfo(iedNso);
                version = info.ConPack_Version;
            }
            catch (Exception ex)
            {
                new PCMToolMessage(string.Format("GetSupportedCultures : {0}", ex.Message));
            }

            string rootDirectory = Path.Combine(Path.Combine(Path.Combine(GetConPackRootDirectory(), APPLICATION_DESIGNS_PATH), version), "Language Support");
            string[] directories = Directory.GetDirectories(rootDirectory, "*", SearchOption.TopDirectoryOnly);
            List<string> addedCultureKeys = new List<string>();

            foreach (string dir in directories)
            {
                string[] parts = dir.Split(Path.DirectorySeparatorChar);
                string lang = parts[parts.Length - 1].ToLowerInvariant();
                string langMS = ConPackUtilitiesRIO.Map_to_CultureInfoName(lang);
                string[] notationDirs = Directory.GetDirectories(dir, "*", SearchOption.TopDirectoryOnly);
                foreach (string notDir in notationDirs)
                {
                    parts = notDir.Split(Path.DirectorySeparatorChar);
                    string notation = parts[parts.Length - 1].ToUpperInvariant();
                    PCMCultureInfo cultureInfo = null;
                    switch (notation)
                    {
                        case "ANSI":
                            cultureInfo = new PCMCultureInfo(Terminology.ANSI, CultureInfo.GetCultureInfo(langMS));
                            break;
                        case "IEC":
                            cultureInfo = new PCMCultureInfo(Terminology.IEC, CultureInfo.GetCultureInfo(langMS));
                            break;
                        case "IEC61850":
                            cultureInfo = new PCMCultureInfo(Terminology.IEC61850, CultureInfo.GetCultureInfo(langMS));
                            break;
                        default:
                            cultureInfo = new PCMCultureInfo(_descriptors.IsAnsi() ? Terminology.ANSI : Terminology.IEC, CultureInfo.GetCultureInfo(langMS));
                            break;
                    }
                    cultures.Add(cultureInfo);

                    // Keys join the culture name and the terminology, for example "de-DEIEC". For
                    // a specific culture, the neutral one ("de" with "deIEC") is also offered, but
                    // only the first time its key is seen.
                    string cultureKey = langMS + cultureInfo.Terminology.Value.ToString();
                    if (!addedCultureKeys.Contains(cultureKey))
                    {
                        addedCultureKeys.Add(cultureKey);
                    }
                    // Also offer the neutral culture of a specific culture
                    if (cultureKey.Contains("-"))
                    {
                        string neutralName = cultureKey.Substring(0, cultureKey.IndexOf('-'));
                        cultureKey = neutralName + cultureInfo.Terminology.Value.ToString();
                        if (!addedCultureKeys.Contains(cultureKey))
                        {
                            cultures.Add(new PCMCultureInfo(cultureInfo.Terminology.Value, CultureInfo.GetCultureInfo(neutralName)));
                            addedCultureKeys.Add(cultureKey);
                        }
                    }
                }
            }
            return cultures;
        }

        #endregion

        #region IPCMWizardBroker Members

        /// <summary>
        /// Creates a new wizard for the object, wires the finish, cancel and close handlers, and
        /// shows it modally through BeginInvoke so the call returns at once. In composition update
        /// mode, the control box is hidden, and an empty order code stops the wizard with a message
        /// before it is shown; activeWizNso then stays set.
        /// </summary>
        public void wizard_Click(object sender, PCMVerbEventArgs e)
        {
            string orderCode = string.Empty;
            IPCMNavigatorStructureObject iedNso = e.Nso;

            configWizard = new PCMConfigurationWizard.PCMConfigurationWizard(iedNso);
            configWizard.EnableNextButton = Crownwood.DotNetMagic.Controls.Status.Disabled;
            configWizard.MinimizeBox = false;
            configWizard.MaximizeBox = false;
            configWizard.StartPosition = FormStartPosition.CenterParent;
            configWizard.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            configWizard.Icon = (Icon)resourceManager.GetObject(DEFAULT_IED_NAME);
            

            // Reading Handle creates the window handle if it does not exist yet; BeginInvoke below
            // needs a created handle to post ShowDialog to.
            if (configWizard.Handle != null) new PCMToolMessage("Got wizard window handle: " + configWizard.Handle, Category.Debug);
            else new PCMToolMessage("Wizard window handle was null.", Category.Debug);

            // Set before the handlers are attached, so the tool list and localization lookups
            // already use this object while the wizard runs.
            activeWizNso = iedNso;

            configWizard.CancelClick += configWizard_CancelClick;
            configWizard.FinishClick += configWizard_FinishClick;
            configWizard.FormClosed += configWizard_FormClosed;
            
            // Writes IEDType back with its current value.
            if (activeWizNso.Dso.HasProperty("IEDType"))
                activeWizNso.Dso.SetPropertyValue("IEDType", activeWizNso.Dso.GetPropertyValue("IEDType"));

            if (iedNso.Dso.HasProperty("IsCompositionUpdateTool") && (bool)iedNso.Dso.GetPropertyValue("IsCompositionUpdateTool"))
            {
                configWizard.ControlBox = false;
                if (iedNso.Dso.HasProperty("OrderCode"))
                {
                    orderCode = ConPackUtilitiesRIO.GetOrderCodePropertyValue(iedNso);
                    if (orderCode.Equals(string.Empty, StringComparison.InvariantCultureIgnoreCase))
                    {
                        MessageBox.Show(resourceManager.GetString("operationCannotBePerformed"), string.Format(resourceManager.GetString("compositionUpdateToolCaption"), iedNso.Caption), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }
                }
            }

            configWizard.BeginInvoke((Delegate)new InvokeDelegate(configWizard.ShowDialog));
        }

        void configWizard_FinishClick(object sender, EventArgs e)
        {
            // Marks the wizard as finished, so the close handler keeps the object.
            if (configWizard != null) configWizard.Dispose();
            _isFinishClick = true;
            activeWizNso = null;
        }

        /// <summary>
        /// When the wizard closes without finishing and debug mode is off, a newly created object
        /// is deleted from the plant structure (if present there) and from the active structure.
        /// Objects in composition update mode are kept. The finally block always clears
        /// activeWizNso and the finish flag, even when a deletion throws.
        /// </summary>
        void configWizard_FormClosed(object sender, FormClosedEventArgs e)
        {
            IPCMNavigatorStructure navStructure = null;

            try
            {
                if (!_isFinishClick)
                {
                    if (activeWizNso != null)
                    {
                        if (!activeWizNso.Kernel.DebugModeEnabled)
                        {
                            navStructure = kernel.Navigator.GetStructure(DataStructureType.PlantStructure);
                            if (navStructure.GetObject(activeWizNso.Dso) != null)
                            {
                                if (activeWizNso.Dso.HasProperty("IsCompositionUpdateTool"))
                                {
                                    if ((bool)activeWizNso.Dso.GetPropertyValue("IsCompositionUpdateTool"))
                                    {
                                    }
                                    else
                                    {
                                        navStructure.DeleteObject(navStructure.GetObject(activeWizNso.Dso));
                                    }
                                }
                                else
                                {
                                    navStructure.DeleteObject(navStructure.GetObject(activeWizNso.Dso));
                                }
                            }

                            if (activeWizNso.Dso.HasProperty("IsCompositionUpdateTool"))
                            {
                                if ((bool)activeWizNso.Dso.GetPropertyValue("IsCompositionUpdateTool"))
                                {
                                    activeWizNso = null;
                                }
                                else
                                {
                                    activeWizNso.Kernel.Navigator.ActiveStructure.DeleteObject(activeWizNso);
                                    activeWizNso = null;
                                }
                            }
                            else
                            {
                                activeWizNso.Kernel.Navigator.ActiveStructure.DeleteObject(activeWizNso);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage(resourceManager.GetString("canNotDeleteObject") + ". Message : " + ex.Message, Category.Error);
            }
            finally
            {
                activeWizNso = null;
                _isFinishClick = false;
            }

        }

        private void configWizard_CancelClick(object sender, EventArgs e)
        {
            // The same keep-or-delete rule as the close handler, but only in the active structure.
            // activeWizNso is cleared, so a later close event for this wizard finds nothing to
            // delete. In debug mode the object and the field are left as they are.
            if (!activeWizNso.Kernel.DebugModeEnabled)
            {
                if (activeWizNso.Dso.HasProperty("IsCompositionUpdateTool"))
                {
                    if ((bool)activeWizNso.Dso.GetPropertyValue("IsCompositionUpdateTool"))
                    {
                        activeWizNso = null;
                    }
                    else
                    {
                        activeWizNso.Kernel.Navigator.ActiveStructure.DeleteObject(activeWizNso);
                        activeWizNso = null;
                    }
                }
                else
                {
                    activeWizNso.Kernel.Navigator.ActiveStructure.DeleteObject(activeWizNso);
                    activeWizNso = null;
                }
            }
            _isFinishClick = false;
        }

        #endregion

        /// <summary>
        /// Removes the resync handler that pds_OpenProjectPostEvent added, if the configuration
        /// data server is available.
        /// </summary>
        void pds_CloseProjectPostEvent(object sender, DRAVEVIO.PCM.Data.Events.ProjectClosedPostEventArgs e)
        {
            IPCMConfigurationDataServer cds = kernel.GetServiceTool("ConfigurationDataServer") as IPCMConfigurationDataServer;

            if (cds != null)
            {
                cds.CDSResyncControlsEvent -= RIO600_CDSResyncControlsEvent;
            }
        }

        void pds_OpenProjectPostEvent(DRAVEVIO.PCM.Data.Events.ProjectOpenedPostEventArgs e)
        {
            IPCMConfigurationDataServer cds = kernel.GetServiceTool("ConfigurationDataServer") as IPCMConfigurationDataServer;

            if (cds != null)
            {
                cds.CDSResyncControlsEvent += RIO600_CDSResyncControlsEvent;
            }
        }

        /// <summary>
        /// Reacts only to resync events from tools whose names contain "ICM" or "ACT", for an
        /// object of the IED hierarchy whose IEDType matches a name of the descriptor's type enum
        /// (ignoring case). Functions are synchronized, and an ICM resync also drops the cached
        /// parameter type data, so the next GetParameters reads the file again. Errors are reported
        /// and never passed on.
        /// </summary>
        private void RIO600_CDSResyncControlsEvent(IPCMTool originatorTool, Guid rootObjectId)
        {
            bool isOK = false;
            IPCMNavigatorStructureObject iedNso = null;
            bool IsKnownIEDType = false;
            try 
            { 
            if (originatorTool != null && (originatorTool.Name.Contains("ICM") || originatorTool.Name.Contains("ACT")))
            {
                IPCMNavigatorStructure navigator = kernel.Navigator.GetStructure(DataStructureType.IEDParameterDataHierarchy);
                if (navigator != null)
                {
                    iedNso = navigator.GetObject(rootObjectId);
                }
                if (iedNso != null)
                {
                    if (iedNso.Dso != null && iedNso.Dso.HasProperty("IEDType"))
                    {
                        object value = iedNso.Dso.GetPropertyValue("IEDType");
                        foreach (string name in Enum.GetNames(GetDescriptor().GetTypeEnum()))
                        {
                            if (name.ToUpperInvariant().Equals(value.ToString().ToUpperInvariant()))
                            {
                                IsKnownIEDType = true;
                                break;
                            }
                        }
                        if (IsKnownIEDType)
                        {
                            ConPackUtilitiesRIO util = new ConPackUtilitiesRIO();
                            isOK = util.SynchronizeFunctions(iedNso);
                            if (originatorTool.Name.Contains("ICM"))
                            {
                                ReleaseTypedataReferences(iedNso);
                            }
                        }
                    }
                }
            }
            }
            catch (Exception ex)
            {
                new PCMToolMessage(resourceManager.GetString("ErrorInPlantStructureUpdate"), Category.Error);
                new PCMToolMessage(ex.Message, Category.Debug);
            }
        }

        #region IPCMConfigurationDispatcherBroker Members

        public IPCMConfigurationDispatcher GetPCMConfigurationDispatcher(IPCMNavigatorStructureObject nso)
        {
            // A new configuration dispatcher on each call.
            return new CDS.CDSDispatcherRIO();
        }

        #endregion

        #region IPCMSCLCapabilityTypeDataBroker Members

        public ISCLCapabilityTypeData GetSCLCapabiltyTypeData(IPCMNavigatorStructureObject nso)
        {
            return new SMTCapability.SCLCapability_v2(nso);
        }

        #endregion

        public IPCMSMTCapability PCMCapability()
        {
            // Example: frame 2.4 or 2.9 gives a capability object, 3.0 gives one through the
            // major-version test, and 2.3 or any 1.x gives null.
            System.Version version = kernel.PCMFrameVersion;
            if (version != null && ((version.Major >= 2 && version.Minor >= 4) || (version.Major > 2)))
            {
                return new SMTCapability.SMTCapabilityRIO();
            }
            return null;
        }

        /// <summary>
        /// Drops all cached parameter lists of the object's parent IED; the next GetParameters for
        /// any function of that IED parses the file again. The explicit PaDS version below does the
        /// same.
        /// </summary>
        public void ReleaseTypedataReferences(IPCMNavigatorStructureObject nso)
        {
            IPCMNavigatorStructureObject iedNso = GetParentIEDNso(nso);
            if (collectedParameters.ContainsKey(iedNso.GuidValue))
            {
                collectedParameters[iedNso.GuidValue].Clear();
                collectedParameters.Remove(iedNso.GuidValue);
            }
        }

        //PaDS broker
        void IPCMPaDSMemoryHandling.ReleaseTypedataReferences(IPCMNavigatorStructureObject nso)
        {
            IPCMNavigatorStructureObject iedNso = GetParentIEDNso(nso);
            if (collectedParameters.ContainsKey(iedNso.GuidValue))
            {
                collectedParameters[iedNso.GuidValue].Clear();
                collectedParameters.Remove(iedNso.GuidValue);
            }
        }
        #region IPCMICMDispatcherBroker Members

        public IIEDConfigurationMigration GetIEDConfigurationMigration()
        {
            // A new version 2 migration dispatcher on each call.
            return GetICMDispatcherV2();
        }

        

        private IIEDConfigurationMigration GetICMDispatcherV2()
        {
            return new ICMDispatcherV2();
        }

        /// <summary>
        /// The tool list follows the given object's IED version, not the wizard object's. Example:
        /// 1.7 gives PST, SMT, CMT, IEDUM, ACTMain and ICM; 1.8 drops ICM; 1.3 gives the base four
        /// plus ICM; 1.0 and 1.1 give PST, SMT, CMT and ICM; anything older only the first three.
        /// It returns null without a kernel or outside the IED hierarchy, and exceptions are thrown
        /// again.
        /// </summary>
        public string[] GetObjectTools(IPCMNavigatorStructureObject nso)
        {
            try
            {
                ConPackUtilities.ConPackUtilitiesRIO.GetADFilePath(GetParentIEDNso(nso), true, true);
                if (kernel != null)
                {
                    if (kernel.Navigator.ActiveStructure.StructureType == DataStructureType.IEDParameterDataHierarchy)
                    {
                        Version thisRIOVersion = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(nso));
                        List<string> tools = new List<string>();
                        tools.AddRange(new List<string>() { "PST", "SMT", "CMTFor61850", "IedUmConfigurationTool" });
                        if (thisRIOVersion >= new Version(1, 2))
                        {
                            if (thisRIOVersion >= new Version(1, 6))
                                tools.Add("ACTMain");
                            if (thisRIOVersion < new Version("1.8"))
                            {
                                tools.Add("ICM");
                            }
                            return tools.ToArray();
                        }
                        if (thisRIOVersion >= new Version(1, 0))
                            return new string[] { "PST", "SMT", "CMTFor61850", "ICM" };
                        return new string[] { "PST", "SMT", "CMTFor61850" };
                    }
                    else
                        return null;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion


        public DRAVEVIO.PCM.ObjectTypes.RIO.PropertyDefinitions. IPropertyDescriptor GetDescriptor()
        {
            return _descriptors;
        }

        #region IPCMACTDispatcherBroker Members

        public IPCMACTDispatcher GetPCMACTDispatcher(IPCMNavigatorStructureObject nso)
        {
            // IED versions below 1.6 are refused with an error message and null. Frames below 4.8
            // or IED versions below 1.8 get the base ACT dispatcher, and anything newer gets the
            // V4 one. Example: IED 1.7 on frame 4.9 gives the base dispatcher; IED 1.8 on frame
            // 4.8 gives V4.
            if (IsNotSupportingACT(nso))
            {
                new PCMToolMessage(resourceManager.GetString("ActNotSupported"), Category.Error);
                return null;
            }
            else if (IsNotSupportingEasyGoose(nso))
            {
                return new ACT.ACTDispatcher(nso);
            }
            else
                return GetEasyGoosePCMACTDispatcher(nso);
        }

        private IPCMACTDispatcher GetEasyGoosePCMACTDispatcher(IPCMNavigatorStructureObject nso)
        {
            return new ACT.ACTDispatcherV4(nso);
        }

        private bool IsNotSupportingEasyGoose(IPCMNavigatorStructureObject nso)
        {
            return nso.Kernel.PCMFrameVersion < new Version(4, 8) || new Version(ConPackUtilitiesRIO.GetOrderCodeVersionInfo(nso).IED_Version) < new Version(1, 8);
        }

        private bool IsNotSupportingACT(IPCMNavigatorStructureObject nso)
        {
            return new Version(ConPackUtilitiesRIO.GetOrderCodeVersionInfo(nso).IED_Version) < new Version(1, 6);
        }

        #endregion

        #region LocalizableCategoryAttribute class

        /// <summary>
        /// CategoryAttribute calls GetLocalizedString once, on first access to Category. The
        /// category key is looked up in the shared static resource manager; if it returns null, the
        /// attribute keeps the key itself as the category name.
        /// </summary>
        [AttributeUsage(AttributeTargets.Property)]
        internal class LocalizableCategoryAttribute : CategoryAttribute
        {
            public LocalizableCategoryAttribute(string name) : base(name) { }

            protected override string GetLocalizedString(string val)
            {
                return ObjectTypeRIO.resourceManager.GetString(val);
            }
        }

        #endregion

        #region Delegates

        /// <summary>
        /// A delegate that can be bound to PCMConfigurationWizard.ShowDialog()
        /// to make this method invoke asynchronously.
        /// </summary>
        /// <returns></returns>
        public delegate DialogResult InvokeDelegate();

        #endregion
    }
}
