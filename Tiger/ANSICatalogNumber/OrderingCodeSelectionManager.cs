using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using System.IO;
using System.IO.Compression;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Globalization;

namespace DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber
{
    /// <summary>
    /// OrderingCodeSelectionManager is the interface to the ANSI Catalog Number selection using ordering codes.
    /// This class may be used both with DRAVEVIO IEDManager and with other tools running on DRAVEVIO 670 series products.
    /// </summary>
    /// <remarks>
    /// Dependencies: There are runtime dependencies to files on the file system, but also on other DRAVEVIO products.
    /// 1) The ANSI Order Number configuration file must be located in the same directory as the dll,
    ///    or in C:\ANSIOrderNumberConfiguration.dat or in C:\ANSIOrderNumberConfiguration.xml
    /// 2) Since this class is also used from IEDManager, it will require a version of the IEDManager to support the LoadAllLogicalNodes option   
    /// </remarks>
    public class OrderingCodeSelectionManager:IDisposable
    {

        /// <summary>
        /// Notifies if the class is instantiated in OfflineMode
        /// Some customers want to utilize the IED Manager, without actually having a connection to a device.
        /// </summary>
        private bool m_bOfflineMode = false;

        
        private RelayType m_selectedRelayType=null;


        /// <summary>
        /// The name of the root element for the configuration file
        /// </summary>
        private const string CONFIGURATIONFILEROOTELEMENT = "Items";
        /// <summary>
        /// The configuration element for a specific ied type
        /// </summary>
        private const string CONFIGURATIONFILEPRODUCTELEMENT = "Relay";


        private OrderingCodeManager m_orderingCodeManager;
        private OptionManager m_optionManager;
        private Dictionary<string, RelayType> m_relayDictionary = new Dictionary<string, RelayType>();

        private CatalogNumberTextFormatter m_formatter = new CatalogNumberTextFormatter();
        private ANSIFunctionFactory m_ANSIFunctionFactory=null;


        private const string ANSICATALOGNUMBERCONFIGURATIONFILENAME = "ANSIOrderNumberConfiguration";
        private const string ANSICATALOGNUMBERCONFIGURATIONBINFILENAME = "ANSIOrderNumberConfiguration.dat";
        private const string ANSICATALOGNUMBERCONFIGURATIONXMLFILENAME = "ANSIOrderNumberConfiguration.xml";

        private const int MINDROPDOWNCOLUMNWIDTH = 128;
        private const string FAILEDTOLOADCONFIGURATIONFILE = "FailedToLoadConfigurationFile";

        
        private string m_sLastGeneratedCatalogNumber=string.Empty;

        private static string m_sAssemblyPath = null;

        private bool m_bLoadAllLogicalNodes = false;

        private bool m_bMultipleSCLFiles= true;

        private bool m_bDisplayUnavailableOptionsInMessageBox = false;

        private const int MAXCOMPRESSIONRATIO = 10;


        private const string ITEMSEPERATOR = "      -    ";

