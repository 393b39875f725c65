/*
 * Reads and writes parameter values and builds or refreshes the hardware modules of an IED's
 * housing. GetAvailableParameterSettings collects the edited parameter values under the parent IED
 * node into a name-to-value map, and SetParameters writes such a map back by name.
 * UpdateHWModulesAfterICM compares the modules named by the modules file and composition code with
 * the modules already configured, removes the stale ones and creates the missing ones.
 * CreateHWModules rebuilds housing, display and modules from scratch. Both choose slot identifiers
 * and names by comparing ConPackRevision and the IED version with fixed thresholds.
 * UpdateFunctionsUsingCUT removes functions, creates functions and then stores the configuration.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
#pragma warning disable CA1416 
namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
    using ObjectTypes.RIO.PropertyDefinitions;
    using PCMInterfaces;
    using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
    using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
    using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
    using DRAVEVIO.PCM.Data.EnumTypes;
    using Properties;
    using System.Collections;
    using System.Data;
    using System.Resources;
    using System.Windows.Forms;
    using Utils.Extensions;
    using DRAVEVIO.PCM.Utility.Exceptions;
    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {
        /// <summary>
        /// Returns a map from each edited parameter's native name to its value as text, or null
        /// when the parameter data server is not available or any step throws. Function values are
        /// collected first, and hardware-module values then overwrite entries with the same name.
        /// </summary>
        private static Dictionary<string, string> GetAvailableParameterSettings(IPCMNavigatorStructureObject nso)
        {
            // Ticks are 100 ns units, so dividing the elapsed ticks by 10000 at the end gives
            // milliseconds; for example, 25,000,000 ticks becomes 2500 ms.
            long TranceTime = DateTime.Now.Ticks;
            new PCMToolMessage(string.Format("GetAvailableParameterSettings Started...at {0}.... Ticks {1}...", DateTime.Now.Hour + ":" + DateTime.Now.Minute + ":" + DateTime.Now.Millisecond, TranceTime), DRAVEVIO.PCM.Utility.Logging.Category.Info, "", nso.Caption);
            string ParameterDataServerName = "ParameterDataServer";
            IPCMTool serverTool = nso.Kernel.GetServiceTool(ParameterDataServerName);
            // The "as" cast gives null when the service tool is not a parameter data server, and
            // the method then falls through to return null.
            IParameterDataServer parameterServer = serverTool as IParameterDataServer;
            if (parameterServer != null)
            {
                // The search starts at the parent IED node rather than at nso, so parameters of
                // every function and hardware module of that IED are gathered.
                IPCMNavigatorStructureObject iedNSo = GetParentIEDNso(nso);
                try
                {
                    IEnumerable<IPCMNavigatorStructureObject> functionNsoCollection = iedNSo.Descendants(DataStructureObjectType.FunctionNso);
                    IEnumerable<IPCMNavigatorStructureObject> hwModNsoCollection = iedNSo.Descendants(DataStructureObjectType.HwModNso);

                    // ToDictionary throws ArgumentException when two function parameters share a
                    // native name; the catch below logs it and the method returns null.
                    Dictionary<string, string> parameterWithValues = functionNsoCollection.SelectMany<IPCMNavigatorStructureObject, IEditedParameter>((IPCMNavigatorStructureObject functionNso) => parameterServer.GetEditedParameters(functionNso)).ToDictionary<IEditedParameter, string, string>((IEditedParameter param) => param.TypeData.NativeName, (IEditedParameter param) => param.GetValue().ToString());

                    // Hardware-module values take precedence. If a function gives "X" the value
                    // "1" and a hardware module gives "X" the value "2", the map ends with X =
                    // "2".
                    foreach (IEditedParameter hwModParam in hwModNsoCollection.SelectMany<IPCMNavigatorStructureObject, IEditedParameter>((IPCMNavigatorStructureObject hwNso) => parameterServer.GetEditedParameters(hwNso)))
                    {
                        if (!parameterWithValues.ContainsKey(hwModParam.TypeData.NativeName))
                        {
                            parameterWithValues.Add(hwModParam.TypeData.NativeName, hwModParam.GetValue().ToString());
                        }
                        else
                        {
                            parameterWithValues[hwModParam.TypeData.NativeName] = hwModParam.GetValue().ToString();
                        }
                    }
                    new PCMToolMessage(string.Format("GetAvailableParameterSettings Finished...at {0}.... Ticks {1}...", DateTime.Now.Hour + ":" + DateTime.Now.Minute + ":" + DateTime.Now.Millisecond, DateTime.Now.Ticks), DRAVEVIO.PCM.Utility.Logging.Category.Info, "", nso.Caption);
                    new PCMToolMessage(string.Format("Tool {0} ms to Get the Available Patameters....", ((DateTime.Now.Ticks - TranceTime) / 10000).ToString()), DRAVEVIO.PCM.Utility.Logging.Category.Info, "", nso.Caption);
                    return parameterWithValues;
                }
                catch (Exception ex)
                {
                    // The error is logged with the Info category, and control continues to the
                    // null return.
                    new PCMToolMessage("Error while getting Parameter Values: " + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Info, "", nso.Caption);
                }
            }
            return null;
        }

        /// <summary>
        /// Writes each saved value to the parameter of the same name, looked up from the parent IED
        /// node. A null or empty map, a missing server and names with no matching parameter are
        /// skipped. Any exception is logged as Error with the full exception text and is not
        /// rethrown, so values set before the failure stay set.
        /// </summary>
        private static void SetParameters(IPCMNavigatorStructureObject nso, Dictionary<string, string> savedParameters)
        {
            try
            {
                if (savedParameters == null || savedParameters.Count <= 0)
                    return;

                string ParameterDataServerName = "ParameterDataServer";
                IPCMTool serverTool = nso.Kernel.GetServiceTool(ParameterDataServerName);
                IParameterDataServer parameterServer = serverTool as IParameterDataServer;
                if (parameterServer == null)
                    return;

                IPCMNavigatorStructureObject iedNSo = GetParentIEDNso(nso);

                foreach (var item in savedParameters)
                {
                    // The lookup is by the map key, which is a native name in maps built by
                    // GetAvailableParameterSettings.
                    var parameter = parameterServer.GetParameter(iedNSo, item.Key, true);
                    if (parameter != null)
                    {
                        parameter.SetValue(item.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage(string.Format("{0}", Dyn_ConPackUtilities.ErrorInParamsDuringCUT) + ex.ToString(), DRAVEVIO.PCM.Utility.Logging.Category.Error, "", nso.Caption);
            }
        }

        /// <summary>
        /// Fills lstCreateList with the module type names that the modules file lists but the
        /// configuration lacks. Fills lstRemoveList with the existing names that the file no longer
        /// lists. Removes those modules from the housing, then creates one module per new type.
        /// Both out lists are assigned first, so they exist even if a later step throws.
        /// </summary>
        public void UpdateHWModulesAfterICM(IPCMNavigatorStructureObject nso, out List<string> lstCreateList, out List<string> lstRemoveList)
        {
            lstCreateList = new List<string>();
            lstRemoveList = new List<string>();
            IIED iedObject;
            List<string> lstExistHws = new List<string>();
            IHardwareModule hwModIstObject = null;
            IHardwareModuleType hwmod = null;
            var iedTypeVersion = new System.Version(1, 0);
            // The version is parsed before the try block. A malformed version string therefore
            // propagates as a FormatException and is not turned into the localized error below.
            System.Version currIedVersion = System.Version.Parse(GetIEDVersion(nso));
            Dictionary<string, int> modulesSlotInfo = new Dictionary<string, int>();
            Dictionary<string, int> modulesPosInfo = new Dictionary<string, int>();
            Dictionary<string, List<string>> modulesInLotNo = new Dictionary<string, List<string>>();

            List<Dictionary<string, string>> recommendedSettings = null;
            List<Dictionary<string, string>> availableSettings = null;
            List<string> availableCommsSettings = null;
            List<string> availableCommProt = null;
            Dictionary<string, string> analogChannelModuleComponent = null;
            List<Dictionary<string, string>> nonSelectedSettings = null;
            List<string> modulesFile_FunctionToCreateList = new List<string>();
            Dictionary<string, string> curHWName_position = new Dictionary<string, string>();
            var hwDetailsFromNsoToReadPos = new Dictionary<string, string>();
            // HWDetailInformation maps a module identifier to a module name. It is read only by
            // the renaming step for revision 1.8 and later.
            if (nso.Dso.HasProperty("HWDetailInformation"))
            {
                hwDetailsFromNsoToReadPos = (Dictionary<string, string>)nso.Dso.GetPropertyValue("HWDetailInformation");
            }
            try
            {
                IPCMConfigurationDataServer cds = (IPCMConfigurationDataServer)nso.Kernel.GetServiceTool("ConfigurationDataServer");
                iedObject = cds.GetRootIEDObject(nso);
                ICDSTypeSystem typeSystem = cds.GetCDSTypeSystem(nso);
                ITypeEnumList lst_housing = typeSystem.TypeData.HousingTypeEnums;
                ITypeEnumList lst_display = typeSystem.TypeData.DisplayTypeEnums;
                IHousing iedHousingObject = null;
                iedHousingObject = iedObject.Housing;
                // The entries of this list are compared with module internal type names when the
                // create and remove lists are built and when modules are removed.
                lstExistHws = GetExistingConfigurationFromCDS(iedObject);
                string adModFilepath = GetADModulesFilePath(nso);
                string act2xml = nso.Dso.GetPropertyValue("CompositionCode").ToString();
                // Only the returned module list is used here. The other out values are filled by
                // the call but not read in this method.
                modulesFile_FunctionToCreateList = OrderNumber.GetFunctionListFromModulesFile(nso, adModFilepath, act2xml,
                    out recommendedSettings, out availableSettings, out availableCommsSettings, out availableCommProt,
                    out analogChannelModuleComponent, false, true,
                    out nonSelectedSettings);

                // Set difference in both directions. If the file lists A, B, C and the
                // configuration holds B, D, then A and C are to be created and D is to be removed.
                for (int i = 0; i < modulesFile_FunctionToCreateList.Count; i++)
                {
                    if (!lstExistHws.Contains(modulesFile_FunctionToCreateList[i]))//It contains all modules in xml file
                    {
                        lstCreateList.Add(modulesFile_FunctionToCreateList[i]);//List to create
                    }
                }
                for (int i = 0; i < lstExistHws.Count; i++)
                {
                    if (!modulesFile_FunctionToCreateList.Contains(lstExistHws[i]))//It contains all modules in xml file
                    {
                        lstRemoveList.Add(lstExistHws[i]);//Ordered List to remove              
                    }
                }
                foreach(string itemHw in  modulesFile_FunctionToCreateList)
                {
                    if (lstRemoveList.Contains(itemHw))
                    {
                        lstRemoveList.Remove(itemHw);
                    }
                }
                // The array is taken before any removal, so the removal loop walks a fixed
                // snapshot. Every module whose type descriptor's internal type name matches an
                // entry is removed, including several modules of the same type.
                IHardwareModule[] hwList = iedHousingObject.HardwareModules;
                // This map is keyed by module identifier. Modules without an identifier are
                // skipped, and for a repeated identifier the first module is kept.
                curHWName_position = hwList.Where(hwName => hwName.ModuleIdentifier != null).GroupBy(hwName => hwName.ModuleIdentifier).ToDictionary(g => g.Key, g => g.First().Name);
                for (int i = 0; i < lstRemoveList.Count; i++)
                {
                    for (int j = 0; j < hwList.Length; j++)
                    {
                        if (hwList[j].GetTypeDescriptor() != null)
                        {
                            if (lstRemoveList[i] == hwList[j].GetTypeDescriptor().InternalTypeName)
                            {
                                iedHousingObject.RemoveHardwareModule(hwList[j]);
                            }
                        }
                    }
                }
                ITypeEnumList lst_hw = typeSystem.TypeData.HwModuleTypeEnums;
                // The full revision is parsed, so "1.8" becomes 1.8. Without the property, the
                // value stays 1.0 and only the pre-1.2 slot rule applies.
                if (nso.Dso.HasProperty("ConPackRevision"))
                    iedTypeVersion = System.Version.Parse(nso.Dso.GetPropertyValue("ConPackRevision").ToString());

                // The slot and position maps are loaded only for IED version 1.5 or later;
                // otherwise they stay empty. A lookup in an empty map below raises
                // KeyNotFoundException, which the catch turns into the localized failure.
                if (currIedVersion >= new System.Version(1,5))
                {
                    //Re-assign Hardware related details for each hardware.
                    if (nso.Dso.HasProperty("ModulesInformation"))
                        modulesSlotInfo = (Dictionary<string, int>)nso.Dso.GetPropertyValue("ModulesInformation");

                    if (nso.Dso.HasProperty("ModulesPosInformation"))
                        modulesPosInfo = (Dictionary<string, int>)nso.Dso.GetPropertyValue("ModulesPosInformation");
                }

                // Records the type names created in this pass, so a second enum entry that
                // resolves to the same internal type name creates no second module.
                var hwdifferentModulesName = new HashSet<string>();
                foreach (var item in lst_hw.Enums)
                {
                    hwmod = typeSystem.LookupHwModTypeDescriptor(item.Value);
                    if (hwmod != null)
                    {
                        if (lstCreateList.Contains(hwmod.InternalTypeName))
                        {
                            if(hwdifferentModulesName.Contains(hwmod.InternalTypeName))
                            {
                                continue;
                            }
                            else
                            {
                                hwdifferentModulesName.Add(hwmod.InternalTypeName);
                            }
                            hwModIstObject = iedHousingObject.CreateHardwareModule(hwmod);
                            // Slot and name rules: a revision below 1.2 only sets the slot
                            // identifier from the type's Type value. From 1.2 on, an IED version
                            // up to 1.2 takes the slot from GetFbInstNo. A later IED version takes
                            // the slot from the position map. From revision 1.6 the name is the
                            // variant name. From 1.8, on the later-IED path, GetHwVariantName
                            // supplies it. Below 1.6 a suffix is added, so variant "BIO" with slot
                            // 3 becomes "BIO_3".
                            if (iedTypeVersion >= new System.Version(1, 2))
                            {
                                //For remaining IEDs
                                if (currIedVersion <= new System.Version(1, 2))
                                {
                                    hwModIstObject.SlotIdentifier = GetFbInstNo(hwmod.InternalTypeName);
                                    hwModIstObject.ModuleIdentifier = hwmod.InternalTypeName;
                                    if (iedTypeVersion >= new System.Version(1, 6)) hwModIstObject.Name = hwmod.VariantName;
                                    else hwModIstObject.Name = hwmod.VariantName + "_" + hwModIstObject.SlotIdentifier;
                                }
                                //Assign details with rearranged position.
                                else
                                {
                                    hwModIstObject.SlotIdentifier = modulesPosInfo[hwmod.InternalTypeName];
                                    hwModIstObject.ModuleIdentifier = hwmod.InternalTypeName;
                                    if(iedTypeVersion >= new System.Version(1, 8))
                                    {
                                           hwModIstObject.Name = GetHwVariantName(nso, hwmod.InternalTypeName, hwmod.VariantName);
                                    }
                                    else if (iedTypeVersion >= new System.Version(1, 6)) hwModIstObject.Name = hwmod.VariantName;
                                    else hwModIstObject.Name = hwmod.VariantName + "_" + Convert.ToString(modulesSlotInfo[hwmod.InternalTypeName]);
                                }
                            }
                            else
                            {
                                hwModIstObject.SlotIdentifier = hwmod.Type;
                            }
                        }
                    }
                    // Runs for each enum entry, created or not, but not for entries skipped by the
                    // continue above. It matches housing modules whose descriptor is the same
                    // object as hwmod, which can include modules that existed before this call. It
                    // sets their identifier and, when HWDetailInformation has that identifier,
                    // overwrites the name set above and stops at the first such module.
                    if (iedTypeVersion >= new System.Version(1, 8))
                    {
                        foreach (var createdIS in iedHousingObject.HardwareModules)
                        {
                            if(createdIS.GetTypeDescriptor() == hwmod)
                            {
                                createdIS.ModuleIdentifier = hwmod.InternalTypeName;
                                
                                if (hwDetailsFromNsoToReadPos.ContainsKey(createdIS.ModuleIdentifier))
                                {
                                    createdIS.Name = hwDetailsFromNsoToReadPos[createdIS.ModuleIdentifier];
                                    break;
                                }
                            }
                        }
                       
                    }
                }
                
                hwdifferentModulesName.Clear();
            }
            catch (Exception ex)
            {
                // The original message is logged as Info only. The thrown exception carries the
                // localized text alone, and removals and creations done before the failure are not
                // undone.
                new PCMToolMessage("Updating hardware modules failed! " + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Info);
                throw new Exception(localizationResourceManager.GetString("hwModuleCreateFailed"));
            }

        }
        /// <summary>
        /// Returns the root IED. If no CRW is ongoing and a housing exists, the configuration is
        /// returned untouched. Otherwise the housing is replaced by the one named housingName, a
        /// display named displayTypeName is created if the IED has none, and modules are created.
        /// Both names are matched case-insensitively.
        /// </summary>
        public IIED CreateHWModules(IPCMNavigatorStructureObject nso, List<string> hwModuleNames, string housingName, string displayTypeName)
        {
            IIED iedObject;
            IHardwareModule hwModIstObject = null;
            var iedTypeVersion = new System.Version(1, 0);
            // As in UpdateHWModulesAfterICM, this parse happens outside the try block, so a
            // malformed version escapes without the localized wrapping.
            System.Version currIedVersion = System.Version.Parse(GetIEDVersion(nso));
            Dictionary<string, int> modulesSlotInfo = new Dictionary<string, int>();
            Dictionary<string, int> modulesPosInfo = new Dictionary<string, int>();
            try
            {
                // Below IED version 1.5 both maps stay empty, and the position and slot lookups on
                // the later-IED path below would throw.
                if (currIedVersion >= new System.Version(1, 5))
                {
                    //Re-assign Hardware related details for each hardware.
                    if (nso.Dso.HasProperty("ModulesInformation"))
                        modulesSlotInfo = (Dictionary<string, int>)nso.Dso.GetPropertyValue("ModulesInformation");

                    if (nso.Dso.HasProperty("ModulesPosInformation"))
                        modulesPosInfo = (Dictionary<string, int>)nso.Dso.GetPropertyValue("ModulesPosInformation");
                }

                IPCMConfigurationDataServer cds = (IPCMConfigurationDataServer)nso.Kernel.GetServiceTool("ConfigurationDataServer");
                iedObject = cds.GetRootIEDObject(nso);
                ICDSTypeSystem typeSystem = cds.GetCDSTypeSystem(nso);
                ITypeEnumList lst_housing = typeSystem.TypeData.HousingTypeEnums;
                ITypeEnumList lst_display = typeSystem.TypeData.DisplayTypeEnums;
                IHousing iedHousingObject = null;
                IDisplay iedDisplayObject = null;

                // Keep the existing HW configuration unless CRW is ongoing.
                if (!IsCRWOngoing(nso) && iedObject.Housing != null)
                {
                    return iedObject;
                }

                // The old housing is removed first, so the loop below can create a housing of the
                // requested type.
                if (iedObject.Housing != null)
                    iedObject.RemoveHousing(iedObject.Housing);

                // Picks the first housing type whose name equals housingName ignoring case, so
                // "Housing_A" matches "HOUSING_A". The break stops the search after creation.
                foreach (var item in lst_housing.Enums)
                {
                    if (iedObject.Housing == null)
                    {
                        var housingType = typeSystem.LookupHousingTypeDescriptor(item.Value);
                        if (string.Compare(housingType.Name, housingName, StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            iedHousingObject = iedObject.CreateHousing(housingType);
                            break;
                        }
                    }
                }

                // The localized "noWantedHousing" exception is caught by the outer catch, which
                // logs again and throws the generic "hwModuleCreateFailed" text instead.
                if (iedObject.Housing == null)
                {
                    new PCMToolMessage("Could not find the wanted housing for selected IEDs typedata. " + housingName, DRAVEVIO.PCM.Utility.Logging.Category.Info);
                    throw new Exception(localizationResourceManager.GetString("noWantedHousing"));
                }

                iedHousingObject = iedObject.Housing;

                // If no display type matches, or a display already exists, no display is created
                // and no error is raised.
                foreach (var item in lst_display.Enums)
                {
                    if (iedObject.LHMIDisplay == null)
                    {
                        var displayType = typeSystem.LookupDisplayTypeDescriptor(item.Value);
                        if (string.Compare(displayType.Name, displayTypeName, StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            iedDisplayObject = iedObject.CreateDisplay(displayType);
                            break;
                        }
                    }
                }


                // releaseId takes the major part of the revision, so "1.8" gives 1. iedTypeVersion
                // keeps the full version used by the threshold checks.
                int releaseId = 0;
                if (nso.Dso.HasProperty("ConPackRevision"))
                {
                    releaseId = Int32.Parse((nso.Dso.GetPropertyValue("ConPackRevision").ToString()).Split('.')[0]);
                    iedTypeVersion = System.Version.Parse(nso.Dso.GetPropertyValue("ConPackRevision").ToString());
                }

                ITypeEnumList lst_hw = typeSystem.TypeData.HwModuleTypeEnums;
                IHardwareModuleType hwmod = null;

                //Cloned hardware modules are not allowed
                var hwdifferentModulesName = new HashSet<string>();
                // Types whose internal type name contains a dot are created only when requested,
                // and once per name. Types without a dot are created for every enum entry, with no
                // request or duplicate check.
                foreach (var item in lst_hw.Enums)
                {
                    hwmod = typeSystem.LookupHwModTypeDescriptor(item.Id);
                    if (hwmod != null)
                    {
                        // The name is added to the set before the request check. A later entry
                        // with the same dotted name is therefore skipped even when the first one
                        // was not requested.
                        if (hwmod.InternalTypeName.Contains("."))
                        {
                            if (hwdifferentModulesName.Contains(hwmod.InternalTypeName))
                            {
                                continue;
                            }
                            else
                            {
                                hwdifferentModulesName.Add(hwmod.InternalTypeName);
                            }
                            // A request may name the full internal type name or only the part
                            // after the first dot of the internal type name.
                            if ((hwModuleNames.Contains(hwmod.InternalTypeName) || hwModuleNames.Contains(hwmod.InternalTypeName.Substring(hwmod.InternalTypeName.IndexOf(".") + 1))))
                            {
                                hwModIstObject = iedHousingObject.CreateHardwareModule(hwmod);
                                if (iedTypeVersion >= new System.Version(1, 2))
                                {
                                    //For remaining IEDs
                                    if (currIedVersion <= new System.Version(1, 2))
                                    {
                                        hwModIstObject.SlotIdentifier = GetFbInstNo(hwmod.InternalTypeName);
                                        hwModIstObject.ModuleIdentifier = hwmod.InternalTypeName;
                                        if (iedTypeVersion >= new System.Version(1, 6)) hwModIstObject.Name = hwmod.VariantName;
                                        else hwModIstObject.Name = hwmod.VariantName + "_" + hwModIstObject.SlotIdentifier;
                                    }
                                    else
                                    {
                                        hwModIstObject.SlotIdentifier = modulesPosInfo[hwmod.InternalTypeName];
                                        hwModIstObject.ModuleIdentifier = hwmod.InternalTypeName;
                                        if (iedTypeVersion >= new System.Version(1, 8))
                                        {
                                            hwModIstObject.Name = GetHwVariantName(nso, hwmod.InternalTypeName, hwmod.VariantName);
                                        }                                        
                                        else if (iedTypeVersion >= new System.Version(1, 6)) hwModIstObject.Name = hwmod.VariantName;
                                        else hwModIstObject.Name = hwmod.VariantName + "_" + Convert.ToString(modulesSlotInfo[hwmod.InternalTypeName]);
                                    }
                                }
                                else
                                {
                                    hwModIstObject.SlotIdentifier = hwmod.Type;
                                }

                            }
                        }
                        else
                        {
                            // Undotted types ignore the IED version and the position map. From
                            // revision 1.2 they always use GetFbInstNo for the slot, with the same
                            // 1.6 naming rule as above.
                            hwModIstObject = iedHousingObject.CreateHardwareModule(hwmod);
                            if (iedTypeVersion >= new System.Version(1, 2))
                            {
                                hwModIstObject.SlotIdentifier = GetFbInstNo(hwmod.InternalTypeName);
                                hwModIstObject.ModuleIdentifier = hwmod.InternalTypeName;
                                if (iedTypeVersion >= new System.Version(1, 6)) hwModIstObject.Name = hwmod.VariantName;
                                else hwModIstObject.Name = hwmod.VariantName + "_" + hwModIstObject.SlotIdentifier;
                            }
                            else
                            {
                                hwModIstObject.SlotIdentifier = hwmod.Type;
                            }

                        }
                    }
                }
                // Runs only after a full rebuild. It is skipped on the early return for an
                // existing housing and when any step throws.
                Unload_ad_docs(nso);
            }
            catch (Exception ex)
            {
                // The detail is logged as Info, and the caller receives only the localized
                // "hwModuleCreateFailed" message.
                new PCMToolMessage("Creating hardware modules failed! " + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Info);
                throw new Exception(localizationResourceManager.GetString("hwModuleCreateFailed"));
            }

            return iedObject;
        }

        /// <summary>
        /// Returns the variant name as per the hardware module type.
        /// If hardware module is SIM8F or SIM4F, then the varaiant name would be SIM4F/SIM8F else
        /// would be the default variant name.
        /// 
        /// </summary>
        /// <param name="internalTypeName">Internal type name of the hardware module type</param>
        /// <param name="variantName">Default variant name</param>
        /// <returns>Variant name of the hardware type</returns>
        public string GetHwVariantName(IPCMNavigatorStructureObject nso, string internalTypeName, string variantName)
        {
            // Reads the SimModulesInformation property of nso. Only Item1 of each entry is
            // examined. For example, Item1 "SIM8F_2" yields "SIM8F", and Item1 "BIO_1" yields the
            // given variant name.
            var simModulesInfoIfAny = new Dictionary<string, Tuple<string, int>>();
            if (nso.Dso.HasProperty("SimModulesInformation"))
            {
                simModulesInfoIfAny = (Dictionary<string, Tuple<string, int>>)nso.Dso.GetPropertyValue("SimModulesInformation");
            }
            else
            {
                // Without the property, no entry is looked up, and the default variant name is
                // returned unchanged.
                return variantName;
            }
            if (simModulesInfoIfAny.ContainsKey(internalTypeName))
            {
                // "SIM4F" is checked first, so an Item1 that starts with "SIM4F" never reaches the
                // "SIM8F" check.
                if (simModulesInfoIfAny[internalTypeName].Item1.StartsWith("SIM4F"))
                {
                    return "SIM4F";
                }
                else if (simModulesInfoIfAny[internalTypeName].Item1.StartsWith("SIM8F"))
                {
                    return "SIM8F";
                }
                else
                {
                    return variantName;
                }
            }
            else
            {
                return variantName;
            }
        }

        /// <summary>
        /// Removal runs before creation, and both always run, because both calls finish before
        /// their results are combined. The configuration is stored only when both succeed and at
        /// least one list is non-empty. The modification time is recorded in every case.
        /// </summary>
        public bool UpdateFunctionsUsingCUT(IPCMNavigatorStructureObject nso, List<string> SystemFuncToCreateList,
            List<string> SystemFuncToRemoveList)
        {
            bool funcRemoved = RemoveFunctionsForCompositionUpdate(nso, SystemFuncToCreateList, SystemFuncToRemoveList);
            bool funcCreated = CreateFunctionsForCompositionUpdate(nso, SystemFuncToCreateList, SystemFuncToRemoveList);

            bool retval = funcRemoved && funcCreated;
            var cdsTool = nso.Kernel.GetServiceTool("ConfigurationDataServer") as IPCMConfigurationDataServer;
            // When both lists are empty, nothing is stored, but true can still be returned if both
            // steps report success.
            if (retval && (SystemFuncToCreateList.Count > 0 || SystemFuncToRemoveList.Count > 0))
                cdsTool.Store(nso, null);

            RecordModificationTime(nso);

            return retval;
        }

    }

}
