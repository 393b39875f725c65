using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Xml;

using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;


namespace DRAVEVIO.PCM.ObjectTypes.RIO.SMTCapability
{
    /// <summary>
    /// Provides the SMT grid settings supported by the IED version.
    /// </summary>
    public class SMTCapabilityRIO : IPCMSMTCapability
    {

        #region Constructor
        public SMTCapabilityRIO()
        {
            resourceManager = new ResourceManager("DRAVEVIO.PCM.ObjectTypes.RIO.SMTCapability.Dyn_SMTCapabilityDispatcher", Assembly.GetExecutingAssembly());
        }

        #endregion Constructor

        #region IPCM_Invocable Members
        /// <summary>
        /// Reads the capability file on every call, so edits to the file show up the next time it
        /// is called.
        /// </summary>
        public List<IPCMSMTGridSettings> GetSMTGridSettings(IPCMNavigatorStructureObject nso)
        {
            return GetGridSettingsList(nso);
        }

        #endregion
        #region Private Methods - returns the list of grids
        /// <summary>
        /// Returns a list of SMT Grids supported by the Device in the network instance.
        /// </summary>
        /// <param name="nso">the network-instance</param>
        /// <returns>the list of grid settings </returns>
        private List<IPCMSMTGridSettings> GetGridSettingsList(IPCMNavigatorStructureObject nso)
        {
            XmlNode iedCapabilityNode = null;
            XmlNode smtGridsNode = null;
            List<IPCMSMTGridSettings> smtGridList = new List<IPCMSMTGridSettings>();
            IPCMSMTGridSettings gridSettings = null;
            // The grid order goes up in steps of 10 in file order, giving 10, 20, 30 for three
            // grids.
            int gridOrder = 10; //the order of appearance of the grid in the SMT window

            //Fetch the settings defined for the IED version
            //Get IED->Version->Grids

            iedCapabilityNode = FetchCapabilityInfo(nso);

            if (iedCapabilityNode != null)
            {
                //Get the list of grids
                smtGridsNode = iedCapabilityNode.SelectSingleNode("child::"+SMTCapabilityConstantsRIO.SMTGridsNodeName);
                // A matching Version element with no SupportedSMTGrids child gives a null node
                // here and throws.
                foreach (XmlNode smtGrid in smtGridsNode.SelectNodes("child::"+SMTCapabilityConstantsRIO.SMTGridNodeName))
                {
                    //create a grid settings instance
                    gridSettings = new SMTGridSettingsRIO(smtGrid, gridOrder, resourceManager, nso);
                    //store the grid settings in the list
                    smtGridList.Add(gridSettings);
                    //set the order for the next instance of grid settings
                    gridOrder = gridOrder + 10;
                }
            }
            return smtGridList;
        }

        /// <summary>
        /// Reads the RIO_IEDCapability.xml to fetch required tags.
        /// </summary>
        /// <param name="nso">IED Nso</param>
        /// <returns>XmlNode</returns>
        private XmlNode FetchCapabilityInfo(IPCMNavigatorStructureObject nso)
        {
            ConPackUtilities.OrderCodeVersionInfo oc = null;
            string filePath = string.Empty;
            string iedVer = string.Empty;
            int iedVerMajor = 0;
            int iedVerMinor = 0;
            int major = 0;
            int minor = 0;
            string dot = ".";
            XmlDocument smtCapability = new XmlDocument();
            // Turning off the resolver stops the document from loading external entities or DTDs
            // while the file is read.
            smtCapability.XmlResolver = null;
            XmlNodeList Configurations = null;
            XmlNode targetMatchingConfig = null;
            
            //Get the file path
            filePath = ConPackUtilities.ConPackUtilitiesRIO.GetDescriptionFileDirectory(nso);
            // The capability file is in the ACT folder, which sits next to the parent of the
            // description-file directory.
            filePath = Path.Combine(Path.Combine(Directory.GetParent(filePath).FullName, SMTCapabilityConstantsRIO.ACTFolderName), SMTCapabilityConstantsRIO.CapabilityFileName); 
            //check if the file exists
            if (File.Exists(filePath))
            {
                //Load the file to an xmldocument instance
                smtCapability.Load(filePath);
            }
            else
            {
                new PCMToolMessage(string.Format(this.resourceManager.GetString("SMTCapability_FileNotFound"), filePath), Category.Error);
                // The logged message shows the full path, while the exception names only the file.
                throw new FileNotFoundException(string.Format(this.resourceManager.GetString("SMTCapability_FileNotFound"), SMTCapabilityConstantsRIO.CapabilityFileName));
            }

            //Get the IED Version from OC
            oc = ConPackUtilities.ConPackUtilitiesRIO.GetOrderCodeVersionInfo(nso);
            iedVer = oc.IED_Version;
            // The version must have at least a major and a minor part that parse as numbers; "2"
            // alone throws an index error.
            iedVerMajor = Int32.Parse(iedVer.Split(dot.ToCharArray())[0]);
            iedVerMinor = Int32.Parse(iedVer.Split(dot.ToCharArray())[1]);

            
            //Search for configurations matching the version
            Configurations = smtCapability.GetElementsByTagName(SMTCapabilityConstantsRIO.IEDcapabilityVersionNode);
            foreach (XmlNode Configuration in Configurations)
            {
                // An exact match ends the search at once, even if a fallback was chosen earlier.
                if (Int32.Parse(Configuration.Attributes[SMTCapabilityConstantsRIO.IEDCapabilityMajVersionAttr].Value) == iedVerMajor)
                    if (Int32.Parse(Configuration.Attributes[SMTCapabilityConstantsRIO.IEDCapabilityMinVersionAttr].Value) == iedVerMinor)
                    {
                        targetMatchingConfig = Configuration;
                        break;
                    }
                // Fallback: the version, compared major first and then minor, must be no higher
                // than the device's and no lower than the current best. For device 2.3, file
                // entries 1.1 and then 2.0 keep 2.0, and an entry 1.5 also qualifies, being below 2.3.
                if (Int32.Parse(Configuration.Attributes[SMTCapabilityConstantsRIO.IEDCapabilityMajVersionAttr].Value) < iedVerMajor || (Int32.Parse(Configuration.Attributes[SMTCapabilityConstantsRIO.IEDCapabilityMajVersionAttr].Value) == iedVerMajor && Int32.Parse(Configuration.Attributes[SMTCapabilityConstantsRIO.IEDCapabilityMinVersionAttr].Value) <= iedVerMinor))
                    if (Int32.Parse(Configuration.Attributes[SMTCapabilityConstantsRIO.IEDCapabilityMajVersionAttr].Value) > major || (Int32.Parse(Configuration.Attributes[SMTCapabilityConstantsRIO.IEDCapabilityMajVersionAttr].Value) == major && Int32.Parse(Configuration.Attributes[SMTCapabilityConstantsRIO.IEDCapabilityMinVersionAttr].Value) >= minor))
                    {
                        major = Int32.Parse(Configuration.Attributes[SMTCapabilityConstantsRIO.IEDCapabilityMajVersionAttr].Value);
                        minor = Int32.Parse(Configuration.Attributes[SMTCapabilityConstantsRIO.IEDCapabilityMinVersionAttr].Value);
                        targetMatchingConfig = Configuration;
                    }
            }
            return targetMatchingConfig;
        }

