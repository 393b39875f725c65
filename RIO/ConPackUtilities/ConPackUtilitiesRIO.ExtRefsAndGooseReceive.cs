/*
 * Builds external-reference pairs (an ExtRefSignal source and target wrapped in an ExtRefObject)
 * for a configuration pack from three inputs: hardware output-channel connections, function blocks
 * that no existing reference touches, and GOOSE data this IED receives. The block-type names that
 * count as conversion functions or GOOSE receivers are read from the tACT Private elements of an
 * SCL type-data XML document. GetConversionFunctions feeds both the hardware pass and the
 * unconnected-block pass. The unconnected-block pass must run after the other references are
 * collected, because it only adds dummy sources for blocks those references do not reach. Every
 * signal string puts the address in its fourth comma-separated field and the logic name in its
 * seventh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Collections;
using System.Xml;

using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces;

using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Forms;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{

    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {

        /// <summary>
        /// Create external references from ACT configurations to FBDK logic using hardware module connections and objects.
        /// </summary>
        private List<ExtRefObject> GetExtRefsWithLogicsFromHWs(Dictionary<String, IHardwareModule> newHWs, IPCMNavigatorStructureObject nso, List<string> conversionFunctions)
        {
            // Result list, filled in discovery order; a source/destination pair already emitted
            // from any module or channel is not added again.
            List<ExtRefObject> extRefs = new List<ExtRefObject>();
            string srcAddr = "";
            string dstAddr = "";
            List<string> usedSignalPaths = new List<string>();
            ExtRefSignal sigSrc = null;
            ExtRefSignal sigDst = null;
            // fName is declared outside the loops, reset to "OR" for each target and only changed
            // inside the logic branch.
            string fName = "OR";
            // Maps each source address to the destination addresses already emitted for it; this
            // is the duplicate check for the whole method, not only for one channel.
            Dictionary<string, List<string>> extRefsToCheck = new Dictionary<string, List<string>>();
            string[] pathSplit;
            char[] seperator = { '.' };
            // The IED name written into every signal is "RIO" unless the navigator object's data
            // object has an SCLTechnicalKey property, whose string value then replaces it.
            string custIED = "RIO";
            if (nso.Dso.HasProperty("SCLTechnicalKey"))
                custIED = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();

            // Loop over all new HWs
            foreach (IHardwareModule hwMod in newHWs.Values)
            {
                // Module default cycle time: 3 without ACT; with ACT, 0 for IED version 1.6 or
                // later and 2.5 below it. For example "1.5" gives 2.5 and "1.6.2" gives 0.
                // Version.Parse throws on a version string it cannot parse.
                double cycleTime = 3;
                if(IsACTAvailable(nso))
                {
                    if (Version.Parse(GetIEDVersion(iedNso)) >= new Version(1, 6))
                        cycleTime = 0;
                    else
                        cycleTime = 2.5;
                }
                // The default is kept apart so that a task cycle time taken from one logic target
                // is not carried over to the next target.
                double defaultCycleTime = cycleTime;
                // Loop over all output channels
                foreach (IChannel chn in hwMod.GetChannels(Direction.OUTPUT))
                {
                    // If the channel is connected
                    if  (chn.IsConnected())
                    {
                        // A connected channel that reports no target list is skipped rather than
                        // enumerated.
                        if (chn.GetTargetObjects() == null)
                            continue;
                        // Loop over its target
                        foreach (IConnectableObject connObj in chn.GetTargetObjects())
                        {
                            // Execution order, function name and cycle time are reset for each
                            // target, so a non-signal target always gets 0, "OR" and the module
                            // default.
                            int execOrder = 0;
                            fName = "OR";
                            cycleTime = defaultCycleTime;
                            // getting the source signal path
                            srcAddr = "";
                            sigSrc = null;
                            // The source address is the channel's own internal type name, so every
                            // target of one channel shares the same source address.
                            srcAddr = chn.GetTypeDescriptor().InternalTypeName;
                            ExtRefObject newExtRef;
                            // The type is checked by its runtime class name, case-insensitively;
                            // any other connected object is cast to IChannel in the else branch,
                            // and an InvalidCastException is thrown if it is not one.
                            if (String.Compare(connObj.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                // True when the owning block's name appears in the
                                // conversion-function list built by GetConversionFunctions.
                                bool convFunc = conversionFunctions.Contains(((IBlock)((ISignal)connObj).FBlock).Name);
                                dstAddr = ((ISignal)connObj).GetTypeDescriptor().InternalTypeName;
                                // The dot-separated segments of the signal's own path decide below
                                // whether it is a short logic-block path.
                                pathSplit = dstAddr.Split(seperator);
                                // The target's execution order comes from its owning block; the
                                // source is later placed one step earlier.
                                execOrder = ((ISignal)connObj).FBlock.ExecutionOrder;
                                // Once the target is a logic signal, its task cycle time replaces
                                // the default. cycleTime is reset to the module default for each
                                // target, so a channel target that is not a Signal keeps that default.
                                cycleTime = ((ISignal)connObj).FBlock.POU.Task.CycleTimeMs;
                                // The logic branch is taken for a path of fewer than 4 segments on
                                // a block whose LogicType is not NONE, or for any
                                // conversion-function block. For example, a 3-segment path on an
                                // AND block gives fName "AND".
                                if (((pathSplit.Length < 4 && ((ISignal)connObj).FBlock.GetTypeDescriptor().LogicType != LogicType.NONE)) || convFunc)
                                {
                                    // The logic type's enum name, upper-cased, becomes the
                                    // function name carried in the seventh field of both signals.
                                    fName = ((ISignal)connObj).FBlock.GetTypeDescriptor().LogicType.ToString().ToUpperInvariant();
                                    if ( convFunc )
                                        fName = ((IBlock)((ISignal)connObj).FBlock).Name;
                                    // The destination becomes blockType.instanceNumber.signalType;
                                    // for example, block type "T", instance 2 and signal "S" give
                                    // "T.2.S".
                                    dstAddr = ((ISignal)connObj).FBlock.GetTypeDescriptor().InternalTypeName + "." +
                                    ((ISignal)connObj).FBlock.InstanceNumber + "." +
                                    ((ISignal)connObj).GetTypeDescriptor().InternalTypeName;
                                    // A signal comment of exactly "!" marks an inverted input, so
                                    // the name becomes, for example, "!AND".
                                    if (String.Compare(((ISignal)connObj).Comment, "!", StringComparison.InvariantCultureIgnoreCase) == 0)
                                        fName = "!" + fName;
                                }
                                // A destination without any dot is expanded the same way even when
                                // the logic branch was not taken, so every signal target carries a
                                // dotted path.
                                if (!dstAddr.Contains("."))
                                {
                                    dstAddr = ((ISignal)connObj).FBlock.GetTypeDescriptor().InternalTypeName + "." +
                                    ((ISignal)connObj).FBlock.InstanceNumber + "." +
                                    ((ISignal)connObj).GetTypeDescriptor().InternalTypeName;
                                }
                            }
                            else
                            {
                                // A channel-to-channel connection uses the target channel's
                                // internal type name unchanged.
                                dstAddr = ((IChannel)connObj).GetTypeDescriptor().InternalTypeName;
                            } // end source obj check

                            pathSplit = srcAddr.Split(seperator);
                            // The source signal is built from the channel address and function
                            // name under this IED's name.
                            sigSrc = new ExtRefSignal("FF-FF-FF-FF-FF-FF,0,0," + srcAddr + ",A,0," + fName.ToUpperInvariant() + ",Dynamic", custIED);
                            // The source is ordered one step before its target, clamped at zero:
                            // an execution order of 5 gives 4, and 0 stays 0.
                            sigSrc.ExecutionOrder = Math.Max(0, execOrder - 1);
                            sigSrc.CycleTime = cycleTime;

                            sigDst = null;
                            // The destination uses the same format and function name as the
                            // source, but with the resolved destination address.
                            sigDst = new ExtRefSignal("FF-FF-FF-FF-FF-FF,0,0," + dstAddr + ",A,0," + fName.ToUpperInvariant() + ",Dynamic", custIED);

                            sigDst.ExecutionOrder = execOrder;
                            sigDst.CycleTime = cycleTime;

                            newExtRef = new ExtRefObject(sigSrc, sigDst);
                            // First reference from this source address: the reference is recorded
                            // and a destination list is started for that address.
                            if (!extRefsToCheck.ContainsKey(srcAddr))
                            {
                                // add it if it is a new target
                                extRefs.Add(newExtRef);
                                // Both the output list and the check map are updated together, so
                                // the map always mirrors what has been added.
                                extRefsToCheck.Add(srcAddr, new List<string>());
                                extRefsToCheck[srcAddr].Add(dstAddr);
                            }
                            else
                            {
                                //already defined target?
                                if (!extRefsToCheck[srcAddr].Contains(dstAddr))
                                {
                                    //add if it was not defined
                                    extRefs.Add(newExtRef);
                                    extRefsToCheck[srcAddr].Add(dstAddr);
                                }
                            }

                        } // end of loop over target objects
                    } // if ( chn.IsConnected() )
                } // end of loop over channels
            } // end of loop over all new HW

            return extRefs;
        }

        //	Create a list of dummy ExtRef definitions for ACT functions without connections from SCL tree
        public List<ExtRefObject> GetExtRefsFromUnconnectedFBs(ref XmlDocument xdoc, ref Dictionary<string, IFunctionBlock> newFBs, IPCMNavigatorStructureObject nso, Dictionary<string, string> lnfdMappings, ref List<ExtRefObject> extRefs, ref List<string> conversionFunctions, ref Dictionary<string, int> funcExecOrderInfo)
        {
            //ensure there is an external reference with source / target with path information
            //if there is not a target present then nobody will pickup the value and the signal will be lost.
            //if there is not a source present the target will not pickup the value until first data is present
            //this will add a dummy source as an external reference for any unconnected block where this 
            //is not done.
            char[] seperator = { '.' };
            // Here the default IED name is "RIO", the same as in the hardware pass.
            string custIED = "RIO";
            // NoHw starts true and is never set back, so once any conversion-function or logic
            // block is met, it and every block after it get the ".1" address suffix.
            bool NoHw = true;
            if (nso.Dso.HasProperty("SCLTechnicalKey"))
                custIED = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();


            XmlNodeList nl = XMLHandler.GetXPathNodes(xdoc, "/SCL/IED/Private[@type='tACT']/*");

            Hashtable actTypeList = new Hashtable();


            string extRef = "";
            // Function-block keys resolved from the existing references: blocks that act as a
            // source, and blocks that are only ever a target. A key never stays in both lists.
            List<string> sourceList = new List<string>();
            List<string> targList = new List<string>();
            foreach (ExtRefObject exfr in extRefs)
            {
                // Signal names of both ends; when the two ends belong to different IEDs, the
                // source name is prefixed with the source IED's name.
                string clnstr = exfr.SourceSignal.GetSignalName();
                string dlnstr = exfr.TargetSignal.GetSignalName();
                if (exfr.SourceSignal.IEDName != exfr.TargetSignal.IEDName)
                    clnstr = exfr.SourceSignal.IEDName + clnstr;
                // Logical-device and logical-node text is joined as LDInst "." Prefix LNClass
                // LNInst and passed to the resolver together with the signal name.
                string loadLdLn = exfr.SourceSignal.LDInst + "." + exfr.SourceSignal.Prefix + exfr.SourceSignal.LNClass + exfr.SourceSignal.LNInst;
                // The resolver returns a function-block key, or an empty string, which is ignored.
                // The "O" and "I" arguments distinguish the source end from the target end.
                string pmLdLn = ResolveSignalToFunctionBlock(xdoc, ref clnstr, loadLdLn, lnfdMappings, seperator, "O");

                loadLdLn = exfr.TargetSignal.LDInst + "." + exfr.TargetSignal.Prefix + exfr.TargetSignal.LNClass + exfr.TargetSignal.LNInst;
                string chrgPmLdLn = ResolveSignalToFunctionBlock(xdoc, ref dlnstr, loadLdLn, lnfdMappings, seperator, "I");

                // A block seen as a source is recorded once and removed from the target-only list,
                // because it already supplies a value.
                if (!String.IsNullOrEmpty(pmLdLn) && !sourceList.Contains(pmLdLn))
                {
                    sourceList.Add(pmLdLn);
                    if (targList.Contains(pmLdLn))
                        targList.Remove(pmLdLn);
                }

                // A target block is recorded only when it is neither a known source nor already
                // listed.
                if (!String.IsNullOrEmpty(chrgPmLdLn) && !sourceList.Contains(chrgPmLdLn))
                {
                    if (!sourceList.Contains(chrgPmLdLn) && !targList.Contains(chrgPmLdLn))
                        targList.Add(chrgPmLdLn);
                }

            } // end of check for already existing external reference

            // A null block dictionary leaves the passed-in list unchanged.
            if (newFBs != null)
            {
                foreach (string fb in newFBs.Keys)
                {
                    ExtRefSignal sigSrc = null;
                    // Blocks already reached by an existing reference need no dummy entry.
                    if (sourceList.Contains(fb) || targList.Contains(fb))
                        continue;
                    IFunctionBlockType fbType = newFBs[fb].GetTypeDescriptor();
                    // System-function block types never get a dummy reference.
                    if (fbType.IsSystemFunction)
                    {
                        continue;
                    }
                    // Conversion functions, or block types with a logic type, switch all following
                    // entries to the ".1" form.
                    if (conversionFunctions.Contains(fbType.InternalTypeName) || fbType.LogicType != LogicType.NONE)
                        NoHw = false;
                    //wheter a parameter is specified or not should make no difference here dummy entry made without any value.
                    if (NoHw)
                        sigSrc = new ExtRefSignal("FF-FF-FF-FF-FF-FF,0,0," + fb + ",A,0,,,,", custIED);
                    else
                        sigSrc = new ExtRefSignal("FF-FF-FF-FF-FF-FF,0,0," + fb + ".1,A,0,,,,", custIED);
                    // The execution order comes from funcExecOrderInfo when the block is listed
                    // there; otherwise ExtRefSignal's own default applies.
                    if (funcExecOrderInfo.ContainsKey(fb))
                        sigSrc.ExecutionOrder = funcExecOrderInfo[fb];

                    // The dummy reference has a source but a null target.
                    ExtRefObject newExtRef = new ExtRefObject(sigSrc, null);
                    extRefs.Add(newExtRef);
                }
            }
            // The same list object passed in by reference is returned after entries are appended
            // to it.
            return extRefs;
        }


        //get fb list for conversion functions
        public List<string> GetConversionFunctions(string typeDataFile)
        {
            // XmlResolver is null, so no external entities or DTDs are fetched while loading. Load
            // errors are not caught here, unlike in GetGooseReceiveBlocks.
            XmlDocument xdoc = new XmlDocument();
            xdoc.XmlResolver = null;
            xdoc.Load(typeDataFile);
            List<string> result = GetConversionFunctions(ref xdoc);
            xdoc = null;
            return result;
        }

        public List<string> GetConversionFunctions(ref XmlDocument xdoc)
        {
            List<string> result = new List<string>();
            // Selects every child of any Private element of type tACT, anywhere in the document.
            string xpath = "//Private[@type = 'tACT']/*";

            XmlNodeList nl = XMLHandler.GetXPathNodes(xdoc, xpath);

            string type = "";
            foreach (XmlNode nd in nl)
            {
                // Type entries without a Name attribute are ignored.
                if (nd.Attributes["Name"] == null)
                    continue;

                type = nd.Attributes["Name"].Value;
                foreach (XmlNode ndc in nd.ChildNodes)
                {
                    // A type counts as a conversion function when at least one of its element
                    // children has view="ACT".
                    if (ndc.NodeType == XmlNodeType.Element && ndc.Attributes["view"] != null && ndc.Attributes["view"].Value == "ACT" )
                    {
                        // The basic logic types (NOT, OR, AND, their 4- and 6-input forms, DELAY
                        // and XOR) are excluded, and Contains keeps each name once even if it is
                        // declared on several nodes.
                        if ( !result.Contains(type) && 
                            type != "NOT" && 
                            type != "OR" && 
                            type != "OR6" && 
                            type != "OR4" && 
                            type != "AND" && 
                            type != "AND6" && 
                            type != "AND4" && 
                            type != "DELAY" && 
                            type != "XOR"
                            )
                            result.Add(type);
                    }
                }
            }
            return result;
        }

        //get list of FBs that support goose
        public List<string> GetGooseReceiveBlocks(string typeDataFile)
        {
            // Any load or parse error is logged as a tool message and an empty list is returned
            // instead of throwing.
            List<string> result = new List<string>();
            XmlDocument xdoc = new XmlDocument();
            xdoc.XmlResolver = null;
            try
            {
                xdoc.Load(typeDataFile);
                result = GetGooseReceiveBlocks(ref xdoc);
            }
            catch (Exception ex)
            {
                new PCMToolMessage(string.Format("GetGooseRecieveBlocks : {0}", ex.Message), Category.ERROR);
            }
            finally
            { xdoc = null; }



            return result;
        }

        public List<string> GetGooseReceiveBlocks(ref XmlDocument xdoc)
        {
            List<string> result = new List<string>();
            try
            {
                // Uses the same tACT selection as GetConversionFunctions, but looks for the GOOSE
                // view.
                string xpath = "//Private[@type = 'tACT']/*";

                XmlNodeList nl = XMLHandler.GetXPathNodes(xdoc, xpath);

                string type = "";
                foreach (XmlNode nd in nl)
                {
                    if (nd.Attributes["Name"] == null)
                        continue;

                    type = nd.Attributes["Name"].Value;
                    foreach (XmlNode ndc in nd.ChildNodes)
                    {
                        // The first child with view="GOOSE" adds the type, and the break stops it
                        // being added twice from one node. A Name repeated on another node is
                        // added again.
                        if (ndc.NodeType == XmlNodeType.Element && ndc.Attributes["view"] != null && ndc.Attributes["view"].Value == "GOOSE")
                        {
                            result.Add(type);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage(string.Format("GetGooseRecieveBlocks : {0}", ex.Message), Category.ERROR);
            }

            return result;
        }
        //get a list of IEDs (GetGooseReceiveIEDs) one per sender that this IED subscribes to
        private List<IGooseReceiveIED> GetGooseReceivedIEDs(IPCMNavigatorStructureObject nso)
        {
            // Both service tools are looked up by name from the kernel and cast to their
            // interfaces.
            IPCMSCLDataServer scldsTool = (IPCMSCLDataServer)nso.Kernel.GetServiceTool("SCLDataServer");
            IPCMConfigurationDataServer cds = (IPCMConfigurationDataServer)nso.Kernel.GetServiceTool("ConfigurationDataServer");

            List<IGooseReceiveIED> iedList = new List<IGooseReceiveIED>();

            DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IApplication application = null;
            try
            {
                // Only the first application of the root IED object is used. An empty collection
                // throws here and is reported like any other failure.
                application = cds.GetRootIEDObject(nso).Applications[0];
            }
            catch (Exception ex)
            {
                new PCMToolMessage(Dyn_ConPackUtilities.ApplicationFromCDSFailed + ex.Message, Category.WARNING);
                // On either failure a warning is logged and null, not an empty list, is returned,
                // so callers must check for null.
                return null;
            }
            try
            {
                iedList = scldsTool.GetGooseReceiveIEDs(nso.Dso, application);
            }
            catch (Exception ex)
            {
                new PCMToolMessage(Dyn_ConPackUtilities.GooseRcvIedFromSCLDSFailed + ex.Message, Category.WARNING);
                return null;
            }
            return iedList;
        }
        //goose signals are seperated by lists and a dictionary structure. This method returns the goose signals to feed into the external reference lists
        //needed for the config pack.
        //Where goose goes directly to an internal signal a conversion function is used, where it goes to softlogic the logic signal is the target.

        public void GetGooseExtRefsViaConversionFunction(IPCMNavigatorStructureObject nso, ref List<ExtRefObject> exfRefsWithConvertedGoose, ref List<ExtRefObject> exfRefsWithConvertedGooseLogics)
        {
            // The default name here is DEFAULT_IED_NAME, not "RIO" as in the other two builders.
            string custIED = DEFAULT_IED_NAME;
            if (nso.Dso.HasProperty("SCLTechnicalKey"))
                custIED = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();

            List<IGooseReceiveIED> gooseRcvIeds = new List<IGooseReceiveIED>();

            try
            {
                gooseRcvIeds = this.GetGooseReceivedIEDs(nso);
            }
            catch (Exception ex)
            {
                new PCMToolMessage(string.Format("GetGooseExtRefsViaConversionFunction : {0}", ex.Message), Category.ERROR);
                return;
            }

            // Null means the receive data could not be read, and nothing is added to either list.
            if (gooseRcvIeds == null)
                return;

            foreach (IGooseReceiveIED gooseIed in gooseRcvIeds)
            {
                foreach (IGooseReceiveLogicalDevice gooseLd in gooseIed.LogicalDevices)
                {
                    foreach (IGooseReceiveLogicalNode gooseLn in gooseLd.LogicalNodes)
                    {
                        foreach (IGooseReceiveDataObject gooseDO in gooseLn.DataObjects)
                        {
                            foreach (IGooseReceiveDataAttribute gooseDOI in gooseDO.DataAttributes)
                            {
                                foreach (IGooseReceiveExtRef gooseExtRef in gooseDOI.ExtRefs)
                                {
                                    // The sender's address is LDInst.LNName.DOIName.DAIName.
                                    string gooseSrcAddr = gooseLd.LDInst + "." + gooseLn.LNName + "." + gooseDO.DOIName + "." + gooseDOI.DAIName;

                                    // The source is named under the sending IED, not this one. Each
                                    // target below gets its own source object, so the exec order and
                                    // cycle time set below apply to that target's references only.
                                    ExtRefSignal gooseExfSrc = new ExtRefSignal("FF-FF-FF-FF-FF-FF,0,0," + gooseSrcAddr + ",A,0,OR,Dynamic", gooseIed.IEDName);
                                    ExtRefSignal gooseExfDst = null;

                                    string intAddr = gooseExtRef.InternalAddress;
                                    // The internal address is a comma-separated record; field 3
                                    // holds the internal target path and field 6 holds the
                                    // function name.
                                    string[] paramSplit = intAddr.Split(new char[] { ',' });
                                    // A record with fewer than 7 fields is logged as an error and
                                    // this ext ref is skipped.
                                    if (paramSplit.Length < 7)
                                    {
                                        new PCMToolMessage("Goose " + gooseSrcAddr + " : intAddr=\"" + intAddr + "\"", Category.ERROR);

                                        continue;
                                    }
                                    //get each connected signal.
                                    foreach (ISignal tgtSig in gooseDOI.GetTargetObjects())
                                    {
                                        string tgtSigPath = tgtSig.GetTypeDescriptor().InternalTypeName;
                                        gooseExfSrc = new ExtRefSignal("FF-FF-FF-FF-FF-FF,0,0," + gooseSrcAddr + ",A,0,OR,Dynamic", gooseIed.IEDName);

                                        intAddr = gooseExtRef.InternalAddress;
                                        paramSplit = intAddr.Split(new char[] { ',' });

                                        // Field 3 is kept before any rewrite, for the dot test and
                                        // the reference text built below.
                                        string exfDstSrc = paramSplit[3];
                                        if (paramSplit.Length < 7)
                                        {
                                            continue;
                                        }

                                        // A target whose path differs from field 3 is a soft-logic
                                        // input. It gets the expanded blockType.instance.signal
                                        // path and goes to the logics list. Here the source keeps
                                        // its constructor defaults for execution order and cycle
                                        // time.
                                        if (tgtSig.GetTypeDescriptor().InternalTypeName != paramSplit[3])
                                        {//if the signal path does not make it to IED intenral signal then the goose is fed up to a soft logic, and we need new target 
                                            tgtSigPath = tgtSig.FBlock.GetTypeDescriptor().InternalTypeName + "." + tgtSig.FBlock.InstanceNumber + "." + tgtSig.GetTypeDescriptor().InternalTypeName;

                                            gooseExfDst = new ExtRefSignal("FF-FF-FF-FF-FF-FF,0,0," + tgtSigPath + ",A,0,OR,Dynamic", custIED);
                                            gooseExfDst.ExecutionOrder = tgtSig.FBlock.ExecutionOrder;
                                            gooseExfDst.CycleTime = tgtSig.FBlock.POU.Task.CycleTimeMs;
                                            exfRefsWithConvertedGooseLogics.Add(new ExtRefObject(gooseExfSrc, gooseExfDst));
                                        }
                                        else
                                        {//if the goose signal goes directly to an output, then it needs use a function and pass goose value to the output value
                                         //because an externalref cannot have the same source and destination.
                                            if (!exfDstSrc.Contains("."))
                                            { //add new source for conversion function
                                                // Field 3 is replaced by the dotted path found
                                                // downstream of the target block, and field 6 by the
                                                // block type name. For example, "a,b,c,X,e,f,g"
                                                // becomes "a,b,c,<resolved>,e,f,<blockType>".
                                                paramSplit[3] = Resolve_ConversionFunctionTarget(nso, tgtSig);
                                                paramSplit[6] = tgtSig.FBlock.GetTypeDescriptor().InternalTypeName;
                                                intAddr = paramSplit[0];
                                                for (int i = 1; i < paramSplit.Length; i++)
                                                    intAddr = intAddr + "," + paramSplit[i];

                                                // This reference text joins the sender address, the
                                                // original internal target and the resolved target
                                                // with "/".
                                                string gooseSrcRef = gooseSrcAddr + "/" + exfDstSrc + "/" + paramSplit[3];
                                                gooseExfDst = new ExtRefSignal(intAddr, custIED);
                                                gooseExfDst.ExecutionOrder = tgtSig.FBlock.ExecutionOrder;
                                                gooseExfDst.CycleTime = tgtSig.FBlock.POU.Task.CycleTimeMs;
                                                // The rewritten record itself becomes the
                                                // destination, and the pair goes to the
                                                // converted-goose list.
                                                exfRefsWithConvertedGoose.Add(new ExtRefObject(gooseExfSrc, gooseExfDst, gooseSrcRef));
                                            }


                                            // Only in the undotted case is the target path
                                            // expanded to blockType.instance.signal; otherwise the
                                            // signal's own internal name is kept.
                                            if (!exfDstSrc.Contains("."))
                                                tgtSigPath = tgtSig.FBlock.GetTypeDescriptor().InternalTypeName + "." + tgtSig.FBlock.InstanceNumber + "." + tgtSig.GetTypeDescriptor().InternalTypeName;


                                            //add current extref
                                            gooseExfDst = new ExtRefSignal("FF-FF-FF-FF-FF-FF,0,0," + tgtSigPath + ",A,0,OR,Dynamic", custIED);
                                            // This second reference feeds the target signal itself
                                            // and goes to the logics list.
                                            gooseExfDst.ExecutionOrder = tgtSig.FBlock.ExecutionOrder;
                                            gooseExfDst.CycleTime = tgtSig.FBlock.POU.Task.CycleTimeMs;
                                            // The source runs one step before the target, clamped
                                            // at zero; a target order of 7 gives 6. Because the
                                            // same source object is shared with the conversion
                                            // reference above, that reference sees these values
                                            // too.
                                            gooseExfSrc.ExecutionOrder = Math.Max(0, gooseExfDst.ExecutionOrder - 1);
                                            gooseExfSrc.CycleTime = gooseExfDst.CycleTime;
                                            exfRefsWithConvertedGooseLogics.Add(new ExtRefObject(gooseExfSrc, gooseExfDst));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Follows the block's output signals to find a dotted target path. The first output that
        /// has a connection decides the result, and an undotted target is followed into that
        /// signal's own block recursively.
        /// </summary>
        private string Resolve_ConversionFunctionTarget(IPCMNavigatorStructureObject nso, ISignal signal)
        {
            foreach (ISignal sig in signal.FBlock.GetSignals(Direction.OUTPUT))
            {
                foreach (IConnectableObject connObj in sig.GetTargetObjects())
                {
                    // Each connected object is cast to the instance-data ISignal, so a target of
                    // any other type throws here.
                    DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.ISignal tgtSignal = (DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.ISignal)connObj;
                    string tPth = tgtSignal.GetTypeDescriptor().InternalTypeName;

                    if (!tPth.Contains("."))
                        return Resolve_ConversionFunctionTarget(nso, tgtSignal);
                    return tPth;

                }
            }

            // Returns an empty string when no output signal of the block has a connected target.
            return "";
        }

        /// <summary>
        /// Sorts in place with ExtRefObject.sourceExecOrderComparison. List.Sort is not stable, so
        /// references with equal source orders may change their relative order.
        /// </summary>
        private void SortActExecutionOrder(ref List<ExtRefObject> extRefs)
        {
            // Sort list that all lowest execution order is on top
            extRefs.Sort(ExtRefObject.sourceExecOrderComparison);

        }




    }

}
