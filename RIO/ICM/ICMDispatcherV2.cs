/*
 * Prepares an IED for configuration migration and repairs its configuration afterwards. Before
 * migration it saves the IRF mappings and drops the IED's used-logical-signal type data. After
 * migration it reads values saved on the navigator object: it rebuilds GOOSE receive connections,
 * connects the LECM IRF signal to a DOM module channel and rewrites the stored module order codes.
 * The static ConPackUtilitiesRIO.ICMInProgress flag is cleared when preparation fails and at the
 * end of completion, whether completion succeeds or throws. Helper methods capture the connections
 * of hardware modules as pairs of type-id descriptors and reconnect such pairs by resolving those
 * ids again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.Tools.ICMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ICM
{
    /// <summary>
    /// Migration hook that adds preparation and completion steps on top of ICMDispatcher and serves
    /// four versions of the IIEDConfigurationMigration contract through one set of members.
    /// </summary>
    public class ICMDispatcherV2 : ICMDispatcher, IIEDConfigurationMigration_V3, IIEDConfigurationMigration_V2, IIEDConfigurationMigration, IIEDConfigurationMigration_V4
    {
        /// <summary>
        /// Property indicating whether or not cycle-time changes will be allowed during migration
        /// For the case where the cycle time is decreased, there is a risk that some function blocks will fail to migrate and that the resulting project is then faulty
        /// </summary>
        public bool IsCycleTimeChangeMigrationSupported
        {
            get
            {
                return true;
            }
            // The setter always throws NotSupportedException, so this capability is fixed at true
            // and callers may only read it.
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Reports that execution order is not taken into account during migration; the value is
        /// constant.
        /// </summary>
        public bool IsExecutionOrderConsideredInMigration
        {
            get
            {
                return false;
            }
            // Like the cycle-time property, the value cannot be changed and any assignment throws.
            set
            {
                throw new NotSupportedException();
            }
        }    

        /// <summary>
        /// Saves the IRF mappings first and then cleans the CDS type data. Both steps share one
        /// try, so a failure in either is logged, clears ICMInProgress and returns false instead of
        /// propagating. True is returned only when both steps finish.
        /// </summary>
        public bool PrepareForMigration(IPCMNavigatorStructureObject iedNso)
        {
            try
        {
                DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO.SaveIRFMappings(iedNso);
            CleanCDSData(iedNso);

        }
            catch (Exception ex)
            {
                // Concatenating ex puts the whole exception text, including the stack trace, into
                // the message shown against the IED caption.
                new PCMToolMessage("Error while cleaning the typedata and instance data" + ex, Utility.Logging.Category.Error, "PrepareForMigration", iedNso.Caption);
                ConPackUtilitiesRIO.ICMInProgress = false;
                return false;
            }           
            return true;
        }

        /// <summary>
        /// Drops the SCL type data the IED keeps of its old version (the used logical signals in
        /// SCLTypeDataTable, as the object type's resync handler does), so it is built again from the
        /// migrated configuration. The CDS model itself stays: CompleteConfigurationUpdate reads it.
        /// </summary>
        private void CleanCDSData(IPCMNavigatorStructureObject iedNso)
        {
            const string typeDataTableName = "SCLTypeDataTable";
            const string signalTableName = "UsedLogicalSignals";
            // Deletes only when both the table and the property exist; on an IED without them the
            // method does nothing.
            if (iedNso.Dso.HasPropertyTable(typeDataTableName) && iedNso.Dso.HasProperty(signalTableName, typeDataTableName))
                iedNso.Dso.DeletePropertySpec(signalTableName, typeDataTableName);
        }

       
        /// <summary>
        /// Reconnects pairs captured as ConnectionObject descriptors, where each key is a target
        /// and its value is the source. Each end is resolved again by ids in the current housing or
        /// function blocks. A pair is connected only when both ends resolve; if either is missing,
        /// the pair is skipped without a message.
        /// </summary>
        private void MakeConnections(IHousing housing, IEnumerable<IFunctionBlock> functionBlocks, Dictionary<ConnectionObject, ConnectionObject> connections)
        {
            foreach (KeyValuePair<ConnectionObject, ConnectionObject> connection in connections)
            {
                ConnectionObject targetConnObj = connection.Key;
                ConnectionObject sourceConnObj = connection.Value;

                IConnectableObject target = null;
                IConnectableObject source = null;

                if (targetConnObj.IsHW == true)
                {
                    // A hardware target is found by comparing the module SlotIdentifier with
                    // FunctionInstNum, and then by the INPUT channel whose type object id equals
                    // SignalTypeId.
                    IHardwareModule hardwareModuleTarget = housing.HardwareModules.FirstOrDefault(hwModule => hwModule.SlotIdentifier == targetConnObj.FunctionInstNum);
                    if (hardwareModuleTarget != null)
                    {
                        target = hardwareModuleTarget.GetChannels(Direction.INPUT).FirstOrDefault(channel => channel.GetTypeDescriptor().TypeObjectId.Equals(targetConnObj.SignalTypeId)) as IConnectableObject;
                    }
                }
                else
                {
                    // A function block end must match both the instance number and the block type
                    // id, because several block types can share an instance number.
                    IFunctionBlock functionBlockTarget = functionBlocks.FirstOrDefault(funcBlock => funcBlock.InstanceNumber == targetConnObj.FunctionInstNum && funcBlock.GetTypeDescriptor().TypeObjectId.Equals(targetConnObj.FunctionTypeId));
                    if (functionBlockTarget != null)
                    {
                        target = functionBlockTarget.GetSignals(Direction.INPUT).FirstOrDefault(signal => signal.GetTypeDescriptor().TypeObjectId.Equals(targetConnObj.SignalTypeId)) as IConnectableObject;
                    }
                }

                // Sources are resolved the same way, but from OUTPUT channels or signals, so data
                // flows from source output to target input.
                if (sourceConnObj.IsHW == true)
                {
                    IHardwareModule hardwareModuleSource = housing.HardwareModules.FirstOrDefault(hwModule => hwModule.SlotIdentifier == sourceConnObj.FunctionInstNum);
                    if (hardwareModuleSource != null)
                    {
                        source = hardwareModuleSource.GetChannels(Direction.OUTPUT).FirstOrDefault(channel => channel.GetTypeDescriptor().TypeObjectId.Equals(sourceConnObj.SignalTypeId)) as IConnectableObject;
                    }
                }
                else
                {
                    IFunctionBlock functionBlockSource = functionBlocks.FirstOrDefault(funcBlock => funcBlock.InstanceNumber == sourceConnObj.FunctionInstNum && funcBlock.GetTypeDescriptor().TypeObjectId.Equals(sourceConnObj.FunctionTypeId));
                    if (functionBlockSource != null)
                    {
                        source = functionBlockSource.GetSignals(Direction.OUTPUT).FirstOrDefault(signal => signal.GetTypeDescriptor().TypeObjectId.Equals(sourceConnObj.SignalTypeId)) as IConnectableObject;
                    }
                }

                // Only the first match is used at each step, so duplicate matching modules or
                // signals resolve to one object.
                if (target != null && source != null)
                {
                    source.Connect(target);

                }

            }
        }

        /// <summary>
        /// Records and cuts every connection of the given hardware modules, returning a map of
        /// target descriptor to source descriptor. ConnectionObject keeps reference equality, so
        /// each pair gets its own key and two pairs with equal ids do not clash in Add.
        /// </summary>
        private Dictionary<ConnectionObject, ConnectionObject> GetRemovedConnections(IEnumerable<IHardwareModule> hwModulesToRemove)
        {
            var removedConnections = new Dictionary<ConnectionObject, ConnectionObject>();
            // First pass: connected OUTPUT channels of the modules act as sources, and each object
            // they feed becomes a target.
            var hwInputChannels = from hwModule in hwModulesToRemove
                                  from channel in hwModule.GetChannels(Direction.OUTPUT).Where(channel => ((IConnectableObject)channel).IsConnected())
                                  select channel;

            foreach (var channel in hwInputChannels)
            {
                var targetObjects = ((IConnectableObject)channel).GetTargetObjects();
                // For hardware ends the instance number comes from GetFbInstNo applied to the
                // module's internal type name, not from a block instance number.
                var sourceConnObj = new ConnectionObject { FunctionInstNum = ConPackUtilitiesRIO.GetFbInstNo(channel.HWModule.GetTypeDescriptor().InternalTypeName), FunctionTypeId = channel.HWModule.GetTypeDescriptor().TypeObjectId, SignalTypeId = channel.GetTypeDescriptor().TypeObjectId, IsHW = true };

                foreach (var target in targetObjects)
                {
                    // If a target is neither a channel nor a signal, this empty descriptor, with
                    // empty Guids, instance 0 and IsHW false, is recorded as it is.
                    var targetConnObj = new ConnectionObject();
                    var targetChannel = target as IChannel;
                    if (targetChannel != null)
                    {
                        targetConnObj = new ConnectionObject { FunctionInstNum = ConPackUtilitiesRIO.GetFbInstNo(targetChannel.HWModule.GetTypeDescriptor().InternalTypeName), FunctionTypeId = targetChannel.HWModule.GetTypeDescriptor().TypeObjectId, SignalTypeId = targetChannel.GetTypeDescriptor().TypeObjectId, IsHW = true };
                    }

                    var targetSignal = target as ISignal;
                    if (targetSignal != null)
                    {
                        targetConnObj = new ConnectionObject { FunctionInstNum = targetSignal.FBlock.InstanceNumber, FunctionTypeId = targetSignal.FBlock.GetTypeDescriptor().TypeObjectId, SignalTypeId = targetSignal.GetTypeDescriptor().TypeObjectId, IsHW = false };
                    }

                    // The descriptor is built before the disconnect, while the channel and its
                    // module are still readable as connected objects.
                    target.Disconnect(channel as IConnectableObject);
                    removedConnections.Add(targetConnObj, sourceConnObj);
                }
            }

            //Input 
            var hwOutputChannels = from hwModule in hwModulesToRemove
                                   from channel in hwModule.GetChannels(Direction.INPUT).Where(channel => ((IConnectableObject)channel).IsConnected())
                                   select channel;

            // Second pass: connected INPUT channels of the modules act as targets, and each object
            // that feeds them is recorded as a source and then disconnected.
            foreach (var channel in hwOutputChannels)
            {
                var sourceObjects = ((IConnectableObject)channel).GetSourceObjects();
                var targetConnObj = new ConnectionObject { FunctionInstNum = ConPackUtilitiesRIO.GetFbInstNo(channel.HWModule.GetTypeDescriptor().InternalTypeName), FunctionTypeId = channel.HWModule.GetTypeDescriptor().TypeObjectId, SignalTypeId = channel.GetTypeDescriptor().TypeObjectId, IsHW = true };
                foreach (var source in sourceObjects)
                {
                    var sourceConnObj = new ConnectionObject();
                    var sourceChannel = source as IChannel;
                    if (sourceChannel != null)
                    {
                        sourceConnObj = new ConnectionObject { FunctionInstNum = ConPackUtilitiesRIO.GetFbInstNo(sourceChannel.HWModule.GetTypeDescriptor().InternalTypeName), FunctionTypeId = sourceChannel.HWModule.GetTypeDescriptor().TypeObjectId, SignalTypeId = sourceChannel.GetTypeDescriptor().TypeObjectId, IsHW = true };
                    }

                    var sourceSignal = source as ISignal;
                    if (sourceSignal != null)
                    {
                        sourceConnObj = new ConnectionObject { FunctionInstNum = sourceSignal.FBlock.InstanceNumber, FunctionTypeId = sourceSignal.FBlock.GetTypeDescriptor().TypeObjectId, SignalTypeId = sourceSignal.GetTypeDescriptor().TypeObjectId, IsHW = false };
                    }

                    ((IConnectableObject)channel).Disconnect(source);
                    removedConnections.Add(targetConnObj, sourceConnObj);

                }
            }
            return removedConnections;
        }

        /// <summary>
        /// Re Creates the Goose Connections after the Migration
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="gooseConnections"></param>
        /// <param name="cds"></param>

        private void ReCreateGooseConnections(IPCMNavigatorStructureObject nso, Dictionary<string, List<string>> gooseConnections, IPCMConfigurationDataServer cds)
        {

            // A null or empty map means nothing was saved before migration, so no lookups are made
            // and nothing is stored.
            if (gooseConnections == null || gooseConnections.Count == 0)
                return;

            string strGooseFb = string.Empty;
            Dictionary<string, List<string>> gooseInputFbMapping = new Dictionary<string, List<string>>();
            Dictionary<string, List<string>> gooseFbInputMapping = new Dictionary<string, List<string>>();

            var iedBefore = cds.GetRootIEDObject(nso);
            var iedApp = iedBefore.Applications[0];
            var iedHousing = iedBefore.Housing;
            try
            {
                // Collects GOOSERCV function blocks from every application of the root IED, so
                // blocks spread over applications can all be assigned.
                List<IFunctionBlock> iedFunctions = new List<IFunctionBlock>();
                var applications = cds.GetRootIEDObject(nso).Applications;
                foreach (var app in applications)
                {
                    iedFunctions.AddRange(cds.GetRootIEDObject(nso).GetFunctions(app).Where(x => x.GetTypeDescriptor().InternalTypeName.StartsWith("GOOSERCV")).ToList());
                }

                // Names have the form InternalTypeName_InstanceNumber and are ordered numerically
                // by instance, for example GOOSERCV_BIN_2 before GOOSERCV_BIN_10.
                var gooseBinFBs = iedFunctions.Where(func => func.GetTypeDescriptor().InternalTypeName.StartsWith("GOOSERCV_BIN")).OrderBy(func => func.InstanceNumber).Select(function => function.GetTypeDescriptor().InternalTypeName + "_" + function.InstanceNumber);

                var gooseMVFbs = iedFunctions.Where(func => func.GetTypeDescriptor().InternalTypeName.StartsWith("GOOSERCV_MV")).OrderBy(func => func.InstanceNumber).Select(function => function.GetTypeDescriptor().InternalTypeName + "_" + function.InstanceNumber);

                // An input counts as binary when its first saved value starts with DO, and as
                // measured-value when it starts with AO. Inputs with an empty list fall into
                // neither group.
                var gooseBinInputs = gooseConnections.Where(gooseInput => gooseInput.Value.Count > 0 && gooseInput.Value[0].StartsWith("DO")).Select(goose => goose.Key);
                var gooseMVInputs = gooseConnections.Where(gooseInput => gooseInput.Value.Count > 0 && gooseInput.Value[0].StartsWith("AO")).Select(goose => goose.Key);

                // Each binary input takes the first block name not yet assigned to any input. With
                // blocks _1 and _2 and inputs A, B and C, A gets _1, B gets _2, and C gets a
                // message and no block.
                foreach (var binInput in gooseBinInputs)
                {
                    List<string> updateList = new List<string>();
                    gooseInputFbMapping.ForEach(x => x.Value.ForEach(y => updateList.Add(y)));
                    strGooseFb = gooseBinFBs.Except(updateList).FirstOrDefault();
                    if (string.IsNullOrEmpty(strGooseFb))
                    {
                        new PCMToolMessage("Unable to Find Binary Goose Bin to Map Goose Input < " + binInput + " >");
                        continue;
                    }
                    if (!gooseInputFbMapping.ContainsKey(binInput))
                    {
                        gooseInputFbMapping.Add(binInput, new List<string>() { strGooseFb });
                        new PCMToolMessage("Goose Input < " + binInput + " > and Goose FB < " + strGooseFb + " >");
                        if (!gooseFbInputMapping.ContainsKey(strGooseFb))
                            if (gooseConnections.ContainsKey(binInput))
                                gooseFbInputMapping.Add(strGooseFb, gooseConnections[binInput]);
                    }
                }

                // Measured-value inputs are assigned in the same way from the GOOSERCV_MV blocks,
                // sharing the same record of used block names.
                foreach (var mvInput in gooseMVInputs)
                {
                    List<string> updateList = new List<string>();
                    gooseInputFbMapping.ForEach(x => x.Value.ForEach(y => updateList.Add(y)));
                    strGooseFb = gooseMVFbs.Except(updateList).FirstOrDefault();
                    if (string.IsNullOrEmpty(strGooseFb))
                    {
                        new PCMToolMessage("Unable to Find Binary Goose Bin to Map Goose Input < " + mvInput + " >");
                        continue;
                    }
                    if (!gooseInputFbMapping.ContainsKey(mvInput))
                    {
                        gooseInputFbMapping.Add(mvInput, new List<string>() { strGooseFb });
                        new PCMToolMessage("Goose Input < " + mvInput + " > and Goose FB < " + strGooseFb + " >");
                        if (!gooseFbInputMapping.ContainsKey(strGooseFb))
                            if (gooseConnections.ContainsKey(mvInput))
                                gooseFbInputMapping.Add(strGooseFb, gooseConnections[mvInput]);

                    }
                }

                // Passes the input-to-block assignment to the GOOSE connection utility before the
                // block outputs are wired to hardware below.
                ConPackUtilitiesRIO connPackUtilities = new ConPackUtilitiesRIO();
                connPackUtilities.AddGOOSEConnections(nso, gooseInputFbMapping);

                // For each assigned block, its output signal named OUT is connected to every
                // hardware INPUT channel listed for the input it received.
                foreach (var item in gooseFbInputMapping)
                {
                    var availableFBs = iedFunctions.Where(func => (func.GetTypeDescriptor().InternalTypeName + "_" + func.InstanceNumber).Equals(item.Key));
                    var firstFB = availableFBs.FirstOrDefault();
                    if (firstFB != null)
                    {
                        var outSignal = firstFB.GetSignals(Direction.OUTPUT).Where(sig => sig.Name.Equals("OUT")).FirstOrDefault();
                        foreach (var signal in item.Value)
                        {
                            var hwModules = iedHousing.HardwareModules;
                            foreach (var hwModule in hwModules)
                            {
                                var channels = hwModule.GetChannels(Direction.INPUT);
                                foreach (var channel in channels)
                                {
                                    // The saved strings are compared with channel internal type
                                    // name plus underscore plus module identifier, so module
                                    // renumbering during migration prevents a match.
                                    if (signal.Equals(channel.GetTypeDescriptor().InternalTypeName + "_" + channel.HWModule.ModuleIdentifier))
                                    {
                                        if (outSignal != null)
                                        {
                                            (outSignal as IConnectableObject).Connect(channel as IConnectableObject);
                                            new PCMToolMessage("Connection Made Between Source < " + item.Key + " > and Target < " + signal + " >");
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
                // Persists all new connections in one store after the loops.
                cds.Store(nso, null);
            }
            catch (Exception ex)
            {
                // Any failure is only reported as a warning, so migration completion goes on to
                // the IRF and order-code steps.
                new PCMToolMessage(resourceManager.GetString("ErrorInGooseAfterMigration") + ": " + ex.Message, Utility.Logging.Category.Warning);
            }
        }

        public bool IEDConfigurationMigrationCompleted(IPCMNavigatorStructureObject nso, bool isSuccess)
        {
            try
            {
                // The configuration data server is fetched by service name and passed to each
                // restoring step.
                var cds = nso.Kernel.GetServiceTool("ConfigurationDataServer") as IPCMConfigurationDataServer;

                // Starts as an empty map, which ReCreateGooseConnections treats as nothing to
                // restore if the property read leaves it unchanged.
                Object conProp = new Dictionary<string, List<string>>();
                nso.TryGetPropertyValue("GooseConnectionBeforeICM", ref conProp);

                if (conProp != null)
                    ReCreateGooseConnections(nso, (Dictionary<string, List<string>>)conProp, cds);

                var irfModuleProperty = "IRFModuleNumber";
                var irfChannelNoProperty = "IRFChannelNumber";
                Object classNameObj = 0;
                if (nso.TryGetPropertyValue(irfModuleProperty, ref classNameObj))
                {
                    // The IRF mapping runs only when both the module number and the channel number
                    // were stored and convert to values above zero, for example 2 and 5.
                    if (classNameObj !=null && Convert.ToInt32(classNameObj) > 0)
                    {
                        Object irfIedRefObj = 0;
                    if (nso.TryGetPropertyValue(irfChannelNoProperty, ref irfIedRefObj))
                    {
                        if (irfIedRefObj !=null && Convert.ToInt32(irfIedRefObj) > 0)
                        {
                          MapIRFSignalToDigitalOutput(nso, cds, Convert.ToInt32(classNameObj), Convert.ToInt32(irfIedRefObj));
                        }
                    }
                    }
                }

                // Order codes are rewritten after the connection steps and before the flag is
                // cleared.
                UpdateModuleOrderCodeAfrerMigration(nso);

                ConPackUtilitiesRIO.ICMInProgress = false;
                return false;//no need to call again for matching the iec
            }
            catch (Exception ex)
            {
                // The flag is cleared before rethrowing, so a failed completion does not leave
                // migration marked as in progress.
                ConPackUtilitiesRIO.ICMInProgress = false;
                new PCMToolMessage("Error while completing migration " + ex, Utility.Logging.Category.Error, "ConnPack", nso.Caption);
                throw;
            }
        }

        /// <summary>
        /// Updates ModuleOrderCodes after the Migration
        /// </summary>
        /// <param name="nso">Selected IED Nso</param>
        private void UpdateModuleOrderCodeAfrerMigration(IPCMNavigatorStructureObject nso)
        {
            try
            {
                // The default replacement front code is LAG. An LBE or LBF code switches it to
                // LBG.
                string strReplacePDOM = "LAG";
                object ObjModuleOrdercode = new Dictionary<int, string>();
                if (nso.TryGetPropertyValue("moduleOrderCodes", ref ObjModuleOrdercode))
                {
                    string strFPCode = string.Empty;
                    int intPKeyNumber = -1;
                    // The stored value must be a Dictionary<int, string>; any other type makes the
                    // cast throw, which the catch below logs.
                    Dictionary<int, string> pcmCompCodes = (Dictionary<int, string>)ObjModuleOrdercode;
                    List<int> listFFOrderKeys = new List<int>();
                    foreach (KeyValuePair<int, string> item in pcmCompCodes)
                    {
                        // Each value must have at least three characters, or Substring throws and
                        // nothing is written back. When several front codes match, the last one in
                        // enumeration order wins.
                        switch (item.Value.Substring(0, 3))
                        {
                            case "LAA":
                                strFPCode = "LAA";
                                intPKeyNumber = item.Key;
                                break;
                            case "LAB":
                                strFPCode = "LAB";
                                intPKeyNumber = item.Key;
                                break;
                            case "LAC":
                                strFPCode = "LAC";
                                intPKeyNumber = item.Key;
                                break;
                            case "LAD":
                                strFPCode = "LAD";
                                intPKeyNumber = item.Key;
                                break;
                            case "LAE":
                                strFPCode = "LAE";
                                intPKeyNumber = item.Key;
                                break;
                            case "LBE":
                                strFPCode = "LBE";
                                intPKeyNumber = item.Key;
                                strReplacePDOM = "LBG";
                                break;
                            case "LAF":
                                strFPCode = "LAF";
                                intPKeyNumber = item.Key;
                                break;
                            case "LBF":
                                strFPCode = "LBF";
                                intPKeyNumber = item.Key;
                                strReplacePDOM = "LBG";
                                break;
                        }
                        // Keys are only collected here, because the dictionary cannot be changed
                        // while the foreach is enumerating it.
                        if (item.Value.StartsWith("FFAA") || item.Value.StartsWith("FFAB") || item.Value.StartsWith("FFAC"))
                        {
                            listFFOrderKeys.Add(item.Key);
                        }

                    }

                    // Every occurrence of FFAA, FFAB or FFAC in these values becomes FFAD, for
                    // example FFAB12 becomes FFAD12.
                    foreach (int key in listFFOrderKeys.Where(key => pcmCompCodes.ContainsKey(key)))
                    {
                        pcmCompCodes[key] = pcmCompCodes[key].Replace("FFAA", "FFAD").Replace("FFAB", "FFAD").Replace("FFAC", "FFAD");
                    }
                    // Runs only if a front code was seen. Replace affects each occurrence of the
                    // code in that value, so LACX becomes LAGX.
                    if (!(intPKeyNumber < 0))
                    {
                        pcmCompCodes[intPKeyNumber] = pcmCompCodes[intPKeyNumber].Replace(strFPCode, strReplacePDOM);
                    }
                    // Writes the whole dictionary back, including entries that were not changed.
                    nso.SetPropertyValue("moduleOrderCodes", typeof(Dictionary<int, string>), pcmCompCodes);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a bad order code list never fails migration
                // completion.
                new PCMToolMessage("Failed to Updae the Module Ordercode after migration " + ex, Utility.Logging.Category.Error, "ConnPack", nso.Caption);
            }


        }

        /// <summary>
        /// Maps IRF Signal to Digital Modules
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="cds"></param>
        private static void MapIRFSignalToDigitalOutput(IPCMNavigatorStructureObject nso, IPCMConfigurationDataServer cds, int moduleNumber, int channelNumber)
        {
            // Connects the internal IRF signal of the LECM block to the internal channel
            // channelNumber of the DOM module at the computed rack position, and stores only when
            // a connection is made.
            var strIrfSignal = "IRF";
            var strLECMFBName = "LECM";
            var strPDomCode = string.Empty;
            var strModulePositionInformation = "ModulesPosInformation";

            //First get signal
            IConnectableObject sourceConnObj = null;
            IConnectableObject endConnObj = null;
            Dictionary<string, int> dicOrderCodes = new Dictionary<string, int>();
            //Get FB Signal       
            var iedApps = cds.GetRootIEDObject(nso).Applications;
            foreach (var iedApp in iedApps)
            {
                // Applications without functions, without an LECM block or without internal
                // signals are skipped instead of failing.
                var iedAppFuctions = cds.GetRootIEDObject(nso).GetFunctions(iedApp);
                if (iedAppFuctions == null)
                    continue;

                // SingleOrDefault throws if one application holds more than one LECM block; the
                // caller catches this, logs it and rethrows.
                var lecFuntion =
                    iedAppFuctions.Where(x => x.GetTypeDescriptor().InternalTypeName.Equals(strLECMFBName))
                        .SingleOrDefault();

                if (lecFuntion == null)
                    continue;

                var internalSignals = lecFuntion.GetSignals(Direction.INTERNAL);
                if (internalSignals == null)
                    continue;

                // If several IRF signals are found across applications, the last one found is
                // used.
                foreach (var signal in internalSignals.Where(signal => signal.Name.Equals(strIrfSignal)))
                {
                    sourceConnObj = (signal as IConnectableObject);
                }
            }
            // Load ModulePosition Information
            if (nso.Dso.HasProperty(strModulePositionInformation))
                dicOrderCodes = (Dictionary<string, int>)nso.Dso.GetPropertyValue(strModulePositionInformation);
            if (dicOrderCodes == null)
                dicOrderCodes = new Dictionary<string, int>();

            // PSM modules count toward the position. With module number 2 and one PSM entry the
            // position is 2 + 1 + 1 = 4.
            var actualPosition = moduleNumber + (Convert.ToInt32(dicOrderCodes.Count(x => x.Key.Contains("PSM")))) + 1; //We need include PSM modules

            // The module code is the key stored at that position. Two keys with the same position
            // make SingleOrDefault throw.
            if (dicOrderCodes.Any(x => x.Value.Equals(actualPosition)))
                strPDomCode = dicOrderCodes.SingleOrDefault(x => x.Value.Equals(actualPosition)).Key;

            //Get Digital Modules
            if (!(string.IsNullOrEmpty(strPDomCode)) && strPDomCode.Contains("DOM"))
            {
                // Every housing module whose internal type name equals that key is searched, and
                // the last matching channel is the one kept.
                var hardwareModules = cds.GetRootIEDObject(nso).Housing.HardwareModules;
                foreach (var hardwareModule in hardwareModules)
                {
                    if (hardwareModule.GetTypeDescriptor().InternalTypeName.Equals(strPDomCode))
                    {
                        var channelsIn = hardwareModule.GetChannels(Direction.INTERNAL);
                        foreach (var channel in channelsIn)
                        {
                            // Internal channels are matched by their hardware channel number, not
                            // by name.
                            if (channel.GetTypeDescriptor().HwChannelNr.Equals(channelNumber))
                            {
                                endConnObj = channel as IConnectableObject;
                            }
                        }
                    }
                }
            }

            if (sourceConnObj != null && endConnObj != null)
            {
                // An already connected channel is left alone, so running the method again adds no
                // second connection.
                if (!endConnObj.IsConnected())
                {
                    sourceConnObj.Connect(endConnObj);
                    cds.Store(nso, null);
                }
            }
        }

        #region Private Classes

        /// <summary>
        /// Identifies one end of a connection by ids instead of by object, so the end can be found
        /// again after migration has rebuilt the objects.
        /// </summary>
        private class ConnectionObject
        {
            public Guid FunctionTypeId { get; set; }
            public Guid SignalTypeId { get; set; }
            /// <summary>
            /// Block instance number for signals, or the value derived from the module type name
            /// for hardware ends, which IsHW marks.
            /// </summary>
            public int FunctionInstNum { get; set; }
            public bool IsHW { get; set; }
        }

        #endregion
    }
}