        /// <summary>
        /// Constructor for OrderingCodeSelectionManager
        /// </summary>
        /// <param name="p_resourceDictionary">Strings for messages used within the implementation.
        /// The dictionary should contain {string,string} pairs with the following keys (the values are example strings for english):
        /// PackageNameNot8Chars = "ANSI package name must be 8 chars",
        /// PackageNameNot4Chars = "ANSI package name must be 4 chars",
        /// InvalidCharInPackageName = "ANSI package name contains invalid character: {0}",
        /// PackageNotAvailableForFunctionBlock = "The selected function block is not available in the selected ANSI package",
        /// FunctionNotAvailableForFunctionBlock = "The selected ANSI function is not available in the selected function block",
        /// NoPackageAvailableForRelay = "No ANSI Package Name is available for {0}{1}",
        /// NoFunctionBlocksAvailableForRelay = "No Function Blocks are available for {0}{1}",
        /// NoLinesAvailableForRelay = "No Lines are available for {0}{1}",
        /// NoMemoryAvailableForRelay = "No Memory Options are available for {0}{1}",
        /// NotImplementedParameter = "Not Implemented Parameter",
        /// NotImplementedText = "Not Implemented Text",
        /// LineItemsMustMatch = "Both protection lines must be of the same item type (A-Item or B-Item)",
        /// NoStandardHardwareAvailable = "No standard hardware available",
        /// ItemsNotMatchingPackage = {"The following item(s) does not exist in this ANSI Package { 0 }" },
        /// ItemFunctionsCantBeChanged = "Functions in this item can be changed only after selecting the ANSI Package name (last character)",
        /// NotTheFirstItemInNotAvaialableFunctionsMessageBox.="The below listed {0} item(s) use unavailable functions:",
        /// NotTheFirstItemInNotMatchingPackageMessageBox.="The below listed {0} item(s) are not matching the selected package:",
        /// NotTheFirstItemInNotTheSelectedCatalogNumberBox.= "The below listed {0} item(s) does not match the selected Catalog Number",
        /// NotTheFirstItemInCommonListBox.= "The below listed {0} item(s):",
        /// NoteThatTheFollowingItemContains = "contains functions that are not available in the selected ANSI package" 
        /// Example: for RET630: NotTheFirstItemInNotTheSelectedCatalogNumberBox.="The below listed {0} item(s) does not match the selected Catalog Number:"
        /// ConfigurationFileNotFound = "ANSI catalog number configuration file not found!",
        /// IncorrectlyFormattedLineInConfigurationFile = "Configuration file contains incorrectly defined text element in {0}: {1}",
        /// ExpectedAttributeValueInConfigurationFile = "Configuration file contains incorrectly defined attribute in {0}: {1}",
        /// ExpectedElementNameInConfigurationFile = "Configuration file contains incorrectly defined element name: {0}",
        /// UnrecognisedValueInConfigurationFile = "Configuration file contains unrecognized {0} in {1}: {2}",
        /// UnrecognisedCalledFunctionInConfigurationFile = "Configuration file contains unrecognized function called in {0} {1}"
        /// OutOfBoundsValue= "Configuration file contains values with unrecognized out of bounds index in element {0}: {1}"
        /// MissingElement = "Configuration file contains missing Element in {0}: {1}"
        /// UnrecognisedElement = "Element {0} is not recognized in configuration file at line in {0}: {1}"
        ///</param>
        /// <param name="p_iedType">The 670-IED-type to support. Examples of permitted values= 'RET630', 'REF630'. Note that this prevents that items for one type can be copy-pasted to another</param>
        /// <param name="p_orderingCodeManager">The GUI input and output component for ordering code presentation</param>
        /// <param name="p_optionManager">the Option Manager that handles the ANSI Package Name and other control elements for ANSI Ordering Code Generation</param>
        public OrderingCodeSelectionManager(string p_iedType, OrderingCodeManager p_orderingCodeManager, OptionManager p_optionManager, Dictionary<string, object> p_resourceDictionary)
        {
            // The resource dictionary is stored on a static member, so it is shared by every
            // instance in the process; Dispose clears it again, which also affects any other live
            // instance.
            RelayTypeField.ResourceDictionary = p_resourceDictionary;
            this.m_orderingCodeManager = p_orderingCodeManager;
            this.m_optionManager = p_optionManager;

            // Loading must come first: the relay dictionary, the option flags and the color table
            // are all filled here, and the constructor throws ANSICatalogNumberException if the
            // file cannot be found, read or parsed.
            LoadConfigurationXmlFile(p_resourceDictionary, p_iedType);

            // Both managers receive the same list object, so they see the same RelayType
            // instances; RelayList may only be set once per manager.
            List<RelayType> relayList = new List<RelayType>(m_relayDictionary.Values);
            m_orderingCodeManager.RelayList = relayList;
            m_optionManager.RelayList = relayList;
            // Defaults are applied before the change handlers are attached, so selecting the first
            // relay here raises no ordering-code events back into this class.
            InitializeDefaultConfiguration();

            // This flag comes from the configuration file, so it is only valid after loading.
            m_optionManager.DisplayUnavailableOptionsInMessageBox = m_bDisplayUnavailableOptionsInMessageBox;

            // Each handler copies the relay from the manager that raised the change into the other
            // one, keeping typed entry and option selection in step.
            m_orderingCodeManager.OrderingCodeChangedEvent += new OrderingCodeManager.OrderingCodeChanged(DirectEntryOrderingCodeChangedEventHandler);
            m_optionManager.OrderingCodeChangedEvent += new OptionManager.OrderingCodeChanged(ComboBoxOrderingCodeChangedEventHandler);

        }

        public static string AssemblyPath
        {
            get 
            {
                // A path set explicitly wins; a null or empty value falls back to the directory of
                // the executing assembly.
                string sPath = m_sAssemblyPath;
                if (string.IsNullOrEmpty(sPath))
                {
                    sPath= Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                }
                return sPath;
            }
            set {m_sAssemblyPath = value; }
        }


        /// <summary>
        /// This flag is obsolete.
        /// Set this property to true if the order number field and option fields are to be made read-only
        /// </summary>
        public bool ReadOnly
        {
            // Reads the same field as OfflineMode, so the two properties always report the same
            // value.
            get
            {
                return m_bOfflineMode;
            }
            set
            {
                // Unlike OfflineMode, this sets ReadOnly on the option manager rather than its
                // Offline flag.
                m_bOfflineMode = value;
                m_orderingCodeManager.ReadOnly = value;
                m_optionManager.ReadOnly = value;
            }
        }


        /// <summary>
        /// Property for offline mode to avoid database connections.
        /// </summary>
        public bool OfflineMode
        {
            get { return m_bOfflineMode; }
            set
            {
                m_bOfflineMode = value; 
                m_orderingCodeManager.ReadOnly = value;
                m_optionManager.Offline = value;
            }
        }

