/*
 * Writes an IED's applications and hardware wiring from the configuration data store into a device
 * target XML file. The public method first gathers function blocks, per-function maps and hardware
 * modules. It then derives two external-reference lists: plain bindings, and logic-aware ones that
 * also carry execution order and task cycle time. The plain list goes into the loaded target
 * document. When requested, the logic list becomes a tACT section that is attached to the
 * document, which is then saved and finished by CreateTargetFile. The private collectors walk each
 * connected output to its targets and settle a logic type and negation. They build ExtRefSignal
 * endpoints and keep one reference per source/destination type pair.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;


using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;

using System.Resources;
using System.Net.NetworkInformation;
using DRAVEVIO.PCM.Utility.Exceptions;
using System.Data;
using DRAVEVIO.PCM.Utility.Logging;

#endregion




namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    // =======================================================================

    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {
        #region Public methods

        /// <summary>
        /// Returns true only when every step, including the final CreateTargetFile call, completes
        /// without throwing. Any exception ends in false. targetFile is loaded, edited and saved in
        /// place, so it must already exist as XML. typeDataFile feeds both the conversion-function
        /// list and the tACT function-block section.
        /// </summary>
        public bool WriteApplicationFromCDSToFile(IIED currentIED, string typeDataFile, string targetFile, IPCMNavigatorStructureObject nso,
                                                  bool writeACTSection, string primSNTPAddress, string secSNTPAddress, string gatewayAddress, string rearPortIP, string subnet)
        {
            // These collections are filled step by step below, mostly through ref parameters.
            // Their contents at each call depend on the order of the calls that precede it.
            List<ExtRefObject> extRefsBindFile = new List<ExtRefObject>();
            List<ExtRefObject> extRefsBindFileLogics = new List<ExtRefObject>();
            List<ExtRefObject> extRefsBindFileConversion = new List<ExtRefObject>();
            List<ExtRefObject> extRefsBindFileLogicsConversion = new List<ExtRefObject>();
            List<string> uniqueFunctionBlocks = new List<string>();
            Dictionary<string, IFunctionBlock> newFBs = new Dictionary<string, IFunctionBlock>();
            Dictionary<string, IHardwareModule> newHWs = new Dictionary<string, IHardwareModule>();
            Dictionary<string, string> lnFDMappings = new Dictionary<string, string>();
            Dictionary<string, int> FBExecutionOrder = new Dictionary<string, int>();
            Dictionary<string, string> FunctionInstanceInternalTypeNameMappings = new Dictionary<string, string>();
            Dictionary<string, int> FunctionInstanceNumberMappings = new Dictionary<string, int>();
            Dictionary<string, int> convertFBUnconnectedOutput = new Dictionary<string, int>();
            List<string> fb2SigConversion = new List<string>();
            Dictionary<string, string> f2fConversion = new Dictionary<string, string>();

            try
            {
                // The conversion-function names read here are passed to every extraction step so
                // each one can recognise conversion blocks.
                List<string> conversionFunctions = GetConversionFunctions(typeDataFile);

                // The FB dictionary and the function-info maps are passed by ref, so entries from
                // all applications accumulate into one set before any references are extracted.
                foreach (IApplication app in currentIED.Applications)
                {
                    GetFBsFromApplication(app, ref newFBs, conversionFunctions);
                    FillFunctionsInfoFromApp(app, ref FBExecutionOrder, ref FunctionInstanceInternalTypeNameMappings, ref FunctionInstanceNumberMappings, ref convertFBUnconnectedOutput, ref fb2SigConversion, ref f2fConversion);
                }
                // Hardware modules come only from the IED housing and replace the empty dictionary
                // created above rather than being merged into it.
                newHWs = GetHWsFromHousing(currentIED.Housing);

                // Retrieve ext refs from the CDS.
                extRefsBindFile = GetExtRefsFromFBs(newFBs, nso, conversionFunctions);
                // The logic-aware list is built from the same blocks as the plain list but is kept
                // separate, because only it is written into the tACT section.
                extRefsBindFileLogics = GetExtRefsWithLogicsFromFBs(newFBs, nso, conversionFunctions);

                // Hardware references are appended after the FB references. Each collector removes
                // duplicates only within its own results, so these lists are not de-duplicated
                // against each other.
                extRefsBindFile.AddRange(GetExtRefsFromHWs(newHWs, nso, conversionFunctions));
                extRefsBindFileLogics.AddRange(GetExtRefsWithLogicsFromHWs(newHWs, nso, conversionFunctions));

                // GOOSE references routed through conversion functions are collected into their
                // own pair of lists. They are then appended to both the plain and the logic list.
                GetGooseExtRefsViaConversionFunction(nso, ref extRefsBindFileConversion, ref extRefsBindFileLogicsConversion);

                extRefsBindFile.AddRange(extRefsBindFileConversion);
                extRefsBindFileLogics.AddRange(extRefsBindFileLogicsConversion);

                // Start writing the target file.
                XmlDocument DOCXMLTargetFile = new XmlDocument();
                // A missing or malformed target file throws here, and the outer catch turns that
                // into a false return.
                DOCXMLTargetFile.Load(targetFile);
                // Only the plain bindings are written into the device document at this point. The
                // logic list is kept for the tACT section.
                WriteExtRefsToFile(nso, extRefsBindFile, ref DOCXMLTargetFile);

                // Write ACT configuration if applicable.
                if (writeACTSection)
                {
                    // The LN/FD mappings are read only when an ACT section is wanted. Otherwise
                    // the dictionary stays empty, and it is only used under the same flag.
                    lnFDMappings = GetLNFDMappingsFromPDS(nso);
                    // This call can add further logic references for unconnected blocks. It must
                    // run before the sort so those additions are ordered too.
                    GetExtRefsFromUnconnectedFBs(ref DOCXMLTargetFile, ref newFBs, nso, lnFDMappings, ref extRefsBindFileLogics, ref conversionFunctions, ref FunctionInstanceNumberMappings);
                    // logics are written to the file in order of their execution order.
                    SortActExecutionOrder(ref extRefsBindFileLogics);
                }

                // The tACT document is built even when writeACTSection is false, but it is only
                // attached to the target file when the flag is set.
                XmlDocument XMLtACTFile = new XmlDocument();


                //Get the list of unique FBs

                foreach (string instanceName in newFBs.Keys)
                    uniqueFunctionBlocks.Add(instanceName);

                // Instance names from FBs come first and hardware module keys follow. Both are
                // passed together so AddtACTFBs sees every block of the IED.
                foreach (string instanceName in newHWs.Keys)
                    uniqueFunctionBlocks.Add(instanceName);


                // Each inner block creates its error messages and rethrows. The outer catch then
                // converts the failure into a false return, so later steps are skipped.
                try
                {
                    //Add to tACT XML file the FBs
                    AddtACTFBs(ref XMLtACTFile, uniqueFunctionBlocks, typeDataFile);
                }
                catch (Exception ex)
                {
                    PCMToolMessage msg = new PCMToolMessage(localizationResourceManager.GetString("tACTAddingFailed"));
                    PCMToolMessage msg2 = new PCMToolMessage("Adding ACT FBs to tACT XML file failed. " + ex.Message, Category.Error);
                    throw ex;
                }

                // Logics are added only with the ACT flag, using the sorted logic list and the
                // maps gathered from the applications.
                try
                {
                    if (writeACTSection)
                        AddtACTLogics(ref XMLtACTFile, extRefsBindFileLogics, lnFDMappings, FBExecutionOrder, FunctionInstanceInternalTypeNameMappings, convertFBUnconnectedOutput, FunctionInstanceNumberMappings, fb2SigConversion, f2fConversion);
                }
                catch (Exception ex)
                {
                    PCMToolMessage msg = new PCMToolMessage(localizationResourceManager.GetString("tACTAddingFailed"));
                    PCMToolMessage msg2 = new PCMToolMessage("Adding ACT Logics to tACT XML file failed. " + ex.Message, Category.Error);
                    throw ex;
                }
                
                try
                {
                    if (writeACTSection)
                    {
                        // The tACT content must be merged before the save below, or the saved file
                        // would lack the ACT section.
                        AttachTACTToDeviceFile(ref DOCXMLTargetFile, XMLtACTFile);
                    }
                }
                catch (Exception ex)
                {
                    PCMToolMessage msg = new PCMToolMessage(localizationResourceManager.GetString("tACTAddingFailed"));
                    PCMToolMessage msg2 = new PCMToolMessage("Attaching tACT XML file to device specific file failed. " + ex.Message, Category.Error);
                    throw ex;
                }

                

                // Write the target file.
                try
                {
                    // The document is saved before CreateTargetFile runs, because that call gets
                    // the same path as both input and output.
                    DOCXMLTargetFile.Save(targetFile);
                }
                catch (Exception ex)
                {
                    PCMToolMessage msg = new PCMToolMessage(localizationResourceManager.GetString("saveFailed"));
                    PCMToolMessage msg2 = new PCMToolMessage("Saving target file failed. " + ex.Message, Category.Error);
                    throw ex;
                }

                // The SNTP, gateway, rear-port and subnet addresses are passed through unchanged
                // to the final step on the saved file.
                CreateTargetFile(targetFile, targetFile, nso, primSNTPAddress, secSNTPAddress, gatewayAddress, rearPortIP, subnet);
            }
            catch (Exception ex)
            {
                // This catch receives both direct failures and those rethrown by the inner blocks.
                // It creates an error message and reports failure as false instead of throwing.
                PCMToolMessage msg = new PCMToolMessage("Exception when writing from DS to IED. " + ex.Message, Category.Error);
                return false;
            }

            return true;
        }



        #endregion

        #region Private methods

        /// <summary>
        /// For each connected output signal of each function block, each target is classified as a
        /// signal or a channel. The code then derives a logic type and a destination negation flag.
        /// It resolves the target to endpoints through the resolver helpers and builds one
        /// source/destination pair per endpoint. Pairs are created only when the source FB has no
        /// logic type and is not a conversion block.
        /// </summary>
        private List<ExtRefObject> GetExtRefsFromFBs(Dictionary<string, IFunctionBlock> newFBs, IPCMNavigatorStructureObject nso, List<string> conversionFunctions)
        {
            List<ExtRefObject> extRefsBindFile = new List<ExtRefObject>();
            string srcInternalType = "";
            List<IConnectableObject> targets = new List<IConnectableObject>();
            ExtRefSignal signalSource = null;
            ExtRefSignal signalDestination = null;
            // These defaults are set again for every target inside the loop, so values never carry
            // over from one target to the next.
            string logicType = "OR";
            bool invSrc = false;
            bool invDest = false;
            string typeOfMem = "Dynamic";
            List<ISignal> extSignal = new List<ISignal>();
            Dictionary<string, List<string>> usedFBs = new Dictionary<string, List<string>>();
            // This map is filled by the resolver helpers with logic-type strings per endpoint. It
            // is cleared for every target, so its entries belong only to the current target.
            Dictionary<IConnectableObject, List<string>> unconnectedConvertInputFBChannels = new Dictionary<IConnectableObject, List<string>>();
            char[] delimiters = new char[] { '.' };

            // The technical key defaults to "RIO" and is replaced by the data object's
            // SCLTechnicalKey property when present. It is passed to every ExtRefSignal.
            string techKey = "RIO";
            if (nso.Dso.HasProperty("SCLTechnicalKey"))
                techKey = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();

            foreach (IFunctionBlock newFB in newFBs.Values)
            {
                // Conversion membership is decided here by the FB's instance name.
                bool conversionBlock = conversionFunctions.Any(x => x == newFB.Name);
                
                foreach (ISignal sig in newFB.GetSignals(Direction.Out))
                {
                    if (sig.IsConnected())
                    {
                        // A signal can report itself connected yet return no target list. Such
                        // signals are skipped.
                        if (sig.GetTargetObjects() == null)
                            continue;

                        foreach (IConnectableObject target in sig.GetTargetObjects())
                        {
                            srcInternalType = "";
                            signalSource = null;
                            targets = new List<IConnectableObject>();
                            invSrc = false;
                            invDest = false;
                            unconnectedConvertInputFBChannels.Clear();
                            logicType = "OR";
                            typeOfMem = "Dynamic";

                            srcInternalType = sig.GetTypeDescriptor().InternalTypeName;

                            // Check for neg on SRC.
                            if (string.Compare(sig.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                // Any logic type on the source FB other than the -1 value sets
                                // invSrc. That suppresses plain extrefs for this output below, so
                                // outputs of logic FBs appear only in the logic-aware list.
                                if ((int)(sig as ISignal).FBlock.GetTypeDescriptor().LogicType != -1)
                                {
                                    invSrc = true;
                                }
                            }


                            logicType = "OR";
                            // Check for neg on DST and chenage logic type.
                            if(string.Compare(target.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                // For a signal target owned by a logic FB, NEG only toggles
                                // invDest. Any other type replaces "OR" with its upper-case name,
                                // for example AND gives "AND".
                                if ((int)((target as ISignal).FBlock.GetTypeDescriptor().LogicType) != -1)
                                {
                                    if ((target as ISignal).FBlock.GetTypeDescriptor().LogicType == LogicType.NEG)
                                        invDest = !invDest;
                                    else
                                        logicType = (target as ISignal).FBlock.GetTypeDescriptor().LogicType.ToString().ToUpperInvariant();
                                }
                                else
                                {
									// When the target FB has no logic type and the source is a
									// conversion block, the block's name is used as the logic type
									// instead.
									if (conversionBlock)
										logicType = newFB.Name;
								}
                                    

                                extSignal.Clear();
                                // targets, logicType, invDest and the endpoint map are all passed
                                // by ref, so everything used below reflects what this call left
                                // behind.
                                ResolveTargetSignal(target as ISignal, ref targets, ref logicType, ref invDest, ref unconnectedConvertInputFBChannels, ref extSignal, ref conversionFunctions);

                                // The "!" prefix is made to agree with invDest. With invDest true,
                                // "AND" becomes "!AND". With invDest false, "!AND" becomes "AND".
                                if (invDest && ! (logicType.StartsWith("!")))
                                    logicType = "!" + logicType;
                                else if (!invDest && logicType.StartsWith("!"))
                                    logicType = logicType.Substring(1);
                            }
                            // Select the target endpoints.
                            else
                            {
                                // For a channel target, the logic type comes from the source FB
                                // instead. A NEG source gives logicType "NEG" and also toggles
                                // invDest, and no "!" normalisation follows in this branch.
                                if(string.Compare(sig.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    if((int)(sig as ISignal).FBlock.GetTypeDescriptor().LogicType != -1)
                                    {
                                        logicType = (sig as ISignal).FBlock.GetTypeDescriptor().LogicType.ToString().ToUpperInvariant();
                                        if ((sig as ISignal).FBlock.GetTypeDescriptor().LogicType == LogicType.NEG)
                                        {
                                            invDest = !invDest;
                                        }
                                    }
                                }

                                ResolveTargetChannel(target as IChannel, ref targets, ref logicType, ref invDest, ref unconnectedConvertInputFBChannels);
                            }

                            // Create an extref.
                            string[] splittedSourceType = srcInternalType.Split(delimiters);

                            // Targets are still resolved when this is false, but no extref is
                            // produced for them.
                            if (!(invSrc) && !conversionBlock)
                            {
                                foreach (IConnectableObject destTarget in targets)
                                {
                                    // The memory type is reset for each endpoint because only
                                    // signal endpoints can switch it to "Static".
                                    typeOfMem = "Dynamic";

                                    string destinationType = "";
                                    string destinationLogicType = logicType;
                                    // Get the target's datatype.
                                    if (string.Compare(destTarget.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {
                                        destinationType = (destTarget as ISignal).GetTypeDescriptor().InternalTypeName;
                                        // Only a signal endpoint whose visibility value equals 412
                                        // marks both endpoints of this pair as "Static". Channel
                                        // endpoints always stay "Dynamic".
                                        if ((int)((destTarget as ISignal).GetTypeDescriptor().Visibility) == 412)
                                            typeOfMem = "Static";
                                    }
                                    else
                                    {
                                        destinationType = (destTarget as IChannel).GetTypeDescriptor().InternalTypeName;
                                    }

                                    // Entries for an endpoint are read from the front but the last
                                    // one is never removed. For ["A","B"], the first visit reads
                                    // "A" and removes it, and every later visit reads "B".
                                    if(unconnectedConvertInputFBChannels.ContainsKey(destTarget))
                                    {
                                        destinationLogicType = unconnectedConvertInputFBChannels[destTarget][0];
                                        if (unconnectedConvertInputFBChannels[destTarget].Count > 1)
                                            unconnectedConvertInputFBChannels[destTarget].Remove(destinationLogicType);
                                    }
                                        

                                    // Source and destination strings share every comma-separated
                                    // field except the type field. Both carry the same upper-cased
                                    // logic type and memory type.
                                    signalSource = new ExtRefSignal("FF-FF-FF-FF-FF-FF,0,0," + srcInternalType + ",A,0," + logicType.ToUpperInvariant() + "," + typeOfMem, techKey);

                                    if (conversionBlock)
                                        logicType = (destTarget as ISignal).GetTypeDescriptor().InternalTypeName;

                                    signalDestination = null;
                                        signalDestination = new ExtRefSignal("FF-FF-FF-FF-FF-FF,0,0," + destinationType + ",A,0," + logicType.ToUpperInvariant() + "," + typeOfMem, techKey);

                                    ExtRefObject extref = new ExtRefObject(signalSource, signalDestination);
                                    if (conversionBlock)
                                        extref.Path = signalSource.GetSignalName() + "/" + logicType + "/" + signalDestination.GetSignalName();
                                    // One extref is kept per (source type, destination type) pair.
                                    // For example, source X resolving to targets Y, Y and Z yields
                                    // two extrefs, X-Y and X-Z.
                                    if (!usedFBs.ContainsKey(srcInternalType))
                                    {
                                        extRefsBindFile.Add(extref);
                                        usedFBs.Add(srcInternalType, new List<string>());
                                        usedFBs[srcInternalType].Add(destinationType);
                                    }
                                    else
                                    {
                                        if (!usedFBs[srcInternalType].Contains(destinationType))
                                        {
                                            extRefsBindFile.Add(extref);
                                            usedFBs[srcInternalType].Add(destinationType);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return extRefsBindFile;
        }

        /// <summary>
        /// Unlike the plain variant, outputs of logic and conversion blocks are included here.
        /// Short type names are qualified with FB type and instance number, and both endpoints
        /// carry execution order and the task cycle time. Every connected target yields a
        /// candidate, and duplicates are dropped by source/destination type pair.
        /// </summary>
        private List<ExtRefObject> GetExtRefsWithLogicsFromFBs(Dictionary<string, IFunctionBlock> newFBs, IPCMNavigatorStructureObject nso, List<string> conversionFunctions)
        {
            List<ExtRefObject> extRefsBindFileLogics = new List<ExtRefObject>();
            string sourceVirtualTerminalType = "";
            string destinationVirtualTerminalType = "";

            List<string> destVirtualTerminalDatatype = new List<string>();
            ExtRefSignal virtualTerminalSource = null;
            ExtRefSignal virtualTerminalDestination = null;
            string logicType = "OR";
            Dictionary<string, List<string>> virtualTerminalSourceType = new Dictionary<string, List<string>>();
            char[] delimiters = new char[] { '.' };

            string techKey = "RIO";
            if (nso.Dso.HasProperty("SCLTechnicalKey"))
                techKey = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();

            foreach (IFunctionBlock newFB in newFBs.Values)
            {
                // The cycle time of the source FB's POU task is stamped on both endpoints of every
                // extref from this FB.
                var appCycleTimeMs = newFB.POU.Task.CycleTimeMs;

                // Here conversion membership is checked against the FB's internal type name, not
                // its instance name.
                bool conversionBlock = conversionFunctions.Any(x => x == newFB.GetTypeDescriptor().InternalTypeName);

                foreach (ISignal sig in newFB.GetSignals(Direction.Out))
                {
                    if (sig.IsConnected())
                    {
                        if (sig.GetTargetObjects() == null)
                            continue;

                        foreach (IConnectableObject target in sig.GetTargetObjects())
                        {
                            // The source order comes from the emitting FB. The destination order
                            // comes from the target's FB, or from the source FB for channel
                            // targets, and otherwise stays 0.
                            int execOrderFB1 = 0, execOrderFB2 = 0;

                            sourceVirtualTerminalType = "";
                            virtualTerminalSource = null;

                            sourceVirtualTerminalType = sig.GetTypeDescriptor().InternalTypeName;
                            logicType = "OR";

                            execOrderFB1 = sig.FBlock.ExecutionOrder;

                            string[] splittedSourceType = sourceVirtualTerminalType.Split(delimiters);

                            // Names with fewer than four dot-separated parts from a logic or
                            // conversion FB are qualified as type.instance.signal. For example,
                            // signal "OUT" of FB type "AND" with instance 2 becomes "AND.2.OUT".
                            if (splittedSourceType.Length < 4 && ((int)(sig as ISignal).FBlock.GetTypeDescriptor().LogicType != -1 || conversionBlock))
                            {
                                logicType = (sig as ISignal).FBlock.GetTypeDescriptor().LogicType.ToString();
                                if (conversionBlock)
                                    logicType = newFB.Name;

                                sourceVirtualTerminalType = (sig as ISignal).FBlock.GetTypeDescriptor().InternalTypeName + "." + (sig as ISignal).FBlock.InstanceNumber + "." + sig.GetTypeDescriptor().InternalTypeName;
                                // A signal whose comment is exactly "!" marks its logic as negated
                                // by prefixing the logic type with "!".
                                if (string.Compare(sig.Comment, "!", StringComparison.InvariantCultureIgnoreCase) == 0)
                                    logicType = "!" + logicType;
                            }

                            // Check if destination is a signal or a channel.
                            if (string.Compare(target.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                destinationVirtualTerminalType = (target as ISignal).GetTypeDescriptor().InternalTypeName;
                                execOrderFB2 = (target as ISignal).FBlock.ExecutionOrder;

                                // If a typepackage contains a fb that is a logical fb
                                // we need to add the extref.
                                splittedSourceType = destinationVirtualTerminalType.Split(delimiters);

                                if (splittedSourceType.Length < 4 && ((int)(target as ISignal).FBlock.GetTypeDescriptor().LogicType != -1 || conversionBlock))
                                {
                                    // When the target FB is a logic or conversion block, its logic
                                    // type overrides the one taken from the source.
                                    logicType = (target as ISignal).FBlock.GetTypeDescriptor().LogicType.ToString().ToUpperInvariant();
                                    if (conversionBlock)
                                        logicType = newFB.Name;

                                    destinationVirtualTerminalType = (target as ISignal).FBlock.GetTypeDescriptor().InternalTypeName + "." + (target as ISignal).FBlock.InstanceNumber + "." + (target as ISignal).GetTypeDescriptor().InternalTypeName;
                                    if (string.Compare((target as ISignal).Comment, "!", StringComparison.InvariantCultureIgnoreCase) == 0)
                                        logicType = "!" + logicType;
                                }

                                // Any signal destination name still without a dot is qualified the
                                // same way, so every signal destination carries FB type and
                                // instance number.
                                if (!destinationVirtualTerminalType.Contains("."))
                                    destinationVirtualTerminalType = (target as ISignal).FBlock.GetTypeDescriptor().InternalTypeName + "." + (target as ISignal).FBlock.InstanceNumber + "." + (target as ISignal).GetTypeDescriptor().InternalTypeName;
                            }
                            else
                            {
                                // For channel targets, the logic type and destination execution
                                // order come from the source FB, because a channel has no FB of
                                // its own.
                                if (string.Compare(sig.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    if ((int)(sig as ISignal).FBlock.GetTypeDescriptor().LogicType != -1)
                                    {
                                        logicType = (sig as ISignal).FBlock.GetTypeDescriptor().LogicType.ToString().ToUpperInvariant();
                                    }
                                    execOrderFB2 = sig.FBlock.ExecutionOrder;
                                }
                                destinationVirtualTerminalType = (target as IChannel).GetTypeDescriptor().InternalTypeName;

                                if (string.Compare(sig.Comment, "!", StringComparison.InvariantCultureIgnoreCase) == 0)
                                    logicType = "!" + logicType;
                            }

                            // Both endpoints are always written with "Dynamic" memory here. The
                            // visibility check of the plain variant is not applied.
                            virtualTerminalSource = new ExtRefSignal("FF-FF-FF-FF-FF-FF,0,0," + sourceVirtualTerminalType + ",A,0," + logicType.ToUpperInvariant() + ",Dynamic", techKey);
                            virtualTerminalSource.ExecutionOrder = execOrderFB1;
                            virtualTerminalSource.CycleTime = appCycleTimeMs;

                                virtualTerminalDestination = null;
                                virtualTerminalDestination = new ExtRefSignal("FF-FF-FF-FF-FF-FF,0,0," + destinationVirtualTerminalType + ",A,0," + logicType.ToUpperInvariant() + ",Dynamic", techKey);
                                virtualTerminalDestination.ExecutionOrder = execOrderFB2;
                                virtualTerminalDestination.CycleTime = appCycleTimeMs;

                            ExtRefObject extref = new ExtRefObject(virtualTerminalSource, virtualTerminalDestination);
                            if (conversionBlock)
                                extref.Path = virtualTerminalSource.GetSignalName() + "/" + logicType + "/" + virtualTerminalDestination.GetSignalName();
                            // Duplicates are dropped by (qualified source, destination) pair, as
                            // in the plain variant. The first pair seen wins, along with its
                            // execution orders.
                            if (!virtualTerminalSourceType.ContainsKey(sourceVirtualTerminalType))
                            {
                                extRefsBindFileLogics.Add(extref);
                                virtualTerminalSourceType.Add(sourceVirtualTerminalType, new List<string>());
                                virtualTerminalSourceType[sourceVirtualTerminalType].Add(destinationVirtualTerminalType);
                            }
                            else
                            {
                                if (!virtualTerminalSourceType[sourceVirtualTerminalType].Contains(destinationVirtualTerminalType))
                                {
                                    extRefsBindFileLogics.Add(extref);
                                    virtualTerminalSourceType[sourceVirtualTerminalType].Add(destinationVirtualTerminalType);
                                }
                            }
                        }
                    }
                }
            }

            return extRefsBindFileLogics;
        }

        /// <summary>
        /// Mirrors the plain FB variant for output channels of hardware modules. Negation here is
        /// taken from the target FB, because a channel carries no logic type of its own. There is
        /// no source-side or conversion-block filter, so every resolved endpoint is a candidate.
        /// </summary>
        private List<ExtRefObject> GetExtRefsFromHWs(Dictionary<string, IHardwareModule> newHWs, IPCMNavigatorStructureObject nso, List<string> conversionFunctions)
        {
            List<ExtRefObject> extRefsBindFile = new List<ExtRefObject>();
            string srcInternalType = "";
            List<IConnectableObject> targets = new List<IConnectableObject>();
            ExtRefSignal signalSource = null;
            ExtRefSignal signalDestination = null;
            string logicType = "OR";
            bool invSrc = false;
            string typeOfMem = "Dynamic";
            List<ISignal> extSignal = new List<ISignal>();
            Dictionary<string, List<string>> usedHWs = new Dictionary<string, List<string>>();
            Dictionary<IConnectableObject, List<string>> unconnectedConvertInputHWChannels = new Dictionary<IConnectableObject, List<string>>();
            char[] delimiters = new char[] { '.' };

            string techKey = "RIO";
            if (nso.Dso.HasProperty("SCLTechnicalKey"))
                techKey = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();

            foreach (IHardwareModule newHW in newHWs.Values)
            {
                // Only output channels are scanned. Input channels are expected to appear as
                // targets of FB or hardware outputs.
                foreach (IChannel sigHW in newHW.GetChannels(Direction.Out))
                {
                    if (sigHW.IsConnected())
                    {
                        if (sigHW.GetTargetObjects() == null)
                            continue;

                        foreach (IConnectableObject target in sigHW.GetTargetObjects())
                        {
                            srcInternalType = "";
                            signalSource = null;
                            targets = new List<IConnectableObject>();
                            invSrc = false;
                            // The endpoint map and the logic state are reset per target, so one
                            // target's resolution cannot affect the next.
                            unconnectedConvertInputHWChannels.Clear();
                            logicType = "OR";

                            srcInternalType = sigHW.GetTypeDescriptor().InternalTypeName;

                            // Check for neg on SRC.
                            if (string.Compare(target.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                if ((int)(target as ISignal).FBlock.GetTypeDescriptor().LogicType != -1)
                                {
                                    // A NEG target FB toggles invSrc. Any other logic type
                                    // replaces "OR" with its upper-case name.
                                    if ((target as ISignal).FBlock.GetTypeDescriptor().LogicType == LogicType.NEG)
                                        invSrc = !invSrc;
                                    else
                                    {
                                        logicType = (target as ISignal).FBlock.GetTypeDescriptor().LogicType.ToString().ToUpperInvariant();
                                    }
                                }
                                extSignal.Clear();
                                // targets, logicType, invSrc and the endpoint map are passed by
                                // ref, so the values used below are those after resolution.
                                ResolveTargetSignal(target as ISignal, ref targets, ref logicType, ref invSrc, ref unconnectedConvertInputHWChannels, ref extSignal, ref conversionFunctions);

                                // As in the FB variant, the "!" prefix is brought in line with
                                // invSrc, so "OR" with invSrc true becomes "!OR".
                                if (invSrc && !logicType.StartsWith("!"))
                                    logicType = "!" + logicType;
                                else if (!invSrc && logicType.StartsWith("!"))
                                    logicType = logicType.Substring(1);
                            }
                            // Select the target endpoints.
                            else
                            {
                                // For a channel-to-channel link, the logic type stays "OR" unless
                                // the resolver changes it.
                                ResolveTargetChannel(target as IChannel, ref targets, ref logicType, ref invSrc, ref unconnectedConvertInputHWChannels);
                            }
                            // Create an extref.
                            string[] splittedSourceType = srcInternalType.Split(delimiters);

                            bool firstExtRef = true;
                            foreach (IConnectableObject destTarget in targets)
                            {
                                string destinationType = "";
                                string destinationLogicType = logicType;

                                typeOfMem = "Dynamic";

                                // Select the datatype of the target endpoint.
                                if (string.Compare(destTarget.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    destinationType = (destTarget as ISignal).GetTypeDescriptor().InternalTypeName;
                                    // As for FBs, only a signal endpoint with visibility value 412
                                    // switches this pair to "Static".
                                    if ((int)((destTarget as ISignal).GetTypeDescriptor().Visibility) == 412)
                                        typeOfMem = "Static";
                                }
                                else
                                {
                                    destinationType = (destTarget as IChannel).GetTypeDescriptor().InternalTypeName;
                                }

                                // Endpoint entries are consumed front to back but the last one is
                                // kept, as in the FB variant.
                                if (unconnectedConvertInputHWChannels.ContainsKey(destTarget))
                                {
                                    destinationLogicType = unconnectedConvertInputHWChannels[destTarget][0];
                                    if (unconnectedConvertInputHWChannels[destTarget].Count > 1)
                                        unconnectedConvertInputHWChannels[destTarget].Remove(destinationLogicType);
                                }

                                // Both endpoints share the upper-cased logic type and memory type
                                // and differ only in their type field.
                                signalSource = new ExtRefSignal("FF-FF-FF-FF-FF-FF,0,0," + srcInternalType + ",A,0," + logicType.ToUpperInvariant() + "," + typeOfMem, techKey);
                                signalDestination = null;
                                signalDestination = new ExtRefSignal("FF-FF-FF-FF-FF-FF,0,0," + destinationType + ",A,0," + logicType.ToUpperInvariant() + "," + typeOfMem, techKey);

                                ExtRefObject extref = new ExtRefObject(signalSource, signalDestination);

                                // The usedHWs record is separate from the FB variant's record, so
                                // a pair is unique only among hardware-sourced references.
                                if (!usedHWs.ContainsKey(srcInternalType))
                                {
                                    extRefsBindFile.Add(extref);
                                    usedHWs.Add(srcInternalType, new List<string>());
                                    usedHWs[srcInternalType].Add(destinationType);
                                }
                                else
                                {
                                    if (!usedHWs[srcInternalType].Contains(destinationType))
                                    {
                                        extRefsBindFile.Add(extref);
                                        usedHWs[srcInternalType].Add(destinationType);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return extRefsBindFile;
        }

        #endregion
    }
}
