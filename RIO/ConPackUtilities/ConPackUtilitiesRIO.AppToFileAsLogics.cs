/*
 * Turns a device application's logic into tACT XML, and gathers per-function metadata either from
 * the live application or from a saved logic file. WriteAppToFileAsLogics builds one ACTCall per
 * hardware module and per function block, merges calls that share an internal name, sorts them by
 * execution order, and attaches the generated logic document to the existing device file before
 * saving it. FillFunctionsInfoFromApp and FillFunctionInfoFromFile fill the same caller-owned
 * maps, keyed by function name, from the two sources. ResolveTargetSignal and ResolveTargetChannel
 * walk connections through logic gate blocks and record a condition string for each endpoint
 * reached. WriteAppToFileAsLogics stores _kernelVersion before FetchWorkSheetsInfoFromApp reads it
 * to pick a worksheet ordering.
 */
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    /// <summary>
    /// This class provides utility methods to read/write logic from/to IED to/from Para DS. It dispatches the progress of task
    /// </summary>
    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {
        #region Private methods

        /// <summary>
        /// Direct cast to the extended worksheet interface that exposes WorksheetOrder; it throws
        /// InvalidCastException if the worksheet does not implement IWorksheet_v2.
        /// </summary>
        private IWorksheet_v2 CastWorkSheetTo_v2(IWorksheet castThis)
        {
            return (IWorksheet_v2)castThis;
        }

        #region functions in relation with IED_DM [from system description file]
        /// <summary>
        /// Reads Functions related information contained in the system description tool objects and builds maps for easy access
        /// </summary>
        /// <param name="app"></param>
        /// <param name="wrkShtInfo"></param>
        /// <param name="functionWrkShtInfo"></param>
        /// <param name="functionVisInfo"></param>
        /// <param name="functionExecOrderInfo"></param>
        /// <param name="glueLogicFunctions">list of distributed functions</param>
        private void FillFunctionsInfoFromApp(IApplication app, ref Dictionary<string, int> wrkShtInfo,
            ref Dictionary<string, string> functionWrkShtInfo, ref Dictionary<string, int> functionVisInfo,
            ref Dictionary<string, int> functionExecOrderInfo, ref List<string> glueLogicFunctions,
            ref Dictionary<string, string> functionUserDefinedNameInfo)
        {
            // Holds the map key for the current block and is reassigned for every block.
            string internalTypeName = string.Empty;

            // Every worksheet is recorded, including sheets that hold only system functions. Add
            // throws ArgumentException if two worksheets share a name.
            for (int wrkshtCount = 0; wrkshtCount < app.Worksheets.Length; wrkshtCount++)
            {
                wrkShtInfo.Add(app.Worksheets[wrkshtCount].Name, CastWorkSheetTo_v2(app.Worksheets[wrkshtCount]).WorksheetOrder);
                foreach (IFunctionBlock func in app.Worksheets[wrkshtCount].FunctionBlocks)
                {
                    // Builds the key used by all the maps. A type name that already contains a dot
                    // is used as is. Otherwise the key is Name plus "." plus the instance number,
                    // so type name "X" with instance 2 gives "X.2".
                    if (func.GetTypeDescriptor().InternalTypeName.Contains("."))
                    {
                        internalTypeName = func.GetTypeDescriptor().InternalTypeName;
                    }
                    else
                    {
                        internalTypeName = func.GetTypeDescriptor().Name + "." + func.InstanceNumber;
                    }

                    // System functions add nothing to the function maps. They are skipped after
                    // the worksheet entry above has been written.
                    if (!func.GetTypeDescriptor().IsSystemFunction)
                    {
                        // Each map is first-wins: a key that is already present, from this call or
                        // from the caller's earlier data, is never overwritten.
                        if (!functionWrkShtInfo.ContainsKey(internalTypeName))
                        {
                            functionWrkShtInfo.Add(internalTypeName, app.Worksheets[wrkshtCount].Name);
                        }

                        if (!functionVisInfo.ContainsKey(internalTypeName))
                        {
                            functionVisInfo.Add(internalTypeName, (int)func.Visibility);
                        }

                        if (!functionExecOrderInfo.ContainsKey(internalTypeName))
                        {
                            functionExecOrderInfo.Add(internalTypeName, func.ExecutionOrder);
                        }

                        // A function counts as glue logic when its POU name matches
                        // MAGIC_LOGIC_POU_NUMBER, ignoring case.
                        if (func.POU.Name.Equals(MAGIC_LOGIC_POU_NUMBER,
                            StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!glueLogicFunctions.Contains(internalTypeName))
                            {
                                glueLogicFunctions.Add(internalTypeName);
                            }
                        }

                        if (!functionUserDefinedNameInfo.ContainsKey(internalTypeName))
                        {
                            functionUserDefinedNameInfo.Add(internalTypeName, func.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads Functions related information contained in the system description tool objects and builds maps for easy access
        /// </summary>
        /// <param name="logicFileLocation"></param>
        /// <param name="wrkShtIdList"></param>
        /// <param name="wrkShtOrderList"></param>
        /// <param name="functionWrkShtInfo"></param>
        /// <param name="functionVisInfo"></param>
        /// <param name="functionExecOrderInfo"></param>
        /// <param name="glueLogicFunctions"></param>
        private void FillFunctionInfoFromFile(string logicFileLocation, ref Dictionary<string, int> wrkShtIdList, ref Dictionary<string, int> wrkShtOrderList, ref Dictionary<string, string> functionWrkShtInfo,
            ref Dictionary<string, int> functionVisInfo, ref Dictionary<string, int> functionExecOrderInfo, ref List<string> glueLogicFunctions, ref Dictionary<string, string> functionUserDefinedNameInfo)
        {
            // Reads the LOGIC element of the given XML file in the ACT namespace. The element's
            // WorkSheetInfo attribute fills the worksheet id and order maps, and each CALL child
            // fills the function maps. Any failure during loading or parsing issues an error
            // message and rethrows.
            string GUID = string.Empty;
            string fullFunctionName = string.Empty;
            int wrkShtOrder = 0;
            string wkShtName = string.Empty;
            string wrkShtOrderTemp = string.Empty;
            int currVisibility;
            int executionOrder;
            string userDefinedName = string.Empty;

            string properties = "LOGIC";
            XmlNodeList FBCallNodes = null;

            string xmlNSTactNew = ACT_NAMESPACE;
            string FBCallTagName = "CALL";
            string FBCallInternalTypeNameAttributeName = "Name";
            string FBCallNameAttributeName = "Name";
            string WorkSheetInfoAttributeName = "WorkSheetInfo";
            string FunctionVisibilityAttributeName = "Visibility";
            string FunctionExecutionOrderAttributeName = "ExecOrder";
            string FunctionIsGlueAttributeName = "IsGlue";
            string FunctionUserDefinedNameAttributeName = "UserDefinedName";
            string seperator = ".";

            // Worksheet entries in WorkSheetInfo are separated by the first token, and within an
            // entry the name and the order are separated by the second.
            string[] sepStrings = new string[] { @"$#%" };
            string[] sepStrings1 = new string[] { @"%#$" };

            XmlDocument actLogicXmlDoc = new XmlDocument();
            List<string> sectionsInFile = new List<string>();

            try
            {
                actLogicXmlDoc.Load(logicFileLocation);

                // Only the LOGIC section is processed. The list form lets the loop skip the
                // section cleanly when the file lacks it.
                sectionsInFile.Add(properties);

                foreach (string property in sectionsInFile)
                {
                    // Only the first matching LOGIC element is used, and its child nodes become
                    // the calls to scan.
                    if (actLogicXmlDoc.GetElementsByTagName(property, xmlNSTactNew) != null && actLogicXmlDoc.GetElementsByTagName(property, xmlNSTactNew).Count > 0)
                    {
                        FBCallNodes = actLogicXmlDoc.GetElementsByTagName(property, xmlNSTactNew)[0].ChildNodes;
                    }
                    else
                    {
                        continue;
                    }

                    if (FBCallNodes.Count > 0)
                    {
                        // The worksheet list sits on the LOGIC element itself, which is the parent
                        // of its first child.
                        if (FBCallNodes[0].ParentNode.Attributes[WorkSheetInfoAttributeName] != null)
                        {
                            string[] allWorkSheets = FBCallNodes[0].ParentNode.Attributes[WorkSheetInfoAttributeName].Value.Split(sepStrings, StringSplitOptions.RemoveEmptyEntries);

                            for (int wrkSheetCount = 0; wrkSheetCount < allWorkSheets.Length; wrkSheetCount++)
                            {
                                // An entry with an order part keeps that order. An entry without
                                // one takes its position in the list instead. For example, the
                                // entries A (order 3) and B (no order) give A order 3 with id 0,
                                // and B order 1 with id 1.
                                if (allWorkSheets[wrkSheetCount].Split(sepStrings1, StringSplitOptions.RemoveEmptyEntries).Length > 1)
                                {
                                    wkShtName = allWorkSheets[wrkSheetCount].Split(sepStrings1, StringSplitOptions.RemoveEmptyEntries)[0];
                                    wrkShtOrderTemp = allWorkSheets[wrkSheetCount].Split(sepStrings1, StringSplitOptions.RemoveEmptyEntries)[1];
                                }
                                else
                                {
                                    wkShtName = allWorkSheets[wrkSheetCount].Split(sepStrings1, StringSplitOptions.RemoveEmptyEntries)[0];
                                    wrkShtOrderTemp = wrkSheetCount.ToString();
                                }

                                // The first occurrence of a worksheet name wins. Int32.Parse
                                // throws FormatException on a non-numeric order, and the catch
                                // below reports and rethrows it.
                                if (!wrkShtIdList.ContainsKey(wkShtName))
                                {
                                    wrkShtIdList.Add(wkShtName, wrkSheetCount);
                                    wrkShtOrderList.Add(wkShtName, Int32.Parse(wrkShtOrderTemp));
                                }
                            }
                        }
                    }

                    foreach (XmlNode childNode in FBCallNodes)
                    {
                        // Only CALL elements are read, matched on local name without regard to
                        // case. Text nodes or other children under LOGIC are ignored.
                        if (String.Compare(childNode.LocalName, FBCallTagName, StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            // A CALL without a Name attribute causes a NullReferenceException
                            // here, which ends the whole read through the catch block.
                            fullFunctionName = childNode.Attributes[FBCallInternalTypeNameAttributeName].Value;

                            if (!fullFunctionName.Contains(seperator))
                            {
                                fullFunctionName = childNode.Attributes[FBCallNameAttributeName].Value;
                            }

                            if (childNode.Attributes[WorkSheetInfoAttributeName] != null)
                            {
                                if (!functionWrkShtInfo.ContainsKey(fullFunctionName))
                                {
                                    wkShtName = childNode.Attributes[WorkSheetInfoAttributeName].Value;

                                    if (!functionWrkShtInfo.ContainsKey(fullFunctionName))
                                    {
                                        functionWrkShtInfo.Add(fullFunctionName, wkShtName);
                                    }
                                }
                            }

                            if (childNode.Attributes[FunctionVisibilityAttributeName] != null)
                            {
                                // A visibility that does not parse as an integer is silently
                                // dropped rather than stored as zero. Execution order below
                                // follows the same rule.
                                if (Int32.TryParse(childNode.Attributes[FunctionVisibilityAttributeName].Value, out currVisibility))
                                {
                                    if (!functionVisInfo.ContainsKey(fullFunctionName))
                                    {
                                        functionVisInfo.Add(fullFunctionName, currVisibility);
                                    }
                                }
                            }

                            if (childNode.Attributes[FunctionExecutionOrderAttributeName] != null)
                            {
                                if (Int32.TryParse(childNode.Attributes[FunctionExecutionOrderAttributeName].Value, out executionOrder))
                                {
                                    if (!functionExecOrderInfo.ContainsKey(fullFunctionName))
                                    {
                                        functionExecOrderInfo.Add(fullFunctionName, executionOrder);
                                    }
                                }
                            }

                            if (childNode.Attributes[FunctionIsGlueAttributeName] != null)
                            {
                                // The function is glue only if IsGlue equals "True" ignoring case.
                                // Any other value, including a missing attribute, leaves it out of
                                // the list.
                                if (Boolean.TrueString.Equals(
                                    childNode.Attributes[FunctionIsGlueAttributeName].Value,
                                    StringComparison.InvariantCultureIgnoreCase))
                                {
                                    if (!glueLogicFunctions.Contains(fullFunctionName))
                                    {
                                        glueLogicFunctions.Add(fullFunctionName);
                                    }
                                }
                            }

                            if (childNode.Attributes[FunctionUserDefinedNameAttributeName] != null)
                            {
                                if (!functionUserDefinedNameInfo.ContainsKey(fullFunctionName))
                                {
                                    userDefinedName = childNode.Attributes[FunctionUserDefinedNameAttributeName].Value;
                                    functionUserDefinedNameInfo.Add(fullFunctionName, userDefinedName);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // Issues an error-category message, then rethrows the original exception so the
                // caller still sees the failure.
                new PCMToolMessage(Dyn_ConPackUtilities.ErrorInFetchingFunctionDetails, Category.Error);
                throw;
            }
        }
        #endregion

        #endregion

        #region Public methods

        /// <summary>
        /// Gets the ACT layout file path of the given navigator structure object
        /// </summary>
        /// <param name="nso"></param>
        /// <returns></returns>
        public static string GetACTLayoutFilePath(IPCMNavigatorStructureObject nso)
        {
            // Returns an empty string when resolving the attachment definition file fails. Callers
            // must treat "" as "no layout path".
            string actLayoutPath = "";
            try
            {
                string adFileDirectory = GetADFileDirectory(nso);
                string adfileName = Path.GetFileName(GetADFilePath(nso));
                // .ad stands for Attachment definition. However hard coded.
                actLayoutPath = Path.Combine(adFileDirectory, Path.GetFileNameWithoutExtension(adfileName) + "_layout.xml");
            }
            catch (Exception e)
            {
                // Only a diagnostic message is issued. The exception is not rethrown.
                new PCMToolMessage(String.Format("Failure to get ACT layout file path. Message : {0}", e.Message), Category.Diagnostic);
            }

            return actLayoutPath;
        }

        /// <summary>
        /// Gets the target signals for a given signal
        /// </summary>
        /// <param name="sig"></param>
        /// <param name="targets"></param>
        /// <param name="cond"></param>
        /// <param name="negation"></param>
        /// <param name="conditionList"></param>
        /// <param name="fullPath"></param>
        /// <param name="conversionFunctions"></param>
        public void ResolveTargetSignal(ISignal sig, ref List<IConnectableObject> targets, ref string cond,
            ref bool negation, ref Dictionary<IConnectableObject, List<string>> conditionList, ref List<ISignal> fullPath, ref List<string> conversionFunctions)
        {
            // Recursively follows a signal forward to its end points. A signal on a Default-type
            // block that is not a conversion function is itself an end point. Any other block is
            // treated as a gate, and the walk continues through its connected outputs. Targets may
            // collect the same object more than once; conditionList gathers every condition it was
            // reached with.
            string fullFNBName = "";
            fullFNBName = sig.GetTypeDescriptor().InternalTypeName;
            string[] array;
            char[] delimiter = new char[] { '.' };
            array = fullFNBName.Split(delimiter);
            // Conversion functions are listed by InternalTypeName. Even when their logic type is
            // Default, they are walked through rather than treated as end points.
            if (sig.FBlock.GetTypeDescriptor().LogicType == LogicType.Default
                && !conversionFunctions.Contains(sig.FBlock.GetTypeDescriptor().InternalTypeName))
            {
                targets.Add(sig);
                // The pending negation is applied once as a "!" prefix. For example, cond "X" with
                // negation true becomes "!X", while "!X" is left unchanged.
                if (negation && !cond.StartsWith("!"))
                    cond = "!" + cond;

                // Each end point keeps a list of conditions, one entry per path by which it was
                // reached.
                if (conditionList.ContainsKey(sig))
                    conditionList[sig].Add(cond);
                else
                {
                    conditionList.Add(sig, new List<string>());
                    conditionList[sig].Add(cond);
                }
            }
            else
            {
                // The walk goes on through the connected outputs of the gate's block to the signals
                // they feed; unconnected outputs and null target lists are skipped. Each branch
                // starts from the condition and negation the gate was reached with.
                string gateCond = cond;
                bool gateNegation = negation;
                foreach (ISignal sigTemp in sig.FBlock.GetSignals(Direction.Output))
                {
                    if (sigTemp.IsConnected())
                    {
                        if (sigTemp.GetTargetObjects() == null)
                        {
                            continue;
                        }
                        foreach (IConnectableObject tgtObj in sigTemp.GetTargetObjects())
                        {
                            cond = gateCond;
                            negation = gateNegation;
                            // The target's kind is chosen by comparing its runtime class name with
                            // "Signal", ignoring case. Anything else is handled as a channel end
                            // point.
                            if (String.Compare(tgtObj.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                // A NOT block flips the negation carried forward. Any other
                                // non-default gate replaces the condition with its LogicType name
                                // in upper case, so a NOT on the way to an OR gate yields "!OR" at
                                // the end point.
                                if (((ISignal)tgtObj).FBlock.GetTypeDescriptor().LogicType == LogicType.NOT)
                                    negation = !negation;
                                else if (((ISignal)tgtObj).FBlock.GetTypeDescriptor().LogicType != LogicType.Default)
                                    cond = ((ISignal)tgtObj).FBlock.GetTypeDescriptor().LogicType.ToString().
                                        ToUpperInvariant();

                                // The check is on the current signal's block, not the target's.
                                // Leaving a conversion function makes its internal type name the
                                // condition, overriding the gate name set just above.
                                if (conversionFunctions.Contains(sig.FBlock.GetTypeDescriptor().InternalTypeName))
                                    cond = sig.FBlock.GetTypeDescriptor().InternalTypeName;

                                // fullPath is shared across the whole recursion and entries are
                                // never removed. Any signal reached a second time, by whatever
                                // route, is reported as circular and not walked again.
                                if (!fullPath.Contains((ISignal)tgtObj))
                                {
                                    fullPath.Add((ISignal)tgtObj);
                                    ResolveTargetSignal((ISignal)tgtObj, ref targets, ref cond, ref negation, ref conditionList, ref fullPath, ref conversionFunctions);
                                }
                                else
                                {
                                    new PCMToolMessage("Circular dependency!!! " + ((ISignal)tgtObj).FBlock.Name, Category.Diagnostic);
                                }
                            }
                            else
                                ResolveTargetChannel((IChannel)tgtObj, ref targets, ref cond, ref negation, ref conditionList);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the target channels for a given signal
        /// </summary>
        /// <param name="sig"></param>
        /// <param name="targets"></param>
        /// <param name="cond"></param>
        /// <param name="negation"></param>
        /// <param name="conditionList"></param>
        private void ResolveTargetChannel(IChannel sig, ref List<IConnectableObject> targets, ref string cond, ref bool negation, ref Dictionary<IConnectableObject, List<string>> conditionList)
        {
            // Channels are always end points. The condition is recorded the same way as for an
            // end-point signal in ResolveTargetSignal, including the single "!" prefix when
            // negation is set.
            string fullFNBName = "";
            fullFNBName = sig.GetTypeDescriptor().InternalTypeName;
            string[] array;
            char[] delimiter = new char[] { '.' };
            array = fullFNBName.Split(delimiter);
            targets.Add(sig);
            if (negation && !cond.StartsWith("!"))
                cond = "!" + cond;
            if (conditionList.ContainsKey(sig))
                conditionList[sig].Add(cond);
            else
            {
                conditionList.Add(sig, new List<string>());
                conditionList[sig].Add(cond);
            }
        }

        /// <summary>
        /// Gets the direct source signal for a given signal
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="sources"></param>
        /// <param name="finalConnections"></param>
        private void FindSourceConnection(IConnectableObject conn, ref List<IConnectableObject> sources, Dictionary<IConnectableObject, List<IConnectableObject>> finalConnections)
        {
            // Scans every connection list for conn. finalConnections maps each source object to
            // the objects it feeds.
            foreach (IConnectableObject key in finalConnections.Keys)
            {
                foreach (IConnectableObject conAbj in finalConnections[key])
                {
                    if (conAbj == conn)
                    {
                        if (String.Compare(key.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            // A source signal on a Default-type block is the answer. It is added,
                            // and the search returns at once without scanning the remaining keys.
                            if (((ISignal)key).FBlock.GetTypeDescriptor().LogicType == LogicType.Default)
                            {
                                sources.Add(key);
                                return;
                            }

                            // When the source is a gate's signal, the search recurses once for
                            // each output signal of that gate's block.
                            foreach (ISignal sigTemp in ((ISignal)key).FBlock.GetSignals(Direction.Output))
                            {
                                FindSourceConnection(sigTemp, ref sources, finalConnections);
                            }
                        }
                        else
                        {
                            // A non-signal source, such as a channel, is added and the scan
                            // continues, so several such sources can be collected.
                            sources.Add(key);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets all unique FBs from a given app
        /// </summary>
        /// <param name="app"></param>
        /// <param name="newFBs"></param>
        /// <param name="conversionFunctions"></param>
        /// <returns></returns>
        private Dictionary<string, IFunctionBlock> GetFBsFromApplication(IApplication app, ref Dictionary<string, IFunctionBlock> newFBs, List<string> conversionFunctions)
        {
            // Visits every function block of every POU in every task. Each block is stored once
            // under a key chosen by its kind, and the same dictionary that was passed in is
            // returned.
            foreach (ITask tsk in app.Tasks)
            {
                foreach (IProgramOrganizationalUnit POUObj in tsk.POUs)
                {
                    foreach (IFunctionBlock FBObj in POUObj.FunctionBlocks)
                    {
                        // Gate blocks and conversion functions are keyed by internal type name
                        // plus "." plus instance number.
                        if ((FBObj.GetTypeDescriptor().LogicType != LogicType.Default
                            || conversionFunctions.Contains(FBObj.GetTypeDescriptor().InternalTypeName))
                            && !newFBs.ContainsKey(FBObj.GetTypeDescriptor().InternalTypeName + "." + FBObj.InstanceNumber))
                        {
                            newFBs.Add(FBObj.GetTypeDescriptor().InternalTypeName + "." + FBObj.InstanceNumber, FBObj);
                        }
                        else if (!newFBs.ContainsKey(FBObj.GetTypeDescriptor().InternalTypeName) &&
                            FBObj.GetTypeDescriptor().LogicType == LogicType.Default)
                        {
                            // System functions are keyed by internal type name plus "_" plus
                            // category name. A second block with that key goes to
                            // AddMultipleFunctionInstances.
                            if (FBObj.GetTypeDescriptor().IsSystemFunction)
                            {
                                if (!newFBs.ContainsKey(FBObj.GetTypeDescriptor().InternalTypeName + "_" + FBObj.GetTypeDescriptor().CategoryName))
                                    newFBs.Add(FBObj.GetTypeDescriptor().InternalTypeName + "_" + FBObj.GetTypeDescriptor().CategoryName, FBObj);
                                else
                                    AddMultipleFunctionInstances(ref newFBs, FBObj);
                            }
                            else
                            {
                                // The first non-system Default block of a type is stored under the
                                // bare internal type name.
                                newFBs.Add(FBObj.GetTypeDescriptor().InternalTypeName, FBObj);
                            }
                        }
                        else
                        {
                            // Later blocks of a type whose bare key is taken use the dotted
                            // instance key. For example, a first block of type T is stored as "T",
                            // and a later instance 2 as "T.2".
                            if (!newFBs.ContainsKey(FBObj.GetTypeDescriptor().InternalTypeName + "." + FBObj.InstanceNumber))
                                newFBs.Add(FBObj.GetTypeDescriptor().InternalTypeName + "." + FBObj.InstanceNumber, FBObj);
                            else
                                AddMultipleFunctionInstances(ref newFBs, FBObj);
                        }
                    }
                }
            }

            return newFBs;
        }
        #endregion

        #region Added during ADIT demo
        /// <summary>
        /// Generates tACT logic for srcApp and the IED's hardware, merges it into the existing
        /// targetFile, and saves the result over that file. It returns true on success and false
        /// after any failure, which is reported as a diagnostic message. The target file must
        /// already exist as loadable XML.
        /// </summary>
        public bool WriteAppToFileAsLogics(IPCMNavigatorStructureObject nso, IIED currentIED, IApplication srcApp, string typeDataFile, string targetFile)
        {
            Dictionary<string, int> currWorksheetIds = new Dictionary<string, int>(); //these are already set from the .t file if we're doing a read 
            List<string> IncStandardFunctions = new List<string>();
            List<ACTCall> currActCalls = new List<ACTCall>();
            Dictionary<string, ACTCall> fbActCallDict = new Dictionary<string, ACTCall>();
            List<OP> extraOPs = new List<OP>();
            Dictionary<string, IFunctionBlock> fbDict = new Dictionary<string, IFunctionBlock>();
            Dictionary<string, IHardwareModule> currHardwares = new Dictionary<string, IHardwareModule>();
            Dictionary<string, string> sourceSignalMap = new Dictionary<string, string>();
            // Must be set before FetchWorkSheetsInfoFromApp runs, because that method reads it to
            // choose the worksheet ordering.
            _kernelVersion = nso.Kernel.PCMFrameVersion;
            XmlNodeList nodesList = null;  // nodes for the function(fd) defined in the task section
            Dictionary<double, Dictionary<string, List<string>>> taskBasedFBs = new Dictionary<double, Dictionary<string, List<string>>>(); // execution order based fbs
            Dictionary<string, string> fbTaskMapping = new Dictionary<string, string>(); // helper to give the taskname during V1 to V2 conversion 
            string exceptionMessage = string.Empty;

            List<string> conversionFunctions;
            XmlDocument actTypeXmlDoc;
            XmlDocument actLogicXmlDoc;
            ACTCall actCall;
            bool isAnyOpsAvailable;
            try
            {
                conversionFunctions = GetConversionFunctions(typeDataFile);
                // Selects the tACT FB definitions held in the IED's Private element of type tACT
                // in the type data file. These definitions give the task and execution-order
                // mapping used when building calls.
                nodesList = XMLHandler.GetXPathNodes(typeDataFile, "/local:SCL/local:IED/local:Private[@type = 'tACT']/tACT:FB");

                taskBasedFBs = GetTaskFDMapping(nso, nodesList, ref fbTaskMapping);

                currHardwares = GetHWsFromHousing(currentIED.Housing);
                // One call is built per hardware module, keyed by the module's key. Add throws if
                // two calls would share a key.
                foreach (KeyValuePair<string, IHardwareModule> entry in currHardwares)
                {
                    actCall = GetACTCallFromHW(entry.Value, taskBasedFBs);
                    fbActCallDict.Add(entry.Key, actCall);
                }

                fbDict = GetNonSystemFBsFromApplication(srcApp);

                foreach (KeyValuePair<string, IFunctionBlock> entry in fbDict)
                {
                    actCall = GetACTCallFromFB(entry.Value, taskBasedFBs);
                    // A function block whose call has the same internal name as a hardware call
                    // takes over that call's operations and execution order. The hardware entry is
                    // then removed, so the pair is written only once.
                    if (fbActCallDict.ContainsKey(actCall.InternalName))
                    {
                        actCall.OPs.AddRange(fbActCallDict[actCall.InternalName].OPs);
                        actCall.ExecOrder = fbActCallDict[actCall.InternalName].ExecOrder;
                        fbActCallDict.Remove(actCall.InternalName);
                    }
                    currActCalls.Add(actCall);
                }
                // Hardware calls with no matching function block are appended after the merged
                // ones, and the whole list is then ordered by ExecOrder.
                currActCalls.AddRange(fbActCallDict.Values);
                currActCalls.Sort(ACTCall.CompareExecOrder);

                // Records whether any call carries operations. The result is stored in the shared
                // isOperationsExist field before the logic is written.
                isAnyOpsAvailable = currActCalls.Where(funcCall => funcCall.OPs.Count > 0).Any();

                currWorksheetIds = FetchWorkSheetsInfoFromApp(srcApp);

                // Read the existing .t file
                actTypeXmlDoc = new XmlDocument();
                actTypeXmlDoc.Load(targetFile);

                actLogicXmlDoc = new XmlDocument();
                // Collects the distinct names of function blocks and hardware modules. These
                // decide which tACT FB definitions are copied into the logic document.
                foreach (string funcName in fbDict.Keys)
                {
                    if (!IncStandardFunctions.Contains(funcName))
                        IncStandardFunctions.Add(funcName);
                }
                foreach (string hwName in currHardwares.Keys)
                {
                    if (!IncStandardFunctions.Contains(hwName))
                        IncStandardFunctions.Add(hwName);
                }

                if (isAnyOpsAvailable)
                {
                    isOperationsExist = true;
                }
                else
                {
                    isOperationsExist = false;
                }

                AddtACTFBs(ref actLogicXmlDoc, IncStandardFunctions, typeDataFile);
                // The two mapping properties are created on the navigator object only when absent.
                // iedNso is assigned only when at least one of them is created.
                if (!nso.Dso.HasProperty("sourceSignalMapping"))
                {
                    PropertySpec pDesc;

                    pDesc = new PropertySpec("sourceSignalMapping",
                        typeof(Dictionary<string, string>));
                    nso.Dso.CreatePropertySpec(pDesc);
                    iedNso = nso;
                }
                if (!nso.Dso.HasProperty("targetSignalMapping"))
                {
                    PropertySpec pDesc;

                    pDesc = new PropertySpec("targetSignalMapping",
                        typeof(Dictionary<string, string>));

                    nso.Dso.CreatePropertySpec(pDesc);
                    iedNso = nso;
                }

                AddtACTLogics(nso, ref actLogicXmlDoc, currActCalls, extraOPs, currWorksheetIds, fbTaskMapping);

                // The generated logic document is merged into the loaded device file, and the save
                // below overwrites targetFile.
                AttachTACTToDeviceFile(ref actTypeXmlDoc, actLogicXmlDoc);

                try
                {
                    actTypeXmlDoc.Save(targetFile);
                }
                catch (Exception ex)
                {
                    // A save failure issues a user message and a diagnostic, then is rethrown. The
                    // outer catch turns it into a false return.
                    new PCMToolMessage(localizationResourceManager.GetString("saveFailed"), Category.User);
                    new PCMToolMessage("Saving target file failed. " + ex.Message, Category.Diagnostic);
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Exception when writing from DS to IED. " + ex.Message, Category.Diagnostic);
                return false;
            }
            return true;


        }

        #endregion
        #region Private functions

        /// <summary>
        /// Maps each worksheet name to its order. On older kernels the order is the sheet's index;
        /// otherwise it is the worksheet's own WorksheetOrder. Duplicate names throw
        /// ArgumentException.
        /// </summary>
        private Dictionary<string, int> FetchWorkSheetsInfoFromApp(IApplication app)
        {
            Dictionary<string, int> wrkShtInfo = new Dictionary<string, int>();
            for (int wrkshtCount = 0; wrkshtCount < app.Worksheets.Length; wrkshtCount++)
            {
                // Both parts must be within the limits, so 2.7 uses the index while 2.8 uses
                // WorksheetOrder.
                if (_kernelVersion.Major <= 2 && _kernelVersion.Minor <= 7) // Older kernels: the sheet position is used as the worksheet order.
                {
                    wrkShtInfo.Add(app.Worksheets[wrkshtCount].Name, wrkshtCount);
                }
                else
                {
                    wrkShtInfo_Add(ref wrkShtInfo, ref app, wrkshtCount);
                }
            }
            return wrkShtInfo;
        }

        private void wrkShtInfo_Add(ref Dictionary<string, int> wrkShtInfo, ref IApplication app, int index)
        {
            // Requires the worksheet to implement IWorksheet_v2, since the cast throws otherwise.
            wrkShtInfo.Add(app.Worksheets[index].Name, CastWorkSheetTo_v2(app.Worksheets[index]).WorksheetOrder);
        }
        #endregion
    }
}