        /// <summary>
        /// This function must be called when the GUI has selected that page
        /// </summary>
        public void WizardPageEntered()
        {
            m_optionManager.WizardPageEntered();
        }

        /// <summary>
        /// This function must be called when the GUI is leaving the OrderingCodeSelectionPage
        /// </summary>
        public void WizardPageExited()
        {
        }

        /// <summary>
        /// Use this if the ANSI order number shall be used to decide which logical nodes shall be enabled in PCM600.
        /// This option is also configurable via the option manager
        /// </summary>
        public bool LoadAllLogicalNodes
        {
            get { return m_bLoadAllLogicalNodes; }
        }

        /// <summary>
        /// gets the currently generated ANSI order number.
        /// returns null if no correct order number has been generated yet.
        /// </summary>
        public string OrderingCode
        {
            get
            {
                string sCatalogNumber=null;
                if(m_selectedRelayType!=null)
                {
                    sCatalogNumber=m_selectedRelayType.CatalogNumber;
                }
                return sCatalogNumber;
            }
            set
            {
                // Only the relay prefix is matched here; the number is not validated, and an
                // unmatched value leaves the current selection unchanged.
                RelayType relayType = FindMatchForCatalogNumber(value);
                if (relayType != null)
                {
                    relayType.CatalogNumber = value;
                    m_selectedRelayType = relayType;
                }
            }
        }

        /// <summary>
        /// Method used for testing if an Ordering code is valid for one of the available IED products
        /// </summary>
        /// <param name="p_sOrderingCode">the ordering code to test</param>
        /// <returns>true if the optering code can be recognized for at least one of the products</returns>
        public bool IsOrderingCodeValid(string p_sOrderingCode)
        {
            bool bValid=false;
            // Two steps: find the relay whose basic type matches, then run that relay's full
            // validation. Null or unmatched input returns false.
            RelayType matchingRelayType=FindMatchForCatalogNumber(p_sOrderingCode);
            if(matchingRelayType!=null)
            {
                // A fresh formatter is used so that validating does not touch the formatter held
                // by this instance.
                if(matchingRelayType.ValidateCatalogNumber(p_sOrderingCode,new CatalogNumberTextFormatter())==ValidationState.Valid)
                {
                    bValid=true;
                }
            }
            return bValid;
        }

        /// <summary>
        /// Retrieves the selected relay type, that is the product that is either identified from an ordering code,
        /// or selected using the package and functions selection
        /// </summary>
        public RelayType SelectedRelay
        {
            get { return m_selectedRelayType; }
        }

        /// <summary>
        /// Cleans up internal data structures. The life-time of an instance of this class should not cover several instances of IED Manager,
        /// hence every IED Manager instance should construct a OrderingCodeSelectionManager object and disposes it before returning.
        /// However this may not always be the case, and hence it is best to implement this interface and use using-blocks when calling OrderingCodeSelectionManager
        /// </summary>
        public void Dispose()
        {
            RelayTypeField.ResourceDictionary=null;
        }

        private void RemoveUnusedFiles(List<string> p_possibleFileList)
        {
            RelayType selectedRelay = SelectedRelay;
            if (selectedRelay != null)
            {
                // A file is dropped if any used function is not found in it, so the remaining
                // files contain every used function.
                List<ANSIFunction> selectedFunctions = selectedRelay.CompleteFunctionList;
                List<string> filesToRemove = new List<string>();
                foreach (ANSIFunction function in selectedFunctions)
                {
                    foreach (string filename in p_possibleFileList)
                    {
                        // filesToRemove is filled first and applied afterwards, because removing
                        // from p_possibleFileList while iterating it would break the enumeration.
                        if (function.Used == true && function.IsFoundInFile(filename) == false && filesToRemove.Contains(filename)==false)
                        {
                            filesToRemove.Add(filename);
                        }
                    }
                }
                foreach (string filename in filesToRemove)
                {
                    p_possibleFileList.Remove(filename);
                }
            }
        }


        private List<string> CreateListOfFilesForAllSelectedFunctions()
        {
            // Collects the distinct file names of used functions, in first-seen order; this order
            // decides which file wins later.
            List<string> funtionSpecificFileNameList= new List<string>();
            RelayType selectedRelay = SelectedRelay;
            if (selectedRelay != null)
            {
                List<ANSIFunction> selectedFunctions = selectedRelay.CompleteFunctionList;
                foreach (ANSIFunction function in selectedFunctions)
                {
                    if (function.Used == true)
                    {
                        foreach (string fileNameInFunction in function.FileNames)
                        {
                            if (funtionSpecificFileNameList.Contains(fileNameInFunction) == false)
                            {
                                funtionSpecificFileNameList.Add(fileNameInFunction);
                            }
                        }
                    }
                }
            }
            return funtionSpecificFileNameList;
        }

