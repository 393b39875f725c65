/*
 * Builds the table of function block types for one IED from three sources, in this order: the tACT
 * Private section of the SCL type-data document, the common SA function definitions held by a
 * CommonSAParser, and the protocol signal groupings. GetFunctionBlocks is the entry point; it
 * creates the parser, the resource managers and the signal utility that every later step reads, so
 * no other method here works before it has run. All steps fill one Hashtable keyed by each type's
 * object id string and carry a running counter that becomes each new type's index. Each step
 * builds FunctionBlockType objects through CreateFunctionType, attaches rules from
 * GetCreationRules and lets the signal utility add signals. A type whose id is already present is
 * not added twice; its signals are merged into the existing entry or appended to the protocol
 * signal list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS.TypeDataUtility
{
    internal class TigerCDSFunctionUtility
    {
        /// <summary>
        /// Stays null until GetFunctionBlocks creates and initializes it. Every name, description,
        /// category and system-function lookup below reads it.
        /// </summary>
        private CommonSAParser commonSAParser;

        TigerCDSTypeDataInfo cdsTypeDataInfo;
        IPCMCDSTypeData cdsTypeData;
        TigerCDSSignalUtility sigUtility;
        /// <summary>
        /// Read once in the constructor from HWModuleTypes.xml. The ACT step matches a block's id
        /// against the values of this map, while the system step matches against its keys.
        /// </summary>
        Dictionary<Guid, Guid> associatedFBMappings;
        /// <summary>
        /// Passed unchanged to the signal utility when GetFunctionBlocks creates it.
        /// </summary>
        Guid udnNameRef;

        
        /// <summary>
        /// These three managers are filled only by GetResources inside GetFunctionBlocks. The
        /// lookup helpers try one of them and fall back to another or to the raw text when a lookup
        /// returns null or empty.
        /// </summary>
        private System.Resources.ResourceManager resManagerDef;
        private System.Resources.ResourceManager resManagerANSI;
        private System.Resources.ResourceManager resManagerIEC;
        /// <summary>
        /// Optional callback. When it is set, the ACT step calls it after each block it adds,
        /// passing one plus the number of FB elements seen so far and the total step count.
        /// </summary>
        public TigerCDSUtility.ReportProgress ReportFunctionFetchProgress;


        /// <summary>
        /// Stores the inputs and reads the hardware-associated block mapping at once, using the IED
        /// version and the connectivity package version. TACTFuncNameHwMapping starts empty and is
        /// filled only while the ACT step runs.
        /// </summary>
        public TigerCDSFunctionUtility(TigerCDSTypeDataInfo cdsTypeDataInfo, IPCMCDSTypeData cdsTypeData, Guid udnRef)
        {
            this.cdsTypeDataInfo = cdsTypeDataInfo;
            this.cdsTypeData = cdsTypeData;
            this.udnNameRef = udnRef;
            this.TACTFuncNameHwMapping = new Dictionary<string, FunctionBlockType>();
            this.associatedFBMappings = TigerCDSUtility.GetHWAssociatedFBList(this.cdsTypeDataInfo.ACTFolderPath, "HWModuleTypes.xml",
                this.cdsTypeDataInfo.IEDOcvi.IEDVersion, cdsTypeDataInfo.ConnPackVersion);
        }

        /// <summary>
        /// Runs the ACT, system and protocol steps in that order and returns the table keyed by
        /// type object id string. Exceptions from the ACT and protocol steps are logged and
        /// rethrown. AddSystemFunctions catches its own errors and returns false instead, so a
        /// failure there is only logged and collection goes on to the protocol step.
        /// </summary>
        public Hashtable GetFunctionBlocks(ProgressStepsCounter progressHelper)
        {
            Hashtable funcBlocks = new Hashtable();
            DateTime execStart = DateTime.Now;
            new PCMToolMessage("Started to collect function blocks.", Category.Data, "GetFunctionBlocks", this.cdsTypeDataInfo.IEDNso.Caption);
            try
            {
                // Both lists are passed by reference into the ACT and system steps, and the system
                // step can append to protocolSignals. The protocol step then groups whatever the
                // list holds at that point, so the order of the three steps matters.
                List<string> protocolSignals = TigerCDSUtility.GetSignalNamesWithProtocolsAddr(cdsTypeDataInfo.TypeDataDoc);
                List<string> gdeSignals = TigerCDSUtility.GetDisplayNodeTypeSignalNames(cdsTypeDataInfo.ACTFolderPath);
                // The resource managers must exist before the parser is initialized and before any
                // name lookup, because the helpers below dereference them directly.
                cdsTypeDataInfo.GetResources(out resManagerDef, out resManagerANSI, out resManagerIEC);

                commonSAParser = new CommonSAParser(cdsTypeDataInfo);
                commonSAParser.InitializeCommonSAFBInfo(resManagerDef, resManagerIEC, resManagerANSI);

                // Set desired resource
                System.Resources.ResourceManager resource = cdsTypeDataInfo.UseANSIResource ? resManagerANSI : resManagerDef;
                // The signal utility receives the ANSI or the default resource manager, chosen
                // once here for the whole run.
                this.sigUtility = new TigerCDSSignalUtility(cdsTypeDataInfo, commonSAParser, cdsTypeData, resource, udnNameRef);

                // The ACT step's result seeds this counter, and the system and protocol steps keep
                // incrementing it by reference, so type indexes continue across all three sources.
                int funcCount;
                try
                {
                    funcCount = this.AddtACTFunctions(progressHelper, ref funcBlocks, ref gdeSignals, ref protocolSignals);
                }
                catch
                {
                    new PCMToolMessage("Error when loading ACT function block typedata", Category.Data, "GetFunctionBlocks", this.cdsTypeDataInfo.IEDNso.Caption);
                    throw;
                }

                try
                {
                    if (this.AddSystemFunctions(ref funcBlocks, ref funcCount, ref protocolSignals, ref gdeSignals))
                        new PCMToolMessage("Loaded all System Function Blocks Successfully", Category.Data, "GetFunctionBlocks", this.cdsTypeDataInfo.IEDNso.Caption);
                    else
                        new PCMToolMessage("Error when loading system function block typedata", Category.Data, "GetFunctionBlocks", this.cdsTypeDataInfo.IEDNso.Caption);
                }
                catch
                {
                    new PCMToolMessage("Error when loading system function block typedata", Category.Data, "GetFunctionBlocks", this.cdsTypeDataInfo.IEDNso.Caption);
                    throw;
                }

                try
                {
                    if (this.AddProtocolFunctions(ref funcBlocks, ref funcCount, protocolSignals, ref gdeSignals))
                        new PCMToolMessage("Loaded all Protocol Function Blocks Successfully", Category.Data, "GetFunctionBlocks", this.cdsTypeDataInfo.IEDNso.Caption);
                    else
                        new PCMToolMessage("Error when loading protocol function block typedata", Category.Data, "GetFunctionBlocks", this.cdsTypeDataInfo.IEDNso.Caption);
                }
                catch
                {
                    new PCMToolMessage("Error when loading CMT function block typedata", Category.Data, "GetFunctionBlocks", this.cdsTypeDataInfo.IEDNso.Caption);
                    throw;
                }

                // Ticks are 100 ns units, so dividing by 10000 gives milliseconds; for example
                // 25,000,000 ticks give 2500 ms.
                long elTime = (DateTime.Now.Ticks - execStart.Ticks) / 10000;
                new PCMToolMessage(String.Concat("Finished collecting function blocks. Took time ", elTime, "ms."), Category.Data, "GetFunctionBlocks", this.cdsTypeDataInfo.IEDNso.Caption);
            }
            catch (Exception ex)
            {
                new PCMToolMessage(String.Concat("Error when loading function blocks info : ", ex), Category.Data, "GetFunctionBlocks", this.cdsTypeDataInfo.IEDNso.Caption);
                throw;
            }

            // This point is reached only when no step threw, since every catch above rethrows.
            new PCMToolMessage("Loaded all Application Function Blocks Successfully", Category.Data, "GetFunctionBlocks", this.cdsTypeDataInfo.IEDNso.Caption);
            return funcBlocks;
        }

        /// <summary>
        /// Maps internal type name to each hardware-associated ACT block type. It includes blocks
        /// that are later left out of the returned table, so they can still be found by name.
        /// </summary>
        public Dictionary<string, FunctionBlockType> TACTFuncNameHwMapping { get; set; }

        /// <summary>
        /// Walks the FB children of the tACT Private element and builds one type per FB from its
        /// attributes, the common SA data and the resources. Each type gets creation rules and
        /// signals and is then added to funcBlocks. Returns functionCounter, which
        /// AddFuncToFuncList raises only for ids that were not yet present, so skipped and
        /// duplicate blocks are not counted.
        /// </summary>
        private int AddtACTFunctions(ProgressStepsCounter progressHelper, ref Hashtable funcBlocks,
            ref List<string> gdeSignals, ref List<string> cmtSignals)
        {
            // Filled through the ref argument of GetExecutionGroups. The creation rules use the
            // returned dictionary of cycle times instead.
            var appIdCycleTimeList = new Dictionary<string, string>();
            XmlNode tempFunc;
            
            int progressCounter;
            int signalCounter;
            int functionCounter = 0;
            bool isCatZero;
            int actFunctionCount = 0;

            // Stored as "name,guid" entries joined by ':'. The loop appends missing entries, and
            // the whole string is saved back after the loop.
            string guidFnIdPairs = this.cdsTypeDataInfo.GetGuidMappings("NameGuidPairs");

            // Collect all mandatory function FDs from PDS
            List<string> mandatoryFDs = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.GetMandatoryFunctionsFromPDS(this.cdsTypeDataInfo.IEDNso);

            // Collect hidden signals from PDS
            Dictionary<string, bool> hidedSignals = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.GetHidedSignalsFromPDS(this.cdsTypeDataInfo.IEDNso);

            // Collect cycle times for AppID<->CycleTime linking
            var appIdCycleTimes = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.GetExecutionGroups(this.cdsTypeDataInfo.ACTFolderPath, ref appIdCycleTimeList);

            // Comment nodes and any child that is not named FB are skipped. The name match ignores
            // case, so "fb" also passes.
            XmlNodeList actFunctionNodeList = this.cdsTypeDataInfo.TypeDataDoc.SelectNodes("/ns:SCL/ns:IED/ns:Private[@type = 'tACT']/*");
            foreach (XmlNode actFunctionNode in actFunctionNodeList)
            {
                if (actFunctionNode.NodeType == XmlNodeType.Comment) continue;
                if (string.Compare(actFunctionNode.LocalName, "FB", StringComparison.InvariantCultureIgnoreCase) != 0)
                    continue;

                // Counts every FB element before any skip. A block skipped further down still
                // raises this number, so the next progress report can jump past it.
                actFunctionCount++;
                LogicType fnBlockLogicType = LogicType.NoLogicType;
                List<string> protocolSigFuncs = new List<string>();
                List<string> xmlProtocolFunctions = new List<string>();

                // Name here and Max further down are read without null checks. An FB lacking
                // either attribute throws, and the whole collection stops.
                string iedFnBlockName = actFunctionNode.Attributes["Name"].Value;
                string logicalNodeName = (actFunctionNode.Attributes["FD"] != null) ? actFunctionNode.Attributes["FD"].Value : string.Empty;
                // When FD is present it becomes the block's name; for example Name "A" with FD "B"
                // gives "B", and without FD the name stays "A".
                string fnBlockName = string.IsNullOrEmpty(logicalNodeName) ? iedFnBlockName : logicalNodeName;

                // Set only when FD names a logical node that LNs holds. A non-null node adds
                // InternalData visibility and lets the category come from the settings lookup.
                tempFunc = (!string.IsNullOrEmpty(logicalNodeName) && cdsTypeDataInfo.LNs.ContainsKey(logicalNodeName)) ? cdsTypeDataInfo.LNs[logicalNodeName] as XmlNode : null;
                string fnBlockCategoryStr = GetFunctionCategory(actFunctionNode, tempFunc, logicalNodeName);
                // Blocks without an fbRevision attribute get revision "A".
                string fnBlockVersion = (actFunctionNode.Attributes["fbRevision"] != null) ? actFunctionNode.Attributes["fbRevision"].Value : "A";

                // The id returned here keys the common SA dictionaries, the hardware mapping and
                // the entry in funcBlocks.
                Guid funcOID = this.cdsTypeDataInfo.StoreGuid(actFunctionNode, fnBlockName, true);

                string iecName;
                string ansiName;
                string fnBlockDescription = GetACTFBName(funcOID, iedFnBlockName, out iecName, out ansiName);
                string fnBlockNameDescription = GetACTFBDescription(funcOID, iedFnBlockName, logicalNodeName);
                // A block whose id is already in the table takes the index one below the counter;
                // for example counter 7 gives 6.
                progressCounter = (funcBlocks.Contains(funcOID.ToString())) ? functionCounter - 1 : functionCounter;

                // Only setting functions get a structure path from the parser. The path is
                // numbered afterwards either way, starting from an empty string for other blocks.
                bool isSettingFunction = commonSAParser.IsSettingFunction(logicalNodeName);

                string settingsStructPath = string.Empty;
                if (isSettingFunction) settingsStructPath = commonSAParser.GetStructurePathForSettingsFunction(logicalNodeName);
                settingsStructPath = this.cdsTypeDataInfo.GetNumberedStructurePath(settingsStructPath, fnBlockDescription);
                
                // Visibility is built as flags here. A hardware-associated block has it replaced
                // with NoVisibility below.
                PCMDataVisibility visibility = PCMDataVisibility.WebServices | PCMDataVisibility.ToolVisibleData;
                if (isSettingFunction) visibility |= PCMDataVisibility.SettingData;
                if (tempFunc != null) visibility |= PCMDataVisibility.InternalData;

                // Only blocks without FD are checked for a gate or timer logic type, using their
                // resolved display name.
                if (string.IsNullOrEmpty(logicalNodeName)) fnBlockLogicType = GetLogicType(fnBlockDescription);

                int maxNoInstances = Convert.ToInt32(actFunctionNode.Attributes["Max"].Value);
                // Duplicates are found with a substring test on the joined string, so a pair
                // already stored is not appended again.
                string objectId2 = fnBlockName + "," + funcOID;

                if (String.IsNullOrEmpty(guidFnIdPairs))
                {
                    guidFnIdPairs = objectId2;
                }
                else
                {
                    if (!guidFnIdPairs.Contains(objectId2))
                    {
                        guidFnIdPairs = guidFnIdPairs + ":" + objectId2;
                    }
                }

                // A block counts as hardware-associated when any value in the mapping equals its
                // id.
                bool isHWAssociatedFunction = associatedFBMappings.Any(associatedFBMapping => associatedFBMapping.Value.Equals(funcOID));
                if (isHWAssociatedFunction)
                {
                    visibility = PCMDataVisibility.NoVisibility;
                }

                // ACT types are created as non-system types with an editable name, unlike the
                // system and protocol types.
                var fnBlockData = CreateFunctionType(funcOID, fnBlockDescription, fnBlockNameDescription, cdsTypeData, fnBlockCategoryStr, maxNoInstances, progressCounter,
                    fnBlockVersion, false, fnBlockLogicType, settingsStructPath, visibility, fnBlockName, true, ansiName, iecName);

                // Passes the FB node so that its EGD and inst attributes and the mandatory FD list
                // shape the rules.
                var creationRules = GetCreationRules(actFunctionNode, fnBlockName, mandatoryFDs, maxNoInstances, appIdCycleTimes, cdsTypeDataInfo.IsACTSupported);
                creationRules.ForEach(fnBlockData.AddCreationRule);

                fnBlockData.IsHWAssociatedFunction = isHWAssociatedFunction;
                // Signals must be added before the input-signal check below, which decides whether
                // a hardware-only block is kept.
                sigUtility.AddtACTFunctionSignals(actFunctionNode, ref fnBlockData, ref cmtSignals,
                    ref gdeSignals, ref hidedSignals, ref protocolSigFuncs, ref xmlProtocolFunctions, out signalCounter, out progressCounter, out isCatZero);

                if (isHWAssociatedFunction)
                {
                    // This is recorded before the skip below, so HW blocks that are skipped stay
                    // reachable through this map. A duplicate internal name keeps the first
                    // entry.
                    if (!TACTFuncNameHwMapping.ContainsKey(fnBlockData.InternalTypeName))
                        TACTFuncNameHwMapping.Add(fnBlockData.InternalTypeName, fnBlockData);

                    // For FW <=6.0, skip adding HW only functions without input signals.
                    if (this.cdsTypeDataInfo.IEDOcvi.IEDVersion <= new Version(6, 0) &&
                        this.cdsTypeDataInfo.ConnPackVersion != new Version(1000, 1000))
                    {
                        // A skipped block never reaches funcBlocks, does not advance
                        // functionCounter and does not trigger a progress report. The skip does
                        // not apply when the connectivity package version is exactly 1000.1000.
                        if (fnBlockData.GetSignalTypeDescriptors(Direction.Input).Count() == 0)
                        {
                            continue;
                        }
                    }
                }
                // When the id is already present, this block's signals are merged into the
                // existing type instead of adding a second one.
                AddFuncToFuncList(funcBlocks, ref functionCounter, fnBlockData, "ACT");

                if (ReportFunctionFetchProgress != null) ReportFunctionFetchProgress(1 + actFunctionCount, progressHelper.TotalStepCount);
            }

            // Saved once after the loop; if the loop throws, the new pairs are not saved.
            cdsTypeDataInfo.SaveGuidMapping("NameGuidPairs", guidFnIdPairs);
            return functionCounter;
        }

        /// <summary>
        /// Turns each common SA function into a system type when its internal type name has a third
        /// underscore part other than "Settings". Names with only two parts, or whose third part is
        /// Settings, are collected by dotted type name and handed to MapCommonSAtotACTSettingsFBs.
        /// Any exception is logged and returns false, and types added up to that point stay in
        /// funcBlocks. A name with fewer than two parts makes the indexing below throw, which ends
        /// up in that catch.
        /// </summary>
        private bool AddSystemFunctions(ref Hashtable funcBlocks, ref int count, ref List<string> protocolSignals, ref List<string> gdeSignals)
        {
            string fnBlockDescription;
            string strFunctionNames;
            PCMDataVisibility visibility;
            string[] splitName;
            string strFnResourceName;
            int subSignalIndex;
           
            Dictionary<string, Guid> settingFunctionNames = new Dictionary<string, Guid>();
            var isAnsi = this.cdsTypeDataInfo.IsANSI;
            string strFnBlockType;
            List<Guid> processedFbGuids = new List<Guid>();
            List<string> commonSaSignals = new List<string>();

            try
            {
                foreach (var fnBlockGuidNamePair in commonSAParser.CommonSAFunctions)
                {
                    // Cleared for each function, so the duplicate handling below forwards only the
                    // signals created for the current function.
                    commonSaSignals.Clear();
                    fnBlockDescription = fnBlockGuidNamePair.Value;
                    string fnBlockType = commonSAParser.CommonSAFunctionIntTypeNames[fnBlockGuidNamePair.Key];
                    string[] fnBlockTypeSplit = fnBlockType.Split('_');
                    string fbVersion = commonSAParser.CommonSAFBRevisions[fnBlockGuidNamePair.Key];
                    var fnBlockSignals = commonSAParser.CommonSAFunctionSignals[fnBlockGuidNamePair.Key];

                    // For example "A_B_C" gives "A.B", and the third part C decides the branch
                    // below.
                    strFnBlockType = fnBlockTypeSplit[0] + "." + fnBlockTypeSplit[1];

                    if (fnBlockTypeSplit.Length > 2 && string.Compare(fnBlockTypeSplit[2], "Settings", StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        visibility = PCMDataVisibility.FlexObjectBrowse | PCMDataVisibility.SettingData;

                        string settingsStructPath = string.Empty;
                        string defaultResouceName = string.Empty;
                        // Each of the three display names falls back to the common SA function's
                        // value when the parser has no entry for this id.
                        strFunctionNames = commonSAParser.FunctionNames.ContainsKey(fnBlockGuidNamePair.Key) ? commonSAParser.FunctionNames[fnBlockGuidNamePair.Key] : fnBlockDescription;
                        string strFnANSIName = commonSAParser.ANSIFunctionNames.ContainsKey(fnBlockGuidNamePair.Key) ? commonSAParser.ANSIFunctionNames[fnBlockGuidNamePair.Key] : fnBlockDescription;
                        string strFnIECName = commonSAParser.IECFunctionNames.ContainsKey(fnBlockGuidNamePair.Key) ? commonSAParser.IECFunctionNames[fnBlockGuidNamePair.Key] : fnBlockDescription;

                        #region for special cases
                        // for the special cases
                        if (fnBlockGuidNamePair.Key.ToString() == "23363abd-9940-4aac-88ab-6fd748e7469e")
                        {
                            strFnIECName = "General";
                            strFnANSIName = "General";
                            strFunctionNames = "General";
                        }

                        // ends with '_'.
                        if (String.Join("_", fnBlockTypeSplit).EndsWith("_"))
                        {
                            // check if the name contains a double '_'.
                            if (String.Join("_", fnBlockTypeSplit).Contains("__"))
                                visibility = PCMDataVisibility.NoVisibility;
                        }

                        // Indexing the third part is safe here because the enclosing branch
                        // requires more than two parts.
                        if (string.Compare(fnBlockTypeSplit[2], "Tests", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            visibility = PCMDataVisibility.NoVisibility;
                        }
                        #endregion

                        // The category is looked up with the function's value before
                        // fnBlockDescription is overwritten just below.
                        strFnResourceName = GetFunctionCategory(fnBlockDescription);

                        // Get structure path for this functionType. 
                        if (commonSAParser.FunctionStructures.ContainsKey(fnBlockGuidNamePair.Key))
                        {
                            settingsStructPath = commonSAParser.FunctionStructures[fnBlockGuidNamePair.Key];
                        }

                        // The description comes only from the parser's description map. When that
                        // entry is empty or missing, the dotted type name is used instead.
                        fnBlockDescription = string.Empty;
                        if (commonSAParser.FunctionDescriptions.ContainsKey(fnBlockGuidNamePair.Key)) fnBlockDescription = commonSAParser.FunctionDescriptions[fnBlockGuidNamePair.Key];

                        if (String.IsNullOrEmpty(fnBlockDescription))
                        {
                            fnBlockDescription = strFnBlockType;
                        }

                        // Skip HW function types for newer versions.
                        Guid functionBlockId = fnBlockGuidNamePair.Key;
                        // Here the hardware check uses the mapping's keys. When the IED version is
                        // above 6.0 such functions are dropped entirely: no type is made and they
                        // are not recorded as settings functions.
                        bool isHWAssociatedFunction = associatedFBMappings.ContainsKey(functionBlockId);
                        if (isHWAssociatedFunction && this.cdsTypeDataInfo.IEDOcvi.IEDVersion > new Version(6, 0))
                        {
                            continue;
                        }

                        // if the structurePart attribute is empty in the functions.xml file (such as "LD0.XGGIO90" ),then define the structure Path as follows.
                        if (String.IsNullOrEmpty(settingsStructPath))
                        {
                            // An empty structure path falls back to the category and then to
                            // "Other".
                            if (!String.IsNullOrEmpty(strFnResourceName))
                                settingsStructPath = strFnResourceName;
                            else
                                settingsStructPath = @"Other";
                        }

                        // Remove the last element in structurePath when it equals
                        // the function name; we only want the function name
                        // once in the structure tree. (TR5068)
                        splitName = settingsStructPath.Split('\\');
                        if (splitName.Length > 0)
                            defaultResouceName = splitName[splitName.Length - 1];

                        // The last path segment is translated when a resource exists and then
                        // compared to the function name, ignoring case. For example "Cat\Func"
                        // with name "Func" becomes "Cat". A one-segment path joins to an empty
                        // string, so it is kept as it is.
                        if (resManagerDef.GetString(defaultResouceName) != null)
                            defaultResouceName = resManagerDef.GetString(defaultResouceName);

                        if (splitName.Length > 0 && string.Compare(defaultResouceName, strFunctionNames, StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            if (!string.IsNullOrEmpty(string.Join("\\", splitName, 0, splitName.Length - 1)))
                                settingsStructPath = string.Join("\\", splitName, 0, splitName.Length - 1);
                        }

                        // Numbering is applied after the trimming, so it works on the shortened
                        // path.
                        settingsStructPath = this.cdsTypeDataInfo.GetNumberedStructurePath(settingsStructPath, strFunctionNames);

                        // Functions whose access entries all contain "Hmi", or that have no
                        // signals, fall back to FlexObjectBrowse only. Hardware association then
                        // overrides that with NoVisibility, so the order of these two lines
                        // matters.
                        bool hasReadableParameters = CheckIfReadableParameters(strFunctionNames, fnBlockSignals);
                        if (!hasReadableParameters) visibility = PCMDataVisibility.FlexObjectBrowse;
                        if (isHWAssociatedFunction) visibility = PCMDataVisibility.NoVisibility;
                        // In ANSI projects the XGGIO90 type whose path starts with
                        // STD_Configuration becomes setting data. It is named from the
                        // SERIAL_PORTS resource, or "Serial Ports" when that resource is missing.
                        if (cdsTypeDataInfo.IsANSI)
                        {
                            if (isAnsi && strFnBlockType == "LD0.XGGIO90" && settingsStructPath.StartsWith("STD_Configuration"))
                            {
                                visibility = PCMDataVisibility.SettingData;
                                strFunctionNames = resManagerDef.GetString("SERIAL_PORTS") ?? "Serial Ports";
                            }
                        }

                        // Create function type
                        FunctionBlockType fbType = CreateFunctionType(fnBlockGuidNamePair.Key, strFunctionNames, fnBlockDescription, cdsTypeData,
                            strFnResourceName, 1, count, fbVersion, true, LogicType.NoLogicType, settingsStructPath,
                            visibility, strFnBlockType, false, strFnANSIName, strFnIECName);
                        
                        // System types get one instance and the default cycle time, with no FB
                        // node and no mandatory list.
                        var creationRules = GetCreationRules(null, strFnBlockType, null, 1, null, cdsTypeDataInfo.IsACTSupported);
                        creationRules.ForEach(fbType.AddCreationRule);

                        subSignalIndex = 0;

                        // Signals are created only when the type data supports the V2 interface.
                        // Comment nodes are skipped, so the signal index starts at 1 and counts
                        // only real signal nodes.
                        if (cdsTypeDataInfo.IsIFunctionBlockTypeV2)
                        {
                            foreach (var signalNode in fnBlockSignals)
                            {
                                if (signalNode.NodeType == XmlNodeType.Comment) continue;
                                subSignalIndex++;
                                sigUtility.CreateSystemFunctionSignal(ref fbType, signalNode, subSignalIndex, ref protocolSignals, ref commonSaSignals, ref gdeSignals);
                            }
                        }

                        // A type is added and counted only when its id is new to both funcBlocks
                        // and this step's processed list. Otherwise the signals collected for it
                        // are appended to protocolSignals, which the protocol step picks up.
                        if (!funcBlocks.ContainsKey(fbType.TypeObjectId.ToString()))
                        {
                            if (!processedFbGuids.Contains(fbType.TypeObjectId))
                            {
                                funcBlocks.Add(fbType.TypeObjectId.ToString(), fbType);
                                processedFbGuids.Add(fbType.TypeObjectId);
                                count++;
                            }
                            else if (commonSaSignals.Count > 0)
                            {
                                protocolSignals.AddRange(commonSaSignals);
                            }
                        }
                        else
                        {
                            protocolSignals.AddRange(commonSaSignals);
                            new PCMToolMessage("Two functions had the same name: " + fbType.Name, Category.Data, "AddSystemFunctions", cdsTypeDataInfo.IEDNso.Caption);
                        }
                    }
                    else
                    {
                        // The first GUID seen for a dotted settings type name is kept, and later
                        // ones are ignored.
                        if (!settingFunctionNames.ContainsKey(strFnBlockType))
                        {
                            settingFunctionNames.Add(strFnBlockType, fnBlockGuidNamePair.Key);
                        }
                    }
                }

                // Add BIO Menu to special BIO function blocks
                AddBIOMenuItems(ref funcBlocks);
                // This call and the BIO menu items above run only after the loop has finished
                // without an exception.
                cdsTypeDataInfo.MapCommonSAtotACTSettingsFBs(settingFunctionNames);
            }
            catch
            {
                new PCMToolMessage("Add SystemFunctions Errors", Category.Data, "AddSystemFunctions", cdsTypeDataInfo.IEDNso.Caption);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Groups the protocol signal names by the file or logical-node name they belong to and
        /// makes two types per group. The second one uses a "CMT_"-prefixed name and is added only
        /// for IED versions below 6.1. Returns true whenever it finishes; exceptions reach
        /// GetFunctionBlocks, which logs and rethrows them.
        /// </summary>
        private bool AddProtocolFunctions(ref Hashtable funcBlocks, ref int counter, IEnumerable<string> defaultMappings, ref List<string> gdeSignals)
        {
            // The created element is never attached to the document; it only serves as the node
            // passed to StoreGuid for names that have no XML element of their own.
            XmlNode enumNode = cdsTypeDataInfo.TempGuidStorDoc.CreateElement("temp");
            Dictionary<string, List<string>> fileToSigFuncMapping;
            fileToSigFuncMapping = TigerCDSSignalUtility.GetProtocolFuncSigMappings(defaultMappings);

            // First() throws when LNs is empty. The namespace manager is built from the document
            // that owns the first logical node.
            XmlNode actFnNode = cdsTypeDataInfo.LNs.Values.Cast<XmlNode>().First();
            var nameSpaceMng = TigerCDSUtility.GetNameSpaceMngr(actFnNode.OwnerDocument);

            foreach (string fileName in fileToSigFuncMapping.Keys)
            {
                XmlNode actFunctionNode = null;
                // When no logical node matches the group name, the category stays "CMT specific
                // functions" and the description stays empty.
                if (cdsTypeDataInfo.LNs[fileName] != null) actFunctionNode = (XmlNode)cdsTypeDataInfo.LNs[fileName];

                // The trailing space is part of the name, so it also takes part in the GUID lookup
                // and in the CMT_ name.
                string funcName = fileName + " ";
                string functionCategoryStr = "CMT specific functions";
                string fnBlockDescription = string.Empty;
                if (actFunctionNode != null)
                {
                    functionCategoryStr = this.GetFunctionCategory(actFunctionNode);
                    // A non-empty desc is looked up in the ANSI or default resources; a missing
                    // resource then gives a null description.
                    if (!string.IsNullOrEmpty(actFunctionNode.Attributes["desc"].Value))
                        fnBlockDescription = this.cdsTypeDataInfo.UseANSIResource ? this.resManagerANSI.GetString(actFunctionNode.Attributes["desc"].Value) : this.resManagerDef.GetString(actFunctionNode.Attributes["desc"].Value);
                    else if (!string.IsNullOrEmpty(actFunctionNode.Attributes["desc"].Value.ToLowerInvariant()))
                        fnBlockDescription = this.cdsTypeDataInfo.UseANSIResource ? this.resManagerANSI.GetString(actFunctionNode.Attributes["desc"].Value.ToLowerInvariant()) : this.resManagerDef.GetString(actFunctionNode.Attributes["desc"].Value.ToLowerInvariant());
                    else fnBlockDescription = actFunctionNode.Attributes["desc"].Value;
                }

                var fnBlockInternalName = fileName;

                var orderCode = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.GetOrderCode(cdsTypeDataInfo.IEDNso);
                // When the order code's third character is 'R', everything up to the first '.' is
                // dropped; for example "A.B " becomes "B ". A name without '.' stays unchanged,
                // since IndexOf returns -1.
                if (!string.IsNullOrEmpty(orderCode) && orderCode[2] == 'R')
                {
                    funcName = funcName.Substring(funcName.IndexOf('.') + 1);
                }

                // Both ids come from names, so the same group name gives the same pair of ids on
                // every run that uses the same GUID storage.
                Guid funcOID = this.cdsTypeDataInfo.StoreGuid(enumNode, funcName, true);

                var objectId2 = "CMT_" + funcName;
                Guid funcOID2 = this.cdsTypeDataInfo.StoreGuid(enumNode, objectId2, true);

                //For setting CMT menu item an extra version of the same function block
                var existingFunction = funcBlocks.Values.Cast<IFunctionBlockType>().FirstOrDefault(funcType => funcType.InternalTypeName.Equals(fnBlockInternalName, StringComparison.InvariantCulture));
                // The version is copied from an existing type with the same internal name,
                // otherwise "A". From IED version 6.1 the order code version replaces it.
                var fnBlockVersion = existingFunction != null ? existingFunction.Version : "A";
                if (this.cdsTypeDataInfo.IEDOcvi.IEDVersion >= new Version(6, 1))
                {
                    //Version is taken from compiled IED 
                    fnBlockVersion = this.cdsTypeDataInfo.IEDOcvi.OrderCode_Version;
                }

                // The two types share description, category, index, version and internal name and
                // differ only in id and name. Both pass funcName as the IEC name and an empty ANSI
                // name.
                FunctionBlockType fbData = CreateFunctionType(funcOID, funcName, fnBlockDescription, cdsTypeData, functionCategoryStr, 1, counter,
                    fnBlockVersion, true, LogicType.NoLogicType, "CMT specific", PCMDataVisibility.FlexObjectBrowse,
                    fnBlockInternalName, false, String.Empty, funcName);

                FunctionBlockType fbData2 = CreateFunctionType(funcOID2, objectId2, fnBlockDescription, cdsTypeData, functionCategoryStr, 1, counter,
                    fnBlockVersion, true, LogicType.NoLogicType, "CMT specific", PCMDataVisibility.FlexObjectBrowse,
                    fnBlockInternalName, false, String.Empty, funcName);

                var creationRules = GetCreationRules(null, fnBlockInternalName, null, 1, null, cdsTypeDataInfo.IsACTSupported);
                creationRules.ForEach(fbData.AddCreationRule);
                // The same rule objects are added to both types.
                creationRules.ForEach(fbData2.AddCreationRule);

                // Both types receive their signals here, including the second one that is later
                // left out for versions 6.1 and above.
                sigUtility.AddProtocolFunctionSignals(fbData, fbData2, fileToSigFuncMapping[fileName], gdeSignals, nameSpaceMng, actFunctionNode);
                AddFuncToFuncList(funcBlocks, ref counter, fbData, "Protocol");

                if (this.cdsTypeDataInfo.IEDOcvi.IEDVersion < new Version(6, 1))
                    AddFuncToFuncList(funcBlocks, ref counter, fbData2, "Protocol");
            }

            return true;
        }

        /// <summary>
        /// Builds the type directly; note that the constructor takes the internal name before
        /// isNameEditable, which is a different parameter order from this method.
        /// </summary>
        private FunctionBlockType CreateFunctionType(Guid funcOID, string fnBlockName, string fnBlockDescription, IPCMCDSTypeData cdsTypeSystem,
            string fnBlockCategory, int maxNoInstances, int fnIndex, string fbVersion, bool isSysFb, LogicType logicType, string structurePath, PCMDataVisibility pcmDataVisibility,
            string fnBlockInternalName, bool isNameEditable, string ansiName, string iecName)
        {
            FunctionBlockType fbData = new FunctionBlockType(funcOID, fnBlockName, fnBlockDescription, fnBlockInternalName, isNameEditable, cdsTypeSystem,
                fnBlockCategory, maxNoInstances, fnIndex, fbVersion, isSysFb, logicType, structurePath, pcmDataVisibility, ansiName, iecName);

            return fbData;
        }

        /// <summary>
        /// Adds the type and raises the counter when the id is new. Otherwise it copies this type's
        /// input and output signal descriptors into the existing entry and leaves the counter
        /// unchanged. A copy failure is logged, not thrown, and method is used only in that log
        /// text.
        /// </summary>
        private void AddFuncToFuncList(Hashtable funcBlocks, ref int counter, FunctionBlockType fnBlock, string method)
        {
            if (!funcBlocks.ContainsKey(fnBlock.TypeObjectId.ToString()))
            {
                funcBlocks.Add(fnBlock.TypeObjectId.ToString(), fnBlock);
                counter++;
            }
            else
            {
                new PCMToolMessage("Two functions had the same guid: " + fnBlock.Name + ". Adding protocol signals...", Category.Data, "AddFuncToFuncList", this.cdsTypeDataInfo.IEDNso.Caption);
                try
                {
                    fnBlock.GetSignalTypeDescriptors(Direction.Input).ToList().ForEach(((FunctionBlockType)funcBlocks[fnBlock.TypeObjectId.ToString()]).AddSignal);
                    fnBlock.GetSignalTypeDescriptors(Direction.Output).ToList().ForEach(((FunctionBlockType)funcBlocks[fnBlock.TypeObjectId.ToString()]).AddSignal);
                }
                catch (Exception ee)
                {
                    new PCMToolMessage(string.Format("Adding {0} signals to already existing function failed. " + ee.Message, method), Category.Data, "AddFuncToFuncList", this.cdsTypeDataInfo.IEDNso.Caption);
                }
            }
        }

        // Add creation rules for the ACT Functions.
        private List<CreationRule> GetCreationRules(XmlNode tACTFBNode, String fnBlockInternalName, List<string> mandatoryFDs, int maxNoInstances,
            Dictionary<string, double> appIdCycleTimeList, bool isDecimalCycleTimeSupported)
        {
            // One creation rule is made per cycle time. The comma-separated EGD ids are looked up
            // in the cycle-time map, with "*" mapped to key "A"; an id missing from the map
            // throws. Without EGD or a map, a single default of 2.5 or 3 is used, depending on the
            // flag.
            List<double> cycTimes = new List<double>();

            if (tACTFBNode != null && tACTFBNode.Attributes["EGD"] != null && appIdCycleTimeList != null)
            {
                string[] appIds = tACTFBNode.Attributes["EGD"].Value.Split(",".ToCharArray());
                cycTimes.AddRange(appIds.Select(cycTime => cycTime.Equals("*", StringComparison.InvariantCulture) ? appIdCycleTimeList["A"] : appIdCycleTimeList[cycTime]));
            }
            // if isDecimalCycleTimeSupported is true, use decimal cycle time 2.5 default for system function; otherwise, use integer cycle time 3 instead.
            else if (isDecimalCycleTimeSupported)
            {
                cycTimes.Add(2.5);
            }
            else
            {
                cycTimes.Add(3);
            }

            List<CreationRule> rules = new List<CreationRule>();

            // Max greater than 1 lists every instance, for example 3 gives 0, 1, 2. Max equal to 1
            // gives one number, taken from the inst attribute or from GetFbInstNo. Zero or less
            // gives an empty list.
            List<int> instanceNumbers = new List<int>();
            if (maxNoInstances > 1)
                for (int i = 0; i < maxNoInstances; i++)
                {
                    instanceNumbers.Add(i);
                }
            else if (maxNoInstances > 0)
                instanceNumbers.Add(
                    (tACTFBNode != null && tACTFBNode.Attributes["inst"] != null)
                        ? int.Parse(tACTFBNode.Attributes["inst"].Value)
                        : DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.GetFbInstNo(fnBlockInternalName));

            // Instances are fixed only when the internal name is in the mandatory FD list; a null
            // list, as passed by the system and protocol steps, gives false.
            bool isFixedInst = mandatoryFDs != null && mandatoryFDs.Contains(fnBlockInternalName);

            cycTimes.ForEach(cycTime =>
            {
                // Every rule receives the same instance list and fixed flag; only the cycle time
                // differs between rules.
                CreationRule rule = new CreationRule(cycTime, true, maxNoInstances);
                rule.AddPidFNInstance(instanceNumbers, 2, isFixedInst);
                rules.Add(rule);
            });

            return rules;
        }

        /// <summary>
        /// Matches whole names, ignoring case; for example "and6" gives AndGate, while "AND4" gives
        /// NoLogicType.
        /// </summary>
        private LogicType GetLogicType(string fnBlockName)
        {
            LogicType logicType = LogicType.NoLogicType;
            if (string.Compare(fnBlockName, "OR", StringComparison.InvariantCultureIgnoreCase) == 0 || string.Compare(fnBlockName, "OR6", StringComparison.InvariantCultureIgnoreCase) == 0 || string.Compare(fnBlockName, "OR20", StringComparison.InvariantCultureIgnoreCase) == 0)
                logicType = LogicType.OrGate;
            else if (string.Compare(fnBlockName, "NOT", StringComparison.InvariantCultureIgnoreCase) == 0)
                logicType = LogicType.NotGate;
            else if (string.Compare(fnBlockName, "AND", StringComparison.InvariantCultureIgnoreCase) == 0 || string.Compare(fnBlockName, "AND6", StringComparison.InvariantCultureIgnoreCase) == 0 || string.Compare(fnBlockName, "AND20", StringComparison.InvariantCultureIgnoreCase) == 0)
                logicType = LogicType.AndGate;
            else if (string.Compare(fnBlockName, "DELAY", StringComparison.InvariantCultureIgnoreCase) == 0)
                logicType = LogicType.Timer;
            else if (string.Compare(fnBlockName, "XOR", StringComparison.InvariantCultureIgnoreCase) == 0)
                logicType = LogicType.XorGate;
            return logicType;
        }

        /// <summary>
        /// A cat attribute wins, translated through the default resources or used raw. Otherwise
        /// the result is "Logic", unless a logical node exists; then the FD name is looked up as a
        /// settings function, for example "A.B" becomes "A_B_Settings". fdName must not be null,
        /// and the ACT step passes an empty string when FD is absent.
        /// </summary>
        private string GetFunctionCategory(XmlNode fbNode, XmlNode lnNode, string fdName)
        {
            const string defaultFunctionCategory = "Logic";
            string categorySettingsFunction = (fdName.Replace(".", "_") + "_Settings");
            string funcCategory;
            if (fbNode != null && fbNode.Attributes["cat"] != null)
            {
                funcCategory = resManagerDef.GetString(fbNode.Attributes["cat"].Value) ?? fbNode.Attributes["cat"].Value;
                return funcCategory;
            }
            funcCategory = defaultFunctionCategory;
            if (lnNode != null)
            {
                funcCategory = GetFunctionCategory(categorySettingsFunction);
                if (funcCategory.Equals("Other", System.StringComparison.InvariantCultureIgnoreCase))
                    funcCategory = GetFunctionCategory(categorySettingsFunction);
            }
            return funcCategory;
        }

        private string GetFunctionCategory(XmlNode lnNode)
        {
            // Uses the parent element's desc, else its inst attribute. A parent with neither
            // attribute throws.
            string functionCategory = (lnNode.ParentNode.Attributes["desc"] != null) ? lnNode.ParentNode.Attributes["desc"].Value : lnNode.ParentNode.Attributes["inst"].Value;
            return functionCategory;
        }

        private string GetFunctionCategory(string commonSAFBName)
        {
            // Returns "Other" when the parser has no non-empty category for the name. Otherwise it
            // tries the resource for the exact text, then for the lower-case text, and finally
            // returns the raw category.
            string strFunctionCategory = "Other";
            string strFallbackCategory;

            if (commonSAParser.FunctionCategories.ContainsKey(commonSAFBName) && !String.IsNullOrEmpty(commonSAParser.FunctionCategories[commonSAFBName]))
            {
                if (!string.IsNullOrEmpty(resManagerDef.GetString(commonSAParser.FunctionCategories[commonSAFBName])))
                {
                    strFallbackCategory = commonSAParser.FunctionCategories[commonSAFBName];
                    strFunctionCategory = resManagerDef.GetString(strFallbackCategory);
                }
                else if (!string.IsNullOrEmpty(resManagerDef.GetString(commonSAParser.FunctionCategories[commonSAFBName].ToLowerInvariant())))
                {
                    strFallbackCategory = commonSAParser.FunctionCategories[commonSAFBName].ToLowerInvariant();
                    strFunctionCategory = resManagerDef.GetString(strFallbackCategory);
                }
                else strFunctionCategory = commonSAParser.FunctionCategories[commonSAFBName];
            }
            return strFunctionCategory;
        }

        /// <summary>
        /// Takes the description from the parser's map, then from the ANSI resources when they are
        /// in use, then from the default resources, then from the logical node's desc. It then
        /// records funcId in FuncBlockNameandGuids and may replace the text with the first
        /// description found among the GUIDs grouped under the same name or description. Falls back
        /// to "Logic function" when nothing gave a text.
        /// </summary>
        private string GetACTFBDescription(Guid funcId, string tACTFBName, string fdName)
        {
            List<Guid> InternalTypeNameGuids = new List<Guid>();
            string strFunctionDescription = String.Empty;
            string[] breakdownTypeString = null;

            if (commonSAParser.FunctionDescriptions.ContainsKey(funcId))
            {
                strFunctionDescription = commonSAParser.FunctionDescriptions[funcId];
            }
            else if (cdsTypeDataInfo.UseANSIResource && !String.IsNullOrEmpty(resManagerANSI.GetString(tACTFBName)))
            {
                strFunctionDescription = resManagerANSI.GetString(tACTFBName);
            }
            else if (!String.IsNullOrEmpty(resManagerDef.GetString(tACTFBName)))
            {
                strFunctionDescription = resManagerDef.GetString(tACTFBName);
            }

            // Check if logical node tag has desc attribute
            if (String.IsNullOrEmpty(strFunctionDescription))
            {
                if (!String.IsNullOrEmpty(fdName) && cdsTypeDataInfo.LNs[fdName] != null)
                {
                    // The logical node must carry a desc attribute, or this line throws.
                    strFunctionDescription = ((XmlNode)cdsTypeDataInfo.LNs[fdName]).Attributes["desc"].Value;
                }
            }



            if (strFunctionDescription.Contains("DNP"))
            {
                // A text containing "DNP" keeps only its first two space-separated words, joined
                // without the space; for example "DNP Point List" becomes "DNPPoint".
                breakdownTypeString = strFunctionDescription.Split(' ');
                if (breakdownTypeString.Length > 1)
                {
                    strFunctionDescription = breakdownTypeString[0] + breakdownTypeString[1];
                }
            }

            //We need to handle the logic for DNP3 functions, since the Function Blocks names and descriptions are same, we are choosing description
            //to map the right Function Block, as there is no visible indication of the relation between the Function Block keys and the Guid. 
            if (commonSAParser.FuncBlockNameandGuids.ContainsKey(tACTFBName))
            {
                // A match on the FB name only records the id and does not return, so the checks
                // below still run.
                commonSAParser.FuncBlockNameandGuids[tACTFBName].Add(funcId);
            }
            else if (commonSAParser.FuncBlockNameandGuids.ContainsKey(strFunctionDescription))
            {
                commonSAParser.FuncBlockNameandGuids[strFunctionDescription].Add(funcId);
                // The list now includes funcId, so the first GUID in the list that has a
                // description decides the result, even when that GUID belongs to another block. If
                // none has one, the text found above is returned unchanged.
                InternalTypeNameGuids = commonSAParser.FuncBlockNameandGuids[strFunctionDescription];
                foreach (Guid val in InternalTypeNameGuids)
                {
                    Guid fbGuid = val;
                    if (commonSAParser.FunctionDescriptions.ContainsKey(fbGuid))
                    {
                        strFunctionDescription = commonSAParser.FunctionDescriptions[fbGuid];
                        break;
                    }
                }
                return strFunctionDescription;
            }

            // Equality here means no resource or map gave a separate description, so the GUIDs
            // grouped under the FB name are searched instead.
            if (strFunctionDescription.Equals(tACTFBName))
            {
                if (commonSAParser.FuncBlockNameandGuids.ContainsKey(tACTFBName))
                {
                    InternalTypeNameGuids = commonSAParser.FuncBlockNameandGuids[tACTFBName];
                }
                foreach (Guid val in InternalTypeNameGuids)
                {
                    Guid fbGuid = val;
                    if (commonSAParser.FunctionDescriptions.ContainsKey(fbGuid))
                    {
                        strFunctionDescription = commonSAParser.FunctionDescriptions[fbGuid];
                        break;
                    }
                }
                return strFunctionDescription;
            }

            // if function description is still empty, use logic function as description even in DNP project files.
            if (String.IsNullOrEmpty(strFunctionDescription)) strFunctionDescription = "Logic function";

            return strFunctionDescription;
        }

        /// <summary>
        /// Returns the display name and sets the IEC and ANSI names through out parameters, taking
        /// all three from the parser or else from the three resource managers. The parser's ANSI
        /// and IEC maps are indexed directly, so they must contain every id that the name map
        /// contains. When no name is found, a capitalized form of the FB name is tried as a
        /// resource key, and the raw FB name is the last fallback.
        /// </summary>
        private string GetACTFBName(Guid funcId, string tACTFBName, out string iecName, out string ansiName)
        {
            string strDescription = string.Empty;
            iecName = string.Empty;
            ansiName = string.Empty;

            // Get description from commonSA or from resource file
            if (commonSAParser.FunctionNames.ContainsKey(funcId))
            {
                strDescription = commonSAParser.FunctionNames[funcId];
                ansiName = commonSAParser.ANSIFunctionNames[funcId];
                iecName = commonSAParser.IECFunctionNames[funcId];
            }
            else if (!String.IsNullOrEmpty(resManagerDef.GetString(tACTFBName)))
            {
                strDescription = resManagerDef.GetString(tACTFBName);
                ansiName = resManagerANSI.GetString(tACTFBName);
                iecName = resManagerIEC.GetString(tACTFBName);
            }

            if (String.IsNullOrEmpty(strDescription))
            {
                string lowerString = string.Empty;
                try
                {
                    lowerString = tACTFBName.ToLowerInvariant();
                    // For "ABC": lower-casing gives "abc", inserting the upper-cased first letter
                    // gives "Aabc", and removing index 1 gives "Abc". An empty name throws in
                    // Substring and is only logged.
                    lowerString = lowerString.Insert(0, lowerString.Substring(0, 1).ToUpperInvariant());
                    lowerString = lowerString.Remove(1, 1);
                }
                catch
                {
                    new PCMToolMessage("Cannot set function name for " + tACTFBName, Category.Data, "GetACTFBName", this.cdsTypeDataInfo.IEDNso.Caption);
                }

                if (!String.IsNullOrEmpty(lowerString) && !String.IsNullOrEmpty(resManagerDef.GetString(lowerString)))
                {
                    strDescription = resManagerDef.GetString(lowerString);
                }
                else
                {
                    strDescription = tACTFBName;
                }
            }

            return strDescription;
        }

        private bool CheckIfReadableParameters(string fnBlockName, List<XmlNode> signalsList)
        {
            // Returns true only when any Access text under the first signal's parent does not
            // contain "Hmi". An empty list gives false, and an exception is logged and also gives
            // false.
            bool hasReadableParameters = false;

            try
            {
                if (signalsList.Count > 0)
                {
                    XmlNode firstSignalParent = signalsList[0].ParentNode;
                    var nameSpaceMng = new ConnPackUtil.DravevioNamespaceManager(firstSignalParent.OwnerDocument);
                    // Only the first signal's parent is searched, so signals under other parents
                    // are not checked.
                    XmlNodeList accessNodes = firstSignalParent.SelectNodes(".//commonSA:Access/text()",
                        nameSpaceMng.NamespaceManager);
                    if (accessNodes.Cast<XmlNode>().Any(accessNode => !accessNode.Value.Contains("Hmi")))
                    {
                        hasReadableParameters = true;
                    }
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Couldn't determine if function " + fnBlockName + " had parameters." + ex.Message, Category.Data, "CheckIfReadableParameters", this.cdsTypeDataInfo.IEDNso.Caption);
            }

            return hasReadableParameters;
        }

        /// <summary>
        /// For each of four fixed id pairs, when the source id is in the table and the derived id
        /// is not, adds a copy of the source type under the derived id. The boolean passed for each
        /// pair selects how the internal name is formed. The flag passed at the end is true when at
        /// least one copy was attempted.
        /// </summary>
        private void AddBIOMenuItems(ref Hashtable funcBlocks)
        {
            bool addXgbio110Items = false;

            // Check first if the Binary Output Values menu item is present because the special signal function might
            // be defined in some applications. If not create menu item
            if (!funcBlocks.ContainsKey("fcd50ad1-0a9a-45da-b1fb-d5cb8e45c77b") &&
                funcBlocks.ContainsKey("fcd50ad1-0a9a-45da-b1fb-d5cb8e45c77a"))
            {
                addXgbio110Items = true;
                AddBIOMenuItem(funcBlocks["fcd50ad1-0a9a-45da-b1fb-d5cb8e45c77a"] as FunctionBlockType, false, ref funcBlocks);
            }
            if (!funcBlocks.ContainsKey("c7ee2203-c65b-48e1-af21-051aa98faa5b") &&
                funcBlocks.ContainsKey("c7ee2203-c65b-48e1-af21-051aa98faa5c"))
            {
                addXgbio110Items = true;
                AddBIOMenuItem(funcBlocks["c7ee2203-c65b-48e1-af21-051aa98faa5c"] as FunctionBlockType, false, ref funcBlocks);
            }
            if (!funcBlocks.ContainsKey("d5463fda-20ce-41b2-8709-d64ef1dcff2b") &&
                funcBlocks.ContainsKey("d5463fda-20ce-41b2-8709-d64ef1dcff26"))
            {
                addXgbio110Items = true;
                AddBIOMenuItem(funcBlocks["d5463fda-20ce-41b2-8709-d64ef1dcff26"] as FunctionBlockType, true, ref funcBlocks);
            }
            if (!funcBlocks.ContainsKey("42c1b5ac-46c1-4e06-9c90-2f7c0b6e82da") &&
                funcBlocks.ContainsKey("42c1b5ac-46c1-4e06-9c90-2f7c0b6e82d9"))
            {
                addXgbio110Items = true;
                AddBIOMenuItem(funcBlocks["42c1b5ac-46c1-4e06-9c90-2f7c0b6e82d9"] as FunctionBlockType, true, ref funcBlocks);
            }

            DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.SetValueForFixMonitoringMenu(cdsTypeDataInfo.IEDNso, addXgbio110Items);
        }

        private void AddBIOMenuItem(FunctionBlockType fnBlock, bool isXBGGIO110, ref Hashtable funcBlocks)
        {
            try
            {
                string objectId;
                // The new id is the source id with its last character replaced: "a" for one fixed
                // source id and "b" for all others.
                if (fnBlock.TypeObjectId.ToString().Equals("42c1b5ac-46c1-4e06-9c90-2f7c0b6e82d9", StringComparison.InvariantCultureIgnoreCase))
                    objectId = fnBlock.TypeObjectId.ToString().Substring(0, fnBlock.TypeObjectId.ToString().Length - 1) + "a";
                else
                    objectId = fnBlock.TypeObjectId.ToString().Substring(0, fnBlock.TypeObjectId.ToString().Length - 1) + "b";

                string internalType;
                // With the flag set, the second dot-separated part is used, for example "A.B"
                // gives "BOutputFunction"; otherwise the last three characters, for example
                // "ABCDEF" gives "DEFOutputFunction".
                if (isXBGGIO110)
                {
                    internalType = fnBlock.InternalTypeName.Split('.')[1] + "OutputFunction";
                }
                else
                {
                    internalType = fnBlock.InternalTypeName.Substring(fnBlock.InternalTypeName.Length - 3) + "OutputFunction";
                }
                Guid funcOID = this.cdsTypeDataInfo.StoreGuid(internalType, true, objectId);
                string structurePath = "STD_Monitoring\\STD_I/O_status\\STD_Binary_output_values";
                structurePath = this.cdsTypeDataInfo.GetNumberedStructurePath(structurePath, fnBlock.Name);
                // The source must also implement IFunctionBlockType_v2, or these casts throw and
                // the copy is only logged.
                string iecName = ((IFunctionBlockType_v2)fnBlock).IECName;
                string ansiName = ((IFunctionBlockType_v2)fnBlock).ANSIName;

                // Copies the source's name, description, limits, version and visibility, but takes
                // the category from the STD_Binary_output_values resource and uses the monitoring
                // structure path.
                FunctionBlockType fbType = CreateFunctionType(funcOID, fnBlock.Name, fnBlock.Description, fnBlock.TypeData, resManagerDef.GetString("STD_Binary_output_values"), fnBlock.MaxNumberOfInstances, fnBlock.Type, fnBlock.Version, fnBlock.IsSystemFunction, fnBlock.LogicType, structurePath, fnBlock.Visibility,
                        fnBlock.InternalTypeName, false, ansiName, iecName);


                fnBlock.GetCreationRules().Cast<CreationRule>().ToList().ForEach(fbType.AddCreationRule);
                // The source's creation rules are shared with the copy. Hashtable.Add throws if
                // the id is already present, which the catch logs.
                funcBlocks.Add(fbType.TypeObjectId.ToString(), fbType);
            }
            catch (Exception e)
            {
                new PCMToolMessage("Creating menu item for extra BIO outputs failed." + e.Message, Category.Data, "AddBIOMenuItem", this.cdsTypeDataInfo.IEDNso.Caption);
            }
        }
    }
}
