/*
 * Builds export records that describe function block calls, GOOSE subscriptions and their signal
 * connections. GetACTCallFromFB turns one function block into an ACTCall holding its name,
 * worksheet, glue flag, execution group and one OP per connected output target, then
 * FillSignalInfoFromFunction adds per-signal deviations from the type defaults.
 * GetGOOSECALLFromApplication walks received GOOSE IEDs down to data attributes and emits one OP
 * per target. Both rely on GetStreamLined_CdsActSignalName and GetFBNameFromConnObject, which
 * append the instance number only when the type name has no dot.
 */
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {
        //UniqueId for Magic-Logic POU, if POU number changes we need to change this value as well


        private List<OP> GetGOOSECALLFromApplication(IPCMNavigatorStructureObject nso)
        {
            // Collects one OP per (GOOSE data attribute, connected target) pair.
            List<OP> gooseCalls = new List<OP>();

            var gooseReceiveIEDs = GetGooseReceivedIEDs(nso);

            // Flattens IED to logical device, node, data object and attribute, keeping only
            // attributes with at least one target. IEDName and LDInst are joined without a dot, so
            // IED "IED1", LDInst "LD0", LN "LLN0", DO "Beh", DA "stVal" gives
            // "IED1LD0.LLN0.Beh.stVal". Targets is a lazy LINQ sequence, evaluated when the loops
            // below enumerate it.
            var flattenedGooseTuple =
                gooseReceiveIEDs
                .SelectMany(
                gooseIED => gooseIED.LogicalDevices,
                (gooseIED, gooseLD) => new { gooseIED, gooseLD })
                .SelectMany(b => b.gooseLD.LogicalNodes, (b, gooseLN) => new { b, gooseLN })
                .SelectMany(b => b.gooseLN.DataObjects, (b, gooseDO) => new { b, gooseDO })
                .SelectMany(b => b.gooseDO.DataAttributes, (b, gooseDA) => new { b, gooseDA })
                .Where(b => b.gooseDA.GetTargetObjects().Length > 0)
                .Select(b => new
                {
                    Source = b.b.b.b.gooseIED.IEDName + b.b.b.b.gooseLD.LDInst + "." + b.b.b.gooseLN.LNName + "." + b.b.gooseDO.DOIName + "." + b.gooseDA.DAIName,
                    Targets = b.gooseDA.GetTargetObjects().Select(conn =>
                    {
                        // Targets are receiving ends, so they are named with the Input prefix
                        // rule.
                        return GetStreamLined_CdsActSignalName(conn, Direction.Input);
                    })
                });

            OP op;
            // Every GOOSE OP gets the fixed execution group "A", unlike function block OPs, which
            // leave EG empty.
            foreach (var goosePair in flattenedGooseTuple)
            {
                foreach (string target in goosePair.Targets)
                {
                    op = new OP();
                    op.s = goosePair.Source;
                    op.t = target;
                    op.EG = "A";
                    gooseCalls.Add(op);
                }
            }
            return gooseCalls;
        }

        /// <summary>
        /// Builds the ACTCall for one function block: identity fields first, then one OP per
        /// connected output target, then signal deviations.
        /// </summary>
        private ACTCall GetACTCallFromFB(IFunctionBlock fb, Dictionary<double, Dictionary<string, List<string>>> taskFDMappings)
        {
            // Shared ref slot for GetFBNameFromConnObject, so each OP copies the internal type
            // name it set for the current connection.
            string targetFBInternalName = string.Empty;
            ACTCall actCall = new ACTCall();
            actCall.InternalName = fb.GetTypeDescriptor().InternalTypeName;
            // Type names without a dot get the instance number appended, e.g. "AND" with instance
            // 3 becomes "AND.3"; dotted names are kept as they are.
            actCall.Name = actCall.InternalName.Contains(".") ? actCall.InternalName : string.Concat(actCall.InternalName, ".", fb.InstanceNumber);
            actCall.WorkSheetInfo = GetConnectedWorksheetForFB(fb);
            // Marks the call as glue when its POU name equals MAGIC_LOGIC_POU_NUMBER, ignoring
            // case.
            actCall.IsGlue = fb.POU.Name.Equals(MAGIC_LOGIC_POU_NUMBER, StringComparison.InvariantCultureIgnoreCase);
            actCall.UserDefinedName = fb.Name;
            actCall.Visibility = (int)fb.Visibility;
            actCall.inst = fb.InstanceNumber;
            actCall.ExecOrder = fb.ExecutionOrder;
            // Execution group is chosen from the task cycle time; see GetEGForFunction.
            actCall.EG = GetEGForFunction(actCall.InternalName, fb.POU.Task.CycleTimeMs, taskFDMappings);
            foreach (ISignal outSig in fb.GetSignals(Direction.Output))
            {
                // Unconnected outputs produce no OP.
                if ((outSig as IConnectableObject).IsConnected())
                {
                    foreach (IConnectableObject connection in (outSig as IConnectableObject).GetTargetObjects())
                    {
                        OP pair = new OP();
                        pair.s = GetStreamLined_CdsActSignalName(outSig as IConnectableObject, Direction.Output);
                        pair.t = GetStreamLined_CdsActSignalName(connection, Direction.Input);
                        pair.EG = string.Empty;
                        pair.TargetFBName = GetFBNameFromConnObject(connection, ref targetFBInternalName);
                        pair.TargetFBInternalName = targetFBInternalName;
                        // The target name is empty when the connection is neither an ISignal nor
                        // an IChannel, and such OPs are dropped.
                        if (!string.IsNullOrEmpty(pair.t))
                            actCall.OPs.Add(pair);
                    }
                }
            }
            FillSignalInfoFromFunction(fb, ref actCall);
            return actCall;
        }

        /// <summary>
        /// Adds a SignalInfo only for signals whose visibility, name or inversion differs from the
        /// signal type's defaults, so unchanged signals are left out of the export.
        /// </summary>
        private void FillSignalInfoFromFunction(IFunctionBlock fb, ref ACTCall funcCall)
        {
            string xsdName = string.Empty;
            string xmlSignalMapping = string.Empty;
            string nameInXML = string.Empty;
            string onExportTagFB = string.Empty;
            Direction dir = Direction.Input;
            bool activateNode = false;
            // Two passes: i = 0 reads inputs, i = 1 reads outputs; dir stays Output after the
            // switch.
            for (int i = 0; i < 2; i++)
            {
                if (i == 1)
                    dir = Direction.Output;
                foreach (ISignal sig in fb.GetSignals(dir))
                {
                    onExportTagFB = string.Empty;
                    activateNode = false;
                    SignalInfo sigInfo = new SignalInfo();
                    sigInfo.Name = sig.GetTypeDescriptor().InternalTypeName;
                    sigInfo.Direction = (int)dir;
                    // Visibility is written only when it differs from the type; otherwise the
                    // field keeps its default.
                    if (!sig.Visibility.Equals(sig.GetTypeDescriptor().Visibility))
                    {
                        activateNode = true;
                        sigInfo.Visibility = (int)sig.Visibility;
                    }
                    // Case-sensitive comparison, so a rename that only changes letter case still
                    // counts as user-defined.
                    if (!(sig as ICDSObject).Name.Equals(sig.GetTypeDescriptor().Name, StringComparison.InvariantCulture))
                    {
                        activateNode = true;
                        sigInfo.UserDefinedName = (sig as ICDSObject).Name;
                    }
                    // Inversion is read when major > 2 or minor > 7, e.g. 1.8 and 3.0 qualify
                    // while 2.7 does not.
                    if (_kernelVersion.Major > 2 || _kernelVersion.Minor > 7)
                    {
                        sigInfo.IsInverted = FetchSignalInversionInfo(sig);
                        if (sigInfo.IsInverted)
                            activateNode = true;
                    }
                    //Export file: changes handling
                    if (activateNode)
                    {
                        funcCall.SignalDetails.Add(sigInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Only ISignal_v3 exposes inversion; any other signal is reported as not inverted.
        /// </summary>
        private bool FetchSignalInversionInfo(ISignal sig)
        {
            if (sig is ISignal_v3)
            {
                if ((sig as ISignal_v3).IsInverted)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the display name of the block owning conn and writes its internal type name to
        /// fbTypeName. For an object that is neither a channel nor a signal, it returns an empty
        /// name and leaves fbTypeName unchanged.
        /// </summary>
        private string GetFBNameFromConnObject(IConnectableObject conn, ref string fbTypeName)
        {
            string fbName = string.Empty;
            string separator = ".";
            if (conn is IChannel)
            {
                // Channels are named after their hardware module's function type.
                fbTypeName = (conn as IChannel).HWModule.GetTypeDescriptor().FunctionType.InternalTypeName;
                fbName = fbTypeName; // -- No such thing as instance number for IO channels
            }
            else if (conn is ISignal)
            {
                fbTypeName = (conn as ISignal).FBlock.GetTypeDescriptor().InternalTypeName;
                // Same naming rule as ACTCall.Name: the instance number is appended only to
                // undotted type names.
                if (fbTypeName.Contains(separator))
                {
                    fbName = fbTypeName;
                }
                else
                {
                    fbName = string.Concat(fbTypeName, separator, (conn as ISignal).FBlock.InstanceNumber);
                }
            }

            return fbName;
        }

        /// <summary>
        /// For undotted logic-function or GOOSE block types it yields
        /// "&lt;type&gt;.&lt;instance&gt;.&lt;O|I&gt;&lt;signal&gt;", e.g. block "OR", instance 5,
        /// output "OUT" gives "OR.5.OOUT". Otherwise it yields the signal or channel type name
        /// alone, and an empty string for other objects.
        /// </summary>
        private string GetStreamLined_CdsActSignalName(IConnectableObject connection, Direction dir)
        {
            string cdsActSignalName = string.Empty;
            string separator = ".";
            if (connection is ISignal)
            {
                cdsActSignalName = ((ISignal)connection).FBlock.GetTypeDescriptor().InternalTypeName;
                if (!cdsActSignalName.Contains(separator) && (IsLogicFunction(cdsActSignalName) || cdsActSignalName.StartsWith("GOOSE")) )
                {
                    cdsActSignalName = string.Concat(cdsActSignalName, separator, ((ISignal)connection).FBlock.InstanceNumber);
                    cdsActSignalName = cdsActSignalName + separator + (dir == Direction.Output ? "O" : "I");
                    cdsActSignalName += ((ISignal)connection).GetTypeDescriptor().InternalTypeName;
                }
                else
                {
                    cdsActSignalName = ((ISignal)connection).GetTypeDescriptor().InternalTypeName;
                }
            }
            else if (connection is IChannel)
            {
                cdsActSignalName = ((IChannel)connection).GetTypeDescriptor().InternalTypeName;
            }
            return cdsActSignalName;
        }

        /// <summary>
        /// Looks up the execution group for a function name, with tasks keyed by exact cycle time.
        /// If the cycle time is present, it returns only the first group listing funcName for that
        /// task and does not search other tasks. If it is absent, it scans every task in dictionary
        /// order and takes the first match. It returns empty when nothing matches.
        /// </summary>
        private string GetEGForFunction(string funcName, double taskTime, Dictionary<double, Dictionary<string, List<string>>> taskFDMappings)
        {
            string egName = string.Empty;
            if (taskFDMappings.ContainsKey(taskTime))
            {
                var egFB = taskFDMappings[taskTime];
                foreach (var eg in egFB)
                {
                    if (eg.Value.Contains(funcName))
                    {
                        egName = eg.Key;
                        break;
                    }
                    else
                        continue;
                }
            }
            else
            {
                if (taskFDMappings.Count > 0)
                {
                    foreach (var egFB in taskFDMappings)
                    {
                        var taskGC = egFB.Value;
                        foreach (var eg in taskGC)
                        {
                            if (eg.Value.Contains(funcName))
                            {
                                egName = eg.Key;
                                break;
                            }
                        }

                        // Stops the outer scan after the first match found in any task.
                        if (!string.IsNullOrEmpty(egName))
                            break;

                    }
                }
            }
            return egName;
        }

        /// <summary>
        /// Returns the name of the first worksheet among the block's source objects, or empty when
        /// there are none or the array is null.
        /// </summary>
        private string GetConnectedWorksheetForFB(IFunctionBlock fb)
        {
            IConnectableObject[] connections = (fb as IConnectableObject).GetSourceObjects();
            if (connections != null)
            {
                foreach (IConnectableObject connection in connections)
                {
                    if (connection is IWorksheet)
                        return (connection as IWorksheet).Name;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Null-safe variant for any connectable object; the loop returns on its first worksheet.
        /// </summary>
        public string GetConnectedWorksheet(IConnectableObject fb)
        {
            if (fb == null)
                return string.Empty;

            IConnectableObject[] connections = fb.GetSourceObjects();
            if (connections != null)
            {
                foreach (IWorksheet connection in connections.OfType<IWorksheet>())
                {
                    return connection.Name; 
                }
            }
            return string.Empty;
        }
    }
}