        public string SelectedConfigurationFile
        {
            get
            {
                string selectedFileName=null;
                // When the file's SCLFile option is not "MULTIPLE", this always returns null.
                if (m_bMultipleSCLFiles)
                {
                    List<string> allSclTemplateFileNames = CreateListOfFilesForAllSelectedFunctions();
                    if (allSclTemplateFileNames.Count > 0)
                    {
                        RemoveUnusedFiles(allSclTemplateFileNames);
                        // Several candidates remain: they are listed to the user and the first one
                        // is returned anyway.
                        if (allSclTemplateFileNames.Count > 1)
                        {
                            StringBuilder stringBuilderOfFiles = new StringBuilder();
                            foreach (string filename in allSclTemplateFileNames)
                            {
                                stringBuilderOfFiles.AppendLine(filename);
                            }
                            MessageBox.Show(stringBuilderOfFiles.ToString(), "Multiple File Matches");
                        }
                        // RemoveUnusedFiles can empty the list, so this is checked again; then the
                        // result is null.
                        if (allSclTemplateFileNames.Count > 0)
                        {
                            selectedFileName = allSclTemplateFileNames[0];
                        }
                    }
                }
                return selectedFileName;
            }
        }


        /// <summary>
        /// Will select the relay out of the selectable relays where the beginning of the catalog code matches the 
        /// </summary>
        /// <param name="p_sCatalogNumber"></param>
        /// <returns></returns>
        private RelayType FindMatchForCatalogNumber(string p_sCatalogNumber)
        {
            RelayType selectedRelayType = null;
            // Dictionary enumeration order decides which relay wins if more than one matches; the
            // first match is returned and null if none.
            foreach (RelayType relayType in m_relayDictionary.Values)
            {
                if (relayType.IsMatchOfBasicRelayType(p_sCatalogNumber))
                {
                    selectedRelayType = relayType;
                    break;
                }
            }
            return selectedRelayType;
        }


        private void DirectEntryOrderingCodeChangedEventHandler(string p_sOrderingCode)
        {
            // The order matters: the option manager takes the relay first, then the selection
            // follows.
            m_optionManager.Relay = m_orderingCodeManager.Relay;
            m_selectedRelayType = m_orderingCodeManager.Relay;
        }
        private void ComboBoxOrderingCodeChangedEventHandler(string p_sOrderingCode)
        {
            m_orderingCodeManager.Relay=m_optionManager.Relay;
            m_selectedRelayType = m_optionManager.Relay;
        }

