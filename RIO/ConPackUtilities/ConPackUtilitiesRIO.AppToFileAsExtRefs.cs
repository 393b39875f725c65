/*
 * Exports an application's function blocks, hardware modules and GOOSE logic references as ExtRefs
 * into an existing XML file, and builds the CALL and OP elements of a tACT logic document.
 * WriteAppToFileAsExtRefs gathers function blocks from every task's POUs into a keyed dictionary
 * and hardware modules from the IED housing. It turns both, plus the GOOSE logic references, into
 * one ExtRef list, then loads the target file, writes the list into it and saves it in place.
 * AddtACTLogics appends one CALL per function call and one OP per output, and each OP's signal
 * names get a module position taken from the "ModulesPosInformation" property, reduced by the
 * count of PSM entries plus one. UpdateExecutionGroup and FetchParentExecGrp merge differing
 * execution groups of logic functions toward a common ancestor application and rewrite the EG
 * attributes, keeping the old value in ACTEG.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DRAVEVIO.PCM.PCMInterfaces;
using System.Windows.Forms;
using System.Xml;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.Tools.ACTInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using System.Resources;
using System.Linq;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    /// <summary>
    /// This class contains all the utilities which are contained in the Tools menu in Con Pack Editor.
    /// </summary>
    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {
        #region Public Methods
        /// <summary>
        /// Writes application to file as ExtRefs
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="currentIED"></param>
        /// <param name="srcApp"></param>
        /// <param name="typeDataFile"></param>
        /// <param name="targetFile"></param>
        /// <returns></returns>
        public bool WriteAppToFileAsExtRefs(IPCMNavigatorStructureObject nso, IIED currentIED, IApplication srcApp, string typeDataFile, string targetFile)
        {
            // Combined ExtRef list written to the target. It is replaced by the function-block
            // references below, and the hardware and GOOSE logic references are then appended in
            // that order.
            List<ExtRefObject> extRefList = new List<ExtRefObject>();
            // Filled through ref by the GOOSE lookup below; its entries are appended to the
            // combined list before writing.
            List<ExtRefObject> logicExtRefList = new List<ExtRefObject>();
            List<ExtRefObject> logicIndoExtRefList = new List<ExtRefObject>();
            List<string> conversionFunctionNames = new List<string>();
            // Function blocks keyed by type and instance, such as "TYPE.3", or by the bare type
            // name for dotted types whose LogicType is TYPE_NONE; see GetFBsFromApplication for
            // the key rules.
            Dictionary<string, IFunctionBlock> newFBs = new Dictionary<string, IFunctionBlock>();
            Dictionary<string, IHardwareModule> newHWs = new Dictionary<string, IHardwareModule>();
            // Declared and initialised here but not read anywhere in this method.
            Dictionary<string, string> parentAppIdAppNameMap = new Dictionary<string, string>();

            // Starts empty; it takes the target file's content at Load below, is changed in memory
            // by WriteExtRefsToFile, and is saved back to the same path.
            XmlDocument targetDoc = new XmlDocument();

            try
            {
                // Records the kernel's frame version in the class-level field before any ExtRef
                // helper runs.
                _kernelVersion = nso.Kernel.PCMFrameVersion;
                // The same conversion function name list is passed to both the function-block and
                // the hardware ExtRef builders.
                conversionFunctionNames = GetConversionFunctions(typeDataFile); 

                // The return value is not used; the dictionary is filled through the ref
                // parameter, with system functions excluded because includeSysFunc is false.
                GetFBsFromApplication(srcApp, ref newFBs, false);
                newHWs = GetHWsFromHousing(currentIED.Housing);

                // Assignment replaces the empty list made above, so the hardware references must
                // be appended after this line, not before.
                extRefList = GetExtRefsFromFBs(newFBs, nso, conversionFunctionNames);
                extRefList.AddRange(GetExtRefsFromHWs(newHWs, nso, conversionFunctionNames));

                // Both lists are filled through ref; only logicExtRefList is merged into the
                // combined list on the next line.
                GetGooseExtRefsViaConversionFunction(nso, ref logicExtRefList, ref logicIndoExtRefList);
                extRefList.AddRange(logicExtRefList);

                // Load throws if the file is missing or is not well-formed XML; the outer catch
                // then turns this into a false result with nothing written.
                targetDoc.Load(targetFile);

                // The document is changed in memory only; nothing reaches disk until Save
                // succeeds.
                WriteExtRefsToFile(nso, extRefList, ref targetDoc);

                try
                {
                    // A failed save builds two messages and rethrows, so the outer catch also runs
                    // and the method returns false.
                    targetDoc.Save(targetFile);
                }
                catch (Exception e)
                {
                    PCMToolMessage message = new PCMToolMessage(localizationResourceManager.GetString("saveFailed"), Category.Information);
                    PCMToolMessage message1 = new PCMToolMessage("Saving target file failed. " + e.Message, Category.ControlledError);
                    throw e;
                }

            }
            catch (Exception e)
            {
                // Any failure while reading type data, building ExtRefs, loading, writing or
                // saving ends here; the message carries the full exception text and the caller
                // only sees false.
                PCMToolMessage message = new PCMToolMessage("Error occured while creating ExtRefs to target file - " + e.ToString(), Category.ControlledError);
                return false;
            }

            // Reached only after the target file was saved without an exception.
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="app"></param>
        /// <param name="newFBs"></param>
        /// <param name="includeSysFunc"></param>
        /// <returns></returns>
        Dictionary<string, IFunctionBlock> GetFBsFromApplication(IApplication app, ref Dictionary<string, IFunctionBlock> newFBs, bool includeSysFunc)
        {
            // Walks tasks, then each task's POUs, then each POU's function blocks, adding each
            // kept block to the caller's dictionary under a key chosen by the rules below.
            foreach (ITask task in app.Tasks)
            {
                foreach (IProgramOrganizationalUnit pou in task.POUs)
                {
                    foreach (IFunctionBlock instanceFB in pou.FunctionBlocks)
                    {
                        // With includeSysFunc false, as WriteAppToFileAsExtRefs passes it, system
                        // functions are skipped here, so the category-keyed branch further down is
                        // reached only when it is true.
                        if (instanceFB.GetTypeDescriptor().IsSystemFunction && !includeSysFunc)
                            continue;

                        // Undotted type names are keyed as type plus instance number, for example
                        // type "OR4" instance 2 gives "OR4.2". If that key already exists, the
                        // checks fall through to the later branches.
                        if (!instanceFB.GetTypeDescriptor().InternalTypeName.Contains(".") && !newFBs.ContainsKey(instanceFB.GetTypeDescriptor().InternalTypeName + "." + instanceFB.InstanceNumber))
                            newFBs.Add(instanceFB.GetTypeDescriptor().InternalTypeName + "." + instanceFB.InstanceNumber, instanceFB);
                        else if (!newFBs.ContainsKey(instanceFB.GetTypeDescriptor().InternalTypeName) && instanceFB.GetTypeDescriptor().LogicType == LogicType.TYPE_NONE)
                        {
                            // Dotted types with LogicType TYPE_NONE are keyed by the bare type
                            // name; system functions among them are keyed as type name,
                            // underscore, category name, and a repeat of that key goes to
                            // AddMultipleFunctionInstances.
                            if (instanceFB.GetTypeDescriptor().IsSystemFunction)
                            {
                                if (!newFBs.ContainsKey(instanceFB.GetTypeDescriptor().InternalTypeName + "_" + instanceFB.GetTypeDescriptor().CategoryName))
                                    newFBs.Add(instanceFB.GetTypeDescriptor().InternalTypeName + "_" + instanceFB.GetTypeDescriptor().CategoryName, instanceFB);
                                else
                                    AddMultipleFunctionInstances(ref newFBs, instanceFB);
                            }
                            else
                                newFBs.Add(instanceFB.GetTypeDescriptor().InternalTypeName, instanceFB);
                        }
                        else if (!newFBs.ContainsKey(instanceFB.GetTypeDescriptor().InternalTypeName + "." + instanceFB.InstanceNumber))
                            newFBs.Add(instanceFB.GetTypeDescriptor().InternalTypeName + "." + instanceFB.InstanceNumber, instanceFB);
                        else
                        {
                            // Reached when the type-plus-instance key is already taken;
                            // AddMultipleFunctionInstances handles the repeated instance.
                            AddMultipleFunctionInstances(ref newFBs, instanceFB);
                        }
                    }
                }
            }
            // Returns the same dictionary object the caller passed by ref.
            return newFBs;
        }

        /// <summary>
        /// This method adds all the ACT logics to the target tACT XML document
        /// </summary>
        /// <param name="nso">Navigator Structure Object</param>
        /// <param name="tACTDoc">Target tACT XML document</param>
        /// <param name="funcCalls">function calls</param>
        /// <param name="gooseOPs">goose OPs</param>
        /// <param name="wrkShtInfo">Worksheet information</param>
        /// <param name="appIdParentAppIdMapping">AppId and corresponding parent App mapping</param>
        private void AddtACTLogics(IPCMNavigatorStructureObject nso, ref XmlDocument tACTDoc,
            List<ACTCall> funcCalls, List<OP> gooseOPs, Dictionary<string, int> wrkShtInfo,
            Dictionary<string, string> appIdParentAppIdMapping)
        {
            string _sourceSignal = string.Empty;
            string _targetSignal = string.Empty;
            string funcCallKey = string.Empty;
            string targetOriginList = string.Empty;
            // XPath selecting every child of the root Private element; the resulting node list is
            // held in _nodeList.
            string _Operation = "/Private/*";
            char[] _spliter = { '.' };
            string _deviceObjectPath = string.Empty;
            XmlNodeList _nodeList = null;
            Dictionary<string, List<string>> logicFuncExecGrpList = new Dictionary<string, List<string>>();
            Dictionary<string, List<string>> logicFuncConnLogicList = new Dictionary<string, List<string>>();
            Dictionary<string, string> functionExecGroupInfo = new Dictionary<string, string>();
            bool isLogicFunc = false;
            string logicFuncName = string.Empty;
            List<string> conversionFunctions;
            Dictionary<string, string> sourceSignalMapping = new Dictionary<string, string>();
            Dictionary<string, string> targetSignalMapping = new Dictionary<string, string>();
            Dictionary<string, int> moduleInformation = new Dictionary<string, int>();
            Dictionary<string, int> modulePositionInformation = new Dictionary<string, int>();
            string[] ssTerminalSplitter = null;
            string[] tsTerminalSplitter = null;
            string prvsSourceCollName = string.Empty;
            string prvsTargetCollName = string.Empty;
            // The list is read from the AD file path of this navigator object and is extended
            // inside the loop with OR4, AND4 and NOT.
            conversionFunctions = GetConversionFunctions(GetADFilePath(nso));
            try
            {
                #region Required for adding Actual positions for Source and Target ACT Logic

                // Copies of the Dso dictionaries are taken; if a property holds another type the
                // cast throws, which the catch below reports and rethrows.
                if (nso.Dso.HasProperty("ModulesInformation"))
                    moduleInformation = new Dictionary<string, int>((Dictionary<string, int>)nso.Dso.GetPropertyValue("ModulesInformation"));
                if (nso.Dso.HasProperty("ModulesPosInformation"))
                    modulePositionInformation = new Dictionary<string, int>((Dictionary<string, int>)nso.Dso.GetPropertyValue("ModulesPosInformation"));

                #endregion

                //Operation node details
                _nodeList = XMLHandler.GetXPathNodes(tACTDoc, _Operation);
                // Worksheet information is written into the document before any CALL or OP element
                // is appended.
                UpdateWorkSheetInfo(ref tACTDoc, wrkShtInfo);

                #region Addition of ACT Logics

                // Each call's CALL element is appended before its OPs, so in the LOGIC element
                // every call is followed by the OPs created from its outputs.
                foreach (ACTCall funcCall in funcCalls)
                {
                    CreateCALLElement(ref tACTDoc, funcCall);

                    // A non-null internal name without a dot marks a logic function; the first
                    // execution group seen for each call name is kept, and later duplicates of
                    // that name only add to its list.
                    if (funcCall.InternalName != null && !funcCall.InternalName.Contains("."))
                    {
                        if (!logicFuncExecGrpList.ContainsKey(funcCall.Name))
                        {
                            logicFuncExecGrpList.Add(funcCall.Name, new List<string>());
                        }
                        if (!functionExecGroupInfo.ContainsKey(funcCall.Name))
                        {
                            functionExecGroupInfo.Add(funcCall.Name, funcCall.EG);
                        }
                        isLogicFunc = true;
                    }
                    else

                        isLogicFunc = false;

                    // For a logic function every OP's execution group is collected; if the OP's
                    // target is also undotted, its target name is recorded as a connected logic
                    // function.
                    foreach (OP op in funcCall.OPs)
                    {
                        if (isLogicFunc)
                        {
                            logicFuncExecGrpList[funcCall.Name].Add(op.EG);
                            if (!op.TargetFBInternalName.Contains("."))
                            {
                                if (!logicFuncConnLogicList.ContainsKey(funcCall.Name))
                                {
                                    logicFuncConnLogicList.Add(funcCall.Name, new List<string>());
                                }
                                logicFuncConnLogicList[funcCall.Name].Add(op.TargetFBName);
                            }
                        }

                        // CreateOPElement recomputes the position-based signal names on its own,
                        // so the OP attributes do not depend on the values computed right after
                        // this call.
                        CreateOPElement(nso, ref tACTDoc, op, funcCall);

                        //Populate the signal Information for Actual Signal Positions
                        GetSourceAndTargetSignalsBasedonPosition(nso, op, funcCall, out _sourceSignal, out _targetSignal);
                        // Need to modify the OR4, AND4 and NOT as well
                        if (!conversionFunctions.Contains(EnumACTLogicFunctions.OR4.ToString()))
                            conversionFunctions.Add(EnumACTLogicFunctions.OR4.ToString());
                        // These three names are added only when absent, so after the first OP of
                        // the first call the list holds them for the rest of the loop.
                        if (!conversionFunctions.Contains(EnumACTLogicFunctions.AND4.ToString()))
                            conversionFunctions.Add(EnumACTLogicFunctions.AND4.ToString());
                        if (!conversionFunctions.Contains(EnumACTLogicFunctions.NOT.ToString()))
                            conversionFunctions.Add(EnumACTLogicFunctions.NOT.ToString());

                        string sourceKey;
                        string targetKey;
                        // Keys are the call's Name or the OP's TargetFBName when the respective
                        // internal name is a conversion function, and the internal names
                        // otherwise.
                        GetSourceAndTargetsForConversionFunctions(nso, op, funcCall, funcCall.InternalName, op.TargetFBInternalName, out sourceKey, out targetKey, conversionFunctions);

                        // Both signal names are normalised with the conversion list before they
                        // are used as keys in the two mappings.
                        _sourceSignal = StreamlineActSignalName(_sourceSignal, conversionFunctions);
                        _targetSignal = StreamlineActSignalName(_targetSignal, conversionFunctions);

                        // A signal met again overwrites its earlier key, so the last OP processed
                        // for a signal decides its mapping.
                        if (!sourceSignalMapping.ContainsKey(_sourceSignal))
                            sourceSignalMapping.Add(_sourceSignal, sourceKey);
                        else
                            sourceSignalMapping[_sourceSignal] = sourceKey;

                        // Same rule as the source mapping: the last OP seen for a target signal
                        // wins.
                        if (!targetSignalMapping.ContainsKey(_targetSignal))
                            targetSignalMapping.Add(_targetSignal, targetKey);
                        else
                            targetSignalMapping[_targetSignal] = targetKey;

                    }
                }
                #endregion

                // The maps are stored only when the Dso already defines the property; otherwise
                // they are dropped when the method returns.
                if (nso.Dso.HasProperty("sourceSignalMapping"))
                {
                    nso.Dso.SetPropertyValue("sourceSignalMapping", sourceSignalMapping);
                }
                if (nso.Dso.HasProperty("targetSignalMapping"))
                {
                    nso.Dso.SetPropertyValue("targetSignalMapping", targetSignalMapping);
                }
            }
            catch (Exception e)
            {
                // Both messages are built and the exception is rethrown with its original stack,
                // so the caller decides how to handle the failure.
                PCMToolMessage message = new PCMToolMessage(localizationResourceManager.GetString("tACTAddingFailed"), Category.Warning);
                PCMToolMessage message1 = new PCMToolMessage("Adding ACT Logics to tACT XML file failed. " + e.Message, Category.ControlledError);
                throw;
            }
        }

        /// <summary>
        /// This method creates the OP element and adds it to the target tACT document
        /// </summary>
        /// <param name="nso">Navigator Structure Object</param>
        /// <param name="xDoc">XML Document of Actual config</param>
        /// <param name="operation">Operation</param>
        /// <param name="funcCall">function call</param>
        private void CreateOPElement(IPCMNavigatorStructureObject nso, ref XmlDocument xDoc, OP operation, ACTCall funcCall)
        {
            // XPath to the root Private element whose type attribute is 'tACT'; if it is absent,
            // SelectSingleNode returns null and the next line throws into the catch below.
            string pathTACTLogic = "/Private[@type = 'tACT']";
            XmlNode parentNode;
            XmlElement opElement;
            string _executionGrp = "EG";
            string _target = string.Empty,
                _signalOrgin = string.Empty,
                _oper = string.Empty, _ID = string.Empty;
            try
            {
                // OPs go into the last child of the Private element; if that is not a LOGIC
                // element, a new LOGIC element with the prefix and namespace of the first child is
                // appended and used, so consecutive calls share one trailing LOGIC.
                parentNode = xDoc.SelectSingleNode(pathTACTLogic).LastChild;
                if (string.Compare(parentNode.LocalName, "LOGIC", StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    XmlElement logicNode = xDoc.CreateElement(parentNode.ParentNode.FirstChild.Prefix, "LOGIC", parentNode.ParentNode.FirstChild.NamespaceURI);
                    parentNode.ParentNode.AppendChild(logicNode);
                    parentNode = logicNode;
                }

                // The OP element takes the prefix and namespace of its LOGIC parent so it
                // serialises in the same namespace.
                opElement = xDoc.CreateElement(parentNode.Prefix, "OP", parentNode.NamespaceURI);

                _signalOrgin = operation.s;
                _target = operation.t;
                string tFBNameToCheck = operation.TargetFBInternalName;

                // Oper and Id are derived from the raw s and t values, before they are replaced
                // with position-based names below.
                GetOperationAndIdentifiers(_target, _signalOrgin, tFBNameToCheck, funcCall.InternalName, ref _oper, ref _ID);

                //Populate the signal Information for Actual Signal Positions
                GetSourceAndTargetSignalsBasedonPosition(nso, operation, funcCall, out _signalOrgin, out _target);

                // s and t are written with the position-adjusted names, which fall back to the raw
                // values when no position rule applies.
                opElement.SetAttribute("s", _signalOrgin);
                opElement.SetAttribute("t", _target);

                opElement.SetAttribute("Oper", _oper);
                opElement.SetAttribute("Id", _ID);
                // The EG attribute is written only when the operation has a non-empty execution
                // group.
                if (!string.IsNullOrEmpty(operation.EG))
                {
                    opElement.SetAttribute(_executionGrp, operation.EG);
                }

                parentNode.AppendChild(opElement);
            }
            catch
            {
                // Reports which s and t pair failed and rethrows, so AddtACTLogics reports it as
                // well.
                PCMToolMessage message = new PCMToolMessage("Error occured while creating the OP element having s = " + operation.s + " and t = " + operation.t, Category.ControlledError);
                throw;
            }
        }

        /// <summary>
        /// This method gets the sourcesignal and targetSignal based on the actual position
        /// </summary>
        /// <param name="nso">Navigator Structure Object</param>
        /// <param name="operation">Operation</param>
        /// <param name="funcCall">function call</param>
        /// <param name="sourceSignal">source signal</param>
        /// <param name="targetSignal">target signal</param>
        private void GetSourceAndTargetSignalsBasedonPosition(IPCMNavigatorStructureObject nso, OP operation, ACTCall funcCall, out string sourceSignal, out string targetSignal)
        {
            // Defaults keep the raw names; they stay in place when no rule applies, when a
            // position is invalid, or when an exception is swallowed below.
            sourceSignal = operation.s;
            targetSignal = operation.t;
            string pathSplitter = ".";
            string funcCallInternalName = funcCall.InternalName;
            string targetFBInternalName = operation.TargetFBInternalName;

            try
            {
                Dictionary<string, int> moduleInformation = new Dictionary<string, int>();
                Dictionary<string, int> modulePositionInformation = new Dictionary<string, int>();
                // Both property dictionaries are copied, but positions below are read only from
                // the ModulesPosInformation copy.
                if (nso.Dso.HasProperty("ModulesInformation"))
                    moduleInformation = new Dictionary<string, int>((Dictionary<string, int>)nso.Dso.GetPropertyValue("ModulesInformation"));
                if (nso.Dso.HasProperty("ModulesPosInformation"))
                    modulePositionInformation = new Dictionary<string, int>((Dictionary<string, int>)nso.Dso.GetPropertyValue("ModulesPosInformation"));

                List<string> conversionFunctions = GetConversionFunctions(GetADFilePath(nso));
                // Maps a function collection key to the name of its associated hardware module,
                // used when the internal name has no dot and no direct position entry.
                Dictionary<string, string> hwsAssociatedFunctionCollection = GetHwAssociatedFBCollection(nso);

                string sourceCollection, targetCollection;
                // Collections are the call's Name or the target's name when the internal name is a
                // conversion function, and the internal names otherwise; they are the lookup keys
                // for the hardware map.
                GetSourceAndTargetsForConversionFunctions(nso, operation, funcCall, funcCallInternalName, targetFBInternalName, out sourceCollection, out targetCollection, conversionFunctions);

                // Signals are dotted terminals; three segments become first, position, third, and
                // four segments drop the first and become second, position, fourth.
                string[] ssTerminalSplitter = operation.s.Split('.');
                string[] tsTerminalSplitter = operation.t.Split('.');
                string positionNo = string.Empty;
                // Sentinel meaning no position could be found; the signal is then left unchanged
                // and a message is built.
                string invalidPositionValue = "-1";
                //Source Signal Function processing
                if (!IsLogicFunction(funcCallInternalName))
                {
                    // A direct entry gives the stored position minus the PSM-key count plus one;
                    // for example stored 5 with two keys containing "PSM" gives 5 - 3 = 2.
                    if (modulePositionInformation.ContainsKey(funcCallInternalName))
                    {
                        positionNo = (modulePositionInformation[funcCallInternalName] - (modulePositionInformation.Count(c => c.Key.Contains("PSM")) + 1)).ToString();
                    }
                    else
                    {
                        // A dotted internal name takes the middle segment from the signal itself:
                        // "BI.7.IN1" or "X.BI.7.IN1" give "7", and any other segment count gives
                        // "-1".
                        if (funcCallInternalName.Contains(pathSplitter))
                        {
                            positionNo = ssTerminalSplitter.Length == 3 ? ssTerminalSplitter[1] : ssTerminalSplitter.Length == 4 ? ssTerminalSplitter[2] : invalidPositionValue;
                        }
                        else
                        {
                            if (!funcCallInternalName.Contains(pathSplitter))
                            {
                                // No associated hardware gives an empty name, which sends the
                                // function down the signal-text fallback below.
                                string hwName = hwsAssociatedFunctionCollection.ContainsKey(sourceCollection) ? hwsAssociatedFunctionCollection[sourceCollection] : string.Empty;

                                if (string.IsNullOrEmpty(hwName))
                                {
                                    //Functions like FUSE_SUPERVISION which are deprecated
                                    positionNo = ssTerminalSplitter.Length == 3 ? ssTerminalSplitter[1] : ssTerminalSplitter.Length == 4 ? ssTerminalSplitter[2] : invalidPositionValue;
                                }
                                else if (!string.IsNullOrEmpty(hwName) && modulePositionInformation.ContainsKey(hwName))
                                {
                                    // The associated hardware module's stored position is reduced
                                    // by the same PSM offset as a direct entry.
                                    positionNo = (modulePositionInformation[hwName] - (modulePositionInformation.Count(c => c.Key.Contains("PSM")) + 1)).ToString();
                                }
                            }
                        }
                    }
                    // Rebuilds the name with the computed position; for example "BI.7.IN1" with
                    // position 2 becomes "BI.2.IN1", and "X.BI.7.IN1" also becomes "BI.2.IN1".
                    // Other segment counts leave it unchanged.
                    if (!positionNo.Equals(invalidPositionValue))
                    {
                        if (ssTerminalSplitter.Length == 3)
                            sourceSignal = ssTerminalSplitter[0] + "." + positionNo + "." + ssTerminalSplitter[2];
                        else if (ssTerminalSplitter.Length == 4)
                            sourceSignal = ssTerminalSplitter[1] + "." + positionNo + "." + ssTerminalSplitter[3];
                    }
                    else
                    {
                        // The source signal keeps its raw value; only a message is built and
                        // processing continues with the target.
                        PCMToolMessage message = new PCMToolMessage("Error occured while getting Source Signal based on actual position:" + funcCallInternalName, Category.ControlledError);
                    }
                }
                //Target Signal Function processing
                positionNo = invalidPositionValue;
                // The target side mirrors the source side using TargetFBInternalName, the target
                // collection and the t segments; positionNo was reset to "-1" just before, so no
                // source value carries over.
                if (!IsLogicFunction(operation.TargetFBInternalName))
                {
                    if (modulePositionInformation.ContainsKey(operation.TargetFBInternalName))
                    {
                        positionNo = (modulePositionInformation[operation.TargetFBInternalName] - (modulePositionInformation.Count(c => c.Key.Contains("PSM")) + 1)).ToString();
                    }
                    else
                    {
                        if (operation.TargetFBInternalName.Contains(pathSplitter))
                        {
                            positionNo = tsTerminalSplitter.Length == 3 ? tsTerminalSplitter[1] : tsTerminalSplitter.Length == 4 ? tsTerminalSplitter[2] : "-1";
                        }
                        else
                        {
                            if (!operation.TargetFBInternalName.Contains(pathSplitter))
                            {
                                string hwName = hwsAssociatedFunctionCollection.ContainsKey(targetCollection) ? hwsAssociatedFunctionCollection[targetCollection] : string.Empty;

                                if (string.IsNullOrEmpty(hwName))
                                {
                                    //Functions like FUSE_SUPERVISION which are depricated
                                    positionNo = tsTerminalSplitter.Length == 3 ? tsTerminalSplitter[1] : tsTerminalSplitter.Length == 4 ? tsTerminalSplitter[2] : invalidPositionValue;
                                }
                                else if (!string.IsNullOrEmpty(hwName) && modulePositionInformation.ContainsKey(hwName))
                                {
                                    positionNo = (modulePositionInformation[hwName] - (modulePositionInformation.Count(c => c.Key.Contains("PSM")) + 1)).ToString();
                                }
                            }
                        }
                    }
                    if (!positionNo.Equals(invalidPositionValue))
                    {
                        if (tsTerminalSplitter.Length == 3)
                            targetSignal = tsTerminalSplitter[0] + "." + positionNo + "." + tsTerminalSplitter[2];
                        else if (tsTerminalSplitter.Length == 4)
                            targetSignal = tsTerminalSplitter[1] + "." + positionNo + "." + tsTerminalSplitter[3];
                    }
                    else
                    {
                        // The target signal keeps its raw value when no position was found.
                        PCMToolMessage message = new PCMToolMessage("Error occured while getting Target Signal based on actual position:" + operation.TargetFBInternalName, Category.ControlledError);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are not rethrown; the out values keep whatever was assigned before
                // the failure, which may be a rewritten source with a raw target.
                PCMToolMessage message = new PCMToolMessage(string.Format("Error occured while getting Source and Target Signals based on actual position. Message : {0}", ex.Message), Category.ControlledError);
            }
        }

        /// <summary>
        /// This method get the source Key and the target key for the conversion functions
        /// </summary>
        /// <param name="nso">Navigator Structure Object</param>
        /// <param name="operation">Operation</param>
        /// <param name="funcCall">function call</param>
        /// <param name="funcCallInternalName">Internal (System level) name of the function call</param>
        /// <param name="targetFBInternalName">Internal(System level) name of the target function block</param>
        /// <param name="sourceKey">source Key</param>
        /// <param name="targetKey">target Key</param>
        /// <param name="conversionFunctions">list of conversion functions</param>
        void GetSourceAndTargetsForConversionFunctions(IPCMNavigatorStructureObject nso, OP operation, ACTCall funcCall, string funcCallInternalName, string targetFBInternalName, out string sourceKey, out string targetKey, List<string> conversionFunctions)
        {
            // Defaults to the internal names; a name found in the conversion list is replaced by
            // the call's Name on the source side or the OP's TargetFBName on the target side.
            sourceKey = funcCallInternalName;
            targetKey = targetFBInternalName;
            if (conversionFunctions.Contains(funcCallInternalName))
                sourceKey = funcCall.Name;
            if (conversionFunctions.Contains(targetFBInternalName))
                targetKey = operation.TargetFBName;
        }

        /// <summary>
        /// This method get the source signal and the target signal based on the actual positions
        /// </summary>
        /// <param name="nso">Navigator Structure Object</param>
        /// <param name="operation">Operation</param>
        /// <param name="funcCallInternalName">Internal(System level) name of the function call</param>
        /// <param name="sourceSignal">Source Signal</param>
        /// <param name="targetSignal">Target signal</param>
        private void GetSourceAndTargetSignalsBasedonPosition(IPCMNavigatorStructureObject nso, OP operation, string funcCallInternalName, out string sourceSignal, out string targetSignal)
        {
            // Simpler overload taking only an internal name: it has no hardware or signal-text
            // fallback and indexes the position dictionary directly.
            sourceSignal = operation.s;
            targetSignal = operation.t;
            try
            {
                Dictionary<string, int> moduleInformation = new Dictionary<string, int>();
                Dictionary<string, int> modulePositionInformation = new Dictionary<string, int>();
                if (nso.Dso.HasProperty("ModulesInformation"))
                    moduleInformation = new Dictionary<string, int>((Dictionary<string, int>)nso.Dso.GetPropertyValue("ModulesInformation"));
                if (nso.Dso.HasProperty("ModulesPosInformation"))
                    modulePositionInformation = new Dictionary<string, int>((Dictionary<string, int>)nso.Dso.GetPropertyValue("ModulesPosInformation"));

                // Same segment rules as the ACTCall overload: three segments keep first and third,
                // four segments keep second and fourth, with the computed position in the middle.
                string[] ssTerminalSplitter = operation.s.Split('.');
                string[] tsTerminalSplitter = operation.t.Split('.');

                // A missing position key throws KeyNotFoundException, which the catch below
                // swallows, leaving the raw names or a source already rewritten.
                if (!IsLogicFunction(funcCallInternalName))
                {
                    if (ssTerminalSplitter.Length == 3)
                        sourceSignal = ssTerminalSplitter[0] + "." + (modulePositionInformation[funcCallInternalName] - (modulePositionInformation.Count(c => c.Key.Contains("PSM")) + 1)) + "." + ssTerminalSplitter[2];
                    else if (ssTerminalSplitter.Length == 4)
                        sourceSignal = ssTerminalSplitter[1] + "." + (modulePositionInformation[funcCallInternalName] - (modulePositionInformation.Count(c => c.Key.Contains("PSM")) + 1)) + "." + ssTerminalSplitter[3];
                }
                // The target is rewritten the same way from the position of TargetFBInternalName,
                // reduced by the PSM-key count plus one.
                if (!IsLogicFunction(operation.TargetFBInternalName))
                {
                    if (tsTerminalSplitter.Length == 3)
                        targetSignal = tsTerminalSplitter[0] + "." + (modulePositionInformation[operation.TargetFBInternalName] - (modulePositionInformation.Count(c => c.Key.Contains("PSM")) + 1)) + "." + tsTerminalSplitter[2];
                    else if (tsTerminalSplitter.Length == 4)
                        targetSignal = tsTerminalSplitter[1] + "." + (modulePositionInformation[operation.TargetFBInternalName] - (modulePositionInformation.Count(c => c.Key.Contains("PSM")) + 1)) + "." + tsTerminalSplitter[3];
                }
            }
            catch (Exception ex)
            {
                // Failures are only reported; the caller still gets usable, possibly unadjusted,
                // signal names.
                PCMToolMessage message = new PCMToolMessage(string.Format("Error occured while getting Source and Target Signals based on actual position. Message : {0}", ex.Message), Category.ControlledError);
            }
        }

        /// <summary>
        /// This method update the Execution Group for the logic functions
        /// </summary>
        /// <param name="xTargetDoc">Target tACTxml</param>
        /// <param name="logicFuncExecGrpList">logic Functions execution group list</param>
        /// <param name="logicFuncConnLogicList">logic functions connected logic list</param>
        /// <param name="functionExecGroupInfo">function execution group information</param>
        /// <param name="appIdParentAppIdMapping">App id and parent App id mapping</param>
        private void UpdateExecutionGroup(ref XmlDocument xTargetDoc,
            Dictionary<string, List<string>> logicFuncExecGrpList,
            Dictionary<string, List<string>> logicFuncConnLogicList,
            Dictionary<string, string> functionExecGroupInfo,
            Dictionary<string, string> appIdParentAppIdMapping)
        {
            try
            {

                #region Variable declaration
                List<string> keys = new List<string>();
                Dictionary<string, string> usedExecGroups = new Dictionary<string, string>();
                List<string> execGrpList = null;
                string tempExecGrp = String.Empty;
                string tACT_CALLNode = "tACT:CALL";
                string functionCALLName = "Name";
                string _executionGroup = "EG";
                string _actExecutionGroup = "ACTEG";

                string OPNode = "tACT:OP";
                string _target = "t";
                string _executionGrp;

                string targetOriginList = string.Empty;
                XmlNodeList funNodes = null, opNodes = null;
                XmlAttribute newXATT = null;
                #endregion

                #region Updating the Execution Group for CALL and OP nodes

                // Keys are processed in reverse of the dictionary's enumeration order, so
                // connected functions handled earlier already have entries in usedExecGroups when
                // a later key looks them up.
                foreach (KeyValuePair<string, List<string>> pair in logicFuncExecGrpList)
                {
                    keys.Add(pair.Key);
                }
                keys.Reverse();

                foreach (string key in keys)
                {
                    execGrpList = logicFuncExecGrpList[key];
                    // Functions with no collected execution groups are skipped and keep their
                    // existing EG in the document.
                    if (execGrpList.Count > 0)
                    {
                        // Folds all groups into one: starting from the first, each differing group
                        // is merged with the running result through FetchParentExecGrp.
                        tempExecGrp = execGrpList[0];
                        foreach (string execGrp in execGrpList)
                        {
                            if (!execGrp.Equals(tempExecGrp, StringComparison.InvariantCultureIgnoreCase))
                            {
                                tempExecGrp = FetchParentExecGrp(tempExecGrp, execGrp, appIdParentAppIdMapping);
                            }
                        }
                        // Only the first connected logic function whose recorded group differs
                        // causes a merge; the loop breaks after that one merge.
                        if (logicFuncConnLogicList.ContainsKey(key))
                        {
                            foreach (string connLogic in logicFuncConnLogicList[key])
                            {
                                if (usedExecGroups.ContainsKey(connLogic))
                                {
                                    if (!tempExecGrp.Equals(usedExecGroups[connLogic], StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        tempExecGrp = FetchParentExecGrp(tempExecGrp, usedExecGroups[connLogic], appIdParentAppIdMapping);
                                        break;
                                    }
                                }
                            }
                        }
                        //If execution group already exists in LogicFunctionInfo dictionay,
                        //just update the used execution groups dict
                        if (functionExecGroupInfo.ContainsKey(key))
                        {
                            if (!tempExecGrp.Equals(functionExecGroupInfo[key], StringComparison.InvariantCultureIgnoreCase))
                            {
                                usedExecGroups.Add(key, tempExecGrp);
                            }
                        }
                    }
                }

                // The document is touched only when at least one execution group changed.
                if (usedExecGroups.Count > 0)
                {
                    //Update execution group for CALL and OP
                    funNodes = xTargetDoc.GetElementsByTagName(tACT_CALLNode);
                    // CALL nodes are matched by qualified tag name "tACT:CALL"; a node lacking a
                    // Name or EG attribute throws, and the catch below rethrows it.
                    foreach (XmlNode xNode in funNodes)
                    {
                        if (usedExecGroups.ContainsKey(xNode.Attributes[functionCALLName].Value))
                        {
                            _executionGrp = xNode.Attributes[_executionGroup].Value;

                            xNode.Attributes[_executionGroup].Value = usedExecGroups[xNode.Attributes[functionCALLName].Value];

                            // The previous EG value is kept in a new ACTEG attribute before being
                            // replaced, so both values remain in the node.
                            newXATT = xTargetDoc.CreateAttribute(_actExecutionGroup);
                            newXATT.Value = _executionGrp;
                            xNode.Attributes.Append(newXATT);
                        }
                    }

                    opNodes = xTargetDoc.GetElementsByTagName(OPNode);
                    // OP nodes are matched by "tACT:OP", and the owning function is taken from
                    // their target attribute.
                    foreach (XmlNode xNode in opNodes)
                    {
                        // The first two dot segments of t form the function key, for example
                        // "A.B.IN1" gives "A.B"; a t with fewer than two segments makes Join
                        // throw.
                        targetOriginList = String.Join(".",
                            xNode.Attributes[_target].Value.Split('.'), 0, 2);
                        if (usedExecGroups.ContainsKey(targetOriginList))
                        {
                            _executionGrp = xNode.Attributes[_executionGroup].Value;

                            xNode.Attributes[_executionGroup].Value = usedExecGroups[targetOriginList];

                            newXATT = xTargetDoc.CreateAttribute(_actExecutionGroup);
                            newXATT.Value = _executionGrp;
                            xNode.Attributes.Append(newXATT);
                        }
                    }
                }
                #endregion
            }
            catch
            {
                // Reports the failure and rethrows it to the caller.
                PCMToolMessage message = new PCMToolMessage("Error occured while updating the Execution Group for the logic functions", Category.ControlledError);
                throw;
            }

        }

        /// <summary>
        /// This method gets the execution group of the parent application
        /// </summary>
        /// <param name="tempExecGrp">Execution Group that we are trying to fetch .parent</param>
        /// <param name="execGrp">Execution Group to compare with</param>
        /// <param name="appIdParentAppIdMapping">Dictionary containing app id and its corresponding parent appid</param>
        /// <returns>execution group</returns>
        private string FetchParentExecGrp(string tempExecGrp, string execGrp, Dictionary<string, string> appIdParentAppIdMapping)
        {
            // Collects tempExecGrp and all of its ancestors, then walks execGrp upward until it
            // reaches one of them. For example, with C→B, B→A and D→B, merging C and D gives B.
            List<string> incExecGroups = new List<string>();
            incExecGroups.Add(tempExecGrp);
            while (appIdParentAppIdMapping.ContainsKey(tempExecGrp))
            {
                tempExecGrp = appIdParentAppIdMapping[tempExecGrp];
                incExecGroups.Add(tempExecGrp);
            }
            // If execGrp already lies on tempExecGrp's ancestor chain it is returned unchanged; if
            // no common ancestor exists, the topmost ancestor of execGrp is returned.
            if (!incExecGroups.Contains(execGrp))
            {
                while (appIdParentAppIdMapping.ContainsKey(execGrp))
                {
                    execGrp = appIdParentAppIdMapping[execGrp];
                    if (incExecGroups.Contains(execGrp))
                    {
                        break;
                    }
                }
            }
            return execGrp;
        }
        /// <summary>
        /// This method creates the CALL element and adds it to the target tACT document
        /// </summary>
        /// <param name="xDoc">XML Document of Actual config</param>
        /// <param name="fbCall">function call</param>
        private void CreateCALLElement(ref XmlDocument xDoc, ACTCall fbCall)
        {
            // Same placement rule as CreateOPElement: the CALL goes into the trailing LOGIC
            // element under the tACT Private node, which is created if the last child is something
            // else.
            string pathTACTLogic = "/Private[@type = 'tACT']";
            XmlNode parentNode;
            XmlElement callElement, signalElement;

            string _function = "LOGIC";
            string _CALL = "CALL",
                _Name = "Name", _WorkSheetInfo = "WorkSheetInfo",
                _Visibility = "Visibility", _ExecOrder = "ExecOrder",
                _IsGlue = "IsGlue", _UserDefinedName = "UserDefinedName",
                _inst = "inst", _EG = "EG"; //To hold the actual positions
            string _inCALL = "INCALL", _outCALL = "OUTCALL";
            string _IsInverted = "IsInverted";
            try
            {
                parentNode = xDoc.SelectSingleNode(pathTACTLogic).LastChild;
                if (string.Compare(parentNode.LocalName, _function, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    XmlElement logicNode = xDoc.CreateElement(parentNode.ParentNode.FirstChild.Prefix, _function, parentNode.ParentNode.FirstChild.NamespaceURI);
                    parentNode.ParentNode.AppendChild(logicNode);
                    parentNode = logicNode;
                }
                callElement = xDoc.CreateElement(parentNode.Prefix, _CALL, parentNode.NamespaceURI);

                // Name, WorkSheetInfo, Visibility, ExecOrder, IsGlue and UserDefinedName are
                // always written; Visibility, ExecOrder and IsGlue use their ToString text.
                callElement.SetAttribute(_Name, fbCall.Name);
                callElement.SetAttribute(_WorkSheetInfo, fbCall.WorkSheetInfo);
                callElement.SetAttribute(_Visibility, fbCall.Visibility.ToString());
                callElement.SetAttribute(_ExecOrder, fbCall.ExecOrder.ToString());
                callElement.SetAttribute(_IsGlue, fbCall.IsGlue.ToString());
                callElement.SetAttribute(_UserDefinedName, fbCall.UserDefinedName);
                // EG is written only when non-empty, matching the rule for OP elements.
                if (!string.IsNullOrEmpty(fbCall.EG))
                    callElement.SetAttribute(_EG, fbCall.EG);

                // inst is written only when OverideInstance is set, so a call otherwise carries no
                // instance attribute.
                if (fbCall.OverideInstance)//actual position instead of logical
                {
                    callElement.SetAttribute(_inst, fbCall.inst.ToString());
                }
                // Each signal becomes an INCALL child for IN direction and an OUTCALL child for
                // any other direction, in the order of SignalDetails.
                foreach (SignalInfo signal in fbCall.SignalDetails)
                {
                    if (signal.Direction == DirectionType.IN)
                    {
                        signalElement = xDoc.CreateElement(parentNode.Prefix,
                            _inCALL, parentNode.NamespaceURI);
                    }
                    else
                    {
                        signalElement = xDoc.CreateElement(parentNode.Prefix,
                            _outCALL, parentNode.NamespaceURI);
                    }

                    signalElement.SetAttribute(_Name, signal.Name);
                    // Visibility is written only when it is zero or more, UserDefinedName only
                    // when non-empty, and IsInverted only when true, so negative, empty and false
                    // values leave the attribute out.
                    if (signal.Visibility >= 0)
                        signalElement.SetAttribute(_Visibility, signal.Visibility.ToString());
                    if (!string.IsNullOrEmpty(signal.UserDefinedName))
                        signalElement.SetAttribute(_UserDefinedName, signal.UserDefinedName);
                    if (signal.IsInverted)
                        signalElement.SetAttribute(_IsInverted, signal.IsInverted.ToString());
                    callElement.AppendChild(signalElement);
                }

                // The CALL is appended after all of its signal children are built, so a failure
                // while building signals adds nothing to the document.
                parentNode.AppendChild(callElement);

            }
            catch
            {
                // Reports the function name and rethrows so AddtACTLogics reports it as well.
                PCMToolMessage message = new PCMToolMessage("Error occured while creating the CALL for function " + fbCall.Name, Category.ControlledError);
                throw;
            }
        }
        #endregion

    }

}