        #endregion Private Methods

        #region Private Variables
        ResourceManager resourceManager = null;
        #endregion Private Variables
    }

    /// <summary>
    /// Has all constants as local names
    /// </summary>
    public class SMTCapabilityConstantsRIO
    {
        /// <summary>
        /// Goose Rx Module Name
        /// </summary>
        public const string GOOSERCVModule = "GooseReceiveLogicalDevice";
        /// <summary>
        /// HardwareModule Module Name
        /// </summary>
        public const string HardwareModule = "HardwareModule";
        /// <summary>
        /// Function Block Module Name
        /// </summary>
        public const string FuncModule = "FunctionBlock";
        /// <summary>
        /// Display Module Name
        /// </summary>
        public const string DisplayModule = "Display";
        /// <summary>
        /// CaptionId Property Name
        /// </summary>
        public const string PropertyCaptionId = "CaptionId";
        /// <summary>
        /// Grid Visibility Property Name
        /// </summary>
        public const string PropertyVisibility = "Visibility";
        /// <summary>
        /// Grid Id Property Name
        /// </summary>
        public const string PropertyGridId = "Id";
        /// <summary>
        /// IsBinaryGrid Property name
        /// </summary>
        public const string PropertyIsBinGrid = "IsBinaryGrid";
        /// <summary>
        /// IsSourceRow Property Name
        /// </summary>
        public const string PropertyIsSourceRow = "IsSourceRow";
        /// <summary>
        /// AllowConnectToSelf Property Name
        /// </summary>
        public const string PropertyAllConnToSelf = "AllowConnectToSelf";
        /// <summary>
        /// DisplayMode Property Name
        /// </summary>
        public const string PropertyDisplayMode = "DisplayMode";
        /// <summary>
        /// GlueLogicEnabled Property Name
        /// </summary>
        public const string PropertyGlueLogicEnabled = "GlueLogicEnabled";
        /// <summary>
        /// InvertorFunctionEnabled Property Name
        /// </summary>
        public const string PropertyInvFuncEnabled = "InvertorFunctionEnabled";        
        /// <summary>
        /// Grid Node Name
        /// </summary>
        public const string SMTGridNodeName = "Grid";
        /// <summary>
        /// SupportedSMTGrids Node Name
        /// </summary>
        public const string SMTGridsNodeName = "SupportedSMTGrids";
        /// <summary>
        /// GridProperties Node Name
        /// </summary>
        public const string SMTGridPropertiesNodeName = "GridProperties";        
        /// <summary>
        /// Version Node Name.Stores Version information of the IED.
        /// </summary>
        public const string IEDcapabilityVersionNode = "Version";        
        /// <summary>
        /// GridProperty Node Name.
        /// </summary>
        public const string GridPropertyNode = "GridProperty";
        /// <summary>
        /// SourceModules Node Name
        /// </summary>
        public const string SourceModulesNode = "SourceModules";
        /// <summary>
        /// TargetModules Node Name
        /// </summary>
        public const string TargetModulesNode = "TargetModules";
        /// <summary>
        /// Module Node Name
        /// </summary>
        public const string ModuleNode = "Module";
        /// <summary>
        /// major Attribute name
        /// </summary>
        public const string IEDCapabilityMajVersionAttr = "major";
        /// <summary>
        /// minor Attribute name
        /// </summary>
        public const string IEDCapabilityMinVersionAttr = "minor";        
        /// <summary>
        /// Child Node Query text
        /// </summary>
        public const string ChildNodeQuery = "child::";
        /// <summary>
        /// name Attribute Name
        /// </summary>
        public const string NameAttribute = "name";
        /// <summary>
        /// quantity Attribute Name
        /// </summary>
        public const string QuantityAttribute = "quantity";   
        /// <summary>
        /// GOOSEDataTypes Attribute
        /// </summary>
        public const string GOOSEDataTypesAttribute = "GOOSEDataTypes";
        /// <summary>
        /// Capability File name
        /// </summary>
        public const string CapabilityFileName = "RIO_IEDCapability.xml";
        /// <summary>
        /// ACT Folder name
        /// </summary>
        public const string ACTFolderName = "ACT";
    }
}