        private void LoadConfigurationXmlFile(Dictionary<string,object> p_resourceDictionary, string p_iedType)
        {
            XmlDocument xmlDocument=null;
            try
            {
                xmlDocument = new XmlDocument();
                // A null resolver stops the document from fetching external DTDs or entities.
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml(GetConfigurationFileXmlText(p_resourceDictionary));

                // Trace.Assert stays active in release builds, so a wrong root element is reported
                // even outside debug.
                Trace.Assert(xmlDocument.DocumentElement.Name == CONFIGURATIONFILEROOTELEMENT);

                // Filtering by IED type must come before relays are built, so only relays for this
                // type reach the dictionary.
                RemoveUnusedIedTypes(xmlDocument, p_iedType);
                ConfigureOptions(xmlDocument);

                // Colors must be loaded before relays are built, in case building a relay asks for
                // colors.
                ColorFactory.GetInstance().LoadColorTable(xmlDocument);
                m_formatter.LoadUserDefinedAppearances();
                m_ANSIFunctionFactory = new ANSIFunctionFactory(xmlDocument.DocumentElement, p_resourceDictionary);
                // A static member is set here, so the last instance constructed decides the
                // factory shared by every CatalogNumberOption.
                CatalogNumberOptionFactory.FunctionFactory = m_ANSIFunctionFactory;
                foreach (XmlNode xmlNode in xmlDocument.DocumentElement.ChildNodes)
                {
                    if (xmlNode is XmlElement)
                    {
                        XmlElement xmlElement = xmlNode as XmlElement;
                        if (xmlElement.Name == CONFIGURATIONFILEPRODUCTELEMENT)
                        {
                            RelayType relayType = new RelayType(xmlElement, m_ANSIFunctionFactory, p_resourceDictionary);
                            // Add throws on a duplicate relay name, which the catch below turns
                            // into a load failure.
                            m_relayDictionary.Add(relayType.Name, relayType);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                string sErrorMessage="An exception occured when loading the ANSI catalog number wizard page";
                if (p_resourceDictionary != null)
                {
                    if (p_resourceDictionary.ContainsKey(FAILEDTOLOADCONFIGURATIONFILE))
                    {
                        sErrorMessage = p_resourceDictionary[FAILEDTOLOADCONFIGURATIONFILE].ToString();
                    }
                }
                // Every failure, including file-not-found, is wrapped in the same exception type;
                // the original message is appended in parentheses.
                throw new ANSICatalogNumberException(sErrorMessage+" (" +ex.Message+")");
            }
        }

        /// <summary>
        /// Removes all other IEDs accept the accused one
        /// 
        /// from   : basic_catalog_number
        /// to     : xpath=/Items/Options/Option[@id='BasicCatalogNumber']/(Element/Value)[@id]
        /// etc.
        /// 
        /// from: <Value id="A1RET6600000XANP1NDFAHBAA00HBAAAAAAAHAAAAA30000700000"/>
        /// to  : <Value id="A1"/>
        /// </summary>
        /// <param name="p_xmlDocument"></param>
        /// <param name="p_iedType"></param>
        private void RemoveUnusedIedTypes(XmlDocument p_xmlDocument, string p_iedType)
        {
            Debug.Assert(p_iedType.Length >= 3, "Unexpected string for IED type (length too short)");
            Debug.Assert(p_iedType.StartsWith("RE"), "Unexpected string for IED type (expected to start with 'RE')");

            // The kept suffix is "A" plus the third character of the IED type; for "RET630" that
            // gives "AT".
            string suffixToKeep = string.Format("A{0}", p_iedType[2]);
            string lenght = suffixToKeep.Length.ToString();
            // XPath 1.0 has no ends-with, so the last N characters are compared using substring.
            // With the suffix "AT", N is 2, so a relay id such as "xxAT" is kept and all others
            // are removed.
            XmlNodeList xmlNodes = p_xmlDocument.SelectNodes("Items/Relay[substring(@id, string-length(@id)+1-" + lenght + ") != '" + suffixToKeep + "']");

            List<XmlNode> nodesToRemove = new List<XmlNode>();
            foreach (XmlNode node in xmlNodes)
            {
                nodesToRemove.Add(node);
            }
            foreach (XmlNode node in nodesToRemove)
            {
                // The matches are copied into a list first, so removing nodes while iterating it is allowed.
                node.ParentNode.RemoveChild(node);
            }
        }


        private void ConfigureOptions(XmlDocument p_xmlDocument)
        {
            XmlNodeList xmlList = p_xmlDocument.SelectNodes("Items/Options/Option");

            foreach (XmlElement element in xmlList)
            {
                // GetAttribute returns an empty string, never null, so a missing name falls
                // through the switch unchanged.
                string sOptionId = element.GetAttribute("name");
                if(sOptionId!=null)
                { 
                    switch (sOptionId)
                    {
                        case "OptionColorMode":
                            string[] optionColorModes = Enum.GetNames(typeof(ColorFactory.OptionColorModes));
                            string sOptionColorMode = element.InnerText;
                            foreach(string optionColorMode in optionColorModes)
                            {
                                // Only exact, case-sensitive enum names are accepted; any other
                                // value leaves the current color mode.
                                if(optionColorMode==sOptionColorMode)
                                {
                                    ColorFactory colorFactory = ColorFactory.GetInstance();
                                    colorFactory.OptioinColorMode = (ColorFactory.OptionColorModes)Enum.Parse(typeof(ColorFactory.OptionColorModes), sOptionColorMode);
                                }
                            }
                            break;
                        case "LoadAllLogicalNodes":
                            // Any value except "false", in any case, turns this on, including an
                            // empty value.
                            m_bLoadAllLogicalNodes = (element.InnerText.ToUpper(CultureInfo.InvariantCulture) != "FALSE");
                            break;
                        case "SCLFile":
                            // Only "multiple", in any case, enables multiple files; any other
                            // value disables file selection.
                            m_bMultipleSCLFiles = (element.InnerText.ToUpper(CultureInfo.InvariantCulture) == "MULTIPLE");
                            break;
                        case "DisplayUnavailableOptionsInMessageBox":
                            m_bDisplayUnavailableOptionsInMessageBox = (element.InnerText.ToUpper(CultureInfo.InvariantCulture) != "FALSE");
                            break;
                    }
                }
            }
        }


        private string GetConfigurationFileXmlText(Dictionary<string, object> p_resourceDictionary)
        {
            string sPathToXmlFile = GetFullNameOfConfigurationXmlFile(p_resourceDictionary);
            FileStream fileStream = null;
            DeflateStream decompressionStream=null;
            string sConfigurationXmlText = string.Empty;
            try
            {
                fileStream = new FileStream(sPathToXmlFile, FileMode.Open, FileAccess.Read);
                // Any extension other than .xml is treated as raw deflate data.
                if (Path.GetExtension(sPathToXmlFile).ToUpper(CultureInfo.InvariantCulture) != ".XML")
                {
                    byte[] zippedXmlBuffer = new byte[fileStream.Length];
                    if (fileStream.Read(zippedXmlBuffer, 0, zippedXmlBuffer.Length) != zippedXmlBuffer.Length)
                    {
                        string sMessage = "Unable to read configuration file";
                        if (p_resourceDictionary != null)
                        {
                            string resourceKey = "UnableToReadConfigurationFile";
                            if (p_resourceDictionary.ContainsKey(resourceKey))
                            {
                                sMessage = p_resourceDictionary[resourceKey].ToString();
                            }
                        }
                        throw new ApplicationException(sMessage);
                    }
                    MemoryStream storageStream = new MemoryStream(zippedXmlBuffer);
                    decompressionStream = new DeflateStream(storageStream, CompressionMode.Decompress);
                    // The read buffer is 10 times the compressed size, and reading repeats until
                    // the decompressed data is exhausted.
                    byte[] temp = new byte[zippedXmlBuffer.Length * MAXCOMPRESSIONRATIO];
                    MemoryStream resultStream = new MemoryStream();
                    int decodedBytes;
                    while ((decodedBytes = decompressionStream.Read(temp, 0, temp.Length)) > 0)
                    {
                        // Only the bytes actually decoded are kept.
                        resultStream.Write(temp, 0, decodedBytes);
                    }
                    resultStream.Position = 0;
                    StreamReader streamReader = new StreamReader(resultStream);
                    sConfigurationXmlText = streamReader.ReadToEnd();
                }
                else
                {
                    StreamReader streamReader = new StreamReader(fileStream);
                    sConfigurationXmlText = streamReader.ReadToEnd();

                }
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
                if (decompressionStream != null)
                {
                    decompressionStream.Close();
                }
            }
            return sConfigurationXmlText;
        }

        private string GetFullNameOfConfigurationXmlFile(Dictionary<string, object> p_resourceDictionary)
        {
            // Search order: the root of drive C, .dat before .xml, then the assembly folder in the
            // same order. The first file found wins.
            string sPathToXmlFile = "C:\\"+ANSICATALOGNUMBERCONFIGURATIONBINFILENAME;
            if (File.Exists(sPathToXmlFile) == false)
            {
                sPathToXmlFile = "C:\\" + ANSICATALOGNUMBERCONFIGURATIONXMLFILENAME;
                if (File.Exists(sPathToXmlFile) == false)
                {
                    sPathToXmlFile = Path.Combine(AssemblyPath,ANSICATALOGNUMBERCONFIGURATIONBINFILENAME);
                    if (File.Exists(sPathToXmlFile) == false)
                    {
                        sPathToXmlFile = Path.Combine(AssemblyPath, ANSICATALOGNUMBERCONFIGURATIONXMLFILENAME);
                        if (File.Exists(sPathToXmlFile) == false)
                        {
                            string sErrorMessage = "ANSI catalog number configuration file not found!";
                            if (p_resourceDictionary != null)
                            {
                                string sResourceKey = "ConfigurationFileNotFound";
                                if (p_resourceDictionary.ContainsKey(sResourceKey))
                                {
                                    sErrorMessage = p_resourceDictionary[sResourceKey].ToString();
                                }
                            }
                            throw new ApplicationException(sErrorMessage);
                        }
                    }
                }
            }
            return sPathToXmlFile;
        }


        private void InitializeDefaultConfiguration()
        {
            foreach(RelayType relayType in m_relayDictionary.Values)
            {
                SetDefaultOptionsInRelay(relayType);
            }
            //the first relay in the dictionary shall be selected by default
            Dictionary<string, RelayType>.Enumerator enumerator = m_relayDictionary.GetEnumerator();
            // With no relays loaded, nothing is selected and SelectedRelay stays null.
            if (enumerator.MoveNext())
            {
                m_selectedRelayType = enumerator.Current.Value;
                m_orderingCodeManager.Relay = m_selectedRelayType;
                m_optionManager.Relay = m_selectedRelayType;
            }
        }

        private void SetDefaultOptionsInRelay(RelayType p_relayType)
        {
            if (p_relayType != null)
            {
                foreach (CatalogNumberOption option in p_relayType.Options)
                {
                    // Options that already hold a selection keep it; options without codes stay
                    // null.
                    if (option.SelectedOptionCode == null && option.OptionCodes.Count > 0)
                    {
                        option.SelectedOptionCode = option.OptionCodes[0];
                    }
                }
            }
        }
    }




    /// <summary>
    /// Process-wide singleton that holds the color table, the shading cycle and the rich text
    /// appearance colors, all reset on every load.
    /// </summary>
    sealed class ColorFactory
    {
        private const string COLORATTRIBUTE = "color";
        private const string IDATTRIBUTE = "id";
        private const string OPTIONGROUPSHADDINGCOLORATTRIBUTE = "option_shading";
        private const string RICHTEXTAPPEARANCEFOREGROUNDATTRIBUTE = "rich_text_foreground";
        private const string RICHTEXTAPPEARANCEBACKGROUNDATTRIBUTE = "rich_text_background";

        /// <summary>
        /// This enum is used to decide how the option-shading will be handled
        /// </summary>
        public enum OptionColorModes
        {
            Automatic,
            Manual,
            AutomaticWithManualOverride,
        }

        private enum ColorType
        {
            Unknown,
            RGB,
            NamedColor,
            KnownColor,
            ColorTableId,
        }

        private static ColorFactory m_colorFactoryInstance = new ColorFactory();
        private Dictionary<string, Color> m_colorTableDictionary = new Dictionary<string, Color>();
        private Color[] m_shadingColorArray = null;
        private int m_nColorIndex = 0;
        private OptionColorModes m_eOptionColorMode = OptionColorModes.AutomaticWithManualOverride;

        private Dictionary<string,Color> m_richTextForegroundDictionary=new Dictionary<string,Color>();
        private Dictionary<string,Color> m_richTextBackgroundDictionary=new Dictionary<string,Color>();     

        private ColorFactory()
        {
            Reset();
        }

        /// <summary>
        /// Gets the one and only color factory within the appdomain
        /// </summary>
        /// <returns></returns>
        public static ColorFactory GetInstance()
        {
            return m_colorFactoryInstance;
        }

        public void Reset()
        {
            m_colorTableDictionary.Clear();
            m_shadingColorArray = null;
            m_nColorIndex = 0;
            m_richTextForegroundDictionary.Clear();
            m_richTextBackgroundDictionary.Clear();                  
        }

        /// <summary>
        /// Gets the color intended for being the foreground color of a RichText appearance given a
        /// </summary>
        /// <param name="p_sAppearanceName"></param>
        /// <returns></returns>
        public Color? GetRichTextForegroundColor(string p_sAppearanceName)
        {
            Color? colorToReturn = null;
            if (m_richTextForegroundDictionary.ContainsKey(p_sAppearanceName))
            {
                colorToReturn = m_richTextForegroundDictionary[p_sAppearanceName];
            }
            return colorToReturn;
        }

        /// <summary>
        /// Gets the color intended for being the background color of a RichText appearance given a
        /// </summary>
        /// <param name="p_sAppearanceName"></param>
        /// <returns></returns>
        public Color? GetRichTextBackgroundColor(string p_sAppearanceName)
        {
            Color? colorToReturn=null;
            if (m_richTextBackgroundDictionary.ContainsKey(p_sAppearanceName))
            {
                colorToReturn = m_richTextBackgroundDictionary[p_sAppearanceName];
            }
            return colorToReturn;
        }

        public void LoadColorTable(XmlDocument p_xmlDocument)
        {
            // Reset clears all earlier state, so a second load does not mix in colors from the
            // first.
            Reset();
            List<Color> shadingColors=new List<Color>();
            if (p_xmlDocument != null && p_xmlDocument.HasChildNodes)
            {
                foreach (XmlNode xmlNode in p_xmlDocument.DocumentElement.ChildNodes)
                {
                    if (xmlNode.Name == "ColorTable" && xmlNode is XmlElement)
                    {
                        XmlElement colorTableElement = xmlNode as XmlElement;
                        if (colorTableElement.HasChildNodes)
                        {
                            foreach (XmlNode xmlColorNode in colorTableElement.ChildNodes)
                            {
                                if (xmlColorNode.Name == "Color" && xmlColorNode is XmlElement)
                                {
                                    XmlElement colorElement = xmlColorNode as XmlElement;
                                    if (colorElement.HasAttribute(IDATTRIBUTE))
                                    {
                                        // Color ids are stored before they are used, so a
                                        // "ColorTable." reference only resolves to ids defined
                                        // earlier in the file; later or unknown ids give black.
                                        m_colorTableDictionary[colorElement.Attributes[IDATTRIBUTE].Value] = ParseColor(colorElement.InnerText);
                                        // The shading attribute counts as on for any value except
                                        // "false", in any case.
                                        if (colorElement.HasAttribute(OPTIONGROUPSHADDINGCOLORATTRIBUTE) && colorElement.Attributes[OPTIONGROUPSHADDINGCOLORATTRIBUTE].Value.ToUpper() != "FALSE")
                                        {
                                            shadingColors.Add(m_colorTableDictionary[colorElement.Attributes[IDATTRIBUTE].Value]);
                                        }
                                        if (colorElement.HasAttribute(RICHTEXTAPPEARANCEBACKGROUNDATTRIBUTE))
                                        {
                                            m_richTextBackgroundDictionary[colorElement.Attributes[RICHTEXTAPPEARANCEBACKGROUNDATTRIBUTE].Value] = m_colorTableDictionary[colorElement.Attributes[IDATTRIBUTE].Value];
                                        }
                                        if (colorElement.HasAttribute(RICHTEXTAPPEARANCEFOREGROUNDATTRIBUTE))
                                        {
                                            m_richTextForegroundDictionary[colorElement.Attributes[RICHTEXTAPPEARANCEFOREGROUNDATTRIBUTE].Value] = m_colorTableDictionary[colorElement.Attributes[IDATTRIBUTE].Value];
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (shadingColors.Count > 0)
            {
                m_shadingColorArray = shadingColors.ToArray();
            }
            else
            {
                // Fallback palette, so GetNextColor always has at least one entry after a load.
                m_shadingColorArray = new Color[] { Color.Beige,
                                                    Color.FromArgb(225,225,255), 
                                                    Color.FromArgb(225,255,225), 
                                                    Color.FromArgb(255,225,225), 
                                                    Color.FromArgb(255,225,255), 
                                                    Color.FromArgb(225,255,255), 
                                                    Color.FromArgb(255,255,225)
                                                  };

            }
        }

        public Color GetNextColor()
        {
            // The array is null until LoadColorTable has run, so calling this before a load
            // throws.
            Color colorToReturn = m_shadingColorArray[m_nColorIndex];
            m_nColorIndex++;
            // Wraps around; with the 7-color fallback, the 8th call returns the first color again.
            m_nColorIndex %= m_shadingColorArray.Length;
            return colorToReturn;
        }

        public void ResetColorIndex()
        {
          m_nColorIndex = 0;
        }

        /// <summary>
        /// This flag decides how coloring of the order number 
        /// </summary>
        public OptionColorModes OptioinColorMode
        {
            get { return m_eOptionColorMode; }
            set { m_eOptionColorMode = value; }
        }

        public bool HasColorAttribute(XmlElement p_xmlElement)
        {
            return p_xmlElement.HasAttribute(COLORATTRIBUTE);
        }

        public Color CreateColorFromXml(XmlElement p_xmlElement)
        {
            Color colorToReturn = Color.Black;
            if (p_xmlElement.HasAttribute(COLORATTRIBUTE))
            {
                XmlAttribute colorAttribute = p_xmlElement.Attributes[COLORATTRIBUTE];
                colorToReturn = ParseColor(colorAttribute.Value);
            }
            return colorToReturn;
        }

        private Color ParseColor(string p_colorXmlContent)
        {
            Color colorToReturn = Color.Black;
            switch (GetColorType(p_colorXmlContent))
            {
                case ColorType.ColorTableId:
                    colorToReturn = GetColorFromColorTable(p_colorXmlContent);
                    break;
                case ColorType.KnownColor:
                    colorToReturn = GetColorFromKnownColor(p_colorXmlContent);
                    break;
                case ColorType.NamedColor:
                    colorToReturn = GetColorFromNamedColor(p_colorXmlContent);
                    break;
                case ColorType.RGB:
                    colorToReturn = GetColorFromRGB(p_colorXmlContent);
                    break;
                default:
                    colorToReturn = Color.Black;
                    break;
            }
            return colorToReturn;
        }

        private Color GetColorFromRGB(string p_colorXmlContent)
        {
            Color colorToReturn = Color.Black;
            string[] colorArgb = p_colorXmlContent.Split(',');
            if (colorArgb.Length == 3)
            {
                byte r, g, b;
                if (byte.TryParse(colorArgb[0], out r) && byte.TryParse(colorArgb[1], out g) && byte.TryParse(colorArgb[2], out b))
                {
                    colorToReturn = Color.FromArgb(r, g, b);
                }
            }
            return colorToReturn;
        }

        private Color GetColorFromNamedColor(string p_colorXmlContent)
        {
            return Color.FromName(p_colorXmlContent);
        }

        private Color GetColorFromKnownColor(string p_colorXmlContent)
        {
            Color colorToReturn = Color.Black;
            try
            {
                string prefix = "KnownColor.";
                string color = p_colorXmlContent.Substring(prefix.Length);
                KnownColor knownColor = (KnownColor)Enum.Parse(typeof(KnownColor), color);
                colorToReturn = Color.FromKnownColor(knownColor);
            }
            catch
            {
                colorToReturn = Color.Black;
            }
            return colorToReturn;
        }

        private Color GetColorFromColorTable(string p_colorXmlContent)
        {
            Color colorToReturn = Color.Black;
            string prefix = "ColorTable.";
            string colorId = p_colorXmlContent.Substring(prefix.Length);
            if (m_colorTableDictionary.ContainsKey(colorId))
            {
                colorToReturn = m_colorTableDictionary[colorId];
            }
            return colorToReturn;
        }

        private ColorType GetColorType(string p_colorXmlContent)
        {
            if (string.IsNullOrEmpty(p_colorXmlContent) == false)
            {
                // A leading letter with no dot is taken as a named color; an unknown name gives an
                // empty color from Color.FromName, not black.
                if (char.IsLetter(p_colorXmlContent[0]) && p_colorXmlContent.Contains(".") == false)
                {
                    return ColorType.NamedColor;
                }
                if (p_colorXmlContent.StartsWith("KnownColor."))
                {
                    return ColorType.KnownColor;
                }
                if (p_colorXmlContent.StartsWith("ColorTable."))
                {
                    return ColorType.ColorTableId;
                }
                // Three comma-separated parts are required; any part outside 0 to 255 gives black.
                if (char.IsNumber(p_colorXmlContent[0]))
                {
                    string[] colorValues = p_colorXmlContent.Split(',');
                    if (colorValues.Length == 3)
                    {
                        return ColorType.RGB;
                    }
                }
            }

            return ColorType.Unknown;
        }


    }
}
