using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Data.EnumTypes;
using Logging = DRAVEVIO.PCM.Utility.Logging;

using System.IO;
using System.Xml;
using System.Text;

using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Caching;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.SCL
{
	/// <summary>
	/// SCLTypeData handles SCL-related IEC type data
	/// </summary>
    public class SCLTypeData : ProgressReportingDispatcher, ISCLTypeData, IDisposable
    {
        #region Member variables
        
        /// <summary>
        /// Resource strings for the user messages ("cantCreateDirectory", "invalidFunctionName",
        /// "missingLDevice", "dateTypeTemplatesMissing") are read from this embedded resource set,
        /// and the set is shared by every instance.
        /// </summary>
        protected static System.Resources.ResourceManager resourceManager
            = new System.Resources.ResourceManager("DRAVEVIO.PCM.ObjectTypes.FI.Tiger.SCL.Dyn_FIObjectTypeCommon", System.Reflection.Assembly.GetExecutingAssembly());
	
        /// <summary>
        /// GetSignal skips any POU whose name equals this value, so no real POU or Task may use
        /// this string as its name.
        /// </summary>
        protected const string POU_MAGIC_NUMBER = "{21aa82fc-e737-4e55-9221-b3abbd8f3659}";  // this can any strings but should never be present in a POU or Task
        /// <summary>
        /// This is static, so the last SCLTechnicalKey seen is shared by all instances.
        /// GetLNInstanceValSCL compares against it to decide when cached files must have their
        /// ExtRef iedName values rewritten.
        /// </summary>
        private static string technicalKey = string.Empty;
        protected PCMInterfaces.IPCMNavigatorStructureObject Nso = null;
        /// <summary>
        /// This list is filled once in the constructor. GetInternalAddress checks a function
        /// block's InternalTypeName against it and passes it by ref to ResolveTargetSignal.
        /// </summary>
        protected List<string> conversionFunctions = null;      // list of function types marked to be conversion functions

        private ITypeDataDocCache typeDataDocCache = null;                      // Use this cache to fetch the type data document
        private ConPackUtilities.ConPackUtilities conpackUtils = null;
        /// <summary>
        /// This is the caller's own list, kept by reference. Folders added here are meant to be
        /// erased by the owner of the list after processing.
        /// </summary>
        protected List<string> l_SclDispTempFolders;        // list to store all the temp folders that is created by SCL dispatcher

        #endregion  // End of region 'Member variables'

        #region IIEC61850TypeData interface implementation methods

        //************************************************************
        /// <summary>
        /// The constructor of IEC61850TypeData
        /// </summary>
        //************************************************************
        public SCLTypeData(PCMInterfaces.IPCMNavigatorStructureObject nso, ref List<string> tempFolders, ITypeDataDocCache commonDataDocCache)
        {
            // Cache the navigator structure object
            Nso = nso;

            // copy the reference of tempFolders
            l_SclDispTempFolders = tempFolders;

            // Store the instance of common data doc cache
            this.typeDataDocCache = commonDataDocCache;

            // Fetch the type data document
            XmlDocument typeDataDoc = this.typeDataDocCache.Fetch();
            // Create and instance of ConPack utilities. Pass it to load_ad_doc for sharing of AD Doc
            conpackUtils = new ConPackUtilities.ConPackUtilities();
            // Obtain the conversion functions to further investigate the dynamic flow of information
            // Only relevant for the SCL dispatcher
            conversionFunctions = conpackUtils.GetConversionFunctions(ref typeDataDoc);
            // The utilities object is dropped as soon as the conversion list has been read.
            // Dispose only calls Unload_ad_docs when this field is non-null again.
            conpackUtils = null;
        }

        //***************************************************************************
        /// <summary>
        /// Dispose 
        /// </summary>
        //***************************************************************************
        public virtual void Dispose()
        {
            // Unload_ad_docs runs only if a ConPackUtilities instance is still held. The field is
            // then cleared, so a second Dispose call does nothing.
            if (conpackUtils != null)
            {
                conpackUtils.Unload_ad_docs(Nso);
            }
            conpackUtils = null;
        }

        #region  Helper methods for GetDataSetLNDefinitions, GetDataSetDefintion and GetFBLNDefinitions

        //*************************************************************************************************************
        /// <summary>
        /// Create a folder in FIConPackImportedCID folder of the Project's Local PCM Data Location, with the name of SclTemp. Note this new folder should not under Local PCM Data Location nor Global PCM Data Location.
        /// </summary>
        /// <param name="nso">IPCMNavigatorStructureObject</param>
        /// <returns>Path of the new directory</returns>
        //*************************************************************************************************************
        private string CreateTempDirectory(IPCMNavigatorStructureObject nso)
        {
            // The result is <PCMDataLocation>\FIConPackImportedCID\SclTemp. A per-station GUID
            // subfolder is added below it.
            string tempFolder = System.IO.Path.Combine(System.IO.Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackImportedCID"), "SclTemp");
            
            // Check if Folder with name ""SclTemp" already exists at specified PCM data location
            if (!System.IO.Directory.Exists(tempFolder))
            {
                // Folder with name "SclTemp" does not exist in the PCM data location then create new folder
                try
                {
                    System.IO.Directory.CreateDirectory(tempFolder);
                }
                catch (Exception caught)
                {
                    new PCMToolMessage(resourceManager.GetString("cantCreateDirectory") + " FIConPackImportedCID\\SclTemp" + caught.Message, Logging.Category.FatalError);
                    // An empty string is returned on failure. Callers combine it with a file name,
                    // so the result becomes a relative path.
                    return "";
                }
            }

            // Now we need to check whether there is a folder under FIConPackImportedCID\SclTemp with the technicalKey of the station
            // The name is not important!!! It is the purpose of the folder that is important!!
            // The folder pathname must be eraseable when done processing!
            tempFolder = System.IO.Path.Combine(tempFolder, nso.GuidValue.ToString());
            // The folder is registered for erasure before the existence check. A folder left by an
            // earlier call for the same GUID is therefore erased too, and the Contains check keeps
            // the list free of duplicates.
            AddFolderToEraseList(tempFolder);
            // A GUID subfolder keeps files of different stations apart. Repeated calls for the
            // same station share the folder, and the per-file existence checks in the callers rely
            // on that.
            if (!System.IO.Directory.Exists(tempFolder))
            {
                // Folder with name of technicalKey does not exist in the PCM data location
                // Then create new folder with the name of nso.GuidValue, because there could be more than one call to the dispatipatcher for a station
                try
                {
                    System.IO.Directory.CreateDirectory(tempFolder);
                }
                catch (Exception caught)
                {
                    new PCMToolMessage(resourceManager.GetString("cantCreateDirectory") + " FIConPackImportedCID\\SclTemp\\" + nso.GuidValue.ToString() + ". " + caught.Message, Logging.Category.FatalError);
                    return "";
                }
            }

            return tempFolder;
        }

        //***********************************************************************
        /// <summary>
        /// Add the temp package folder to the erase list
        /// </summary>
        /// <param name="tempFolder">Path of the Temp package folder</param>
        //***********************************************************************
        private void AddFolderToEraseList(string tempFolder)
        {
            // check if tempFolder already exists in the list of folders to be erased
            if (!l_SclDispTempFolders.Contains(tempFolder)) l_SclDispTempFolders.Add(tempFolder);
        }

        //**************************************************************************************
        /// <summary>
        /// Perform a upward navigation to locate the parent IED
        /// </summary>
        /// <param name="selectedNso">A child navigator structure object</param>
        /// <returns>Parent IED navigator structure object</returns>
        //**************************************************************************************
        private IPCMNavigatorStructureObject GetParentIEDNso(IPCMNavigatorStructureObject selectedNso)
        {
            // The walk starts at the given object itself, so an IED passed in is returned
            // unchanged.
            IPCMNavigatorStructureObject parentIEDNSO = selectedNso;
            try
            {
                // The loop climbs parents until an IED is reached. Reaching the root or a System
                // object yields null instead of an IED.
                while ((int)(parentIEDNSO.Dso.DataStructureObjectType) != (int)DataStructureObjectType.IED)
                {
                    parentIEDNSO = parentIEDNSO.GetParent();
                    if (parentIEDNSO == null || (parentIEDNSO.Dso.DataStructureObjectType == DataStructureObjectType.System))
                    {
                        parentIEDNSO = null;
                        break;
                    }
                }
            }
            catch
            {
                // Any exception on the way up, such as a null Dso, also yields null. Callers must
                // therefore accept a null IED.
                parentIEDNSO = null;
            }

            return parentIEDNSO;
        }

        //******************************************************************************************************************
        /// <summary>
        /// Store the LNodeType into the resulting document 
        /// </summary>
        /// <param name="LNType">LN type with which to locate the LNodeType in AD Doc</param>
        /// <param name="doc">The IED type data Document the res_doc is based on, CommonDataDoc (,ad_doc,type:(I/O))</param>
        /// <param name="res_doc">The resulting document, IEC61850TypeData_doc (res_doc,rdoc,type:O)</param>
        /// <param name="xn_DataTypeTemplates">temp. result doc (,templateDataTypeTemplates)</param>
        /// <param name="l_doTypes">Used to store the stored DOType IDs in dataTypeTemplate section in the resource file</param>
        /// <param name="l_daTypes">Used to store the stored DAType IDs in dataTypeTemplate section in the resource file</param>
        /// <param name="l_enumTypes">Used to store the stored EnumType IDs in the dataTypeTemplate section in the resource file</param>
        //******************************************************************************************************************
        private void GetLNodeType (System.String LNType, System.String xp_root, ref XmlDocument doc, ref XmlDocument res_doc, ref XmlNode xn_DataTypeTemplates, ref List<string> l_doTypes, ref List<string> l_daTypes, ref List<string> l_enumTypes)
        {
            XmlNode xn;
            // store the LNodeType with LN type
            System.String xPath = xp_root + "/LNodeType[@id='" + LNType + "']";
            // All matching LNodeType elements are deep-imported. Duplicate ids in the source would
            // be copied more than once, because l_doTypes and the other id lists are not consulted
            // here.
            XmlNodeList xnl = XMLHandler.GetXPathNodes(doc, xPath);
            foreach (XmlNode xnode in xnl)
            {
                xn = xn_DataTypeTemplates.AppendChild(res_doc.ImportNode(xnode, true));
            }
            xnl = null;
            // Obtain and store all DO types in LNodeType
            xPath = xp_root + "/LNodeType[@id='" + LNType + "']" + "/*";
            GetDOs(ref doc, xp_root, xPath, ref res_doc, ref xn_DataTypeTemplates, ref l_doTypes, ref l_daTypes, ref l_enumTypes);
        }

        //******************************************************************************************************************
        /// <summary>
        /// Store the DO types into the resulting document 
        /// </summary>
        /// <param name="ad_doc">AD document. IED Type data</param>
        /// <param name="xPath">XPath for locating the specific DO type in AD Doc</param>
        /// <param name="res_doc">The resulting document, IEC61850TypeData_doc (res_doc,rdoc,)</param>
        /// <param name="xn_DataTypeTemplates">temp. result node (,templateDataTypeTemplates)</param>
        /// <param name="l_doTypes">Used to store the stored DOType IDs in dataTypeTemplate section in the resource file</param>
        /// <param name="l_daTypes">Used to store the stored DAType IDs in dataTypeTemplate section in the resource file</param>
        /// <param name="l_enumTypes">Used to store the stored EnumType IDs in the dataTypeTemplate section in the resource file</param>
        //******************************************************************************************************************
        private void GetDOs(ref XmlDocument ad_doc, string xp_root, System.String xPath, ref XmlDocument res_doc, ref XmlNode xn_DataTypeTemplates, ref List<string> l_doTypes, ref List<string> l_daTypes, ref List<string> l_enumTypes)
        {
            System.String t_type;
            XmlNode xn;
            // Obtain all DO elements in DOType with type id
            XmlNodeList xnl_do = XMLHandler.GetXPathNodes(ad_doc, xPath);
            foreach (XmlNode xn_do in xnl_do)
            {
                // Children without a "type" attribute are skipped, so they contribute no DOType.
                if (xn_do.Attributes["type"] != null)
                {
                    // Obtain the value of "type" attribute
                    t_type = xn_do.Attributes["type"].Value.ToString();
                    // store the DOType with type id
                    xPath = xp_root + "/DOType[@id='" + t_type + "']";
                    XmlNodeList xnl_dotype = XMLHandler.GetXPathNodes(ad_doc, xPath);
                    foreach (XmlNode xn_dotype in xnl_dotype)
                    {
                        // Each DOType id is imported at most once per output document. The id list
                        // is shared across the whole recursion for one LNodeType.
                        if (l_doTypes.Contains(t_type) == false)
                        {
                            xn = xn_DataTypeTemplates.AppendChild(res_doc.ImportNode(xn_dotype, true));
                        }
                    }
                    // The id is recorded even when no DOType element matched it. It can be added
                    // more than once, which Contains tolerates.
                    l_doTypes.Add(t_type);

                    // Obtain all SDO's and DA's in this DOType
                    xPath = xp_root + "/DOType[@id='" + t_type + "']" + "/*";
                    // DAs and SDOs are walked again even for a DOType that was already imported.
                    // Only the import is deduplicated, not the traversal.
                    GetDAs(ref ad_doc, xp_root, ref res_doc, ref xn_DataTypeTemplates, xPath, ref l_doTypes, ref l_daTypes, ref l_enumTypes);
                }
            }
            xnl_do = null;
        }

        //**************************************************************************************************************
        /// <summary>
        /// Obtains and stores the DA types into the resulting document
        /// </summary>
        /// <param name="ad_doc">AD document. IED Type data</param>
        /// <param name="xPath">XPath for locating the specific DA type in AD Doc</param>
        /// <param name="res_doc">The resulting document, IEC61850TypeData_doc (res_doc,rdoc,)</param>
        /// <param name="xn_DataTypeTemplates">temp. result node (,templateDataTypeTemplates)</param>
        /// <param name="l_doTypes">Used to store the stored DOType IDs in dataTypeTemplate section in the resource file</param>
        /// <param name="l_daTypes">Used to store the stored DAType IDs in dataTypeTemplate section in the resource file</param>
        /// <param name="l_enumTypes">Used to store the stored EnumType IDs in the dataTypeTemplate section in the resource file</param>
        //**************************************************************************************************************
        private void GetDAs(ref XmlDocument ad_doc, string xp_root, ref XmlDocument res_doc, ref XmlNode xn_DataTypeTemplates, System.String xPath, ref List<string> l_doTypes, ref List<string> l_daTypes, ref List<string> l_enumTypes)
        {
            System.String t_type, bType;
            XmlNode xn;
            // Obtain all DA and SDO in DAType
            XmlNodeList xnl_da = XMLHandler.GetXPathNodes(ad_doc, xPath);
            foreach (XmlNode xn_da in xnl_da)
            {
                // A child with both bType and type is a DA (or BDA) with a typed value. A child
                // with only type is handled below as an SDO.
                if (xn_da.Attributes["bType"] != null && xn_da.Attributes["type"] != null)
                {
                    // Obtain the value of "btype" attribute
                    bType = xn_da.Attributes["bType"].Value.ToString();
                    t_type = xn_da.Attributes["type"].Value.ToString();
                    // Store only if type is not already stored before
                    if (bType.Equals("Enum", StringComparison.InvariantCulture))
                    {
                        // bType is Enum hence store only the EnumType that defines the enumeration for this DA
                        xPath = xp_root + "/EnumType[@id='" + t_type + "']";
                    }
                    else
                    {
                        // bType is not Enum hence store only the DAType that defines the DA
                        xPath = xp_root + "/DAType[@id='" + t_type + "']";
                    }
                    // Store the daType or EnumType with id 
                    XmlNodeList xnl_datype = XMLHandler.GetXPathNodes(ad_doc, xPath);
                    foreach (XmlNode xn_datype in xnl_datype)
                    {
                        // The import happens only when the id is not yet in the list that matches
                        // its kind. Enum ids and DAType ids are tracked separately, so the same id
                        // string can appear once in each list.
                        if ((bType.Equals("Enum", StringComparison.InvariantCulture) && l_enumTypes.Contains(t_type) == false) || (!bType.Equals("Enum", StringComparison.InvariantCulture) && l_daTypes.Contains(t_type) == false))
                            xn = xn_DataTypeTemplates.AppendChild(res_doc.ImportNode(xn_datype, true));
                    }
                    // The id is recorded after the import loop. A second element with the same id,
                    // met in this same loop, is still imported.
                    if (bType.Equals("Enum", StringComparison.InvariantCulture))
                    {
                        if (l_enumTypes.Contains(t_type) == false)
                        {
                            l_enumTypes.Add(t_type);
                        }
                    }
                    else
                    {
                        if (l_daTypes.Contains(t_type) == false)
                        {
                            l_daTypes.Add(t_type);
                        }
                    }
                    // Obtain and store all BDA's in the DAType. This is a recursive call.
                    GetBDAs(ref ad_doc, xp_root, ref res_doc, ref xn_DataTypeTemplates, t_type, ref l_daTypes, ref l_enumTypes);
                }
                else if (xn_da.Attributes["type"] != null)
                {
                    // In the type attribute of the SDO there must be a DOType specifying the structure for the composite DO
                    t_type = xn_da.Attributes["type"].Value.ToString();
                    // We have found an SDO hence the DAType search is erroneous
                    xPath = xp_root + "/DOType[@id='" + t_type + "']";
                    XmlNodeList xnl_dotype = XMLHandler.GetXPathNodes(ad_doc, xPath);
                    foreach (XmlNode xn_dotype in xnl_dotype)
                    {
                        // Here the id is added only when it is imported, which differs from
                        // GetDOs, where it is always added.
                        if (l_doTypes.Contains(t_type) == false)
                        {
                            xn = xn_DataTypeTemplates.AppendChild(res_doc.ImportNode(xn_dotype, true));
                            l_doTypes.Add(t_type);
                        }
                    }

                    // Now we need to find the DAs in the SDO we just found - Recursive Call
                    xPath = xp_root + "/DOType[@id='" + t_type + "']" + "/*";
                    // The recursion into the SDO's DOType is not guarded by l_doTypes, so a DOType
                    // referenced by several SDOs is walked each time.
                    GetDAs(ref ad_doc, xp_root, ref res_doc, ref xn_DataTypeTemplates, xPath, ref l_doTypes, ref l_daTypes, ref l_enumTypes);
                }
            }
            xnl_da = null;
        }

        //*********************************************************************************************************
        /// <summary>
        /// Obtains and stores the BDA types into the resulting document. This is a recursive call.
        /// </summary>
        /// <param name="ad_doc">AD document. IED Type data</param>
        /// <param name="res_doc">The resulting document, IEC61850TypeData_doc (res_doc,rdoc,)</param>
        /// <param name="xn_DataTypeTemplates">temp. result node (,templateDataTypeTemplates)</param>
        /// <param name="t_type">If bType is Struct, then this denotes DAType id; otherwise it denotes the EnumType id</param>
        /// <param name="l_daTypes">Used to store the stored DAType IDs in dataTypeTemplate section in the resource file</param>
        /// <param name="l_enumTypes">Used to store the stored EnumType IDs in the dataTypeTemplate section in the resource file</param>
        //*********************************************************************************************************
        private void GetBDAs(ref XmlDocument ad_doc, System.String xp_root, ref XmlDocument res_doc, ref XmlNode xn_DataTypeTemplates, System.String t_type, ref List<string> l_daTypes, ref List<string> l_enumTypes)
        {
            // t_type is the DAType id whose BDAs are listed. The parameter is reused as the loop
            // variable below.
            System.String xPath = xp_root + "/DAType[@id='" + t_type + "']" + "/*";
            // Obtain all BDA in DAType
            XmlNodeList xnl_bda = XMLHandler.GetXPathNodes(ad_doc, xPath);
            XmlNode xn;
            System.String bType;
            foreach (XmlNode xn_bda in xnl_bda)
            {
                if (xn_bda.Attributes["bType"] != null && xn_bda.Attributes["type"] != null)
                {
                    // Obtain the values of the BDA attributes "bType" and "type"
                    bType = xn_bda.Attributes["bType"].Value.ToString();                    
                    t_type = xn_bda.Attributes["type"].Value.ToString();
                    // attribute bType = Enum hence store only the EnumType that defines the enumeration for this BDA
                    if (bType.Equals("Enum", StringComparison.InvariantCulture))
                    {
                        // type could be reference to an already stored EnumType
                        xPath = xp_root + "/EnumType[@id='" + t_type + "']";
                    }
                    else
                    {
                        // bType is not Enum hence store only the specific DAType that defines the BDA
                        xPath = xp_root + "/DAType[@id='" + t_type + "']";
                    }
                    // Store the specific DAType in the dataTypeTemplate section before storing the BDA
                    XmlNodeList xnl_bbda = XMLHandler.GetXPathNodes(ad_doc, xPath);
                    foreach (XmlNode xn_bbda in xnl_bbda)
                    {
                        // The same per-kind deduplication as in GetDAs applies, so every EnumType
                        // or DAType appears once in the output.
                        if ((bType.Equals("Enum", StringComparison.InvariantCulture) && l_enumTypes.Contains(t_type) == false) || (!bType.Equals("Enum", StringComparison.InvariantCulture) && l_daTypes.Contains(t_type) == false))
                            xn = xn_DataTypeTemplates.AppendChild(res_doc.ImportNode(xn_bbda, true));
                    }
                    xnl_bbda = null;

                    if (bType.Equals("Enum", StringComparison.InvariantCulture))
                    {
                        if (l_enumTypes.Contains(t_type) == false)
                        {
                            l_enumTypes.Add(t_type);
                        }
                    }
                    else
                    {
                        // The recursion only descends into a DAType the first time it is met. This
                        // bounds the recursion even when DATypes reference each other.
                        if (l_daTypes.Contains(t_type) == false)
                        {
                            l_daTypes.Add(t_type);
                            // Store all the BDAs in the DAType. This is a recursive call.
                            GetBDAs(ref ad_doc, xp_root, ref res_doc, ref xn_DataTypeTemplates, t_type, ref l_daTypes, ref l_enumTypes);
                        }
                    }
                }
            }

            xnl_bda = null;
        }

        /// <summary>
        /// It takes FB name and find out what are the LN instances associated to it. Then returns a XPath Query to search all the datasets associated to all instances of this function block.
        /// </summary>
        /// <param name="nso">IPCMNavigatorStructureObject</param>
        /// <param name="FBInternalName">Internal name of the Function Block. Typically, the name is like 'VP01.LLN0' etc.</param>
        /// <param name="xPath">XPath query string with some part filled in.</param>
        /// <returns>Returns a xpath query with all instances associated to that FB. So if there are two instances for that FB then 
        /// we will get query like '/SCL/IED/AccessPoint/Server/LDevice[@inst = 'LD0']/LN0[@lnClass = 'LLN0' and concat(@prefix, @lnClass, @inst) = 'VP01' or concat(@prefix, @lnClass, @inst) = 'VP02']'. 
        /// So obviously only one result will be valid and obtained. </returns>
        private string GetXPathQueryForFB(IPCMNavigatorStructureObject nso, string FBInternalName, string xPath)
        {
            // The closing quote and bracket end the comparison string that the caller's xPath
            // leaves open.
            string endPortion = "']";   // Since it requires 2 characters, '] it is stored as a string
            // The " | " operator makes an XPath union. Each instance contributes one full path,
            // and the node set is the union of all matches.
            string operatorCondition = " | ";   // Extra space to separate the two xPath queries
            string xPath_FBInstances = string.Empty;

            List<string> FDinstanceList = new List<string>();

            Dictionary<string, string> lnFd = new Dictionary<string, string>();

            // Get MAPPING section contents from running conpack.xml
            lnFd = ConPackUtilities.ConPackUtilities.GetLNFDMappingsFromPDS(nso);

            if (lnFd.Count > 0)
            {
                // check if a funtion block has more than one instance
                foreach (KeyValuePair<string, string> kvp in lnFd)
                {
                    if (kvp.Value.Equals(FBInternalName))
                    {
                        // Every LN key whose mapped function block name equals FBInternalName
                        // becomes one branch of the union.
                        FDinstanceList.Add(kvp.Key);
                    }
                }
            }
            if (FDinstanceList.Count > 0)
            {
                // a funtion block has more than one instance and all of them will match the same condition in a xpath query
                // So, we need to construct a xPath query to search for a particular type with MULTIPLE INSTANCES
                // Example of such a xpath query would be: /SCL/IED/AccessPoint/Server/LDevice[@inst = 'LD0']/LN0[@lnClass = 'MMXS' and concat(@prefix, @lnClass, @inst) = 'VPHl3' or concat(@prefix, @lnClass, @inst) = 'VPHl2']
                for (int i = 0; i < FDinstanceList.Count; i++)
                {
                    // The part after the first '.' of the key is the LN name appended to the
                    // prefix. Example: the key "LD1.VP01" with prefix "...LN[concat(@prefix,
                    // @lnClass, @inst) = '" adds "...= 'VP01'] | ".
                    xPath_FBInstances = xPath_FBInstances + xPath + FDinstanceList[i].Split(new char[] {'.'})[1] + endPortion + operatorCondition;
                }
            }
            else
            {
                // a funtion block has only one instance
                // So, we need to construct a xPath query to search for a particular type with SINGLE INSTANCE
                if (FBInternalName.Split(new char[] { '.' }).Length > 1)
                {
                    xPath_FBInstances += xPath + FBInternalName.Split(new char[] { '.' })[1] + endPortion + operatorCondition;
                }
                else
                {
                    // Instance is probably prior to '.' only in case of LLN0. Note - The assumption that there is an instance in one of the configuration file seems right
                    xPath_FBInstances += xPath + FBInternalName + endPortion + operatorCondition;
                }
            }
            // remove the operator condition from last OR condition
            xPath_FBInstances = xPath_FBInstances.Substring(0, xPath_FBInstances.ToString().Length - 2);

            return xPath_FBInstances;
        }

        #endregion

        //*********************************************************************************************************
        /// <summary>
        /// Obtains the DataSet LN definitions of the Function
        /// </summary>
        /// <param name="nso">IPCMNavigatorStructureObject</param>
        /// <param name="function">IFunctionBlock</param>
        /// <returns>AP List</returns>
        //*********************************************************************************************************
        public List<IAccessPointDefinition> GetDataSetLNDefinitions(IPCMNavigatorStructureObject nso, IFunctionBlock function)
        {
            // the default Logical Device (LD) order number of an IED
            String LDinst_00 = "LD0";
            // LD and LNodeOfInstance are set inside the Server case. LNodeOfInstance decides
            // whether data sets are collected at all.
            ILDeviceDefinition LD = null;
            ILNDefinition LNodeOfInstance = null;
            List<IFCDAEntryDefinition> FCDAEntries = null;

            // Create a collection of AP definition to be returned by this method
            List<IAccessPointDefinition> collAccessPointDefs = new List<IAccessPointDefinition>();

            // Get the type name of the function
            string functionType = ((ICDSTypeDescriptor)(function.GetTypeDescriptor())).InternalTypeName;
            // Split the type name by '_' IED type individual
            string[] typeNameSplit = functionType.Split(new Char[] { '_' });
            // An '_'-separated name with three or more parts is used as is. Otherwise the name is
            // split on '.', e.g. "VP01.LLN0" gives ["VP01", "LLN0"].
            if (typeNameSplit.Length < 3)
            {
                // Split the type name by '.' - typed name e.g.  "VP01.LLN0"
                // NOTE - This will not be correct if type names contain '.' (dot) e.g "VP01.1.LLN0"
                typeNameSplit = (((ICDSTypeDescriptor)(function.GetTypeDescriptor())).InternalTypeName).Split(new Char[] { '.' });
            }

            string orderRef;
            // When TryGetICMOrderCode succeeds, the method returns an empty list, and no access
            // point is built or reported.
            if (ConPackUtilities.OrderNumber.TryGetICMOrderCode(nso, out orderRef))
                return collAccessPointDefs;

            // A single-part name yields nothing and no message, because typeNameSplit[1] is needed
            // below.
            if (typeNameSplit.Length > 1)
            {
                // The function type name is LLNO therefore use the LD0 Logical Device order number
                if (((ICDSTypeDescriptor)(function.GetTypeDescriptor())).InternalTypeName.Equals("MU01.LLN0"))
                {
                    LDinst_00 = "MU01";
                }

                // Get the user type data XML document
                XmlDocument doc = typeDataDocCache.Fetch();
                // Create an XML node list
                // First, search in <IED><AccessPoint><Server><Logical Device><Logical Node> 
                string xPath = "/SCL/IED/AccessPoint/*";
                XmlNodeList nl_tag_var = XMLHandler.GetXPathNodes(doc, xPath);

                foreach (XmlNode xn_var in nl_tag_var)
                {
                    // Obtain the name of the node being searched 
                    // e.g "/SCL/IED/AccessPoint/Logical Device@inst" attribute
                    string i_name = "";

                    // Obtain the saveValues, router flag, clock flag
                    bool router = false;
                    bool clock = false;
                    // These attributes are read from the AccessPoint element, the parent of each
                    // Server or Client. Convert.ToBoolean accepts "true" or "false" in any case
                    // and throws on other text.
                    if (xn_var.ParentNode.Attributes["name"] != null) i_name = xn_var.ParentNode.Attributes["name"].Value;
                    if (xn_var.ParentNode.Attributes["router"] != null) router = Convert.ToBoolean(xn_var.ParentNode.Attributes["router"].Value);
                    if (xn_var.ParentNode.Attributes["clock"] != null) clock = Convert.ToBoolean(xn_var.ParentNode.Attributes["clock"].Value);
                    switch (xn_var.Name)
                    {
                        case "Server":
                            // search in Access Point Server
                            AccessPointServerDefinition server = new AccessPointServerDefinition(null, "", clock, router, i_name);

                            // search in Logical Device
                            xPath = "/SCL/IED/AccessPoint/Server/LDevice[@inst = '" + typeNameSplit[0] + "']/LN0[@lnClass = 'LLN0']";
                            XmlNodeList nl_server_LN0 = XMLHandler.GetXPathNodes(doc, xPath);
                            String type_LN0 = String.Empty;
                            if (nl_server_LN0.Count > 0)
                            {
                                if (nl_server_LN0[0].Attributes["lnType"] != null) type_LN0 = nl_server_LN0[0].Attributes["lnType"].Value;
                            }
                            // Fill XPath Query
                            xPath = GetXPathQueryForFB(nso, ((ICDSTypeDescriptor)(function.GetTypeDescriptor())).InternalTypeName, "/SCL/IED/AccessPoint/Server/LDevice[@inst = '" + typeNameSplit[0] + "']/LN[concat(@prefix, @lnClass, @inst) = '");
                            if (typeNameSplit[1].Equals("LLN0", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // For an LLN0 function, the LDevice's LN0 is added through an
                                // XPath union. LN0 is then stored among the LNs like any other LN.
                                xPath = xPath + "|" + "/SCL/IED/AccessPoint/Server/LDevice[@inst = '" + typeNameSplit[0] + "']/LN0[@lnClass = 'LLN0']";
                            }
                            nl_server_LN0 = XMLHandler.GetXPathNodes(doc, xPath);
                            List<ILNDefinition> lnList = new List<ILNDefinition>();
                            ILNDefinition lnNode = null;
                            LDeviceDefinition logicalDevice = null;
                            List<ILDeviceDefinition> logicalDeviceList = new List<ILDeviceDefinition>();
                            String LDDesc = String.Empty, LDInst = String.Empty;
                            // Without any matching LN no logical device is built. LNodeOfInstance
                            // then stays null, and the server is skipped below.
                            if (nl_server_LN0.Count > 0)
                            {
                                // The LDevice description and inst come from the parent of the
                                // first matched node, so every matched LN is taken to lie in that
                                // one LDevice.
                                if (nl_server_LN0[0].ParentNode.Attributes["desc"] != null) LDDesc = nl_server_LN0[0].ParentNode.Attributes["desc"].Value;
                                if (nl_server_LN0[0].ParentNode.Attributes["inst"] != null) LDInst = nl_server_LN0[0].ParentNode.Attributes["inst"].Value;
                                logicalDevice = new LDeviceDefinition(server, LDDesc, LDInst, type_LN0, lnList);
                                logicalDeviceList.Add(logicalDevice);

                                // When the function lives outside the data-set LDevice, that
                                // LDevice is added as a second logical device holding only its
                                // LN0, which carries the data sets. Its [0] access needs that LN0
                                // to exist.
                                if (String.Compare(typeNameSplit[0], LDinst_00, StringComparison.InvariantCultureIgnoreCase) != 0)
                                {
                                    // The function is not from LD0, so store the default LN0 of the LD0 logical device too.
                                    // The data sets are located in the LN0 of LD0.
                                    xPath = "/SCL/IED/AccessPoint/Server/LDevice[@inst = '" + LDinst_00 + "']/LN0[@lnClass = 'LLN0']";
                                    XmlNodeList nl_LDinst00_LN0 = XMLHandler.GetXPathNodes(doc, xPath);
                                    if (nl_LDinst00_LN0.Count == 0)
                                    {
                                        // Without the LN0 holding the data sets, this access point is skipped.
                                        continue;
                                    }
                                    if (nl_LDinst00_LN0[0].ParentNode.Attributes["desc"] != null) LDDesc = nl_LDinst00_LN0[0].ParentNode.Attributes["desc"].Value;
                                    if (nl_LDinst00_LN0[0].ParentNode.Attributes["inst"] != null) LDInst = nl_LDinst00_LN0[0].ParentNode.Attributes["inst"].Value;
                                    if (nl_LDinst00_LN0[0].Attributes["lnType"] != null) type_LN0 = nl_LDinst00_LN0[0].Attributes["lnType"].Value;
                                    LD = new LDeviceDefinition(server, LDDesc, LDInst, type_LN0, new List<ILNDefinition>());
                                    String LN0Desc = String.Empty;
                                    if (nl_LDinst00_LN0[0].Attributes["desc"] != null) LN0Desc = nl_LDinst00_LN0[0].Attributes["desc"].Value;
                                    // The instance -1 marks an LN0. The same convention is used
                                    // when parsing LNs below.
                                    LNodeOfInstance = new LNDefinition(LN0Desc, -1, LD, "", type_LN0, server);
                                    LD.LogicalNodes.Add(LNodeOfInstance);
                                    logicalDeviceList.Add(LD);
                                }
                                else
                                {
                                    LD = logicalDevice;
                                    // In the data-set LDevice itself, a non-LLN0 function still
                                    // needs the LN0 that holds the data sets. That LN0 is added to
                                    // the same logical device.
                                    if (!typeNameSplit[1].Equals("LLN0"))
                                    {
                                        // The function is not LLN0, so store the LN0 of LD0 which holds the data sets
                                        xPath = "/SCL/IED/AccessPoint/Server/LDevice[@inst = '" + LDinst_00 + "']/LN0[@lnClass = 'LLN0']";
                                        XmlNodeList nl_LDinst00_LN0 = XMLHandler.GetXPathNodes(doc, xPath);
                                        if (nl_LDinst00_LN0[0].Attributes["lnType"] != null) type_LN0 = nl_LDinst00_LN0[0].Attributes["lnType"].Value;
                                        String LN0Desc = String.Empty;
                                        if (nl_LDinst00_LN0[0].Attributes["desc"] != null) LN0Desc = nl_LDinst00_LN0[0].Attributes["desc"].Value;
                                        LNodeOfInstance = new LNDefinition(LN0Desc, -1, LD, "", type_LN0, server);
                                        LD.LogicalNodes.Add(LNodeOfInstance);
                                    }
                                }

                                // Store LN information
                                foreach (XmlNode xn_LN in nl_server_LN0)
                                {
                                    // Obtain the values of the instance attributes
                                    String lnPrefix = xn_LN.Attributes["prefix"] != null ? xn_LN.Attributes["prefix"].Value : String.Empty;
                                    String desc = xn_LN.Attributes["desc"] != null ? xn_LN.Attributes["desc"].Value : String.Empty;
                                    int lnInst;
                                    // A missing or blank inst means LN0 and gives -1. Any other
                                    // value must parse as an integer or int.Parse throws.
                                    if (xn_LN.Attributes["inst"] != null && xn_LN.Attributes["inst"].Value.Trim() != String.Empty)
                                        lnInst = int.Parse(xn_LN.Attributes["inst"].Value);
                                    else
                                        lnInst = -1;
                                    String lnType = xn_LN.Attributes["lnType"] != null ? xn_LN.Attributes["lnType"].Value : String.Empty;
                                    // Add to LD's collection of LN definitions
                                    lnNode = new LNDefinition(desc, lnInst, logicalDevice, lnPrefix, lnType, server);
                                    logicalDevice.LogicalNodes.Add(lnNode);
                                    ((LNDefinition)lnNode).Assign(new List<IDataSetDefinition>());
                                    // The LN0 of the function's own logical device holds the data sets, if no other LN0 was stored before
                                    if (lnInst == -1 && LNodeOfInstance == null && LD.Inst.Equals(logicalDevice.Inst))
                                    {
                                        LNodeOfInstance = lnNode;
                                    }
                                }
                            }

                            if (LNodeOfInstance == null)
                            {
                                // With no LN0 to hold data sets, this access point is skipped
                                // entirely and is not added to the result.
                                continue;
                            }

                            // Store the data sets of the function in the LN0 holding them
                            List<IDataSetDefinition> dataSetList = new List<IDataSetDefinition>();
                            ((LNDefinition)LNodeOfInstance).Assign(dataSetList);
                            // The FCDAs are searched in the data-set LDevice's LN0, filtered by
                            // the function's ldInst. The LN part is left open for
                            // GetXPathQueryForFB to complete per instance.
                            xPath = "/SCL/IED/AccessPoint/Server/LDevice[@inst = '" + LDinst_00 + "']/LN0[@lnClass = 'LLN0']/DataSet/FCDA[@ldInst='" + typeNameSplit[0] + "' and concat(@prefix,@lnClass,@lnInst) = '";
                            xPath = GetXPathQueryForFB(nso, ((ICDSTypeDescriptor)(function.GetTypeDescriptor())).InternalTypeName, xPath);
                            if (typeNameSplit[1].Equals("LLN0", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // For LLN0 the FCDAs of any LN with the same lnClass in the
                                // function's LDevice are added. This reads lnClass from the first
                                // matched LN node.
                                xPath = xPath + "|/SCL/IED/AccessPoint/Server/LDevice[@inst = '" + LDinst_00 + "']/LN0[@lnClass = 'LLN0']/DataSet/FCDA[@ldInst='" + typeNameSplit[0] + "' and @lnClass='" + nl_server_LN0[0].Attributes["lnClass"].Value + "']";
                            }
                            XmlNodeList nl_FCDA = XMLHandler.GetXPathNodes(doc, xPath);
                            String prevDataSetName = String.Empty;
                            IDataSetDefinition dataSet = null;
                            foreach (XmlNode xn_FCDA in nl_FCDA)
                            {
                                String dataSetDesc = String.Empty, dataSetName = String.Empty, fc = String.Empty, doName = String.Empty, daName = String.Empty;
                                if (xn_FCDA.ParentNode.Attributes["name"] != null) dataSetName = xn_FCDA.ParentNode.Attributes["name"].Value;
                                if (xn_FCDA.ParentNode.Attributes["desc"] != null) dataSetDesc = xn_FCDA.ParentNode.Attributes["desc"].Value;
                                if (xn_FCDA.Attributes["daName"] != null) daName = xn_FCDA.Attributes["daName"].Value;
                                if (xn_FCDA.Attributes["doName"] != null) doName = xn_FCDA.Attributes["doName"].Value;
                                if (xn_FCDA.Attributes["fc"] != null) fc = xn_FCDA.Attributes["fc"].Value;
                                int fcdaLnInst = -1;
                                String lnRef = String.Empty;
                                if (logicalDevice == null)
                                {
                                    continue;
                                }
                                if (xn_FCDA.Attributes["prefix"] != null)
                                {
                                    lnRef = xn_FCDA.Attributes["prefix"].Value;
                                }
                                if (xn_FCDA.Attributes["lnClass"] != null)
                                {
                                    lnRef += xn_FCDA.Attributes["lnClass"].Value;
                                }
                                // A non-numeric lnInst leaves fcdaLnInst at -1 and is not appended
                                // to lnRef, so the FCDA is treated like an LN0 reference.
                                if (xn_FCDA.Attributes["lnInst"] != null)
                                {
                                    if (int.TryParse(xn_FCDA.Attributes["lnInst"].Value, out fcdaLnInst))
                                    {
                                        lnRef += xn_FCDA.Attributes["lnInst"].Value;
                                    }
                                    else
                                    {
                                        fcdaLnInst = -1;
                                    }
                                }
                                // Locate the logical node the FCDA refers to
                                if (lnRef.Equals("LLN0", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    xPath = "/SCL/IED/AccessPoint/Server/LDevice[@inst = '" + logicalDevice.Inst + "']/LN0[@lnClass = '" + lnRef + "']";
                                }
                                else
                                {
                                    xPath = "/SCL/IED/AccessPoint/Server/LDevice[@inst = '" + logicalDevice.Inst + "']/LN[concat(@prefix, @lnClass, @inst) = '" + lnRef + "']";
                                }
                                XmlNodeList nl_FCDA_LN = XMLHandler.GetXPathNodes(doc, xPath);
                                if (nl_FCDA_LN.Count > 0)
                                {
                                    lnNode = null;
                                    String lnType = nl_FCDA_LN[0].Attributes["lnType"].Value;
                                    // The FCDA's LN definition is matched by lnType, compared
                                    // case-insensitively, and by instance number. With no match
                                    // lnNode keeps the previous value, or null when no LN was
                                    // found.
                                    for (int i = 0; i < logicalDevice.LogicalNodes.Count; i++)
                                    {
                                        if (String.Compare(logicalDevice.LogicalNodes[i].TypeID, lnType, StringComparison.InvariantCultureIgnoreCase) == 0 && logicalDevice.LogicalNodes[i].Instance == fcdaLnInst)
                                        {
                                            lnNode = logicalDevice.LogicalNodes[i];
                                            break;
                                        }
                                    }
                                }
                                // A new data set starts
                                if (dataSetName != prevDataSetName)
                                {
                                    FCDAEntries = new List<IFCDAEntryDefinition>();
                                    dataSet = new DataSetDefinition(dataSetName, dataSetDesc, FCDAEntries, lnNode);
                                    dataSetList.Add(dataSet);
                                    prevDataSetName = dataSetName;
                                }
                                // FCDAEntries stays null only until the first data set is created.
                                // Because prevDataSetName starts empty, any FCDA whose DataSet has
                                // a name starts a set.
                                if (FCDAEntries != null)
                                {
                                    // The -1 passed here is the same LN0/no-instance marker used
                                    // for LN instances above.
                                    FCDAEntries.Add(new FCDAEntryDefinition(daName, doName, dataSet, fc, -1, lnNode));
                                }
                            }

                            server.Assign(logicalDeviceList);
                            collAccessPointDefs.Add(server);
                            break;
                        case "Client":
                            // search in Access Point Client
                            AccessPointClientDefinition client = new AccessPointClientDefinition(null, "", false, false, i_name);
                            // Fill XPath Query
                            xPath = GetXPathQueryForFB(nso, ((ICDSTypeDescriptor)(function.GetTypeDescriptor())).InternalTypeName,"/SCL/IED/AccessPoint/Client/LDevice[@inst = '" + typeNameSplit[0] + "']/LN[concat(@prefix, @lnClass, @inst) = '");
                            XmlNodeList nl_client_LN0 = XMLHandler.GetXPathNodes(doc, xPath);
                            lnList = new List<ILNDefinition>();
                            // Client LNs have no logical device (null) and default to instance 1
                            // when inst is absent. Convert.ToInt32 throws on non-numeric text.
                            foreach (XmlNode xn_LN in nl_client_LN0)
                            {
                                // Obtain the values of the instance attributes
                                String lNCls = "", desc = "", lnPrefix = "";
                                int lnInst = 1;
                                if (xn_LN.Attributes["desc"] != null) desc = xn_LN.Attributes["desc"].Value;
                                if (xn_LN.Attributes["inst"] != null) lnInst = Convert.ToInt32(xn_LN.Attributes["inst"].Value);
                                if (xn_LN.Attributes["prefix"] != null) lnPrefix = xn_LN.Attributes["prefix"].Value;
                                if (xn_LN.Attributes["lnType"] != null) lNCls = xn_LN.Attributes["lnType"].Value;
                                // Add to collection of LN definitions
                                lnList.Add(new LNDefinition(desc, lnInst, null, lnPrefix, lNCls, client));
                            }
                            client.Assign(lnList);
                            collAccessPointDefs.Add(client);
                            break;
                        default: break;
                    }
                }
            }

            if (collAccessPointDefs.Count > 0)
            {
                // Progress is reported only when at least one access point was found.
                OnReportProgressEvent(1, 127);
            }

            return collAccessPointDefs;
        }

        //***********************************************************************************
        /// <summary>
        /// Get the SCL extract for IED services
        /// </summary>
        /// <param name="nso">IPCMNavigatorStructureObject</param>
        /// <returns>FileInfo (...::=SclIedServicesLocation)</returns>
        //***********************************************************************************
        public FileInfo GetIEDServicesSCL(PCMInterfaces.IPCMNavigatorStructureObject nso)
        {
            // Initialize variables
            string servicesSclLocation;

            // Create a folder in SCL package folder
            // Export Info in IED...\FIConPackImportedCID\SclTemp\...
            // We should specify some unique subdirectory name. If we want the SCL file dispatcher to delete the file afterwards or not
            // We can delete the folder if we create it with GuidValue! Because it can not exist by accident, when the dispatcher is done
            // If the folder is not eraseable, we have to verify that it does not be there already when called.
            try
            {
                // A file already written for this IED GUID is reused unchanged. It is only rebuilt
                // after the temp folder is erased.
                servicesSclLocation = System.IO.Path.Combine(CreateTempDirectory(nso), "GetIEDServicesSCL.xml");
                if( System.IO.File.Exists( servicesSclLocation ) )
                {
                    return new FileInfo( servicesSclLocation );// already been created nothing to do!
                }
            }
            catch
            {
                return null;
            }

            // Get IED's services element from SCL type data
            string xPath = "/SCL/IED";
            XmlDocument scl = new XmlDocument();
            scl.PreserveWhitespace = true;
            XmlDocument doc = typeDataDocCache.Fetch();

            XmlNodeList xnl = XMLHandler.GetXPathNodes(doc, xPath);
            if (xnl.Count > 0)
            {
                XmlElement xeSclIED = (XmlElement)xnl[0];
                // ancestor-or-self yields SCL and then IED in document order. Each is imported
                // shallow, which gives a bare SCL/IED chain with attributes and no children.
                xnl = xeSclIED.SelectNodes("ancestor-or-self::*");
                // Append element container of services
                XmlNode node = null;
                foreach (XmlNode xn in xnl)
                {
                    if (node == null)
                    {
                        // The declaration must be the first child, before the root element.
                        scl.AppendChild(scl.CreateNode(XmlNodeType.XmlDeclaration, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>", ""));    // hardcoded for now since DTD does not allow for other encodings...
                        scl.AppendChild(scl.ImportNode(xn, false));
                        node = scl.LastChild;
                    }
                    else
                    {
                        node.AppendChild(scl.ImportNode(xn, false));
                        node = node.LastChild;
                    }
                }
                // Append services element
                xPath = xPath + "/Services";
                xnl = XMLHandler.GetXPathNodes(doc, xPath);
                foreach (XmlNode xn in xnl)
                {
                    node.AppendChild(scl.ImportNode(xn, true));
                }
            }
            xnl = null;

            // When no IED is found, an empty document is still written and its FileInfo returned.
            XmlTextWriter textWriter = new XmlTextWriter(servicesSclLocation, Encoding.UTF8);
            scl.WriteContentTo(textWriter);
            textWriter.Flush();
            textWriter.Close();
            scl = null;
            textWriter = null;

            return new FileInfo(servicesSclLocation);
        }

        //***********************************************************************************
        /// <summary>
        /// Construct the internal address with default mapping
        /// </summary>
        /// <param name="signal">ISignal</param>
        /// <param name="gooseInfo">String</param>
        /// <returns>Constructed string representing the internal address with default mapping</returns>
        //***********************************************************************************
        public string GetInternalAddress(PCMInterfaces.IPCMNavigatorStructureObject nso, ISignal signal, string gooseInfo)
        {
            // Split the goose info string by ','
            string[] ad_nd_fc_da_attr = gooseInfo.Split(new Char[] { ',' });

            // If signal is null then return empty string because no connection can be established between goose and logics
            if (signal == null)
            {
                new PCMToolMessage("Null ISignal parameter to GetInternalAddress", Logging.Category.FatalError);
                return "";
            }

            string ad, nd, fc, dataPoint;
            // Initialize ad, nd, fc, dataPoint to empty string 
            ad = nd = fc = dataPoint = "";
            bool fbWithBehavior = false;
            bool conversionFunction = false;
            Boolean invertedSignal = false;
            string Axxx = "A";
            string LXXX = "0";
            string logicType = "OR";
            string mapStrategy = "Dynamic";

            // This compares the runtime class name, so only objects of a class literally named
            // "Signal" can mark a block with behaviour.
            if (string.Compare(signal.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                if (signal.FBlock.GetTypeDescriptor().LogicType != LogicType.Unknown)
                {
                    fbWithBehavior = true;
                }
            }
            // A block counts as a conversion function when its InternalTypeName is in the list
            // read at construction.
            conversionFunction = conversionFunctions.Contains(((ICDSTypeDescriptor)(signal.FBlock.GetTypeDescriptor())).InternalTypeName);

            // A plain signal maps directly to its own InternalTypeName. Only logic or conversion
            // blocks are resolved through their connections.
            if (fbWithBehavior == false && conversionFunction == false)
            {
                dataPoint = ((ICDSTypeDescriptor)(signal.GetTypeDescriptor())).InternalTypeName;
            }
            else if((fbWithBehavior == true) || conversionFunction == true)
            {
                // Dynamic mapping of goose data object to any of (*.Logics, *.Signal and *.Channel) instance must occur
                if (signal.FBlock.GetTypeDescriptor().LogicType != LogicType.Unknown)
                { 
                    // A NOT block flips the inversion flag and keeps the default "OR". Any other
                    // known logic type is written in upper case as logicType.
                    if (signal.FBlock.GetTypeDescriptor().LogicType == LogicType.NOT)
                        invertedSignal = !invertedSignal;
                    else
                        logicType = signal.FBlock.GetTypeDescriptor().LogicType.ToString().ToUpperInvariant();
                }
                if (conversionFunction == true)
                    logicType = ((ICDSTypeDescriptor)(signal.FBlock.GetTypeDescriptor())).InternalTypeName;

                // Initialize the Conpack utilities
                ConPackUtilities.ConPackUtilities conUtils = new ConPackUtilities.ConPackUtilities();

                List<IConnectableObject> validTargets = new List<IConnectableObject>();
                Dictionary<IConnectableObject, List<string>> map_ConObj_targetSignalList = new Dictionary<IConnectableObject, List<string>>();
                List<ISignal> visitedSignals = new List<ISignal>();

                // ResolveTargetSignal may change logicType, the inversion flag, the target list
                // and conversionFunctions through ref.
                conUtils.ResolveTargetSignal(signal, ref validTargets, ref logicType, ref invertedSignal, ref map_ConObj_targetSignalList, ref visitedSignals, ref conversionFunctions);
                // A leading "!" in logicType carries the inversion into the address. This keeps
                // the prefix consistent with the final flag in both directions.
                if (invertedSignal && !logicType.StartsWith("!")) logicType = "!" + logicType;            // make sure the value gets too inverted in the data template
                else if (!invertedSignal && logicType.StartsWith("!")) logicType = logicType.Substring(1);
                // Without a resolved target there is no data point, so an empty address is
                // returned.
                if (validTargets.Count == 0)
                {
                    new PCMToolMessage("Logics was not connected when Goose was mapped to it!!!", Logging.Category.FatalError);
                    return "";
                }
                if( validTargets.Count > 1 )
                {
                    new PCMToolMessage( "Logics was connected to many targets. Picking one.", Logging.Category.FatalError );
                }
                // When there are several targets, each iteration overwrites dataPoint, so the last
                // target in the list wins.
                foreach (IConnectableObject targetCO in validTargets)
                {
                    // A target whose class is not named "Signal" is cast to IChannel. Any other
                    // type would throw here.
                    if (string.Compare(targetCO.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        dataPoint = ((ICDSTypeDescriptor)(((ISignal)targetCO).GetTypeDescriptor())).InternalTypeName;
                    }
                    else
                    {
                        dataPoint = ((ICDSTypeDescriptor)(((IChannel)targetCO).GetTypeDescriptor())).InternalTypeName;
                    }
                }
            }                           

            // GetUpperBound(0) == 3 means exactly four comma-separated fields: ad, nd, fc and the
            // A-part. Any other count is rejected after the target resolution above has already
            // run.
            if (ad_nd_fc_da_attr.GetUpperBound(0) == 3)
            {
                ad = ad_nd_fc_da_attr[0];
                nd = ad_nd_fc_da_attr[1];
                fc = ad_nd_fc_da_attr[2];
                Axxx = ad_nd_fc_da_attr[3];
            }
            else
            {
                new PCMToolMessage("Invalid gooseInfo parameter to GetInternalAddress", Logging.Category.FatalError);
                return "";
            }

            // This gives eight fields, which GetSignal requires. Example: gooseInfo
            // "LD0,LLN0,ST,A1" with data point "X.Out" and no inversion gives
            // "LD0,LLN0,ST,X.Out,A1,0,OR,Dynamic".
            string internalAddr = ad + "," + nd + "," + fc + "," + dataPoint + "," + Axxx + "," + LXXX + "," + logicType + "," + mapStrategy;

            return internalAddr;
        }

        //*********************************************************************************************************
        /// <summary>
        /// Obtains the LN definitions of a function block
        /// </summary>
        /// <param name="nso">IPCMNavigatorStructureObject</param>
        /// <param name="Function">IFunctionBlock</param>
        /// <returns>AP List</returns>
        //*********************************************************************************************************
        public List<IAccessPointDefinition> GetLNDefinitions(IPCMNavigatorStructureObject nso, IFunctionBlock Function)
        {
            // Note! This method assumes, that the SCL (process view) of the IED has been updated.
            // The typedatadoc in the dispatcher is the same cached doc as in the common dispatcher

            // Create a collection of AP definition to be returned by this method
            List<IAccessPointDefinition> collAccessPointDefs = null;

            String xPath_AccessPoint = "/SCL/IED/AccessPoint";

            String FDFILEpath = String.Empty;

            try
            {
                // Any failure while finding the device file path is ignored here. The AD file path
                // is then tried below.
                FDFILEpath = ConPackUtilities.ConPackUtilities.GetDeviceFilePath(GetParentIEDNso(nso));
            }
            catch { }

            // FDFILEpath is not read again in this method.
            if (String.IsNullOrEmpty(FDFILEpath) || (File.Exists(FDFILEpath) == false))
                FDFILEpath = ConPackUtilities.ConPackUtilities.GetADFilePath(GetParentIEDNso(nso));
                        
            // the default Logical Device (LD) order number of an IED
            String LDinst_00 = "LD0";

            String[] typeNameSplit = null;
            // Only resolve the LNDefinitions for FunctionBlock instances - Omit all system level functions
            if (Function.GetTypeDescriptor().IsSystemFunction == false)
            {
                // Split the type name by '.' 
                typeNameSplit = (((ICDSTypeDescriptor)(Function.GetTypeDescriptor())).InternalTypeName).Split(new Char[] { '.' });
            }

            // The name must have at least two '.'-separated parts, and system functions are never
            // resolved. Both cases end in the invalidFunctionName message and a null result.
            if (typeNameSplit != null && typeNameSplit.Length > 1 && Function.GetTypeDescriptor().IsSystemFunction == false)
            {
                XmlDocument doc = typeDataDocCache.Fetch();
                // Get the Server section from SCL
                String xPath = xPath_AccessPoint + "/*";
                XmlNodeList nl_tag_var = XMLHandler.GetXPathNodes(doc, xPath);
                nl_tag_var = XMLHandler.GetXPathNodes(doc, xPath);

                // Let us find the number of instances "n" and then after that create "n" number of Access points of type server
                if (nl_tag_var.Count > 0)
                {
                    // The result stays null when the IED has no AccessPoint child elements, rather
                    // than being an empty list.
                    collAccessPointDefs = new List<IAccessPointDefinition>();
                }

                foreach (XmlNode xn_var in nl_tag_var)
                {
                    // Obtain the name of the node being searched 
                    // e.g "AccessPoint@name" attribute
                    String i_name = String.Empty;

                    // Obtain the router flag, clock flag
                    Boolean router = false;
                    Boolean clock = false;
                    if (xn_var.ParentNode.Attributes["name"] != null) i_name = xn_var.ParentNode.Attributes["name"].Value.ToString();
                    if (xn_var.ParentNode.Attributes["router"] != null) router = Convert.ToBoolean(xn_var.ParentNode.Attributes["router"].Value.ToString());
                    if (xn_var.ParentNode.Attributes["clock"] != null) clock = Convert.ToBoolean(xn_var.ParentNode.Attributes["clock"].Value.ToString());

                    switch (xn_var.Name)
                    {
                        case "Server":
                            // search in Access Point Server
                            AccessPointServerDefinition server = new AccessPointServerDefinition(null, "", clock, router, i_name);
                            List<ILNDefinition> lnTemporaryList = null;
                            
                            // Obtain the lntype for LLN0Q Function
                            xPath = xPath_AccessPoint + "/Server/LDevice[@inst = '" + typeNameSplit[0] + "']/LN0[@lnClass = 'LLN0']";
                            XmlNodeList nl_server_LN0 = XMLHandler.GetXPathNodes(doc, xPath);
                            String type = String.Empty;
                            if (nl_server_LN0.Count > 0)
                            {
                                if (nl_server_LN0[0].Attributes["lnType"] != null) type = nl_server_LN0[0].Attributes["lnType"].Value.ToString();
                            }

                            // For LLN0, LN0 is considered as LN, so xPath is '@lnClass= LLN0'
                            xPath = GetXPathQueryForFB(nso, ((ICDSTypeDescriptor)(Function.GetTypeDescriptor())).InternalTypeName, xPath_AccessPoint + "/Server/LDevice[@inst = '" + typeNameSplit[0] + "']/LN[concat(@prefix, @lnClass, @inst) = '");
                            if (typeNameSplit[1].Equals("LLN0", StringComparison.InvariantCultureIgnoreCase))
                            {
                                xPath = xPath + "|" + xPath_AccessPoint + "/Server/LDevice[@inst = '" + typeNameSplit[0] + "']/LN0[@lnClass = 'LLN0']";
                            }
                            nl_server_LN0 = XMLHandler.GetXPathNodes(doc, xPath);
                            lnTemporaryList = new List<ILNDefinition>();
                            ILDeviceDefinition LD = null;
                            List<ILDeviceDefinition> logicalDeviceList = new List<ILDeviceDefinition>();
                            String desc = String.Empty, lnInst = String.Empty;

                            if (nl_server_LN0.Count > 0)
                            {
                                if (nl_server_LN0[0].ParentNode.Attributes["desc"] != null) desc = nl_server_LN0[0].ParentNode.Attributes["desc"].Value.ToString();
                                if (nl_server_LN0[0].ParentNode.Attributes["inst"] != null) lnInst = nl_server_LN0[0].ParentNode.Attributes["inst"].Value.ToString();
                                LD = new LDeviceDefinition(server, desc, lnInst, type, lnTemporaryList);
                                logicalDeviceList.Add(LD);
                            }
                            // Store LN information
                            foreach (XmlNode xn_LN in nl_server_LN0)
                            {
                                // Obtain the values of the instance attributes
                                String lNCls = "", lnPrefix = "", lnDesc = "";
                                Int32 lnInst_int;
                                if (xn_LN.Attributes["desc"] != null) lnDesc = xn_LN.Attributes["desc"].Value.ToString();
                                // An empty or absent inst marks LN0 as -1. Convert.ToInt32 throws
                                // on non-numeric text.
                                if (xn_LN.Attributes["inst"] != null && xn_LN.Attributes["inst"].Value.Equals(String.Empty) == false) lnInst_int = Convert.ToInt32(xn_LN.Attributes["inst"].Value.ToString());
                                else lnInst_int = -1;
                                if (xn_LN.Attributes["prefix"] != null) lnPrefix = xn_LN.Attributes["prefix"].Value.ToString();
                                if (xn_LN.Attributes["lnType"] != null) lNCls = xn_LN.Attributes["lnType"].Value.ToString();
                                // Add to LD's collection of LN definitions
                                lnTemporaryList.Add(new LNDefinition(lnDesc, lnInst_int, LD, lnPrefix, lNCls, server));
                            }

                            // If no LN at all is saved from SCL than no point in storing logical device too
                            // Store the LD0 LN0 first 
                            if (nl_server_LN0.Count == 0)
                            {
                                // In this case, also some problem with local AD and order reference. So local AD is not opening at all
                                // Create LN0 for this scenario from the data in the Resource AD
                                xPath = xPath_AccessPoint + "/Server/LDevice[@inst = '" + typeNameSplit[0] + "']/LN0[@lnClass = 'LLN0']";
                                nl_server_LN0 = XMLHandler.GetXPathNodes(doc, xPath);

                                if (nl_server_LN0.Count > 0)
                                {
                                    if (nl_server_LN0[0].ParentNode.Attributes["desc"] != null) desc = nl_server_LN0[0].ParentNode.Attributes["desc"].Value.ToString();
                                    if (nl_server_LN0[0].ParentNode.Attributes["inst"] != null) lnInst = nl_server_LN0[0].ParentNode.Attributes["inst"].Value.ToString();
                                    LD = new LDeviceDefinition(server, desc, lnInst, type, lnTemporaryList);
                                    logicalDeviceList.Add(LD);
                                }
                            }
                            
                            // Now store the default LN0 of the LD0 logical device, if the function is not from LD0
                            if( typeNameSplit[0].Equals( LDinst_00, StringComparison.InvariantCultureIgnoreCase ) == false)
                            {
                                xPath = xPath_AccessPoint + "/Server/LDevice[@inst = '" + LDinst_00 + "']/LN0[@lnClass = 'LLN0']";
                                String lNTypeLN0_LDinst00 = string.Empty;
                                List<ILNDefinition> lnList_LDinst00Temp = new List<ILNDefinition>();
                                nl_server_LN0 = XMLHandler.GetXPathNodes(doc, xPath);
                                if (nl_server_LN0.Count > 0)
                                {
                                    if (nl_server_LN0[0].ParentNode.Attributes["desc"] != null) desc = nl_server_LN0[0].ParentNode.Attributes["desc"].Value.ToString();
                                    if (nl_server_LN0[0].ParentNode.Attributes["inst"] != null) lnInst = nl_server_LN0[0].ParentNode.Attributes["inst"].Value.ToString();
                                    // Obtain the lNodeType
                                    if (nl_server_LN0[0].Attributes["lnType"] != null) lNTypeLN0_LDinst00 = nl_server_LN0[0].Attributes["lnType"].Value.ToString();
                                    LD = new LDeviceDefinition(server, desc, lnInst, lNTypeLN0_LDinst00, lnList_LDinst00Temp);
                                    logicalDeviceList.Add(LD);

                                    String lNCls = "", lnPrefix = "", lnDesc = "";
                                    Int32 lnInst_int;
                                    if (nl_server_LN0[0].Attributes["desc"] != null) lnDesc = nl_server_LN0[0].Attributes["desc"].Value.ToString();
                                    if (nl_server_LN0[0].Attributes["inst"] != null && nl_server_LN0[0].Attributes["inst"].Value.Equals(String.Empty) == false) 
                                        lnInst_int = Convert.ToInt32(nl_server_LN0[0].Attributes["inst"].Value.ToString());
                                    else lnInst_int = -1;
                                    if (nl_server_LN0[0].Attributes["prefix"] != null) lnPrefix = nl_server_LN0[0].Attributes["prefix"].Value.ToString(); // Optional
                                    if (nl_server_LN0[0].Attributes["lnType"] != null) lNCls = nl_server_LN0[0].Attributes["lnType"].Value.ToString();
                                    lnList_LDinst00Temp.Add(new LNDefinition(lnDesc, lnInst_int, LD, lnPrefix, lNCls, server));
                                }
                            }
                            server.Assign(logicalDeviceList);

                            // The list was created only when AccessPoint children exist, and this
                            // line runs inside that loop.
                            collAccessPointDefs.Add(server);
                            
                            logicalDeviceList = null;
                            lnTemporaryList = null;
                            nl_server_LN0 = null;
                            break;
                        case "Client":
                            // search in Access Point Client
                            // Fill XPath Query                            
                            xPath = GetXPathQueryForFB(nso, ((ICDSTypeDescriptor)(Function.GetTypeDescriptor())).InternalTypeName, xPath_AccessPoint + "/Client/LDevice[@inst = '" + typeNameSplit[0] + "']/LN[concat(@prefix, @lnClass, @inst) = '");
                            XmlNodeList nl_client_LN0 = XMLHandler.GetXPathNodes(doc, xPath);
                            List<ILNDefinition> lnList = new List<ILNDefinition>();
                            AccessPointClientDefinition client = new AccessPointClientDefinition(null, "", false, false, i_name);
                            foreach (XmlNode xn_LN in nl_client_LN0)
                            {
                                // Obtain the values of the instance attributes
                                String lNCls = "", lnPrefix = "", lnDesc = "";
                                Int32 lnInst_int = 1;
                                if (xn_LN.Attributes["desc"] != null) lnDesc = xn_LN.Attributes["desc"].Value.ToString();
                                if (xn_LN.Attributes["inst"] != null) lnInst_int = Convert.ToInt32(xn_LN.Attributes["inst"].Value.ToString());
                                if (xn_LN.Attributes["prefix"] != null) lnPrefix = xn_LN.Attributes["prefix"].Value.ToString(); // Optional
                                if (xn_LN.Attributes["lnType"] != null) lNCls = xn_LN.Attributes["lnType"].Value.ToString();
                                // Add to collection of LN definitions
                                lnList.Add(new LNDefinition(lnDesc, lnInst_int, null, lnPrefix, lNCls, client));
                            }
                            client.Assign(lnList);
                            collAccessPointDefs.Add(client);
                            
                            lnList = null;
                            nl_client_LN0 = null;
                            break;
                        default: break;
                    }
                }
            }
            else
            {
                new PCMToolMessage(resourceManager.GetString("invalidFunctionName"), Logging.Category.FatalError);
            }

            return collAccessPointDefs;
        }

        //***********************************************************************************
        /// <summary>
        /// Get the Logical Node instance data from the data template
        /// </summary>
        /// <param name="nso">IPCMNavigatorStructureObject</param>
        /// <param name="Function">IFunctionBlock</param>
        /// <param name="FunctionSCL">FileInfo</param>
        /// <returns>Return the file info for the saved file, that contains info about logical Device it belongs to, Logical Node Desc. and Inputs etc.</returns>
        //***********************************************************************************
        public FileInfo GetLNInstanceValSCL(IPCMNavigatorStructureObject nso, IFunctionBlock Function, FileInfo FunctionSCL)
        {
            // Logical device default is LD0. If it is not LD0, the certain special sections (GOOSE, C37.94 Communication Settings etc.) are not Instantiated in the
            // SCL file which will have some meaning only if we need it to have.
            bool LD0Function = true;
            // Default logical device is LD0. Also note that the following variable is string and not a constant in on IED directly from SCL file being read to express the intent
            String LDinst_00 = "LD0";
            string servicesSclLocation;

            #region *** Bad code with Hard coded path! Server/LDevice/LN/... ***
            string functionName = ((ICDSTypeDescriptor)(Function.GetTypeDescriptor())).InternalTypeName;

            // SW_TechKey - Bug Fix 4385
            bool isTechkeyModified = false;
            // A changed SCLTechnicalKey is detected by comparing it with the static value and then
            // storing the new value. isTechkeyModified is set on every call where the property
            // exists, so every cached file gets the current key.
            if (nso.Dso.HasProperty("SCLTechnicalKey"))
            {
                isTechkeyModified = true;
                if (!technicalKey.Equals(nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString()))
                {
                    technicalKey = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();
                }
            }

            // Logical devices are formed by .. Instance names like LDName_LDInst From some of the Other Instance names like (LLN0_(Inst),GGIO1_(Inst) etc.)
            // From these logical.device. So that right Instance of algorithm is taken before forming GOOSE messages to many IEDs Which are effected by this existing function
            String[] splitName = functionName.Split(new Char[] { '_' });
            // As in GetDataSetLNDefinitions, an '_' split is kept only with three or more parts,
            // and otherwise the name is split on '.'.
            if (splitName.Length < 3)
            {
                // Split the type name by '.' - typed name e.g.  "LN1.LSVS"
                // NOTE - This will not be correct if type names contain '.' (dot) e.g "LN1.1.LSVS". So, we first split by _ and if we could not get 3 parts, then try for '.'
                splitName = (((ICDSTypeDescriptor)(Function.GetTypeDescriptor())).InternalTypeName).Split(new Char[] { '.' });
            }

            // This lets the UI process pending messages during a long run, so re-entrant UI calls
            // can run here.
            System.Windows.Forms.Application.DoEvents();

            // At least two parts are needed, because splitName[0] is used as the LDevice inst.
            if (splitName.Length < 2)
            {
                new PCMToolMessage(resourceManager.GetString("invalidFunctionName"), Logging.Category.FatalError);
                return FunctionSCL;
            }

            #endregion

            try
            {
                // The cached file name contains the function's InternalTypeName, so each function
                // in an IED has its own file.
                servicesSclLocation = System.IO.Path.Combine(CreateTempDirectory(GetParentIEDNso(nso)), "GetLNInstanceValSCL." + ((ICDSTypeDescriptor)(Function.GetTypeDescriptor())).InternalTypeName + ".xml");
                // Only recall the function if the function has a true variant of this function already. 
                if( isTechkeyModified && System.IO.File.Exists(servicesSclLocation ))
                {
                    {
                        XmlDocument tempDoc = new XmlDocument();
                        tempDoc.PreserveWhitespace = false;
                        tempDoc.Load(servicesSclLocation);
                        XmlNodeList nl_iedName = XMLHandler.GetXPathNodes(tempDoc, "/SCL/IED/AccessPoint/Server/LDevice/LN/Inputs/ExtRef");
                        foreach(XmlNode xN_iedName in nl_iedName )
                        {
                            if( xN_iedName.Attributes["iedName"] != null )
                                xN_iedName.Attributes["iedName"].Value = technicalKey;
                        }
                        tempDoc.Save( servicesSclLocation );
                        tempDoc = null;
                        return new FileInfo(servicesSclLocation) ;// Nothing changed since last call and therefore buffered file is returned
                    }
                }
                else if( System.IO.File.Exists( servicesSclLocation ) )
                {
                    return new FileInfo(servicesSclLocation);// already been created nothing to do!
                }
            }
            catch
            {
                // When the temp location cannot be prepared or the cached file cannot be updated,
                // the input file is handed back unchanged.
                return FunctionSCL;
            }

            // Logical device default is LD0. If it is not LD0, we discard some portion from the buffered FunctionSCL and Change/Replace it with commands from this function
            if (string.Compare(splitName[0], LDinst_00, StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                LD0Function = false;
            }

            /**
             * From the FDFile or the AD File, get the SCL section required.
             * Start with AccessPoint, LDevice, LN0, LN, DOI, DAI, Inputs(skip this Inputs Section) and SettingControl
             */

            // Read the buffered output of this function, which is uncomplete SCL section for this Function only. 
            // Eg: Because this function does not generate GOOSE interface from anywhere!

            XmlDocument functionSCL = new XmlDocument();
            functionSCL.PreserveWhitespace = false;
            functionSCL.Load(FunctionSCL.FullName);

            // Create output XmlFile for saving output
            XmlDocument res_doc = new XmlDocument();
            res_doc.PreserveWhitespace = true;

            XmlNodeList xnl_doi = null;

            XmlElement xeSclLN0;
            XmlNode xn, xnSclLN0, xnSclLD, xnSCL;

            string xPath;
            String xPath_AccessPoint = String.Empty;
            xPath_AccessPoint = "/SCL/IED/AccessPoint/Server";
            xPath = xPath_AccessPoint + "/LDevice[@inst = '" + splitName[0] + "']/LN0";

            // The skeleton is taken from the function SCL passed in, while DOI and Inputs content
            // comes from the type data document.
            xnl_doi = XMLHandler.GetXPathNodes(functionSCL, xPath);

            xnSCL = null;
            xnSclLN0 = null;

            List<string> outGooseMsgLDList = new List<string>();

            if (xnl_doi.Count > 0)
            {
                xeSclLN0 = (XmlElement)xnl_doi[0];
                // ancestor::* excludes LN0 itself and yields SCL, IED, AccessPoint, Server and
                // LDevice in document order. Each is copied shallow to rebuild the path.
                xnl_doi = xeSclLN0.SelectNodes("ancestor::*");

                xn = xnSCL;
                xnSclLN0 = null;
                xnSclLD = null;
                foreach (XmlNode xn2 in xnl_doi)
                {
                    if (xn == null)
                    {
                        res_doc.AppendChild(res_doc.CreateNode(XmlNodeType.XmlDeclaration, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>", ""));    // hardcoded for now since DTD does not allow for other encodings...
                        res_doc.AppendChild(res_doc.ImportNode(xn2, false));
                        xn = res_doc.LastChild;
                        xnSCL = xn;
                    }
                    else
                    {
                        // The SCL root is imported only once. The check keeps a later SCL entry
                        // from being nested inside itself.
                        if (xn2.Name.Equals("SCL", StringComparison.InvariantCulture) == false)
                        {
                            xn.AppendChild(res_doc.ImportNode(xn2, false));
                            xn = xn.LastChild;
                            if (xn.Name.Equals("LDevice", StringComparison.InvariantCulture))
                            {
                                xnSclLD = xn;
                            }
                        }
                    }
                }

                // Select all subelements
                xPath = xPath_AccessPoint + "/LDevice[@inst = '" + splitName[0] + "']/LN0/*";

                // Obtain the configuration XML document - In this case CommonSimpleAD
                XmlDocument doc = typeDataDocCache.Fetch();
                XmlNodeList xnl_xxdi = XMLHandler.GetXPathNodes(doc, xPath);

                // Search output resource
                foreach (XmlNode xn1 in xnl_xxdi)
                {
                    if (xnSclLN0 == null)
                    {
                        // LN0 is imported shallow, and only once the type data shows it has
                        // children. An LN0 without children is therefore absent from the output.
                        xnSclLD.AppendChild(res_doc.ImportNode(xn1.ParentNode, false));
                        xnSclLN0 = xnSclLD.LastChild;
                    }

                    // Of LN0's children only DOI and SettingControl are copied. DataSets, control
                    // blocks and Inputs are left out.
                    if (xn1.LocalName.Equals("DOI", StringComparison.InvariantCultureIgnoreCase) || xn1.LocalName.Equals("SettingControl", StringComparison.InvariantCultureIgnoreCase))
                    {
                        xnSclLN0.AppendChild(res_doc.ImportNode(xn1, true));
                    }
                }
                // Create void node for Logical Node
                xPath = GetXPathQueryForFB(nso, ((ICDSTypeDescriptor)(Function.GetTypeDescriptor())).InternalTypeName, xPath_AccessPoint + "/LDevice[@inst = '" + splitName[0] + "']/LN[concat(@prefix, @lnClass, @inst) = '");

                XmlNodeList nl_tag_var = XMLHandler.GetXPathNodes(functionSCL, xPath);

                xn = xnSclLD;
                foreach (XmlNode xn_XXN in nl_tag_var)
                {
                    // The LN is copied shallow from the function SCL, and its children are taken
                    // from the type data document below.
                    xn.AppendChild(res_doc.ImportNode(xn_XXN, false));
                    xn = xn.LastChild;

                    // The LN is located with or without the prefix. Both branches need lnClass and
                    // inst on the copied LN.
                    if (xn.Attributes["prefix"] != null)
                    {
                        xPath = xPath_AccessPoint + "/LDevice[@inst = '" + splitName[0] + "']/LN[concat(@prefix, @lnClass, @inst) ='" + xn.Attributes["prefix"].Value + xn.Attributes["lnClass"].Value + xn.Attributes["inst"].Value + "']";
                    }
                    else
                    {
                        // Since not all LN's are Prefixed
                        xPath = xPath_AccessPoint + "/LDevice[@inst = '" + splitName[0] + "']/LN[concat(@lnClass, @inst) ='" + xn.Attributes["lnClass"].Value + xn.Attributes["inst"].Value + "']";
                    }                    

                    // Obtain the LN element's children in AD.
                    // Inside XXN of SCD of FDfile, only DOI/DAI or Inputs or SettingControl can be there
                    XmlNodeList xnl_nl_doi = XMLHandler.GetXPathNodes(doc, xPath + "/*");

                    // Iterate through all the child elements i.e DOI/DAI or Inputs or SettingControl
                    foreach (XmlNode xn_nl_doi in xnl_nl_doi)
                    {
                        // Before we iterate below to copy the xn_nl_doi part, inlcuding Subchildren recursively
                        // We Change the iedName of all the Inputs of the Function in SCL to the TechKey of IED, Which is the Server..                        
                        if (xn_nl_doi.LocalName.Equals("Inputs", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // xnl_inpts/IED/LN0/Inputs/ExtRef
                            foreach (XmlNode xn_expRefInp in xn_nl_doi.ChildNodes) // Only three inputs for a function
                            {
                                // The iedName is overwritten on the type data node before import,
                                // so the stored type data keeps the key as well.
                                if (xn_expRefInp.Attributes["iedName"] != null)
                                    xn_expRefInp.Attributes["iedName"].Value = technicalKey;
                            }
                        }
                        // Now we copy the Section XpathQuery above and add its children recursively(right now DOI/DAI or Inputs or SettingControl)                        
                        xn.AppendChild(res_doc.ImportNode(xn_nl_doi, true));
                    }
                    // The cursor returns to the LDevice so that the next LN becomes a sibling.
                    xn = xn.ParentNode;
                }
                if (!LD0Function)
                {
                    // Fetch the LN0 of LD0 from the buffered function SCL
                    xPath = xPath_AccessPoint + "/LDevice[@inst = '" + LDinst_00 + "']/LN0";
                    xnl_doi = XMLHandler.GetXPathNodes(functionSCL, xPath);
                    // Some Services etc. Will not get reflected, if this section is not inserted
                    if (xnl_doi.Count > 0)
                    {
                        // Append the LD0 logical device with its LN0 below the server of the result document.
                        // Because we do not need to deal with DataTypeTemplates Section here, because it is copied from the buffered function SCL.
                        xn = XMLHandler.GetXPathNodes(res_doc, xPath_AccessPoint)[0];
                        xnSclLN0 = null;
                        xnSclLD = null;

                        foreach (XmlNode xn_00 in xnl_doi)
                        {
                            xn.AppendChild(res_doc.ImportNode(xn_00.ParentNode, false));
                            xnSclLD = xn.LastChild;
                            xnSclLD.AppendChild(res_doc.ImportNode(xn_00, false));
                            xnSclLN0 = xnSclLD.LastChild;
                        }
                        // Change XPath         
                        xPath = xPath_AccessPoint + "/LDevice[@inst = '" + LDinst_00 + "']/LN0/DOI";
                        // Select all DOI in LN0
                        xnl_doi = XMLHandler.GetXPathNodes(doc, xPath);
                        // Only DOI elements are selected here, so the SettingControl check below
                        // never matches.
                        foreach (XmlNode xn5 in xnl_doi)
                        {
                            if (xnSclLN0 == null)
                            {
                                xnSclLD.AppendChild(res_doc.ImportNode(xn5.ParentNode, false));
                                xnSclLN0 = xnSclLD.LastChild;
                            }
                            if (xn5.LocalName.Equals("DOI", StringComparison.InvariantCultureIgnoreCase) || xn5.LocalName.Equals("SettingControl", StringComparison.InvariantCultureIgnoreCase))
                            {
                                xnSclLN0.AppendChild(res_doc.ImportNode(xn5, true));
                            }
                        }
                    }
                }
                // Insert DataTypeTemplates Section At last
                // Change XPath
                xPath = "/SCL/DataTypeTemplates";
                // Create Void node for data template section!!                
                xnl_doi = XMLHandler.GetXPathNodes(functionSCL, xPath);

                // DataTypeTemplates is appended last, as a deep copy of the function SCL's section
                // placed directly under the SCL root.
                if (xnl_doi.Count > 0)
                {
                    xn = xnSCL;
                    foreach (XmlNode xn3 in xnl_doi)
                    {
                        xn.AppendChild(res_doc.ImportNode(xn3, true));
                    }
                }
                xnl_doi = null;
                xeSclLN0 = null;
                xn = null;
                xnSCL = null;
                xnSclLN0 = null;
                xnSclLD = null;

                xPath = null;
            }
            else
            {
                // In this case, also some problem with local AD and order reference. So local AD is not opening at all                    
                // Return the existing xml file without any changes, as we do not have any other data in our hand to modify the buffered file.
                new PCMToolMessage( resourceManager.GetString( "missingLDevice" ), Logging.Category.FatalError );
                // Without the function's LN0 in the buffered SCL no extract is written, and the
                // input file is returned.
                return FunctionSCL;
            }

            xnl_doi = null;

            // The file is written only on success, and later calls reuse it through the existence
            // check above.
            XmlTextWriter textWriter = new XmlTextWriter(servicesSclLocation, Encoding.UTF8);
            res_doc.WriteContentTo(textWriter);
            textWriter.Flush();
            textWriter.Close();
            functionSCL = null;
            res_doc = null;
            textWriter = null;

            outGooseMsgLDList = null;
            splitName = null;
            xPath = null;
            xPath_AccessPoint = null;
            return new FileInfo(servicesSclLocation);
        }

        //***********************************************************************************
        /// <summary>
        /// Get the SCL extract for LN type
        /// </summary>
        /// <param name="nso">IPCMNavigatorStructureObject</param>
        /// <param name="LNType">String</param>
        /// <returns>FileInfo (...::=SclLNTypeLocation)</returns>
        //***********************************************************************************
        public FileInfo GetLNTypeSCL(PCMInterfaces.IPCMNavigatorStructureObject nso, String LNType)
        {
            // Create a folder in SCL package folder
            // Export Info in IED...\FIConPackImportedCID\SclTemp\...
            // We should specify some unique subdirectory name. If we want the SCL file dispatcher to delete the file afterwards or not
            // We can delete the folder if we create it with GuidValue! Because it cannot exist by accident, when the dispatcher is done
            // If the folder is not eraseable, we have to verify that it does not be there already when called.
            // Initialize variables
            string servicesSclLocation;
            try
            {
                // The file is cached per LN type within the IED's temp folder.
                servicesSclLocation = System.IO.Path.Combine(CreateTempDirectory(GetParentIEDNso(nso)), "GetLNTypeSCL." + LNType + ".xml");
                if( System.IO.File.Exists( servicesSclLocation ) )
                {
                    return new FileInfo( servicesSclLocation );// already been created nothing to do!
                }
            }
            catch
            {
                return null;
            }

            // Get DataTypeTemplates element from SCL type data
            string xPath = "/SCL/DataTypeTemplates";
            XmlDocument scl = new XmlDocument();
            scl.PreserveWhitespace = true;
            XmlDocument doc = typeDataDocCache.Fetch();

            string xPath_LNodeType = xPath + "/LNodeType[@id='" + LNType + "']";
            XmlNodeList xnl = XMLHandler.GetXPathNodes(doc, xPath_LNodeType);
            
            XmlNode template = null;
            if (xnl.Count > 0)
            {
                XmlElement xeSclIED = (XmlElement)xnl[0];
                // The ancestors of LNodeType are SCL and DataTypeTemplates. They are rebuilt
                // shallow so that only the needed types are added below.
                xnl = xeSclIED.SelectNodes("ancestor::*");                
                XmlNode node = null;
                foreach (XmlNode xn in xnl)
                {
                    if (node == null)
                    {
                        scl.AppendChild(scl.CreateNode(XmlNodeType.XmlDeclaration, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>", ""));    // hardcoded for now since DTD does not allow for other encodings...
                        scl.AppendChild(scl.ImportNode(xn, false));
                        node = scl.LastChild;
                    }
                    else
                    {
                        node.AppendChild(scl.ImportNode(xn, false));
                        node = node.LastChild;
                        // DataTypeTemplates is remembered as the insertion point for the LNodeType
                        // and every type it references.
                        if (node.Name.Equals("DataTypeTemplates", StringComparison.InvariantCulture)) template = node;
                    }
                }
            }

            // This also covers an unknown LNType, because then no ancestor chain is built at all.
            if (template == null)
            {
                new PCMToolMessage(resourceManager.GetString("dateTypeTemplatesMissing"), Logging.Category.FatalError);
                return null;
            }
     
            // storing LNodeType 
            List<string> l_doTypes = new List<string>();    // Used to store the stored DOType IDs in dataTypeTemplate section.
            List<string> l_daTypes = new List<string>();    // Used to store the stored DAType IDs in dataTypeTemplate section.
            List<string> l_enumTypes = new List<string>();  // Used to store the stored EnumType IDs in dataTypeTemplate section.

            GetLNodeType(LNType, xPath, ref doc, ref scl, ref template, ref l_doTypes, ref l_daTypes, ref l_enumTypes);

            XmlTextWriter textWriter = new XmlTextWriter(servicesSclLocation, Encoding.UTF8);
            scl.WriteContentTo(textWriter);
            textWriter.Flush();
            textWriter.Close();
            xPath = null;
            scl = null;
            textWriter = null;
            l_doTypes = null;
            l_daTypes = null;
            l_enumTypes = null;
            template = null;

            return new FileInfo(servicesSclLocation);
        }

        //***********************************************************************************
        /// <summary>
        /// Get the PCM600 Logic Function block object 
        /// </summary>
        /// <param name="nso">IPCMNavigatorStructureObject</param>
        /// <param name="IntAddr">String</param>
        /// <param name="application">IApplication</param>
        /// <returns>ISignal / null</returns>
        //***********************************************************************************
        public ISignal GetSignal(IPCMNavigatorStructureObject nso, string IntAddr, IApplication application)
        {            
            // Split the IntAddr string by ','
            string[] ad_nd_fc_da_attr = IntAddr.Split(new Char[] { ',' });
            // Exactly eight comma-separated fields are required, which is the format
            // GetInternalAddress builds. Field 3 is the data point name.
            if (ad_nd_fc_da_attr.GetUpperBound(0) != 7)
            {
                new PCMToolMessage("Invalid intAddr parameter (" + IntAddr + ") to GetSignal", Logging.Category.FatalError);
                return null;
            }
            
            string signalName = ad_nd_fc_da_attr[3];
            
            ITask[] tasks = application.Tasks;
            foreach (ITask tmpTask in tasks)
            {
                IProgramOrganizationalUnit[] poUs = tmpTask.POUs;
                foreach (IProgramOrganizationalUnit tmpPoU in poUs)
                {
                    // POUs named with the sentinel value are excluded from the search.
                    if (tmpPoU.Name == POU_MAGIC_NUMBER)
                    {
                        continue;
                    }

                    IFunctionBlock[] fBlocks = tmpPoU.FunctionBlocks;
                    foreach (IFunctionBlock fBlock in fBlocks)
                    {
                        // Only output signals are searched.
                        ISignal[] signals = fBlock.GetSignals( Direction.Output );
                        foreach (ISignal signal in signals)
                        {
                            if (signalName == ((ICDSTypeDescriptor)(signal.GetTypeDescriptor())).InternalTypeName)
                            {                                
                                // The first output signal whose InternalTypeName equals the name
                                // is returned, in task, POU and block order.
                                return signal;
                            }
                        }
                    }
                }
            }
            
            // A missing name without a '.' is reported as ambiguous. A dotted name that is not
            // found returns null without a message.
            if (!signalName.Contains( "." ) )
            {
                new PCMToolMessage( "Signal " + signalName + " in intAddr parameter ambiguous", Logging.Category.FatalError );
            }
            return null;
        }
        #endregion // End of IIEC61850TypeData interface implementation methods
    }
}
