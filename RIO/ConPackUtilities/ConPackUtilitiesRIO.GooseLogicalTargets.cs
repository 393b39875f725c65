/*
 * Resolves a dotted target name to an input of this device's application and returns the signal
 * that a caller should wire a received value into, adding logic gates in front of that input when
 * needed. FindGooseLogicalSignal looks for the target among hardware-module channels first and
 * then among user-visible function blocks. It then either returns the target itself, reuses a gate
 * input found by the recursive searches, or creates a gate and splices it between the target and
 * its current driver. Creating blocks sets the caller's storeCDS flag, while usedSignals and
 * convFunctions decide which gate inputs count as taken and which comparison blocks are treated as
 * ordinary gates. A separate static method reads an XML file and lists dotted names of elements
 * whose sAddr contains given markers.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using System.Windows.Forms;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities {
public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
{

    /// <summary>
    /// Returns null when the name has fewer than two dot-separated parts, when no target matches,
    /// or when no case below reuses or creates an input. logicalcondition names the gate type, and
    /// a leading "!" asks for a LOGICALNEG or "Not" block in front of the gate. When
    /// alreadyConnectedSignal is given, it is a name, block-type and instance triple that names an
    /// input returned earlier. Throws when the target has more than one driver, when its driving
    /// gate has another type, or when the driver is neither a signal nor a channel.
    /// </summary>
    public ISignal FindGooseLogicalSignal(
        IApplication appl,
        string targetSignalName,
        string logicalcondition,
        string IEDName,
        string LDInst,
        string LNName,
        string DOName,
        string DAName,
        bool forceLogicCreation,
        ref bool storeCDS,
        Dictionary<string, string[]> usedSignals,
        string[] alreadyConnectedSignal,
        List<string> convFunctions
        )
    {
        // The module type ID is built from the first two parts. For example, "A.B.C" gives the
        // class ID "A.B", and the full "A.B.C" is matched against channel names.
        string[] targetSplitted = targetSignalName.Split('.');
        string goodLogicalCondition = logicalcondition;
        if (targetSplitted.Length < 2)
            return (null);
        // The "!" is removed so that the rest can be compared with gate logic-type names and
        // passed to block creation. For example, "!X" gives isInverted true and the condition "X".
        bool isInverted = false;
        if (goodLogicalCondition.StartsWith("!"))
        {
            isInverted = true;
            goodLogicalCondition = goodLogicalCondition.Substring(1);
        }
        string targCLassID = targetSplitted[0] + "." + targetSplitted[1];
        string internalName = targetSignalName;
        IConnectableObject tempTargetObj = null;
        // A candidate matches if its internal type name equals the full target name or if its
        // streamlined name equals this streamlined form, with case ignored in both checks.
        string streamlinedTargetNO = GetStreamLined_IedActSignalName(internalName);
        ISignal resultSignal = null;
        
        // break only leaves the channel loop, so a later module with the same type ID can replace
        // an earlier hit.
        foreach (IHardwareModule module in appl.IED.Housing.HardwareModules)
        {
            ICDSTypeDescriptor tDesc = module.GetTypeDescriptor() as ICDSTypeDescriptor;
            if(tDesc != null)
            {
                if (String.Compare(tDesc.InternalTypeName, targCLassID, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    foreach (IChannel conn in module.GetChannels(Direction.TARGET))
                    {
                        ICDSTypeDescriptor tD = conn.GetTypeDescriptor() as ICDSTypeDescriptor;
                        string streamlinedCds = GetStreamLined_CdsActSignalName(conn as IConnectableObject, convFunctions);
                        if(null != tD)
                        {
                            if (String.Compare(tD.InternalTypeName, internalName, StringComparison.InvariantCultureIgnoreCase) == 0 ||
                                String.Compare(streamlinedCds, streamlinedTargetNO, StringComparison.InvariantCultureIgnoreCase) == 0 )
                            {
                                tempTargetObj = conn as IConnectableObject;
                                break;
                            }
                        }
                    }
                }
            }
        }

        // This fallback checks only function blocks whose visibility includes the USER flag. It
        // skips the POU named MAGIC_LOGIC_POU_NUMBER, which ExhaustiveLogicalFunctionSearch scans
        // instead. There is no break here, so the last matching signal wins.
        if (tempTargetObj == null)
        {
            foreach (ITask tTask in appl.Tasks)
            {
                foreach (IProgramOrganizationalUnit apTask in tTask.POUs)
                {
                    if (String.Compare(apTask.Name, MAGIC_LOGIC_POU_NUMBER,StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        foreach (IFunctionBlock fb in apTask.FunctionBlocks)
                        {
                            if ((fb.Visibility & FunctionBlockVisibility.USER) == FunctionBlockVisibility.USER)
                            {
                                foreach (ISignal sig in fb.GetSignals(Direction.TARGET))
                                {
                                    string streamLinedCds = GetStreamLined_CdsActSignalName(sig as IConnectableObject,convFunctions);
                                    ICDSTypeDescriptor tDescSig = sig.GetTypeDescriptor() as ICDSTypeDescriptor;
                                    if(tDescSig != null)
                                    {
                                        if (String.Compare(tDescSig.InternalTypeName, internalName, StringComparison.InvariantCultureIgnoreCase) == 0 ||
                                            String.Compare(streamLinedCds, streamlinedTargetNO, StringComparison.InvariantCultureIgnoreCase) == 0)
                                        {
                                            tempTargetObj = sig as IConnectableObject;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        if (tempTargetObj != null)
        {
            // With a triple, the target itself is returned only when it is the named signal and
            // either its first driver is an IGooseReceiveDataAttribute or the target is
            // unconnected. If the triple matches but neither holds, the triple is cleared so that
            // the code below treats the call as a fresh request.
            if (alreadyConnectedSignal != null)
            {
                if (String.Compare(tempTargetObj.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    if (alreadyConnectedSignal[0] == (tempTargetObj as ISignal).Name &&
                        alreadyConnectedSignal[1] == (tempTargetObj as ISignal).FBlock.GetTypeDescriptor().Name &&
                        alreadyConnectedSignal[2] == (tempTargetObj as ISignal).FBlock.InstanceNumber.ToString())
                    {
                        if (tempTargetObj.GetSourceObjects() != null && tempTargetObj.GetSourceObjects().Length != 0 && tempTargetObj.GetSourceObjects()[0] is IGooseReceiveDataAttribute)
                            return (tempTargetObj as ISignal);
                        else
                        {
                            alreadyConnectedSignal = null;
                            if (!tempTargetObj.IsConnected() && String.Compare(tempTargetObj.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                return (tempTargetObj as ISignal);
                            }
                        }
                    }
                }
            }
            else
            {
                // Without a triple, an unconnected target is returned as is unless
                // forceLogicCreation asks for a gate in front of it. Only objects whose runtime
                // type name is "Signal" qualify.
                if (!forceLogicCreation && !tempTargetObj.IsConnected() && String.Compare(tempTargetObj.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    return (tempTargetObj as ISignal);
                }
            }

            // Only one driver is supported, so the loops below act on at most a single source
            // object.
            if (tempTargetObj.GetSourceObjects().Length > 1)
                throw new Exception(string.Format("{0} ",Dyn_ConPackUtilities.FailedCreatingLogicalConnForGoose) + (tempTargetObj as ISignal).FBlock.Name + " " + (tempTargetObj as ISignal).Name);

            // In the reuse path, the triple still names an input from an earlier call, so the
            // driving gate tree is searched for that input instead of for a free one.
            if (alreadyConnectedSignal != null)
            {
                foreach (IConnectableObject connSign in tempTargetObj.GetSourceObjects())
                {
                    if (String.Compare(connSign.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0 && 
                        ((connSign as ISignal).FBlock.GetTypeDescriptor().LogicType != LogicType.COMPARISON || convFunctions.Contains((connSign as ISignal).FBlock.GetTypeDescriptor().InternalTypeName)))
                    {
                        // A gate is accepted when its LogicType name equals the condition with
                        // case ignored, when it is a conversion function, or when the request is
                        // inverted and the gate is LOGICALNEG. On a mismatch this path creates a
                        // PCMToolMessage and does not search, which leaves resultSignal null.
                        if ((String.Compare((connSign as ISignal).FBlock.GetTypeDescriptor().LogicType.ToString(), goodLogicalCondition, StringComparison.InvariantCultureIgnoreCase) != 0 && 
                            !convFunctions.Contains((connSign as ISignal).FBlock.GetTypeDescriptor().InternalTypeName)) && 
                            ((!isInverted) || ((connSign as ISignal).FBlock.GetTypeDescriptor().LogicType!=LogicType.LOGICALNEG)))
                        {
                            new PCMToolMessage("Wrong kind of logictype when finding signal. Disconnect while changing glue logics?", Utility.Logging.Category.Event);
                        }
                        else
                        {
                            FindSpecificLogicalTarget(connSign, ref resultSignal, alreadyConnectedSignal, convFunctions);
                        }
                        
                        // If the named input is not found below the driving gate, the dedicated
                        // logic POU is scanned for it. The result, which may be null, is returned
                        // without creating any blocks.
                        if (resultSignal == null)
                        {
                            ExhaustiveLogicalFunctionSearch(appl,alreadyConnectedSignal, ref resultSignal, usedSignals, internalName);
                        }

                        return (resultSignal);
                    }
                }
            }

            // For a fresh request, a free input of the existing driving gate is reused if one
            // exists; otherwise a new gate is inserted between the driver and the target.
            foreach (IConnectableObject connSign in tempTargetObj.GetSourceObjects())
            {
                if (String.Compare(connSign.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    // Comparison blocks that are not conversion functions are not reused as gates.
                    // The else branch places a new gate after them instead.
                    if ((connSign as ISignal).FBlock.GetTypeDescriptor().LogicType != LogicType.COMPARISON || convFunctions.Contains((connSign as ISignal).FBlock.GetTypeDescriptor().InternalTypeName))
                    {
                        // This is the same acceptance rule as in the reuse path, but here a
                        // mismatch throws because the target is already driven by a different kind
                        // of gate.
                        if (String.Compare((connSign as ISignal).FBlock.GetTypeDescriptor().LogicType.ToString(), goodLogicalCondition, StringComparison.InvariantCultureIgnoreCase) != 0 && 
                            !convFunctions.Contains((connSign as ISignal).FBlock.GetTypeDescriptor().InternalTypeName) && 
                            ((!isInverted) || ((connSign as ISignal).FBlock.GetTypeDescriptor().LogicType!=LogicType.LOGICALNEG)))
                            throw new Exception(string.Format("{0} ", Dyn_ConPackUtilities.FailedCreateLogicalConnForGooseAlreadyExist) + (tempTargetObj as ISignal).FBlock.Name + " " + (tempTargetObj as ISignal).Name);

                        // Looks through the gate tree for an unconnected input that is not listed
                        // in usedSignals. For inverted requests, only inputs of LOGICALNEG blocks
                        // qualify.
                        FindEmptyLogicalTarget(connSign, ref resultSignal, usedSignals, isInverted, convFunctions);

                        if (resultSignal == null)
                        {
                            // When no input is free, existingFunctions collects the application's
                            // blocks, and CreateFBsToTargetApp receives it by ref when it creates
                            // the gate.
                            Dictionary<string, IFunctionBlock> existingFunctions = new Dictionary<string, IFunctionBlock>();
                            GetFBsFromApplication(appl, ref existingFunctions, convFunctions);

                            // Setting storeCDS tells the caller that blocks were created during
                            // this call.
                            IFunctionBlock tFb1 = CreateFBsToTargetApp(ref existingFunctions, goodLogicalCondition, true, -1);
                            storeCDS = true;

                            // The splice first detaches the old driver from the target, then wires
                            // it to the new gate's input 0, and finally connects the gate's output
                            // to the target. The old driver keeps feeding the target through input
                            // 0, and input 1 is left free for the caller.
                            connSign.Disconnect(tempTargetObj as IConnectableObject);
                            connSign.Connect(tFb1.GetSignals(Direction.TARGET)[0]);
                            (tFb1.GetSignals(Direction.SOURCE)[0] as IConnectableObject).Connect(tempTargetObj as IConnectableObject);

                            // When inverted, a Not block's output drives gate input 1, and the Not
                            // block's input is returned. For example, "!X" yields caller → Not → X
                            // input 1 → X → target, with the old driver on X input 0.
                            if (isInverted)
                            {
                                IFunctionBlock tFb2 = CreateFBsToTargetApp(ref existingFunctions, "Not", true, -1);
                                IConnectableObject tCon2 = tFb2.GetSignals(Direction.SOURCE)[0] as IConnectableObject;
                                tCon2.Connect(tFb1.GetSignals(Direction.TARGET)[1]);

                                resultSignal = tFb2.GetSignals(Direction.TARGET)[0] as ISignal;
                            }
                            else {
                                resultSignal = tFb1.GetSignals(Direction.TARGET)[1] as ISignal;
                            }                         
                        }

                        return (resultSignal);
                    }
                    else
                    {
                        // The driver is a comparison block that is not a conversion function, so
                        // no free-input search is done and a new gate is spliced in exactly as
                        // above.
                        Dictionary<string, IFunctionBlock> existingFunctions = new Dictionary<string, IFunctionBlock>();
                        GetFBsFromApplication(appl, ref existingFunctions,convFunctions);

                        IFunctionBlock tFb1 = CreateFBsToTargetApp(ref existingFunctions, goodLogicalCondition, true, -1);
                        storeCDS = true;

                        connSign.Disconnect(tempTargetObj as IConnectableObject);
                        connSign.Connect(tFb1.GetSignals(Direction.TARGET)[0]);
                        (tFb1.GetSignals(Direction.SOURCE)[0] as IConnectableObject).Connect(tempTargetObj as IConnectableObject);

                        if (isInverted)
                        {
                            IFunctionBlock tFb2 = CreateFBsToTargetApp(ref existingFunctions, "Not", true,-1);
                            IConnectableObject tCon2 = tFb2.GetSignals(Direction.SOURCE)[0] as IConnectableObject;
                            tCon2.Connect(tFb1.GetSignals(Direction.TARGET)[1]);

                            resultSignal = tFb2.GetSignals(Direction.TARGET)[0] as ISignal;
                        }
                        else
                        {
                            resultSignal = tFb1.GetSignals(Direction.TARGET)[1] as ISignal;
                        }
                        
                        return (resultSignal);
                    }
                }
                else if (String.Compare(connSign.GetType().Name, "Channel", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    // The driver is a channel, and the same splice puts a new gate between the
                    // channel and the target.
                    Dictionary<string, IFunctionBlock> existingFunctions = new Dictionary<string, IFunctionBlock>();
                    GetFBsFromApplication(appl, ref existingFunctions,convFunctions);

                    IFunctionBlock tFb1 = CreateFBsToTargetApp(ref existingFunctions, goodLogicalCondition, true,-1);
                    storeCDS = true;

                    connSign.Disconnect(tempTargetObj as IConnectableObject);
                    connSign.Connect(tFb1.GetSignals(Direction.TARGET)[0]);
                    (tFb1.GetSignals(Direction.SOURCE)[0] as IConnectableObject).Connect(tempTargetObj as IConnectableObject);
                    
                    if (isInverted)
                    {
                        IFunctionBlock tFb2 = CreateFBsToTargetApp(ref existingFunctions, "Not", true,-1);
                        IConnectableObject tCon2 = tFb2.GetSignals(Direction.SOURCE)[0] as IConnectableObject;
                        tCon2.Connect(tFb1.GetSignals(Direction.TARGET)[1]);

                        resultSignal = tFb2.GetSignals(Direction.TARGET)[0] as ISignal;
                    }
                    else
                    {
                        resultSignal = tFb1.GetSignals(Direction.TARGET)[1] as ISignal;
                    }

                    return (resultSignal);
                }
                else
                    throw new Exception(string.Format("{0} ",Dyn_ConPackUtilities.FailedCreateLogicalConnForGooseUnknownConnType) + (tempTargetObj as ISignal).FBlock.Name + " " + (tempTargetObj as ISignal).Name);
            }

            // For an unconnected target with forceLogicCreation set, the new gate's output drives
            // the target and its input 0 stays empty. The caller gets input 1, or the Not block's
            // input when the request is inverted.
            if (forceLogicCreation && !tempTargetObj.IsConnected())
            {
                Dictionary<string, IFunctionBlock> existingFunctions = new Dictionary<string, IFunctionBlock>();
                GetFBsFromApplication(appl, ref existingFunctions,convFunctions);

                IFunctionBlock tFb1 = CreateFBsToTargetApp(ref existingFunctions, goodLogicalCondition, true,-1);
                storeCDS = true;

                (tFb1.GetSignals(Direction.SOURCE)[0] as IConnectableObject).Connect(tempTargetObj as IConnectableObject);

                if (isInverted)
                {
                    IFunctionBlock tFb2 = CreateFBsToTargetApp(ref existingFunctions, "Not", true,-1);
                    IConnectableObject tCon2 = tFb2.GetSignals(Direction.SOURCE)[0] as IConnectableObject;
                    tCon2.Connect(tFb1.GetSignals(Direction.TARGET)[1]);

                    resultSignal = tFb2.GetSignals(Direction.TARGET)[0] as ISignal;
                }
                else
                {
                    resultSignal = tFb1.GetSignals(Direction.TARGET)[1] as ISignal;
                }

                return (resultSignal);
            }
        }
        // This is reached when no target matched, or when the target has no driver and either
        // forceLogicCreation is false or the target still reports a connection.
        return (null);
    }

    /// <summary>
    /// Scans only the POU named MAGIC_LOGIC_POU_NUMBER for a target signal matching the triple. A
    /// match is taken if it is unconnected or if its first driver is not an ISignal; a match driven
    /// by another signal is skipped and the scan goes on. returnSignal is left unchanged when
    /// nothing qualifies, and alreadyConnectedSignal must hold at least three entries.
    /// </summary>
    private void ExhaustiveLogicalFunctionSearch(IApplication appl,
        string[] alreadyConnectedSignal,
        ref ISignal returnSignal,
        Dictionary<string, string[]> usedSignals,
        string signalInternalName
        )
    {
        foreach (ITask tTask in appl.Tasks)
        {
            foreach (IProgramOrganizationalUnit apTask in tTask.POUs)
            {
                if (String.Compare((apTask as ICDSObject).Name, MAGIC_LOGIC_POU_NUMBER,StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    foreach (IFunctionBlock fb in apTask.FunctionBlocks)
                    {
                        foreach (ISignal sign in fb.GetSignals(Direction.TARGET))
                        {
                            // This triple comparison is ordinal and case-sensitive. For example,
                            // {"In1","TypeA","2"} matches signal In1 on instance 2 of a block
                            // whose type descriptor name is TypeA.
                            if (alreadyConnectedSignal[0] == (sign as ICDSObject).Name &&
                                alreadyConnectedSignal[1] == (sign as ISignal).FBlock.GetTypeDescriptor().Name &&
                                alreadyConnectedSignal[2] == (sign as ISignal).FBlock.InstanceNumber.ToString())
                            {
                                bool address = true;
                                if ((sign as IConnectableObject).IsConnected())
                                {
                                    address = !((sign as IConnectableObject).GetSourceObjects()[0] is ISignal);
                                }
                                if (address)
                                {
                                    returnSignal = sign;
                                    return;
                                }
                            }
                        }

                    }
                }
            }

        }
    }

    /// <summary>
    /// Walks depth first from a driving signal through its block's inputs and further upstream, and
    /// sets goodSignal to the first input that is unconnected and not in usedSignals. The early
    /// return on a set goodSignal ends the whole recursion after a hit. A branch ends at objects
    /// whose type name is not "Signal" and at comparison blocks that are not conversion functions.
    /// </summary>
    private void FindEmptyLogicalTarget(IConnectableObject conn,
        ref ISignal goodSignal,
        Dictionary<string, string[]> usedSignals, bool isInverted, List<string> convFunctions)
    {
        if (goodSignal != null)
            return;

        string zedString = "";

        if (String.Compare(conn.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)//secure no gates with no input
        {
            if ((conn as ISignal).FBlock.GetTypeDescriptor().LogicType != LogicType.COMPARISON || convFunctions.Contains((conn as ISignal).FBlock.GetTypeDescriptor().InternalTypeName))
            {
                foreach (ISignal sign in (conn as ISignal).FBlock.GetSignals(Direction.TARGET))
                {
                    // The key has the form name_blocktypename_instance. For example, input "In2"
                    // on instance 3 of type "TypeA" gives "In2_TypeA_3", which matches a
                    // usedSignals value {"In2","TypeA","3"} joined with "_", with case ignored.
                    zedString = sign.Name + "_";
                    zedString = zedString + sign.FBlock.GetTypeDescriptor().Name + "_";
                    zedString += sign.FBlock.InstanceNumber.ToString();

                    bool contin = true;
                    foreach (string[] temp in usedSignals.Values)
                    {
                        if (String.Compare(zedString, String.Join("_", temp),StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            contin = false;
                            break;
                        }
                    }

                    if (!sign.IsConnected())
                    {
                        if (contin)
                        {
                            // For inverted requests, only a free input of a LOGICALNEG block is
                            // taken, so the caller's value passes through a negation.
                            if (!isInverted)
                            {
                                goodSignal = sign;
                                break;
                            }
                            else
                            {
                                if (sign.FBlock.GetTypeDescriptor().LogicType == LogicType.LOGICALNEG)
                                {
                                    goodSignal = sign;
                                    break;
                                }
                            }
                        }
                    }

                    // Only unused inputs are followed upstream. An input listed in usedSignals is
                    // neither taken nor searched below.
                    if (contin && sign.IsConnected())
                    {
                        foreach (IConnectableObject tConn in (sign as IConnectableObject).GetSourceObjects())
                        {
                            FindEmptyLogicalTarget(tConn, ref goodSignal,usedSignals,isInverted,convFunctions);

                            if (goodSignal != null)
                                return;
                        }
                    }

                }
            }

        }
    }

    /// <summary>
    /// Walks depth first like FindEmptyLogicalTarget, but looks for the input matching the triple
    /// whether it is connected or not. The first match ends the search through the goodSignal
    /// guard, and alreadyUsedSignal needs at least three entries.
    /// </summary>
    private void FindSpecificLogicalTarget(IConnectableObject conn,
        ref ISignal goodSignal,
        string[] alreadyUsedSignal, List<string> convFunctions)
    {
        if (goodSignal != null)
            return;

        if (String.Compare(conn.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)//secure no gates with no input
        {
            if ((conn as ISignal).FBlock.GetTypeDescriptor().LogicType != LogicType.COMPARISON || convFunctions.Contains((conn as ISignal).FBlock.GetTypeDescriptor().InternalTypeName))
            {
                foreach (ISignal sign in (conn as ISignal).FBlock.GetSignals(Direction.TARGET))
                {
                    if (alreadyUsedSignal[0] == (sign as ICDSObject).Name &&
                        alreadyUsedSignal[1] == (sign as ISignal).FBlock.GetTypeDescriptor().Name &&
                        alreadyUsedSignal[2] == (sign as ISignal).FBlock.InstanceNumber.ToString())
                    {
                        goodSignal = sign;
                        break;
                    }

                    // Connected inputs are followed into their drivers' blocks, so a match several
                    // gates deep is still found.
                    if ((sign as IConnectableObject).IsConnected())
                    {
                        foreach (IConnectableObject tConn in (sign as IConnectableObject).GetSourceObjects())
                        {
                            FindSpecificLogicalTarget(tConn, ref goodSignal,alreadyUsedSignal,convFunctions);

                            if (goodSignal != null)
                                return;

                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// Returns dotted names for elements that have both name and sAddr, where sAddr contains "MBS",
    /// "I3C" or "DNP" as a case-sensitive substring. It returns null when the file has no element
    /// with sAddr at all. It returns an empty list when such elements exist but none qualify.
    /// Errors from loading the file are passed on to the caller.
    /// </summary>
    public static List<string> GetSignalNamesWithProtocolsAddr(string fileLocation)
    {
        string xPathName = "//*[@sAddr]";
        List<string> signalNames = null;
        XmlDocument scl = new XmlDocument();
        // With XmlResolver set to null, XmlDocument does not resolve external resources, such as
        // DTDs or entities, that the file refers to.
        scl.XmlResolver = null;
        scl.Load(fileLocation);

        XmlNodeList node = XMLHandler.GetXPathNodes(scl, xPathName);
        
        // The list is created only when the XPath query finds at least one element.
        if (node.Count > 0)
            signalNames = new List<string>();

        foreach (XmlNode n in node)
        {
            string signalName = "";
            if (n.Attributes["name"] != null && n.Attributes["sAddr"] != null && 
                (n.Attributes["sAddr"].Value.ToString().Contains("MBS") || n.Attributes["sAddr"].Value.ToString().Contains("I3C") || n.Attributes["sAddr"].Value.ToString().Contains("DNP")))
            {
                // SelectNodes returns the ancestors in document order, root first, so path parts
                // are added from the outside in. The element itself is not among them, and its own
                // name is added last.
                XmlNodeList ancests = (n as XmlElement).SelectNodes("ancestor::*");

                foreach (XmlNode ancestor in ancests)
                {
                    // An LDevice that has inst restarts the name with that value, which drops
                    // anything collected from outer elements.
                    if (ancestor.Name == "LDevice")
                    {
                        if(ancestor.Attributes["inst"]!=null)
                            signalName = ancestor.Attributes["inst"].Value.ToString() + ".";
                    }
                    else if (ancestor.Name == "LN0")
                    {
                        // LN0 adds its lnClass and inst, and LN also adds prefix in front of them.
                        // A missing attribute is skipped, but the dot is still added.
                        if(ancestor.Attributes["lnClass"]!=null)
                            signalName += ancestor.Attributes["lnClass"].Value.ToString();
                        if(ancestor.Attributes["inst"]!=null)
                            signalName += ancestor.Attributes["inst"].Value.ToString();
                        signalName += ".";
                    }
                    else if (ancestor.Name == "LN")
                    {
                        if(ancestor.Attributes["prefix"]!=null)
                            signalName += ancestor.Attributes["prefix"].Value.ToString();
                        if(ancestor.Attributes["lnClass"]!=null)
                            signalName += ancestor.Attributes["lnClass"].Value.ToString();
                        if(ancestor.Attributes["inst"]!=null)
                            signalName += ancestor.Attributes["inst"].Value.ToString();
                        signalName += ".";
                    }
                    else if (ancestor.Name == "DOI" || ancestor.Name == "DAI" || ancestor.Name == "SDI")
                    {
                        // DOI, DAI and SDI each add their name and a dot. For example, LDevice
                        // inst "LD1", LN lnClass "GGIO" inst "1", DOI "Ind1" and the element named
                        // "stVal" give "LD1.GGIO1.Ind1.stVal".
                        if(ancestor.Attributes["name"]!=null)
                            signalName = signalName + ancestor.Attributes["name"].Value.ToString() + ".";
                    }
                }
                    signalName += n.Attributes["name"].Value.ToString();
            }

            // Elements that fail the filter leave signalName empty and are not added to the list.
            if (signalName != "")
                signalNames.Add(signalName);
        }
        scl = null;
        return (signalNames);
    }

}
}
