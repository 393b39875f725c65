/*
 * Builds the RIO600 application on an IED from a list of requested function block names. It gets
 * the configuration data server and IED root from the navigator object, creates or reuses an
 * application, then creates tasks, program organizational units and worksheets. Requested names
 * are matched against the function block types in the type system, and one block is created per
 * matched type in the chosen unit, with its instance number, execution order, visibility, name and
 * worksheet placement applied. The first overload takes every per-function setting from its caller
 * and uses one task; the second reads execution groups and function settings from files and
 * creates one task per cycle time. In both, the application and its units must exist before any
 * block is created, and any failure is logged and rethrown as one generic localized exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using System.Data;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{

    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {
        /// <summary>
        /// Function that creates the automatic graphic solution.
        /// Creates Iapplication, Task, POU, functionblocks to POU and Worksheets for functionblocks
        /// </summary>
        /// <param name="nso">Nso structure object the</param>
        /// <param name="blockNames">List that contains the internal type names of the function blocks to create.
        /// A name may carry an instance number after a '.'.</param>
        /// <param name="appName">Application name</param>
        /// <returns>returns Iapplication instance that includes all the necessary stuff for RIO600 system.
        /// Tasks, POU, Worksheets etc.
        /// </returns>
        public IApplication CreateFunctions(IPCMNavigatorStructureObject nso, List<string> blockNames, string appName, IApplication targetApp,
                                                List<string> conversionFunctions,
                                                Dictionary<string, int> wrkShtIdList,
                                                Dictionary<string, int> wrkShtOrderList,
                                                Dictionary<string, string> functionWrkShtInfo,
                                                Dictionary<string, int> functionVisInfo,
                                                Dictionary<string, int> functionExecOrderInfo,
                                                List<string> glueLogicFunctions,
                                                Dictionary<string, string> functionUserDefinedNameInfo
                                                )
        {
            List<string> OperatorList = new List<string>();

            // Evaluated once and used later to decide whether each created block gets the baseline
            // execution order of 2.
            bool isACT = IsACTAvailable(nso);

            IApplication application;
            IWorksheet wrkShtTarget;
            ITask taskt;
            IProgramOrganizationalUnit pout, poutGlueLogic, pout2, pout3;
            IWorksheet wrkSht;
            // A value of -1 means no instance number was derived, so the created block keeps
            // whatever number CreateFunctionBlock gave it; it is reset for each block type.
            int fnInstNo = -1;

            try
            {

                // Get IED Info:
                IPCMConfigurationDataServer cds = (IPCMConfigurationDataServer)nso.Kernel.GetServiceTool("ConfigurationDataServer");

                IIED ied = cds.GetRootIEDObject(nso);         // IED Root object

                ICDSTypeSystem cdsTypeSys = cds.GetCDSTypeSystem(nso);  // Type System

                // Get IED application list
                IApplication[] apps = ied.Applications;

                // if targetApp is null then create a new application
                if (targetApp == null)
                {
                    // remove/delete any existing RIO600 default application
                    if (apps != null)
                    {
                        // With no target application, every application already on the IED is
                        // removed, so the new application is the only one; a null array leaves
                        // nothing to remove.
                        foreach (IApplication app in apps)
                        {
                            ied.RemoveApplication(app);
                        }
                    }
                    //Create a new application
                    application = ied.CreateApplication(appName);
                }
                else // else make use of this application
                {
                    // A supplied application is used as it stands: its existing worksheets and
                    // tasks stay, and the task created below is added next to them.
                    application = targetApp;
                }

                // A failed create lands in the outer catch, which logs this message and then
                // throws the generic funcCreateFailed text instead.
                if (application == null)
                {
                    throw new Exception(localizationResourceManager.GetString("createApplFailed") + appName);
                }

                // One task holds every block in this overload. Its time-driven flag and cycle time
                // are overwritten from each block type's first creation rule, so the last block
                // created decides them.
                taskt = application.CreateTask("RIO600 task");
                pout3 = taskt.CreatePOU("RIO600 POU");                              // For MulipleRIO
                // The second unit receives glue logic blocks; pout starts on the first unit and is
                // reassigned for each block.
                pout2 = taskt.CreatePOU(MAGIC_LOGIC_POU_NUMBER);
                pout = pout3;


                //create custom Worksheets as per the col0
                if (wrkShtIdList.Count > 0)
                {
                    // An entry with value 0 reuses the application's first worksheet by renaming
                    // it, and any other value creates a new sheet. Example: {"Main":0, "Prot":1}
                    // on an application with one default sheet renames that sheet to "Main" and
                    // adds "Prot".
                    foreach (KeyValuePair<string, int> wrkShtInfo in wrkShtIdList)
                    {
                        wrkSht = null;
                        if (wrkShtInfo.Value == 0)
                        {
                            if (application.Worksheets.Length != 0)
                            {
                                application.Worksheets[0].Name = wrkShtInfo.Key;
                                wrkSht = application.Worksheets[0];
                            }
                            else
                            {
                                wrkSht = application.CreateWorksheet(wrkShtInfo.Key);
                            }

                        }
                        else
                        {
                            wrkSht = application.CreateWorksheet(wrkShtInfo.Key);
                        }

                        //if worksheet order available, set worksheet order
                        if (IsACTAvailable(nso))
                        {
                            // Ordering from wrkShtOrderList is applied only when IsACTAvailable
                            // holds; that check runs again on every pass.
                            wrkSht = SetWorkSheetOrder(wrkSht, wrkShtOrderList, wrkShtInfo);
                        }
                    }

                }


                ITypeEnumList funcTypeList = cdsTypeSys.TypeData.FunctionTypeEnums;

                IFunctionBlock fb = null;
                Dictionary<string, List<IFunctionBlockType>> funcTypeMap = new Dictionary<string, List<IFunctionBlockType>>();//List will contain multiple Function Types for XX_SCALAng
                List<IFunctionBlockType> fbTypeList = new List<IFunctionBlockType>();
                // Builds funcTypeMap from every function type the type system lists. Types that
                // cannot be looked up, or whose Name starts with "CMT_", are skipped before any
                // matching.
                foreach (EnumElement fnEnumElement in funcTypeList.Enums)
                {
                    IFunctionBlockType fbt = cdsTypeSys.LookupFBTypeDescriptor(fnEnumElement.Id);
                    if (fbt == null)
                    {
                        continue;
                    }

                    if (fbt.Name.StartsWith("CMT_"))
                    {
                        continue;
                    }


                    // An exact match on the internal type name is keyed by that name. The value is
                    // a list because several types can share one internal type name.
                    if (blockNames.Contains(fbt.InternalTypeName))
                    {
                        fbTypeList.Add(fbt);
                        if (funcTypeMap.ContainsKey(fbt.InternalTypeName))
                            funcTypeMap[fbt.InternalTypeName].Add(fbt);
                        else
                        {
                            funcTypeMap.Add(fbt.InternalTypeName, new List<IFunctionBlockType>());
                            funcTypeMap[fbt.InternalTypeName].Add(fbt);
                        }
                    }

                    // Only logic types, and types named in conversionFunctions, go on to the
                    // dotted-name matching below.
                    if (fbt.LogicType == LogicType.none && (!conversionFunctions.Contains(fbt.InternalTypeName)))
                    {
                        continue;
                    }

                    foreach (string blockName in blockNames)
                    {
                        if (!blockName.Contains("."))
                            continue;

                        // The part before the first '.' is compared ignoring case, and the type is
                        // stored under the full dotted name. Example: a logic type "and" with
                        // blockNames ["AND.3"] gives funcTypeMap["AND.3"] = [that type].
                        if (String.Compare(fbt.InternalTypeName, blockName.Substring(0, blockName.IndexOf(".")), StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            fbTypeList.Add(fbt);
                            if (funcTypeMap.ContainsKey(blockName))
                                funcTypeMap[blockName].Add(fbt);
                            else
                            {
                                funcTypeMap.Add(blockName, new List<IFunctionBlockType>());
                                funcTypeMap[blockName].Add(fbt);
                            }
                        }
                    }
                }
                int blockInstId = -1;
                // Blocks are created in the order of blockNames. A name with no matched type is
                // skipped without any message.
                foreach (string fnName in blockNames)
                {
                    if (!funcTypeMap.ContainsKey(fnName))
                    {
                        continue;
                    }

                    foreach (IFunctionBlockType fb_type in funcTypeMap[fnName])
                    {

                        if (fb_type == null)
                        {
                            continue;
                        }
                        fnInstNo = -1;

                        // Logic and conversion types need a numeric suffix after '.'. A name
                        // without one ends the inner loop, so no block is created for any type
                        // under that name. A suffix that is not a number makes int.Parse throw,
                        // which aborts the whole run through the outer catch.
                        if (fb_type.LogicType != LogicType.none || (conversionFunctions.Contains(fb_type.InternalTypeName)))
                        {
                            if (fb_type != null)
                            {
                                if (!fnName.Contains("."))
                                {
                                    break;
                                }

                                // Example: "AND.3" gives instance number 3.
                                fnInstNo = int.Parse(fnName.Substring(fnName.IndexOf(".") + 1));
                            }

                            // Glue logic membership is checked against the full name, suffix
                            // included.
                            if (glueLogicFunctions.Contains(fnName))
                            {
                                // Glue logic blocks go to the glue logic POU; other dotted names
                                // use pout3.
                                pout = pout2;
                            }
                            else
                            {
                                pout = pout3;
                            }
                        }
                        else
                        {
                            try
                            {
                                // Scans ever longer tails of the name while they parse as
                                // integers, and keeps the last positive value. Example: for
                                // "XYZ12", "2" gives 2, "12" gives 12, and "Z12" fails, so the
                                // result is 12. A name ending in a letter leaves fnInstNo at -1,
                                // and a tail of "0" is not taken.
                                for (int i = fnName.Length; i > 0; i--)
                                {
                                    if (!int.TryParse(fnName.Substring(i - 1), out blockInstId))
                                        break;
                                    if (blockInstId > 0)
                                        fnInstNo = blockInstId;

                                }
                            }
                            catch (Exception ex)
                            {
                                new PCMToolMessage(String.Format("CreateFunctions : {0}", ex.Message), Category.Error);
                            }

                            //Add all functional blocks to multiRIO POU   
                            pout = pout3;
                        }

                        wrkShtTarget = null;

                        // Both values come from the type's first creation rule, so a type with no
                        // rules throws and aborts the run through the outer catch.
                        if (taskt.IsTimeDriven != fb_type.GetCreationRules()[0].IsTimeDriven)
                            taskt.IsTimeDriven = fb_type.GetCreationRules()[0].IsTimeDriven;

                        if (taskt.CycleTimeMs != fb_type.GetCreationRules()[0].CycleTimeMs)
                            taskt.CycleTimeMs = fb_type.GetCreationRules()[0].CycleTimeMs;

                        //functional block instance Created here
                        try
                        {
                            // If creation throws, the error is reported and this block is
                            // skipped.
                            fb = pout.CreateFunctionBlock(fb_type);
                        }
                        catch (Exception ex)
                        {
                            new PCMToolMessage("Wrong guid: " + fnName + " : " + fb_type.CategoryName + ": " + fb_type.TypeObjectId + ". Message : " + ex.Message, Category.Error);
                            continue;
                        }

                        // A derived instance number replaces the number CreateFunctionBlock
                        // assigned.
                        if (fnInstNo > -1)
                            fb.InstanceNumber = fnInstNo;

                        // This baseline order can be replaced by functionExecOrderInfo further
                        // down for non-system functions.
                        if (isACT)
                            fb.ExecutionOrder = 2;

                        // In debug mode, each block and each of its signals shows its type
                        // description and internal type name.
                        if (nso.Kernel.DebugModeEnabled)
                        {
                            fb.Description = fb_type.Description;
                            fb.Comment = fb_type.InternalTypeName;

                            foreach (ISignal sig in fb.GetSignals(Direction.outgoing | Direction.incoming))
                            {
                                sig.Description = sig.GetTypeDescriptor().Description;
                                sig.Comment = sig.GetTypeDescriptor().InternalTypeName;
                            }
                        }

                        // Placement uses the requested name, so a dotted name such as "AND.3" is
                        // the key that the worksheet dictionaries see.
                        ConnectFBToTargetWorksheet(application, fb, fnName, wrkShtIdList, functionWrkShtInfo);
                        if (!fb_type.IsSystemFunction)
                        {
                            // For a fixed-instance type with no incoming or outgoing signals, the
                            // XOR clears both drawing flags, but only when both are set. Example:
                            // InInstanceDrawing|InTypicalDrawing|X becomes X, while
                            // InInstanceDrawing alone stays unchanged.
                            if (fb_type.GetCreationRules()[0].GetPIDInstanceList()[0].FixedInstance)
                            {
                                if (fb_type.GetSignalTypeDescriptors(Direction.outgoing).Length == 0 && fb_type.GetSignalTypeDescriptors(Direction.incoming).Length == 0)
                                {
                                    if (((fb.Visibility & PCMDataVisibility.InInstanceDrawing) == PCMDataVisibility.InInstanceDrawing) && ((fb.Visibility & PCMDataVisibility.InTypicalDrawing) == PCMDataVisibility.InTypicalDrawing))
                                    {
                                        fb.Visibility = fb.Visibility ^ (PCMDataVisibility.InInstanceDrawing | PCMDataVisibility.InTypicalDrawing);
                                    }
                                }
                            }
                            // A caller-supplied execution order replaces the baseline order of 2.
                            if (functionExecOrderInfo.ContainsKey(fnName))
                            {
                                fb.ExecutionOrder = functionExecOrderInfo[fnName];
                            }


                            if (functionVisInfo.ContainsKey(fnName))
                            {
                                // A caller-supplied visibility replaces the whole flag set,
                                // including any flags cleared just above.
                                fb.Visibility = (PCMDataVisibility)functionVisInfo[fnName];
                            }

                            // Non-logic, non-GOOSE conversion functions get their instance number
                            // appended to the block name. Example: "CONV" with instance 4 becomes
                            // "CONV4". A user-defined name then replaces the result.
                            if (conversionFunctions.Contains(fb.Name) && !IsLogicFunction(fb.Name) && !fb.Name.StartsWith("GOOSE"))
                                fb.Name += fb.InstanceNumber;

                            //if User Defined Name Available, assign User Defined Name
                            if (functionUserDefinedNameInfo.ContainsKey(fnName))
                            {
                                fb.Name = functionUserDefinedNameInfo[fnName];
                            }
                        }
                        
                    }
                }

            }
            catch (Exception ex)
            {
                // The new exception carries only the localized text, so the original cause appears
                // only in the logged message.
                new PCMToolMessage("Creating function blocks failed! " + ex.Message, Category.Error);
                throw new Exception(localizationResourceManager.GetString("funcCreateFailed"));
            }
            return application;
        }

        /// <summary>
        /// Function that creates the automatic graphic solution using the application files.
        /// Creates Iapplication, Task, POU, functionblocks to POU and Worksheets for functionblocks
        /// </summary>
        /// <param name="nso">Nso structure object the</param>
        /// <param name="blockNames">List that contains the internal type names of the function blocks to create.
        /// A name may carry an instance number after a '.'.</param>
        /// <param name="appName">Application name</param>
        /// <returns>returns Iapplication instance that includes all the necessary stuff for RIO600 system.
        /// Tasks, POU, Worksheets etc.
        /// </returns>
        public IApplication CreateFunctions(IPCMNavigatorStructureObject nso, List<string> blockNames, string appName, IApplication targetApp, string applFileLocation)
        {
            List<string> OperatorList = new List<string>();

            // Evaluated inside the try, so a failing lookup is reported through the common catch.
            bool isACT = false;

            IApplication application = null;
            ITask taskt;
            IProgramOrganizationalUnit pout;
            int fnInstNo = -1;
            double cycleTime = 0;
            bool foundExecGrp = false;
            string fname = string.Empty;
            Dictionary<string, double> aIDVsEG = new Dictionary<string, double>();
            string actFolder = string.Empty;
            Dictionary<double, List<IProgramOrganizationalUnit>> createdPOUList = new Dictionary<double, List<IProgramOrganizationalUnit>>();
            Dictionary<string, string> fbBlockToLDMap = new Dictionary<string, string>();
            Dictionary<string, string> lnToFDMap = new Dictionary<string, string>();
            Dictionary<string, int> wrkShtIdList = new Dictionary<string, int>();
            Dictionary<string, int> functionVisInfo = new Dictionary<string, int>();
            Dictionary<string, string> functionWrkShtInfo = new Dictionary<string, string>();
            Dictionary<string, int> functionExecOrderInfo = new Dictionary<string, int>();
            Dictionary<string, int> wrkShtOrderList = new Dictionary<string, int>();
            List<string> glueLogicFunctions = new List<string>();
            Dictionary<string, string> functionInformation = new Dictionary<string, string>();
            Dictionary<string, string> functionTypes = new Dictionary<string, string>();
            Dictionary<string, List<Dictionary<string, List<string>>>> functionSignalDetails = new Dictionary<string, List<Dictionary<string, List<string>>>>();

            Dictionary<string, List<IFunctionBlockType>> funcTypeMap = new Dictionary<string, List<IFunctionBlockType>>();
            List<IFunctionBlockType> fbTypeList = new List<IFunctionBlockType>();

            IPCMConfigurationDataServer cds = null;
            IIED ied = null;
            IFunctionBlock fb = null;

            try
            {
                isACT = IsACTAvailable(nso);
                // The ACT folder sits beside the final part of the description file directory
                // path. Example: "root/x/y" gives "root/x/ACT".
                actFolder = Path.Combine(Path.GetDirectoryName(GetDescriptionFileDirectory(nso)), "ACT");
                // Returns cycle times keyed by application ID. It also fills fbBlockToLDMap, whose
                // values are keys of that result, so a block name resolves to its execution
                // group's cycle time.
                aIDVsEG = GetExecutionGroups(actFolder, ref fbBlockToLDMap);

                // Without ACT, every settings dictionary stays empty. In that case no worksheets
                // are created, no block counts as glue logic, and no name, visibility or signal
                // overrides come from files.
                if (isACT)
                {
                    lnToFDMap = GetLNFDMappingsFromPDS(nso);
                    FillFunctionInfoFromFile(nso, applFileLocation, ref wrkShtIdList, lnToFDMap, ref wrkShtOrderList,
                                                                             ref functionWrkShtInfo, ref functionVisInfo, ref functionExecOrderInfo,
                                                                             ref glueLogicFunctions, ref functionInformation, ref functionTypes,
                                                                             ref functionSignalDetails
                                                                             );
                }

                // Get IED Info:
                cds = (IPCMConfigurationDataServer)nso.Kernel.GetServiceTool("ConfigurationDataServer");

                ied = cds.GetRootIEDObject(nso);         // IED Root object

                application = CreateNewApplication(ied, targetApp, appName);

                if (application == null)
                    throw new Exception(localizationResourceManager.GetString("createApplFailed") + appName);

                // Must run before the block loop. createdPOUList maps each cycle time to [main
                // unit, glue logic unit], and the loop below indexes it directly.
                CreateTasksAndPOUsInApp(aIDVsEG, ref application, ref createdPOUList);

                CreateWorkSheetsToApplication(nso, application, wrkShtIdList, wrkShtOrderList);

                // Matching follows GetFunctionMappings, which differs from the first overload's
                // inline matching in how it filters dotted names.
                funcTypeMap = GetFunctionMappings(nso, cds, blockNames);

                foreach (string fnName in blockNames)
                {
                    if (!funcTypeMap.ContainsKey(fnName))
                        continue;

                    foreach (IFunctionBlockType fb_type in funcTypeMap[fnName])
                    {
                        if (fb_type == null)
                            continue;

                        fname = fnName;
                        fnInstNo = -1;
                        // Default cycle time from the first creation rule. If no unit list exists
                        // for this value, the lookup below throws and aborts the whole run.
                        cycleTime = fb_type.GetCreationRules()[0].CycleTimeMs;

                        // May rewrite fname by appending a '.' and a configured instance number.
                        fnInstNo = FetchFunctionInstNum(fb_type, ref fname);

                        if (fb_type.IsSystemFunction)
                        {
                            pout = createdPOUList[cycleTime][0];
                        }
                        else
                        {
                            // A non-system name that FetchFunctionInstNum rewrote is kept only if
                            // the new name has a worksheet assignment. Example: "XYZ" rewritten to
                            // "XYZ.2" with no entry in functionWrkShtInfo is skipped. Without ACT,
                            // every rewritten non-system name is skipped.
                            if (!fname.Equals(fnName, StringComparison.InvariantCulture) && !functionWrkShtInfo.ContainsKey(fname))
                                continue;

                            if (fbBlockToLDMap.ContainsKey(fname))
                            {
                                // The block's execution group decides the cycle time. A creation
                                // rule that does not support that time only raises a warning, and
                                // the group's time is still used to pick the unit.
                                cycleTime = aIDVsEG[fbBlockToLDMap[fname]];
                                foundExecGrp = false;
                                foreach (IFBCreationRule rule in fb_type.GetCreationRules())
                                {
                                    if (rule.CycleTimeMs.Equals(cycleTime))
                                    {
                                        foundExecGrp = true;
                                        break;
                                    }
                                }
                                if (!foundExecGrp)
                                {
                                    new PCMToolMessage(String.Format("{0}", Dyn_ConPackUtilities.InvalidEG), Category.Warning);
                                }
                            }

                            // Index 0 is the main unit and index 1 is the glue logic unit, in the
                            // order CreateTasksAndPOUsInApp adds them.
                            if (!glueLogicFunctions.Contains(fname))
                            {
                                pout = createdPOUList[cycleTime][0];
                            }
                            else
                            {
                                pout = createdPOUList[cycleTime][1];
                            }

                        }

                        // Each cycle time has its own task here, so only the task of the chosen
                        // unit is updated. Its cycle time comes from the first creation rule, not
                        // from the execution-group value used to choose the unit.
                        taskt = pout.Task;

                        if (taskt.IsTimeDriven != fb_type.GetCreationRules()[0].IsTimeDriven)
                            taskt.IsTimeDriven = fb_type.GetCreationRules()[0].IsTimeDriven;

                        if (taskt.CycleTimeMs != fb_type.GetCreationRules()[0].CycleTimeMs)
                            taskt.CycleTimeMs = fb_type.GetCreationRules()[0].CycleTimeMs;

                        //functional block instance Created here
                        try
                        {
                            fb = pout.CreateFunctionBlock(fb_type);
                        }
                        catch (Exception ex)
                        {
                            new PCMToolMessage("Wrong guid: " + fname + " : " + fb_type.CategoryName + ": " + fb_type.TypeObjectId + ". Message : " + ex.Message, Category.Error);
                            continue;
                        }

                        if (fnInstNo > -1)
                            fb.InstanceNumber = fnInstNo;

                        // Set for every block, whether or not ACT is available. Non-system
                        // functions can still get an order from file settings below.
                        fb.ExecutionOrder = 2;

                        ConnectFBToTargetWorksheet(application, fb, fname, wrkShtIdList, functionWrkShtInfo);
                        
                        if (!fb_type.IsSystemFunction)
                        {
                            // Visibility is always reassigned for non-system functions, using
                            // FetchFunctionVisibility with the possibly rewritten name.
                            fb.Visibility = FetchFunctionVisibility(fb, functionVisInfo, fname);

                            if (functionExecOrderInfo.ContainsKey(fname))
                            {
                                fb.ExecutionOrder = functionExecOrderInfo[fname];
                            }
                            
                            if (functionInformation.ContainsKey(fname))
                            {
                                // A display name from the file settings replaces the type's
                                // default block name.
                                fb.Name = functionInformation[fname];
                            }

                            if (functionSignalDetails.ContainsKey(fname))
                            {
                                SetFuncSignalDetails(fb, functionSignalDetails[fname]);
                            }
                        }

                        // Debug output is written after the overrides, so it replaces any
                        // description and comment set earlier, though not the name.
                        if (nso.Kernel.DebugModeEnabled)
                        {
                            fb.Description = fb_type.Description;
                            fb.Comment = fb_type.InternalTypeName;

                            foreach (ISignal sig in fb.GetSignals(Direction.outgoing | Direction.incoming))
                            {
                                sig.Description = sig.GetTypeDescriptor().Description;
                                sig.Comment = sig.GetTypeDescriptor().InternalTypeName;
                            }
                        }

                    }

                }

            }
            catch (Exception ex)
            {
                new PCMToolMessage("Creating function blocks failed! " + ex.Message, Category.Error);
                // Same wrapping as the first overload: the cause stays only in the logged message.
                throw new Exception(localizationResourceManager.GetString("funcCreateFailed"));
            }
            return application;
        }

        /// <summary>
        /// 1.4.2 P4687_14599: Set FB Instance Number from PDM and CSTs
        /// If FB has multiple instance & dedicated instance numbers are configured, set the instance with configured number
        /// </summary>
        /// <param name="ft">Function Block Type</param>
        /// <param name="tempFnName">Current Function Name</param>
        /// <returns></returns>
        private int FetchFunctionInstNum(IFunctionBlockType ft, ref string tempFnName)
        {
            int fnInstNo = -1;
            string fnNameSplitter = ".";

            // A name with a numeric suffix after '.' returns that number and leaves the name as it
            // is. Example: "AND.3" gives 3. Without a '.', the parse is skipped; a suffix that is
            // not a number fails the parse; both cases fall through to the lookups below.
            if (!tempFnName.Contains(fnNameSplitter) || !int.TryParse(tempFnName.Substring(tempFnName.IndexOf(fnNameSplitter) + 1), out fnInstNo))
            {
                try
                {
                    // This value is replaced by a configured instance number below whenever one
                    // differs from it.
                    fnInstNo = GetFbInstNo(tempFnName);

                    if (!ft.IsSystemFunction)
                    {
                        // Takes the first configured PID instance whose number differs from the
                        // current one, appends it to the name and adopts it. Example: current 1
                        // with instances [1, 2] gives "X.2" and 2. The break leaves only the inner
                        // loop, so a second creation rule can append another suffix, such as
                        // "X.2.3".
                        foreach (IFBCreationRule rule in ft.GetCreationRules())
                        {
                            foreach (PIDFnInstance pidInstance in rule.GetPIDInstanceList())
                            {
                                if(pidInstance.InstanceNumber != fnInstNo)
                                {
                                    tempFnName = tempFnName + fnNameSplitter + pidInstance.InstanceNumber;
                                    fnInstNo = pidInstance.InstanceNumber;
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // On failure the error is logged, and the number reached so far is returned
                    // along with any name change already made.
                    new PCMToolMessage(String.Format("FetchFunctionInstNum : {0}", ex.Message), Category.Error);
                }
            }
            return fnInstNo;
        }

        /// <summary>
        /// 1.4.3 P4751_42996: Fetch all functions available in the RIO600 product
        /// This common function collects information of all functions available in RIO600 product
        /// After collecting the information, it filters based on the need
        /// </summary>
        /// <param name="nso">Navigator Struture Object</param>
        /// <param name="cds">Configuration Data Service</param>
        /// <param name="blockNames">Selected Function Blocks from PDM</param>
        /// <returns>Available Function Block Map from RIO600 Product</returns>
        private Dictionary<string, List<IFunctionBlockType>> GetFunctionMappings(IPCMNavigatorStructureObject nso, IPCMConfigurationDataServer cds, List<string> blockNames)
        {
            Dictionary<string, List<IFunctionBlockType>> funcTypeMap = new Dictionary<string, List<IFunctionBlockType>>();
            List<IFunctionBlockType> fbTypeList = new List<IFunctionBlockType>();
            ICDSTypeSystem cdsTypeSys = null;
            ITypeEnumList funcTypeList = null;
            IFunctionBlockType fbt = null;
            string typeSplitter = ".";

            cdsTypeSys = cds.GetCDSTypeSystem(nso);
            funcTypeList = cdsTypeSys.TypeData.FunctionTypeEnums;

            // Same matching as the first overload's inline map, except for the filter before the
            // dotted-name step. Types that cannot be looked up, or whose Name starts with "CMT_",
            // are skipped.
            foreach (EnumElement fnEnumElement in funcTypeList.Enums)
            {
                fbt = cdsTypeSys.LookupFBTypeDescriptor(fnEnumElement.Id);

                if (fbt == null)
                    continue;

                if (fbt.Name.StartsWith("CMT_"))
                    continue;

                // An exact match on the internal type name is keyed by that name; several types
                // with one name share the list.
                if (blockNames.Contains(fbt.InternalTypeName))
                {
                    fbTypeList.Add(fbt);

                    if (!funcTypeMap.ContainsKey(fbt.InternalTypeName))
                        funcTypeMap.Add(fbt.InternalTypeName, new List<IFunctionBlockType>());

                    funcTypeMap[fbt.InternalTypeName].Add(fbt);
                }

                // Types whose own internal name contains '.' are not matched against dotted block
                // names. Unlike the first overload, logic type is not checked.
                if (fbt.InternalTypeName.Contains(typeSplitter))
                    continue;

                foreach (string blockName in blockNames)
                {
                    if (!blockName.Contains(typeSplitter))
                        continue;

                    // Compares the part before the first '.' ignoring case. Example: type "and"
                    // and block name "AND.3" store the type under "AND.3".
                    if (String.Compare(fbt.InternalTypeName, blockName.Substring(0, blockName.IndexOf(typeSplitter)), StringComparison.InvariantCultureIgnoreCase) != 0)
                        continue;

                    fbTypeList.Add(fbt);

                    if (funcTypeMap.ContainsKey(blockName))
                        funcTypeMap[blockName].Add(fbt);
                    else
                    {
                        funcTypeMap.Add(blockName, new List<IFunctionBlockType>());
                        funcTypeMap[blockName].Add(fbt);
                    }
                }
            }

            return funcTypeMap;
        }

        /// <summary>
        /// 1.4.4 P4751_42996: Function to Create Worksheets
        /// </summary>
        /// <param name="nso">Navigator Struture Object</param>
        /// <param name="app">Application object</param>
        /// <param name="wrkShtIdList">Worksheet Id with Name</param>
        /// <param name="wrkShtOrderList">Worksheet Id with Order</param>
        private void CreateWorkSheetsToApplication(IPCMNavigatorStructureObject nso, IApplication app, Dictionary<string, int> wrkShtIdList, Dictionary<string, int> wrkShtOrderList)
        {
            IWorksheet wrkSht = null;

            //create custom Worksheets as per the col0
            if (wrkShtIdList.Count > 0)
            {
                // An entry with value 0 renames and reuses the application's first worksheet, or
                // creates it when the application has none; any other value always creates a new
                // worksheet. An empty dictionary creates nothing.
                foreach (KeyValuePair<string, int> wrkShtInfo in wrkShtIdList)
                {
                    wrkSht = null;
                    if (wrkShtInfo.Value == 0)
                    {
                        if (app.Worksheets.Length != 0)
                        {
                            app.Worksheets[0].Name = wrkShtInfo.Key;
                            wrkSht = app.Worksheets[0];
                        }
                        else
                        {
                            wrkSht = app.CreateWorksheet(wrkShtInfo.Key);
                        }

                    }
                    else
                    {
                        wrkSht = app.CreateWorksheet(wrkShtInfo.Key);
                    }

                    //if worksheet order available, set worksheet order
                    if (IsACTAvailable(nso))
                    {
                        // Ordering applies only when IsACTAvailable holds for nso.
                        wrkSht = SetWorkSheetOrder(wrkSht, wrkShtOrderList, wrkShtInfo);
                    }
                }
            }
        }

        /// <summary>
        /// 1.4.5 P4751_42996: Function to Create Tasks in Application
        /// This function creates required Tasks in the RIO application based on the exec groups collected
        /// </summary>
        /// <param name="appIDCycleTimeList">App Instance to Execution Group Mapping</param>
        /// <param name="app">Application instance</param>
        /// <param name="pouList">List of POUs Created with Execution Groups</param>
        private void CreateTasksAndPOUsInApp(Dictionary<string, double> appIDCycleTimeList, ref IApplication app, ref Dictionary<double, List<IProgramOrganizationalUnit>> pouList)
        {
            ITask taskt = null;
            string taskName = "RIO600 task";
            IProgramOrganizationalUnit pout = null, pout2 = null;
            string pouName = "RIO600 POU";   //setting name as per acceptance
            double decimalPart = 0.0;

            try
            {
                // One task, with a main unit and a glue logic unit, is created per distinct cycle
                // time. All tasks share one name, and so do all main units.
                foreach (KeyValuePair<string, double> fnAIDCycleTimeEntry in appIDCycleTimeList)
                {
                    if (!pouList.ContainsKey(fnAIDCycleTimeEntry.Value))
                    {
                        taskt = app.CreateTask(taskName);
                        taskt.CycleTimeMs = fnAIDCycleTimeEntry.Value;
                        pout = taskt.CreatePOU(pouName);
                        pout2 = taskt.CreatePOU(MAGIC_LOGIC_POU_NUMBER);

                        pouList.Add(fnAIDCycleTimeEntry.Value, new List<IProgramOrganizationalUnit>());
                        pouList[fnAIDCycleTimeEntry.Value].Add(pout);
                        pouList[fnAIDCycleTimeEntry.Value].Add(pout2);


                        // A cycle time with a fractional part is also registered under its
                        // ceiling, pointing at the same two units. Example: 2.5 is stored under
                        // 2.5 and 3.0. A later entry of 3.0 then finds that key and gets no task
                        // of its own. If 3.0 comes first, it keeps its own task.
                        decimalPart = Math.Ceiling(fnAIDCycleTimeEntry.Value);
                        if (!fnAIDCycleTimeEntry.Value.Equals(decimalPart) && !pouList.ContainsKey(decimalPart))
                        {
                            pouList.Add(decimalPart, new List<IProgramOrganizationalUnit>());
                            pouList[decimalPart].Add(pout);
                            pouList[decimalPart].Add(pout2);
                        }
                    }
                }
            }
            catch
            {
                new PCMToolMessage("Creating Tasks and POUs Failed!", Category.Error);
                // The failure is logged here and the original exception is rethrown unchanged to
                // CreateFunctions, whose catch wraps it.
                throw;
            }
        }
    }

}
