/*
 * Builds the table of function block types for one IED from its device configuration XML. Logical
 * nodes (LN and LN0) are indexed first by a "LDevice.prefix+lnClass+inst" key. Each FB element
 * under the tACT Private section is then resolved into a display name, category, description,
 * object id, type index, instance rule and input/output signals, using the GetFunctionCategories
 * dictionaries and three resource managers as fallbacks. Shared instance fields such as
 * _fnBlockName, _logicType and _pcmDataVisibility carry each block's values into the constructors,
 * so they are reset for every FB. Blocks that share an object id are merged, and then system and
 * protocol blocks are appended through the same table and running type counter.
 */
using System;
using System.Xml;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using System.Linq;
//PCM
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using System.Resources;
using DRAVEVIO.PCM.Utility.Logging;


namespace DRAVEVIO.PCM.ObjectTypes.RIO.CDS
{
    public partial class CDSTypeDataDispatcherRIO : ProgressReportingDispatcher, IPCMCDSTypeData
    {
        /// <summary>
        /// Method to Get the Function blocks's name, category,max instannce, signals.
        /// </summary>
        /// <returns>Hashtable of FunctionBlocktypes</returns>
        private Hashtable GetFunctionBlocks()
        {
            // Result table keyed by _funcOID.ToString(); each value is a FunctionBlockType_v2 when
            // _IFunctionBlockType_v2 is set, otherwise a FunctionBlockType.
            Hashtable htFunctionBlocks = new Hashtable();
            // Start time, subtracted at the end to report the elapsed milliseconds.
            DateTime beforeLoadTime = DateTime.Now;
            new PCMToolMessage("Started to collect function blocks.", Category.Warning, "CDSTypeDataDispatcherTiger");
            try
            {
                string signalName = "";
                // Running type index used only when the connectivity package revision is below
                // 1.2. It grows by one for each new object id added to the table and is passed by
                // ref to the system and protocol helpers so they continue the same numbering.
                int ftype = 0;
                string devConfgFilePath = _deviceConfFilePath;

                XmlNodeList fbNodes;
                // Map from logical node key (for example "LD0.PTOC1") to its LN or LN0 XmlNode. It
                // is filled before the FB loop and supplies category, description and signal
                // source nodes.
                Hashtable hFBList = new Hashtable();

                // Per-FB signal counts, reset before each FB's child loop and used in the merge
                // decision for repeated object ids.
                int iNoOfInputs = 0, iNoOfOutputs = 0; 

                string fbIdentifiercdsname = "";
                bool isRuntimeVisible = false;
                bool blnisHWVisible = false;
                // Overwritten for every FB from the mandatory function list before it is read, so
                // this initial value is never used.
                bool blnIsPIDINST = true;
                bool hwAssociated = false;
                String appDispName = "";

                // These dictionaries are assigned by the GetFunctionCategories call below, which
                // returns the category map and sets the others through out arguments. The name,
                // description and translation-key maps are keyed by the FB Name attribute. The
                // category and parent-name maps are keyed by "<LD>_<LN>_Settings" names.
                Dictionary<string, string> functionBlockNameFromZip = new Dictionary<string, string>();
                Dictionary<string, string> functionBlockDescriptionFromZip = new Dictionary<string, string>();
                Dictionary<string, string> functionBlockULTranslationKeysFromZip = new Dictionary<string, string>();
                Dictionary<string, string> functionBlockULDescTranslationKeysFromZip = new Dictionary<string, string>();
                Dictionary<string, string> FBParentNameFromZip = new Dictionary<string, string>();
                Dictionary<string, string> functionCategoriesFromZip = new Dictionary<string, string>();

                // Passed by ref to every CreateSignalType call and to AddProtocolFunctions, so the
                // protocol step sees whatever the signal creation left in it.
                List<string> signalNamesWithProtocols = new List<string>();
                List<string> signalNamesMandatoryFunctions = new List<string>();
                signalNamesWithProtocols = ConPackUtilitiesRIO.GetSignalNamesWithProtocolsAddr(devConfgFilePath);


                // Signal names of mandatory functions. An FB whose signalName appears here gets
                // the PID instance flag set in its creation rule.
                signalNamesMandatoryFunctions = ConPackUtilitiesRIO.GetMandatoryFunctionsFromPDS(iedNso);

                // Selects every child element of the tACT Private sections. Only children whose
                // local name is FB (in any case) are processed in the loop below.
                string FBPath = "/SCL/IED/Private[@type = 'tACT']/*";

                fbNodes = XMLHandler.GetXPathNodes(devConfgFilePath, FBPath);

                // These stay null if creation throws, because the exception is only turned into a
                // warning and the method goes on.
                System.Resources.ResourceManager resourceManager = null;
                System.Resources.ResourceManager resourceManager_ANSI = null;
                System.Resources.ResourceManager resourceManager_IEC = null;

                try
                {
                    // Reads the "ad" resource set from the directory that holds _resourceFilePath.
                    // The null argument selects the default ResourceSet type.
                    resourceManager = System.Resources.ResourceManager.CreateFileBasedResourceManager("ad", Path.GetDirectoryName(_resourceFilePath), null);

                    // A missing IEC or ANSI file makes that manager read the default resource
                    // directory instead. The fields themselves are reassigned, so the fallback
                    // also holds for later uses of these paths.
                    if (!File.Exists(_resourceFilePath_IEC)) { _resourceFilePath_IEC = _resourceFilePath; }
                    if (!File.Exists(_resourceFilePath_ANSI)) { _resourceFilePath_ANSI = _resourceFilePath; }

                    resourceManager_IEC = System.Resources.ResourceManager.CreateFileBasedResourceManager("ad", Path.GetDirectoryName(_resourceFilePath_IEC), null);

                    resourceManager_ANSI = System.Resources.ResourceManager.CreateFileBasedResourceManager("ad", Path.GetDirectoryName(_resourceFilePath_ANSI), null);
                }
                catch (Exception ex)
                {
                    new PCMToolMessage(string.Format("GetFunctionBlocks : {0}", ex.Message), Category.Warning);
                }
                // Menu entries of Function objects in the FB description section. They feed
                // GetFunctionCategories and are passed again to AddSystemFunctions.
                XmlNodeList cmenuNodes = XMLHandler.GetXPathNodes(devConfgFilePath, "/local:SCL/local:IED/local:Private[@type = 'DRAVEVIO_CommonSA_FBDescription']/commonSA:SAObjects/commonSA:Object[@type = 'Function']/commonSA:Menu");

                functionCategoriesFromZip = this.GetFunctionCategories(cmenuNodes, devConfgFilePath, resourceManager, out functionBlockNameFromZip, out functionBlockDescriptionFromZip, out FBParentNameFromZip, resourceManager_IEC, resourceManager_ANSI, out functionBlockULTranslationKeysFromZip, out functionBlockULDescTranslationKeysFromZip);

                // Passed by ref to CreateSignalType and to both helper steps at the end.
                List<string> displaySignalNameNodes = GetDisplayNodeTypeSignalNames();

                string fbName_Id = "";

                // The union expression collects both ordinary logical nodes and LN0 under every
                // LDevice.
                XmlNodeList LDNLNNodes = XMLHandler.GetXPathNodes(devConfgFilePath, @"/SCL/IED/AccessPoint/Server/LDevice/LN | /SCL/IED/AccessPoint/Server/LDevice/LN0");

                string pdyFxPrefix = "";

                string logNodeName = "";

                foreach (XmlNode fbNode in LDNLNNodes)
                {
                    if (fbNode.NodeType != XmlNodeType.Comment)
                    {
                        pdyFxPrefix = "";
                        if (fbNode.Attributes["prefix"] != null)
                        {
                            pdyFxPrefix = fbNode.Attributes["prefix"].Value;
                        }

                        // Key format: parent LDevice inst, a dot, then prefix, lnClass and LN
                        // inst. For example, LDevice "LD0" with an LN of prefix "", lnClass "PTOC"
                        // and inst "1" gives "LD0.PTOC1". A missing inst or lnClass attribute
                        // throws, and the outer catch rethrows the exception.
                        logNodeName = string.Format("{0}.{1}{2}{3}", fbNode.ParentNode.Attributes["inst"].Value, pdyFxPrefix, fbNode.Attributes["lnClass"].Value, fbNode.Attributes["inst"].Value);
                        // When two nodes produce the same key, the first one found keeps it and
                        // later ones are ignored.
                        if (!hFBList.ContainsKey(logNodeName))
                        {
                            hFBList.Add(logNodeName, fbNode);

                        }
                    }
                }

                foreach (XmlNode fbNode in fbNodes)
                {
                    if (string.Compare(fbNode.LocalName, "FB", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {

                        // These shared fields are read by the block type constructors, so each FB
                        // starts from known defaults and not from the previous block's values.
                        // _fnBlockCategory is not reset here because both branches of the
                        // identifier check below assign it.
                        fbIdentifiercdsname = "";
                        _logicType = LogicType.Unknown;
                        _pcmDataVisibility = PCMDataVisibility.AllModes;
                        appDispName = "";
                        blnisHWVisible = false;
                        isRuntimeVisible = false;
                        _fnBlockName = "";
                        string fbNameULTranslationKey = "";
                        string fbNameULDescTranslationKey = "";

                        // The display name is resolved in this order: the GetFunctionCategories
                        // name map by exact Name, the default resources by exact Name, the default
                        // resources by the lowercased Name, and finally a capitalized form. This
                        // branch indexes both translation-key maps directly, so it requires every
                        // name key to also exist in those maps.
                        if (functionBlockNameFromZip.ContainsKey(fbNode.Attributes["Name"].Value))
                        {
                            _fnBlockName = functionBlockNameFromZip[fbNode.Attributes["Name"].Value];

                            fbNameULDescTranslationKey = functionBlockULDescTranslationKeysFromZip[fbNode.Attributes["Name"].Value];

                            fbNameULTranslationKey = functionBlockULTranslationKeysFromZip[fbNode.Attributes["Name"].Value];
                        }
                        else if (!string.IsNullOrEmpty(resourceManager.GetString(fbNode.Attributes["Name"].Value)))
                        {
                            _fnBlockName = resourceManager.GetString(fbNode.Attributes["Name"].Value);

                            // The description translation key comes from the ANSI resources and
                            // the name translation key from the IEC resources. Either can be null
                            // when the key is absent there.
                            fbNameULDescTranslationKey = resourceManager_ANSI.GetString(fbNode.Attributes["Name"].Value);

                            fbNameULTranslationKey = resourceManager_IEC.GetString(fbNode.Attributes["Name"].Value);
                        }
                        else if (!string.IsNullOrEmpty(resourceManager.GetString(fbNode.Attributes["Name"].Value.ToLowerInvariant())))
                        {
                            _fnBlockName = resourceManager.GetString(fbNode.Attributes["Name"].Value.ToLowerInvariant());

                            // In the lowercase branch, translation keys are only taken when
                            // non-empty, so otherwise they keep their "" defaults.
                            if (!string.IsNullOrEmpty(resourceManager_IEC.GetString(fbNode.Attributes["Name"].Value.ToLowerInvariant())))
                            {
                                fbNameULTranslationKey = resourceManager_IEC.GetString(fbNode.Attributes["Name"].Value.ToLowerInvariant());
                            }
                            if (!string.IsNullOrEmpty(resourceManager_ANSI.GetString(fbNode.Attributes["Name"].Value.ToLowerInvariant())))
                            {
                                fbNameULDescTranslationKey = resourceManager_ANSI.GetString(fbNode.Attributes["Name"].Value.ToLowerInvariant());
                            }
                        }

                        // Last attempt: capitalize the Name. For example, "SPEED" becomes "speed",
                        // then inserting "S" at 0 gives "Sspeed", and removing index 1 gives
                        // "Speed". An empty Name makes Substring throw; a warning is created and
                        // the value stays "", so the raw Name is used.
                        if (string.IsNullOrEmpty(_fnBlockName))
                        {
                            string firstCharinLowerCase = "";

                            try
                            {
                                firstCharinLowerCase = fbNode.Attributes["Name"].Value.ToLowerInvariant();
                                firstCharinLowerCase = firstCharinLowerCase.Insert(0, firstCharinLowerCase.Substring(0, 1).ToUpperInvariant());
                                firstCharinLowerCase = firstCharinLowerCase.Remove(1, 1);
                            }
                            catch (Exception ex)
                            {
                                new PCMToolMessage(string.Format("GetFunctionBlocks : {0}", ex.Message), Category.Warning);
                            }

                            if (!string.IsNullOrEmpty(firstCharinLowerCase) && !string.IsNullOrEmpty(resourceManager.GetString(firstCharinLowerCase)))
                            {
                                _fnBlockName = resourceManager.GetString(firstCharinLowerCase);
                            }
                            else
                            {
                                _fnBlockName = fbNode.Attributes["Name"].Value;
                            }
                        }

                        // An FB whose identifier attribute matches an indexed logical node takes
                        // its default category from that node's LDevice: the desc attribute if
                        // present, otherwise inst. A missing key makes the Hashtable indexer
                        // return null, which sends the FB to the else branch.
                        if (fbNode.Attributes[FunctionIdentifier] != null && hFBList[fbNode.Attributes[FunctionIdentifier].Value] != null)
                        {
                            if (((XmlNode)hFBList[fbNode.Attributes[FunctionIdentifier].Value]).ParentNode.Attributes["desc"] != null)
                            {
                                _fnBlockCategory = ((XmlNode)hFBList[fbNode.Attributes[FunctionIdentifier].Value]).ParentNode.Attributes["desc"].Value;
                            }
                            else
                            {
                                _fnBlockCategory = ((XmlNode)hFBList[fbNode.Attributes[FunctionIdentifier].Value]).ParentNode.Attributes["inst"].Value;
                            }


                            fbIdentifiercdsname = fbNode.Attributes[FunctionIdentifier].Value;
                            // A dot is always present here because every hFBList key is built with
                            // one, and only the first dot is replaced. For example, "LD0.PTOC1"
                            // becomes "LD0_PTOC1_Settings", the key form used by the category and
                            // parent-name maps.
                            fbIdentifiercdsname = fbIdentifiercdsname.Substring(0, fbIdentifiercdsname.IndexOf(".")) + "_" + fbIdentifiercdsname.Substring(fbIdentifiercdsname.IndexOf(".") + 1) + "_Settings";
                            // A non-empty category from the maps overrides the LDevice category.
                            // It is translated through the default resources by exact key, then by
                            // lowercased key, and otherwise kept raw.
                            if (functionCategoriesFromZip.ContainsKey(fbIdentifiercdsname) && !string.IsNullOrEmpty(functionCategoriesFromZip[fbIdentifiercdsname]))
                            {
                                if (!string.IsNullOrEmpty(resourceManager.GetString(functionCategoriesFromZip[fbIdentifiercdsname])))
                                {
                                    _fnBlockCategory = resourceManager.GetString(functionCategoriesFromZip[fbIdentifiercdsname]);

                                }
                                else if (!string.IsNullOrEmpty(resourceManager.GetString(functionCategoriesFromZip[fbIdentifiercdsname].ToLowerInvariant())))
                                {
                                    _fnBlockCategory = resourceManager.GetString(functionCategoriesFromZip[fbIdentifiercdsname].ToLowerInvariant());
                                }
                                else
                                {
                                    _fnBlockCategory = functionCategoriesFromZip[fbIdentifiercdsname];
                                }

                                // Indexed directly, so every key in the category map needs a
                                // matching parent-name entry.
                                appDispName = FBParentNameFromZip[fbIdentifiercdsname];
                                //Added to remove category name from AppdispName path.BugFixNo = 361694
                                if (appDispName.Split('\\').Length > 1)
                                {
                                    appDispName = string.Join(@"\", appDispName.Split('\\'), 1, appDispName.Split('\\').Length - 1);
                                }
                            }
                            else
                            {
                                //Below code modified as a part of 188042 bugfix: C800 Function blocks should be visible at HW Level 
                                _pcmDataVisibility = PCMDataVisibility.RuntimeAdmin | PCMDataVisibility.Configuration | PCMDataVisibility.HWIndependent;
                            }
                        }
                        else
                        {
                            // Blocks without a linked logical node take the category from
                            // GetFunctionCategory. Their logic type comes from the display name,
                            // so only the names in GetLogicType are treated as logic gates.
                            _fnBlockCategory = GetFunctionCategory(fbNode);

                            _pcmDataVisibility = (PCMDataVisibility.RuntimeAdmin | PCMDataVisibility.Configuration);

                            _logicType = GetLogicType(_fnBlockName);

                            //Update function block visibilty bit mask to ensure that the below given function blocks are visible at
                            //all levels including hardware level
                            if (_logicType == LogicType.Unknown)
                            {
                                _pcmDataVisibility = _pcmDataVisibility | PCMDataVisibility.HWIndependent;
                            }
                        }

                        // The description is resolved in this order: the description map by Name,
                        // the default resources by Name, the description map by the "_Settings"
                        // key, the linked logical node's desc, and finally "Logic function". Each
                        // step runs only while the result is still empty.
                        _fnBlockDescription = "";

                        if (functionBlockDescriptionFromZip.ContainsKey(fbNode.Attributes["Name"].Value))
                        {
                            _fnBlockDescription = functionBlockDescriptionFromZip[fbNode.Attributes["Name"].Value];
                        }
                        if (string.IsNullOrEmpty(_fnBlockDescription) && !string.IsNullOrEmpty(resourceManager.GetString(fbNode.Attributes["Name"].Value)))
                        {
                            _fnBlockDescription = resourceManager.GetString(fbNode.Attributes["Name"].Value);

                        }
                        if (string.IsNullOrEmpty(_fnBlockDescription))
                        {
                            // to handle interceding(fbIdentifiercdsname BC_1_Settings does not exist in FAT,2212)
                            if (functionBlockDescriptionFromZip.ContainsKey(fbIdentifiercdsname))
                            {
                                _fnBlockDescription = functionBlockDescriptionFromZip[fbIdentifiercdsname];
                            }
                        }

                        if (string.IsNullOrEmpty(_fnBlockDescription))
                        {

                            if (fbNode.Attributes[FunctionIdentifier] != null && hFBList[fbNode.Attributes[FunctionIdentifier].Value] != null)
                            {
                                // This reads desc from the logical node itself, not its LDevice,
                                // and requires that attribute to exist on the node.
                                _fnBlockDescription = ((XmlNode)hFBList[fbNode.Attributes[FunctionIdentifier].Value]).Attributes["desc"].Value;
                            }
                            else
                            {
                                _fnBlockDescription = "Logic function";

                            }
                        }

                        // The identifier value, when present, is the signal name. It is used for
                        // the PID check, the single-instance number and the constructor; otherwise
                        // the display name is used.
                        if (fbNode.Attributes[this.FunctionIdentifier] != null)
                        {
                            signalName = fbNode.Attributes[this.FunctionIdentifier].Value;
                        }
                        else
                        {
                            signalName = _fnBlockName;
                        }


                        // The revision defaults to "A" when fbRevision is absent.
                        _fbVersion = "A";
                        if (fbNode.Attributes["fbRevision"] != null)
                        {
                            _fbVersion = fbNode.Attributes["fbRevision"].Value;
                        }

                        // The object id key depends on the logic type. Gates use the Name or the
                        // identifier with dots turned into underscores. All other blocks append
                        // "+Settings"; for example, "LD0.PTOC1" becomes "LD0_PTOC1+Settings". FBs
                        // that produce the same _funcOID are merged further down.
                        if (_logicType != LogicType.Unknown)
                        {
                            if (fbNode.Attributes[FunctionIdentifier] == null)
                            {
                                _funcOID = StoreGuid(fbNode, fbNode.Attributes["Name"].Value, true);
                            }
                            else
                            {
                                _funcOID = StoreGuid(fbNode, fbNode.Attributes[FunctionIdentifier].Value.Replace(".", "_"), true);
                            }
                        }
                        else
                        {

                            if (fbNode.Attributes[FunctionIdentifier] == null)
                            {
                                _funcOID = StoreGuid(fbNode, fbNode.Attributes["Name"].Value + "+Settings", true);
                            }
                            else
                            {
                                _funcOID = StoreGuid(fbNode, fbNode.Attributes[FunctionIdentifier].Value.Replace(".", "_") + "+Settings", true);
                            }
                        }


                        try
                        {
                            // From revision 1.2 on, the type index comes from the function type
                            // enums, loaded through GetFunctionTypeEnums while the field is null.
                            // Before that, the running counter is used. An id already in the table
                            // gets ftype - 1, which is the index given to the most recently added
                            // block.
                            if (this._connPackRevision >= new Version("1.2"))
                            {
                                if (_functionTypeEnums == null)
                                    _fnBlockType = this.GetFunctionTypeEnums().GetIndex(_funcOID);
                                else
                                    _fnBlockType = this._functionTypeEnums.GetIndex(_funcOID);
                            }
                            else
                            {
                                if (htFunctionBlocks.Contains(_funcOID.ToString())) 
                                { 
                                    _fnBlockType = ftype - 1; 
                                } 
                                else 
                                { 
                                    _fnBlockType = ftype; 
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // On failure the warning is created and _fnBlockType keeps the value
                            // it held before, which may belong to the previous FB.
                            new PCMToolMessage("Getting Function block type failed. " + ex.Message, Category.Warning);
                        }
                        // The Max attribute is required and must be an integer; otherwise the
                        // exception reaches the outer catch and is rethrown.
                        _maxNoInstances = int.Parse(fbNode.Attributes["Max"].Value);

                        //179457 CS: Max connected IEC data instances not matching with maximum instances of function block type in CDS
                        Dictionary<string, string> hWassociatedFbList = ConPackUtilitiesRIO.GetHwAssociatedFBCollection(iedNso);
                        // A block counts as hardware-associated when some key's first segment
                        // equals its display name, except for "LECM". For example, keys "XYZ.1",
                        // "XYZ.2" and "XYZ.3" with the name "XYZ" give true.
                        hwAssociated = (hWassociatedFbList != null && hWassociatedFbList.Count > 0 && !_fnBlockName.Equals("LECM")) && hWassociatedFbList.Where(x => x.Key.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries)[0].Equals(_fnBlockName)).Count() > 0;
                        if (hwAssociated)
                        {
                            // Max instances becomes the number of matching keys, so the example
                            // above yields 3 whatever the Max attribute said.
                            int maxInstance = hWassociatedFbList.Where(x => x.Key.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries)[0].Equals(_fnBlockName)).Count();
                            if (!maxInstance.Equals(_maxNoInstances))
                            {
                                _maxNoInstances = maxInstance;
                            }
                        }

                        _isSystemFunc = false;

                        appDispName = this.GetNumberedStructurePath(appDispName, _fnBlockName);

                        // Only one of the two variables is assigned, according to
                        // _IFunctionBlockType_v2. Every later step checks the same flag before
                        // touching either of them.
                        FunctionBlockType fnBlockType = null;
                        FunctionBlockType_v2 fbTypeV2 = null;

                        if (_IFunctionBlockType_v2)
                        {
                            // Only the v2 type receives the two translation keys resolved with the
                            // name.
                            fbTypeV2 = new FunctionBlockType_v2(_funcOID, _fnBlockName, _fnBlockDescription, this, _fnBlockCategory, _maxNoInstances, _fnBlockType, _fbVersion, _isSystemFunc, _logicType, appDispName, _pcmDataVisibility, signalName, true, fbNameULDescTranslationKey, fbNameULTranslationKey);
                        }
                        else
                        {
                            fnBlockType = new FunctionBlockType(_funcOID, _fnBlockName, _fnBlockDescription, this, _fnBlockCategory, _maxNoInstances, _fnBlockType, _fbVersion, _isSystemFunc, _logicType, appDispName, _pcmDataVisibility, signalName, true);
                        }

                        _timeDriven = false;
                        // The cycle time defaults to 3. When ACT is available it becomes 0 for IED
                        // versions of 1.6 and above, and 2.5 below that. Version.Parse throws on a
                        // version string it cannot parse.
                        _cycleTime = 3;
                        if (ConPackUtilitiesRIO.IsACTAvailable(iedNso))
                        {
                            if (Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(iedNso)) >= new Version(1, 6))
                            {
                                _cycleTime = 0;
                            }
                            else
                            {
                                _cycleTime = 2.5;
                            }
                        }

                        List<int> instanceList = new List<int>();
                        // With more than one instance, the numbers form a consecutive range that
                        // starts at 1 for hardware-associated blocks and at 0 otherwise. For
                        // example, Max 3 gives 1, 2, 3 or 0, 1, 2.
                        if (_maxNoInstances > 1)
                        {
                            int startInstNr = 0;
                            int endVal = _maxNoInstances;
                            startInstNr = hwAssociated ? 1 : 0;
                            endVal = _maxNoInstances + startInstNr;

                            for (int instanceNo = startInstNr; instanceNo < endVal; instanceNo++)
                            {
                                instanceList.Add(instanceNo);
                            }
                        }
                        else if (_maxNoInstances > 0)
                        {
                            string validInstIdentifier = hwAssociated ? hWassociatedFbList.Where(x => x.Key.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries)[0].Equals(_fnBlockName)).FirstOrDefault().Key : signalName;
                            instanceList.Add(ConPackUtilitiesRIO.GetFbInstNo(validInstIdentifier));
                        }

                        // Kept as a string and parsed to the integer 2 when the PID instance is
                        // added.
                        _executionOrders = "2";

                        if (signalNamesMandatoryFunctions.Contains(signalName))
                        {

                            blnIsPIDINST = true;

                        }
                        else
                        {

                            blnIsPIDINST = false;

                        }

                        // The creation rule combines the cycle time, the time-driven flag (always
                        // false here) and max instances, then takes the instance list, execution
                        // order and PID flag.
                        CreationRule fbCreationRule = new CreationRule(_cycleTime, _timeDriven, _maxNoInstances);
                        fbCreationRule.AddPidFNInstance(instanceList, int.Parse(_executionOrders), blnIsPIDINST);
                        if (_IFunctionBlockType_v2)
                        {
                            fbTypeV2.AddCreationRule(fbCreationRule);
                        }
                        else
                        {
                            fnBlockType.AddCreationRule(fbCreationRule);
                        }

                        iNoOfInputs = 0;
                        iNoOfOutputs = 0;

                        // Each IN or OUT child becomes a signal. A "PHY" view on any child marks
                        // the whole block hardware-visible, and the flag is not cleared between
                        // children. A "STA" view marks only that child runtime-visible.
                        foreach (XmlNode subFbNode in fbNode.ChildNodes)
                        {
                            if (subFbNode.NodeType != XmlNodeType.Comment)
                            {
                                isRuntimeVisible = false;
                                if (subFbNode.Attributes["view"] != null && string.Compare(subFbNode.Attributes["view"].Value, "PHY", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    blnisHWVisible = true;
                                }
                                if (subFbNode.Attributes["view"] != null && string.Compare(subFbNode.Attributes["view"].Value, "STA", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    isRuntimeVisible = true;
                                }
                                if (string.Compare(subFbNode.LocalName, "IN", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {

                                    if (_IFunctionBlockType_v2)
                                    {
                                        // An empty reference has no source node. Otherwise the
                                        // first two dot segments name the logical node; for
                                        // example, "LD0.PTOC1.Op.general" gives "LD0.PTOC1".
                                        if (string.IsNullOrEmpty(subFbNode.InnerText))
                                        {
                                            // "Inputs" with 0 and "Outputs" with 1 are the group
                                            // name and direction code passed for the two signal
                                            // kinds.
                                            this.CreateSignalType("Inputs", 0, ref fbTypeV2, subFbNode, null, fbNode.Attributes["Name"].Value, resourceManager, ref signalNamesWithProtocols, isRuntimeVisible, ref displaySignalNameNodes);
                                        }
                                        else
                                        {
                                            fbName_Id = "";
                                            // With fewer than two segments, string.Join throws
                                            // ArgumentOutOfRangeException. A warning is created,
                                            // fbName_Id stays "" and the signal is created without
                                            // a source node.
                                            try
                                            {
                                                fbName_Id = string.Join(".", subFbNode.InnerText.Split('.'), 0, 2);
                                            }
                                            catch (Exception ex)
                                            {
                                                new PCMToolMessage(string.Format("GetFunctionBlocks : {0}", ex.Message), Category.Warning);
                                            }
                                            if (!string.IsNullOrEmpty(fbName_Id) && hFBList.ContainsKey(fbName_Id))
                                            {
                                                this.CreateSignalType("Inputs", 0, ref fbTypeV2, subFbNode, (XmlNode)hFBList[fbName_Id], fbNode.Attributes["Name"].Value, resourceManager, ref signalNamesWithProtocols, isRuntimeVisible, ref displaySignalNameNodes);
                                            }
                                            else
                                            {
                                                this.CreateSignalType("Inputs", 0, ref fbTypeV2, subFbNode, null, fbNode.Attributes["Name"].Value, resourceManager, ref signalNamesWithProtocols, isRuntimeVisible, ref displaySignalNameNodes);
                                            }
                                        }

                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(subFbNode.InnerText))
                                        {
                                            this.CreateSignalType("Inputs", 0, ref fnBlockType, subFbNode, null, fbNode.Attributes["Name"].Value, resourceManager, ref signalNamesWithProtocols, isRuntimeVisible, ref displaySignalNameNodes);
                                        }
                                        else
                                        {
                                            fbName_Id = "";
                                            try
                                            {
                                                fbName_Id = string.Join(".", subFbNode.InnerText.Split('.'), 0, 2);
                                            }
                                            catch (Exception ex)
                                            {
                                                new PCMToolMessage(string.Format("GetFunctionBlocks : {0}", ex.Message), Category.Warning);
                                            }
                                            if (!string.IsNullOrEmpty(fbName_Id) && hFBList.ContainsKey(fbName_Id))
                                            {

                                                this.CreateSignalType("Inputs", 0, ref fnBlockType, subFbNode, (XmlNode)hFBList[fbName_Id], fbNode.Attributes["Name"].Value, resourceManager, ref signalNamesWithProtocols, isRuntimeVisible, ref displaySignalNameNodes);
                                            }
                                            else
                                            {
                                                this.CreateSignalType("Inputs", 0, ref fnBlockType, subFbNode, null, fbNode.Attributes["Name"].Value, resourceManager, ref signalNamesWithProtocols, isRuntimeVisible, ref displaySignalNameNodes);
                                            }
                                        }

                                    }
                                    // The counts only decide how a repeated object id is merged
                                    // below.
                                    iNoOfInputs += 1;
                                }
                                else if (string.Compare(subFbNode.LocalName, "OUT", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    if (_IFunctionBlockType_v2)
                                    {

                                        if (string.IsNullOrEmpty(subFbNode.InnerText))
                                        {
                                            this.CreateSignalType("Outputs", 1, ref fbTypeV2, subFbNode, null, fbNode.Attributes["Name"].Value, resourceManager, ref signalNamesWithProtocols, isRuntimeVisible, ref displaySignalNameNodes);
                                        }
                                        else
                                        {
                                            fbName_Id = "";
                                            try
                                            {
                                                fbName_Id = string.Join(".", subFbNode.InnerText.Split('.'), 0, 2);
                                            }
                                            catch (Exception ex)
                                            {
                                                new PCMToolMessage(string.Format("GetFunctionBlocks : {0}", ex.Message), Category.Warning);
                                            }
                                            if (!string.IsNullOrEmpty(fbName_Id) && hFBList.ContainsKey(fbName_Id))
                                            {
                                                this.CreateSignalType("Outputs", 1, ref fbTypeV2, subFbNode, (XmlNode)hFBList[fbName_Id], fbNode.Attributes["Name"].Value, resourceManager, ref signalNamesWithProtocols, isRuntimeVisible, ref displaySignalNameNodes);
                                            }
                                            else
                                            {
                                                this.CreateSignalType("Outputs", 1, ref fbTypeV2, subFbNode, null, fbNode.Attributes["Name"].Value, resourceManager, ref signalNamesWithProtocols, isRuntimeVisible, ref displaySignalNameNodes);
                                            }
                                        }



                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(subFbNode.InnerText))
                                        {
                                            this.CreateSignalType("Outputs", 1, ref fnBlockType, subFbNode, null, fbNode.Attributes["Name"].Value, resourceManager, ref signalNamesWithProtocols, isRuntimeVisible, ref displaySignalNameNodes);
                                        }
                                        else
                                        {
                                            fbName_Id = "";
                                            try
                                            {
                                                fbName_Id = string.Join(".", subFbNode.InnerText.Split('.'), 0, 2);
                                            }
                                            catch (Exception ex)
                                            {
                                                new PCMToolMessage(string.Format("GetFunctionBlocks : {0}", ex.Message), Category.Warning);
                                            }
                                            if (!string.IsNullOrEmpty(fbName_Id) && hFBList.ContainsKey(fbName_Id))
                                            {
                                                this.CreateSignalType("Outputs", 1, ref fnBlockType, subFbNode, (XmlNode)hFBList[fbName_Id], fbNode.Attributes["Name"].Value, resourceManager, ref signalNamesWithProtocols, isRuntimeVisible, ref displaySignalNameNodes);
                                            }
                                            else
                                            {
                                                this.CreateSignalType("Outputs", 1, ref fnBlockType, subFbNode, null, fbNode.Attributes["Name"].Value, resourceManager, ref signalNamesWithProtocols, isRuntimeVisible, ref displaySignalNameNodes);
                                            }
                                        }

                                    }

                                    iNoOfOutputs += 1;
                                }
                            }
                        }


                        // An object id present in mappings makes the block hardware-visible even
                        // when no child has a PHY view.
                        if (mappings.Keys.Contains(_funcOID)) //176937 CS: PCM600: Modelling of the transparent function blocks
                        {
                            blnisHWVisible = true;
                        }

                        // First time this object id is seen. A hardware-visible block loses its
                        // structure path, is registered in _hwModuleFunctionTypes by TypeObjectId
                        // if not already there, and has its visibility reset to the enum default
                        // (no flags). The block is then stored and the type counter advances.
                        if (!htFunctionBlocks.Contains(_funcOID.ToString()))
                        {
                            if (blnisHWVisible)
                            {
                                if (_IFunctionBlockType_v2)
                                {
                                    fbTypeV2.StructurePath = null;
                                    if (!this._hwModuleFunctionTypes.ContainsKey(fbTypeV2.TypeObjectId.ToString()))
                                    {
                                        this._hwModuleFunctionTypes.Add(fbTypeV2.TypeObjectId.ToString(), fbTypeV2);
                                    }
                                    fbTypeV2.Visibility = default(DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.PCMDataVisibility);
                                }
                                else
                                {
                                    fnBlockType.StructurePath = null;
                                    if (!this._hwModuleFunctionTypes.ContainsKey(fnBlockType.TypeObjectId.ToString()))
                                    {
                                        this._hwModuleFunctionTypes.Add(fnBlockType.TypeObjectId.ToString(), fnBlockType);
                                    }
                                    fnBlockType.Visibility = default(DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.PCMDataVisibility);
                                }
                            }

                            if (_IFunctionBlockType_v2)
                            {
                                htFunctionBlocks.Add(_funcOID.ToString(), fbTypeV2);
                            }
                            else
                            {
                                htFunctionBlocks.Add(_funcOID.ToString(), fnBlockType);
                            }
                            ftype++;
                        }
                        else
                        {
                            // A repeated object id: the earlier entry's input and output signals
                            // are copied into the new type, and ftype is not advanced.
                            if (_IFunctionBlockType_v2)
                            {
                                foreach (var signalType in ((IFunctionBlockType_v2)htFunctionBlocks[_funcOID.ToString()]).GetSignalTypeDescriptors(Direction.Input))
                                {
                                    fbTypeV2.AddSignal(signalType);
                                }
                                foreach (var signalType in ((IFunctionBlockType)htFunctionBlocks[_funcOID.ToString()]).GetSignalTypeDescriptors(Direction.Output))
                                {
                                    fbTypeV2.AddSignal(signalType);
                                }

                                // A repeat with no inputs, no outputs, or hardware visibility is
                                // registered in _hwModuleFunctionTypes by Name rather than
                                // TypeObjectId. It is given RuntimeAdmin, Configuration and
                                // HWIndependent visibility.
                                if (iNoOfInputs == 0 || iNoOfOutputs == 0 || blnisHWVisible)
                                {
                                    fbTypeV2.StructurePath = null;
                                    if (!this._hwModuleFunctionTypes.ContainsKey(fbTypeV2.Name))
                                    {
                                        this._hwModuleFunctionTypes.Add(fbTypeV2.Name, fbTypeV2);
                                    }
                                    fbTypeV2.Visibility = DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.PCMDataVisibility.RuntimeAdmin | DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.PCMDataVisibility.Configuration | DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.PCMDataVisibility.HWIndependent;
                                }
                                // The new type replaces the stored entry when it has outputs or is
                                // not hardware-visible. Otherwise the earlier entry stays in the
                                // table.
                                if (iNoOfOutputs > 0 || (!blnisHWVisible))
                                {
                                    htFunctionBlocks.Remove(_funcOID.ToString());
                                    htFunctionBlocks.Add(_funcOID.ToString(), fbTypeV2);
                                }

                            }
                            else
                            {
                                foreach (var signalType in ((IFunctionBlockType)htFunctionBlocks[_funcOID.ToString()]).GetSignalTypeDescriptors(Direction.Input))
                                {
                                    fnBlockType.AddSignal(signalType);
                                }
                                foreach (var signalType in ((IFunctionBlockType)htFunctionBlocks[_funcOID.ToString()]).GetSignalTypeDescriptors(Direction.Output))
                                {
                                    fnBlockType.AddSignal(signalType);
                                }

                                // Same rule as the v2 branch: registration by Name with widened
                                // visibility when inputs or outputs are missing or the block is
                                // hardware-visible.
                                if (iNoOfInputs == 0 || iNoOfOutputs == 0 || blnisHWVisible)
                                {
                                    fnBlockType.StructurePath = null;
                                    if (!this._hwModuleFunctionTypes.ContainsKey(fnBlockType.Name))
                                    {
                                        this._hwModuleFunctionTypes.Add(fnBlockType.Name, fnBlockType);
                                    }
                                    fnBlockType.Visibility = DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.PCMDataVisibility.RuntimeAdmin | DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.PCMDataVisibility.Configuration | DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.PCMDataVisibility.HWIndependent;
                                }
                                // Replacement follows the same condition as the v2 branch.
                                if (iNoOfOutputs > 0 || (!blnisHWVisible))
                                {
                                    htFunctionBlocks.Remove(_funcOID.ToString());
                                    htFunctionBlocks.Add(_funcOID.ToString(), fnBlockType);
                                }
                            }
                        }

                    }
                }
                // System blocks are appended to the same table, continuing ftype and reusing the
                // resolved dictionaries. A false result or an exception only creates a warning, so
                // the protocol step still runs.
                try
                {
                    if (AddSystemFunctions(ref htFunctionBlocks, hFBList, cmenuNodes, functionCategoriesFromZip, ref ftype, functionBlockNameFromZip, functionBlockULDescTranslationKeysFromZip, functionBlockULTranslationKeysFromZip, resourceManager, functionBlockDescriptionFromZip, FBParentNameFromZip, ref signalNamesWithProtocols, ref displaySignalNameNodes))
                    {
                        new PCMToolMessage("Loaded all System Function Blocks Successfully", Category.Warning);
                    }
                    else
                    {
                        new PCMToolMessage("Error when loading system function block typedata", Category.Warning);
                    }
                }
                catch (Exception e)
                {
                    new PCMToolMessage(string.Format("Error when loading system function block typedata. Message : {0}", e.Message), Category.Warning);
                }
                try
                {
                    // Protocol blocks are built from the signal list as it stands after every
                    // CreateSignalType call above.
                    if (AddProtocolFunctions(ref htFunctionBlocks, hFBList, ref ftype, signalNamesWithProtocols, resourceManager, ref displaySignalNameNodes))
                    {
                        new PCMToolMessage("Loaded all Protocol Function Blocks Successfully", Category.Warning);
                    }
                    else
                    {
                        new PCMToolMessage("Error when loading protocol function block typedata", Category.Warning);
                    }
                }
                catch (Exception e)
                {
                    new PCMToolMessage(string.Format("Error when loading system function block typedata. Message : {0}", e.Message), Category.Warning);
                }


                long afterLoadTime = DateTime.Now.Ticks;

                // Converts the tick difference to milliseconds. For example, 25,000,000 ticks
                // divided by 10,000 ticks per millisecond gives 2500 ms.
                afterLoadTime = (afterLoadTime - beforeLoadTime.Ticks) / TimeSpan.TicksPerMillisecond;

                new PCMToolMessage("Finished collecting function blocks. Took time " + afterLoadTime + "ms.", Category.Warning, "CDSTypeDataDispatcherTiger");
            }
            catch (Exception)
            {
                // A bare throw rethrows the exception with its original stack, so the final
                // message and the return are reached only when nothing above escaped.
                throw;
            }
            new PCMToolMessage("Loaded all Application Function Blocks Successfully", Category.Warning);
            return htFunctionBlocks;
        }

        /// <summary>
        /// Maps a display name to a gate type, ignoring case through ToUpperInvariant. For example,
        /// "and4" gives AND and "Or6" gives OR; any other name gives Unknown. A null name throws.
        /// The method is virtual, so a derived dispatcher can change which blocks count as logic
        /// gates, and with it their object id form and visibility.
        /// </summary>
        public virtual LogicType GetLogicType(string fnBlockName)
        {
            LogicType logicType = LogicType.Unknown;

            switch (fnBlockName.ToUpperInvariant())
            {
                case "OR":
                case "OR6":
                case "OR4":
                    logicType = LogicType.OR;
                    break;
                case "AND":
                case "AND4":
                case "AND6":
                    logicType = LogicType.AND;
                    break;
                case "NOT":
                    logicType = LogicType.NOT;
                    break;
                case "DELAY":
                    logicType = LogicType.DELAY;
                    break;
                case "XOR":
                    logicType = LogicType.XOR;
                    break;
                default:
                    //do not send any messages here
                    break;
            }

            return logicType;
        }
    }
}
