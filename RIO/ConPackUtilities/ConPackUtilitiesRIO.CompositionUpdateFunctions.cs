/*
 * Creates, reconciles and removes function blocks in an IED configuration held by the
 * configuration data server, and answers two availability checks.
 * CreateFunctionsForCompositionUpdate and SynchronizeFunctions first build lists of type names to
 * create and to remove, drop names that appear in both, and then create the blocks that are still
 * needed. SynchronizeFunctions also deletes stale system blocks and stores the result.
 * CreateMandatoryFunctions derives its list from the order code's modules file, and both other
 * creators call it first in debug mode. Every creator places a new block the same way: a task in
 * the first application whose cycle time matches the type's first creation rule, then the first
 * POU in it not named MAGIC_LOGIC_POU_NUMBER, creating either one when none fits.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    /// <summary>
    /// class contain all the public functions for CID Tool.
    /// </summary>
    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {
        /// <summary>
        /// CreateFunctionsForCompositionUpdate
        ///    Creates the function blocks required after a composition update and drops entries present in both lists
        /// </summary>
        /// <param name="nso">nso (IPCMNavigatorStructureObject)</param>
        /// <param name="SystemFuncToCreateList">functions to create</param>
        /// <param name="SystemFuncToRemoveList">system functions to remove</param>
        /// <returns>true on success</returns>
        // ReSharper disable once UnusedMember.Global
        public bool CreateFunctionsForCompositionUpdate(IPCMNavigatorStructureObject nso, List <string> SystemFuncToCreateList, List <string> SystemFuncToRemoveList)
        {
            IFunctionBlock[] funcList = null;
            IPCMConfigurationDataServer cds = null;
            IApplication[] applications;
            IApplication mhApp2 = null;
            IFunctionBlock func = null;
            ICDSTypeSystem typeSys = null;
            ITask mhTask = null;
            IProgramOrganizationalUnit mhPou = null;
            IFunctionBlockType funcType = null;
            string systemFuncTypeName = string.Empty;
            string rio600POUName  = "RIO600 POU";
            string rio600TaskName = "RIO600 task";
            // Stays false unless the whole try block completes; any exception thrown inside it
            // leads to the catch and a false result.
            bool returnValue = false;
            var logicFunction = false;
            var containedFunctionInstance = -1;
            List<string> conversionFunctions;

            try
            {
                // Mandatory blocks are created before any list is reconciled, so the scans of
                // existing functions below run against a configuration that already holds them.
                if(nso.Kernel.DebugModeEnabled)
                    CreateMandatoryFunctions(nso);

                conversionFunctions = GetConversionFunctions(GetADFilePath(nso));
                cds = nso.Kernel.GetServiceTool("ConfigurationDataServer") as IPCMConfigurationDataServer;
                // The applications array is read once and reused; an empty array makes
                // applications[0] below throw, which ends in the catch and a false return.
                applications = cds.GetRootIEDObject(nso).Applications;

                // Both parameter lists are changed in place by this method, so the caller sees the
                // added, pruned and mapped entries after it returns.
                AddRelatedLNsToFBList(nso, ref SystemFuncToCreateList);

                // Check for duplication
                for (int count = SystemFuncToRemoveList.Count - 1; count >= 0; count--)
                {
                    // The loop runs from the last index down so that removing the current entry
                    // never shifts an index still to be visited. Example: remove list [A, B] and
                    // create list [B] leaves remove list [A] and create list [], because B is
                    // dropped from both.
                    systemFuncTypeName = SystemFuncToRemoveList[count];
                    if (SystemFuncToCreateList.Contains(systemFuncTypeName))
                    {
                        // List.Remove drops only the first match, so a name listed twice in the
                        // create list keeps one copy.
                        SystemFuncToCreateList.Remove(systemFuncTypeName);
                        SystemFuncToRemoveList.Remove(systemFuncTypeName);
                    }
                }

                func = null;
                typeSys = cds.GetCDSTypeSystem(nso);

                // All tasks and POUs for new blocks are looked up or created in the first
                // application only, even though the scan below visits every application.
                mhApp2 = applications[0];

                foreach (var mhApp in applications)
                {
                    funcList = cds.GetRootIEDObject(nso).GetFunctions(mhApp);

                    var removeList = new List<string>();
                    foreach (var funcToCreate in SystemFuncToCreateList)
                    {
                        // Create-list entries here take the form "TypeName.InstanceNumber". An
                        // existing block of type XYZ with instance 2 yields "XYZ.2" and cancels
                        // that entry. If two blocks yield the same key, SingleOrDefault throws and
                        // the method returns false through the catch.
                        var funcFound = funcList.Where(x => x.GetTypeDescriptor().InternalTypeName + "." + x.InstanceNumber == funcToCreate)
                            .SingleOrDefault();
                        if (funcFound != null)
                        {
                            // Matches are collected first and removed afterwards, because removing
                            // from SystemFuncToCreateList while its foreach is running would
                            // throw.
                            removeList.Add(funcToCreate);
                        }
                    }
                    foreach (var removeFunc in removeList)
                    {
                        SystemFuncToCreateList.Remove(removeFunc);
                    }                    
                }

                // Check if Firmware version is 1.7 or higher
                // Change list of generic LN functions to be created to concrete LN functions
                if (Version.Parse(GetIEDVersion(nso)) >= new Version(1, 7))
                {
                    // Each mapping whose key is in the create list adds its value once; the key
                    // itself stays. With mapping A→B and list [A], the list becomes [A, B].
                    // Version.Parse throws on a malformed version string, which is handled by the
                    // catch.
                    var lnFDMappings = GetLNFDMappingsFromPDS(nso);
                    foreach (var mapping in lnFDMappings)
                    {
                        if (SystemFuncToCreateList.Contains(mapping.Key))
                        {
                            if (!SystemFuncToCreateList.Contains(mapping.Value))
                            {
                                SystemFuncToCreateList.Add(mapping.Value);
                            }
                        }
                    }
                }

               // When the property is absent, an empty dictionary makes the filter below never
               // skip anything.
               var simModulesInformation = nso.Dso.HasProperty("SimModulesInformation") ?
                    (Dictionary<string, Tuple<string, int>>)nso.Dso.GetPropertyValue("SimModulesInformation")
                    : new Dictionary<string, Tuple<string, int>>();

                // Create new function and function instance for system functions of initial version and order code, if any
                foreach (EnumElement fc in typeSys.TypeData.FunctionTypeEnums.Enums)
                {
                    // Enum entries whose Id has no function block type descriptor are ignored.
                    funcType = typeSys.LookupFBTypeDescriptor(fc.Id);
                    if (funcType != null)
                    {
                        if (SystemFuncToCreateList.Contains(((ICDSTypeDescriptor)funcType).InternalTypeName))
                        {
                            // The entry is skipped when its value has no underscore, its type has
                            // an entry in simModulesInformation, and that entry's Item1 differs
                            // from the segment after the first dot of the value. For example, a
                            // value "T.2" paired with Item1 "3" is skipped. A value with no dot
                            // makes Split('.')[1] throw.
                            if (!fc.Value.Contains("_") && 
                                simModulesInformation.ContainsKey(((ICDSTypeDescriptor)funcType).InternalTypeName) &&
                                !simModulesInformation[((ICDSTypeDescriptor)funcType).InternalTypeName].Item1.Equals(fc.Value.Split('.')[1]))
                            {
                                continue;
                            }
                            // Types without creation rules are never created, because the rule
                            // supplies both the task cycle time and the instance number.
                            if (funcType.GetCreationRules().Length > 0)
                            {
                                mhTask = null;
                                mhPou = null;
                                // An existing task is reused when its cycle time equals the first
                                // creation rule's cycle time; otherwise a new task named
                                // rio600TaskName is created and given that cycle time.
                                foreach (var task in mhApp2.Tasks)
                                {
                                    if (task.CycleTimeMs.Equals(funcType.GetCreationRules()[0].CycleTimeMs))
                                    {
                                        mhTask = task;
                                        break;
                                    }
                                }
                                if (mhTask == null)
                                {
                                    mhTask = mhApp2.CreateTask(rio600TaskName);
                                    mhTask.CycleTimeMs = funcType.GetCreationRules()[0].CycleTimeMs;
                                }
                                foreach (var pou in mhTask.POUs)
                                {
                                    // The first POU whose name is not MAGIC_LOGIC_POU_NUMBER,
                                    // compared without regard to case, receives the block. A new
                                    // POU is made only when the task has no other POU.
                                    if (!(pou).Name.Equals(MAGIC_LOGIC_POU_NUMBER, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        mhPou = pou;
                                        break;
                                    }
                                }
                                if (mhPou == null)
                                {
                                    mhPou = mhTask.CreatePOU(rio600POUName);
                                }
                                // A block already in the chosen POU counts as a duplicate only
                                // when it has the same internal type name and a non-empty, equal
                                // structure path. A duplicate skips creation for this enum entry.
                                bool isDuplicateFunction = mhPou.FunctionBlocks.Any(x => x.GetTypeDescriptor() != null &&
                                    x.GetTypeDescriptor().InternalTypeName.Equals(funcType.InternalTypeName)
                                    && !String.IsNullOrEmpty(x.GetTypeDescriptor().StructurePath)
                                    && x.GetTypeDescriptor().StructurePath.Equals(funcType.StructurePath));
                                if (isDuplicateFunction)
                                {
                                    continue;
                                }
                                func = mhPou.CreateFunctionBlock(funcType);
                                // The instance number comes from the first PID instance of the
                                // first creation rule; an empty PID list throws.
                                func.InstanceNumber = funcType.GetCreationRules()[0].GetPIDInstanceList()[0].InstanceNumber;
                                ConnectToWorkSheet(mhTask.Application, func, string.Empty);
                            }
                        }
                    }
                }

                // Each remaining entry is checked against every type enum, so one entry can create
                // several blocks if several enum entries resolve to the same type name.
                foreach (var funcToCreate in SystemFuncToCreateList)
                {
                    //Create new function and function instance for non system functions
                    foreach (EnumElement fc in typeSys.TypeData.FunctionTypeEnums.Enums)
                    {
                        logicFunction = false;
                        containedFunctionInstance = -1;
                        funcType = typeSys.LookupFBTypeDescriptor(fc.Id);
                        if (funcType != null)
                        {
                            // Only type names without a dot are compared, and they are compared
                            // with the text before the first dot of the entry. "XYZ.3" matches
                            // type XYZ and gives instance 3. An entry without a dot, or with a
                            // non-numeric suffix, makes int.Parse or the index throw, and the
                            // method returns false.
                            if (!((ICDSTypeDescriptor)funcType).InternalTypeName.Contains("."))
                            {
                                logicFunction = ((ICDSTypeDescriptor)funcType).InternalTypeName.Equals(funcToCreate.Split('.')[0]);
                            }
                            if(logicFunction)
                            {
                                containedFunctionInstance = int.Parse(funcToCreate.Split('.')[1]);
                            }
                            // System types are left out here; they were handled in the first pass
                            // over the type enums.
                            if ((logicFunction) &&
                                (!funcType.IsSystemFunction))
                            {
                                if (funcType.GetCreationRules().Length > 0)
                                {
                                    mhTask = null;
                                    mhPou = null;
                                    foreach (var task in mhApp2.Tasks)
                                    {
                                        if (task.CycleTimeMs.Equals(funcType.GetCreationRules()[0].CycleTimeMs))
                                        {
                                            mhTask = task;
                                            break;
                                        }
                                    }
                                    if (mhTask == null)
                                    {
                                        mhTask = mhApp2.CreateTask(rio600TaskName);
                                        mhTask.CycleTimeMs = funcType.GetCreationRules()[0].CycleTimeMs;
                                    }
                                    foreach (var pou in mhTask.POUs)
                                    {
                                        if(!(pou).Name.Equals(MAGIC_LOGIC_POU_NUMBER, StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            mhPou = pou;
                                            break;
                                        }
                                    }
                                    if (mhPou == null)
                                    {
                                        mhPou = mhTask.CreatePOU(rio600POUName);
                                    }
                                    func = mhPou.CreateFunctionBlock(funcType);
                                    func.InstanceNumber = funcType.GetCreationRules()[0].GetPIDInstanceList()[0].InstanceNumber;
                                    if (logicFunction)
                                    {
                                        // The parsed entry suffix replaces the instance number
                                        // from the creation rule, because logicFunction is always
                                        // true at this point.
                                        func.InstanceNumber = containedFunctionInstance;
                                    }
                                    if (logicFunction && (!IsLogicFunction(func.Name)) && (!func.Name.StartsWith("GOOSE")))
                                    {
                                        // The instance number is appended to the name unless
                                        // IsLogicFunction accepts the name or it starts with
                                        // "GOOSE". A block named XYZ with instance 3 becomes XYZ3.
                                        func.Name = func.Name + func.InstanceNumber;
                                    }
                                    ConnectToWorkSheet(mhTask.Application, func, string.Empty);
                                }
                            }
                        }
                    }
                }
                returnValue = true;
            }
            catch (Exception e)
            {
                // The failure is reported as an Error-category tool message together with the
                // exception text, and the method returns false.
                new PCMToolMessage(String.Format("{0}", Dyn_ConPackUtilities.FailedUpdatingFuncBlocksUsingCUT) + " : " + e.Message, Category.Error);
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// Rebuilds the add and remove lists from the blocks and hardware modules already
        /// configured. It then creates the system blocks that are wanted, deletes the system blocks
        /// that are not, and stores the configuration when anything may have changed.
        /// </summary>
        public bool SynchronizeFunctions(IPCMNavigatorStructureObject nso)
        {
            List<string> systemFunctionBlocksToRemove = new List<string>();
            List<string> functionBlocksToAdd = new List<string>();
            IFunctionBlock[] funcList = null;
            IPCMConfigurationDataServer cds = null;
            IApplication[] applications;
            IApplication mhApp2 = null;
            IFunctionBlock func = null;
            ICDSTypeSystem typeSys = null;
            ITask mhTask = null;
            IProgramOrganizationalUnit mhPou = null;
            IFunctionBlockType funcType = null;
            string systemFuncTypeName = string.Empty;
            string rio600POUName = "RIO600 POU";
            string rio600TaskName = "RIO600 task";
            bool returnValue = false;
            // Set when a block had to be connected to a worksheet, so that the configuration is
            // stored even if both lists end up empty.
            bool connctedSheetsUpdated = false;

            try
            {
                if (nso.Kernel.DebugModeEnabled)
                    CreateMandatoryFunctions(nso);

                cds = nso.Kernel.GetServiceTool("ConfigurationDataServer") as IPCMConfigurationDataServer;
                applications = cds.GetRootIEDObject(nso).Applications;
                foreach (var app in applications)
                {
                    funcList = cds.GetRootIEDObject(nso).GetFunctions(app);
                    foreach (var fun in funcList)
                    {
                        // An empty string from GetConnectedWorksheet is taken to mean the block
                        // has no worksheet, and the block is connected before classification.
                        string isConnected = GetConnectedWorksheet(fun);
                        if (isConnected.Equals(String.Empty))
                        {
                            ConnectToWorkSheet(fun.POU.Task.Application, fun, string.Empty);
                            connctedSheetsUpdated = true;
                        }
                        // Non-system block types go to the add list and system block types go to
                        // the remove list, each name at most once.
                        if (!fun.GetTypeDescriptor().IsSystemFunction)
                        {
                            if (!functionBlocksToAdd.Contains(fun.GetTypeDescriptor().InternalTypeName))
                            {
                                functionBlocksToAdd.Add(fun.GetTypeDescriptor().InternalTypeName);
                            }
                        }
                        else
                        {
                            if (!systemFunctionBlocksToRemove.Contains(fun.GetTypeDescriptor().InternalTypeName))
                            {
                                systemFunctionBlocksToRemove.Add(fun.GetTypeDescriptor().InternalTypeName);
                            }
                        }
                    }
                }
                // Hardware module type names join the add list too. This lets a system block whose
                // type is named by a module survive the reconciliation below.
                foreach (var hm in cds.GetRootIEDObject(nso).Housing.HardwareModules)
                {
                    if(!functionBlocksToAdd.Contains(hm.GetTypeDescriptor().InternalTypeName))
                    {
                        functionBlocksToAdd.Add(hm.GetTypeDescriptor().InternalTypeName);
                    }

                }
                AddRelatedLNsToFBList(nso, ref functionBlocksToAdd);
                // Check for duplication
                for (int count = systemFunctionBlocksToRemove.Count - 1; count >= 0; count--)
                {
                    // Same backward walk as in CreateFunctionsForCompositionUpdate. A system type
                    // that also appears in the add list is taken out of both, so it is neither
                    // deleted nor recreated from that list.
                    systemFuncTypeName = systemFunctionBlocksToRemove[count];
                    if(functionBlocksToAdd.Contains(systemFuncTypeName))
                    {
                        functionBlocksToAdd.Remove(systemFuncTypeName);
                        systemFunctionBlocksToRemove.Remove(systemFuncTypeName);
                    }
                }
                func = null;
                typeSys = cds.GetCDSTypeSystem(nso);

                // An empty applications array throws here, so the catch logs the failure and the
                // method returns false.
                mhApp2 = applications[0];

                // Create new function and function instance for system functions of initial version and order code, if any
                foreach (EnumElement fc in typeSys.TypeData.FunctionTypeEnums.Enums)
                {
                    funcType = typeSys.LookupFBTypeDescriptor(fc.Id);
                    // Only system types are created here. Non-system names in the add list are
                    // used only for reconciliation and for the store decision.
                    if ((funcType != null) && (functionBlocksToAdd.Contains(funcType.InternalTypeName)) && funcType.IsSystemFunction)
                    {
                        if (funcType.GetCreationRules().Length > 0)
                        {
                            mhTask = null;
                            mhPou = null;
                            foreach (var task in mhApp2.Tasks)
                            {
                                if (task.CycleTimeMs.Equals(funcType.GetCreationRules()[0].CycleTimeMs))
                                {
                                    mhTask = task;
                                    break;
                                }
                            }
                            if (mhTask == null)
                            {
                                mhTask = mhApp2.CreateTask(rio600TaskName);
                                mhTask.CycleTimeMs = funcType.GetCreationRules()[0].CycleTimeMs;
                            }
                            foreach (var pou in mhTask.POUs)
                            {
                                if (!(pou).Name.Equals(MAGIC_LOGIC_POU_NUMBER, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    mhPou = pou;
                                    break;
                                }
                            }
                            if (mhPou == null)
                            {
                                mhPou = mhTask.CreatePOU(rio600POUName);
                            }
                            // Unlike CreateFunctionsForCompositionUpdate, this creation does not
                            // check the POU for an existing block of the same type.
                            func = mhPou.CreateFunctionBlock(funcType);
                            func.InstanceNumber = funcType.GetCreationRules()[0].GetPIDInstanceList()[0].InstanceNumber;
                            ConnectToWorkSheet(mhTask.Application, func, string.Empty);
                        }
                    }
                }

                // Deletion runs after creation. Newly created system blocks are not removed,
                // because their type names were in the add list and were therefore taken out of
                // the remove list.
                foreach (var app in applications)
                {
                    funcList = cds.GetRootIEDObject(nso).GetFunctions(app);
                    foreach (var fun in funcList)
                    {
                        if (fun.GetTypeDescriptor().IsSystemFunction)
                        {
                            if(systemFunctionBlocksToRemove.Contains(fun.GetTypeDescriptor().InternalTypeName))
                            {
                                fun.POU.RemoveFunctionBlock(fun);
                            }
                        }
                    }
                }
                // The add list is non-empty whenever any non-system block or hardware module
                // exists, so in that case the store runs even if nothing was created or deleted.
                if ((systemFunctionBlocksToRemove.Count > 0 || functionBlocksToAdd.Count > 0) || (connctedSheetsUpdated))
                {
                    cds.Store(nso, null);
                }
                returnValue = true;
            }
            catch (Exception e)
            {
                // Failures are logged at Trace level, not Error, and the method returns false.
                new PCMToolMessage(String.Format("SynchronizeFunctions : {0}", e.Message), Category.Trace);
                returnValue = false;
            }
            // Runs after both success and failure, because it sits outside the try block.
            RecordModificationTime(nso);
            return returnValue;

        }

        /// <summary>
        /// Create all mandatory functions for CID Tool, as defined by the modules file of the order code.
        /// </summary>
        /// <param name="nso">nso (IPCMNavigatorStructureObject)</param>
        public void CreateMandatoryFunctions(IPCMNavigatorStructureObject nso)
        {
            // The modules-file outputs below are all filled by GetFunctionListFromModulesFile;
            // only the mandatory instance list and the LN mapping list are used afterwards.
            List<Dictionary<string, string>> mmsInfo = null;
            List<Dictionary<string, string>> ansiInfo = null;
            List<string> mandatoryBlockList = null;
            List<string> mandatoryBlockInstanceList = null;
            Dictionary<string, string> LNFDMappingList = null;
            List<string> systemFunctionBlocksToRemove = null;
            IFunctionBlock[] funcList = null;
            IPCMConfigurationDataServer cds = null;
            IApplication[] applications;
            IApplication mhApp2 = null;
            IFunctionBlock func = null;
            ICDSTypeSystem typeSys = null;
            ITask mhTask = null;
            IProgramOrganizationalUnit mhPou = null;
            IFunctionBlockType funcType = null;
            string systemFuncTypeName = string.Empty;
            string modulesFilePath = string.Empty;
            OptionSetConfiguration optionSetConfiguration = null;
            string rio600POUName = "RIO600 POU";
            string rio600TaskName = "RIO600 task";
            string orderCodeReturn = string.Empty;

            try
            {

                // The whole body runs only when GetMandatoryFunctionsFromPDS returns an empty
                // list, so the order code and modules file are read only in that case.
                if (GetMandatoryFunctionsFromPDS(nso).Count == 0)
                {
                    // The OrderNumber member is replaced and initialised in this order: product
                    // types, product type codes, options, then the order code is set before its
                    // configuration is looked up.
                    OrderNumber = new OrderNumber();
                    OrderNumber.Init_ProductTypes(nso);
                    OrderNumber.Xml_ReadProductTypeCodes(nso);
                    OrderNumber.InitOptions();

                    orderCodeReturn = GetOrderCodePropertyValue(nso);
                    OrderNumber.Set(orderCodeReturn);
                    
                    optionSetConfiguration = OrderNumber.GetConfiguration_of_OrderCode(nso, orderCodeReturn);
                    modulesFilePath = OrderNumber.GetProdTypeCodeConfigurationModulesFileName(nso, ref optionSetConfiguration);
                    // Passing OrderNumber by ref allows the call to replace that member.
                    systemFunctionBlocksToRemove = OrderNumber.GetFunctionListFromModulesFile(modulesFilePath, ref OrderNumber, out mmsInfo, out ansiInfo, out mandatoryBlockList, out mandatoryBlockInstanceList, out LNFDMappingList);

                    // Both lists are saved before pruning, so the stored mandatory list keeps
                    // every entry, while the local list shrinks to what still has to be created.
                    SaveMandatoryFunctionsToPDS(nso, mandatoryBlockInstanceList);
                    SaveLNFDMappingsToPDS(nso, LNFDMappingList);

                    cds = nso.Kernel.GetServiceTool("ConfigurationDataServer") as IPCMConfigurationDataServer;
                    applications = cds.GetRootIEDObject(nso).Applications;

                    // Check for duplication
                    foreach (var app in applications)
                    {
                        funcList = cds.GetRootIEDObject(nso).GetFunctions(app);
                        foreach (var fun in funcList)
                        {
                            // Only non-system blocks and hardware modules cancel mandatory
                            // entries, and each match removes one occurrence of the name.
                            if (!fun.GetTypeDescriptor().IsSystemFunction)
                            {
                                if (mandatoryBlockInstanceList.Contains(fun.GetTypeDescriptor().InternalTypeName))
                                {
                                    mandatoryBlockInstanceList.Remove(fun.GetTypeDescriptor().InternalTypeName);
                                }
                            }
                        }
                    }
                    foreach (var hm in cds.GetRootIEDObject(nso).Housing.HardwareModules)
                    {
                        if (mandatoryBlockInstanceList.Contains(hm.GetTypeDescriptor().InternalTypeName))
                        {
                            mandatoryBlockInstanceList.Remove(hm.GetTypeDescriptor().InternalTypeName);
                        }
                    }

                    func = null;
                    typeSys = cds.GetCDSTypeSystem(nso);

                    // New blocks go into the first application; an empty array throws and is
                    // handled by the catch.
                    mhApp2 = applications[0];

                    // Create new function and function instance for system functions of initial version and order code, if any
                    foreach (EnumElement fc in typeSys.TypeData.FunctionTypeEnums.Enums)
                    {
                        funcType = typeSys.LookupFBTypeDescriptor(fc.Id);
                        if ((funcType != null) && (mandatoryBlockInstanceList.Contains(funcType.InternalTypeName)))
                        {
                            if (funcType.GetCreationRules().Length > 0)
                            {
                                mhTask = null;
                                mhPou = null;
                                foreach (var task in mhApp2.Tasks)
                                {
                                    if (task.CycleTimeMs.Equals(funcType.GetCreationRules()[0].CycleTimeMs))
                                    {
                                        mhTask = task;
                                        break;
                                    }
                                }
                                if (mhTask == null)
                                {
                                    mhTask = mhApp2.CreateTask(rio600TaskName);
                                    mhTask.CycleTimeMs = funcType.GetCreationRules()[0].CycleTimeMs;
                                }
                                foreach (var pou in mhTask.POUs)
                                {
                                    if (!(pou).Name.Equals(MAGIC_LOGIC_POU_NUMBER, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        mhPou = pou;
                                        break;
                                    }
                                }
                                if (mhPou == null)
                                {
                                    mhPou = mhTask.CreatePOU(rio600POUName);
                                }
                                // Mandatory blocks get the creation rule's instance number and no
                                // worksheet connection, unlike blocks created by the other two
                                // methods.
                                func = mhPou.CreateFunctionBlock(funcType);
                                func.InstanceNumber = funcType.GetCreationRules()[0].GetPIDInstanceList()[0].InstanceNumber;

                                if (!funcType.IsSystemFunction)
                                {
                                    // Reset visibility to internal, since it is not a system block
                                    if(((func.Visibility & PCMDataVisibility.PCM_READ) == PCMDataVisibility.PCM_READ) && ((func.Visibility & PCMDataVisibility.PCM_WRITE) == PCMDataVisibility.PCM_WRITE))
                                        func.Visibility = func.Visibility ^ PCMDataVisibility.PCM_READWRITE;
                                }

                            }
                        }
                    }

                    // The count includes entries whose type had no creation rules or no enum
                    // entry, so a store can happen even when no block was created.
                    if (mandatoryBlockInstanceList.Count > 0)
                        cds.Store(nso, null);
                }
            }
            catch (Exception e)
            {
                // Errors are only reported; the method is void, so callers cannot tell whether
                // creation succeeded.
                new PCMToolMessage(String.Format("{0}. Message : {1}", Dyn_ConPackUtilities.ErrorInCreatingMandatoryFuncs, e.Message), Category.Error);
            }
        }



        /// <summary>
        /// StoreCDS
        ///    Save configuration data. Keep trying for 5 times before returning false.
        /// </summary>
        /// <returns>true if the configuration data was stored</returns>
        public bool StoreCDS(IPCMNavigatorStructureObject nso)
        {
            IPCMConfigurationDataServer cds = null;
            bool returnVal = false;
            try
            {
                // The explicit cast throws if the service has a different type; that case and a
                // failed lookup both return false through the catch below.
                cds = (IPCMConfigurationDataServer)nso.Kernel.GetServiceTool("ConfigurationDataServer");
            }
            catch (Exception e)
            {
                new PCMToolMessage(String.Format("{0}", Dyn_ConPackUtilities.ErrorInStoringConfData) + e.Message, Category.Error);
                return returnVal;
            }
            // A null service returns false without trying to store.
            if (cds != null)
            {
                // Up to five attempts, with a one-second pause after each failure, including the
                // last one. Five failures cost about five seconds and return false. The first
                // success breaks out with true.
                for (int count = 0; count < 5; count++)
                {
                    try
                    {
                        cds.Store(nso, null);
                        returnVal = true;
                    }
                    catch (Exception e)
                    {
                        new PCMToolMessage(String.Format("{0}", Dyn_ConPackUtilities.ErrorInConfDataStoring) + e.Message, Category.Error);
                        Thread.Sleep(1000);
                        continue;
                    }
                    break;
                }
            }
            return returnVal;
        }

        public static bool IsACTAvailable(IPCMNavigatorStructureObject nso)
        {
            var orderCode = string.Empty;

            // The frame version must be 2.8 or later: 2.7 gives false, while 2.8 and 3.0 continue
            // to the order-code check.
            if (((nso.Kernel.PCMFrameVersion.Major == 2 && nso.Kernel.PCMFrameVersion.Minor >= 8) || nso.Kernel.PCMFrameVersion.Major > 2))
            {
                try
                {
                    // A failing lookup is logged at Trace level and the order-code comparison
                    // still runs.
                    orderCode = GetOrderCodeVersion(nso);
                }
                catch (Exception e)
                {
                    new PCMToolMessage(String.Format("IsACTAvailable : {0}", e.Message), Category.Trace);
                }

                // The feature is reported as available unless the order code equals XA, XB or XC,
                // compared without regard to case.
                if ((!orderCode.Equals("XA", StringComparison.InvariantCultureIgnoreCase)) &&
                    (!orderCode.Equals("XB", StringComparison.InvariantCultureIgnoreCase)) &&
                    (!orderCode.Equals("XC", StringComparison.InvariantCultureIgnoreCase)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Uses exactly the same frame-version and order-code rules as IsACTAvailable; only the
        /// trace message text differs.
        /// </summary>
        public static bool IsGDEAvailable(IPCMNavigatorStructureObject nso)
        {
            var orderCode = string.Empty;

            if (((nso.Kernel.PCMFrameVersion.Major == 2 && nso.Kernel.PCMFrameVersion.Minor >= 8) || nso.Kernel.PCMFrameVersion.Major > 2))
            {
                try
                {
                    orderCode = GetOrderCodeVersion(nso);
                }
                catch (Exception e)
                {
                    new PCMToolMessage(String.Format("IsGDEAvailable : {0}", e.Message), Category.Trace);
                }

                if ((!orderCode.Equals("XA", StringComparison.InvariantCultureIgnoreCase)) &&
                        (!orderCode.Equals("XB", StringComparison.InvariantCultureIgnoreCase)) &&
                        (!orderCode.Equals("XC", StringComparison.InvariantCultureIgnoreCase)))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
