using System;

using System.Collections;

using System.Collections.Generic;



using System.Linq;


using System.Windows.Forms;

using System.Diagnostics;

using System.Runtime.Remoting;



using System.Drawing.Drawing2D;

using DRAVEVIO.PCM.PCMInterfaces;


using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;




using System.Xml;


using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

using DRAVEVIO.PCM.Utility.Exceptions;

using DRAVEVIO.PCM.Utility.Logging;








namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities

{
    /// <summary>

    /// This class is the controller for ConPackUtilitiesRIO.

    /// </summary>

    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable

    {

        public const string CONNPACK_CURRENT_INTERNAL_VERSION = "1.8";

        private const string AD_FILE_PATH = "RIO01_complete.xml";

        private const string FE00_FILE_PATH = "RIO.xml";

        private const string HWCOMPOSITION_FILE_IN_IED = "HWCompos.xml";

        private const string CONFIG_FILE_IN_IED = "RioConf.xml";

        private const int MAX_GOOSERCV_BIN = 40;

        private const int MAX_GOOSERCV_MV = 20;

        private const string APPLICATION_DESIGNS_PATH = "Application Designs";

        private const string MAGIC_LOGIC_POU_NUMBER = "21aa82fc-e737-4e55-9221-b3abbd8f3659";

        private const string DEFAULT_IED_NAME = "BAY1";

        private const string DEFAULT_IED_NAME1 = "RIO600";

        private const string GUID_STORAGE_PATH = "ACT/TempGuidStorage.xml";

        public const string DEFAULT_ORDERCODE = "---AA-LAG------------------------------";

        public const int ORDER_CODE_LENGTH = 39;

        public const int OLD_ORDER_CODE_LENGTH = 36;

        public const int VER_INFO_LOC = 8;

        public const int OLD_VER_INFO_LOC = 5;

        public const string OLD_VERSION = "A";

        public const int SCDFILEPOS_IN_HWCOMPOSFILE = 0;

        public const int IOPARAMFILEPOS_IN_HWCOMPOSFILE = 1;

        public const string TECH_KEY_DEFAULT = "RIO1";

        public const string EMPTY_COMPOSITION_STRING = "---";

        public const string MacAddress = "MacAddress";

        public const string RIO_CONF = "RIO_CONF";

        public const string EXPORTCONFIGDIRECTORYPROPERTY = "ExportConfigurationDirectoryPath";

        public const string EXPORTCONFIGSTATUAPROPERTY = "ExportConfigurationFilesChecked";

        public const string EXPORTIOPARAMFILE = "IOParams.xml";

        public const string EXPORTRIOACTLAYOUTFILE = "RIO_ACTLayout.xml";

        public const string RioConfigCounterParameter = "RioConfigCounter";

        public const string IoParamCounterParameter = "ParamConfigCounter";

        public const string IedIoParamFileName = "IedIOParams.xml";

        public static OrderNumber OrderNumber;

        private const string SIM8F_LNName = "PWRRDIR";

        private const string sim8F_HWName = "SIM8FGGIO";

        private const string ESLD_NAMESPACE = "http://www.dravevio.com/61850/2003/SCL_SLD";

        private const string XMLNS_NAMESPACE = "http://www.iec.ch/61850/2003/SCL";

        private const string COMMONSA_NAMESPACE = "commonSA.dravevio.com";

        private const string ACT_NAMESPACE = "tACT.dravevio.com";

        private const string EARTHING_SWITCH = "ESSXSWI1";

        private const string CIRCUIT_BREAKER_1 = "CBCSWI1";

        private const string CIRCUIT_BREAKER_2 = "CBCSWI2";

        private const string CIRCUIT_BREAKER_3 = "CBXCBR1";

        private const string CIRCUIT_BREAKER_4 = "CBXCBR2";

        private const string CIRCUIT_BREAKER_5 = "CBCILO1";

        private const string CIRCUIT_BREAKER_6 = "CBCILO2";

        private const string DISCONNECTOR_1 = "DCSXSWI1";

        private const string DISCONNECTOR_2 = "DCSXSWI2";

        private const string DISCONNECTOR_3 = "DCSXSWI3";

        /// <summary>

        /// Connpack event handler

        /// </summary>

        public event ConnPackEventHandler ConnPackEvent;

        /// <summary>

        /// Gets or sets the Import object.

        /// </summary>

        /// <value>The Import object.</value>

        public DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Importer.Import Importer { get; private set; }

        private Hashtable _outputSignalHashTableByOID = new Hashtable();

        private List<string> filesAsInHWComposFile = new List<string>();

        private Version _kernelVersion = null;

        public string IEDusername = FTP_USER_NAME;

        public string IEDpasswd = FTP_PASSWORD;

        private IPCMNavigatorStructureObject iedNso = null;

        public bool isOperationsExist = false;

        private object removeUnPwdObject = new object();

        private List<Guid> ConnectableDisplayNodeSignalIds = null;

        private bool Result = false;

        private List<IDisplayNode> SkippedJunctionPoints = new List<IDisplayNode>();

        private int IedGdeFontIndex = 1002;

        /// <summary>

        /// Initializes a new instance of the ConPackUtilitiesRIO class.By Default filesAsInHWComposFile contains the entries for configuration & parameter.

        /// </summary>

        public ConPackUtilitiesRIO()

        {

            // The trailing spaces are part of the stored entries. This constructor always adds
            // "Configuration " first and "Parameter " second.
            filesAsInHWComposFile.Add("Configuration ");

            filesAsInHWComposFile.Add("Parameter ");

            //initialize the Importer object.

            Importer = new DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Importer.Import();

        }

        /// <summary>

        /// GetDeviceBlockNamesFromtACTPrivate is used to return a list of Logic blocks in the private section of tACT

        /// </summary>

        /// <param name="fileName">tACT file</param>

        /// <returns>list of Block names present in the tACT file</returns>

        public List<string> GetDeviceBlockNamesFromtACTPrivate(string fileName)

        {

            List<string> blockNames = new List<string>();

            XmlNodeList privateNodelist;

            XmlNodeList logicNodeList = null;

            List<string> fblist = new List<string>();

            string query = "//Private[@type = 'tACT']/*";

            //Get a list of nodes in the private section of tACT

            privateNodelist = XMLHandler.GetXPathNodes(fileName, query);

            //Get the logic node list

            foreach (XmlNode privateNode in privateNodelist)

            {

                

                // If several LOGIC nodes exist, only the last one's children are used, because
                // each match replaces logicNodeList.
                if (String.Compare(privateNode.LocalName, "LOGIC", StringComparison.InvariantCultureIgnoreCase) == 0)

                {

                    logicNodeList = privateNode.ChildNodes;

                }

            }

            //Get the call node which gives the device block name

            if (logicNodeList != null)

            {

                foreach (XmlNode logicNode in logicNodeList)

                {

                    

                    // Only CALL children give block names. Each one is read through its Name
                    // attribute, so a CALL without Name throws NullReferenceException.
                    if (String.Compare(logicNode.LocalName, "CALL", StringComparison.InvariantCultureIgnoreCase) == 0)

                    {

                        

                        blockNames.Add(logicNode.Attributes["Name"].Value);

                    }

                }

            }

            // Returns an empty list when the file has no LOGIC section or no CALL entries.
            return blockNames;

        }



        

        

        

        

        /// <summary>
        /// Each key is connected to every entry in its list. Order follows the dictionary's
        /// enumeration.
        /// </summary>
        private void MakeConnections(Dictionary<IConnectableObject, List<IConnectableObject>> connections)

        {

            foreach (IConnectableObject source in connections.Keys)

            {

                foreach (IConnectableObject target in connections[source])

                {

                    // Null sources or targets are skipped silently instead of failing the whole
                    // batch.
                    if (source != null && target != null)

                    {

                        // The source's runtime type name is checked, so any source class named
                        // GooseConnectable is skipped whatever interface it exposes.
                        if (String.Compare(source.GetType().Name, "GooseConnectable", StringComparison.InvariantCultureIgnoreCase) != 0)//no need to connect to goose, we did that when creating the goose rcv object

                        {

                            // Targets whose runtime type is not named Signal are cast to IChannel.
                            // Any other target type throws InvalidCastException.
                            if (String.Compare(target.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)

                            {

                                // Checking IsConnectedTo first keeps a repeated link in the map
                                // from creating a duplicate connection.
                                if (!source.IsConnectedTo(((ISignal)target).ObjectId))

                                {

                                    source.Connect((IConnectableObject)target);

                                }

                            }

                            else

                            {

                                if (!source.IsConnectedTo(((IChannel)target).ObjectId))

                                {

                                    source.Connect((IConnectableObject)target);

                                }

                            }

                        }

                    }

                }

            }

        }



        private IConnectableObject GetMatchingSignal(IFunctionBlock fb, Direction sigDirection, string signalWithoutIO, string signalName)

        {

            string str = ".";

            bool withOutIOName = false;

            // A block type name without a dot is matched through the composed name "<block
            // type>.<instance>.<signal type>" against signalWithoutIO. A dotted block type name is
            // matched on the signal type name alone.
            if (!fb.GetTypeDescriptor().InternalTypeName.Contains(str))

            {

                withOutIOName = true;

            }



            foreach (ISignal sig in fb.GetSignals(sigDirection))

            {

                if (withOutIOName == true) //Fixed for the binary output in 4.6 where signals having no IO in IO file.

                {

                    if (!String.IsNullOrEmpty(sig.GetTypeDescriptor().InternalTypeName))

                    {

                        string inputSignal = sig.GetTypeDescriptor().InternalTypeName;

                        // For example, block type X, instance 2 and signal S compose "X.2.S",
                        // which must equal signalWithoutIO, ignoring case.
                        if (String.Compare(fb.GetTypeDescriptor().InternalTypeName + str + fb.InstanceNumber + str + inputSignal, signalWithoutIO, StringComparison.InvariantCultureIgnoreCase) == 0)

                        {

                            return sig as IConnectableObject;

                        }

                    }

                }

                else

                {

                    if (!String.IsNullOrEmpty(sig.GetTypeDescriptor().InternalTypeName))

                    {

                        if (String.Compare(sig.GetTypeDescriptor().InternalTypeName, signalName, StringComparison.InvariantCultureIgnoreCase) == 0)

                        {

                            return sig as IConnectableObject;

                        }

                    }

                }

            }

            // This second pass runs only when the exact match above found nothing.
            string actSignalName = string.Empty;

            string[] subStrings = null;

            //When binary input is created as 1 instance and tACT has 2 instance(occurrStart and OccurrEnd) then compare signal without last two digits

            foreach (ISignal sig in fb.GetSignals(sigDirection))

            {

                actSignalName = sig.GetTypeDescriptor().InternalTypeName;

                if (!String.IsNullOrEmpty(actSignalName))

                {

                    subStrings = actSignalName.Split(new char[] { '.' });



                    // Three-part names are compared whole against signalName.
                    if (subStrings.Length == 3)//for Eg:OccurrStart                    

                    {

                        if (String.Compare(actSignalName, signalName, StringComparison.InvariantCultureIgnoreCase) == 0)

                        {

                            return sig as IConnectableObject;

                        }

                    }

                    else if (subStrings.Length == 4)//for Eg:OccurrStart1                   

                    {

                        //Join with instanceNumber of the FB if the signal is a SOE signal. - Important Note: need to change if ACT signal format is changed                        

                        if (String.Compare(subStrings[1] + str + fb.InstanceNumber + str + subStrings[3], signalName, StringComparison.InvariantCultureIgnoreCase) == 0)

                        {

                            return sig as IConnectableObject;

                        }

                    }

                }

            }

            // Returns null when no signal matches in either pass, so callers must handle null.
            return null;

        }



        /// <summary>
        /// This overload adds a third pass that uses the renamed slot-specific names from
        /// actualFBSignalInternalNames.
        /// </summary>
        private IConnectableObject GetMatchingSignal(IFunctionBlock fb, Direction sigDirection, string signalWithoutIO, string signalName, Dictionary<string, string> actualFBSignalInternalNames)

        {

            string str = ".";

            bool withOutIOName = false;

            if (!fb.GetTypeDescriptor().InternalTypeName.Contains(str))

            {

                withOutIOName = true;

            }



            foreach (ISignal sig in fb.GetSignals(sigDirection))

            {

                if (withOutIOName == true) //Fixed for the binary output in 4.6 where signals having no IO in IO file.

                {

                    if (!String.IsNullOrEmpty(sig.GetTypeDescriptor().InternalTypeName))

                    {

                        string inputSignal = sig.GetTypeDescriptor().InternalTypeName;

                        if (String.Compare(fb.GetTypeDescriptor().InternalTypeName + str + fb.InstanceNumber + str + inputSignal, signalWithoutIO, StringComparison.InvariantCultureIgnoreCase) == 0)

                        {

                            return sig as IConnectableObject;

                        }

                    }

                }

                else

                {

                    if (!String.IsNullOrEmpty(sig.GetTypeDescriptor().InternalTypeName))

                    {

                        if (String.Compare(sig.GetTypeDescriptor().InternalTypeName, signalName, StringComparison.InvariantCultureIgnoreCase) == 0)

                        {

                            return sig as IConnectableObject;

                        }

                    }

                }

            }

            string actSignalName = string.Empty;

            string[] subStrings = null;

            //When binary input is created as 1 instance and tACT has 2 instance(occurrStart and OccurrEnd) then compare signal without last two digits

            foreach (ISignal sig in fb.GetSignals(sigDirection))

            {

                actSignalName = sig.GetTypeDescriptor().InternalTypeName;

                if (!String.IsNullOrEmpty(actSignalName))

                {

                    subStrings = actSignalName.Split(new char[] { '.' });



                    if (subStrings.Length == 3)//for Eg:OccurrStart                    

                    {

                        if (String.Compare(actSignalName, signalName, StringComparison.InvariantCultureIgnoreCase) == 0)

                        {

                            return sig as IConnectableObject;

                        }

                    }

                    else if (subStrings.Length == 4)//for Eg:OccurrStart1                   

                    {

                        //Join with instanceNumber of the FB if the signal is a SOE signal. - Important Note: need to change if ACT signal format is changed                       

                        if (String.Compare(subStrings[1] + str + subStrings[2] + str + subStrings[3], signalName, StringComparison.InvariantCultureIgnoreCase) == 0)

                        {

                            return sig as IConnectableObject;

                        }

                    }

                }

            }

            actSignalName = string.Empty;

            subStrings = null;

            // The third pass looks each signal's internal name up in the rename map, then applies
            // the same three-part and four-part rules to the mapped name.
            foreach (DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.ISignal sig in fb.GetSignals(sigDirection))

            {

                if (actualFBSignalInternalNames.ContainsKey(sig.GetTypeDescriptor().InternalTypeName))

                {

                    actSignalName = actualFBSignalInternalNames[sig.GetTypeDescriptor().InternalTypeName];

                }

                if (!String.IsNullOrEmpty(actSignalName))

                {

                    subStrings = actSignalName.Split(new char[] { '.' });



                    if (subStrings.Length == 3)//for Eg:OccurrStart                    

                    {

                        if (String.Compare(actSignalName, signalName, StringComparison.InvariantCultureIgnoreCase) == 0)

                        {

                            return sig as IConnectableObject;

                        }

                    }

                    else if (subStrings.Length == 4)//for Eg:OccurrStart1                   

                    {

                        //Join with instanceNumber of the FB if the signal is a SOE signal. - Important Note: need to change if ACT signal format is changed                        

                        if (String.Compare(subStrings[1] + str + subStrings[2] + str + subStrings[3], signalName, StringComparison.InvariantCultureIgnoreCase) == 0)

                        {

                            return sig as IConnectableObject;

                        }

                    }

                }

            }

            // Null means none of the three passes matched.
            return null;

        }



        /// <summary>

        /// This method used to get signalsname which will be changed at runtime related to module position like BIM,BOM,BIG,BOG,BZE,AIM,AOM.

        /// For Eg Before update binary inputs of module 1.3 and after update or from PD the signals are named OccurrStart(1.3).This will be updated at runtime.

        /// taking this into consideration now we need to update the signaiane as well Here example is for binary input so we are filtering based on BIM,BIG,BZE signals

        /// In Case of CDA(BOM,BOG) and Binary Output (BOM,BOG) signal name with or without IO in UDFB changed at runtime so we need to read IO file and pick the signals and map with tACT

        /// each item has its key as internal signal name and value as the signal name with the actual module position.

        ///

        /// This is less efficient.

        ///

        /// </summary>

        public void GetActualFBSignalInternalNames(IPCMNavigatorStructureObject nso, Dictionary<string, IFunctionBlock> fbs, Dictionary<string, string> hwAssociatedFBCollection, ref Dictionary<string, string> actualFBInternalNames)

        {

            // The caller's dictionary is replaced by a new one rather than cleared, so earlier
            // mappings are never carried over.
            actualFBInternalNames = new Dictionary<string, string>();

            Dictionary<string, int> modulePosInformation = new Dictionary<string, int>();

            string internalSignalName = string.Empty;

            string hwName = string.Empty;

            string[] subStrings = null;

            string actSigNumber = string.Empty;

            // Without the property, the position table stays empty and no signal is renamed.
            if (nso.Dso.HasProperty("ModulesPosInformation"))

            {

                modulePosInformation = (Dictionary<string, int>)nso.Dso.GetPropertyValue("ModulesPosInformation");

            }

            foreach (KeyValuePair<string, string> entry in hwAssociatedFBCollection)

            {

                // Hardware that has no recorded position is skipped, so its signals keep their
                // original names.
                if (modulePosInformation.ContainsKey(entry.Value))

                {

                    // The key must exist in fbs, or the indexer throws KeyNotFoundException. Only
                    // output signals are renamed.
                    foreach (ISignal sig in fbs[entry.Key].GetSignals(Direction.OUT))

                    {

                        hwName = string.Empty;

                        internalSignalName = sig.GetTypeDescriptor().InternalTypeName;

                        subStrings = internalSignalName.Split(new char[] { '.' });

                        // The slot number is the module's stored position minus the number of PSM
                        // modules minus one. For example, position 5 with one PSM entry gives 5 -
                        // (1 + 1) = 3.
                        actSigNumber = Convert.ToString(modulePosInformation[entry.Value] - (modulePosInformation.Count(x => x.Key.Contains("PSM")) + 1));

                        // The second-to-last dot-separated part holds the slot number. A "0" there
                        // means the signal is not tied to a slot, and a part that already equals
                        // the computed number needs no rename, so neither case is added.
                        if (!subStrings[subStrings.Length - 2].Equals("0") && !subStrings[subStrings.Length - 2].Equals(actSigNumber))

                        {

                            // The array is changed in place, and the loop below joins it back with
                            // dots. For example, "A.B.1.C" with slot 3 becomes "A.B.3.C".
                            subStrings[subStrings.Length - 2] = actSigNumber;

                            foreach (string subStr in subStrings)

                            {

                                if (string.IsNullOrEmpty(hwName))

                                {

                                    hwName = subStr;

                                }

                                else

                                {

                                    hwName = hwName + "." + subStr;

                                }

                            }

                            // If two signals share an internal name, the first mapping wins and
                            // later ones are dropped instead of throwing.
                            if (!actualFBInternalNames.ContainsKey(internalSignalName))

                            {

                                actualFBInternalNames.Add(internalSignalName, hwName);

                            }

                        }

                    }

                }

            }

        }



        /// <summary>

        /// This method used to get signalsname which will be changed at runtime related to module position like BIM,BOM,BIG,BOG,BZE,AIM,AOM but for selected UDFB FB.

        /// For Eg Before update binary inputs of module 1.3 and after update or from PD the signals are named OccurrStart(1.3).This will be updated at runtime.

        /// taking this into consideration now we need to update the signaiane as well Here example is for binary input so we are filtering based on BIM,BIG,BZE signals

        /// In Case of CDA(BOM,BOG) and Binary Output (BOM,BOG) signal name with or without IO in UDFB changed at runtime so we need to read IO file and pick the signals and map with tACT

        /// each item has its key as internal signal name and value as the signal name with the actual instance number.

        ///

        /// This is less efficient.

        ///

        /// </summary>

        public void GetActualFBSignalInternalNames(IPCMNavigatorStructureObject nso, Dictionary<string, IFunctionBlock> fbs, Dictionary<string, string> hwAssociatedFBCollection, ref Dictionary<string, string> actualFBInternalNames, string targetFBName)

        {

            // As in the other overload, the caller's dictionary is replaced, not merged.
            actualFBInternalNames = new Dictionary<string, string>();

            Dictionary<string, int> modulePosInformation = new Dictionary<string, int>();

            string internalSignalName = string.Empty;

            string hwName = string.Empty;

            string[] subStrings = null;

            string actSigNumber = string.Empty;

            if (nso.Dso.HasProperty("ModulesPosInformation"))

            {

                modulePosInformation = (Dictionary<string, int>)nso.Dso.GetPropertyValue("ModulesPosInformation");

            }

            foreach (KeyValuePair<string, string> entry in hwAssociatedFBCollection)

            {

                // Only the entry whose key equals targetFBName is processed. The comparison is
                // ordinal and case-sensitive.
                if (entry.Key.Equals(targetFBName))

                {

                    if (modulePosInformation.ContainsKey(entry.Value))

                    {

                        foreach (ISignal sig in fbs[entry.Key].GetSignals(Direction.OUT))

                        {

                            hwName = string.Empty;

                            internalSignalName = sig.GetTypeDescriptor().InternalTypeName;

                            subStrings = internalSignalName.Split(new char[] { '.' });

                            // This overload takes the slot part from the instance number parsed
                            // from the target block's name, not from the module position table.
                            actSigNumber = GetFbInstNo(targetFBName).ToString();

                            if (!subStrings[subStrings.Length - 2].Equals("0") && !subStrings[subStrings.Length - 2].Equals(actSigNumber))

                            {

                                subStrings[subStrings.Length - 2] = actSigNumber;

                                foreach (string subStr in subStrings)

                                {

                                    if (string.IsNullOrEmpty(hwName))

                                    {

                                        hwName = subStr;

                                    }

                                    else

                                    {

                                        hwName = hwName + "." + subStr;

                                    }

                                }

                                if (!actualFBInternalNames.ContainsKey(internalSignalName))

                                {

                                    actualFBInternalNames.Add(internalSignalName, hwName);

                                }

                            }

                        }

                    }

                }

            }

        }



        public List<string> GetFunctionsWithout61850Profile(string typeDataFile)

        {

            XmlDocument doc = new XmlDocument();

            List<string> functionWithout61850Profile = new List<string>();

            try

            {

                doc.Load(typeDataFile);

                functionWithout61850Profile = GetFunctionsWithout61850Profile(doc);

            }

            catch

            {

                PCMToolMessage message = new PCMToolMessage("Error occurred while fetching functions having no 61850 profile", Category.Error);

                // A bare throw rethrows the exception with its original stack trace.
                throw;

            }



            return functionWithout61850Profile;



        }



        public List<string> GetFunctionsWithout61850Profile(XmlDocument xdoc)

        {

            List<string> functionsWithoutProfile = new List<string>();

            string query = "//Private[@type = 'tACT']/*";

            XmlNodeList tACTFunctionsList = XMLHandler.GetXPathNodes(xdoc, query);

            string functionName = string.Empty;

            foreach(XmlNode function in tACTFunctionsList)

            {

                // Entries without a Name attribute are ignored, not reported.
                if (function.Attributes["Name"] == null)

                    continue;

                functionName = function.Attributes["Name"].Value;

                // A missing FD attribute and an empty one are treated the same, as having no 61850
                // profile.
                if ((function.Attributes["FD"] == null) || String.IsNullOrEmpty(function.Attributes["FD"].Value))

                {

                    // Names are kept once each, in first-seen order.
                    if (!functionsWithoutProfile.Contains(functionName))

                        functionsWithoutProfile.Add(functionName);

                }

            }

            return functionsWithoutProfile;

        }

        

        

        /// <summary>

        /// ReadConfigurationFromtACTToCDS read the tACT configuration from the Type Data file and populate the CDS.

        /// </summary>

        /// <param name="nso">Reference To the IED</param>

        /// <param name="housingName">Housing name </param>

        public bool ReadConfigurationFromtACTToCDS(IPCMNavigatorStructureObject nso, string housingName, string fileLocation, IApplication targetApp)

        {

            IIED iedObject;

            IApplication app;

            List<string> deviceBlockNames = new List<string>();//contains device block names , function names like 86-1, ioconf...

            List<string> deviceBlockNamesWODefInstance = new List<string>();//contains IED standard functions which are not returned by tACT - example ioconf

            List<ExtRefObject> RefObjectInfo = new List<ExtRefObject>();

            Dictionary<string, IFunctionBlock> validFBList = new Dictionary<string, IFunctionBlock>();//contains functionblock list which are part of the FBSimAssociate.dat

            Dictionary<string, IFunctionBlock> allFBsFromApp = new Dictionary<string, IFunctionBlock>();//contains all function blocks which are part of the application

            Dictionary<string, IHardwareModule> hwModules = new Dictionary<string, IHardwareModule>();

            Dictionary<string, List<string>> actLinks = new Dictionary<string, List<string>>();

            List<string> GplIgnore = new List<string>(); //These functions do not have tACT mapping 

            Dictionary<string, string> actualFBSignalInternalNames = new Dictionary<string, string>();

            bool flag = false;

            _kernelVersion = nso.Kernel.PCMFrameVersion;

            try

            {

                // iedNso is set only on the first call. Later calls with another nso keep the
                // first one.
                if (iedNso == null)

                    iedNso = nso;

                // Block names come from the configuration file at fileLocation, but the profile
                // check below reads the AD file path of nso.
                deviceBlockNames = GetDeviceBlockNamesFromtACTPrivate(fileLocation);

                // The list is passed by ref, so related LNs added here are included when hardware
                // modules and functions are created.
                AddRelatedLNsToFBList(nso, ref deviceBlockNames);

                // Hardware modules are created before functions, and iedObject.Housing is read
                // after both are created.
                iedObject = CreateHWModules(nso, deviceBlockNames, housingName, "Large");

                GplIgnore = GetFunctionsWithout61850Profile(GetADFilePath(nso));

                app = CreateFunctions(nso, deviceBlockNames, housingName, targetApp, fileLocation);

                if (app == null)

                {

                    PCMToolMessage message = new PCMToolMessage("Application Object not created correctly", Category.Error);

                    // A null application stops the import here, before any links are read or
                    // connected.
                    throw new Exception();

                }

                GetFBsFromApplication(app, ref allFBsFromApp, false);
               
                // Composite blocks are loaded only when nso supports them. The cast may give null
                // when app does not implement IApplication_v2.
                if (IsCFBSupported(nso))

                {

                    GetCFBsFromFile(app as IApplication_v2, fileLocation);

                }

                hwModules = GetHWsFromHousing(iedObject.Housing);

                // Functions listed in GplIgnore are passed on, so their links can be left out of
                // the link map and the connections.
                actLinks = GetACTLinksFromtACTPrivate(nso, fileLocation, GplIgnore);

                // The returned flag is the only success result. Any exception is logged and
                // rethrown, so false never stands for a caught failure.
                flag = CreateConnectionsWithTACT(nso, actLinks, allFBsFromApp, hwModules, GplIgnore);

            }

            catch (Exception ex)

            {

                PCMToolMessage message = new PCMToolMessage("Error occured while reading configuration from tACT. " + ex.Message, Category.Error);

                throw;

            }

            return flag;

        }

    }

}
