/*
 * Reads a logic configuration XML file into per-function lookup tables and applies those tables to
 * function blocks and their signals. FillFunctionInfoFromFile walks the CALL elements under the
 * file's LOGIC element and fills caller-owned dictionaries keyed by function name plus instance
 * number. The tables hold worksheet, visibility, execution order, glue flag, user-defined name,
 * execution group and per-signal details. FetchFunctionVisibility, ConnectFBToTargetWorksheet and
 * SetFuncSignalDetails take those dictionaries as parameters, so they see only what the load put
 * there. Signal details go through SetSignalDetails, which depends on the _kernelVersion field to
 * decide whether inversion is applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.IO.Ports;
using System.Windows.Forms;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using System.Security.AccessControl;
using System.Security.Principal;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{   
    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {
        #region FunctionBlockVisibility

        /// <summary>
        /// Merges the block's GOOSE and SMV bits with the value saved for funcName in
        /// functionVisInfo; every other flag is returned exactly as fb.Visibility had it. Example:
        /// a block with GOOSE|SMV and a saved value of SMV comes back with GOOSE cleared and SMV
        /// kept.
        /// </summary>
        private PCMDataVisibility FetchFunctionVisibility(IFunctionBlock fb, Dictionary<string,int> functionVisInfo, string funcName)
        {
            IFunctionBlockType iFuncType = fb.GetTypeDescriptor();
            PCMDataVisibility fbVisibility = fb.Visibility;
            PCMDataVisibility finalFBVisibility = PCMDataVisibility.None;

            // Reads the first creation rule and its first PID instance, so both must be non-empty
            // or the indexing throws. The clearing below applies only to fixed-instance types with
            // neither input nor output signal types. Such a block loses GOOSE and SMV together,
            // and only when both are set; a block with just one of them keeps it.
            if (iFuncType.GetCreationRules()[0].GetPIDInstanceList()[0].FixedInstance)
            {
                if (iFuncType.GetSignalTypeDescriptors(Direction.In).Length == 0 &&
                    iFuncType.GetSignalTypeDescriptors(Direction.Out).Length == 0)
                {
                    if ((fbVisibility & PCMDataVisibility.GOOSE) == PCMDataVisibility.GOOSE && (fbVisibility & PCMDataVisibility.SMV) == PCMDataVisibility.SMV)
                    {
                        // XOR with both bits acts as a clear here, because the condition above
                        // proved both bits are set.
                        fbVisibility = fbVisibility ^ (PCMDataVisibility.GOOSE | PCMDataVisibility.SMV);
                    }
                }
            }


            if (functionVisInfo.ContainsKey(funcName))
            {
                // Saved values are stored as int by FillFunctionInfoFromFile and are cast back to
                // the flag enum here.
                finalFBVisibility = (PCMDataVisibility)functionVisInfo[funcName];


                // Adjustments happen only when the saved and current values differ. The comparison
                // covers all flags, yet only GOOSE and SMV are changed below.
                if (!finalFBVisibility.Equals(fbVisibility))
                {
                    // Each bit is handled alike: it is cleared if the saved value lacks it and the
                    // block has it, and set if the saved value has it. If both lack it, nothing
                    // changes. Example: a block with GOOSE and a saved value of SMV ends with
                    // GOOSE cleared and SMV set.
                    if (((finalFBVisibility & PCMDataVisibility.GOOSE) != PCMDataVisibility.GOOSE) && ((fbVisibility & PCMDataVisibility.GOOSE) == PCMDataVisibility.GOOSE))
                    {
                        fbVisibility = fbVisibility ^ PCMDataVisibility.GOOSE;
                    }
                    else if ((finalFBVisibility & PCMDataVisibility.GOOSE) == PCMDataVisibility.GOOSE)
                    {
                        fbVisibility = fbVisibility | PCMDataVisibility.GOOSE;
                    }
                    if (((finalFBVisibility & PCMDataVisibility.SMV) != PCMDataVisibility.SMV) && ((fbVisibility & PCMDataVisibility.SMV) == PCMDataVisibility.SMV))
                    {
                        fbVisibility = fbVisibility ^ PCMDataVisibility.SMV;
                    }
                    else if ((finalFBVisibility & PCMDataVisibility.SMV) == PCMDataVisibility.SMV)
                    {
                        fbVisibility = fbVisibility | PCMDataVisibility.SMV;
                    }
                                       
                }
            }
            else
            {
                // With no saved entry for this function, only the clearing above changes the
                // block's visibility.
                finalFBVisibility = fb.Visibility;
            }

            // The result is the block's visibility with GOOSE and SMV cleared or taken from the
            // saved visibility as above.
            return fbVisibility;
        }
        #endregion

        /// <summary>
        ///  Connects the function block to the worksheet given in the configuration, or to the main application
        /// </summary>
        /// <param name="app"></param>
        /// <param name="fb"></param>
        /// <param name="tempFnName"></param>
        /// <param name="wrkShtIdList"></param>
        /// <param name="functionWrkShtInfo"></param>
        private void ConnectFBToTargetWorksheet(IApplication app, IFunctionBlock fb, string tempFnName, Dictionary<string,int> wrkShtIdList, Dictionary<string ,string> functionWrkShtInfo)
        {
            IWorksheet iws = null;
            // A function with no entry in functionWrkShtInfo gets an empty worksheet name, which
            // the error text below reports as "MainApp".
            string wrkShtToConnect = functionWrkShtInfo.ContainsKey(tempFnName)?functionWrkShtInfo[tempFnName]:string.Empty;
            // System functions are always sent to the main application, ignoring any worksheet
            // saved for them.
            if (fb.GetTypeDescriptor().IsSystemFunction)
                wrkShtToConnect = string.Empty;
            try
            {
                ConnectToWorkSheet(app, fb as IConnectableObject, wrkShtToConnect);
                
            }
            catch (Exception)
            {
                // On failure, a tool message in the CreateFBOnly category names the function and
                // its target. The bare throw then rethrows the original exception with its stack
                // trace intact.
                new PCMToolMessage(String.Format("Could not connect the function {0} to worksheet {1}", fb.Name, string.IsNullOrEmpty(wrkShtToConnect)?"MainApp":wrkShtToConnect), Category.CreateFBOnly);
                throw;
            }
        }       

        /// <summary>
        /// Creates a new IApplication using the IIED
        /// </summary>
        /// <param name="ied"></param>
        /// <param name="app"></param>
        /// <param name="appName"></param>
        /// <returns></returns>
        private IApplication CreateNewApplication(IIED ied, IApplication app, string appName)
        {
            IApplication iApp = null;
            // The applications array is read once, before any removal starts.
            IApplication[] applications = ied.Applications;
            // When no application is passed in, every application currently on the IED is removed
            // before one named appName is created. When one is passed, it is returned unchanged
            // and the IED is left as it was.
            if (app == null)
            {
                if (applications != null)
                {
                    foreach (IApplication asd in applications)
                    {
                        ied.RemoveApplication(asd);
                    }
                }
                iApp = ied.CreateApplication(appName);
                
            }
            else
                iApp = app;
            
            return iApp;
        }

        #region FetchFunctionRelatedInfo

        /// <summary>
        /// Sets the Signal details available in the Configuration file if they are present in signalInfo
        /// </summary>
        /// <param name="fb"></param>
        /// <param name="signalsDetails"></param>
        private void SetFuncSignalDetails(IFunctionBlock fb, List<Dictionary<string, List<string>>> signalsDetails)
        {
            // signalsDetails follows the layout built by FillSignalInfoFromFile: index 0 maps
            // input signal names to details and index 1 maps output signal names. A non-empty list
            // must have both indices, since index 1 is read without a count check.
            if (null != signalsDetails && signalsDetails.Count != 0)
            {
                if (signalsDetails[0].Count > 0)
                {                  
                    foreach (ISignal s in fb.GetSignals(Direction.In))
                    {
                        //SignalType Name is taken as unique Id                        
                        if (signalsDetails[0].ContainsKey(s.GetTypeDescriptor().InternalTypeName))
                        {
                            // Details are looked up by the signal type's internal name; signals
                            // whose type name has no entry are left untouched.
                            SetSignalDetails(s, signalsDetails[0][s.GetTypeDescriptor().InternalTypeName]);
                        }
                    }
                }
                if (signalsDetails[1].Count > 0)
                {                    
                    foreach (ISignal s in fb.GetSignals(Direction.Out))
                    {
                        //SignalType Name is taken as unique Id
                        if (signalsDetails[1].ContainsKey(s.GetTypeDescriptor().InternalTypeName))
                        {
                            // Output signals are matched the same way against the second
                            // dictionary.
                            SetSignalDetails(s, signalsDetails[1][s.GetTypeDescriptor().InternalTypeName]);
                        }
                    }              
                }
            }
        }

        /// <summary>
        /// Sets the signal properties which are provided.
        /// </summary>
        /// <param name="sig"></param>
        /// <param name="sigDetails"></param>
        private void SetSignalDetails(ISignal sig, List<string> sigDetails)
        {
            PCMDataVisibility visValue = 0;
            // sigDetails must hold exactly three strings, in the order visibility, user-defined
            // name, inversion flag, as FillSignalInfoFromFile builds them. Any other count leaves
            // the signal unchanged, and an empty string skips just that item.
            if (null != sigDetails && sigDetails.Count == 3)
            {
                if ((sigDetails[0].Length != 0))
                {
                    // The visibility text must be an integer, since int.Parse throws
                    // FormatException otherwise.
                    visValue = (PCMDataVisibility)int.Parse(sigDetails[0]);

                    // Unlike FetchFunctionVisibility, signal visibility is only narrowed: GOOSE
                    // and SMV are cleared when the saved value lacks them and are never added.
                    // Example: a signal with GOOSE|SMV and a saved value of GOOSE ends with SMV
                    // cleared and GOOSE kept.
                    if ((visValue & PCMDataVisibility.GOOSE) != PCMDataVisibility.GOOSE && (sig.Visibility & PCMDataVisibility.GOOSE) == PCMDataVisibility.GOOSE)
                    {
                        sig.Visibility = sig.Visibility ^ PCMDataVisibility.GOOSE;
                    }

                    if ((visValue & PCMDataVisibility.SMV) != PCMDataVisibility.SMV && (sig.Visibility & PCMDataVisibility.SMV) == PCMDataVisibility.SMV)
                    {
                        sig.Visibility = sig.Visibility ^ PCMDataVisibility.SMV;
                    }
                }


                if ((sigDetails[1].Length != 0))
                {
                    // A non-empty user-defined name from the file replaces the signal's current
                    // name.
                    sig.Name = sigDetails[1];
                }
                // Inversion is applied only from kernel version 2.8 onward: 2.7 skips it, while
                // 2.8, 2.9 and 3.0 apply it.
                if ((sigDetails[2].Length != 0) && (((_kernelVersion.Major == 2) && (_kernelVersion.Minor >= 8)) || (_kernelVersion.Major > 2)))
                {
                    SetSignalInversionInfo(sig, sigDetails[2]);
                }
            }
        }

        /// <summary>
        /// Sets the Inversion information of the IO Signals
        /// </summary>
        /// <param name="sig"></param>
        /// <param name="isInverted"></param>
        private void SetSignalInversionInfo(ISignal sig, string isInverted) 
        {
            // Only ISignal_v3 signals carry IsInverted; for other signal types the flag is
            // ignored.
            if (sig is ISignal_v3)
            {
                // true.ToString() gives "True", and this Equals is ordinal, so only that exact
                // spelling sets the flag. "true" or any other text leaves IsInverted as it was,
                // and this method never sets it to false.
                if (isInverted.Equals(true.ToString()))
                {
                    ((ISignal_v3)sig).IsInverted = true;
                }
            }
        }

        /// <summary>
        /// Reads the configuration file and obtains the details such as Worksheets,Function Visibility and Function Execution order
        /// </summary>
        /// <param name="nso"></param>
        private void FillFunctionInfoFromFile(IPCMNavigatorStructureObject nso, string logicFileLocation, ref Dictionary<string, int> wrkShtIdList, Dictionary<string, string> l_ln_fd_mapping, ref Dictionary<string, int> wrkShtOrderList, ref Dictionary<string, string> functionWrkShtInfo, ref Dictionary<string, int> functionVisInfo, ref Dictionary<string, int> functionExecOrderInfo, ref List<string> glueLogicFunctions, ref Dictionary<string, string> functionUserDefinedNameInfo, ref Dictionary<string, string> functionExecGroupInfo, ref Dictionary<string, List<Dictionary<string, List<string>>>> signalInfo)
        {
            // Fills the caller's lookups in place, keyed by function name plus "." and instance
            // number. For every lookup the first value seen for a key wins, so later CALLs for the
            // same key, and entries the caller already holds, are kept.
            string functionName = string.Empty;
            string wrkShtToConnect = string.Empty;
            string executionGroup = string.Empty;

            int funVis, execOrder, fbInstance;
            string execGroup = "3.0";
            string unDefinedName = string.Empty;
            const string LOGIC = "LOGIC";
            XmlNodeList actLogicNodes = null;
            string actNamespace = ACT_NAMESPACE;
            const string ACT_CALL = "CALL";
            const string actNameAttribute = "Name";
            const string actNameAttribute2 = "Name";
            const string inst = "inst";
            const string actWorkSheetAttribute = "WorkSheetInfo";
            const string actVisibilityAttribute = "Visibility";
            const string execOrderAttribute = "ExecOrder";
            const string isGlueAttribute = "IsGlue";
            const string execGrouppAttr = "EG";
            const string hwExecGroupAttr = "ACTEG";
            const string userDefNameAttribute = "UserDefinedName";
            const string dot = ".";
            List<string> nodeLocationList = new List<string>();
            string[] wsSplitter = { "$#%" };
            string[] wsWrkShtNameNumSplitter = { "%#$" };
            XmlDocument xmlDoc = new XmlDocument();
            // With a null XmlResolver, loading does not resolve external resources such as DTDs
            // referenced by the file.
            xmlDoc.XmlResolver = null;
            List<Dictionary<string, List<string>>> signalInfoDict;

            try
            {
                xmlDoc.Load(logicFileLocation);
                // Only the LOGIC element is searched, and only the first one found in the ACT
                // namespace is used.
                nodeLocationList.Add(LOGIC);                
                foreach (string val in nodeLocationList)//LOGIC Node and LN Nodes
                {
                    if (xmlDoc.GetElementsByTagName(val, actNamespace) != null && xmlDoc.GetElementsByTagName(val, actNamespace).Count>0)
                    {
                        // The children of that element are the CALL nodes and any other nodes
                        // processed below.
                        actLogicNodes = xmlDoc.GetElementsByTagName(val, actNamespace)[0].ChildNodes;
                    }
                    else
                        continue;
                    if (actLogicNodes.Count>0)
                    {
                        if(actLogicNodes[0].ParentNode.Attributes[actWorkSheetAttribute] != null)
                        {
                            // Obtains list of available WorkSheetNames and Numbers using the format "$#%" + wrkShtName + "%#$" + wrkShtNumber + "$#%" + wrkShtName....
                            string[] wsList = actLogicNodes[0].ParentNode.Attributes[actWorkSheetAttribute].Value.Split(wsSplitter, StringSplitOptions.RemoveEmptyEntries);
                            // Example: "$#%Main%#$2$#%Trip" splits into "Main%#$2" and "Trip".
                            // Main gets id 0 and order 2; Trip has no number, so it gets id 1 and
                            // order 1 from its position.
                            for (int cnt = 0; cnt < wsList.Length; cnt++)
                            {
                                if (wsList[cnt].Split(wsWrkShtNameNumSplitter,StringSplitOptions.RemoveEmptyEntries).Length>1)
                                {
                                    wrkShtToConnect = wsList[cnt].Split(wsWrkShtNameNumSplitter, StringSplitOptions.RemoveEmptyEntries)[0];
                                    executionGroup = wsList[cnt].Split(wsWrkShtNameNumSplitter, StringSplitOptions.RemoveEmptyEntries)[1];
                                }
                                else
                                {
                                    wrkShtToConnect = wsList[cnt].Split(wsWrkShtNameNumSplitter, StringSplitOptions.RemoveEmptyEntries)[0];
                                    executionGroup = cnt.ToString();
                                }

                                // The first entry for a worksheet name wins, and later duplicates
                                // are ignored.
                                if (!wrkShtIdList.ContainsKey(wrkShtToConnect))
                                {
                                    wrkShtIdList.Add(wrkShtToConnect, cnt);
                                    // A worksheet number that is not an integer makes int.Parse
                                    // throw, which the catch below reports and rethrows.
                                    wrkShtOrderList.Add(wrkShtToConnect, int.Parse(executionGroup));
                                }
                            }

                        }
                    }                   
                    // actLogicNodes is always assigned by this point, because the loop continues
                    // when no LOGIC element exists.
                    foreach (XmlNode actNode in actLogicNodes)
                    {
                        // CALL elements are matched case-insensitively; other children skip
                        // straight to the signal step below.
                        if (string.Compare(actNode.LocalName, ACT_CALL, StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            functionName = actNode.Attributes[actNameAttribute].Value;
                            //if actNameAttribute has old style name,use the name from actNameAttribute2
                            if (!functionName.Contains(dot))
                            {
                                functionName = actNode.Attributes[actNameAttribute2].Value;
                            }

                            // Example: Name "TRIP" with inst "3" yields the key "TRIP.3". A
                            // missing or non-integer inst leaves the name unchanged.
                            if (actNode.Attributes[inst] != null)
                            {
                                if (int.TryParse(actNode.Attributes[inst].Value, out fbInstance))
                                {
                                    functionName = functionName + dot + fbInstance.ToString();
                                }                                
                            }

                            // The mapped logical nodes are looked up for every CALL, but they are
                            // used only when a worksheet is assigned below.
                            List<string> lnAlligedForThisFD = GetAssociatedLNsForFD(functionName, l_ln_fd_mapping);

                            if (actNode.Attributes[actWorkSheetAttribute] != null)
                            {
                                // A function's worksheet is taken from its first CALL only.
                                if (!functionWrkShtInfo.ContainsKey(functionName))
                                {
                                    wrkShtToConnect = actNode.Attributes[actWorkSheetAttribute].Value;
                                    if (!functionWrkShtInfo.ContainsKey(functionName))
                                    {
                                        functionWrkShtInfo.Add(functionName, wrkShtToConnect);
                                    }
                                    

                                    //Logical nodes mapped to this function are placed in the same worksheet as the function
                                    string orderCode = GetOrderCode(nso);
                                    // Order codes whose third character is 'R' also place the
                                    // logical nodes mapped to this function on the same worksheet,
                                    // unless those nodes already have one. Such an order code must
                                    // have at least three characters.
                                    if (!string.IsNullOrEmpty(orderCode) && orderCode[2] == 'R')
                                    {

                                        if (lnAlligedForThisFD != null && lnAlligedForThisFD.Count > 0)
                                        {
                                            foreach (string strLN in lnAlligedForThisFD)
                                            {
                                                if (!functionWrkShtInfo.ContainsKey(strLN))
                                                {
                                                    functionWrkShtInfo.Add(strLN, wrkShtToConnect);
                                                }
                                            }

                                        }
                                    }
                                }
                            }

                            if (actNode.Attributes[actVisibilityAttribute] != null)
                            {

                                // Visibility and execution order must parse as integers; other
                                // values are silently skipped rather than failing the load.
                                if (int.TryParse(actNode.Attributes[actVisibilityAttribute].Value, out funVis))
                                {
                                    if (!functionVisInfo.ContainsKey(functionName))
                                    {
                                        functionVisInfo.Add(functionName, funVis);
                                    }
                                }                                
                            }
                            if (actNode.Attributes[execOrderAttribute] != null)
                            {
                                if (int.TryParse(actNode.Attributes[execOrderAttribute].Value, out execOrder))
                                {
                                    if (!functionExecOrderInfo.ContainsKey(functionName))
                                    {
                                        functionExecOrderInfo.Add(functionName, execOrder);
                                    }
                                }                                
                            }

                            if (actNode.Attributes[isGlueAttribute] != null)
                            {
                                // The glue flag matches "True" in any letter case.
                                if (true.ToString().Equals(actNode.Attributes[isGlueAttribute].Value, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    if (!glueLogicFunctions.Contains(functionName))
                                    {
                                        glueLogicFunctions.Add(functionName);
                                    }
                                }
                            }
                            //Which ever function has been renamed by the user earlier, use that name
                            if (actNode.Attributes[userDefNameAttribute] != null)
                            {
                                // A user-defined name is kept only from the first CALL carrying
                                // one for this function.
                                if (!functionUserDefinedNameInfo.ContainsKey(functionName))
                                {
                                    unDefinedName = actNode.Attributes[userDefNameAttribute].Value;
                                    functionUserDefinedNameInfo.Add(functionName, unDefinedName);
                                }
                            }

                            if (actNode.Attributes[execGrouppAttr] != null)
                            {
                                if (!functionExecGroupInfo.ContainsKey(functionName))
                                {
                                    // An execution group is stored only when the EG attribute
                                    // exists. If ACTEG is also present, its value takes priority
                                    // over EG's.
                                    if (actNode.Attributes[hwExecGroupAttr] != null)
                                    {
                                        execGroup = actNode.Attributes[hwExecGroupAttr].Value;
                                    }
                                    else
                                    {
                                        execGroup = actNode.Attributes[execGrouppAttr].Value;
                                    }

                                    // It is possible that some functions, which were not saved after making any changes, might not have execution group.
                                    if(!string.IsNullOrEmpty(execGroup))
                                    {
                                        functionExecGroupInfo.Add(functionName, execGroup);
                                    }                                   
                                }
                            }
                        }
                        //Update Signal Info if not already present
                        if (!signalInfo.ContainsKey(functionName))
                        {
                            signalInfoDict = new List<Dictionary<string, List<string>>>();
                            // The list is added before it is filled. Because it is the same
                            // object, the entries FillSignalInfoFromFile adds appear in
                            // signalInfo.
                            signalInfo.Add(functionName, signalInfoDict);
                            FillSignalInfoFromFile(actNode, ref signalInfoDict);
                        }
                    }
                }
                
            }
            catch
            {
                // Any failure while loading or reading raises an error message in the Error
                // category and rethrows the original exception. This includes a malformed file or
                // a bad worksheet number.
                new PCMToolMessage(string.Format("{0}", Dyn_ConPackUtilities.ErrorInFetchingFunctionDetails), Category.Error);
                throw;
            }

        }
        /// <summary>
        /// Returns the logical nodes that are mapped to the given function
        /// </summary>
        /// <param name="fbKey"></param>
        /// <param name="l_ln_fd_mapping"></param>
        private List<string> GetAssociatedLNsForFD(string fbKey, Dictionary<string, string> l_ln_fd_mapping)
        {
            // Does a reverse lookup over the logical-node-to-function map using an ordinal,
            // case-sensitive match. It returns an empty list, never null, when nothing matches.
            // Example: {LN1:F.1, LN2:F.1, LN3:G.1} for "F.1" gives LN1 and LN2.
            List<string> lst = new List<string>();
            //Get all the LNs, that are mapped to this FB
            foreach (KeyValuePair<string, string> kvp in l_ln_fd_mapping)
            {           
                if (kvp.Value == fbKey)
                {
                    lst.Add(kvp.Key);
                }
            }
            return lst;
        }

        /// <summary>
        /// Obtains the Signal specific details and stores them in the signalInfo
        /// </summary>
        /// <param name="actCALLNode"></param>
        /// <param name="signalInfo"></param>
        private void FillSignalInfoFromFile(XmlNode actCALLNode, ref List<Dictionary<string, List<string>>> signalInfo)
        {
            string signalName = string.Empty;
            string visibilityOfSignal = string.Empty;
            string URname = string.Empty; //UserDefinedname of the sig
            string inverted = string.Empty;
            List<string> tempSigInfo = new List<string>(3);
            const string INCALL = "INCALL";
            const string OUTCALL = "OUTCALL";
            const string SGNALNAMEATTRIBUTE = "Name";
            const string SGNALVISIBILITYATTRIBUTE = "Visibility";
            const string SGNALUSDNAMEATTRIBUTE = "UserDefinedName";
            const string SGNALINVERTED = "IsInverted";

            // Appends the input dictionary (index 0) and the output dictionary (index 1). The list
            // passed in must therefore be empty for those indices to hold them, as it is when
            // FillFunctionInfoFromFile calls this.
            signalInfo.Add(new Dictionary<string, List<string>>());
            signalInfo.Add(new Dictionary<string, List<string>>());

            foreach (XmlNode actCALLInCALLNode in actCALLNode.ChildNodes)
            {
                // INCALL and OUTCALL are matched case-sensitively, unlike CALL, and every other
                // child is ignored.
                if (actCALLInCALLNode.LocalName.Equals(INCALL, StringComparison.InvariantCulture) || actCALLInCALLNode.LocalName.Equals(OUTCALL, StringComparison.InvariantCulture))
                {
                    // Each signal element must have a Name attribute, or reading .Value throws.
                    // That Name becomes the key that SetFuncSignalDetails matches against the
                    // signal type's internal name.
                    signalName = actCALLInCALLNode.Attributes[SGNALNAMEATTRIBUTE].Value;

                    // A fresh list is created for each signal, so entries never share one list.
                    // Missing attributes become empty strings, which keeps the count at three as
                    // SetSignalDetails requires.
                    tempSigInfo = new List<string>(3);
                    if (actCALLInCALLNode.Attributes[SGNALVISIBILITYATTRIBUTE] != null)
                    {
                        tempSigInfo.Add(actCALLInCALLNode.Attributes[SGNALVISIBILITYATTRIBUTE].Value);
                    }
                    else
                    {
                        tempSigInfo.Add(string.Empty);
                    }
                    if (actCALLInCALLNode.Attributes[SGNALUSDNAMEATTRIBUTE] != null)
                    {
                        tempSigInfo.Add(actCALLInCALLNode.Attributes[SGNALUSDNAMEATTRIBUTE].Value);
                    }
                    else
                    {
                        tempSigInfo.Add(string.Empty);
                    }
                    if (actCALLInCALLNode.Attributes[SGNALINVERTED] != null)
                    {
                        tempSigInfo.Add(actCALLInCALLNode.Attributes[SGNALINVERTED].Value);
                    }
                    else
                    {
                        tempSigInfo.Add(string.Empty);
                    }

                    if (actCALLInCALLNode.LocalName.Equals(INCALL, StringComparison.InvariantCulture))
                    {
                        // The first entry per input signal name wins.
                        if (!signalInfo[0].ContainsKey(signalName))
                        {
                            signalInfo[0].Add(signalName, tempSigInfo);
                        }
                    }
                    else
                    {
                        // The first entry per output signal name wins.
                        if (!signalInfo[1].ContainsKey(signalName))
                        {
                            signalInfo[1].Add(signalName, tempSigInfo);
                        }
                    }
                }
            }
        }

        #endregion
        #region Others

        ///<summary>
        /// Checks whether the strcuture is generated via composition tool 
        ///</summary>
        ///<param name="nso"></param>
        ///<returns>bool</returns>
        private bool IsFromCompositionUpdateTool(IPCMNavigatorStructureObject nso)
        {
            bool isCompositionGenerated = false;

            // Returns false when the property is missing, and otherwise its value. The stored
            // value must be a bool, since the cast throws for anything else.
            if (nso.Dso.HasProperty("IsCompositionUpdateTool"))
                if ((bool)nso.Dso.GetPropertyValue("IsCompositionUpdateTool"))
                    isCompositionGenerated = true;
                else
                    isCompositionGenerated = false;
            return isCompositionGenerated;
        }

        /// <summary>
        /// Returns the internal type names of the hardware modules in the housing of the IED
        /// </summary>
        /// <param name="ied"></param>
        /// <returns></returns>
        private List<string> GetExistingConfigurationFromCDS(IIED ied)
        {
            List<string> ret = new List<string>();
            try
            {

                // Each module's type descriptor must be an ICDSTypeDescriptor, or the cast throws.
                for (int i = 0; i < ied.Housing.HardwareModules.Length; i++)
                {
                    ret.Add(((ICDSTypeDescriptor)(ied.Housing.HardwareModules[i].GetTypeDescriptor())).InternalTypeName);
                }
            }
            catch (Exception ex)
            {
                // The catch only builds a PCMToolException from the trimmed message and does not
                // rethrow. Callers therefore receive the names collected before the failure.
                new PCMToolException(ex.Message.Trim(), Category.Error);
            }
            return ret;
        }
        #endregion
    }
}
