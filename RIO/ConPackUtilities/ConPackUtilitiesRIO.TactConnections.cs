/*
 * Resolves textual connection links, read from the tACT LOGIC section of an ACT file, into
 * connectable objects of the existing RIO function blocks and hardware modules, and then connects
 * them. GetACTLinksFromtACTPrivate builds the map from each source name to its target names. One
 * of the two CreateConnectionsWithTACT overloads turns each pair into a source object and a target
 * object, using GetMatchingSignal for function blocks and GetMatchingChannel for hardware. The
 * overload that takes a structure object also uses the signal mappings stored on it and writes
 * pruned mappings back. Every resolved pair is grouped by source object and passed in one batch to
 * MakeConnections after all links are processed.
 */
using DRAVEVIO.PCM.ObjectTypes.RIO.PropertyDefinitions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    /// <summary>
    /// Connection Pack for RIO600
    /// </summary>
    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {
        /// <summary>
        /// Create connections between signals and channels using the information in a dictionary of connections
        /// </summary>
        /// <param name="links">A dictionary with source signals and their targets</param>
        /// <param name="oldFBs">Old RIO FBs</param>
        /// <param name="oldHWs">Old RIO HW</param>
        /// <param name="not61850Functions">List of FBs to ignore when the IEC61850 port will be created</param>	
        /// <returns>Creation success/failure</returns>
        private bool CreateConnectionsWithTACT(Dictionary<string, List<string>> links, Dictionary<string, DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IFunctionBlock> oldFBs, Dictionary<string, DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IHardwareModule> oldHWs, List<string> not61850Functions)
        {
            List<string> applFBs = new List<string>();
            List<string> missingFBs = new List<string>();
            List<string> duplicatedFBs = new List<string>();
            // Groups each resolved source object with every target object it must be connected to;
            // this is the only result handed to MakeConnections, and targets are appended without
            // any duplicate check.
            Dictionary<DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IConnectableObject, List<DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IConnectableObject>> tactConnections = new Dictionary<DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IConnectableObject, List<DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IConnectableObject>>();
            // For each target signal name, records the source signal names that feed it, each
            // tagged "OR"; a repeated source for the same target keeps its first entry.
            Dictionary<string, Dictionary<string, string>> fbConnectionGateLogics = new Dictionary<string, Dictionary<string, string>>();
            string sourceFBName = string.Empty;
            string targetFBName = string.Empty;
            string sourceSignalName = string.Empty;
            string targetSignalName = string.Empty;
            PCMInterfaces.CDSInterfaces.InstanceData.IConnectableObject sConobj = null;
            PCMInterfaces.CDSInterfaces.InstanceData.IConnectableObject tConobj = null;
            // The same '.' separator is used for splitting and re-joining, so the first two name
            // parts can be rebuilt as the owning block name.
            char[] splitChars = new char[] { '.' };
            string splitStr = ".";
            foreach (string sourceName in links.Keys)
            {
                try
                {
                    // Keeps the first two dot-separated parts as the block name, e.g. "A.B.C.D"
                    // gives "A.B"; a name with fewer than two parts makes String.Join throw
                    // ArgumentOutOfRangeException, which the catch below wraps and rethrows.
                    sourceFBName = String.Join(splitStr, sourceName.Split(splitChars), 0, 2);
                    sourceSignalName = sourceName;
                    // The streamlined form is the internal name that GetMatchingSignal compares,
                    // while the raw name is passed alongside it.
                    string sourceInternalName = StreamlineActSignalName(sourceName, not61850Functions);
                    foreach (string targetName in links[sourceName])
                    {
                        targetFBName = String.Join(splitStr, targetName.Split(splitChars), 0, 2);
                        targetSignalName = targetName;
                        string targetInternalName = StreamlineActSignalName(targetName, not61850Functions);
                        if (!applFBs.Contains(sourceFBName))
                        {
                            applFBs.Add(sourceFBName);
                        }
                        if (!applFBs.Contains(targetFBName))
                        {
                            applFBs.Add(targetFBName);
                        }
                        // Both ends are reset for every target because the variables live outside
                        // the loops, so without this one pair's lookup results would carry over to
                        // the next pair.
                        sConobj = null;
                        tConobj = null;
                        // In this overload the source end is searched among Input signals and the
                        // target end among Output signals; the structure-object overload below
                        // uses the opposite directions.
                        if (oldFBs.ContainsKey(sourceFBName))
                        {
                            sConobj = GetMatchingSignal(oldFBs[sourceFBName], PCMInterfaces.CDSInterfaces.TypeData.Direction.Input, sourceInternalName, sourceSignalName);
                        }
                        if (oldFBs.ContainsKey(targetFBName))
                        {
                            tConobj = GetMatchingSignal(oldFBs[targetFBName], PCMInterfaces.CDSInterfaces.TypeData.Direction.Output, targetInternalName, targetSignalName);
                            // When the exact block gives no match, any block whose key contains
                            // the target block name as a substring is tried, e.g. "A.1" also
                            // matches "A.10"; the first hit in dictionary enumeration order wins.
                            if (tConobj == null)
                            {
                                foreach (string fbKey in oldFBs.Keys)
                                {
                                    if (fbKey.Contains(targetFBName))
                                    {
                                        tConobj = GetMatchingSignal(oldFBs[fbKey], PCMInterfaces.CDSInterfaces.TypeData.Direction.Output, targetInternalName, targetSignalName);
                                        if (tConobj != null)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // A hardware module with the source name replaces any function block
                        // result found above, and the result can become null if no channel
                        // matches.
                        if (oldHWs.ContainsKey(sourceFBName))
                        {
                            sConobj = GetMatchingChannel(oldHWs[sourceFBName], PCMInterfaces.CDSInterfaces.TypeData.Direction.Input, sourceSignalName);
                        }
                        if (oldHWs.ContainsKey(targetFBName))
                        {
                            // The target channel is looked up when either end is still unresolved,
                            // or when the resolved source object's runtime type name is "Signal";
                            // otherwise the function block target found above is kept.
                            if (!(sConobj != null && tConobj != null) || string.Compare(sConobj.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                tConobj = GetMatchingChannel(oldHWs[targetFBName], PCMInterfaces.CDSInterfaces.TypeData.Direction.Output, targetSignalName);
                            }
                        }
                        // The search over every block and then every module runs only for a name
                        // found in neither dictionary; a known block or module whose signal did
                        // not match stays unresolved.
                        if (sConobj == null)
                        {
                            if (!oldFBs.ContainsKey(sourceFBName) && !oldHWs.ContainsKey(sourceFBName))
                            {
                                foreach (PCMInterfaces.CDSInterfaces.InstanceData.IFunctionBlock fb in oldFBs.Values)
                                {
                                    sConobj = GetMatchingSignal(fb, PCMInterfaces.CDSInterfaces.TypeData.Direction.Input, sourceInternalName, sourceSignalName);
                                    if (sConobj != null)
                                    {
                                        break;
                                    }
                                }
                                if (sConobj == null)
                                {
                                    if (!(sConobj != null && tConobj != null) || string.Compare(tConobj.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {
                                        foreach (PCMInterfaces.CDSInterfaces.InstanceData.IHardwareModule hwModule in oldHWs.Values)
                                        {
                                            sConobj = GetMatchingChannel(hwModule, PCMInterfaces.CDSInterfaces.TypeData.Direction.Input, sourceSignalName);
                                            if (sConobj != null)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Same fallback for the target end: all function blocks first, then all
                        // hardware modules, taking the first match found.
                        if (tConobj == null)
                        {
                            if (!oldFBs.ContainsKey(targetFBName) && !oldHWs.ContainsKey(targetFBName))
                            {
                                foreach (PCMInterfaces.CDSInterfaces.InstanceData.IFunctionBlock fb in oldFBs.Values)
                                {
                                    tConobj = GetMatchingSignal(fb, PCMInterfaces.CDSInterfaces.TypeData.Direction.Output, targetInternalName, targetSignalName);
                                    if (tConobj != null)
                                    {
                                        break;
                                    }
                                }
                                if (tConobj == null)
                                {
                                    foreach (PCMInterfaces.CDSInterfaces.InstanceData.IHardwareModule hwModule in oldHWs.Values)
                                    {
                                        tConobj = GetMatchingChannel(hwModule, PCMInterfaces.CDSInterfaces.TypeData.Direction.Output, targetSignalName);
                                        if (tConobj != null)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // Only pairs with both ends resolved become connections; a source object
                        // seen before gets the new target appended to its existing list.
                        if (sConobj != null && tConobj != null)
                        {
                            if (tactConnections.ContainsKey(sConobj))
                            {
                                tactConnections[sConobj].Add(tConobj);
                            }
                            else
                            {
                                tactConnections.Add(sConobj, new List<PCMInterfaces.CDSInterfaces.InstanceData.IConnectableObject>());
                                tactConnections[sConobj].Add(tConobj);
                            }
                            if (fbConnectionGateLogics.ContainsKey(targetSignalName))
                            {
                                if (!fbConnectionGateLogics[targetSignalName].ContainsKey(sourceSignalName))
                                {
                                    fbConnectionGateLogics[targetSignalName].Add(sourceSignalName, "OR");
                                }
                            }
                            else
                            {
                                fbConnectionGateLogics.Add(targetSignalName, new Dictionary<string, string>());
                                fbConnectionGateLogics[targetSignalName].Add(sourceSignalName, "OR");
                            }
                            duplicatedFBs.Add(targetSignalName);
                        }
                        else
                        {
                            // When a pair cannot be resolved, each end missing from both
                            // dictionaries is reported, and missingFBs keeps each name to one
                            // report per call; a known block with an unmatched signal gives no
                            // report.
                            if (!oldFBs.ContainsKey(sourceFBName) && !oldHWs.ContainsKey(sourceFBName) && !missingFBs.Contains(sourceFBName))
                            {
                                missingFBs.Add(sourceFBName);
                                new PCMToolMessage("FunctionBlock or HWModule " + sourceFBName + " had connections but it did not exist in application!", Category.Exception);
                            }
                            if (!oldFBs.ContainsKey(targetFBName) && !oldHWs.ContainsKey(targetFBName) && !missingFBs.Contains(targetFBName))
                            {
                                missingFBs.Add(targetFBName);
                                new PCMToolMessage("FunctionBlock or HWModule " + targetFBName + " had connections but it did not exist in application!", Category.Exception);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while handling one source aborts the whole call: the exception
                    // is rethrown wrapped with the source name as its message, so MakeConnections
                    // is not reached and no connection from this call is made.
                    PCMToolMessage message = new PCMToolMessage(String.Format("CreateConnectionsWithTACT error: {0}", sourceName), Category.Exception);
                    throw new Exception(sourceName, ex);
                }
            }
            // Make the connections we have discovered
            this.MakeConnections(tactConnections);
            // The only return path; failures surface as exceptions rather than as false.
            return true;
        }

        /// <summary>
        /// Create connections between signals and channels using the information in a dictionary of connections
        /// </summary>
        /// <param name="nso">PMC Structure Object</param>
        /// <param name="links">A dictionary with source signals and their targets</param>
        /// <param name="oldFBs">Old RIO FBs</param>
        /// <param name="oldHWs">Old RIO HW</param>
        /// <param name="not61850Functions">List of FBs to ignore when the IEC61850 port will be created</param>
        /// <returns>Creation success/failure</returns>
        private bool CreateConnectionsWithTACT(IPCMNavigatorStructureObject nso, Dictionary<string, List<string>> links, Dictionary<string, DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IFunctionBlock> oldFBs, Dictionary<string, DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IHardwareModule> oldHWs, List<string> not61850Functions)
		{
			List<string> applFBs = new List<string>();
			List<string> missingFBs = new List<string>();
			List<string> duplicatedFBs = new List<string>();
            // Holds every resolved pair grouped by source object, the same way as in the overload
            // above, and is passed to MakeConnections once all links are done.
            Dictionary<DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IConnectableObject, List<DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IConnectableObject>> tactConnections = new Dictionary<DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IConnectableObject, List<DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IConnectableObject>>();
            Dictionary<string, Dictionary<string, string>> fbConnectionGateLogics = new Dictionary<string, Dictionary<string, string>>();
            string sourceFBName = string.Empty;
			string targetFBName = string.Empty;
			string sourceSignalName = string.Empty;
            string targetSignalName = string.Empty;
			DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IConnectableObject sConobj = null;
			DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IConnectableObject tConobj = null;
			char[] splitChars = new char[] { '.' };
			string splitStr = ".";
            // Map from signal names to internal type names; here a mapped value is also used as
            // the block name of that signal.
            Dictionary<string, string> sourceMapping = new Dictionary<string, string>();
            Dictionary<string, string> targetMapping = new Dictionary<string, string>();
            // When the structure object has no stored mapping property, the maps are built from
            // the structure object; Input builds the source map and Output the target map.
            if (nso.Dso.HasProperty("sourceSignalMapping") == false)
            {
                GetSourceMappings(nso, ref sourceMapping, PCMInterfaces.CDSInterfaces.TypeData.Direction.Input);
            }
            if (nso.Dso.HasProperty("targetSignalMapping") == false)
            {
                GetSourceMappings(nso, ref targetMapping, PCMInterfaces.CDSInterfaces.TypeData.Direction.Output);
            }
            // A stored property takes precedence, and its value is cast directly, so a null
            // property value leaves the map null; the null checks further down allow for that.
            if (nso.Dso.HasProperty("sourceSignalMapping") == true)
                sourceMapping = (Dictionary<string, string>)(nso.Dso.GetPropertyValue("sourceSignalMapping"));
            if (nso.Dso.HasProperty("targetSignalMapping") == true)
                targetMapping = (Dictionary<string, string>)(nso.Dso.GetPropertyValue("targetSignalMapping"));
            // With no list given, the conversion functions read from the AD file are used, and
            // OR4, AND4 and NOT are added if absent; the reassignment is local, so the caller's
            // argument is not changed.
            if (not61850Functions == null || not61850Functions.Count == 0)
            {
                not61850Functions = GetConversionFunctions(GetADFilePath(nso));
                if (!not61850Functions.Contains("OR4"))
                {
                    not61850Functions.Add("OR4");
                }
                if (!not61850Functions.Contains("AND4"))
                {
                    not61850Functions.Add("AND4");
                }
                if (!not61850Functions.Contains("NOT"))
                {
                    not61850Functions.Add("NOT");
                }
            }
            foreach (string sourceName in links.Keys)
			{
				try
				{
                    // First two dot parts become the block name, as in the overload above, unless
                    // the source map has the raw name, in which case the mapped value is used
                    // instead.
                    sourceFBName = String.Join(splitStr, sourceName.Split(splitChars), 0, 2);
                    if (sourceMapping != null && sourceMapping.Count > 0 && sourceMapping.ContainsKey(sourceName))
                    {
                        sourceFBName = sourceMapping[sourceName];
                    }
                    sourceSignalName = sourceName;
                    // Without a raw-name mapping, the streamlined name is looked up in the map; if
                    // it is mapped, the LN-based renumbering uses the mapped value, and otherwise
                    // the streamlined name itself.
                    if (sourceMapping == null || !sourceMapping.ContainsKey(sourceSignalName))
                    {
                        string streamlinedSource = StreamlineActSignalName(sourceSignalName, not61850Functions).Trim();
                        if (sourceMapping != null && sourceMapping.ContainsKey(streamlinedSource))
                        {
                            streamlinedSource = sourceMapping[streamlinedSource];
                        }
                        GetLNBasedSignalName(ref sourceSignalName, streamlinedSource);
                    }
                    else
                    {
                        // A raw-name mapping supplies both the block name above and the type name
                        // used for renumbering.
                        GetLNBasedSignalName(ref sourceSignalName, sourceMapping[sourceSignalName]);
                    }
                    string sourceInternalName = StreamlineActSignalName(sourceName, not61850Functions);

                    // Fetched again for every source; when the source block is a key in this
                    // collection, matching uses the LN-based signal name instead of the
                    // streamlined internal name.
                    Dictionary<string, string> hwAssociatedFBs = GetHwAssociatedFBCollection(nso);
                    if (hwAssociatedFBs.ContainsKey(sourceFBName))
                    {
                        sourceInternalName = sourceSignalName;
                    }

                    foreach (string targetName in links[sourceName])
                    {
                        // Targets get the same mapping, LN-based renumbering and hardware
                        // association handling as the source above, but with the target map.
                        targetFBName = String.Join(splitStr, targetName.Split(splitChars), 0, 2);
                        if (targetMapping != null && targetMapping.Count > 0 && targetMapping.ContainsKey(targetName))
                        {
                            targetFBName = targetMapping[targetName];
                        }
                        targetSignalName = targetName;
                        if (targetMapping == null || !targetMapping.ContainsKey(targetSignalName))
                        {
                            string streamlinedTarget = StreamlineActSignalName(targetSignalName, not61850Functions).Trim();
                            if (targetMapping != null && targetMapping.ContainsKey(streamlinedTarget))
                            {
                                streamlinedTarget = targetMapping[streamlinedTarget];
                            }
                            GetLNBasedSignalName(ref targetSignalName, streamlinedTarget);
                        }
                        else
                        {
                            GetLNBasedSignalName(ref targetSignalName, targetMapping[targetSignalName]);
                        }
                        string targetInternalName = StreamlineActSignalName(targetName, not61850Functions);
                        if (hwAssociatedFBs.ContainsKey(targetFBName))
                        {
                            targetInternalName = targetSignalName;
                        }
                        if (!applFBs.Contains(sourceFBName))
                        {
                            applFBs.Add(sourceFBName);
                        }
                        if (!applFBs.Contains(targetFBName))
                        {
                            applFBs.Add(targetFBName);
                        }
                        // Reset per pair so that results from the previous target do not carry
                        // over.
                        sConobj = null;
                        tConobj = null;
                        // Here the source end is searched among Output signals and the target end
                        // among Input signals.
                        if (oldFBs.ContainsKey(sourceFBName))
                        {
                            sConobj = GetMatchingSignal(oldFBs[sourceFBName], PCMInterfaces.CDSInterfaces.TypeData.Direction.Output, sourceInternalName, sourceSignalName);
                        }
                        if (oldFBs.ContainsKey(targetFBName))
                        {
                            tConobj = GetMatchingSignal(oldFBs[targetFBName], PCMInterfaces.CDSInterfaces.TypeData.Direction.Input, targetInternalName, targetSignalName);
                            // The substring scan over block keys mirrors the overload above: e.g.
                            // "A.1" also matches "A.10", and the first hit wins.
                            if (tConobj == null)
                            {
                                foreach (string fbKey in oldFBs.Keys)
                                {
                                    if (fbKey.Contains(targetFBName))
                                    {
                                        tConobj = GetMatchingSignal(oldFBs[fbKey], PCMInterfaces.CDSInterfaces.TypeData.Direction.Input, targetInternalName, targetSignalName);
                                        if (tConobj != null)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // A hardware module with the source name replaces any function block
                        // match, even with null.
                        if (oldHWs.ContainsKey(sourceFBName))
                        {
                            sConobj = GetMatchingChannel(oldHWs[sourceFBName], PCMInterfaces.CDSInterfaces.TypeData.Direction.Output, sourceSignalName);
                        }
                        if (oldHWs.ContainsKey(targetFBName))
                        {
                            // The input channel is looked up unless both ends resolved and the
                            // source is not a "Signal", or whenever the source is a "Channel".
                            if (!(sConobj != null && tConobj != null && string.Compare(sConobj.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) != 0) || string.Compare(sConobj.GetType().Name, "Channel", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                tConobj = GetMatchingChannel(oldHWs[targetFBName], PCMInterfaces.CDSInterfaces.TypeData.Direction.Input, targetSignalName);
                            }
                        }
                        if (sConobj == null)
                        {
                            // The global search over all blocks and modules runs only when the
                            // internal version constant parses below 1.6; Version.Parse throws on
                            // a malformed string, which the catch below turns into an aborted
                            // call.
                            if (Version.Parse(CONNPACK_CURRENT_INTERNAL_VERSION) < new Version(1, 6))
                            {
                                if (!oldFBs.ContainsKey(sourceFBName) && !oldHWs.ContainsKey(sourceFBName))
                                {
                                    foreach (PCMInterfaces.CDSInterfaces.InstanceData.IFunctionBlock fb in oldFBs.Values)
                                    {
                                        sConobj = GetMatchingSignal(fb, PCMInterfaces.CDSInterfaces.TypeData.Direction.Output, sourceInternalName, sourceSignalName);
                                        if (sConobj != null)
                                        {
                                            break;
                                        }
                                    }
                                    if (sConobj == null)
                                    {
                                        if (!(sConobj != null && tConobj != null) || string.Compare(tConobj.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)
                                        {
                                            foreach (PCMInterfaces.CDSInterfaces.InstanceData.IHardwareModule hwModule in oldHWs.Values)
                                            {
                                                sConobj = GetMatchingChannel(hwModule, PCMInterfaces.CDSInterfaces.TypeData.Direction.Output, sourceSignalName);
                                                if (sConobj != null)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            if (sConobj == null)
                            {
                                // Reverse association lookup: if some block is associated with the
                                // source name as its value, that block's Output signals are
                                // searched.
                                hwAssociatedFBs = GetHwAssociatedFBCollection(nso);
                                if (hwAssociatedFBs.ContainsValue(sourceFBName))
                                {
                                    // ContainsValue guarantees at least one pair, and
                                    // SingleOrDefault throws InvalidOperationException when two or
                                    // more keys share this value.
                                    string hwFBKey = hwAssociatedFBs.SingleOrDefault(kvp => kvp.Value.Equals(sourceFBName)).Key;
                                    if (oldFBs.ContainsKey(hwFBKey))
                                    {
                                        sConobj = GetMatchingSignal(oldFBs[hwFBKey], PCMInterfaces.CDSInterfaces.TypeData.Direction.Output, sourceInternalName, sourceSignalName);
                                    }
                                }
                            }
                            if (sConobj == null)
                            {
                                if (sourceMapping != null && sourceMapping.Count > 0 && sourceMapping.ContainsKey(sourceName))
                                {
                                    // An unresolved source drops its raw-name mapping, so the map
                                    // stored back at the end holds only names that could be
                                    // matched or were not tried.
                                    sourceMapping.Remove(sourceName);
                                }
                            }
                        }
                        if (tConobj == null)
                        {
                            if (Version.Parse(CONNPACK_CURRENT_INTERNAL_VERSION) < new Version(1, 6))
                            {
                                if (!oldFBs.ContainsKey(targetFBName) && !oldHWs.ContainsKey(targetFBName))
                                {
                                    foreach (PCMInterfaces.CDSInterfaces.InstanceData.IFunctionBlock fb in oldFBs.Values)
                                    {
                                        tConobj = GetMatchingSignal(fb, PCMInterfaces.CDSInterfaces.TypeData.Direction.Input, targetInternalName, targetSignalName);
                                        if (tConobj != null)
                                        {
                                            break;
                                        }
                                    }
                                    if (tConobj == null)
                                    {
                                        foreach (PCMInterfaces.CDSInterfaces.InstanceData.IHardwareModule hwModule in oldHWs.Values)
                                        {
                                            tConobj = GetMatchingChannel(hwModule, PCMInterfaces.CDSInterfaces.TypeData.Direction.Input, targetSignalName);
                                            if (tConobj != null)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            if (tConobj == null)
                            {
                                // The actual internal signal names collected here are passed to
                                // GetMatchingSignal for the target lookups below.
                                hwAssociatedFBs = GetHwAssociatedFBCollection(nso);
                                Dictionary<string, string> actualSignalNames = new Dictionary<string, string>();
                                GetActualFBSignalInternalNames(nso, oldFBs, hwAssociatedFBs, ref actualSignalNames);
                                // Target block as an association value: the associated key block
                                // is searched; as an association key, the names are rebuilt for
                                // that block alone and the target block itself is searched.
                                if (hwAssociatedFBs.ContainsValue(targetFBName))
                                {
                                    string hwFBKey = hwAssociatedFBs.SingleOrDefault(kvp => kvp.Value.Equals(targetFBName)).Key;
                                    if (oldFBs.ContainsKey(hwFBKey))
                                    {
                                        tConobj = GetMatchingSignal(oldFBs[hwFBKey], PCMInterfaces.CDSInterfaces.TypeData.Direction.Input, targetInternalName, targetSignalName, actualSignalNames);
                                    }
                                }
                                else if (hwAssociatedFBs.ContainsKey(targetFBName))
                                {
                                    actualSignalNames = new Dictionary<string, string>();
                                    GetActualFBSignalInternalNames(nso, oldFBs, hwAssociatedFBs, ref actualSignalNames, targetFBName);
                                    if (oldFBs.ContainsKey(targetFBName))
                                    {
                                        tConobj = GetMatchingSignal(oldFBs[targetFBName], PCMInterfaces.CDSInterfaces.TypeData.Direction.Input, targetInternalName, targetSignalName, actualSignalNames);
                                    }
                                }
                            }
                            // An unresolved target drops its raw-name mapping, in the same way as
                            // the source map.
                            if (tConobj == null)
                            {
                                if (targetMapping != null && targetMapping.Count > 0 && targetMapping.ContainsKey(targetName))
                                {
                                    targetMapping.Remove(targetName);
                                }
                            }
                        }
                        // Both ends resolved: record the pair under its source object and note the
                        // "OR" entry for the target signal, as in the overload above.
                        if (sConobj != null && tConobj != null)
                        {
                            if (tactConnections.ContainsKey(sConobj))
                            {
                                tactConnections[sConobj].Add(tConobj);
                            }
                            else
                            {
                                tactConnections.Add(sConobj, new List<PCMInterfaces.CDSInterfaces.InstanceData.IConnectableObject>());
                                tactConnections[sConobj].Add(tConobj);
                            }
                            if (fbConnectionGateLogics.ContainsKey(targetSignalName))
                            {
                                if (!fbConnectionGateLogics[targetSignalName].ContainsKey(sourceSignalName))
                                {
                                    fbConnectionGateLogics[targetSignalName].Add(sourceSignalName, "OR");
                                }
                            }
                            else
                            {
                                fbConnectionGateLogics.Add(targetSignalName, new Dictionary<string, string>());
                                fbConnectionGateLogics[targetSignalName].Add(sourceSignalName, "OR");
                            }
                            duplicatedFBs.Add(targetSignalName);
                        }
                        else
                        {
                            // Each unresolved end absent from both dictionaries is reported once
                            // per call; missingFBs prevents repeats.
                            if (!oldFBs.ContainsKey(sourceFBName) && !oldHWs.ContainsKey(sourceFBName) && !missingFBs.Contains(sourceFBName))
                            {
                                missingFBs.Add(sourceFBName);
                                new PCMToolMessage("FunctionBlock or HWModule " + sourceFBName + " had connections but it did not exist in application!", Category.Exception);
                            }
                            if (!oldFBs.ContainsKey(targetFBName) && !oldHWs.ContainsKey(targetFBName) && !missingFBs.Contains(targetFBName))
                            {
                                missingFBs.Add(targetFBName);
                                new PCMToolMessage("FunctionBlock or HWModule " + targetFBName + " had connections but it did not exist in application!", Category.Exception);
                            }
                        }
                    }
                }
				catch (Exception ex)
				{
					PCMToolMessage message = new PCMToolMessage(String.Format("CreateConnectionsWithTACT error: {0}", sourceName), Category.Exception);
					// Wrapped rethrow aborts the loop, so the pruned maps are not stored and no
					// connections are made.
					throw new Exception(sourceName, ex);
				}
			}
            // Pruned maps are written back only when the property exists; maps built locally
            // because the property was absent are discarded.
            if (nso.Dso.HasProperty("sourceSignalMapping"))
            {
                nso.Dso.SetPropertyValue("sourceSignalMapping", sourceMapping);
            }
            if (nso.Dso.HasProperty("targetSignalMapping"))
            {
                nso.Dso.SetPropertyValue("targetSignalMapping", targetMapping);
            }
            // Make the connections we have discovered
            this.MakeConnections(tactConnections);
			// Reached only when every link was processed without an exception.
			return true;
		}

		/// <summary>
		/// Get the HW channel whose type name matches the given name
		/// </summary>
		/// <param name="hw">HW module</param>
		/// <param name="sigDirection">Channel direction</param>
		/// <param name="chlName">Type name without the first 'slot' element</param>
		/// <returns>Channel that matches the type name</returns>
		private DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IConnectableObject GetMatchingChannel(DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IHardwareModule hw, DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.Direction sigDirection, string chlName)
		{
			// Channel type names with four dot parts lose their first part before comparison, e.g.
			// "A.B.C.D" becomes "B.C.D"; names with other part counts are compared whole.
			string chType = string.Empty;
			char splitChar = '.';

			foreach (PCMInterfaces.CDSInterfaces.InstanceData.IChannel cho in hw.GetChannels(sigDirection))
			{
				// Channels without an internal type name are skipped, so they can never match.
				if (!String.IsNullOrEmpty(cho.GetTypeDescriptor().InternalTypeName))
				{
					chType = cho.GetTypeDescriptor().InternalTypeName;
					if (chType.Split(splitChar).Length == 4)
					{
						chType = String.Join(".", chType.Split(splitChar), 1, 3);
					}

					// Case-insensitive comparison, and the first matching channel in the order
					// returned by GetChannels wins.
					if (String.Compare(chType, chlName, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						return cho;
					}
				}
			}

			// Null means no channel in that direction matched; callers treat null as unresolved
			// and may fall back to other modules.
			return null;
		}

		/// <summary>
		/// Get a dictionary with links stored in ACT file. 
		/// </summary>
		/// <param name="nso">PCM structure object</param>
		/// <param name="fileName">Name of the ACT file</param>
		/// <param name="not61850Functions">list of non 61850 functions</param>
		/// <returns>Dictionary with links</returns>  
		private Dictionary<string, List<string>> GetACTLinksFromtACTPrivate(IPCMNavigatorStructureObject nso, string fileName, List<string> not61850Functions)
		{
			// Each streamlined source name maps to the list of its streamlined target names, in
			// file order, with duplicate targets kept.
			Dictionary<string, List<string>> ret = new Dictionary<string, List<string>>();
			XmlNodeList applNodes;
			XmlNodeList nodes = null;
            // Selects every child element of each Private element whose type attribute is 'tACT'.
            string xPath = "//Private[@type = 'tACT']/*";
            Dictionary<string, string> sourceMap = new Dictionary<string, string>();
            Dictionary<string, string> targetMap = new Dictionary<string, string>();
            // Mappings come from the structure object's properties when present; a missing, null
            // or empty map is created or filled by GetSourceMappings, Input for sources and Output
            // for targets.
            if (nso.Dso.HasProperty("sourceSignalMapping"))
            {
                sourceMap = (Dictionary<string, string>)(nso.Dso.GetPropertyValue("sourceSignalMapping"));
            }
            if (nso.Dso.HasProperty("targetSignalMapping"))
            {
                targetMap = (Dictionary<string, string>)(nso.Dso.GetPropertyValue("targetSignalMapping"));
            }
            if (sourceMap == null || sourceMap.Count == 0)
            {
                if (sourceMap == null)
                {
                    sourceMap = new Dictionary<string, string>();
                }
                GetSourceMappings(nso, ref sourceMap, PCMInterfaces.CDSInterfaces.TypeData.Direction.Input);
            }
            if (targetMap == null || targetMap.Count == 0)
            {
                if (targetMap == null)
                {
                    targetMap = new Dictionary<string, string>();
                }
                GetSourceMappings(nso, ref targetMap, PCMInterfaces.CDSInterfaces.TypeData.Direction.Output);
            }
            // The file name passes through fixNamespaceBug before XPath evaluation.
            applNodes = XMLHandler.GetXPathNodes(fixNamespaceBug(fileName), xPath);
			// Get all work nodes from the app file
			foreach (XmlNode node in applNodes)
			{
				// The loop does not stop at the first match, so if several LOGIC elements exist,
				// the children of the last one are used.
				if (String.Compare(node.LocalName, "LOGIC", StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					nodes = node.ChildNodes;
				}
			}

            string source = string.Empty;
            string target = string.Empty;

            // No LOGIC element leaves nodes null, and an empty dictionary is returned.
            if (nodes != null)
			{
				// Find all connection entries
				foreach (XmlNode node in nodes)
				{
                    source = string.Empty;
                    target = string.Empty;
                    // Only OP and GOOSEOP elements, in any letter case, describe links; other
                    // children are ignored.
                    if (String.Compare(node.LocalName, "OP", StringComparison.InvariantCultureIgnoreCase) == 0 || String.Compare(node.LocalName, "GOOSEOP", StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						if (node.Attributes["s"] != null)
						{
							source = node.Attributes["s"].Value;
							source = StreamlineActSignalName(source, not61850Functions);
						}
						if (node.Attributes["t"] != null)
						{
							target = node.Attributes["t"].Value;
							target = StreamlineActSignalName(target, not61850Functions);
						}
                        try
                        {
                            // A link is recorded only when both the s and t attributes exist and
                            // stay non-empty after streamlining; e.g. two OP elements with the
                            // same s give one key with two targets.
                            if (!string.IsNullOrEmpty(source) && !string.IsNullOrEmpty(target))
                            {
                                if (!ret.ContainsKey(source))
                                {
                                    ret.Add(source, new List<string>());
                                    ret[source].Add(target);
                                }
                                else
                                {
                                    ret[source].Add(target);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            new PCMToolMessage(string.Format("GetACTLinksFromtACTPrivate : {0}", ex.Message), Category.Exception);
                        }
					}
				}
			}

			// An empty dictionary means no usable links were found; it is never null.
			return ret;
		}

        /// <summary>
        /// Rewrites a three-part name "X.n.Y" so that its middle part equals the instance number
        /// GetFbInstNo derives from internalTypeName; e.g. "X.1.Y" with instance number 2 becomes
        /// "X.2.Y".
        /// </summary>
        private void GetLNBasedSignalName(ref string signalName, string internalTypeName)
        {
            int fbInstNo = GetFbInstNo(internalTypeName);
            // Names with any other number of dot parts are left untouched.
            if (signalName.Split(new char[] { '.' }).Length == 3)
            {
                // The middle part is compared as text against the number's string form, so "01"
                // differs from 1 and is rewritten to "1".
                if (!signalName.Split(new char[] { '.' })[1].Equals(fbInstNo.ToString()))
                {
                    signalName = signalName.Split(new char[] { '.' })[0] + "." + fbInstNo.ToString() + "." + signalName.Split(new char[] { '.' })[2];
                }
            }
        }
    }
}
