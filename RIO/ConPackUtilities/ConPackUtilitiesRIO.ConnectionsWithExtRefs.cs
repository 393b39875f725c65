/*
 * Turns a list of SCL external references into connections between function-block signals,
 * hardware channels and GOOSE connectables. For each usable reference it builds logical-node and
 * signal names. It then resolves the source among output signals or channels and the target among
 * input signals or channels of the oldFBs and oldHWs dictionaries. When the named node is absent
 * from both, it searches every node instead. Resolved pairs and cross-IED sources are gathered
 * into a map from source to target list, plus a per-target table of logical conditions, and
 * MakeConnections is called once with them after the whole list is processed. Same-IED references
 * that cannot be resolved produce warnings instead of connections.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;












namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    /// <summary>
    /// Contains the mtehods for initialising and committing merging.
    /// </summary>
    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {
        #region Private methods
        /// <summary>
        /// Returns true on every path, so callers cannot tell from the result whether any reference
        /// was resolved. No connection is made inside the loop: fbhwConnections and
        /// targetSigLogicalCondition are the only data handed to MakeConnections.
        /// conversionFunctions and gooseReceiveBlocks are passed to it unchanged.
        /// </summary>
        private bool CreateConnectionsWithExtrefs(List<ExtRefObject> extRefs, Dictionary<string, IFunctionBlock> oldFBs, Dictionary<string, IHardwareModule> oldHWs,
                                                  List<string> conversionFunctions, List<string> gooseReceiveBlocks)
        {
            // Names already reported as missing, shared by source and target checks, so each
            // absent FB or HW name is warned about once however many references use it.
            List<string> noFBHWList = new List<string>();
            List<string> noFBHWTargetList = new List<string>();
            // Keys are source connectables, either a found signal or channel or a shared
            // GooseConnectable. Values gather every target in reference order, with repeats kept.
            Dictionary<IConnectableObject, List<IConnectableObject>> fbhwConnections = new Dictionary<IConnectableObject, List<IConnectableObject>>();
            Dictionary<IConnectableObject, List<IConnectableObject>> fbhwSetConnections = new Dictionary<IConnectableObject, List<IConnectableObject>>();
            // Keyed by source IED name + "." + source signal name, so every reference from the
            // same remote signal reuses one GooseConnectable and one fbhwConnections key.
            Dictionary<string, IConnectableObject> gooseConnectables = new Dictionary<string, IConnectableObject>();
            // Outer key is the target signal name, inner key the source signal name, and the value
            // is the target side's LogicalCondition. Only names are used, so equal signal names on
            // different nodes share one entry.
            Dictionary<string, Dictionary<string, string>> targetSigLogicalCondition = new Dictionary<string, Dictionary<string, string>>();
            Dictionary<string, Dictionary<string, string>> targetSigLogicalConditionSETs = new Dictionary<string, Dictionary<string, string>>();
            string sourceFBHWName = "";
            string targetFBHWName = "";
            string sourceSigName = "";
            string targetSigName = "";

            IConnectableObject targetFBHWConnectable = null;
            IConnectableObject targetSigConnectable = null;
            IConnectableObject sourceSigConnectable = null;
            // Lets the fallback searches leave both nested loops at the first match.
            bool stopped = false;
            // Holds the matching output signal of the named source function block. It is kept even
            // when a hardware channel of the same name later replaces sourceSigConnectable, and it
            // is used again just before the connection is stored.
            IConnectableObject sourceFBHWsig = null;
            foreach (ExtRefObject eRefObject in extRefs)
            {
                // References missing either signal or either IED name are skipped without any
                // message.
                if (eRefObject.TargetSignal != null && eRefObject.TargetSignal.IEDName != null
                    && eRefObject.SourceSignal != null && eRefObject.SourceSignal.IEDName != null)
                {
                    // For example, LDInst "LD0", empty Prefix, LNClass "XCBR" and LNInst "1" give
                    // "LD0.XCBR1". That name must match a key of oldFBs or oldHWs under the
                    // dictionaries' own comparer.
                    sourceFBHWName = eRefObject.SourceSignal.LDInst + "." + eRefObject.SourceSignal.Prefix + eRefObject.SourceSignal.LNClass + eRefObject.SourceSignal.LNInst;
                    targetFBHWName = eRefObject.TargetSignal.LDInst + "." + eRefObject.TargetSignal.Prefix + eRefObject.TargetSignal.LNClass + eRefObject.TargetSignal.LNInst;
                    sourceSigName = eRefObject.SourceSignal.GetSignalName();
                    targetSigName = eRefObject.TargetSignal.GetSignalName();

                    // Hendling open and close signal case!
                    if (String.Compare(eRefObject.SourceSignal.LogicalCondition, "Open", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        // Only the first matching condition applies. For example, "Q0.Pos.stVal"
                        // with condition "open" becomes "Q0.PosOpn.stVal", while a name without
                        // ".Pos." or any other condition leaves the name unchanged.
                        sourceSigName = sourceSigName.Replace(".Pos.", ".PosOpn.");
                    }
                    if (String.Compare(eRefObject.SourceSignal.LogicalCondition, "Close", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        sourceSigName = sourceSigName.Replace(".Pos.", ".PosCls.");
                    }
                    if (String.Compare(eRefObject.TargetSignal.LogicalCondition, "Open", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        targetSigName = targetSigName.Replace(".Pos.", ".PosOpn.");
                    }
                    if (String.Compare(eRefObject.TargetSignal.LogicalCondition, "Close", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        targetSigName = targetSigName.Replace(".Pos.", ".PosCls.");
                    }
                    
                    // The search state lives in variables declared outside the loop, so it must be
                    // cleared here or a value from the previous reference would leak into this
                    // one.
                    stopped = false;
                    // Attempt to find Source signal object and target signal object first from FBs and in "LGOSGGIO (gooserx)" case in HWs
                    sourceSigConnectable = null;
                    targetSigConnectable = null;

                    sourceFBHWsig = null;
                    // The source is looked up only when both ends are on the same IED. For
                    // different IEDs it stays null, so such references always end in the GOOSE
                    // branch below.
                    if (String.Compare(eRefObject.TargetSignal.IEDName, eRefObject.SourceSignal.IEDName, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        if (oldFBs.ContainsKey(sourceFBHWName))
                        {
                            // There is no break here: if several outputs of the block share the
                            // name, which is compared case-insensitively, the last one wins.
                            // Signals with an empty type name are ignored.
                            foreach (ISignal sig in oldFBs[sourceFBHWName].GetSignals(Direction.OUTPUT))
                            {
                                if (!String.IsNullOrEmpty(sig.GetTypeDescriptor().InternalTypeName))
                                {
                                    if (String.Compare(sig.GetTypeDescriptor().InternalTypeName, sourceSigName, StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {
                                        sourceSigConnectable = sig;
                                        sourceFBHWsig = sig;
                                    }
                                }
                            }
                        }
                        // A matching hardware output channel overrides the function-block signal
                        // in sourceSigConnectable, while sourceFBHWsig still points to the signal.
                        if (oldHWs.ContainsKey(sourceFBHWName))
                        {
                            foreach (IChannel chan in oldHWs[sourceFBHWName].GetChannels(Direction.OUTPUT))
                            {
                                if (!String.IsNullOrEmpty(chan.GetTypeDescriptor().InternalTypeName))
                                {
                                    if (String.Compare(chan.GetTypeDescriptor().InternalTypeName, sourceSigName, StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {
                                        sourceSigConnectable = chan;
                                    }
                                }
                            }
                        }
                    }
                    // The target is searched by name whether or not the IEDs match, so a cross-IED
                    // reference can still get a local target.
                    if (oldFBs.ContainsKey(targetFBHWName))
                    {
                        foreach (ISignal sig in oldFBs[targetFBHWName].GetSignals(Direction.INPUT))
                        {
                            if (!String.IsNullOrEmpty(sig.GetTypeDescriptor().InternalTypeName))
                            {
                                if (String.Compare(sig.GetTypeDescriptor().InternalTypeName, targetSigName, StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    targetSigConnectable = sig;
                                }
                            }
                        }
                    }
                    if (oldHWs.ContainsKey(targetFBHWName))
                    {
                        // Hardware input channels are tried only if either end is still missing,
                        // or if the source's runtime class is named "Signal". When a channel
                        // source already has a function-block target, that target is kept.
                        if (sourceSigConnectable == null || targetSigConnectable == null || String.Compare(sourceSigConnectable.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0) { 
                            foreach (IChannel chan in oldHWs[targetFBHWName].GetChannels(Direction.INPUT))
                            {
                                if (!String.IsNullOrEmpty(chan.GetTypeDescriptor().InternalTypeName))
                                {
                                    if (String.Compare(chan.GetTypeDescriptor().InternalTypeName, targetSigName, StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {
                                        targetSigConnectable = chan;
                                    }
                                }
                            }
                        }
                    }

                    // Second, find them from adjacent FBs and GOOSE_DESTs
                    if (String.Compare(eRefObject.TargetSignal.IEDName, eRefObject.SourceSignal.IEDName, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        // The fallback runs only when the named source node exists in neither
                        // dictionary. If the node exists but lacks the signal, the source stays
                        // null.
                        if (sourceSigConnectable == null)
                        {
                            if (!oldFBs.ContainsKey(sourceFBHWName) && !oldHWs.ContainsKey(sourceFBHWName))
                            {
                                // Unlike the named lookup, the first match wins here, in the order
                                // the dictionary enumerates its values.
                                foreach (IFunctionBlock fb in oldFBs.Values)
                                {
                                    foreach (ISignal sig in fb.GetSignals(Direction.OUTPUT))
                                    {
                                        if (!String.IsNullOrEmpty(sig.GetTypeDescriptor().InternalTypeName))
                                        {
                                            if (String.Compare(sig.GetTypeDescriptor().InternalTypeName, sourceSigName, StringComparison.InvariantCultureIgnoreCase) == 0)
                                            {
                                                sourceSigConnectable = sig;
                                                stopped = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (stopped)
                                    {
                                        break;
                                    }
                                }
                                // Hardware output channels are scanned only if no function-block
                                // output matched. The source is still null at this point, so the
                                // inner condition lets the scan proceed.
                                if (stopped == false)
                                {
                                    if (sourceSigConnectable == null || targetSigConnectable == null || String.Compare(targetSigConnectable.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {
                                        foreach (IHardwareModule hw in oldHWs.Values)
                                        {
                                            foreach (IChannel chan in hw.GetChannels(Direction.OUTPUT))
                                            {
                                                if (!String.IsNullOrEmpty(chan.GetTypeDescriptor().InternalTypeName))
                                                {
                                                    if (String.Compare(chan.GetTypeDescriptor().InternalTypeName, sourceSigName, StringComparison.InvariantCultureIgnoreCase) == 0)
                                                    {
                                                        sourceSigConnectable = chan;
                                                        stopped = true;
                                                        break;
                                                    }
                                                }
                                            }
                                            if (stopped)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // This fallback mirrors the source one but runs for cross-IED references too.
                    // A GOOSE target can therefore be found by signal name in any local node.
                    if (targetSigConnectable == null)
                    {
                        stopped=false;
                        if (!oldFBs.ContainsKey(targetFBHWName) && !oldHWs.ContainsKey(targetFBHWName))
                        {
                            if (!oldFBs.ContainsKey(targetFBHWName) && !oldHWs.ContainsKey(targetFBHWName))
                            {
                                foreach (IFunctionBlock fb in oldFBs.Values)
                                {
                                    foreach (ISignal sig in fb.GetSignals(Direction.INPUT))
                                    {
                                        if (!String.IsNullOrEmpty(sig.GetTypeDescriptor().InternalTypeName))
                                        {
                                            if (String.Compare(sig.GetTypeDescriptor().InternalTypeName, targetSigName, StringComparison.InvariantCultureIgnoreCase) == 0)
                                            {
                                                targetSigConnectable = sig;
                                                stopped = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (stopped)
                                    {
                                        break;
                                    }
                                }
                                if (stopped == false)
                                {
                                    // Hardware input channels are searched only when no
                                    // function-block input matched, under the same runtime-class
                                    // test used for the named target lookup.
                                    if (sourceSigConnectable == null || targetSigConnectable == null || String.Compare(sourceSigConnectable.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {
                                        foreach (IHardwareModule hw in oldHWs.Values)
                                        {
                                            foreach (IChannel chan in hw.GetChannels(Direction.INPUT))
                                            {
                                                if (!String.IsNullOrEmpty(chan.GetTypeDescriptor().InternalTypeName))
                                                {
                                                    if (String.Compare(chan.GetTypeDescriptor().InternalTypeName, targetSigName, StringComparison.InvariantCultureIgnoreCase) == 0)
                                                    {
                                                        targetSigConnectable = chan;
                                                        stopped = true;
                                                        break;
                                                    }
                                                }
                                            }
                                            if (stopped)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Both ends resolved, which only happens for same-IED references, so this is a
                    // direct local connection.
                    if (sourceSigConnectable != null && targetSigConnectable != null)
                    {
                        // Change the sourceSignal to FBH if case GOOSEIN/MMSGGIO to ExtRef[0]
                        if (sourceFBHWsig != null && String.Compare(targetSigConnectable.GetType().Name,"Signal", StringComparison.InvariantCultureIgnoreCase)!=0 )
                        {
                            sourceSigConnectable = sourceFBHWsig;
                        }

                        // Targets are grouped under their source so that each source appears once
                        // in the map handed to MakeConnections.
                        if (fbhwConnections.ContainsKey(sourceSigConnectable))
                            fbhwConnections[sourceSigConnectable].Add(targetSigConnectable);
                        else
                        {
                            fbhwConnections.Add(sourceSigConnectable, new List<IConnectableObject>());
                            fbhwConnections[sourceSigConnectable].Add(targetSigConnectable);
                        }
                    
                        // See the logical condition if one exist in SCL
                        if (targetSigLogicalCondition.ContainsKey(targetSigName))
                        {
                            // For a repeated target and source name pair, the first reference's
                            // condition is kept and later ones are ignored.
                            if (!targetSigLogicalCondition[targetSigName].ContainsKey(sourceSigName))
                            {
                                targetSigLogicalCondition[targetSigName].Add(sourceSigName, eRefObject.TargetSignal.LogicalCondition);
                            }
                        }
                        else
                        {
                            targetSigLogicalCondition.Add(targetSigName, new Dictionary<string, string>());
                            targetSigLogicalCondition[targetSigName] = new Dictionary<string, string>();
                            targetSigLogicalCondition[targetSigName].Add(sourceSigName, eRefObject.TargetSignal.LogicalCondition);
                        }

                    }
                    else if (String.Compare(eRefObject.TargetSignal.IEDName, eRefObject.SourceSignal.IEDName, StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        // Source on another IED: it is represented by a GooseConnectable named by
                        // signal and IED. The new object is discarded when one for the same key
                        // already exists.
                        GooseConnectable gconOut = new GooseConnectable(sourceSigName, eRefObject.SourceSignal.IEDName);
                        if (gooseConnectables.ContainsKey(eRefObject.SourceSignal.IEDName + "." + sourceSigName))
                        {
                            gconOut = (GooseConnectable)gooseConnectables[eRefObject.SourceSignal.IEDName + "." + sourceSigName];
                        }
                        else
                        {
                            gooseConnectables.Add(eRefObject.SourceSignal.IEDName + "." + sourceSigName, gconOut);
                        }

                        // The target added here is whatever the lookups above produced for this
                        // reference.
                        if (fbhwConnections.ContainsKey(gconOut))
                            fbhwConnections[gconOut].Add(targetSigConnectable);
                        else
                        {
                            fbhwConnections.Add(gconOut, new List<IConnectableObject>());
                            fbhwConnections[gconOut].Add(targetSigConnectable);
                        }
                        
                        // See the logical condition if one exist in SCL
                        if (targetSigLogicalCondition.ContainsKey(targetSigName))
                        {
                            if (!targetSigLogicalCondition[targetSigName].ContainsKey(sourceSigName))
                            {
                                targetSigLogicalCondition[targetSigName].Add(sourceSigName, eRefObject.TargetSignal.LogicalCondition);
                            }
                        }
                        else
                        {
                            targetSigLogicalCondition.Add(targetSigName, new Dictionary<string, string>());
                            targetSigLogicalCondition[targetSigName] = new Dictionary<string, string>();
                            targetSigLogicalCondition[targetSigName].Add(sourceSigName, eRefObject.TargetSignal.LogicalCondition);
                        }
                    }
                    else
                    {
                        // Same IED with at least one end unresolved: a warning is raised only when
                        // the node name is missing from both dictionaries. A node that exists but
                        // lacks the signal is skipped without a message.
                        if (!oldFBs.ContainsKey(sourceFBHWName) && !oldHWs.ContainsKey(sourceFBHWName))
                        {
                            if (!noFBHWList.Contains(sourceFBHWName))
                            {
                                noFBHWList.Add(sourceFBHWName);
                                // A PCMToolMessage of category WARNING is created with the missing
                                // name. The name was added to noFBHWList just before, so repeats
                                // are suppressed.
                                new PCMToolMessage("FunctionBlock or HWModule " + sourceFBHWName + " had connections but it did not exist in application!", Category.WARNING);
                            }
                        }
                        if (!oldFBs.ContainsKey(targetFBHWName) && !oldHWs.ContainsKey(targetFBHWName))
                        {
                            if (!noFBHWList.Contains(targetFBHWName))
                            {
                                noFBHWList.Add(targetFBHWName);
                                new PCMToolMessage("FunctionBlock or HWModule " + targetFBHWName + " had connections but it did not exist in application!", Category.WARNING);
                            }
                        }
                    }
                }
            }

            // Runs once after every reference is processed, passing the source-to-targets map and
            // the per-target logical conditions along with the unchanged inputs.
            MakeConnections(false, fbhwConnections, oldFBs, oldHWs, targetSigLogicalCondition, conversionFunctions, gooseReceiveBlocks);

            // True is returned even when no reference was resolved and only warnings were raised.
            return true;
        }
        #endregion 
    }
}
