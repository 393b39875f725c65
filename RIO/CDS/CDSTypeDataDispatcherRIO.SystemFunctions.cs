/*
 * Turns system-function XML nodes into function block type objects. AddSystemFunctions walks each
 * node and takes a block name, revision and parameter details from the node or its siblings. It
 * resolves display names, category, description and menu path through the supplied dictionaries
 * and resource manager. It then builds a FunctionBlockType or a FunctionBlockType_v2, chosen by
 * _IFunctionBlockType_v2, gives it one creation rule and its menu-tree signals, and stores it in
 * funcBlocks keyed by type object id. Per-function values such as _fbVersion, _fnBlockName and
 * _funcOID are instance fields that are overwritten for each node. For two fixed type ids,
 * AddBIOMenuItem adds a second block under a binary-output monitoring path.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using System.Xml;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

#endregion

namespace DRAVEVIO.PCM.ObjectTypes.RIO.CDS
{
    public partial class CDSTypeDataDispatcherRIO : ProgressReportingDispatcher, IPCMCDSTypeData
    {

        #region Private methods



        /// <summary>
        /// Builds one function block per qualifying node in systemFunctionNodes and adds it to
        /// funcBlocks. counter is overwritten from the function-type enumeration on newer
        /// connectivity packages and is incremented after each block is added. protocolSignals
        /// collects signals of blocks that were skipped as duplicates. The method returns true
        /// whenever it completes. Exceptions outside the local try blocks, such as a repeated
        /// parameter name or an unparsable IED version, propagate to the caller.
        /// </summary>
        private bool AddSystemFunctions(ref Hashtable funcBlocks, Hashtable lnHash, XmlNodeList systemFunctionNodes, Dictionary<string, string> namesToCategories, ref int counter, Dictionary<string, string> nameMappings, Dictionary<string, string> nameMappings_ANSI, Dictionary<string, string> nameMappings_IEC, ResourceManager resManager, Dictionary<string, string> descMappings, Dictionary<string, string> structurePathMappings, ref List<string> protocolSignals, ref List<string> gdeSignals)
        {
            // Locals declared here keep their values across loop iterations unless they are reset
            // below, so each one is reset where a new function starts.
            string fbDescription;
            string fbVendorVersion = "";
            string fbName = "";
            string[] fbParts = null;
            string[] catParts = null;
            char pidFnBlockSubPartSeparator = '_';  // Might be unnecessary
            char pidFnBlockPathSeparator = '\\';    // Might be unnecessary
            string backUpCategoryToMakeVerySure = "";
            bool categoryFoundInResManager = false;
            bool hmiVisibility = false;
            int fbInstancesDerivedFromName = 0;

            // Cleaning stage
            detailedSignalNameMappings.Clear();
            detailedSignalDescMappings.Clear();
            // Set only when a sibling "Node" element exists. When it stays null, the GUID is
            // stored against the system-function node itself.
            XmlNode fbCallNode = null;
            // Maps parameter name to its XML node for the current function and is handed to
            // CreateSystemFunctionSignal. It is cleared at the start of every function.
            Dictionary<string, XmlNode> parameterNodes = new Dictionary<string, XmlNode>();
            string fbRefAndPathForCategory = "";
            // Holds the cleaned fbName of every block already put in funcBlocks during this call.
            // A later function with the same cleaned name is not added again.
            List<string> addedFunctions = new List<string>();
            // Filled by CreateSystemFunctionSignal for the current function. If the block turns
            // out to be a duplicate, these signal names are moved into protocolSignals.
            List<string> addedFunctionSignals = new List<string>();
            bool ignoreFunction = false;
            bool isProtocolFb = false;

            XmlTextReader hmiReader = null;
            // A parser context with no name table or namespace manager, used to read a parent
            // node's inner XML as a fragment during the HMI visibility scan.
            XmlParserContext context = new XmlParserContext(null, null, null, XmlSpace.None);
            string lmdPathInformation = "";
            string fbStructurePath = "";

            // Each node is either an "FBRef" element, whose own text gives the name parts, or any
            // other element, whose parent's children give the name, call node and parameters.
            foreach (XmlNode sysFunc in systemFunctionNodes)
            {
                // Cleanup for each function
                fbCallNode = null;
                parameterNodes.Clear();
                addedFunctionSignals.Clear();
                // Revision defaults to "A" unless a "Node" sibling supplies an fbRevision
                // attribute. "A" keeps the GUID key free of a revision suffix.
                _fbVersion = "A";
                if (string.Compare(sysFunc.LocalName, "FBRef", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    // This is QBCF 
                    fbParts = sysFunc.InnerText.Split(pidFnBlockSubPartSeparator); // Splits "P45C Conf_Settings_A" to pieces at "_"
                }
                else
                {
                    // RPU
                    foreach (XmlNode motherNode in sysFunc.ParentNode.ChildNodes)
                    {
                        // The sibling order matters. "Name" must come before "Node", because the
                        // Node branch reads the last parts of fbParts.
                        if (string.Compare(motherNode.LocalName, "Name", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            fbParts = motherNode.InnerText.Split(pidFnBlockSubPartSeparator); // Splits "P45C Conf_Settings_A" to pieces at "_"
                        }
                        else if (string.Compare(motherNode.LocalName, "Node", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            // LNode and LNCategory children
                            fbCallNode = motherNode; // Holds attributes
                            // fbName combines the node's name attribute with the last name part.
                            // For example, name "AB_Lines_A" with node name "N" gives "N+A".
                            fbName = motherNode.Attributes["name"].Value + "+" + fbParts[fbParts.Length - 1];  // Node name attribute
                            // When the last part is numeric it is an instance number, so the part
                            // before it is kept too. For example, "AB_Lines_02" with node name "N"
                            // gives "N+Lines_02".
                            if (Int32.TryParse(fbParts[fbParts.Length - 1], out fbInstancesDerivedFromName))
                            {
                                fbName = motherNode.Attributes["name"].Value + "+" + fbParts[fbParts.Length - 2] + "_" +
                                         fbParts[fbParts.Length - 1]; // Just to combine fb instance numbers now - like "_02"
                            }

                            _fbVersion = motherNode.Attributes["fbRevision"].Value;
                        }
                        else if (string.Compare(motherNode.LocalName, "Parameters", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            // Comment children are not added to parameterNodes. Their child nodes
                            // are still scanned for caption and description ids.
                            foreach (XmlNode param in motherNode.ChildNodes)
                            {
                                if (param.NodeType != XmlNodeType.Comment)
                                {
                                    // Parameter names must be unique within one function, because
                                    // Dictionary.Add throws on a repeated key and the exception is
                                    // not caught here.
                                    parameterNodes.Add(param.Attributes["name"].Value, param);
                                }
                                bool captionFound = false;
                                bool descFound = false;
                                // Scans the parameter's children for CaptionID and DescID. The
                                // flags let the loop stop as soon as both have been seen, in
                                // either order.
                                foreach(XmlNode paramNode in param.ChildNodes){
                                    // Try to store detailed signal description and caption if any!!!
                                    if(string.Compare(paramNode.LocalName, "CaptionID", StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {
                                        try
                                        {
                                            if (!detailedSignalNameMappings.ContainsKey(param.Attributes["name"].Value))
                                            {
                                                // The element's inner XML is used as a resource key,
                                                // and the localized text becomes the detailed signal
                                                // name for this parameter.
                                                detailedSignalNameMappings.Add(param.Attributes["name"].Value, resManager.GetString(paramNode.InnerXml));

                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // A failing resource lookup is wrapped in an
                                            // Error-category PCMToolMessage, and scanning
                                            // continues with the next child.
                                            PCMToolMessage tmp = new PCMToolMessage(string.Format("AddSystemFunctions : {0}", ex.Message), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                                        }
                                        
                                        if (descFound == true)
                                        {
                                            break;
                                        }
                                        captionFound = true;
                                    }
                                    else if (string.Compare(paramNode.LocalName, "DescID", StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {
                                        try
                                        {
                                            if(!detailedSignalDescMappings.ContainsKey(param.Attributes["name"].Value))
                                            {
                                                // Same lookup as for captions, but the result goes
                                                // into the description map.
                                                detailedSignalDescMappings.Add(param.Attributes["name"].Value, resManager.GetString(paramNode.InnerXml));
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            PCMToolMessage tmp = new PCMToolMessage(string.Format("AddSystemFunctions : {0}", ex.Message), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                                        }
                                        
                                        if (captionFound == true)
                                        {
                                            break;
                                        }
                                        descFound = true;
                                    }
                                }
                            }

                        }
                    }
                }
                // Only names with at least three parts whose third part is not "Settings" (any
                // case) become function blocks. All other nodes are skipped without any output.
                if (fbParts.Length > 2 && (string.Compare(fbParts[2], "Settings", StringComparison.InvariantCultureIgnoreCase) != 0))
                {
                    _logicType = LogicType.Undefined;
                    // Starting visibility for the block. It may be narrowed below by the name
                    // checks, the HMI scan or the hardware-module check.
                    _pcmDataVisibility = PCMDataVisibility.IOListAndMenus; // IO list + menus
                    _isSystemFunc = true;
                    lmdPathInformation = "";
                    hmiVisibility = false;
                    fbStructurePath = "";
                    // The display name comes from nameMappings keyed by fbName and falls back to
                    // fbName itself.
                    if (nameMappings.ContainsKey(fbName))
                    {
                        _fnBlockName = nameMappings[fbName];
                    }
                    else
                    {
                        _fnBlockName = fbName;
                    }

                    // A hanky way to have different naming selections in IED files.
                    string fnBlockANSIName = "";
                    string fnBlockIECName = _fnBlockName;
                    // The ANSI and IEC names are looked up separately and each falls back to the
                    // raw fbName, not to the mapped display name.
                    if (nameMappings_ANSI.ContainsKey(fbName))
                    {
                        fnBlockANSIName = nameMappings_ANSI[fbName];
                    }
                    else
                    {
                        fnBlockANSIName = fbName;
                    }

                    if (nameMappings_IEC.ContainsKey(fbName))
                    {
                        fnBlockIECName = nameMappings_IEC[fbName];
                    }
                    else
                    {
                        fnBlockIECName = fbName;
                    }

                    // Functions under this category (or "Lines" as they are called here) have had iteration numbers with '_' in them. Let's get rid of ids with ALL them!
                    if (string.Join("_", fbParts).EndsWith("_"))
                    {
                        if (string.Join("_", fbParts).Contains("__"))
                        {
                            _pcmDataVisibility = PCMDataVisibility.OnlyInAOR;
                        }
                    }
                    // Functions under "Tests"-menu in Application Configurator are not to be added as PCM600 menues as they fail to create in many situations.
                    if (string.Compare(fbParts[2], "Tests", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        _pcmDataVisibility = PCMDataVisibility.OnlyInAOR;
                    }
                    // Getting right *menu-category* for the fb from resource manager
                    _fnBlockCategory = fbParts[2];
                    if (namesToCategories.ContainsKey(fbName) && !String.IsNullOrEmpty(namesToCategories[fbName]))
                    {
                        if (!String.IsNullOrEmpty(resManager.GetString(namesToCategories[fbName])))
                        {
                            _fnBlockCategory = resManager.GetString(namesToCategories[fbName]);
                        }
                        else if (!String.IsNullOrEmpty(resManager.GetString(namesToCategories[fbName].ToLowerInvariant())))
                        {
                            _fnBlockCategory = resManager.GetString(namesToCategories[fbName].ToLowerInvariant());
                        }
                        else
                        {
                            _fnBlockCategory = namesToCategories[fbName];
                        }
                    }


                    if (structurePathMappings.ContainsKey(fbName))
                    {
                        // A mapped structure path takes priority. Otherwise the category, or
                        // "Other", is used further down.
                        fbStructurePath = structurePathMappings[fbName];    // This can come from var file    
                    }
                    fbRefAndPathForCategory = "";
                    // The first two name parts joined with "." serve as the fallback description,
                    // the path information and the internal type name passed to the block
                    // constructor.
                    fbRefAndPathForCategory = fbParts[0] + "." + fbParts[1];
                    _fnBlockDescription = "";
                    if (descMappings.ContainsKey(fbName))
                    {
                        _fnBlockDescription = descMappings[fbName];
                    }

                    if (string.IsNullOrEmpty(_fnBlockDescription))
                    {
                        _fnBlockDescription = fbRefAndPathForCategory;
                    }

                    lmdPathInformation = fbRefAndPathForCategory;

                    // The GUID key is fbName when the revision is "A", and fbName plus "_" plus
                    // the revision otherwise. For example, "N+A" with revision "B" is stored as
                    // "N+A_B".
                    if (fbCallNode != null)
                    {
                        // TUC REVISION
                        if (string.Compare(_fbVersion, "A", StringComparison.InvariantCultureIgnoreCase)==0)
                        {
                            _funcOID = StoreGuid(fbCallNode, fbName, true);
                        }
                        else
                        {
                            _funcOID = StoreGuid(fbCallNode, fbName + "_" + _fbVersion, true);
                        }
                    }
                    else
                    {
                        // TUC REVISION
                        if (string.Compare(_fbVersion, "A", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            _funcOID = StoreGuid(sysFunc, fbName, true);
                        }
                        else
                        {
                            _funcOID = StoreGuid(sysFunc, fbName + "_" + _fbVersion, true);
                        }
                    }
                    // Because this is fixed at 1, the instance list built below always holds the
                    // single number that GetFbInstNo derives from the internal type name.
                    _maxNoInstances = 1; // No TUC revision

                    // Currently in Rio this type of addressing seems to be needed only for new ACT points
                    if (_connPackRevision >= new Version(1, 2))
                    {
                        // Get a unique number for the function from ConPack dll (*CHECK*).
                        bool exceptionOccured = false;
                        try
                        {
                            // The enumeration is fetched through GetFunctionTypeEnums only while
                            // the cached field is null.
                            if (_functionTypeEnums == null)
                            {
                                counter = GetFunctionTypeEnums().GetIndex(_funcOID);
                            }
                            else
                            {
                                counter = _functionTypeEnums.GetIndex(_funcOID);
                            }
                        }
                        catch (Exception ex)
                        {
                            exceptionOccured = true;
                            PCMToolMessage tmp = new PCMToolMessage(string.Format("{0}", ex.Message), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                        }
                        // If the index lookup fails, the function is skipped entirely, so no block
                        // is created for it.
                        if (exceptionOccured){continue;} // Should not be;
                    }

                    if (string.IsNullOrEmpty(fbStructurePath))
                    {
                        if (!string.IsNullOrEmpty(_fnBlockCategory))
                        {
                            fbStructurePath = _fnBlockCategory;
                        }
                        else
                        {
                            fbStructurePath = "Other";
                        }
                    }

                    // The path is split at backslashes to check whether its last segment only
                    // repeats the block name.
                    catParts = fbStructurePath.Split(pidFnBlockPathSeparator);
                    if (catParts.Length != 0)
                    {
                        backUpCategoryToMakeVerySure = catParts[catParts.Length - 1];
                    }

                    // The last segment is localized when the resource manager has text for it, so
                    // a resource key and a literal name can both match the block name.
                    if (resManager.GetString(backUpCategoryToMakeVerySure) != null)
                    {
                        backUpCategoryToMakeVerySure = resManager.GetString(backUpCategoryToMakeVerySure);
                    }

                    // If category has the same name as the fb - we don't need it at all
                    if (catParts.Length != 0 && (string.Compare(backUpCategoryToMakeVerySure, _fnBlockName, StringComparison.InvariantCultureIgnoreCase) == 0))
                    {
                        // Combine without the last category
                        if (!string.IsNullOrEmpty(string.Join("\\", catParts, 0, catParts.Length - 1)))
                        {
                            fbStructurePath = string.Join("\\", catParts, 0, catParts.Length - 1);    // This can come from var file
                        }
                    }
                    // The trimmed path is passed through GetNumberedStructurePath together with
                    // the display name before the block is built.
                    fbStructurePath = GetNumberedStructurePath(fbStructurePath, _fnBlockName);
                    // Create fb to tree FunctionTypes
                    FunctionBlockType fnBlock = null;
                    FunctionBlockType_v2 fnBlock_v2 = null;

                    // Both constructors take the same arguments. The v2 form adds the ANSI and IEC
                    // names, and the false argument is passed in both cases.
                    if (_IFunctionBlockType_v2)
                    {
                        fnBlock_v2 = new FunctionBlockType_v2(_funcOID, _fnBlockName, _fnBlockDescription, this as IPCMCDSTypeData,
                            _fnBlockCategory, _maxNoInstances, counter, _fbVersion, _isSystemFunc, _logicType, fbStructurePath,
                            _pcmDataVisibility, fbRefAndPathForCategory, false, fnBlockANSIName, fnBlockIECName);
                    }
                    else
                    {
                        fnBlock = new FunctionBlockType(_funcOID, _fnBlockName, _fnBlockDescription, this as IPCMCDSTypeData,
                            _fnBlockCategory, _maxNoInstances, counter, _fbVersion, _isSystemFunc, _logicType, fbStructurePath,
                            _pcmDataVisibility, fbRefAndPathForCategory, false);
                    }
                    _timeDriven = false; // TUC REVISION
                    // Default cycle time is 3. When ACT is available for the IED, versions 1.6 and
                    // later get 0 (no cycle time) and older ones get 2.5.
                    _cycleTime = 3;

                    // Change cycle time for pp version 1.6 or greater
                    if (ConPackUtilitiesRIO.IsACTAvailable(iedNso))
                    {
                        // Version.Parse throws on a malformed version string, and nothing here
                        // catches it, so the exception propagates out of this method.
                        if (Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(iedNso)) >= new Version(1, 6))
                        {
                            _cycleTime = 0; // Set to noCycleTime
                        }
                        else
                        {
                            _cycleTime = 2.5;
                        }
                    }

                    List<int> fbInstanceNumbers = new List<int>();
                    if (_maxNoInstances > 1)
                    {
                        for (int i = 0; i < _maxNoInstances; i++)
                        {
                            fbInstanceNumbers.Add(i);
                        }
                    }
                    else if (_maxNoInstances > 0)
                    {
                        fbInstanceNumbers.Add(ConPackUtilitiesRIO.GetFbInstNo(fbRefAndPathForCategory));
                    }
                    // Stored as a string and parsed back to the integer 2 for the creation rule.
                    _executionOrders = "2"; // It is the second platform control task model.
                    // TUC REVISION
                    CreationRule cr = new CreationRule(_cycleTime, _timeDriven, _maxNoInstances);
                    // The rule carries the instance numbers and execution order 2. The false
                    // argument is passed as given.
                    cr.AddPidFNInstance(fbInstanceNumbers, int.Parse(_executionOrders), false);

                    if (_IFunctionBlockType_v2)
                    {
                        fnBlock_v2.AddCreationRule(cr);
                    }
                    else
                    {
                        fnBlock.AddCreationRule(cr);
                    }
                    // We need signal names at the FunctionBlockType level, not in the CreationRule. They are not even used in the CreationRule

                    // Starting the Process to Parse all signals from "menu tree"
                    signalTypeCounter = 0;

                    List<XmlNode> nodes = new List<XmlNode>();
                    // FindSignalsFromMenus collects the candidate signal nodes from the function's
                    // menu tree into nodes.
                    FindSignalsFromMenus(sysFunc, ref nodes);

                    if (_IFunctionBlockType_v2)
                    {
                        // Create signals via TUC!!!!
                        foreach (var item in nodes)
                        {
                            // Only non-comment nodes that carry a "link" attribute become signals.
                            // The other collected nodes are ignored.
                            if (item.NodeType != XmlNodeType.Comment)
                            {
                                if (item.Attributes["link"] != null)
                                {
                                    CreateSystemFunctionSignal(item, ref fnBlock_v2, resManager, parameterNodes, detailedSignalDescMappings, ref protocolSignals, ref addedFunctionSignals, ref gdeSignals);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Create signals via TUC!!!!
                        foreach (var item in nodes)
                        {
                            if (item.NodeType != XmlNodeType.Comment)
                            {
                                if (item.Attributes["link"] != null)
                                {
                                    CreateSystemFunctionSignal(item, ref fnBlock, resManager, parameterNodes, detailedSignalDescMappings, ref protocolSignals, ref addedFunctionSignals, ref gdeSignals);
                                }
                            }
                        }
                    }
                    
                    ignoreFunction = false;

                    try
                    {
                        fbVendorVersion = "";

                        #region CHECK FOR TUC TYPE PROPERTY
                        // The name is cleaned only after the GUID and the mapping lookups.
                        // Removing spaces, parentheses, commas and slashes turns "Ctrl (1),x/y+A"
                        // into "Ctrl1xy+A". The cleaned form is what addedFunctions compares.
                        if (fbName.Contains(" "))
                        {
                            fbName = fbName.Replace(" ", "");
                        }
                        if (fbName.Contains("("))
                        {
                            fbName = fbName.Replace("(", "");
                        }
                        if (fbName.Contains(")"))
                        {
                            fbName = fbName.Replace(")", "");
                        }
                        if (fbName.Contains(","))
                        {
                            fbName = fbName.Replace(",", "");
                        }
                        if (fbName.Contains("/"))
                        {
                            fbName = fbName.Replace("/", "");
                        }

                        // A non-negative index in the hardware-module enumeration marks the block
                        // as a hardware module. The enumeration is fetched lazily, like the
                        // function-type one.
                        if (_hwModuleTypeEnums == null)
                        {
                            _fnBlockType = GetHwModuleTypeEnums().GetIndex(_funcOID);
                        }
                        else
                        {
                            _fnBlockType = _hwModuleTypeEnums.GetIndex(_funcOID);
                        }

                        if (_fnBlockType > -1)
                        {
                            if (_IFunctionBlockType_v2)
                            {
                                // The first block registered under a type id is also recorded in
                                // lnHWModuleMapping by internal type name. Only that first
                                // registration sets ignoreFunction, which later restricts the
                                // block to OnlyInAOR.
                                if (!_hwModuleFunctionTypes.ContainsKey("" + fnBlock_v2.TypeObjectId.ToString()))
                                {
                                    _hwModuleFunctionTypes.Add("" + fnBlock_v2.TypeObjectId.ToString(), fnBlock_v2);
                                    ignoreFunction = true;

                                    if (!lnHWModuleMapping.ContainsKey(fnBlock_v2.InternalTypeName))
                                    {
                                        lnHWModuleMapping.Add(fnBlock_v2.InternalTypeName, fnBlock_v2.TypeObjectId);
                                    }
                                }
                            }
                            else
                            {
                                if (!_hwModuleFunctionTypes.ContainsKey("" + fnBlock.TypeObjectId.ToString()))
                                {
                                    _hwModuleFunctionTypes.Add("" + fnBlock.TypeObjectId.ToString(), fnBlock);
                                    ignoreFunction = true;

                                    if (!lnHWModuleMapping.ContainsKey(fnBlock.InternalTypeName))
                                    {
                                        lnHWModuleMapping.Add(fnBlock.InternalTypeName, fnBlock.TypeObjectId);
                                    }
                                }
                            }
                        }
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        // A failure here is wrapped in an Error-category message and the block is
                        // still processed, with ignoreFunction left as it was when the exception
                        // occurred.
                        new PCMToolMessage("Getting HW block type failed. " + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
                    }

                    // Figure out HMI and GDE visibilties
                    try
                    {
                        // Reads the parent's inner XML as an element fragment and stops at the end
                        // of "Parameters". hmiVisibility becomes true at the first commonSA:Access
                        // element whose following text does not contain "Hmi".
                        hmiReader = new XmlTextReader(sysFunc.ParentNode.InnerXml, XmlNodeType.Element, context);
                        while (hmiReader.Read())
                        {
                            if (hmiReader.NodeType == XmlNodeType.EndElement && hmiReader.LocalName.Equals("Parameters"))
                            {
                                break;
                            }

                            if (hmiReader.Prefix.Equals("commonSA") && hmiReader.LocalName.Equals("Access"))
                            {
                                if (!(hmiReader.NodeType == XmlNodeType.EndElement))
                                {
                                    // Moves from the Access start tag to its content, so Value
                                    // holds the access text rather than the element's empty value.
                                    hmiReader.Read();
                                    if (!hmiReader.Value.Contains("Hmi"))
                                    {
                                        hmiVisibility = true;
                                        break;
                                    }
                                }
                            }
                        }
                        hmiReader = null;
                    }
                    catch (Exception ex)
                    {
                        new PCMToolMessage("Couldn't determine if function " + _fnBlockName + " had parameters." + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
                    }

                    // Visibility is applied in order: no HMI access gives OnlyInGde, and a
                    // hardware-module block then overrides that with OnlyInAOR.
                    if (_IFunctionBlockType_v2)
                    {
                        if (!hmiVisibility)
                        {
                            fnBlock_v2.Visibility = PCMDataVisibility.OnlyInGde;
                        }
                        if (ignoreFunction)
                        {
                            fnBlock_v2.Visibility = PCMDataVisibility.OnlyInAOR;
                        }

                        // A block is added only if both its type id and its cleaned name are new.
                        // A repeated name moves the block's signals into protocolSignals. A
                        // repeated type id does the same and also reports an error.
                        if (!funcBlocks.ContainsKey("" + fnBlock_v2.TypeObjectId.ToString()))
                        {
                            if (!addedFunctions.Contains(fbName))
                            {
                                funcBlocks.Add("" + fnBlock_v2.TypeObjectId.ToString(), fnBlock_v2);
                                addedFunctions.Add(fbName);
                                // counter advances only when a block is actually added.
                                counter++; // TUC REVISION
                                // These two fixed type ids get an extra binary-output menu block.
                                // The result of AddBIOMenuItem is not checked.
                                if (string.Compare(fnBlock_v2.TypeObjectId.ToString(), "fcd50ad1-0a9a-45da-b1fb-d5cb8e45c77a", StringComparison.InvariantCultureIgnoreCase) == 0 ||
                                    string.Compare(fnBlock_v2.TypeObjectId.ToString(), "c7ee2203-c65b-48e1-af21-051aa98faa5c", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    AddBIOMenuItem(fnBlock_v2, ref funcBlocks, resManager);
                                }
                            }
                            else
                            {
                                if (addedFunctionSignals.Count > 0)
                                {
                                    protocolSignals.AddRange(addedFunctionSignals);
                                }
                            }
                        }
                        else
                        {
                            protocolSignals.AddRange(addedFunctionSignals);
                            new PCMToolMessage("Two functions had the same name: " + fnBlock_v2.Name, Category.Error);
                        }
                    }
                    else
                    {
                        // Same visibility and add rules as the v2 branch above, applied to the
                        // non-v2 block type.
                        if (!hmiVisibility)
                        {
                            fnBlock.Visibility = PCMDataVisibility.OnlyInGde;
                        }
                        if (ignoreFunction)
                        {
                            fnBlock.Visibility = PCMDataVisibility.OnlyInAOR;
                        }

                        if (!funcBlocks.ContainsKey("" + fnBlock.TypeObjectId.ToString()))
                        {
                            if (!addedFunctions.Contains(fbName))
                            {
                                funcBlocks.Add("" + fnBlock.TypeObjectId.ToString(), fnBlock);
                                addedFunctions.Add(fbName);
                                counter++; // TUC REVISION
                                if (string.Compare(fnBlock.TypeObjectId.ToString(), "fcd50ad1-0a9a-45da-b1fb-d5cb8e45c77a", StringComparison.InvariantCultureIgnoreCase) == 0 ||
                                    string.Compare(fnBlock.TypeObjectId.ToString(), "c7ee2203-c65b-48e1-af21-051aa98faa5c", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    AddBIOMenuItem(fnBlock, ref funcBlocks, resManager);
                                }
                            }
                            else
                            {
                                if (addedFunctionSignals.Count > 0)
                                {
                                    protocolSignals.AddRange(addedFunctionSignals);
                                }
                            }
                        }
                        else
                        {
                            protocolSignals.AddRange(addedFunctionSignals);
                            new PCMToolMessage("Two functions had the same name: " + fnBlock.Name, Category.Error);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Creates a copy of fnBlock with a derived type id, placed under a binary-output
        /// monitoring path, and adds it to funcBlocks. It returns false, after an error message, if
        /// any step throws.
        /// </summary>
        private bool AddBIOMenuItem(FunctionBlockType fnBlock, ref Hashtable funcBlocks, ResourceManager resManager)
        {
            string fnBlockStructurePath = "";
            try
            {
                // The new id string is the original with its last character replaced by "b". For
                // example, an id ending in "a" yields one ending in "b". An id already ending in
                // "b" repeats the original key, so Hashtable.Add throws and the method returns
                // false.
                string newTypeOID = fnBlock.TypeObjectId.ToString().Substring(0, fnBlock.TypeObjectId.ToString().Length - 1) + "b";
                // The GUID key is "ExtraX" plus the last three characters of the internal type
                // name plus "OutputFunction". For example, "...130" gives
                // "ExtraX130OutputFunction". A name shorter than three characters makes Substring
                // throw.
                Guid _funcOID = StoreGuid("ExtraX" + fnBlock.InternalTypeName.Substring(fnBlock.InternalTypeName.Length - 3) + "OutputFunction", true, newTypeOID);
                // The first path segment is the literal "STD_Monitoring". The next two segments
                // are localized resource texts.
                fnBlockStructurePath = "STD_Monitoring\\" + resManager.GetString("STD_I/O_status") + "\\" + resManager.GetString("STD_Binary_output_values");
                fnBlockStructurePath = GetNumberedStructurePath(fnBlockStructurePath, fnBlock.Name);
                // Apart from the new id, category and path, every property is taken from the
                // original block, including visibility and instance count.
                FunctionBlockType fnBlock2 = new FunctionBlockType(_funcOID, fnBlock.Name, fnBlock.Description, this as IPCMCDSTypeData,
                    resManager.GetString("STD_Binary_output_values"), fnBlock.MaxNumberOfInstances, fnBlock.Type, fnBlock.Version, fnBlock.IsSystemFunction, fnBlock.LogicType,
                     fnBlockStructurePath, fnBlock.Visibility, fnBlock.InternalTypeName, false);
                // In BIO menu case we have only one selection of instances
                foreach (IFBCreationRule rule in fnBlock.GetCreationRules())
                {
                    fnBlock2.AddCreationRule((CreationRule)rule);
                }
                funcBlocks.Add(fnBlock2.TypeObjectId.ToString(), fnBlock2);
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Creating menu item for extra BIO outputs failed." + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
                return false;
            }
            return true;
        }



        /// <summary>
        /// Same as the overload above for FunctionBlockType_v2, and it also carries the ANSI and
        /// IEC names over to the copy.
        /// </summary>
        private bool AddBIOMenuItem(FunctionBlockType_v2 fnBlock_v2, ref Hashtable funcBlocks, ResourceManager resManager)
        {
            string fnBlockStructurePath = "";
            try
            {
                // Derives the id the same way as the other overload, so the same duplicate-key
                // case returns false here too.
                string newTypeOID = fnBlock_v2.TypeObjectId.ToString().Substring(0, fnBlock_v2.TypeObjectId.ToString().Length - 1) + "b";
                Guid _funcOID = StoreGuid("ExtraX" + fnBlock_v2.InternalTypeName.Substring(fnBlock_v2.InternalTypeName.Length - 3) + "OutputFunction", true, newTypeOID);
                fnBlockStructurePath = "STD_Monitoring\\" + resManager.GetString("STD_I/O_status") + "\\" + resManager.GetString("STD_Binary_output_values");
                fnBlockStructurePath = GetNumberedStructurePath(fnBlockStructurePath, fnBlock_v2.Name);
                FunctionBlockType_v2 fnBlock2 = new FunctionBlockType_v2(_funcOID, fnBlock_v2.Name, fnBlock_v2.Description, this as IPCMCDSTypeData,
                    resManager.GetString("STD_Binary_output_values"), fnBlock_v2.MaxNumberOfInstances, fnBlock_v2.Type, fnBlock_v2.Version, fnBlock_v2.IsSystemFunction, fnBlock_v2.LogicType,
                     fnBlockStructurePath, fnBlock_v2.Visibility, fnBlock_v2.InternalTypeName, false, fnBlock_v2.ANSIName ,fnBlock_v2.IECName);
                // In BIO menu case we have only one selection of instances
                foreach (IFBCreationRule rule in fnBlock_v2.GetCreationRules())
                {
                    fnBlock2.AddCreationRule((CreationRule)rule);
                }
                funcBlocks.Add(fnBlock2.TypeObjectId.ToString(), fnBlock2);
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Creating menu item for extra BIO outputs failed." + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
                return false;
            }
            return true;
        }

        #endregion ///////////////////// END OF CUSTOM PRIVATE METHODS
    }
}
