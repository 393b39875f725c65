/*
 * Builds the table of function block types for a device from its SCL configuration file, keyed by
 * the string form of each type's GUID. It first indexes every LN and LN0 node by logical device,
 * prefix, class and instance. Then it walks the FB elements under the IED's 'tACT' Private
 * section. For each block it resolves names, category, description, version, creation rules and
 * input and output signal types, and merges blocks that resolve to the same GUID. Per-block values
 * pass through instance fields that are reset for every block. System and protocol function blocks
 * are then appended to the same table through AddSystemFunctions and AddProtocolFunctions, which
 * share the settings index and the running type counter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Resources;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS; // CDSConnectivity (exposed to PCM600)
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData; // ITypeData (exposed to PCM600)
using DRAVEVIO.PCM.Utility.Exceptions; // PCMException (exposed to PCM600)
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
{
    /// <summary>
    /// This class represents the listing of function blocks
    /// </summary>
    public partial class CDSTypeDataDispatcher : IPCMCDSTypeData
    {
        /// <summary>
        /// Value cast to LogicType to mean "no logic type". GetLogicType returns it for unknown
        /// names. Blocks that keep it get "+Settings" appended to the key passed to StoreGuid,
        /// while real logic types do not.
        /// </summary>
        private const int NotSupportedLogicType = -1;

        /// <summary>
        /// This method calls the method to get the functionblock list.
        /// </summary>
        /// <returns></returns>
        private Hashtable GetFunctionBlocks()
        {
            //Initialize the return hashtable
            Hashtable retFunBlkList = new Hashtable();
            // Filled by GetExecutionGroups through the ref parameter; only the returned
            // id-to-cycle-time map is read in this method.
            Dictionary<string, string> AppIDCycleTimeList_FB = new Dictionary<string, string>();
            // Reset on every call so that protocol names read from the IED property are collected
            // fresh; it is also the duplicate check for the list seeded from the configuration
            // file.
            extraProtocolSignalslist = new List<string>();
            string[] extraProtocols = null;
            // These four maps are produced by GetFunctionCategories and are only forwarded to
            // AddSystemFunctions.
            Dictionary<Guid, string> nameToGUIDsStatic;
            Dictionary<string, string> nameToGUIDsPhysical;
            Dictionary<Guid, List<XmlNode>> nameToGUIDSettingsFunction;
            Dictionary<string, string> nameToGUIDLogicFunction;
            // Attribute names and literal fragments used to read the SCL nodes and to build lookup
            // keys.
            string nameString = "Name";
            string descString = "desc";
            string outputString = "OUT";
            string adOutputString = "Outputs";
            string inputString = "IN";
            string adInputString = "Inputs";
            string prefixString = "prefix";
            string lnclassString = "lnClass";
            string instString = "inst";
            string fbReversionString = "fbRevision";
            string maxString = "Max";
            string edgString = "EGD";
            string viewString = "view";
            string catString = "cat";
            string aString = "A";
            string twoString = "2";
            string fbString = "FB";
            string dotString = ".";
            string underScore = "_";
            string colon = ":";
            string separator = @"\";
            string comma = ",";
            string star = "*";
            string al = "A";
            string physicalView = "PHY";
            string staticString = "STA";
            // "_Settings" forms keys into _namesToCategories, _namesToStructures and
            // _descMappings, for example "LD0_PTOC1_Settings".
            string settingsString = "_Settings";
            // "+Settings" forms the key handed to StoreGuid for blocks without a supported logic
            // type, for example "LD0_PTOC1+Settings".
            string settingsString1 = "+Settings";
            string logicString = "Logic";
            string logicFunString = "Logic function";
            // IED property that accumulates "databaseName,GUID" pairs joined by colons.
            string namePairsKey = "NameGuidPairs";
            string oString = "E";
            try
            {                                
                // Start time for the duration reported in the closing debug message.
                DateTime Start1 = DateTime.Now;
                PCMToolMessage msg2 = new PCMToolMessage("Started to collect function blocks.", Category.Debug, "CDSTypeDataDispatcherTiger");

                // Every XPath query and the protocol signal lookup below read this same
                // configuration file.
                string DeviceConfFilePath = _deviceConfFilePath;
                XmlNodeList nodeList_FB = null;
                XmlNodeList nodeList_FBGroup;
                Hashtable ht = new Hashtable();
                // Maps "LDeviceInst.prefix+lnClass+inst" to its LN node. FB attributes and the
                // first two dot-separated parts of signal texts are looked up here.
                Hashtable ht_Settings = new Hashtable();
                // Number of types actually added to the result. It is the next _fnBlockType index
                // and is passed by ref so system and protocol helpers continue the count.
                int addedFNBlkTypes = 0;
                int noOfIns = 0;
                int noOfOuts = 0;
                string controleName = string.Empty;
                string databaseName = string.Empty;
                // Set when any child of the current FB has view "PHY". It is reset only once per
                // FB, so it stays true for the remaining children of that block.
                bool isHW = false;
                bool isAVisible = true;
                bool mandatoryType = false;
                string valuePair = string.Empty;
                string fnBlockStructurePath = string.Empty;
                List<string> extraProtocolSignalslist1 = new List<string>();
                List<string> mandatoryFunctions = new List<string>();
                // Compared against "A" to "D" before each signal creation to decide whether the
                // ANSI resource manager is used.
                string orderCode = ConPackUtilities.ConPackUtilities.GetOrderCodeVersion(iedNso);
                // Signal names with protocol addresses from the configuration file. It is extended
                // below and passed by ref into CreateSignalType and into AddSystemFunctions.
                extraProtocolSignalslist1 = ConPackUtilities.ConPackUtilities.GetSignalNamesWithProtocolsAddr(DeviceConfFilePath);
                // The protocol list exists only when the IED has table tbName and that table holds
                // the exprotocol property. Otherwise extraProtocols stays null and the next block
                // is skipped.
                if (iedNso.Dso.HasPropertyTable(tbName))
                {
                    if (iedNso.Dso.HasProperty(exprotocol, tbName))
                    {
                        // The stored value is split on every character of sepMappings.
                        extraProtocols = iedNso.Dso.GetPropertyValue(exprotocol, tbName).ToString().Split(sepMappings.ToCharArray());
                    }

                }
                // A split with one element adds nothing. The loop also stops before the last
                // element, so the trailing piece of a separator-terminated value is ignored; for
                // example three pieces with an empty last one yield two names.
                if (extraProtocols != null && extraProtocols.Length > 1)
                {
                    for (int i = 0; i < extraProtocols.Length - 1; i++)
                    {
                        // Duplicates are checked only against extraProtocolSignalslist, so a name
                        // already in the file-derived list can appear there twice.
                        if (!extraProtocolSignalslist.Contains(extraProtocols[i]))
                        {
                            extraProtocolSignalslist.Add(extraProtocols[i]);
                            extraProtocolSignalslist1.Add(extraProtocols[i]);
                        }
                    }
                }

                //Get the functions to be loaded mandatorily
                mandatoryFunctions = ConPackUtilities.ConPackUtilities.GetMandatoryFunctionsFromPDS(iedNso);
                // Selects every child element of the IED's Private elements typed 'tACT'. Only
                // those named FB are processed in the main loop.
                string xpathString1 = "/SCL/IED/Private[@type = 'tACT']/*";
                // Groups are read before the LN index is built, but they are not used until the
                // loop after it.
                nodeList_FBGroup = XMLHandler.GetXPathNodes(DeviceConfFilePath, xpathString1);

                // The three managers stay null if creation throws, since the catch below does
                // nothing.
                ResourceManager resourceManager = null;
                ResourceManager resourceManager_ANSI = null;
                ResourceManager resourceManager_IEC = null;
                try
                {
                    // File-based managers look up resources with base name "ad" in the directory
                    // of the given path.
                    resourceManager = ResourceManager.CreateFileBasedResourceManager("ad", Path.GetDirectoryName(_resourceFilePath), null);

                    // A missing IEC or ANSI file redirects the field itself to the main resource
                    // path. Later calls on this instance therefore keep using the main file.
                    if (!File.Exists(_resourceFilePath_IEC))
                        _resourceFilePath_IEC = _resourceFilePath;
                    if (!File.Exists(_resourceFilePath_ANSI))
                        _resourceFilePath_ANSI = _resourceFilePath;
                    //for Resource file with ansi variables for All FBs
                    resourceManager_IEC = ResourceManager.CreateFileBasedResourceManager("ad", Path.GetDirectoryName(_resourceFilePath_IEC), null);
                    resourceManager_ANSI = ResourceManager.CreateFileBasedResourceManager("ad", Path.GetDirectoryName(_resourceFilePath_ANSI), null);
                }
                catch (Exception ex)
                {
                }

                ///Initializes _namesToCategories, _nameMappings
                _namesToCategories = GetFunctionCategories(DeviceConfFilePath, resourceManager, orderCode, out _nameMappings, out _descMappings, out _namesToStructures, resourceManager_IEC, resourceManager_ANSI, out _nameMappings_iec, out _nameMappings_ansi, out nameToGUIDsStatic, out nameToGUIDsPhysical, out nameToGUIDSettingsFunction, out nameToGUIDLogicFunction);
                // Must run after GetFunctionCategories, which fills _nameMappings,
                // _nameMappings_iec, _nameMappings_ansi, _descMappings and _namesToStructures read
                // in the loop. DisplayNode is passed by ref into every CreateSignalType call.
                List<string> DisplayNode = GetDisplayNodeTypeSignalNames();
                // Maps execution group ids to cycle times. An FB's "EGD" ids are looked up here,
                // and "*" uses the "A" entry.
                _appIDCycleTimeList = ConPackUtilities.ConPackUtilities.GetExecutionGroups(_typeDefPath, ref AppIDCycleTimeList_FB);
                string lnNamePrefix = string.Empty;
                // The union query returns LN and LN0 nodes together, so both kinds are indexed.
                nodeList_FB = XMLHandler.GetXPathNodes(DeviceConfFilePath, @"/SCL/IED/AccessPoint/Server/LDevice/LN | /SCL/IED/AccessPoint/Server/LDevice/LN0");
                string phyfnBlockKey = string.Empty;
                foreach (XmlNode node in nodeList_FB)
                {
                    // Comment nodes carry no attributes and are skipped.
                    if (node.NodeType == XmlNodeType.Comment) continue;
                    lnNamePrefix = string.Empty;
                    // Prefix is optional and contributes an empty string when absent.
                    if (node.Attributes[prefixString] != null) lnNamePrefix = node.Attributes[prefixString].Value;
                    // Key example: parent LDevice inst "LD0", no prefix, lnClass "PTOC", inst "1"
                    // gives "LD0.PTOC1". The parent inst and the node's lnClass and inst
                    // attributes are required.
                    phyfnBlockKey = node.ParentNode.Attributes[instString].Value + dotString + lnNamePrefix + node.Attributes[lnclassString].Value + node.Attributes[instString].Value;
                    // When two nodes produce the same key, the first one is kept.
                    if (!ht_Settings.ContainsKey(phyfnBlockKey))
                        ht_Settings.Add(phyfnBlockKey, node);
                }

                //For loop to go through the full SCL file
                foreach (XmlNode node in nodeList_FBGroup)
                {
                    // Case-insensitive match on "FB"; other children of the Private section are
                    // ignored.
                    if (string.Compare(node.LocalName, fbString, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        //Application Specific Functions
                        string fnBlockKey = string.Empty;
                        // The per-block fields are reset here so that values from the previous FB
                        // do not carry over into this one.
                        _logicType = (LogicType)NotSupportedLogicType;

                        // Standard visibility is kept only when a mapped category is found below.
                        _pcmDataVisibility = PCMDataVisibility.Standard;

                        //Standard category: analog, binary, control, Logic function
                        fnBlockStructurePath = string.Empty;

                        isHW = false;
                        isAVisible = false;
                        _fnBlockName = string.Empty;
                        controleName = string.Empty;
                        string ansiName = string.Empty;
                        // Name resolution order: the mapping dictionaries, then the resource entry
                        // for the exact name, then the lowercased name. The first branch indexes
                        // the ANSI and IEC dictionaries without checking, so it assumes they share
                        // _nameMappings' keys.
                        if (_nameMappings.ContainsKey(node.Attributes[nameString].Value))
                        {
                            _fnBlockName = _nameMappings[node.Attributes[nameString].Value];
                            ansiName = _nameMappings_ansi[node.Attributes[nameString].Value];
                            controleName = _nameMappings_iec[node.Attributes[nameString].Value];
                        }
                        else if (!string.IsNullOrEmpty(resourceManager.GetString(node.Attributes[nameString].Value)))
                        {
                            _fnBlockName = resourceManager.GetString(node.Attributes[nameString].Value);
                            ansiName = resourceManager_ANSI.GetString(node.Attributes[nameString].Value);
                            controleName = resourceManager_IEC.GetString(node.Attributes[nameString].Value);
                        }
                        else if (!string.IsNullOrEmpty(resourceManager.GetString(node.Attributes[nameString].Value.ToLowerInvariant())))
                        {
                            _fnBlockName = resourceManager.GetString(node.Attributes[nameString].Value.ToLowerInvariant());
                            // In the lowercase branch, the IEC and ANSI names are taken only when
                            // non-empty; otherwise they stay empty.
                            if (!string.IsNullOrEmpty(resourceManager_IEC.GetString(node.Attributes[nameString].Value.ToLowerInvariant())))
                                controleName = resourceManager_IEC.GetString(node.Attributes[nameString].Value.ToLowerInvariant());
                            if (!string.IsNullOrEmpty(resourceManager_ANSI.GetString(node.Attributes[nameString].Value.ToLowerInvariant())))
                                ansiName = resourceManager_ANSI.GetString(node.Attributes[nameString].Value.ToLowerInvariant());
                        }
                        // Fallback with the first letter capitalized. For example "PTOC" becomes
                        // "ptoc", then "Pptoc" after Insert, then "Ptoc" after Remove. An empty
                        // name makes Substring throw, fbName stays empty, and the raw attribute
                        // value is used.
                        if (string.IsNullOrEmpty(_fnBlockName))
                        {
                            string fbName = string.Empty;
                            try
                            {
                                fbName = node.Attributes[nameString].Value.ToLowerInvariant();
                                fbName = fbName.Insert(0, fbName.Substring(0, 1).ToUpperInvariant());
                                fbName = fbName.Remove(1, 1);
                            }
                            catch (Exception ex)
                            {
                            }
                            if (!string.IsNullOrEmpty(fbName) && !string.IsNullOrEmpty(resourceManager.GetString(fbName)))
                            {
                                _fnBlockName = resourceManager.GetString(fbName);
                            }
                            else
                            {
                                _fnBlockName = node.Attributes[nameString].Value;
                            }
                        }
                        //Get the category of the function block type
                        if (node.Attributes[FunctionIdentifier] != null && ht_Settings[node.Attributes[FunctionIdentifier].Value] != null)
                        {
                            // The category defaults to the LN's LDevice desc, or its inst when
                            // desc is absent.
                            if (((XmlNode)ht_Settings[node.Attributes[FunctionIdentifier].Value]).ParentNode.Attributes[descString] != null)
                                _fnBlockCategory = ((XmlNode)ht_Settings[node.Attributes[FunctionIdentifier].Value]).ParentNode.Attributes[descString].Value;
                            else
                                _fnBlockCategory = ((XmlNode)ht_Settings[node.Attributes[FunctionIdentifier].Value]).ParentNode.Attributes[instString].Value;
                            fnBlockKey = node.Attributes[FunctionIdentifier].Value;
                            // Only the first dot is replaced: "LD0.PTOC1" becomes
                            // "LD0_PTOC1_Settings". The identifier must contain a dot.
                            fnBlockKey = fnBlockKey.Substring(0, fnBlockKey.IndexOf(dotString)) + underScore + fnBlockKey.Substring(fnBlockKey.IndexOf(dotString) + 1) + settingsString;
                            // A mapped category is translated through the resource manager (exact
                            // name, then lowercase) or used as is. Without a mapping the block is
                            // shown Online and gets no structure path.
                            if (_namesToCategories.ContainsKey(fnBlockKey) && !string.IsNullOrEmpty(_namesToCategories[fnBlockKey]))
                            {
                                if (!string.IsNullOrEmpty(resourceManager.GetString(_namesToCategories[fnBlockKey])))
                                {
                                    _fnBlockCategory = resourceManager.GetString(_namesToCategories[fnBlockKey]);
                                }
                                else if (!string.IsNullOrEmpty(resourceManager.GetString(_namesToCategories[fnBlockKey].ToLowerInvariant())))
                                {
                                    _fnBlockCategory = resourceManager.GetString(_namesToCategories[fnBlockKey].ToLowerInvariant());

                                }
                                else
                                {
                                    _fnBlockCategory = _namesToCategories[fnBlockKey];
                                }
                                // Indexed without a check, so _namesToStructures must hold every
                                // key that has a category.
                                fnBlockStructurePath = _namesToStructures[fnBlockKey];
                            }
                            else
                            {
                                _pcmDataVisibility = PCMDataVisibility.Online;
                            }

                        }
                        else
                        {
                            // Blocks outside the settings index go to category "Logic" and get a
                            // logic type from their resolved display name.
                            _fnBlockCategory = logicString;
                            _pcmDataVisibility = PCMDataVisibility.Online;
                            _logicType = GetLogicType(_fnBlockName);
                        }
                        // An explicit "cat" attribute overrides any category found above.
                        if (node.Attributes[catString] != null)
                        {
                            _fnBlockCategory = node.Attributes[catString].Value;
                        }
                        //Get the description of the function block type
                        _fnBlockDescription = string.Empty;
                        if (_descMappings.ContainsKey(node.Attributes[nameString].Value))
                        {
                            _fnBlockDescription = _descMappings[node.Attributes[nameString].Value];
                        }
                        if (string.IsNullOrEmpty(_fnBlockDescription) && !string.IsNullOrEmpty(resourceManager.GetString(node.Attributes[nameString].Value)))
                        {
                            _fnBlockDescription = resourceManager.GetString(node.Attributes[nameString].Value);
                        }
                        if (string.IsNullOrEmpty(_fnBlockDescription) && _descMappings.ContainsKey(fnBlockKey))
                        {
                            _fnBlockDescription = _descMappings[fnBlockKey];
                        }
                        if (string.IsNullOrEmpty(_fnBlockDescription))
                        {
                            // The desc attribute of the LN node is read without a null check.
                            if (node.Attributes[FunctionIdentifier] != null && ht_Settings[node.Attributes[FunctionIdentifier].Value] != null)
                                _fnBlockDescription = ((XmlNode)ht_Settings[node.Attributes[FunctionIdentifier].Value]).Attributes[descString].Value;
                            else
                                _fnBlockDescription = logicFunString;
                        }
                        // The identifier is the database name when present. Logic blocks use their
                        // resolved display name, which is also checked against the mandatory list
                        // below.
                        if (node.Attributes[FunctionIdentifier] != null)
                            databaseName = node.Attributes[FunctionIdentifier].Value;
                        else
                            databaseName = _fnBlockName;

                        //Support function block versioning
                        _fbVersion = aString;
                        if (node.Attributes[fbReversionString] != null)
                        {
                            _fbVersion = node.Attributes[fbReversionString].Value;
                        }

                        // Supported logic types use the identifier (or name) with dots turned into
                        // underscores. All others add "+Settings", so the same identifier gives
                        // different keys in the two cases.
                        if (!((int)_logicType == NotSupportedLogicType))
                        {
                            if (node.Attributes[FunctionIdentifier] == null)
                                _funcOID = StoreGuid(node, node.Attributes[nameString].Value, true);
                            else
                                _funcOID = StoreGuid(node, node.Attributes[FunctionIdentifier].Value.Replace(dotString, underScore), true);
                        }
                        else
                        {
                            if (node.Attributes[FunctionIdentifier] == null)
                                _funcOID = StoreGuid(node, node.Attributes[nameString].Value + settingsString1, true);
                            else
                                _funcOID = StoreGuid(node, node.Attributes[FunctionIdentifier].Value.Replace(dotString, underScore) + settingsString1, true);
                        }
                        // A GUID already in the result reuses addedFNBlkTypes - 1, the index of
                        // the most recently added type, instead of taking a new one.
                        if (retFunBlkList.Contains(_funcOID.ToString()))
                            _fnBlockType = addedFNBlkTypes - 1;
                        else
                            _fnBlockType = addedFNBlkTypes;

                        // Max is required; Convert.ToInt32 parses it and throws on a missing
                        // attribute or non-numeric text.
                        _maxNoInstances = Convert.ToInt32(node.Attributes[maxString].Value);

                        _isSystemFunc = false;

                        fnBlockStructurePath = GetNumberedStructurePath(fnBlockStructurePath, _fnBlockName);
                        FunctionBlockType fnType = null;
                        FunctionBlockType_v2 fnType_v2 = null;
                        //Stores the function blocks and related functionblock type data
                        string xyzString = databaseName + comma + _funcOID;
                        // Creates the property spec the first time so that the reads and writes
                        // below have a target.
                        if (!iedNso.Dso.HasProperty(namePairsKey))
                        {
                                iedNso.Dso.CreatePropertySpec(new PropertySpec(namePairsKey, typeof(string)));
                        }
                        valuePair = string.Empty;
                        if (iedNso.Dso.GetPropertyValue(namePairsKey) != null)
                        {
                            valuePair = iedNso.Dso.GetPropertyValue(namePairsKey).ToString();
                        }
                        // An empty property is set directly. Otherwise the pair is appended after
                        // a colon unless the text already contains it, which is a substring test.
                        if (string.IsNullOrEmpty(valuePair))
                        {
                            iedNso.Dso.SetPropertyValue(namePairsKey, xyzString);
                        }
                        else if (!valuePair.Contains(xyzString))
                        {
                            iedNso.Dso.SetPropertyValue(namePairsKey, valuePair + colon + xyzString);
                        }

                        // The flag selects the v2 type, which also receives the ANSI and IEC
                        // names. Only one of fnType and fnType_v2 is non-null from here on.
                        if (_IFunctionBlockType_v2)
                        {
                            fnType_v2 = new FunctionBlockType_v2(_funcOID, _fnBlockName, _fnBlockDescription, this,
                                _fnBlockCategory, _maxNoInstances, _fnBlockType, _fbVersion, _isSystemFunc,
                                _logicType, fnBlockStructurePath, _pcmDataVisibility, databaseName, true, ansiName, controleName);
                        }
                        else
                        {
                            fnType = new FunctionBlockType(_funcOID, _fnBlockName, _fnBlockDescription, this,
                                _fnBlockCategory, _maxNoInstances, _fnBlockType, _fbVersion, _isSystemFunc,
                                _logicType, fnBlockStructurePath, _pcmDataVisibility, databaseName, true);
                        }

                        _timeDriven = true;
                        //Add creation rules
                        List<double> cycletime = new List<double>();
                        string[] cycletimearray = null;
                        // "EGD" lists colon-separated execution group ids, and each id gives one
                        // cycle time. For example "A:*" gives the "A" time twice. An unknown id
                        // throws from the dictionary indexer.
                        if (node.Attributes[edgString] != null)
                        {
                            cycletimearray = node.Attributes[edgString].Value.Split(colon.ToCharArray());
                            foreach (string cycletimestring in cycletimearray)
                            {
                                if (cycletimestring.Equals(star, StringComparison.InvariantCulture))
                                {
                                    cycletime.Add(_appIDCycleTimeList[al]);
                                }
                                else
                                {
                                    cycletime.Add(_appIDCycleTimeList[cycletimestring]);
                                }
                                
                            }
                        }
                        else if (ConPackUtilities.ConPackUtilities.IsACTAvailable(iedNso))
                        {
                            // Without EGD, one fixed cycle time is used, chosen by IsACTAvailable.
                            cycletime.Add(2.5);
                        }
                        else
                        {
                            cycletime.Add(3.0);
                        }

                        List<int> instance = new List<int>();
                        // Max 3 gives instances [0, 1, 2]. Max 1 gives the "inst" attribute, or
                        // GetFbInstNo(databaseName) when it is absent. Max 0 or less leaves the
                        // list empty.
                        if (_maxNoInstances > 1)
                        {
                            for (int ii = 0; ii < _maxNoInstances; ii++)
                            {
                                instance.Add(ii);
                            }

                        }
                        else if (_maxNoInstances > 0)
                        {
                            if (node.Attributes[instString] != null)
                            {
                                instance.Add(int.Parse(node.Attributes[instString].Value.ToString()));
                            }
                            else
                            {
                                instance.Add(ConPackUtilities.ConPackUtilities.GetFbInstNo(databaseName));
                            }
                        }

                        //Execution Order (needed for creation of ApplicationFunction objects)
                        _executionOrders = twoString;
                        // The mandatory flag comes from the PDS list, matched by database name.
                        if (mandatoryFunctions.Contains(databaseName))
                            mandatoryType = true;
                        else
                            mandatoryType = false;
                        // One creation rule per cycle time. All of them share the same instance
                        // list and mandatory flag.
                        foreach (double xNodeCycleTime in cycletime)
                        {
                            double xNodeCycleTimeDouble = (double)xNodeCycleTime;
                            CreationRule creationRule = new CreationRule(xNodeCycleTimeDouble, _timeDriven, _maxNoInstances);
                            creationRule.AddPidFNInstance(instance, Convert.ToInt32(_executionOrders), mandatoryType);
                            if (_IFunctionBlockType_v2)
                                fnType_v2.AddCreationRule(creationRule);
                            else
                                fnType.AddCreationRule(creationRule);

                        }
                        noOfIns = 0;
                        noOfOuts = 0;
                        // secondO1 gets every child text that occurs at least twice among the FB's
                        // children. For texts "X", "Y", "X" it holds only "X", and it is passed to
                        // every CreateSignalType call.
                        List<string> secondI1 = new List<string>();
                        List<string> secondO1 = new List<string>();
                        foreach (XmlNode xProtocolNode in node.ChildNodes)
                        {
                            if (xProtocolNode.NodeType == XmlNodeType.Comment) continue;
                            if (!secondI1.Contains(xProtocolNode.InnerText))
                            {
                                secondI1.Add(xProtocolNode.InnerText);
                            }
                            else
                            {
                                if (!secondO1.Contains(xProtocolNode.InnerText))
                                    secondO1.Add(xProtocolNode.InnerText);
                            }
                        }
                        // isAVisible is reset for each child and set by view "STA". isHW is not
                        // reset here, so once a "PHY" child is seen, later IN children are
                        // skipped.
                        foreach (XmlNode xnNodeChild in node.ChildNodes)
                        {
                            if (xnNodeChild.NodeType == XmlNodeType.Comment) continue;
                            isAVisible = false;
                            if (xnNodeChild.Attributes[viewString] != null && string.Compare(xnNodeChild.Attributes[viewString].Value, physicalView, StringComparison.InvariantCultureIgnoreCase) == 0)
                                isHW = true;
                            if (xnNodeChild.Attributes[viewString] != null && string.Compare(xnNodeChild.Attributes[viewString].Value, staticString, StringComparison.InvariantCultureIgnoreCase) == 0)
                                isAVisible = true;
                            // Inputs are created with direction code 0 and the "Inputs" group;
                            // outputs below use 1 and "Outputs".
                            if (string.Compare(xnNodeChild.LocalName, inputString, StringComparison.InvariantCultureIgnoreCase) == 0 && !isHW)
                            {
                                if (_IFunctionBlockType_v2)
                                {
                                    if (string.IsNullOrEmpty(xnNodeChild.InnerText))
                                        CreateSignalType(adInputString, 0, ref fnType_v2, xnNodeChild, secondO1, null, node.Attributes[nameString].Value, (IsAnsi(iedNso) && !orderCode.Equals("A") && !orderCode.Equals("B") && !orderCode.Equals("C") && !orderCode.Equals("D")) ? resourceManager_ANSI : resourceManager, ref extraProtocolSignalslist1, isAVisible, ref DisplayNode);
                                    else
                                    {
                                        string xmKey = string.Empty;
                                        try
                                        {
                                            // Keeps the first two dot-separated parts:
                                            // "LD0.PTOC1.Op.general" gives "LD0.PTOC1". With fewer
                                            // than two parts, Join throws, the key stays empty,
                                            // and no settings node is passed.
                                            xmKey = string.Join(dotString, xnNodeChild.InnerText.Split(dotString.ToCharArray()), 0, 2);
                                        }
                                        catch (Exception ex)
                                        {
                                        }
                                        // A matching LN node from the index is passed as the
                                        // signal's settings node.
                                        if (!string.IsNullOrEmpty(xmKey) && ht_Settings.ContainsKey(xmKey))
                                            CreateSignalType(adInputString, 0, ref fnType_v2, xnNodeChild, secondO1, (XmlNode)ht_Settings[xmKey], node.Attributes[nameString].Value, (IsAnsi(iedNso) && !orderCode.Equals("A") && !orderCode.Equals("B") && !orderCode.Equals("C") && !orderCode.Equals("D")) ? resourceManager_ANSI : resourceManager, ref extraProtocolSignalslist1, isAVisible, ref DisplayNode);
                                        else
                                            CreateSignalType(adInputString, 0, ref fnType_v2, xnNodeChild, secondO1, null, node.Attributes[nameString].Value, (IsAnsi(iedNso) && !orderCode.Equals("A") && !orderCode.Equals("B") && !orderCode.Equals("C") && !orderCode.Equals("D")) ? resourceManager_ANSI : resourceManager, ref extraProtocolSignalslist1, isAVisible, ref DisplayNode);
                                    }
                                }
                                else
                                {
                                    if (string.IsNullOrEmpty(xnNodeChild.InnerText))
                                        CreateSignalType(adInputString, 0, ref fnType, xnNodeChild, secondO1, null, node.Attributes[nameString].Value, (IsAnsi(iedNso) && !orderCode.Equals("A") && !orderCode.Equals("B") && !orderCode.Equals("C") && !orderCode.Equals("D")) ? resourceManager_ANSI : resourceManager, ref extraProtocolSignalslist1, isAVisible, ref DisplayNode);
                                    else
                                    {
                                        string xmKey = string.Empty;
                                        try
                                        {
                                            xmKey = string.Join(dotString, xnNodeChild.InnerText.Split(dotString.ToCharArray()), 0, 2);
                                        }
                                        catch (Exception ex)
                                        {
                                        }
                                        if (!string.IsNullOrEmpty(xmKey) && ht_Settings.ContainsKey(xmKey))
                                            CreateSignalType(adInputString, 0, ref fnType, xnNodeChild, secondO1, (XmlNode)ht_Settings[xmKey], node.Attributes[nameString].Value, (IsAnsi(iedNso) && !orderCode.Equals("A") && !orderCode.Equals("B") && !orderCode.Equals("C") && !orderCode.Equals("D")) ? resourceManager_ANSI : resourceManager, ref extraProtocolSignalslist1, isAVisible, ref DisplayNode);
                                        else
                                            CreateSignalType(adInputString, 0, ref fnType, xnNodeChild, secondO1, null, node.Attributes[nameString].Value, (IsAnsi(iedNso) && !orderCode.Equals("A") && !orderCode.Equals("B") && !orderCode.Equals("C") && !orderCode.Equals("D")) ? resourceManager_ANSI : resourceManager, ref extraProtocolSignalslist1, isAVisible, ref DisplayNode);
                                    }
                                }
                                // Counts of created inputs and outputs decide below whether the
                                // block is hidden, published or merged.
                                noOfIns = noOfIns + 1;
                            }

                            else if (string.Compare(xnNodeChild.LocalName, outputString, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                if (_IFunctionBlockType_v2)
                                {
                                    if (string.IsNullOrEmpty(xnNodeChild.InnerText))
                                        CreateSignalType(adOutputString, 1, ref fnType_v2, xnNodeChild, secondO1, null, node.Attributes[nameString].Value, (IsAnsi(iedNso) && !orderCode.Equals("A") && !orderCode.Equals("B") && !orderCode.Equals("C") && !orderCode.Equals("D")) ? resourceManager_ANSI : resourceManager, ref extraProtocolSignalslist1, isAVisible, ref DisplayNode);
                                    else
                                    {
                                        string mxKey = string.Empty;
                                        try
                                        {
                                            // Same two-part key derivation as for inputs.
                                            mxKey = string.Join(dotString, xnNodeChild.InnerText.Split(dotString.ToCharArray()), 0, 2);
                                        }
                                        catch (Exception ex)
                                        {
                                        }
                                        if (!string.IsNullOrEmpty(mxKey) && ht_Settings.ContainsKey(mxKey))
                                            CreateSignalType(adOutputString, 1, ref fnType_v2, xnNodeChild, secondO1, (XmlNode)ht_Settings[mxKey], node.Attributes[nameString].Value, (IsAnsi(iedNso) && !orderCode.Equals("A") && !orderCode.Equals("B") && !orderCode.Equals("C") && !orderCode.Equals("D")) ? resourceManager_ANSI : resourceManager, ref extraProtocolSignalslist1, isAVisible, ref DisplayNode);
                                        else
                                            CreateSignalType(adOutputString, 1, ref fnType_v2, xnNodeChild, secondO1, null, node.Attributes[nameString].Value, (IsAnsi(iedNso) && !orderCode.Equals("A") && !orderCode.Equals("B") && !orderCode.Equals("C") && !orderCode.Equals("D")) ? resourceManager_ANSI : resourceManager, ref extraProtocolSignalslist1, isAVisible, ref DisplayNode);
                                    }
                                }
                                else
                                {
                                    if (string.IsNullOrEmpty(xnNodeChild.InnerText))
                                        CreateSignalType(adOutputString, 1, ref fnType, xnNodeChild, secondO1, null, node.Attributes[nameString].Value, (IsAnsi(iedNso) && !orderCode.Equals("A") && !orderCode.Equals("B") && !orderCode.Equals("C") && !orderCode.Equals("D")) ? resourceManager_ANSI : resourceManager, ref extraProtocolSignalslist1, isAVisible, ref DisplayNode);
                                    else
                                    {
                                        string mxKey = string.Empty;
                                        try
                                        {
                                            mxKey = string.Join(dotString, xnNodeChild.InnerText.Split(dotString.ToCharArray()), 0, 2);
                                        }
                                        catch (Exception ex)
                                        {
                                        }
                                        if (!string.IsNullOrEmpty(mxKey) && ht_Settings.ContainsKey(mxKey))
                                            CreateSignalType(adOutputString, 1, ref fnType, xnNodeChild, secondO1, (XmlNode)ht_Settings[mxKey], node.Attributes[nameString].Value, (IsAnsi(iedNso) && !orderCode.Equals("A") && !orderCode.Equals("B") && !orderCode.Equals("C") && !orderCode.Equals("D")) ? resourceManager_ANSI : resourceManager, ref extraProtocolSignalslist1, isAVisible, ref DisplayNode);
                                        else
                                            CreateSignalType(adOutputString, 1, ref fnType, xnNodeChild, secondO1, null, node.Attributes[nameString].Value, (IsAnsi(iedNso) && !orderCode.Equals("A") && !orderCode.Equals("B") && !orderCode.Equals("C") && !orderCode.Equals("D")) ? resourceManager_ANSI : resourceManager, ref extraProtocolSignalslist1, isAVisible, ref DisplayNode);
                                    }
                                }
                                // Output count; HW blocks without outputs are kept out of the
                                // result.
                                noOfOuts = noOfOuts + 1;
                            }
                        }

                        // First time this GUID is seen in this pass.
                        if (!retFunBlkList.Contains(_funcOID.ToString()))
                        {
                            // HW blocks lose their structure path, are registered by TypeObjectId
                            // in _hwModuleFunctionTypes, and are made NotVisible. Non-HW blocks
                            // have their database name added to _invalidHWList.
                            if (isHW)
                            {
                                if (_IFunctionBlockType_v2)
                                {
                                    fnType_v2.StructurePath = null;
                                    if (!_hwModuleFunctionTypes.ContainsKey(fnType_v2.TypeObjectId.ToString()))
                                        _hwModuleFunctionTypes.Add(fnType_v2.TypeObjectId.ToString(), fnType_v2);
                                    fnType_v2.Visibility = PCMDataVisibility.NotVisible;
                                }
                                else
                                {
                                    fnType.StructurePath = null;
                                    if (!_hwModuleFunctionTypes.ContainsKey(fnType.TypeObjectId.ToString()))
                                        _hwModuleFunctionTypes.Add(fnType.TypeObjectId.ToString(), fnType);
                                    fnType.Visibility = PCMDataVisibility.NotVisible;
                                }
                            }
                            else
                            {
                                _invalidHWList.Add(databaseName);
                            }

                            // A HW block with no outputs is not added to the result. The counter
                            // grows only when an entry is actually added.
                            if (noOfOuts > 0 || !isHW)
                            {
                                if (_IFunctionBlockType_v2)
                                    retFunBlkList.Add(_funcOID.ToString(), fnType_v2);
                                else
                                    retFunBlkList.Add(_funcOID.ToString(), fnType);

                                addedFNBlkTypes++;
                            }
                        }
                        else
                        {
                            // The new type copies the input and then output signal descriptors of
                            // the stored entry, so the replacement also carries signals from
                            // earlier FBs with the same GUID.
                            if (_IFunctionBlockType_v2)
                            {
                                foreach (ISignalType sigType in ((IFunctionBlockType)((IFunctionBlockType_v2)retFunBlkList[_funcOID.ToString()])).GetSignalTypeDescriptors(Direction.IN))
                                {
                                    ISignalType signalType1 = sigType;
                                    fnType_v2.AddSignal(signalType1);
                                }

                                foreach (ISignalType sigType in ((IFunctionBlockType)((IFunctionBlockType_v2)retFunBlkList[_funcOID.ToString()])).GetSignalTypeDescriptors(Direction.OUT))
                                {
                                    ISignalType signalType1 = sigType;
                                    fnType_v2.AddSignal(signalType1);
                                }

                                // Here blocks with no inputs, no outputs, or HW are registered by
                                // Name rather than TypeObjectId, and they are made Online, not
                                // NotVisible.
                                if (noOfIns == 0 || noOfOuts == 0 || isHW)
                                {
                                    fnType_v2.StructurePath = null;
                                    if (!_hwModuleFunctionTypes.ContainsKey(fnType_v2.Name))
                                        _hwModuleFunctionTypes.Add(fnType_v2.Name, fnType_v2);
                                    fnType_v2.Visibility = PCMDataVisibility.Online;
                                }
                                if (noOfOuts > 0 || !isHW)
                                {
                                    // Remove comes before Add because Hashtable.Add throws on an
                                    // existing key.
                                    retFunBlkList.Remove(_funcOID.ToString());
                                    retFunBlkList.Add(_funcOID.ToString(), fnType_v2);
                                }
                            }
                            else
                            {
                                // Same merge for the non-v2 type.
                                foreach (ISignalType sigType in ((IFunctionBlockType)((IFunctionBlockType)retFunBlkList[_funcOID.ToString()])).GetSignalTypeDescriptors(Direction.IN))
                                {
                                    ISignalType signalType1 = sigType;
                                    fnType.AddSignal(signalType1);
                                }

                                foreach (ISignalType sigType in ((IFunctionBlockType)((IFunctionBlockType)retFunBlkList[_funcOID.ToString()])).GetSignalTypeDescriptors(Direction.OUT))
                                {
                                    ISignalType signalType1 = sigType;
                                    fnType.AddSignal(signalType1);
                                }

                                if (noOfIns == 0 || noOfOuts == 0 || isHW)
                                {
                                    fnType.StructurePath = null;
                                    if (!_hwModuleFunctionTypes.ContainsKey(fnType.Name))
                                        _hwModuleFunctionTypes.Add(fnType.Name, fnType);
                                    fnType.Visibility = PCMDataVisibility.Online;
                                }
                                if (noOfOuts > 0 || !isHW)
                                {
                                    retFunBlkList.Remove(_funcOID.ToString());
                                    retFunBlkList.Add(_funcOID.ToString(), fnType);
                                }
                            }
                        }
                    }
                }

                // The system helper receives the same table and counter by ref, so its entries
                // follow the application blocks. A false result or an exception only produces a
                // debug message, and loading continues.
                try
                {
                    // This function used to Add the System functions
                    if (AddSystemFunctions(ref retFunBlkList, ht_Settings, ref addedFNBlkTypes, resourceManager, ref extraProtocolSignalslist1, ref DisplayNode, nameToGUIDsStatic, nameToGUIDsPhysical, nameToGUIDSettingsFunction, nameToGUIDLogicFunction))
                        new PCMToolMessage("Loaded all System Function Blocks Successfully", Category.Debug);
                    else
                        new PCMToolMessage("Error when loading system function block typedata", Category.Debug);
                }
                catch (Exception ex)
                {
                    PCMToolMessage msg3 = new PCMToolMessage("Error when loading system function block typedata", Category.Debug);
                }
                // Protocol blocks are added after system blocks. This helper receives
                // extraProtocolSignalslist1 by value, holding whatever additions earlier calls
                // made to it.
                try
                {
                    //This function used to Add the protocol functions
                    if (AddProtocolFunctions(ref retFunBlkList, ht_Settings, ref addedFNBlkTypes, extraProtocolSignalslist1, resourceManager, ref DisplayNode))
                        new PCMToolMessage("Loaded all Protocol Function Blocks Successfully", Category.Debug);
                    else
                        new PCMToolMessage("Error when loading protocol function block typedata", Category.Debug);
                }
                catch (Exception ex)
                {
                    PCMToolMessage msg3 = new PCMToolMessage("Error when loading system function block typedata", Category.Debug);
                }
                // The first assignment is overwritten at once; the second reading is the end time.
                long LoadingTime = System.DateTime.Now.Ticks;
                LoadingTime = System.DateTime.Now.Ticks;
                // Ticks are 100 ns, so dividing by 10,000 gives milliseconds. For example,
                // 25,000,000 ticks gives 2500 ms.
                LoadingTime = (LoadingTime - Start1.Ticks) / 10000;
                PCMToolMessage msg1 = new PCMToolMessage("Finished collecting function blocks. Took time " + LoadingTime + "ms.", Category.Debug, "CDSTypeDataDispatcherTiger");
            }
            catch (Exception ex)
            {
                // Exceptions not handled by the inner catches reach the caller, so no partial
                // table is returned.
                throw ex;
            }

            // Reached only when no exception escaped; the table holds application, system and
            // protocol types.
            PCMToolMessage msg = new PCMToolMessage("Loaded all Application Function Blocks Successfully", Category.Debug);
            return retFunBlkList;

        }

        /// <summary>
        /// This method gives logic type
        /// </summary>
        /// <param name="fnBlockName"></param>
        /// <returns></returns>
        public virtual LogicType GetLogicType(string fnBlockName)
        {
            // Matching is case-insensitive on the resolved display name: "or6" gives OR and "AND6"
            // gives AND, while "OR8" stays unsupported. Because the translated name is passed in,
            // a resource translation that changes the name prevents a match.
            LogicType logicType = (LogicType)NotSupportedLogicType;
            if (string.Compare(fnBlockName, "OR", StringComparison.InvariantCultureIgnoreCase) == 0 || string.Compare(fnBlockName, "OR6", StringComparison.InvariantCultureIgnoreCase) == 0)
                logicType = LogicType.OR;
            else if (string.Compare(fnBlockName, "NOT", StringComparison.InvariantCultureIgnoreCase) == 0)
                logicType = LogicType.NOT;
            else if (string.Compare(fnBlockName, "AND", StringComparison.InvariantCultureIgnoreCase) == 0 || string.Compare(fnBlockName, "AND6", StringComparison.InvariantCultureIgnoreCase) == 0)
                logicType = LogicType.AND;
            else if (string.Compare(fnBlockName, "DELAY", StringComparison.InvariantCultureIgnoreCase) == 0)
                logicType = LogicType.DELAY;
            else if (string.Compare(fnBlockName, "XOR", StringComparison.InvariantCultureIgnoreCase) == 0)
                logicType = LogicType.XOR;
            // Unmatched names return the -1 sentinel, which GetFunctionBlocks treats as "not a
            // logic type".
            return logicType;
        }
    }
}
