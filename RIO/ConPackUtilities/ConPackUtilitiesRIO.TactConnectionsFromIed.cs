using System;
using System.Collections.Generic;
using System.Linq;

using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.ObjectTypes.RIO.PropertyDefinitions;
namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {
        #region Methods
        /// <summary>
        /// Keys of links are source link names and values are their target link names; oldFBs and
        /// oldHWs are keyed by the two-part block or module name. conversionFunctions lists block
        /// type names matched like logic blocks. The method returns true once every link has been
        /// processed, and any exception while handling one link aborts the whole run.
        /// </summary>
        private bool CreateConnectionsWithTACT(Dictionary<string, List<string>> links, Dictionary<string, IFunctionBlock> oldFBs, Dictionary<string, IHardwareModule> oldHWs, List<string> conversionFunctions, List<ExtRefObject> gooseExtRefs, List<string> gooseReceiveBlocks)
        {

            List<string> FBs = new List<string>();
            List<string> reportedSources = new List<string>();
            List<string> reportedTargets = new List<string>();
            List<string> ReportedLinks = new List<string>();
            // connectionMapping maps each resolved source object to its targets in link order and
            // is the map handed to MakeConnections; repeated links add the same target more than
            // once.
            Dictionary<IConnectableObject, List<IConnectableObject>> connectionMapping = new Dictionary<IConnectableObject, List<IConnectableObject>>();
            Dictionary<IConnectableObject, List<IConnectableObject>> connectionMapping2 = new Dictionary<IConnectableObject, List<IConnectableObject>>();
            // logicConnections is keyed by target link name, then by source name, and holds the
            // logical condition for that pair; the first condition recorded for a pair is kept.
            Dictionary<string, Dictionary<string, string>> logicConnections = new Dictionary<string, Dictionary<string, string>>();
            // Caches GooseConnectable objects keyed by "IEDName.signalName", so every ext ref from
            // the same IED signal reuses one object and therefore one connectionMapping key.
            Dictionary<string, IConnectableObject> GooseConnectables = new Dictionary<string, IConnectableObject>();
            // fbSourceName and connectionSource are set per source link, while the target names
            // and both resolved ends are set per target inside the inner loop.
            string fbSourceName = "";
            string fbTargetName = "";
            string connectionSource = "";
            string connectionTarget = "";
            IConnectableObject source = null;
            IConnectableObject target = null;
            bool connectionFound = false;
            char[] splitterObjectPath = new char[] { '.' };

            foreach (string link in links.Keys)
            {
                try
                {
                    // The block or module name is the first two dotted parts; for example,
                    // "FB.3.IStart" gives "FB.3". A link with fewer than two parts makes
                    // string.Join throw, and the catch below wraps that exception.
                    fbSourceName = string.Join(".", link.Split(splitterObjectPath), 0, 2);
                    connectionSource = link;
                    string streamLined_sourceName = GetStreamLined_IedActSignalName(link);
                    foreach (string linkTarget in links[link])
                    {

                        fbTargetName = string.Join(".", linkTarget.Split(splitterObjectPath), 0, 2);
                        connectionTarget = linkTarget;
                        string streamLined_targetName = GetStreamLined_IedActSignalName(linkTarget);
                        if (!FBs.Contains(fbSourceName)) FBs.Add(fbSourceName);
                        if (!FBs.Contains(fbTargetName)) FBs.Add(fbTargetName);
                        // Reset for every target so that an end resolved for an earlier target is
                        // never reused.
                        connectionFound = false;
                        source = null;
                        target = null;

                        //Find the source, can be either Input or Output
                        if (oldFBs.ContainsKey(fbSourceName))
                        {
                            // A source is looked up among the block's OUTPUT signals, while a
                            // target is looked up among INPUT signals.
                            foreach (ISignal signal in oldFBs[fbSourceName].GetSignals(Direction.OUTPUT))
                            {
                                // Logic blocks (LogicType other than NONE) and conversion function
                                // blocks compare "type.instance.signal" with the streamlined link.
                                // Other blocks compare the signal's own internal type name with
                                // the full raw link. There is no break, so when several signals
                                // match, the last one wins.
                                if (signal.FBlock.GetTypeDescriptor().LogicType != LogicType.NONE || conversionFunctions.Contains(signal.FBlock.GetTypeDescriptor().InternalTypeName))
                                {
                                    // Signals with an empty internal type name are skipped in
                                    // every lookup.
                                    if (!string.IsNullOrEmpty(signal.GetTypeDescriptor().InternalTypeName))
                                    {
                                        string tempInternalTypeName = signal.GetTypeDescriptor().InternalTypeName;
                                        if (string.Compare(signal.FBlock.GetTypeDescriptor().InternalTypeName + "." + signal.FBlock.InstanceNumber + "." + tempInternalTypeName, streamLined_sourceName, StringComparison.InvariantCultureIgnoreCase) == 0)
                                        {
                                            source = signal;
                                        }
                                    }

                                }
                                else if (!string.IsNullOrEmpty(signal.GetTypeDescriptor().InternalTypeName))
                                {
                                    // A plain signal must equal the entire link string, not just
                                    // its last part.
                                    if (string.Compare(signal.GetTypeDescriptor().InternalTypeName, connectionSource, StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {
                                        source = signal;
                                    }
                                }
                            }
                        }
                        // The same two matching modes apply on the target side, against the
                        // streamlined target name or the raw target link.
                        if (oldFBs.ContainsKey(fbTargetName))
                        {
                            foreach (ISignal signal in oldFBs[fbTargetName].GetSignals(Direction.INPUT))
                            {
                                if (signal.FBlock.GetTypeDescriptor().LogicType != LogicType.NONE || conversionFunctions.Contains(signal.FBlock.GetTypeDescriptor().InternalTypeName))
                                {
                                    if (!string.IsNullOrEmpty(signal.GetTypeDescriptor().InternalTypeName))
                                    {
                                        string tempInternalTypeName = signal.GetTypeDescriptor().InternalTypeName;
                                        if (string.Compare(signal.FBlock.GetTypeDescriptor().InternalTypeName + "." + signal.FBlock.InstanceNumber + "." + tempInternalTypeName, streamLined_targetName, StringComparison.InvariantCultureIgnoreCase) == 0)
                                        {
                                            target = signal;
                                        }
                                    }

                                }
                                else if (!string.IsNullOrEmpty(signal.GetTypeDescriptor().InternalTypeName))
                                {
                                    if (string.Compare(signal.GetTypeDescriptor().InternalTypeName, connectionTarget, StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {
                                        target = signal;
                                    }
                                }
                            }
                        }
                        // Because this runs after the block search, a hardware output channel
                        // matching the raw link replaces any signal already chosen as source.
                        if (oldHWs.ContainsKey(fbSourceName))
                        {
                            foreach (IChannel channel in oldHWs[fbSourceName].GetChannels(Direction.OUTPUT))
                            {
                                if (!string.IsNullOrEmpty(channel.GetTypeDescriptor().InternalTypeName))
                                {
                                    if (string.Compare(channel.GetTypeDescriptor().InternalTypeName, connectionSource, StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {
                                        source = channel;
                                    }
                                }
                            }
                        }
                        if (oldHWs.ContainsKey(fbTargetName))
                        {
                            // Input channels are searched only when an end is still missing or
                            // when the source is a Signal. This lets a hardware input replace a
                            // block input as target when the source is a signal.
                            if (source == null || target == null || String.Compare(source.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                // Input channel names are compared with the raw target link, and a
                                // match overrides a target found among block inputs.
                                foreach (IChannel channel in oldHWs[fbTargetName].GetChannels(Direction.INPUT))
                                {
                                    if (!string.IsNullOrEmpty(channel.GetTypeDescriptor().InternalTypeName))
                                    {
                                        if (string.Compare(channel.GetTypeDescriptor().InternalTypeName, connectionTarget, StringComparison.InvariantCultureIgnoreCase) == 0)
                                        {
                                            target = channel;
                                        }
                                    }
                                }
                            }
                        }
                        // This fallback runs only when the source name is neither a known block
                        // nor a known module. If the name is known but nothing in it matched,
                        // source stays null. Unlike the named lookups, the first match here stops
                        // the search.
                        if (source == null)
                        {
                            if (!oldFBs.ContainsKey(fbSourceName) && !oldHWs.ContainsKey(fbSourceName))
                            {
                                // Blocks are visited in the dictionary's enumeration order, and
                                // the first block with a matching output is used.
                                foreach (IFunctionBlock fb in oldFBs.Values)
                                {

                                    foreach (ISignal signal in fb.GetSignals(Direction.OUTPUT))
                                    {
                                        // In the fallback, each block's own type decides the
                                        // matching mode, as in the named lookup above.
                                        if (fb.GetTypeDescriptor().LogicType != LogicType.NONE || conversionFunctions.Contains(fb.GetTypeDescriptor().InternalTypeName))
                                        {
                                            if (!string.IsNullOrEmpty(signal.GetTypeDescriptor().InternalTypeName))
                                            {
                                                string tempInternalTypeName = signal.GetTypeDescriptor().InternalTypeName;
                                                if (string.Compare(fb.GetTypeDescriptor().InternalTypeName + "." + fb.InstanceNumber + "." + tempInternalTypeName, streamLined_sourceName, StringComparison.InvariantCultureIgnoreCase) == 0)
                                                {
                                                    source = signal;
                                                    connectionFound = true;
                                                    break;
                                                }
                                            }

                                        }
                                        else if (!string.IsNullOrEmpty(signal.GetTypeDescriptor().InternalTypeName))
                                        {
                                            if (string.Compare(signal.GetTypeDescriptor().InternalTypeName, connectionSource, StringComparison.InvariantCultureIgnoreCase) == 0)
                                            {
                                                source = signal;
                                                connectionFound = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (connectionFound)
                                    {
                                        break;
                                    }
                                }
                                // Module output channels are searched only when no block output
                                // matched.
                                if (!connectionFound)
                                {
                                    if (source == null || target == null || String.Compare(target.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {
                                        foreach (IHardwareModule hw in oldHWs.Values)
                                        {
                                            foreach (IChannel channel in hw.GetChannels(Direction.OUTPUT))
                                            {
                                                if (!string.IsNullOrEmpty(channel.GetTypeDescriptor().InternalTypeName))
                                                {
                                                    if (string.Compare(channel.GetTypeDescriptor().InternalTypeName, connectionSource, StringComparison.InvariantCultureIgnoreCase) == 0)
                                                    {
                                                        source = channel;
                                                        connectionFound = true;
                                                        break;
                                                    }
                                                }
                                            }
                                            if (connectionFound)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Mirrors the source fallback for the target, searching block inputs and
                        // then module input channels. connectionFound is cleared here because the
                        // source fallback may have set it.
                        if (target == null)
                        {
                            connectionFound = false;
                            if (!oldFBs.ContainsKey(fbTargetName) && !oldHWs.ContainsKey(fbTargetName))
                            {
                                if (!oldFBs.ContainsKey(fbTargetName) && !oldHWs.ContainsKey(fbTargetName))
                                {
                                    foreach (IFunctionBlock fb in oldFBs.Values)
                                    {

                                        foreach (ISignal signal in fb.GetSignals(Direction.INPUT))
                                        {
                                            if (fb.GetTypeDescriptor().LogicType != LogicType.NONE || conversionFunctions.Contains(fb.GetTypeDescriptor().InternalTypeName))
                                            {
                                                if (!string.IsNullOrEmpty(signal.GetTypeDescriptor().InternalTypeName))
                                                {
                                                    string tempInternalTypeName = signal.GetTypeDescriptor().InternalTypeName;
                                                    if (string.Compare(fb.GetTypeDescriptor().InternalTypeName + "." + fb.InstanceNumber + "." + tempInternalTypeName, streamLined_targetName, StringComparison.InvariantCultureIgnoreCase) == 0)
                                                    {
                                                        target = signal;
                                                        connectionFound = true;
                                                        break;
                                                    }
                                                }

                                            }
                                            else if (!string.IsNullOrEmpty(signal.GetTypeDescriptor().InternalTypeName))
                                            {
                                                if (string.Compare(signal.GetTypeDescriptor().InternalTypeName, connectionTarget, StringComparison.InvariantCultureIgnoreCase) == 0)
                                                {
                                                    target = signal;
                                                    connectionFound = true;
                                                    break;
                                                }
                                            }
                                        }
                                        if (connectionFound)
                                        {
                                            break;
                                        }
                                    }
                                    if (!connectionFound)
                                    {
                                        if (source == null || target == null || String.Compare(source.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)
                                        {
                                            foreach (IHardwareModule hw in oldHWs.Values)
                                            {
                                                foreach (IChannel channel in hw.GetChannels(Direction.INPUT))
                                                {
                                                    if (!string.IsNullOrEmpty(channel.GetTypeDescriptor().InternalTypeName))
                                                    {
                                                        if (string.Compare(channel.GetTypeDescriptor().InternalTypeName, connectionTarget, StringComparison.InvariantCultureIgnoreCase) == 0)
                                                        {
                                                            target = channel;
                                                            connectionFound = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                                if (connectionFound)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Both ends resolved: the pair is recorded in the mapping, and the source
                        // is registered under the target with the condition "OR".
                        if (source != null && target != null)
                        {
                            // Nothing here removes duplicates, so a repeated link adds a repeated
                            // entry to the target list.
                            if (connectionMapping.ContainsKey(source))
                                connectionMapping[source].Add(target);
                            else
                            {
                                connectionMapping.Add(source, new List<IConnectableObject>());
                                connectionMapping[source].Add(target);
                            }
                            //If destination was not sourced by logic function we need to add and, or and other conditions
                            if (logicConnections.ContainsKey(connectionTarget))
                            {
                                // An existing condition for the same source and target pair is
                                // left unchanged.
                                if (!logicConnections[connectionTarget].ContainsKey(connectionSource))
                                {
                                    logicConnections[connectionTarget].Add(connectionSource, "OR");
                                }
                            }
                            else
                            {
                                // A new target gets its own condition table, with this source as
                                // its first entry.
                                logicConnections.Add(connectionTarget, new Dictionary<string, string>());
                                logicConnections[connectionTarget] = new Dictionary<string, string>();
                                logicConnections[connectionTarget].Add(connectionSource, "OR");
                            }
                            ReportedLinks.Add(connectionTarget);
                        }
                        else if (target != null)
                        {
                            //else, Check for Goose connection
                            List<ExtRefObject> extRefsOfInterest = gooseExtRefs.FindAll(eo => connectionTarget == GetStreamLined_IedActSignalName(eo.TargetSignal.GetSignalName()));
                            foreach (ExtRefObject eo in extRefsOfInterest)
                            {
                                // connectionSource is overwritten with the GOOSE signal name,
                                // which becomes this target's source key in logicConnections.
                                connectionSource = eo.SourceSignal.GetSignalName();
                                GooseConnectable gooseConnectable = new GooseConnectable(connectionSource, eo.SourceSignal.IEDName);
                                // Reusing the cached object makes every target fed by one IED
                                // signal share a single connectionMapping key.
                                if (GooseConnectables.ContainsKey(eo.SourceSignal.IEDName + "." + connectionSource))
                                {
                                    gooseConnectable = (GooseConnectable)GooseConnectables[eo.SourceSignal.IEDName + "." + connectionSource];
                                }
                                else
                                {
                                    GooseConnectables.Add(eo.SourceSignal.IEDName + "." + connectionSource, gooseConnectable);
                                }
                                // Each matching ext ref adds the target again under its GOOSE
                                // source.
                                if (connectionMapping.ContainsKey(gooseConnectable))
                                    connectionMapping[gooseConnectable].Add(target);
                                else
                                {
                                    connectionMapping.Add(gooseConnectable, new List<IConnectableObject>());
                                    connectionMapping[gooseConnectable].Add(target);
                                }
                                // The condition comes from the ext ref's target signal, not the
                                // fixed "OR" used for local pairs.
                                if (logicConnections.ContainsKey(connectionTarget))
                                {
                                    if (!logicConnections[connectionTarget].ContainsKey(connectionSource))
                                    {
                                        logicConnections[connectionTarget].Add(connectionSource, eo.TargetSignal.LogicalCondition);
                                    }
                                }
                                else
                                {
                                    logicConnections.Add(connectionTarget, new Dictionary<string, string>());
                                    logicConnections[connectionTarget] = new Dictionary<string, string>();
                                    logicConnections[connectionTarget].Add(connectionSource, eo.TargetSignal.LogicalCondition);
                                }
                            }

                            //If applications don't have this FB or HW we do not have a valid connection
                            //add to reportedSources
                            if (gooseExtRefs.Count == 0)
                            {
                                // Names are reported only when the gooseExtRefs list is entirely
                                // empty; if it holds any ext ref, nothing is reported here, even
                                // when none matched this target. reportedSources is shared by
                                // source and target names, so each missing name is reported once
                                // per run.
                                if (!oldFBs.ContainsKey(fbSourceName) && !oldHWs.ContainsKey(fbSourceName) && !reportedSources.Contains(fbSourceName))
                                {
                                    reportedSources.Add(fbSourceName);
                                    new PCMToolMessage("FunctionBlock or HWModule " + fbSourceName + " had connections but it did not exist in application!", Category.ADVANCED);
                                }
                                if (!oldFBs.ContainsKey(fbTargetName) && !oldHWs.ContainsKey(fbTargetName) && !reportedSources.Contains(fbTargetName))
                                {
                                    reportedSources.Add(fbTargetName);
                                    new PCMToolMessage("FunctionBlock or HWModule " + fbTargetName + " had connections but it did not exist in application!", Category.ADVANCED);
                                }
                            }
                        }
                        else
                        {
                            // With no target resolved, only names that belong to neither
                            // dictionary are reported; a known block or module with no matching
                            // signal is not reported.
                            if (!oldFBs.ContainsKey(fbSourceName) && !oldHWs.ContainsKey(fbSourceName) && !reportedSources.Contains(fbSourceName))
                            {
                                reportedSources.Add(fbSourceName);
                                new PCMToolMessage("FunctionBlock or HWModule " + fbSourceName + " had connections but it did not exist in application!", Category.ADVANCED);
                            }
                            if (!oldFBs.ContainsKey(fbTargetName) && !oldHWs.ContainsKey(fbTargetName) && !reportedSources.Contains(fbTargetName))
                            {
                                reportedSources.Add(fbTargetName);
                                new PCMToolMessage("FunctionBlock or HWModule " + fbTargetName + " had connections but it did not exist in application!", Category.ADVANCED);
                            }
                        }
                    }

                }
                catch (Exception e)
                {
                    // The failing source link is reported, then rethrown with the link as the
                    // message and the original exception as the inner exception. This stops
                    // processing of the remaining links, and MakeConnections is never called.
                    new PCMToolMessage("CreateConnectionsWithTACT error: " + link, Category.ADVANCED);
                    throw new Exception(link, e);
                }
            }
            //Create connections
            MakeConnections(true, connectionMapping, oldFBs, oldHWs, logicConnections, conversionFunctions, gooseReceiveBlocks);

            // MakeConnections runs once, after every link has been processed, with the whole
            // mapping and condition table; the method then always returns true, and failures
            // surface only as the exception above.
            return true;
        }

        //Returns <FunctionBlockName.FunctionBlockInstanceNumber.SignalName> as a string for logic functions,
        //otherwise returns the signal name
        private string GetStreamLined_CdsActSignalName(IConnectableObject connection, List<string> logicFunctions)
        {
            // The cast assumes a signal; an object that does not implement ISignal throws
            // InvalidCastException.
            string tempInternalTypeName = ((ISignal)connection).FBlock.GetTypeDescriptor().InternalTypeName;
            // List.Contains compares the block type name case-sensitively. For example, type T
            // with instance 2 and signal IN1 yields "T.2.IN1", the same form that
            // CreateConnectionsWithTACT compares with streamlined link names.
            if (logicFunctions.Contains(tempInternalTypeName))
            {
                tempInternalTypeName = tempInternalTypeName + "." + ((ISignal)connection).FBlock.InstanceNumber;
                tempInternalTypeName = tempInternalTypeName + "." + ((ISignal)connection).GetTypeDescriptor().InternalTypeName;
            }
            else
                tempInternalTypeName = ((ISignal)connection).GetTypeDescriptor().InternalTypeName;
            return tempInternalTypeName;
        }
        /// <summary>
        /// Builds a new list containing every LogicType enum name in upper case, the fixed names
        /// OR6, OR4, AND6, AND4 and NOT, and then the caller's logicFunctions. The input list is
        /// not modified, and duplicates are not removed.
        /// </summary>
        private List<string> AddLogicTypes(List<string> logicFunctions)
        {
            List<string> logicTypes = new List<string>(Enum.GetNames(typeof(LogicType)));
            // Only the enum names are upper-cased; the fixed names and logicFunctions are appended
            // exactly as given.
            logicTypes = logicTypes.ConvertAll(new Converter<String, String>(s => s.ToUpper()));
            logicTypes.Add ("OR6");
            logicTypes.Add ("OR4");
            logicTypes.Add ("AND6");
            logicTypes.Add ("AND4");
            logicTypes.Add ("NOT");
            logicTypes.AddRange(logicFunctions);
            return logicTypes;
        }

        /// <summary>
        /// Strips one leading 'I' or 'O' from the last dotted part of s and keeps everything before
        /// that part unchanged.
        /// </summary>
        private static string GetStreamLined_IedActSignalName(string s)
        {
            // leftIndex is the start of the last part; with no dot, LastIndexOf gives -1 and
            // leftIndex becomes 0, so the whole string is treated as the last part.
            int leftIndex = s.LastIndexOf(".") + 1;
            // "IO".IndexOf gives 0 for 'I', 1 for 'O' and -1 otherwise, and integer (index + 2) /
            // 2 turns these into 1, 1 and 0 characters to skip. For example, "FB.3.OTrip" gives
            // (1+2)/2 = 1 and becomes "FB.3.Trip", while "FB.3.Trip" gives (-1+2)/2 = 0 and stays
            // unchanged. Lower-case i or o is not stripped. An empty s or an s ending in '.' makes
            // Substring throw.
            return s.Substring(0, leftIndex) + s.Substring(leftIndex + (("IO".IndexOf(s.Substring(leftIndex, 1))) + 2) / 2);
        }
        #endregion
    }
}
