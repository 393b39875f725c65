/*
 * Reconciles the hardware modules in an IED's housing with a requested list of module type names.
 * The requested names are compared with the configuration in the CDS to find modules to add,
 * remove or keep. From ConPack 1.5 on, the current application logic is written to an XML file
 * before anything changes, and internal connections are rebuilt from that file afterwards. GOOSE
 * inputs that target removed modules are disconnected and recorded by name, and the modules and
 * function blocks are removed and recreated. The GOOSE links are then restored, the changes
 * stored, and the parameter settings captured beforehand reapplied.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Xml.XPath;
using DRAVEVIO.PCM.Data.EnumTypes;

using System.Xml.Linq;
using System.Runtime.InteropServices.ComTypes;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {
        /// <summary>
        /// Returns the root IED object after the update. lstModifiedHWModules is the full set of
        /// module type names the housing should contain, not just the changes. Any failure inside
        /// the main try is reported and turned into a generic localized exception, so on return the
        /// update has completed.
        /// </summary>
        public IIED UpdateHWModules(IPCMNavigatorStructureObject nso, string housingName, List<string> lstModifiedHWModules)
        {
            IIED Parent = default(IIED);
            List<string> lstModModuleAddedList = new List<string>();
            List<string> lstModModuleRemovedList = new List<string>();
            List<string> lstAllExistingConfig = new List<string>();
            List<string> moduleswithTemplate = new List<string>();
            IConnectableObject[] targetSignals = null;
            IHardwareModule hwMod = null;
            IHardwareModuleType MHType = null;
            // Starts at 1.0 and is replaced later only if the object has a ConPackRevision
            // property. It is separate from conpackVersion: this one picks the naming rules for
            // modules, while conpackVersion gates the position data and the tACT logic file
            // handling.
            Version currentConpackRev = new Version(1, 0);
            // Evaluated before the try block, so a version string that Version.Parse rejects
            // propagates as is and is not reported through the outer handler.
            Version conpackVersion = Version.Parse(GetIEDVersion(nso));
            // Both dictionaries stay empty below version 1.5. Lookups such as modulesPosInfo[type]
            // later in the method then throw, and the outer catch handles that.
            Dictionary<string, int> modulesInfo = new Dictionary<string, int>();
            Dictionary<string, int> modulesPosInfo = new Dictionary<string, int>();
            // Maps a GOOSE source path to the target names that were disconnected from it, so
            // AddGOOSEConnections can reconnect the same targets once the modules are rebuilt.
            Dictionary<string, List<string>> gooseInputName = new Dictionary<string, List<string>>();
            List<string> moduleswithDevice = new List<string>();
            // Filled from GetHwAssociatedFBCollection below. Entries whose value is scheduled for
            // removal are dropped from it before it is written back.
            Dictionary<string, string> hwNameAssignments = new Dictionary<string, string>(); // Used to store assigned hw names  

            try
            {
                if (conpackVersion >= new Version(1, 5))
                {
                    // This array stores the no of modules of each type present in the housing. Used while assigning modulename of the new module added to the housing
                    if (nso.Dso.HasProperty("ModulesInformation"))
                        modulesInfo = (Dictionary<string, int>)nso.Dso.GetPropertyValue("ModulesInformation");
                    if (nso.Dso.HasProperty("ModulesPosInformation"))
                        modulesPosInfo = (Dictionary<string, int>)nso.Dso.GetPropertyValue("ModulesPosInformation");
                }

                // The same CDS service supplies the root IED, the type system and, near the end,
                // the Store call for the rebuilt configuration.
                IPCMConfigurationDataServer cds = (IPCMConfigurationDataServer)nso.Kernel.GetServiceTool("ConfigurationDataServer");
                Parent = cds.GetRootIEDObject(nso);
                ICDSTypeSystem typeSystem = cds.GetCDSTypeSystem(nso);
                ITypeEnumList housingTypes = typeSystem.TypeData.HousingTypeEnums;
                ITypeEnumList displayTypes = typeSystem.TypeData.DisplayTypeEnums;
                IHousing hw = null;
                hw = Parent.Housing;
                //Get list of IEDs existing in the Parent Housing from the CDS
                lstAllExistingConfig = GetExistingConfigurationFromCDS(Parent);
                // Snapshot of each module's slot before any change. Later, a kept module's old
                // slot is compared with its new position to tell a real move from an unchanged
                // place. ToDictionary throws if two modules share a ModuleIdentifier.
                var hwModInstances = hw.HardwareModules.ToDictionary(hwName => hwName.ModuleIdentifier, hwName=> hwName.SlotIdentifier);
                //below tempDict will store the module name and the variant name and later used where we want to
                //look if there are any variant naming changes to be updated for the module.
                var tempDict = hw.HardwareModules.ToDictionary(hwName => hwName.ModuleIdentifier, hwName => hwName.Name);

                // Splits the requested names against the existing configuration. With existing {A,
                // B} and requested {B, C}, C goes to the added list and B to moduleswithDevice
                // (kept). The next loop puts A on the removed list.
                for (int i = 0; i < lstModifiedHWModules.Count; i++)
                {
                    if (!lstAllExistingConfig.Contains(lstModifiedHWModules[i]))
                    {
                        lstModModuleAddedList.Add(lstModifiedHWModules[i]);
                    }
                    else
                    {
                        moduleswithDevice.Add(lstModifiedHWModules[i]);
                    }
                }

                for (int i = 0; i < lstAllExistingConfig.Count; i++)
                {
                    if (!lstModifiedHWModules.Contains(lstAllExistingConfig[i]))
                    {
                        lstModModuleRemovedList.Add(lstAllExistingConfig[i]);
                    }
                }

                hwNameAssignments = GetHwAssociatedFBCollection(nso);
                // Groups the name assignments by value. A value shared by more than one key is
                // scheduled for removal here and is added back to the added list later, so those
                // modules are rebuilt from scratch.
                var lstModInitial = hwNameAssignments.GroupBy(e => e.Value).ToDictionary(e => e.Key, e => e.ToList());
                foreach (var item in lstModInitial.Keys)
                {
                    if (lstModInitial[item].Count > 1)
                    {
                        lstModModuleRemovedList.Add(item);
                    }
                }
                // The loop below appends to lstModModuleRemovedList, so it iterates this copy
                // instead, which also collapses duplicate names. Enumerating the list itself while
                // adding to it would throw.
                HashSet<string> setlstModModuleRemovedList = new HashSet<string>(lstModModuleRemovedList);
                if (hwNameAssignments.Count > 0)
                {
                    foreach (string item in setlstModModuleRemovedList)
                    {
                        if (hwNameAssignments.ContainsValue(item))
                        {
                            // Only the first key whose value matches is moved to the removed list
                            // and dropped from the assignments, so one key is handled per removed
                            // name.
                            string key = hwNameAssignments.Where(x => x.Value.Equals(item)).FirstOrDefault().Key;
                            if(key != null && hwNameAssignments.ContainsKey(key))
                            {
                                lstModModuleRemovedList.Add(key);
                                hwNameAssignments.Remove(key);
                            }                                                  
                                
                        }

                    }

                }

                IHardwareModule[] hwarray = hw.HardwareModules;
                List<IGooseReceiveIED> gooseIEDs = new List<IGooseReceiveIED>();
                IApplication application = null;
                try
                {
                    // If the application cannot be read, an error is reported and application
                    // stays null. The later calls that use it then receive null.
                    application = cds.GetRootIEDObject(nso).Applications[0];
                }
                catch (Exception ex) {
                    new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("Could not get application from CDS. " + ex.Message ,Category.Error);
                }
                // Declared and not filled in this method.
                Dictionary<IConnectableObject, List<IConnectableObject>> upstreamConnectableObjects = new Dictionary<IConnectableObject, List<IConnectableObject>>();
                string logicDetailsFilePath = string.Empty;

                // Store connections of upstream modules which are to be deleted and will be used to edit the tACT file with correst module types 
                try
                {
                    // The logic snapshot exists only for version 1.5 and later. Any failure in
                    // this block is reported and the update continues without the snapshot.
                    if (conpackVersion >= new Version(1, 5))
                    {
                        logicDetailsFilePath = GetADFilePath(nso);
                        // The logic file sits in the AD file's directory and is named "<nso
                        // guid>_<device caption>.xml". For a device captioned Bay1, that gives
                        // "<guid>_Bay1.xml" next to the AD file.
                        logicDetailsFilePath = Path.Combine(
                           Path.GetDirectoryName(logicDetailsFilePath)
                           , nso.GuidValue.ToString() + "_" + GetParentNso(nso, DataStructureObjectType.Device).Caption + ".xml");
                       // The AD path is read a second time so it can be passed to
                       // WriteAppToFileAsLogics as the source, separate from the XML target path.
                       var oldIacFilePath =  GetADFilePath(nso);

                        // Logic is rewritten only into an existing file. If the file was never
                        // created, no snapshot is taken and no tACT links are rebuilt later.
                        if (File.Exists(logicDetailsFilePath))
                        {
                            Dictionary<string, int> prevModulesPosInfo = null;
                            bool isModulesPosInfoChanged = false;
                            bool isHardwareVariantsSaved = false;

                            // The previous positions are swapped in so the logic is written
                            // against the layout from before the update. prevModulesPosInfo,
                            // despite its name, keeps a copy of the current ModulesPosInformation
                            // so the finally block can put it back.
                            if (nso.Dso.HasProperty("ModulesPrevPosInformation"))
                            {
                                Dictionary<string, int> modulesPrevPosInfo = new Dictionary<string, int>((Dictionary<string, int>)nso.Dso.GetPropertyValue("ModulesPrevPosInformation"));

                                if (nso.Dso.HasProperty("ModulesPosInformation"))
                                {
                                    prevModulesPosInfo = new Dictionary<string, int>((Dictionary<string, int>)nso.Dso.GetPropertyValue("ModulesPosInformation"));

                                    // The swap happens only when both properties exist. The flag
                                    // records that ModulesPosInformation now holds the previous
                                    // positions and must be restored.
                                    nso.Dso.SetPropertyValue("ModulesPosInformation", modulesPrevPosInfo);
                                    isModulesPosInfoChanged = true;
                                }
                            }

                            // Save current hardware variant names
                            var hwCurrentVariantNames = GetHwAssociatedFBCollection(nso);

                            // If contains previous variant names
                            var hwPreviousVariantNamesDict = GetHwAssociatedFBCollectionBefoerCUT(nso);
                            // As with the positions, the previous variant names are applied only
                            // while the logic is written, and the current names are kept in
                            // hwCurrentVariantNames for restoring.
                            if (hwPreviousVariantNamesDict != null)
                            {
                                SetHwAssociatedFBCollection(nso, hwPreviousVariantNamesDict);
                                isHardwareVariantsSaved = true;
                            }
                            try
                            {
                                WriteAppToFileAsLogics(nso, Parent, application, oldIacFilePath, logicDetailsFilePath);
                            }
                            finally
                            {
                                // Runs even if writing the logic throws, so the temporary
                                // positions and variant names never stay on the object. The
                                // exception still reaches the catch below and is reported there.
                                if (isModulesPosInfoChanged)
                                {
                                    if(prevModulesPosInfo != null)
                                        nso.Dso.SetPropertyValue("ModulesPosInformation", prevModulesPosInfo);
                                }
                                if (isHardwareVariantsSaved)
                                {
                                    SetHwAssociatedFBCollection(nso, hwCurrentVariantNames);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("Could not write tACT:LOGIC to the configuration file" + ex.Message, Category.Error);
                }


                IPCMSCLDataServer psd = (IPCMSCLDataServer)nso.Kernel.GetServiceTool("SCLDataServer");
                try
                {
                    // If this fails, gooseIEDs stays the empty list created above, and the
                    // disconnect loop below does nothing.
                    gooseIEDs = psd.GetGooseReceiveIEDs(nso.Dso, application);
                }
                catch (Exception ex) {
                    new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("Could not get goose receive IEDs from SCLDS. " + ex.Message ,Category.Error);
                }


                // Backup goose TACT singal connection if added
                for (int i = 0; i < lstModModuleRemovedList.Count; i++)
                {
                    foreach (IGooseReceiveIED gooseIED in gooseIEDs)
                    {
                        foreach (IGooseReceiveLogicalDevice goose in gooseIED.LogicalDevices)
                        {
                            foreach (IGooseReceiveLogicalNode gooseLN in goose.LogicalNodes)
                            {
                                foreach (IGooseReceiveDataObject gooseDO in gooseLN.DataObjects)
                                {
                                    foreach (IGooseReceiveDataAttribute gooseDA in gooseDO.DataAttributes)
                                    {
                                        // gooseInputName_device is built as "<IED>_<LD
                                        // inst>.<LN>.<DO>.<DA>" and keys the recorded targets.
                                        targetSignals = (gooseDA as IConnectableObject).GetTargetObjects();
                                        //Get the goose input names to track and connect back of the same goose signal name are not present in the modified list
                                        string gooseInputName_device = gooseIED.IEDName + "_" + goose.LDInst + "." + gooseLN.LNName + "." + gooseDO.DOIName + "." + gooseDA.DAIName;

                                        // An entry is created for every data attribute visited,
                                        // even when nothing is disconnected, so the reconnect step
                                        // may receive keys with empty lists.
                                        if (!gooseInputName.ContainsKey(gooseInputName_device)) gooseInputName.Add(gooseInputName_device, new List<string>());
                                        if (targetSignals != null)
                                        {
                                            for (int k = 0; k < targetSignals.Length; k++)
                                            {
                                                if (targetSignals[k] != null)
                                                {
                                                    if (targetSignals[k] is IChannel)
                                                    {
                                                        // A channel target matches when its module's type
                                                        // name equals the removed name, ignoring case. It is
                                                        // stored as "<channel type>_<module identifier>".
                                                        if (((targetSignals[k] as IChannel)).HWModule.GetTypeDescriptor().InternalTypeName.Equals(lstModModuleRemovedList[i], StringComparison.InvariantCultureIgnoreCase))
                                                        {
                                                            gooseInputName[gooseInputName_device].Add((((targetSignals[k] as IChannel)).GetTypeDescriptor().InternalTypeName) + '_' + (((targetSignals[k] as IChannel)).HWModule.ModuleIdentifier));
                                                            (gooseDA as IConnectableObject).Disconnect(targetSignals[k]);

                                                        }
                                                    }
                                                    else if (targetSignals[k] is ISignal)
                                                    {
                                                        // A signal target is matched by "<FB
                                                        // type>.<instance>". It is stored as "<FB
                                                        // type>_<instance>.<signal type>". The '_' form is how
                                                        // the target is found again after the modules are rebuilt.
                                                        if ((((targetSignals[k] as ISignal)).FBlock.GetTypeDescriptor().InternalTypeName + "." + (targetSignals[k] as ISignal).FBlock.InstanceNumber).Equals(lstModModuleRemovedList[i], StringComparison.InvariantCultureIgnoreCase))
                                                        {
                                                            gooseInputName[gooseInputName_device].Add(((targetSignals[k] as ISignal).FBlock.GetTypeDescriptor().InternalTypeName) + "_" + ((targetSignals[k] as ISignal).FBlock.InstanceNumber) + "." + (targetSignals[k] as ISignal).GetTypeDescriptor().InternalTypeName);
                                                            (gooseDA as IConnectableObject).Disconnect(targetSignals[k]);
                                                        }
                                                    }

                                                }
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
                // Removal of connections is done -> Save IED
                psd.Store(nso);


                // Writes back the assignments, minus the entries removed above, so the removed
                // names no longer claim a variant name.
                SetHwAssociatedFBCollection(nso, hwNameAssignments);

                // Captured while the function blocks still exist and reapplied through
                // SetParameters after they are recreated.
                Dictionary<string, string> availableParamSettings = GetAvailableParameterSettings(nso);

                //First Remove FBs from the appl
                bool fbRemoved = RemoveFunctionsForCompositionUpdate(nso, lstModModuleAddedList, lstModModuleRemovedList);

                // Starting them as empty typed dictionaries gives the ref arguments a value of the
                // type the casts below expect.
                object modCodesOut = new Dictionary<int, string>();
                object cutModCodes = new Dictionary<int, string>();

                Dictionary<int, string> modCodesDict = new Dictionary<int, string>();
                Dictionary<int, string> cutModCodesDict = new Dictionary<int, string>();

                Dictionary<int, string> modOfflineCodesDict = new Dictionary<int, string>();


                nso.TryGetPropertyValue("moduleOrderCodes", ref modCodesOut);
                nso.TryGetPropertyValue("cutModuleOrderCodes", ref cutModCodes);

                modCodesDict = (Dictionary<int, string>)modCodesOut;
                cutModCodesDict = (Dictionary<int, string>)cutModCodes;

                // Offline codes are read only when no uploaded codes exist, so at most one of the
                // two sources drives the comparison below.
                if (modCodesDict.Count == 0) //No CDL file have been uploaded
                {
                    object computedModCodes = new Dictionary<int, string>();
                    nso.TryGetPropertyValue("modulesOrderCodesOffline", ref computedModCodes); //Get the modulescodes that are set offline based on the firmware revision
                    modOfflineCodesDict = (Dictionary<int, string>)computedModCodes;
                }

                // Compares order codes only for kept modules that have both a previous and a
                // current position. Positions are 1-based and the code dictionaries are 0-based. A
                // module that moved from slot 3 to slot 2 compares moduleOrderCodes[2] with
                // cutModuleOrderCodes[1].
                if (cutModCodesDict.Count > 0) //Verify if the orderCode has been changed
                {
                    Dictionary<string, int> modulesPrevPosInfo = new Dictionary<string, int>();
                    if (nso.Dso.HasProperty("ModulesPrevPosInformation"))
                        modulesPrevPosInfo = (Dictionary<string, int>)nso.Dso.GetPropertyValue("ModulesPrevPosInformation");
                    string currentModCode = string.Empty;
                    string cutModCode = string.Empty;
                    List<string> moduleTypes = new List<string>();
                    int prevModPos = 0;
                    int currModPos = 0;

                    foreach (string module in moduleswithDevice)
                    {
                        if (modulesPrevPosInfo.ContainsKey(module) && modulesPosInfo.ContainsKey(module))
                        {
                            prevModPos = modulesPrevPosInfo[module] - 1;
                            currModPos = modulesPosInfo[module] - 1;

                            if (modCodesDict.Count > 0)
                            {
                                if (modCodesDict.ContainsKey(prevModPos) && cutModCodesDict.ContainsKey(currModPos))
                                {
                                    currentModCode = modCodesDict[prevModPos];
                                    cutModCode = cutModCodesDict[currModPos];

                                    // A changed order code puts the module on both the removed and
                                    // the added list, so it is deleted and recreated. The part
                                    // after the first dot is recorded as the changed type, and a
                                    // name without a dot throws into the outer catch.
                                    if (!currentModCode.Equals(cutModCode))
                                    {
                                        if (!moduleTypes.Contains(module.Split('.')[1])) moduleTypes.Add(module.Split('.')[1]);
                                        lstModModuleRemovedList.Add(module);
                                        lstModModuleAddedList.Add(module);
                                    }
                                }
                            }
                            else if (modOfflineCodesDict.Count > 0)
                            {
                                if (modOfflineCodesDict.ContainsKey(prevModPos))
                                {
                                    string offlineFwRev = modOfflineCodesDict[prevModPos];

                                    if (cutModCodesDict.ContainsKey(currModPos))
                                    {
                                        cutModCode = cutModCodesDict[currModPos];

                                        string cutFwRev = string.Empty;

                                        // Only the firmware revision taken from the order code is
                                        // compared. A module counts as changed when
                                        // GetModuleFWRevision succeeds and the offline revision
                                        // string does not contain it.
                                        if (GetModuleFWRevision(cutModCode, out cutFwRev))
                                        {
                                            //In composition the exact FW version may vary for each instance, that's why we use contains for comparison
                                            if (!offlineFwRev.Contains(cutFwRev))
                                            {
                                                if (!moduleTypes.Contains(module.Split('.')[1])) moduleTypes.Add(module.Split('.')[1]);
                                                lstModModuleRemovedList.Add(module);
                                                lstModModuleAddedList.Add(module);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Stores a copy of the changed types on the object as
                    // lstModifiedModulesDuringCUT, even when the list is empty.
                    nso.SetPropertyValue("lstModifiedModulesDuringCUT", typeof(List<string>), new List<string>(moduleTypes));
                    // moduleswithTemplate goes to CreateFunctionsForCompositionUpdate. It carries
                    // the removed names only when no order code changed, and is emptied once any
                    // change is found.
                    moduleswithTemplate.AddRange(lstModModuleRemovedList);
                    if (moduleTypes.Count > 0)
                    {
                        if (nso.Dso.HasProperty("diffInComposition")) nso.Dso.SetPropertyValue("diffInComposition", true);
                        moduleswithTemplate.RemoveRange(0, moduleswithTemplate.Count);
                    }
                }

                // remove existing HW modules from CDS variable template and COMPOSITION 
                for (int i = 0; i < lstModModuleRemovedList.Count; i++)
                {
                    for (int k = 0; k < hwarray.Length; k++)
                    {
                        if (hwarray[k].GetTypeDescriptor() != null)
                        {
                            if (lstModModuleRemovedList[i] == hwarray[k].GetTypeDescriptor().InternalTypeName)
                            {
                                RemoveHardwareModuleConnections(hwarray[k]);
                                hw.RemoveHardwareModule(hwarray[k]);
                            }
                        }
                    }
                }
                // Second removal pass with an empty added list, now covering modules scheduled by
                // the order-code comparison. The type data is then reloaded so the enums below
                // reflect the current state.
                fbRemoved = RemoveFunctionsForCompositionUpdate(nso, new List<string>(), lstModModuleRemovedList);
                (cds as IPCMConfigurationDataServer_v2).ReLoadTypeData(nso);
                typeSystem = cds.GetCDSTypeSystem(nso);
                ITypeEnumList types = typeSystem.TypeData.HwModuleTypeEnums;

                if (nso.Dso.HasProperty("ConPackRevision"))
                    currentConpackRev = Version.Parse(nso.Dso.GetPropertyValue("ConPackRevision").ToString());

                // create / add new hw modules to CDS variable template and COMPOSITION
                foreach (string item in lstModInitial.Keys)
                {
                    if (lstModInitial[item].Count > 1)
                    {
                        lstModModuleAddedList.Add(item);
                    }
                }

                // Tracks the type names already handled in this loop, so each type is created or
                // renamed once even if it appears in both lists or several times in the added
                // list.
                var HashSetlstModModuleAddedList = new HashSet<string>();

                foreach (EnumElement enumEl in types.Enums)
                {
                    // MHType carries over between iterations and may be null. Both branches check
                    // it, so an enum without a descriptor is skipped.
                    MHType = typeSystem.LookupHwModTypeDescriptor(enumEl.Value);
                    
                    if (MHType != null && lstModModuleAddedList.Contains(MHType.InternalTypeName))
                    {
                        if (HashSetlstModModuleAddedList.Contains(MHType.InternalTypeName))
                        {
                            continue;
                        }
                        HashSetlstModModuleAddedList.Add(MHType.InternalTypeName);
                        // Create hardware module of new type
                        hwMod = hw.CreateHardwareModule(MHType);

                        // Naming of new modules. Below ConPackRevision 1.2, the slot is the type
                        // value. If the IED version is at most 1.2, the slot comes from
                        // GetFbInstNo; otherwise it comes from modulesPosInfo. Names are the
                        // variant name from 1.6, GetHwVariantName from 1.8 when positions are
                        // used, and otherwise suffixed. For example, variant "V" in slot 4 at
                        // revision 1.4 becomes "V_4".
                        if (currentConpackRev >= new Version(1, 2))
                        {

                            if (conpackVersion <= new Version(1, 2))
                            {
                                hwMod.SlotIdentifier = GetFbInstNo(MHType.InternalTypeName);
                                hwMod.ModuleIdentifier = MHType.InternalTypeName;
                                if (currentConpackRev >= new Version(1, 6))
                                    hwMod.Name = MHType.VariantName;
                                else
                                    hwMod.Name = MHType.VariantName + "_" + hwMod.SlotIdentifier;
                            }
                            else
                            {
                                hwMod.SlotIdentifier = modulesPosInfo[MHType.InternalTypeName];
                                hwMod.ModuleIdentifier = MHType.InternalTypeName;
                                if (currentConpackRev >= new Version(1, 8))
                                    hwMod.Name = GetHwVariantName(nso, MHType.InternalTypeName , MHType.VariantName);
                                else
                                {
                                    if (currentConpackRev >= new Version(1, 6))
                                        hwMod.Name = MHType.VariantName;
                                    else
                                        hwMod.Name = MHType.VariantName + "_" + Convert.ToString(modulesInfo[MHType.InternalTypeName]);
                                }
                            }

                        }
                        else
                        {
                            hwMod.SlotIdentifier = MHType.Type;
                        }

                    }
                    // Kept modules are reassigned to their new position and renamed. A type
                    // already created in the branch above is skipped here, so a recreated module
                    // keeps the name it was just given.
                    if (conpackVersion >= new Version(1, 5))
                    {
                        if (MHType != null && moduleswithDevice.Contains(MHType.InternalTypeName))
                        {
                            
                            if (HashSetlstModModuleAddedList.Contains(MHType.InternalTypeName))
                            {
                                continue;
                            }
                            HashSetlstModModuleAddedList.Add(MHType.InternalTypeName);

                            foreach (IHardwareModule HDWmodule in hw.HardwareModules)
                            {
                                // Matches by descriptor reference. Only the first module with that
                                // descriptor is updated, because of the break at the end.
                                if (HDWmodule.GetTypeDescriptor() == MHType)
                                {
                                    HDWmodule.SlotIdentifier = modulesPosInfo[MHType.InternalTypeName];
                                    HDWmodule.ModuleIdentifier = MHType.InternalTypeName;
                                    if (currentConpackRev >= new Version(1, 8))
                                    {
                                        try
                                        {
                                            // These two variants always take their name from
                                            // GetHwVariantName. Other variants keep or inherit an
                                            // existing name instead.
                                            if (MHType.VariantName.Equals("SIM8F") || MHType.VariantName.Equals("SIM4F"))
                                            {
                                                HDWmodule.Name = GetHwVariantName(nso, MHType.InternalTypeName, MHType.VariantName);
                                            }
                                            else
                                            {

                                                if (lstModModuleRemovedList.Count > 0)
                                                {
                                                    // The identifier is split into a prefix and a
                                                    // logical name. The logical name loses its last
                                                    // character, so "M12" becomes "M1". If GetFbInstNo
                                                    // gives 2 for "M2" under prefix "P", the name looked
                                                    // up is "P.M3".
                                                    string preLogicalNameText = HDWmodule.ModuleIdentifier.Split(new string[] {"."}, StringSplitOptions.RemoveEmptyEntries)[0];
                                                    string logicalName = HDWmodule.ModuleIdentifier.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries)[1];
                                                    int prevModInstNo = GetFbInstNo(logicalName);
                                                    logicalName = logicalName.Substring(0, logicalName.Length - 1);
                                                    // The inherited name is used only when every removed
                                                    // name starts with the same prefix and logical base.
                                                    // Otherwise the module's name is left as it is.
                                                    if (lstModModuleRemovedList.All(x => x.StartsWith(preLogicalNameText + "." + logicalName)))
                                                     { 
                                                        prevModInstNo++;
                                                        string hwName = preLogicalNameText + "." + logicalName + prevModInstNo;
                                                        if (tempDict.ContainsKey(hwName))
                                                        {
                                                            // A module whose old slot differs from its new
                                                            // position takes the name the next instance had. One
                                                            // that stayed in place keeps its own previous name.
                                                            if (!hwModInstances[HDWmodule.ModuleIdentifier].Equals(modulesPosInfo[HDWmodule.ModuleIdentifier]))
                                                            {
                                                                HDWmodule.Name = tempDict[hwName];
                                                            }
                                                            else
                                                            {
                                                                HDWmodule.Name = tempDict[HDWmodule.ModuleIdentifier]; // This needs to be given when swapping modules of different positions 
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    HDWmodule.Name = tempDict[HDWmodule.ModuleIdentifier]; // This needs to be given when swapping modules of different positions 
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // Any failure while choosing a custom name, such as a
                                            // missing key in the lookup dictionaries, falls back
                                            // to the plain variant name and reports both an
                                            // informational and an error message.
                                            HDWmodule.Name = MHType.VariantName;
                                            new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(localizationResourceManager.GetString("customHwNameError"), Category.Information);
                                            new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("HWModule : " + HDWmodule.ModuleIdentifier + "."+ ex.Message, Category.Error);
                                        }

                                    }

                                    else if (currentConpackRev >= new Version(1, 6))
                                        HDWmodule.Name = MHType.VariantName;
                                    else
                                        HDWmodule.Name = MHType.VariantName + "_" + Convert.ToString(modulesInfo[MHType.InternalTypeName]);
                                    break;
                                }
                            }
                        }
                    }
                }

                HashSetlstModModuleAddedList.Clear();
                // Reconnects the GOOSE targets recorded before removal, now that the recreated
                // modules exist.
                AddGOOSEConnections(nso, gooseInputName);

                // Creates function blocks for the added modules. The order-code step decided
                // whether moduleswithTemplate holds the removed names or is empty.
                bool fbadded = CreateFunctionsForCompositionUpdate(nso, lstModModuleAddedList, moduleswithTemplate);


                cds = nso.Kernel.GetServiceTool("ConfigurationDataServer") as IPCMConfigurationDataServer;

                // The configuration is stored only when a removal or creation pass reported a
                // change and at least one list is non-empty. The AD documents are unloaded first.
                if ((fbRemoved || fbadded) && (lstModModuleAddedList.Count > 0 || lstModModuleRemovedList.Count > 0))
                {
                    Unload_ad_docs(nso);
                    cds.Store(nso, null);
                }
                RecordModificationTime(nso);

                // Recreate existing internal connections in case of CUT 
                try
                {
                    // Rebuilds internal connections from the logic file written before the update,
                    // using the function blocks and hardware now present. Failures here are
                    // reported and do not stop the update.
                    Dictionary<string, List<string>> tACTLinksinRCUP = new Dictionary<string, List<string>>();
                    Dictionary<string, IFunctionBlock> applFBs = new Dictionary<string, IFunctionBlock>();
                    Dictionary<string, IHardwareModule> configHWs = new Dictionary<string, IHardwareModule>();
                    if (conpackVersion >= new Version(1, 5))
                    {
                        var newIacFilePath = GetADFilePath(nso);
                        GetFBsFromApplication(application, ref applFBs, false);
                        configHWs = GetHWsFromHousing(Parent.Housing);
                        logicDetailsFilePath = GetADFilePath(nso);
                        // Same "<guid>_<device caption>.xml" path as the snapshot, so the links
                        // written earlier are read back.
                        logicDetailsFilePath = Path.Combine(
                           Path.GetDirectoryName(logicDetailsFilePath)
                           , nso.GuidValue.ToString() + "_" + GetParentNso(nso, DataStructureObjectType.Device).Caption + ".xml");

                        if (File.Exists(logicDetailsFilePath))
                        {
                            // Checking if tACT has any links i.e it has links with devices
                            List<string> actLogicNames = new List<string>();

                            try
                            {
                                // The parameter is replaced by the object's type name. If that
                                // fails, the error is reported and the passed value is kept.
                                housingName = nso.PCMObjectType.Name;
                            }
                            catch(Exception ex) {
                                new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(string.Format("UpdateHWModules : {0}", ex.Message), Category.Error);
                            }

                            actLogicNames = GetDeviceBlockNamesFromtACTPrivate(logicDetailsFilePath);


                            // Links are rebuilt only when the file names device blocks, meaning
                            // the tACT logic had links to modules.
                            if (actLogicNames != null && actLogicNames.Count > 0)
                            {
                                tACTLinksinRCUP = GetACTLinksFromtACTPrivate(nso, logicDetailsFilePath, new List<string>());
                                bool addTactLinktoHW = CreateConnectionsWithTACT(nso, tACTLinksinRCUP, applFBs, configHWs, new List<string>());
                            } 
                        }
                    }
                }
                catch (Exception ex) {
                    new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("Creating internal connections failed " + ex.Message ,Category.Error);
                }

                RemoveUnusedGlueLogicsInCUT(nso);

                // Same condition as the store above, so the settings captured before removal are
                // reapplied only when function blocks actually changed.
                if ((fbRemoved || fbadded) && (lstModModuleAddedList.Count > 0 || lstModModuleRemovedList.Count > 0))
                {
                    SetParameters(nso, availableParamSettings);
                }

              
                Unload_ad_docs(nso);

            }
            catch (Exception exp)
            {
                new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("Updating hardware modules failed! " + exp.Message, Category.Error);
                // The caller receives only the localized message. The original exception text is
                // in the error reported just before.
                throw new Exception(localizationResourceManager.GetString("hwModuleCreateFailed"));
            }
            // Reached only on success; every failure inside the try is rethrown above.
            return Parent;
        }
    }
}
