using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Xml;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS.TypeDataUtility
{
    /// <summary>
    /// Parses Function Block definiions in Typedata XML
    /// </summary>
    internal class CommonSAParser
    {
        #region Private Members

        /// <summary>
        /// Instance of TigerCDSTypeDataInfo which is used in this class to get typedata parsing information.
        /// </summary>
        private readonly TigerCDSTypeDataInfo cdsTypeDataInfo;

        /// <summary>
        /// The Guid-keyed dictionaries below share one function key, the Guid returned by
        /// GetSystemFunctionDetails, so entries for one block line up across them.
        /// </summary>
        private Dictionary<Guid, string> cmnSAFunctionNames;
        private Dictionary<Guid, string> cmnSAFunctionNamesANSI;
        private Dictionary<Guid, string> cmnSAFunctionNamesIEC;
        private Dictionary<Guid, string> cmnSAFunctionDescriptions;
        private Dictionary<string, List<Guid>> cmnSAFuncBlockNameandGuids;
        /// <summary>
        /// Keyed by block id string or by the raw settings Name text, not by Guid;
        /// IsSettingFunction relies on the "_Settings" keys.
        /// </summary>
        private Dictionary<string, string> cmnSAFunctionCategories;
        private Dictionary<Guid, string> cmnSAFunctionStructures;
        /// <summary>
        /// Signal names and descriptions are keyed by parameter name only, so the first block that
        /// defines a name wins for all blocks.
        /// </summary>
        private Dictionary<string, string> cmnSASignalNames;
        private Dictionary<string, string> cmnSASignalDescriptions;
        private Dictionary<Guid, string> commonSAFunctions;
        private Dictionary<Guid, List<XmlNode>> commonSAFunctionSignals;
        private Dictionary<Guid, string> commonSAFunctionIntTypeNames;
        private Dictionary<Guid, string> commonSAFBRevisions;
        #endregion

        #region Public Properties

        /// <summary>
        /// Function names are read from a resource file and stored in this dictionary with key as the guid 
        /// associated with the function and value as function name read from the resource file. 
        /// </summary>
        public Dictionary<Guid, string> FunctionNames
        {
            get { return cmnSAFunctionNames; }
            set { cmnSAFunctionNames = value; }
        }

        /// <summary>
        /// Generation specific Function names are read from a resource file and stored in this dictionary with key as the guid 
        /// associated with the function and value as function name read from the resource file. 
        /// </summary>
        public Dictionary<Guid, string> ANSIFunctionNames
        {
            get { return cmnSAFunctionNamesANSI; }
            set { cmnSAFunctionNamesANSI = value; }
        }

        /// <summary>
        /// Generation specific Function names are read from a resource file and stored in this dictionary with key as the guid 
        /// associated with the function and value as function name read from the resource file. 
        /// </summary>
        public Dictionary<Guid, string> IECFunctionNames
        {
            get { return cmnSAFunctionNamesIEC; }
            set { cmnSAFunctionNamesIEC = value; }
        }

        /// <summary>
        /// Function Descriptions are stored in this dictionary with key as the guid associated with the function 
        /// and value as the fucntion description read from a resource file. 
        /// </summary>
        public Dictionary<Guid, string> FunctionDescriptions
        {
            get { return cmnSAFunctionDescriptions; }
            set { cmnSAFunctionDescriptions = value; }
        }

        /// <summary>
        /// Common SA Function block NameandGuids are stored in this dictionary with key as the FBName and 
        /// value as the corresponsing Guid 
        /// </summary>
        public Dictionary<string, List<Guid>> FuncBlockNameandGuids
        {
            get { return cmnSAFuncBlockNameandGuids; }
            set { cmnSAFuncBlockNameandGuids = value; }
        }

        /// <summary>
        /// Categories associated to the functions are stored in this with key as the function's Id and value as the generated category of the function.
        /// Generated Category of the function is one of measurements, control, monitoring,settings, communication or input/Output Functions.
        /// </summary>
        public Dictionary<string, string> FunctionCategories
        {
            get { return cmnSAFunctionCategories; }
            set { cmnSAFunctionCategories = value; }
        }

        /// <summary>
        /// Function structures are stored in this dictionary with key as the guid and value as the function structure taken from DRAVEVIO_CMN_Functions_trz.tdd file. 
        /// This is used while creating a function placeholder.
        /// </summary>
        public Dictionary<Guid, string> FunctionStructures
        {
            get { return cmnSAFunctionStructures; }
            set { cmnSAFunctionStructures = value; }
        }

        /// <summary>
        /// Signal names are stored in this dictionary with key as the name of the signal and value as the display caption of the signal read from a resource file.
        /// </summary>
        public Dictionary<string, string> SignalNames
        {
            get { return cmnSASignalNames; }
            set { cmnSASignalNames = value; }
        }

        /// <summary>
        /// Signal descriptions are stored in this dictionary with key as the name of the signal and value as the display caption of the signal read from a resource file. 
        /// </summary>
        public Dictionary<string, string> SignalDescriptions
        {
            get { return cmnSASignalDescriptions; }
            set { cmnSASignalDescriptions = value; }
        }

        /// <summary>
        /// Function GUID and Name are stored in this Dictionary.
        /// Function GUID, which are fetched from Typedata.XML, have type 'SystemFunction'.
        /// </summary>
        public Dictionary<Guid, string> CommonSAFunctions
        {
            get { return commonSAFunctions; }
            set { commonSAFunctions = value; }
        }

        /// <summary>
        /// Function Guid and Signal List are stored in this dictionary.
        /// Function GUID which are fetched from typedata.XML have type 'SystemFunction'
        /// Signal List contain signals that are associted with the Function GUID.
        /// </summary>
        public Dictionary<Guid, List<XmlNode>> CommonSAFunctionSignals
        {
            get { return commonSAFunctionSignals; }
            set { commonSAFunctionSignals = value; }
        }

        /// <summary>
        /// Stores InternalType Name with key as Function GUID parsed from typedata.XML
        /// </summary>
        public Dictionary<Guid, string> CommonSAFunctionIntTypeNames
        {
            get { return commonSAFunctionIntTypeNames; }
            set { commonSAFunctionIntTypeNames = value; }
        }

        /// <summary>
        /// Stores CommonSA FunctionBlock revision with key as FunctionGUID parsed from typedata.XML
        /// </summary>
        public Dictionary<Guid, string> CommonSAFBRevisions
        {
            get { return commonSAFBRevisions; }
            set { commonSAFBRevisions = value; }
        }      
        #endregion

        #region constructor

        /// <summary>
        /// Instantiates Tiger CDS Common SA parser. 
        /// </summary>
        public CommonSAParser(TigerCDSTypeDataInfo cdsTypeDataInfo)
        {
            // The signal dictionaries are created only here; InitializeCommonSAFBInfo clears them
            // instead of replacing them, so references held by callers stay valid.
            this.cdsTypeDataInfo = cdsTypeDataInfo;
            this.FunctionNames = new Dictionary<Guid, string>();
            this.ANSIFunctionNames = new Dictionary<Guid, string>();
            this.IECFunctionNames = new Dictionary<Guid, string>();
            this.FunctionDescriptions = new Dictionary<Guid, string>();
            this.FunctionCategories = new Dictionary<string, string>();
            this.FunctionStructures = new Dictionary<Guid, string>();
            this.SignalNames = new Dictionary<string, string>();
            this.SignalDescriptions = new Dictionary<string, string>();
        }
        #endregion

        #region public methods

        /// <summary>
        ///  Function to initialize RES IED information
        /// </summary>
        public void InitializeCommonSAFBInfo(ResourceManager resManager, ResourceManager resManagerIec, ResourceManager resManagerAnsi)
        {
            //set the variables
            this.CommonSAFunctions = new Dictionary<Guid, string>();
            // Every parse starts from fresh dictionaries, so a re-load does not keep entries from
            // an earlier type data document.
            this.CommonSAFunctionIntTypeNames = new Dictionary<Guid, string>();
            this.CommonSAFunctionSignals = new Dictionary<Guid, List<XmlNode>>();
            this.CommonSAFBRevisions = new Dictionary<Guid, string>();

            this.FunctionCategories = new Dictionary<string, string>();
            this.FunctionNames = new Dictionary<Guid, string>();
            this.IECFunctionNames = new Dictionary<Guid, string>();
            this.ANSIFunctionNames = new Dictionary<Guid, string>();
            this.FunctionDescriptions = new Dictionary<Guid, string>();
            this.FuncBlockNameandGuids = new Dictionary<string, List<Guid>>();
            this.FunctionStructures = new Dictionary<Guid, string>();
            // errMsg stays empty, so the per-block failure message never names the failing block.
            string commonSANameId, tempFuncName;
            string errMsg = string.Empty;
            try
            {
                SignalNames.Clear();
                SignalDescriptions.Clear();
                //****Common SA FUNCDESCRIPTOR
                string commonSAFBCatName;
                //temp dictionaries that stores the function group id for every Pre functionblock category name. ex: HMI, data etc..
                Dictionary<string, string> tempCatsDic = FetchFunctionCategories();
                //Reading common sa fbs
                XmlNodeList commonSAFuncBlocks = cdsTypeDataInfo.TypeDataDoc.SelectNodes("/ns:SCL/ns:IED/ns:Private[@type = 'DRAVEVIO_CommonSA_FBDescription']/*/*[@type = 'Function']/commonSA:Name");
                if (commonSAFuncBlocks.Count > 0)
                {
                    Guid commonSAGuid;

                    foreach (XmlNode fbNode in commonSAFuncBlocks)
                    {
                        try
                        {
                            commonSAFBCatName = TigerCDSUtility.GetCommonSAFBCatFromName(fbNode.InnerXml);
                            // The key joins the name attribute and the category with "+"; for
                            // example name "TOC" in category "Settings" gives "TOC+Settings".
                            tempFuncName = fbNode.NextSibling.Attributes["name"].Value + "+" + commonSAFBCatName;
                            commonSANameId = fbNode.NextSibling.Attributes["id"].Value;
                            string funcName = GetFunctionName(resManager, commonSANameId);

                            //get common sa function descriptions
                            commonSAGuid = GetSystemFunctionDetails(fbNode, tempFuncName,
                                                                (cdsTypeDataInfo.UseANSIResource) ? resManagerAnsi : resManager);

                            FillCommonSAFuncNames(resManager, resManagerIec, resManagerAnsi, commonSAGuid, commonSANameId);
                            //fill functiondescriptions
                            FillCommonSAFuncDescription(commonSAGuid, fbNode.NextSibling, resManager);

                            //fill foldercategories
                            FillCommonSAFBCatAndStructPath(fbNode, funcName, commonSAGuid, commonSANameId, commonSAFBCatName, tempFuncName, resManager, tempCatsDic);
                        }
                        catch
                        {
                            new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(
                                String.Format("Could not fetch Menu node for {0}", errMsg),
                                DRAVEVIO.PCM.Utility.Logging.Category.Ignore,
                                "InitializeCommonSAFBInfo", cdsTypeDataInfo.IEDNso.Caption);
                        }
                    }
                }
            }
            catch
            {
                // Any failure outside the per-block loop, including one rethrown from
                // FetchFunctionCategories, is logged and the parser is left with what it filled so
                // far.
                new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("Could not fetch typedata info for System functions", DRAVEVIO.PCM.Utility.Logging.Category.Ignore, "InitializeCommonSAFBInfo", cdsTypeDataInfo.IEDNso.Caption);
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// Function to extract function structure path from Name Node.
        /// </summary>
        /// <param name="commonSANameNode">Name Node</param>
        /// <param name="functionName">Name of the function</param>
        /// <param name="funcOID">Function descriptor GUID</param>
        /// <param name="commonSAFBNameId">Id of the display caption in Resource files</param>
        /// <param name="commonSAFBCatName">name of the category of which this fb is part</param>
        /// <param name="commonSAFBId">Id of the common SA Fb</param>
        /// <param name="resManager">Required resource file to fetch language strings</param>
        /// <param name="tempCatsDic">Functiongroups category details</param>
        private void FillCommonSAFBCatAndStructPath(XmlNode commonSANameNode, string functionName, 
                                                    Guid funcOID, string commonSAFBNameId, 
                                                    string commonSAFBCatName, string commonSAFBId, 
                                                    ResourceManager resManager, Dictionary<string, string> tempCatsDic)
        {
            //dictionary to hold all fbs provided in SE section.
            Dictionary<string, string> functionsPath = new Dictionary<string, string>();
            string structPath = string.Empty;

            // Blocks that the utility does not recognise as common SA blocks get no structure path
            // or category.
            bool isCommonSAFB = TigerCDSUtility.FillCommonSAFBPath(ref functionsPath, commonSAFBId, commonSANameNode, resManager);
            if (!isCommonSAFB) return;

            string commonSANameString = commonSANameNode.InnerXml;
            // Only names that do not end with an underscore are processed; a name ending in "_" is
            // skipped entirely.
            if (commonSANameString.LastIndexOf('_') < commonSANameString.Length - 1)
            {
                string tempFuncName = commonSAFBNameId;

                // The category's function group id replaces the name id as the root folder when
                // the category is known.
                if (tempCatsDic.ContainsKey(commonSAFBCatName))
                    tempFuncName = tempCatsDic[commonSAFBCatName];

                //Fill cmn function structures
                if (!FunctionStructures.ContainsKey(funcOID))
                {
                    // The path from the SE section is preferred; it is forced to begin with the
                    // root folder, so "Sub" under root "Grp" becomes "Grp\Sub".
                    structPath = (functionsPath.ContainsKey(commonSAFBId))
                                     ? functionsPath[commonSAFBId]
                                     : tempFuncName;
                    if (!structPath.StartsWith(tempFuncName)) structPath = tempFuncName + "\\" + structPath;
                    FunctionStructures.Add(funcOID, structPath);
                }

                //For settings fbs, add function structure with settings path and generic function id, 
                //to get recent placeholders when user uses old function id.
                if ((String.Compare(commonSAFBCatName, "Settings", StringComparison.InvariantCultureIgnoreCase) == 0)
                    && !FunctionStructures.ContainsKey(funcOID))
                {
                    // Because the block above already added funcOID when missing, this branch runs
                    // only if that add was skipped, and then the key is present too.
                    structPath = (functionsPath.ContainsKey(commonSAFBId))
                                     ? functionsPath[commonSAFBId]
                                     : tempFuncName;
                    if (!structPath.StartsWith(tempFuncName)) structPath = tempFuncName + "\\" + structPath;
                    FunctionStructures.Add(funcOID, structPath);
                }

                try
                {
                    // Numbering failures are logged and do not stop the category step that
                    // follows.
                    cdsTypeDataInfo.GetNumberedStructurePath(structPath, functionName);
                }
                catch (Exception ex)
                {
                    new DRAVEVIO.PCM.Utility.Exceptions.PCMToolException("Initializing structure numbering failed. " + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Ignore);
                }

                // Without a root folder id no category can be recorded.
                if (String.IsNullOrEmpty(tempFuncName)) return;

                // On re-load the block already has a category, and Add would throw on the
                // duplicate key.
                if (FunctionCategories.ContainsKey(commonSAFBId)) return; //can happen on re-load

                //here the function folder Id to which this function belongs is extracted from function structure path.
                //not fun folder id is route function in tempFunc
                string functionFolderId = tempFuncName;
                if (functionsPath.ContainsKey(commonSAFBId))
                {
                    if (functionsPath[commonSAFBId].Contains("\\"))
                    {
                        // Takes the first folder after the root; for "Grp\Sub\Leaf" the folder id
                        // is "Sub". A path with no backslash keeps the root folder id.
                        functionFolderId =
                            functionsPath[commonSAFBId].Substring(functionsPath[commonSAFBId].IndexOf("\\", System.StringComparison.InvariantCulture) +
                                                                  1);
                        //if functionfolderid contains multiple nested functions take only first level function folder.
                        if (functionFolderId.Contains("\\"))
                            functionFolderId = functionFolderId.Substring(0, functionFolderId.IndexOf("\\", System.StringComparison.InvariantCulture));
                    }
                }
                FunctionCategories.Add(commonSAFBId, functionFolderId);

                //Fill function categories for setting sub nodes. 
                //For these sub sub nodes to be shown in HMI, they need to be associated with respectiev function folder id.
                if (commonSAFBCatName.Equals("Settings", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Settings blocks are also keyed by their raw Name text so HMI sub nodes can
                    // find the folder; IsSettingFunction looks these keys up.
                    if (!FunctionCategories.ContainsKey(commonSANameString))
                        FunctionCategories.Add(commonSANameString, functionFolderId);
                }

            }
        }//void FillCommonSAFBCatAndStructPath(XmlNode commonSANameNode, Guid funcOID...

        /// <summary>
        /// Add the String Id and corresponding string from resource file to the dictionary
        /// </summary>
        /// <param name="resManager">Resource file to fetch common SA function names</param>
        /// <param name="funcNameKey">Function guid</param>
        /// <param name="commonSAFuncNameId">common SA function name Id</param>
        private void FillCommonSAFuncNames(ResourceManager resManager, ResourceManager resManagerIec, ResourceManager resManagerAnsi, 
                                            Guid funcNameKey, string commonSAFuncNameId)
        {
            string funcNameValue;
            string funcNameValueIEC;
            string funcNameValueANSI;

            // One lookup gives the default, IEC and ANSI strings for the same name id.
            TigerCDSUtility.GetStringsFromResourceFiles(resManager, resManagerIec, resManagerAnsi, commonSAFuncNameId, out funcNameValue,
                                                        out funcNameValueIEC, out funcNameValueANSI);

            //FBDescriptor is added as sha value this means same function details can be used in multiple objects.  
            if (!FunctionNames.ContainsKey(funcNameKey))
            {
                FunctionNames.Add(funcNameKey, funcNameValue);
            }
            if (!IECFunctionNames.ContainsKey(funcNameKey))
            {
                IECFunctionNames.Add(funcNameKey, funcNameValueIEC);
            }
            if (!ANSIFunctionNames.ContainsKey(funcNameKey))
            {
                ANSIFunctionNames.Add(funcNameKey, funcNameValueANSI);
            }
        }

        /// <summary>
        /// This function gets the Function Name of the CommonSA function block from the configured resource file
        /// </summary>
        /// <param name="resManager"></param>
        /// <param name="commonSAFuncNameId"></param>
        /// <returns></returns>
        string GetFunctionName(ResourceManager resManager, string commonSAFuncNameId)
        {
            // Tries the id as written, then its lower-case form; an empty result means neither key
            // has a non-empty string.
            if (!String.IsNullOrEmpty(resManager.GetString(commonSAFuncNameId)))
            {
                return resManager.GetString(commonSAFuncNameId);
            }
            else if (!String.IsNullOrEmpty(resManager.GetString(commonSAFuncNameId.ToLowerInvariant())))
            {
                return resManager.GetString(commonSAFuncNameId.ToLowerInvariant());
            }
            else
                return String.Empty;
        }

        /// <summary>
        /// This function adds the descripion of the function
        /// </summary>
        /// <param name="funcNameKey">the guid of the function</param>
        /// <param name="commonSANode"></param>
        /// <param name="resManager"></param>
        private void FillCommonSAFuncDescription(Guid funcNameKey, XmlNode commonSANode, ResourceManager resManager)
        {
            // Without a resource manager no description is stored for this block.
            if (resManager == null) return;

            try
            {
                string funcDescId = commonSANode.Attributes["descId"].Value;
                string funcBName = commonSANode.Attributes["name"].Value;

                // For DNP, Modbus and IEC blocks the text before "(" is used, so "Modbus(1)" and
                // "Modbus(2)" group under "Modbus".
                string[] tokens = funcBName.Split(new char[] { '(' });
                if ((tokens[0].StartsWith("DNP", StringComparison.Ordinal)) || (tokens[0].Contains("Modbus")) || (tokens[0].Contains("IEC")))
                    funcBName = tokens[0];

                // A block is added to FuncBlockNameandGuids only when a description is found, so
                // blocks without one are missing from that lookup.
                if (!FunctionDescriptions.ContainsKey(funcNameKey))
                {
                    if (!String.IsNullOrEmpty(resManager.GetString(funcDescId)))
                    {
                        FunctionDescriptions.Add(funcNameKey, resManager.GetString(funcDescId));
                        if (!FuncBlockNameandGuids.ContainsKey(funcBName))
                            FuncBlockNameandGuids.Add(funcBName, new List<Guid>() { funcNameKey });
                        else
                        {
                            FuncBlockNameandGuids[funcBName].Add(funcNameKey);
                        }
                    }
                    else if (!String.IsNullOrEmpty(resManager.GetString(funcDescId.ToLowerInvariant())))
                    {
                        FunctionDescriptions.Add(funcNameKey, resManager.GetString(funcDescId.ToLowerInvariant()));
                        if (!FuncBlockNameandGuids.ContainsKey(funcBName))
                            FuncBlockNameandGuids.Add(funcBName, new List<Guid>() { funcNameKey });
                        else
                        {
                            FuncBlockNameandGuids[funcBName].Add(funcNameKey);
                        }
                    }
                }
            }
            catch
            {
                // A missing descId or name attribute lands here and only this block's description
                // is skipped.
                new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(
                    String.Format("Could not fetch description for {0}", funcNameKey.ToString()),
                    DRAVEVIO.PCM.Utility.Logging.Category.Ignore,
                    "FillCommonSAFuncDescription", cdsTypeDataInfo.IEDNso.Caption);
            }
        }

        /// <summary>
        /// get system function signals under the system functions section in users typefile
        /// </summary>
        /// <param name="sysFuncNode">System function node</param>
        /// <returns>system function guid</returns>
        private Guid GetSystemFunctionDetails(XmlNode sysFuncNode, string tempFuncName, ResourceManager resManager)
        {
            // Guid.Empty is returned when the Name node has no sibling; callers then key that
            // block under Guid.Empty.
            Guid structureSpecificGuid = Guid.Empty;
            string funcBName = string.Empty;

            if (sysFuncNode.LocalName.Equals("Name", StringComparison.InvariantCultureIgnoreCase))
            {
                funcBName = sysFuncNode.InnerText;
            }
            if (sysFuncNode.NextSibling == null) return structureSpecificGuid;
            XmlNode sysFuncSignalNode;

            sysFuncSignalNode = sysFuncNode.NextSibling;
            if (sysFuncSignalNode.LocalName.Equals("Node", StringComparison.InvariantCultureIgnoreCase))
            {
                // Blocks without an fbRevision attribute are recorded as revision "A".
                string fbRevision = (sysFuncSignalNode.Attributes["fbRevision"] != null)
                                        ? sysFuncSignalNode.Attributes["fbRevision"].Value
                                        : "A";

                // StoreGuid decides the function Guid; the three tables below keep the first value
                // per Guid.
                structureSpecificGuid = cdsTypeDataInfo.StoreGuid(sysFuncSignalNode, tempFuncName, true);
                if (!CommonSAFunctions.ContainsKey(structureSpecificGuid))
                {
                    CommonSAFunctions.Add(structureSpecificGuid, tempFuncName);
                }

                if (!CommonSAFBRevisions.ContainsKey(structureSpecificGuid))
                {
                    CommonSAFBRevisions.Add(structureSpecificGuid, fbRevision);
                }

                if (!CommonSAFunctionIntTypeNames.ContainsKey(structureSpecificGuid))
                {
                    CommonSAFunctionIntTypeNames.Add(structureSpecificGuid, funcBName);
                }
            }
            // If the sibling is not a Node element, signals are still stored under whatever Guid
            // is current, possibly Guid.Empty.
            if (sysFuncSignalNode.NextSibling != null)
            {
                sysFuncSignalNode = sysFuncSignalNode.NextSibling;
                if (!CommonSAFunctionSignals.ContainsKey(structureSpecificGuid))
                {
                    CommonSAFunctionSignals.Add(structureSpecificGuid, new List<XmlNode>());
                }

                if (sysFuncSignalNode.LocalName.Equals("Parameters", StringComparison.InvariantCultureIgnoreCase))
                {
                    // use sub-tree parsing approach to get signal details for more information.
                    string paramName;

                    foreach (XmlNode funcSignalNode in sysFuncSignalNode.ChildNodes)
                    {
                        // Comments are skipped so only real parameter nodes are stored and read
                        // for captions.
                        if (funcSignalNode.NodeType == XmlNodeType.Comment) continue;
                        CommonSAFunctionSignals[structureSpecificGuid].Add(funcSignalNode);
                        paramName = string.Empty;
                        //retrieve the name and description
                        FillDetailedSignalNameAndDesc(funcSignalNode, ref paramName, resManager);
                    }
                }
            }
            return structureSpecificGuid;
        }


        /// <summary>
        /// If paramNode is of Type case then call recursively in case of of old files this function can handle
        /// Since descID nodes in the typedata were corupt, this alternate approach was added
        /// This function also obtains the signal description that used to be incorrectly obtained thru tdd
        /// Function replaces the FillCMNFunctionSignals that works with incorrect descId name attributes
        /// </summary>
        /// <param name="paramNode"></param>
        /// <param name="paramName"></param>
        /// <param name="resManager"></param>
        void FillDetailedSignalNameAndDesc(XmlNode paramNode, ref string paramName, ResourceManager resManager)
        {
            // The two flags stop the scan once both a caption and a description have been seen at
            // this level.
            bool foundIt = false;
            bool foundDesc = false;

            if (paramNode.NodeType != XmlNodeType.Comment)
            {
                if (paramNode.Attributes["name"] != null)
                {
                    paramName = paramNode.Attributes["name"].Value;
                }
            }

            foreach (XmlNode childNode in paramNode.ChildNodes)
            {
                if (String.Compare(childNode.LocalName, "Case", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    // Case children are read recursively with the same paramName, so nested
                    // captions fill the outer parameter's entry unless they carry their own name
                    // attribute.
                    FillDetailedSignalNameAndDesc(childNode, ref paramName, resManager);
                }

                //Using the local text and strings to store the Name + Description of the Form parameter
                if (String.Compare(childNode.LocalName, "CaptionID", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    try
                    {
                        // First caption per parameter name wins; when the resource has no string,
                        // the raw caption id is stored as the caption.
                        if (!SignalNames.ContainsKey(paramName))
                        {
                            if (!String.IsNullOrEmpty(resManager.GetString(childNode.InnerXml)))
                            {
                                SignalNames.Add(paramName, resManager.GetString(childNode.InnerXml));
                            }
                            else SignalNames.Add(paramName, childNode.InnerXml);
                        }
                    }
                    catch
                    {
                        new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(
                            String.Format("Error in getting the Detailed Signal Name and Description - Caption Id"),
                            DRAVEVIO.PCM.Utility.Logging.Category.Ignore, "FillDetailedSignalNameAndDesc", cdsTypeDataInfo.IEDNso.Caption);
                    }

                    if (foundDesc)
                    {
                        // found both signal caption and description, we can move on to another signal now.
                        break;
                    }
                    foundIt = true;
                }
                else if (String.Compare(childNode.LocalName, "DescID", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    try
                    {
                        // First description per parameter name wins; the raw id is stored when the
                        // resource has no string.
                        if (!SignalDescriptions.ContainsKey(paramName))
                        {
                            if (!String.IsNullOrEmpty(resManager.GetString(childNode.InnerXml)))
                            {
                                SignalDescriptions.Add(paramName, resManager.GetString(childNode.InnerXml));
                            }
                            else
                            {
                                SignalDescriptions.Add(paramName, childNode.InnerXml);
                            }
                        }
                    }
                    catch
                    {
                        new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(
                            String.Format("Error in getting the Detailed Signal Name and Description - Description Id"),
                            DRAVEVIO.PCM.Utility.Logging.Category.Ignore, "FillDetailedSignalNameAndDesc", cdsTypeDataInfo.IEDNso.Caption);
                    }

                    if (foundIt)
                    {
                        // found both signal caption and description, we can move on to another signal now.
                        break;
                    }
                    foundDesc = true;
                }
            }// foreach (XmlNode childNode in paramNode.ChildNodes)
        }// void FillDetailedSignalNameAndDesc(XmlNode paramNode, ref string paramName)




        /// <summary>
        /// Function to fetch inidividual categories in from typedata.
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> FetchFunctionCategories()
        {
            XmlNodeList fdGroups;
            string functionCatName, functionId = null;

            //Fetch Categories info.
            Dictionary<string, string> cmnsaCategories = new Dictionary<string, string>();
            try
            {
                fdGroups = cdsTypeDataInfo.TypeDataDoc.SelectNodes("/ns:SCL/ns:IED/ns:Private[@type = 'DRAVEVIO_CommonSA_FBDescription']/*/*[@type = 'FunctionGroup']/commonSA:Name");
                if (fdGroups.Count > 0)
                {
                    foreach (XmlNode category in fdGroups)
                    {
                        try
                        {
                            // Names not ending with "_" go through the shared category helper;
                            // otherwise the text after the last "__" plus one character is taken.
                            if (category.InnerXml.LastIndexOf("_", StringComparison.InvariantCulture) < category.InnerXml.Length - 1)
                            {
                                functionCatName = TigerCDSUtility.GetCommonSAFBCatFromName(category.InnerXml);
                            }
                            else
                                functionCatName = category.InnerXml.Substring(category.InnerXml.LastIndexOf("__", StringComparison.InvariantCulture) + 1);

                            // functionId is not reset per group, so a group without an id reuses
                            // the previous group's id.
                            if (category.NextSibling != null)
                                if (category.NextSibling.Attributes["id"] != null)
                                    functionId = category.NextSibling.Attributes["id"].Value;
                            if (!cmnsaCategories.ContainsKey(functionCatName))
                            {
                                if (functionId != null) cmnsaCategories.Add(functionCatName, functionId);
                            }
                        }
                        catch
                        {
                            new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(
                                String.Format("Error occured while fetching category for {0} in typedata.", category.InnerXml),
                                DRAVEVIO.PCM.Utility.Logging.Category.Ignore, "FetchFunctionCategories", cdsTypeDataInfo.IEDNso.Caption);
                        }
                    }
                }
            }
            catch
            {
                new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(
                    "Error occured while fetching categories in typedata.",
                    DRAVEVIO.PCM.Utility.Logging.Category.Ignore, "FetchFunctionCategories", cdsTypeDataInfo.IEDNso.Caption);
                // A failure in the query itself is rethrown, so the caller's outer catch stops the
                // whole parse.
                throw;
            }
            return cmnsaCategories;
        }

        /// <summary>
        /// Checks for the Existence of the given function in Settings category.
        /// </summary>
        /// <param name="fdName"></param>
        /// <returns>True if the fdName comes under settings function, else returns false</returns>
        public bool IsSettingFunction(string fdName)
        {
            // For example "TOC.SPTOC" becomes key "TOC_SPTOC_Settings".
            string settingsFBName = fdName.Replace(".", "_") + "_Settings";
            return FunctionCategories.ContainsKey(settingsFBName);
        }

        /// <summary>
        /// This function returns settings placeholders structure path with settings as last layer.
        /// Example: "TOC_SPTOC\Settings"
        /// </summary>
        /// <param name="fdName"></param>
        /// <returns></returns>
        public string GetStructurePathForSettingsFunction(string fdName)
        {
            string path = string.Empty;
            string commonSAFbName = fdName.Replace(".", "_") + "_Settings";

            // When no match exists, FirstOrDefault gives Guid.Empty as the key, and the path is
            // empty unless a structure was stored under Guid.Empty.
            KeyValuePair<Guid, string> commonSAFunction = commonSAFunctionIntTypeNames.FirstOrDefault(
                intTypeName => intTypeName.Value.Equals(commonSAFbName));

            if (FunctionStructures.ContainsKey(commonSAFunction.Key))
            {
                path = FunctionStructures[commonSAFunction.Key];
            }

            return path;
        }
        #endregion
    }
}
