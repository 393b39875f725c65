/*
 * Replaces changed hardware cards of an IED with compatible card types, carries their channel
 * connections and parameter values over to the new modules, and recreates cards and system
 * functions that depend on slot migrations. ReArrangeHardwares first collects the module types
 * allowed by functionBlockNames and the slot position of each. It then pairs each changed card
 * with a compatible type and a matching housing slot, and hands those pairs to
 * MapHardwareConfiguration, which rewires channels, moves parameters and stores the data server.
 * After a successful mapping, compatible cards that were not retained are deleted and rebuilt from
 * their saved connections, and the system functions they lack are created.
 * DeleteHwModulesToRecreate is a separate step that removes cards a migration drops. Throughout, a
 * SlotMigration with a null To means a card is removed and a null From means a card is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackGenUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.CDS;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.CDS.Hardware;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.CmtFiles.Version3.CMTValidator.Utils.Validate;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Order;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions.CDS;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.Resources;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.Tools.ACTInterfaces;
using DRAVEVIO.PCM.Tools.HWModuleMappingInterface;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.LUT;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.Utility
{
    /// <summary>
    /// The two instance methods, ReArrangeHardwares and MapHardwareConfiguration, need an object.
    /// Every other method is static and works only on its arguments.
    /// </summary>
    internal class PcmMappingService
    {
        /// <summary>
        /// The two try blocks are independent. If building the candidate list fails, the pairing
        /// block still runs with whatever candidates were collected before the failure. A failure
        /// in either block constructs a PCMToolMessage and the method returns normally, so callers
        /// get no exception.
        /// </summary>
        internal void ReArrangeHardwares(IPCMNavigatorStructureObject nso, IPCMConfigurationDataServer cds, IIED ied, IList<string> functionBlockNames, IList<string> oldHwsToReplace, IList<HWConnectionConfiguration> changedHwModules, IDictionary<Guid, IHardwareModuleType> changedHwModuleTypes, Dictionary<string, SlotMigration> slotMigrations)
        {
            // These are the candidate module types that pass IsHwAvailable, in the order of the
            // type system's enum.
            var compatibleHwModules = new List<IHardwareModuleType>();
            // Maps a candidate's InternalTypeName to its slot position, which is 0 when no slot
            // descriptor matches. Add throws on a repeated name, and that ends the candidate loop
            // early.
            var compatibleHwModulesForSlots = new Dictionary<string, int>();
            // Holds the changed cards that are compatible with some candidate but are not
            // retained. They are deleted and recreated after the mapping succeeds.
            var newHwModulesNotCompRetained = new List<HWConnectionConfiguration>();

            // The 'as' cast yields null if the converted array is not of this element type. The
            // later loops over the slot descriptions then throw inside the try blocks.
            var hardwareSlotDescriptions =ied.Housing.GetTypeDescriptor().ValidHousingConfigurations.ToArray(typeof(ISlotConfigurationDescriptor)) as ISlotConfigurationDescriptor[];

            try
            {
                var cdsInterface = cds.GetCDSTypeSystem(nso);
                var hwModTypeEnums = cdsInterface.TypeData.HwModuleTypeEnums;

                foreach (EnumElement hwModuleType in hwModTypeEnums.Enums)
                {
                    var hwType = cdsInterface.LookupHwModTypeDescriptor(hwModuleType.Id);
                    // This rejects null descriptors and types whose function type allows fewer
                    // than one instance, as well as types whose name is not listed.
                    if (IsHwAvailable(functionBlockNames, hwType))
                    {
                        compatibleHwModules.Add(hwType);
                        // GetSlotIdentifier needs a dot in the type name. A name without one
                        // throws here and ends the first try block.
                        var slotIdFromArea = GetSlotIdentifier(hwType.InternalTypeName, hardwareSlotDescriptions);
                        compatibleHwModulesForSlots.Add(hwType.InternalTypeName, slotIdFromArea);
                    }
                }
            }
            catch
            {
                new PCMToolMessage("Hardware configuration retaining failed ", Category.ShowInMessageBox);
            }

            try
            {
                // Maps each old module to the target slot descriptor and new type it will be
                // replaced by. Only cards that found both a compatible type and a slot with a
                // matching Position get an entry.
                var hardwareModuleInfo = new Dictionary<IHardwareModule, KeyValuePair<ISlotConfigurationDescriptor, IHardwareModuleType>>();
                // Maps the same old modules to their own type, taken from changedHwModuleTypes.
                // MapHardwareConfiguration needs it to ask the dispatcher for channel and
                // parameter mappings.
                var oldHardwareModuleTypes = new Dictionary<IHardwareModule, IHardwareModuleType>();
                
                // Builds a fresh module for every changed card, keyed by TypeId. MigrateChannels
                // later reads the channel type ids of the old card from these copies. Changed
                // cards with the same TypeId share one copy.
                var changedHwModulesCopy = CopyHwConnectionConfigurations(nso, ied, changedHwModules, changedHwModuleTypes);

                // Compatibility table from old slot type to the new slot types it may become.
                // IsCompatible looks up both levels.
                var currentCompatibleHwModules = PCMMappingDispatcher.GetCompatibleHwModules(nso);

                var newHwModules = new List<IHardwareModuleType>();
                // This initializer, chosen by order code kind and platform version, creates plain
                // new modules for types that replace nothing.
                var hwInitializer = InstanceInitializerFactory.GetInstanceInitializer(nso.OrderCodeKind(), VersionInfo.GetPlatformVersion(nso));
                foreach (var hwModuleConfig in changedHwModules)
                {
                    foreach (var newHardwareModule in compatibleHwModules)
                    {
                        // The ContainsKey guard pairs each changed card at most once: the first
                        // candidate whose slot matches wins. If no slot matches, the card stays
                        // unpaired and later candidates can still claim it.
                        if (!hardwareModuleInfo.ContainsKey(hwModuleConfig.HWModule) && IsCompatible(hwModuleConfig, newHardwareModule, currentCompatibleHwModules))
                        {
                            // The slot position, for example 3, is compared with each descriptor's
                            // Position. The first descriptor with Position 3 becomes the target
                            // slot.
                            var slot = compatibleHwModulesForSlots[newHardwareModule.InternalTypeName];
                            
                            foreach (var hwSlot in hardwareSlotDescriptions)
                            {
                                if (slot.Equals(hwSlot.Position))
                                {
                                    var newHwModuleDetails = new KeyValuePair<ISlotConfigurationDescriptor, IHardwareModuleType>(hwSlot, newHardwareModule);
                                    // The indexer throws KeyNotFoundException when the card's
                                    // TypeId is missing from changedHwModuleTypes. The outer catch
                                    // then ends the whole rearrangement.
                                    var hwModuleType = changedHwModuleTypes[hwModuleConfig.TypeId];   
                                    oldHardwareModuleTypes.Add(hwModuleConfig.HWModule, hwModuleType);
                                    hardwareModuleInfo.Add(hwModuleConfig.HWModule, newHwModuleDetails);
                                    break;
                                }
                            }
                            // This runs for every compatible candidate, even when no slot matched.
                            // A card is marked for recreation unless the candidate type is listed
                            // in oldHwsToReplace or is the source of a swap.
                            if (!newHwModulesNotCompRetained.Contains(hwModuleConfig) && !oldHwsToReplace.Contains(newHardwareModule.InternalTypeName) && !IsCardToBeSwapped(slotMigrations, newHardwareModule.TypeObjectId))
                            {
                                newHwModulesNotCompRetained.Add(hwModuleConfig);
                            }
                        }
                        else if (!newHwModules.Contains(newHardwareModule) && !IsCardToBeMigrated(slotMigrations, newHardwareModule.TypeObjectId))
                        {
                            newHwModules.Add(newHardwareModule);
                        }
                    }
                }

                // Plain creation happens only while some changed card is still unpaired. Example:
                // with two changed cards, one paired to type A, and newHwModules holding {A, B},
                // only B is created, because A is already a pairing target.
                if (changedHwModules.Any(hwConf => !hardwareModuleInfo.ContainsKey(hwConf.HWModule)))
                {
                    foreach (IHardwareModuleType newHwModule in newHwModules.Where(hwType => !hardwareModuleInfo.Values.Any(info => info.Value.Equals(hwType))))
                    {
                        hwInitializer.CreateHWModule(ied.Housing, newHwModule);
                    }
                }

                // MapHardwareConfiguration returns false after its own rollback. Throwing here
                // skips the recreation steps and ends in the catch below.
                if (!MapHardwareConfiguration(nso, oldHardwareModuleTypes, changedHwModulesCopy, hardwareModuleInfo))
                {
                    throw  new Exception();
                }

                // These two calls run only after the mapping succeeded, both on the same list of
                // compatible but not retained cards.
                RecreateChangedHwModules(nso, cds, ied, newHwModulesNotCompRetained);
                RecreateChangedHwModulesRelatedFunctions(nso, ied, slotMigrations, newHwModulesNotCompRetained);

            }
            catch
            {
                new PCMToolMessage("Hardware configuration retaining failed", Category.ShowInMessageBox);
            }
        }

        /// <summary>
        /// Every given module is deleted before any replacement is created. Each replacement is
        /// then built from the type descriptor of the saved TypeId, and Restore applies the saved
        /// configuration to it. An empty input returns at once.
        /// </summary>
        internal static void RecreateChangedHwModules(IPCMNavigatorStructureObject nso, IPCMConfigurationDataServer cds, IIED ied, IEnumerable<HWConnectionConfiguration> hwConfs)
        {
            // Reuses the array when one was passed, so the sequence is not enumerated twice.
            var hwConfigurations = hwConfs as HWConnectionConfiguration[] ?? hwConfs.ToArray();
            if (!hwConfigurations.Any())
            {
                return;
            }

            var hwConfigurationList = hwConfigurations.ToList();
            hwConfigurationList.ForEach(hwConf => HWModule.Delete(hwConf.HWModule));

            var cdsInterface = cds.GetCDSTypeSystem(nso);
            foreach (var hwConf in hwConfigurationList)
            {
                var hwType = cdsInterface.LookupHwModTypeDescriptor(hwConf.TypeId);
                var hwModule = HardwareModule.Create(nso, ied.Housing, hwType);
                hwConf.Restore(hwModule);
            }
        }

        /// <summary>
        /// Builds a lookup of the IED's existing function blocks by type name. Only functions that
        /// the migrations require and that are not already present are created.
        /// </summary>
        internal static void RecreateChangedHwModulesRelatedFunctions(IPCMNavigatorStructureObject iedNso, IIED ied, Dictionary<string, SlotMigration> slotMigrations, IEnumerable<HWConnectionConfiguration> hwModules)
        {
            var functionBlocks = ied.GetFunctionsBlocksInCds().ToLookup(f => f.GetTypeDescriptor().InternalTypeName);
            var functionsToCreate = GetHwModuleRelatedFunctionsToCreate(functionBlocks, hwModules, slotMigrations);
            CreateSystemFunctions(iedNso, ied, functionsToCreate);
        }

        /// <summary>
        /// For every card in the housing, a card whose type a migration removes is deleted along
        /// with its obsolete functions, and its type name is returned. Otherwise, if the card is
        /// not the source of a swap, its type name is removed from the caller's functionBlockNames
        /// list in place. An exception is only logged, and the names gathered so far are still
        /// returned.
        /// </summary>
        internal static List<string> DeleteHwModulesToRecreate(IIED ied, IList<string> functionBlockNames, Dictionary<string, SlotMigration> slotMigrations)
        {
            var deletedHwModules = new List<string>();
            var functions = ied.GetFunctionsBlocksInCds();
            // The blocks are materialized once, because DeleteHwRelatedFunctions walks them again
            // for every deleted card.
            var functionBlocks = functions as IFunctionBlock[] ?? functions.ToArray();

            try
            {
                foreach (IHardwareModule hwModule in ied.Housing.HardwareModules)
                {
                    var hwTypeName = hwModule.GetTypeDescriptor().InternalTypeName;
                    var hwTypeId = hwModule.GetTypeDescriptor().TypeObjectId;
                    if (IsCardToBeDeleted(slotMigrations, hwTypeId))
                    {
                        HWModule.Delete(hwModule);
                        deletedHwModules.Add(hwTypeName);
                        DeleteHwRelatedFunctions(functionBlocks, hwTypeId, slotMigrations);
                    }
                    else if (!IsCardToBeSwapped(slotMigrations, hwTypeId))
                    {
                        functionBlockNames.Remove(hwTypeName);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Debug(string.Format("Failed to delete old hardware modules to get recreated. {0}", e.Message));
            }
            return deletedHwModules;
        }

        /// <summary>
        /// Each copy is a new module created in the housing from the type in changedHwModuleTypes,
        /// so a missing TypeId key throws. The copy takes the first configuration's name and the
        /// same source and target connection collections. MapHardwareConfiguration takes the copies
        /// out of the housing again.
        /// </summary>
        private static IDictionary<Guid, HWConnectionConfiguration> CopyHwConnectionConfigurations(IPCMNavigatorStructureObject nso, IIED ied,
                                                                                                           IEnumerable<HWConnectionConfiguration> changedHwModules,
                                                                                                           IDictionary<Guid, IHardwareModuleType> changedHwModuleTypes)
        {
            var hwInitializer = InstanceInitializerFactory.GetInstanceInitializer(nso.OrderCodeKind(), VersionInfo.GetPlatformVersion(nso));
            return
                changedHwModules.GroupBy(hwConfiguration => hwConfiguration.TypeId).Select(group => group.First()).Select(hwConfiguration => new { hwConfiguration, type = changedHwModuleTypes[hwConfiguration.TypeId] }).Select(
                    c => new HWConnectionConfiguration
                    {
                        TypeId = c.hwConfiguration.TypeId,
                        HWModuleName = c.hwConfiguration.HWModuleName,
                        HWModule = hwInitializer.CreateHWModule(ied.Housing, c.type),
                        SourceConnections = c.hwConfiguration.SourceConnections,
                        TargetConnections = c.hwConfiguration.TargetConnections
                    }).ToDictionary(hw => hw.TypeId);
        }

        /// <summary>
        /// A type is available when its full internal name is listed, or when the part after the
        /// first dot is listed. The cut position is found in InternalTypeName itself.
        /// For example, "IO.X" is cut to "X".
        /// </summary>
        private static bool IsHwAvailable(IEnumerable<string> functionList, IHardwareModuleType hwt)
        {
            if (!IsValidHwModuleType(hwt))
            {
                return false;
            }

            var functions = functionList as string[] ?? functionList.ToArray();
            // When the name has no dot, IndexOf returns -1 and the cut starts at 0. The full name
            // is then simply checked twice.
            return functions.Contains(hwt.InternalTypeName) ||
                   functions.Contains(hwt.InternalTypeName.Substring(hwt.InternalTypeName.IndexOf(".", StringComparison.InvariantCulture) + 1));
        }

        /// <summary>
        /// A type counts as valid only when it exists and its function type allows at least one
        /// instance. A MaxNumberOfInstances of 0 excludes it.
        /// </summary>
        private static bool IsValidHwModuleType(IHardwareModuleType hwt)
        {
            if (hwt==null)
            {
                return false;
            }
            return (hwt.FunctionType.MaxNumberOfInstances >= 1);
        }

        /// <summary>
        /// Both sides are turned into SlotType keys from name and id, so the table lookup depends
        /// on how SlotType compares these two fields. The IO channel counts must also be equal.
        /// Example: an old card with 8 IO channels and a new type with 8 channel descriptors
        /// passes; with 16 descriptors it fails.
        /// </summary>
        private static bool IsCompatible(HWConnectionConfiguration currentSlot, IHardwareModuleType newSlot,
                                                Dictionary<SlotType, Dictionary<SlotType, bool>> compatibleHwModules)
        {
            var oldHardwareModule = new SlotType
            {
                Name = currentSlot.HWModuleName,
                Id = currentSlot.TypeId
            };

            var newHardwareModule = new SlotType
            {
                Name = newSlot.InternalTypeName,
                Id = newSlot.TypeObjectId
            };
            
            return compatibleHwModules.ContainsKey(oldHardwareModule) && compatibleHwModules[oldHardwareModule].ContainsKey(newHardwareModule) &&
                   currentSlot.HWModule.GetChannels(Direction.IO).Length.Equals(newSlot.ChannelTypeDescriptors.Length);
        }

        private static int GetSlotIdentifier(string hardwareTypeName, ISlotConfigurationDescriptor[] slotDescriptions)
        {
            // The second dot-separated segment of the type name is used. A name without a dot
            // throws IndexOutOfRangeException.
            var slotPosition = hardwareTypeName.Split('.')[1];
            var prefix = SclUtil.GetLNPrefix(slotPosition);
            // The first character of the prefix is dropped. Example: a prefix "X3" gives "Slot 3".
            // An empty prefix throws in Substring.
            var slotName = string.Format("Slot {0}", prefix.Substring(1, prefix.Length-1));

            var slotIdentity = slotDescriptions.FirstOrDefault(slotConfDesc => slotConfDesc.Name.Equals(slotName));
            // The descriptor is found by exact name, and its Position is returned. When no slot
            // has that name, 0 is returned.
            return slotIdentity?.Position ?? 0;
        }

        /// <summary>
        /// The result can hold the same name several times when several modules need it.
        /// CreateSystemFunctions only tests membership, so each function type is still created at
        /// most once per call.
        /// </summary>
        private static List<string> GetHwModuleRelatedFunctionsToCreate(ILookup<string, IFunctionBlock> functionBlocks, 
                                                                               IEnumerable<HWConnectionConfiguration> hwModules, 
                                                                               Dictionary<string, SlotMigration> slotMigrations)
        {
            var functionsToCreate = new List<string>();
            foreach (var hwModule in hwModules)
            {
                var hwRelatedFunctions = GetMissingHwRelatedFunctions(hwModule.TypeId, slotMigrations);
                // Functions already present as blocks in the IED, matched by type name, are
                // skipped.
                functionsToCreate.AddRange(hwRelatedFunctions.Keys.Where(missing => !functionBlocks.Contains(missing)).ToList());
            }
            return functionsToCreate;
        }
        
        /// <summary>
        /// The loop walks the type system's function types rather than the requested names. A
        /// requested name with no matching system function type is ignored. The IED must have at
        /// least one application, because Applications[0] is read whenever the list is not empty.
        /// </summary>
        private static void CreateSystemFunctions(IPCMNavigatorStructureObject nso, IIED ied, List<string> systemFuncToCreateList)
        {
            if (systemFuncToCreateList.Count < 1) return;
            var cdsInterface = nso.GetCDS().GetCDSTypeSystem(nso);

            var application = ied.Applications[0];
            
            foreach (EnumElement fType in cdsInterface.TypeData.FunctionTypeEnums.Enums)
            {
                var funcType = cdsInterface.LookupFBTypeDescriptor(fType.Id);
                // Only requested types that are marked as system functions are created.
                if (!systemFuncToCreateList.Contains(funcType.InternalTypeName) || !funcType.IsSystemFunction)
                {
                    continue;
                }
                if (funcType.Name.StartsWith("CMT_"))
                {
                    continue;
                }
                // Types without creation rules are skipped, because the cycle time and instance
                // number both come from the first rule.
                if (funcType.GetCreationRules().Length == 0)
                {
                    continue;
                }
                // A block joins an existing task with the same cycle time as the first rule.
                // Otherwise a new task with that cycle time is created.
                var task =
                    application.Tasks.FirstOrDefault(
                        task1 => task1.CycleTimeMs.Equals(funcType.GetCreationRules()[0].CycleTimeMs));
                if (task == null)
                {
                    task = application.CreateTask("Tiger task");
                    task.CycleTimeMs = funcType.GetCreationRules()[0].CycleTimeMs;
                }
                // The block goes into the first POU that is not glue. If the task has none, a
                // normal POU is created.
                var pou = task.POUs.FirstOrDefault(pou1 => !pou1.IsGlue()) ?? task.CreateNormalPOU();
                var function = pou.CreateFunctionBlock(funcType);
                // The instance number is taken from the first PID instance of the first rule, and
                // an empty instance list throws here. The execution order is always 2.
                function.InstanceNumber = funcType.GetCreationRules()[0].GetPIDInstanceList()[0].InstanceNumber;
                function.ExecutionOrder = 2;
                ConnectToWorkSheet(task.Application, (IConnectableObject)function, string.Empty);
            }
        }

        private static void ConnectToWorkSheet(IApplication app, IConnectableObject fb, string wrkSheetName)
        {
            // An empty name selects the first default worksheet. Any other name needs an exact
            // invariant-culture match. Indexing [0] throws ArgumentOutOfRangeException when
            // nothing matches.
            var worksheet = string.IsNullOrEmpty(wrkSheetName)
                                ? app.Worksheets.Where(wrkSht => wrkSht.IsDefault).ToList()[0]
                                : app.Worksheets.Where(wrkSht => wrkSht.Name.Equals(wrkSheetName, StringComparison.InvariantCulture)).ToList()[0];
            ((IConnectableObject)worksheet).Connect(fb);
        }
        
        /// <summary>
        /// Deletes every block whose type name is among the obsolete functions of the removed card.
        /// A block with no type descriptor is deleted regardless of the card.
        /// </summary>
        private static void DeleteHwRelatedFunctions(IEnumerable<IFunctionBlock> functionBlocks, Guid hwModuleId, 
                                                     Dictionary<string, SlotMigration> slotMigrations)
        {
            var functionsToDelete = GetObsoleteFunctions(hwModuleId, slotMigrations);

            foreach (var function in functionBlocks)
            {
                var typeDescriptor = function.GetTypeDescriptor();
                if (typeDescriptor != null)
                {
                    var functionTypeName = typeDescriptor.InternalTypeName;
                    if (functionsToDelete.ContainsKey(functionTypeName))
                    {
                        function.Delete();
                    }
                }
                else
                {
                    function.Delete();
                }
            }
        }

        /// <summary>
        /// For a migration that adds a card of this id (From is null), finds another migration
        /// whose source card has the same type. It returns the functions the added card brings that
        /// this source lacks. Any other migration with a null From throws when its From is read.
        /// A function named twice is kept once.
        /// </summary>
        private static IDictionary<string, bool> GetMissingHwRelatedFunctions(Guid functionId, Dictionary<string, SlotMigration> slotMigrations)
        {
            // The dictionary values are always true; callers only use the keys.
            return (from migration in slotMigrations
                    let card = migration.Key
                    let fromSlot = migration.Value.From
                    let toSlot = migration.Value.To
                    where fromSlot == null && toSlot.SlotType.Id.Equals(functionId)
                    from m in slotMigrations
                    where m.Key != card
                    let id = m.Value.From.SlotType.Id
                    where id.Equals(toSlot.SlotType.Id)
                    from function in toSlot.HwRelatedFunctions
                    where !m.Value.From.HwRelatedFunctions.Contains(function)
                    select function)
                .Distinct()
                .ToDictionary(function => function, function => true);
        }

        /// <summary>
        /// This mirrors GetMissingHwRelatedFunctions for a removal (To is null) of this id. It
        /// looks for other migrations whose target type equals the removed source type, and returns
        /// the removed card's functions that such a target lacks. Reading To of another migration
        /// whose To is null throws. Without Distinct, a function produced twice, for example when
        /// two targets of that type both lack it, makes ToDictionary throw ArgumentException.
        /// </summary>
        private static IDictionary<string, bool> GetObsoleteFunctions(Guid functionId, Dictionary<string, SlotMigration> slotMigrations)
        {
            return (from migration in slotMigrations
                    let card = migration.Key
                    let fromSlot = migration.Value.From
                    let toSlot = migration.Value.To
                    where toSlot == null && fromSlot.SlotType.Id.Equals(functionId)
                    from m in slotMigrations
                    where m.Key != card
                    let id = m.Value.To.SlotType.Id
                    where id.Equals(fromSlot.SlotType.Id)
                    from function in fromSlot.HwRelatedFunctions
                    where !m.Value.To.HwRelatedFunctions.Contains(function)
                    select function)
                .ToDictionary(function => function, function => true);
        }

        /// <summary>
        /// Returns true when any migration with both From and To set has this id as its source or
        /// as its target. Additions and removals are not considered.
        /// </summary>
        private static bool IsCardToBeMigrated(Dictionary<string, SlotMigration> slotMigrations, Guid hwModuleId)
        {
            var bothToAndFromAreOfSameType = slotMigrations.Where(card => card.Value.To != null && card.Value.From != null && card.Value.From.SlotType.Id.Equals(hwModuleId));
            var toAndFromIsNotCompatible = slotMigrations.Where(card => card.Value.From != null && card.Value.To != null && card.Value.To.SlotType.Id.Equals(hwModuleId));

            return bothToAndFromAreOfSameType.Any() || toAndFromIsNotCompatible.Any();
        }

        /// <summary>
        /// Returns true when this id is the source of a migration and some migration, possibly the
        /// same one, targets a SlotType equal to that source. That means a card that keeps its type
        /// counts as swapped.
        /// </summary>
        private static bool IsCardToBeSwapped(Dictionary<string, SlotMigration> slotMigrations, Guid hwModuleId)
        {
            var swappedHwModules = from card1 in slotMigrations
                where card1.Value.From != null && card1.Value.From.SlotType.Id.Equals(hwModuleId)
                let fromSlot = card1.Value.From.SlotType
                from card2 in slotMigrations
                where card2.Value.To != null && card2.Value.To.SlotType.Equals(fromSlot)
                select card1;
            
            return swappedHwModules.Any();
        }

        private static bool IsCardToBeDeleted(Dictionary<string, SlotMigration> slotMigrations, Guid hwModuleId)
        {
            // Returns true when a removal migration (To is null) has this id as its source. A
            // migration with both From and To null throws when From is read.
            return (from slot in slotMigrations.Select(card => card.Value) where slot.To == null select slot.From.SlotType.Id).Any(hwModuleId.Equals);
        }

        /// <summary>
        /// Map hardware configuration for replaced hardware with new hardware and create corresponding physical channels.
        /// </summary>
        /// <param name="iedNso">NSO of the IED</param>
        private bool MapHardwareConfiguration(IPCMNavigatorStructureObject iedNso,
                                                     Dictionary
                                                         <IHardwareModule, IHardwareModuleType>
                                                         oldHardwareModuleTypes,
                                                     IDictionary<Guid, HWConnectionConfiguration>
                                                         changedHwModulesCopy,
                                                     Dictionary
                                                         <IHardwareModule,
                                                             KeyValuePair
                                                                 <ISlotConfigurationDescriptor,
                                                                     IHardwareModuleType>>
                                                         hardwareModuleInfo)
        {
            // Both services are fetched by name and cast with 'as', so a missing service gives
            // null.
            var cds = iedNso.Kernel.GetServiceTool("ConfigurationDataServer") as IPCMConfigurationDataServer;
            var pds = iedNso.Kernel.GetServiceTool("ParameterDataServer") as IParameterDataServer;

            var mappingService = iedNso.PCMObjectType as IPCMMappingDispatcherBroker;
            var mappingDispatcher = mappingService.GetMappingDispatcher(iedNso);

            var rootIed = cds.GetRootIEDObject(iedNso);
            // Both lists start with every pair and shrink as each pair is processed, so the
            // rollback below only touches work that was not done. hwModulesToRecreate holds
            // KeyValuePair structs, which compare by slot descriptor and type.
            var hwModulesToRemove = new List<IHardwareModule>();
            var hwModulesToRecreate = new List<KeyValuePair<ISlotConfigurationDescriptor, IHardwareModuleType>>();
            try
            {
                var isActRunning = false;
                // This call rethrows when no graphical editor can be obtained. Because that
                // happens before the lists are filled, the rollback then only removes the
                // temporary copies, and the method returns false with no card migrated.
                var graphicalConfigEditor = GetActGraphicalConfigurationEditor(iedNso, out isActRunning);

                var hardwareModuleParameterMapping =
                    new Dictionary<IHardwareModule, Dictionary<Guid, object>>();

                hwModulesToRemove.AddRange(hardwareModuleInfo.Keys);
                hwModulesToRecreate.AddRange(hardwareModuleInfo.Values);

                foreach (var hwModule in hardwareModuleInfo.Keys)
                {
                    var newHwModuleDetails = hardwareModuleInfo[hwModule];
                    // The new module is created before the mapping is queried. The old module is
                    // still in the housing at that point, so its channels and parameters can still
                    // be read.
                    var newHwModule = CreateNewHwModule(rootIed, newHwModuleDetails);

                    if (hwModulesToRecreate.Contains(hardwareModuleInfo[hwModule]))
                    {
                        hwModulesToRecreate.Remove(hardwareModuleInfo[hwModule]);
                    }
                    
                    // Maps old channel type ids to new channel type ids for this pair of types.
                    var channelMapping = mappingDispatcher.GetChannelMapping(iedNso,
                                                                             oldHardwareModuleTypes[hwModule],
                                                                             newHwModuleDetails.Value);

                    MigrateChannels(graphicalConfigEditor, hwModule, newHwModule, channelMapping,
                                         oldHardwareModuleTypes, changedHwModulesCopy, isActRunning);

                    var parameterMapping = mappingDispatcher.GetParameterMapping(iedNso,
                                                                             oldHardwareModuleTypes[hwModule],
                                                                             newHwModuleDetails.Value);
                    // Values are only captured here and are written after the store. The old
                    // module's parameters must be read before the module is removed below.
                    GetParameterValuesToMigrate(iedNso, pds, hwModule, newHwModule, parameterMapping, ref hardwareModuleParameterMapping);

                    // The old module leaves the housing only after its connections have been moved
                    // and its parameter values read.
                    rootIed.Housing.RemoveHardwareModule(hwModule);

                    if (hwModulesToRemove.Contains(hwModule))
                    {
                        hwModulesToRemove.Remove(hwModule);
                    }

                    // A message is built only when at least one channel or parameter mapping
                    // existed for this pair.
                    if (channelMapping.Count != 0 || parameterMapping.Count != 0)
                    {
                        new PCMToolMessage($"{Dyn_WizardUITexts.ChannelsAndParametersOf} {hwModule.ModuleIdentifier} {Dyn_WizardUITexts.MappedTo} {newHwModule.ModuleIdentifier}", Category.ShowInMessageBox);
                    }   
                }

                // The graphical layout is stored only when the tool was already running. Otherwise
                // the editor came from the tool descriptor and nothing is stored here.
                if (graphicalConfigEditor != null & isActRunning)
                {
                    graphicalConfigEditor.StoreGraphicalConfiguration();
                }

                // The temporary copies from CopyHwConnectionConfigurations were needed only by
                // MigrateChannels and are removed before storing.
                foreach (var hwConfiguration in changedHwModulesCopy.Values)
                {
                    rootIed.Housing.RemoveHardwareModule(hwConfiguration.HWModule);
                }

                // The data server is stored, stamped with local time, only when it reports changes
                // for this IED. A null tool is passed to Store.
                if (cds.HasDataChanged(iedNso))
                {
                    rootIed.LastModification = DateTime.Now;
                    cds.Store(iedNso, (IPCMTool)null);
                }

                // The parameter values captured for each new module are written into that module's
                // parameters.
                MigrateParameterValues(iedNso, pds, hardwareModuleParameterMapping);

                return true;
            }
            catch (Exception e)
            {
                Log.Debug(iedNso, e, "Failed to migrate the hardware configuration.");
                // Rollback removes the old cards not yet processed and creates new modules for the
                // mappings not yet processed. The temporary copies are taken out of the housing as
                // on success.
                foreach (var hwModuleToBeRemove in hwModulesToRemove)
                {
                    rootIed.Housing.RemoveHardwareModule(hwModuleToBeRemove);
                }
                
                foreach (var hwModuleToBeCreated in hwModulesToRecreate)
                {
                    CreateNewHwModule(rootIed, hwModuleToBeCreated);
                }

                foreach (var hwConfiguration in changedHwModulesCopy.Values)
                {
                    rootIed.Housing.RemoveHardwareModule(hwConfiguration.HWModule);
                }
                return false;
            }
        }

        private IACTGraphicalConfigurationEditor GetActGraphicalConfigurationEditor(IPCMNavigatorStructureObject iedNso, out bool isActRunning)
        {
            IACTGraphicalConfigurationEditor graphicalConfigEditor;
            try
            {
                // The tool descriptor is looked up under the first name, then under the second. It
                // serves when the tool is not running.
                var actMainTool = iedNso.Kernel.GetToolDescriptorInstance("ACTMain") as IACTGConfigurationEditorBrocker ??
                                  iedNso.Kernel.GetToolDescriptorInstance("ACTGraphicalLayoutReadWrite") as IACTGConfigurationEditorBrocker;

                // A running tool of the first name takes precedence. When one is found,
                // isActRunning is true and edits go to the live editor.
                var actGraphicalConfigEditor = iedNso.Kernel.GetRunningTools(iedNso).Where(
                    tool => tool.Name == "ACTMain").Select(
                        tool => tool as IACTGConfigurationEditorBrocker).FirstOrDefault();

                if (actMainTool != null && actGraphicalConfigEditor == null)
                {
                    graphicalConfigEditor = actMainTool.GetGraphicalConfigurationEditor(iedNso);
                }
                else if (actGraphicalConfigEditor != null)
                {
                    graphicalConfigEditor = actGraphicalConfigEditor.GetGraphicalConfigurationEditor(iedNso);
                }
                else
                {
                    // With neither a running tool nor a descriptor, this throws. The catch logs it
                    // and rethrows, so callers get the exception.
                    throw new Exception();
                }
                isActRunning = actGraphicalConfigEditor != null;
            }
            catch (Exception e)
            {
                Log.Debug(iedNso, e, "IACTGraphicalConfigurationEditor not started.");
                throw;
            }
            return graphicalConfigEditor;
        }

        private static IHardwareModule CreateNewHwModule(IIED rootIed, KeyValuePair<ISlotConfigurationDescriptor, IHardwareModuleType> newHwModuleDetails)
        {
            var newHwModule = rootIed.Housing.CreateHardwareModule(newHwModuleDetails.Value);
            
            // The slot descriptor's InternalTypeName must be an integer string, otherwise
            // int.Parse throws FormatException.
            newHwModule.SlotIdentifier = int.Parse(newHwModuleDetails.Key.InternalTypeName); 
            // Example: a slot named differently from variant V, with slot id 4, gives the name
            // "V_4". When the slot name equals the variant name, the slot name is kept.
            // ModuleIdentifier is the type Name followed by " 4".
            if (newHwModuleDetails.Key.Name == newHwModuleDetails.Value.VariantName)
            {
                newHwModule.Name = newHwModuleDetails.Key.Name;
            }
            else
            {
                newHwModule.Name = newHwModuleDetails.Value.VariantName + "_" + newHwModule.SlotIdentifier;
            }

            newHwModule.ModuleIdentifier = newHwModuleDetails.Value.Name + " " + newHwModule.SlotIdentifier;

            return newHwModule;
        }

        private static void MigrateChannels(IACTGraphicalConfigurationEditor graphicalConfigEditor, IHardwareModule oldhwModule, IHardwareModule newHwModule,
                                                   Dictionary<Guid, Guid> channelMapping,
                                                   Dictionary<IHardwareModule, IHardwareModuleType> oldHardwareModuleTypes,
                                                   IDictionary<Guid, HWConnectionConfiguration> changedHwModulesCopy,
                                                   bool isActRunning)
        {
            // The connections are taken from the real old card. Its channel type ids come from the
            // temporary copy of its type, matched by channel name.
            var oldHardwareChannels = oldhwModule.GetChannels(Direction.IO);

            // ToDictionary throws when the copy has two channels with the same name. The lookup at
            // the next step throws when an old channel's name is missing from the copy.
            var oldChannels = changedHwModulesCopy[oldHardwareModuleTypes[oldhwModule].TypeObjectId].HWModule.GetChannels(Direction.IO)
                                 .ToDictionary(ch => ch.Name);

            // Maps each new channel type id to the old channel whose connections it inherits. When
            // several old channels map to one new id, the first one wins.
            var mappingChannels = new Dictionary<Guid, IChannel>();

            if (oldHardwareChannels != null)
            {
                foreach (var hwChannel in oldHardwareChannels)
                {
                    var typeObjectIdOldChannel = oldChannels[hwChannel.Name].GetTypeDescriptor().TypeObjectId;

                    if (channelMapping.ContainsKey(typeObjectIdOldChannel))
                    {
                        if (!mappingChannels.ContainsKey(channelMapping[typeObjectIdOldChannel]))
                        {
                            mappingChannels.Add(channelMapping[typeObjectIdOldChannel], hwChannel);
                        }
                    }
                }
            }

            var newHardwareChannels = newHwModule.GetChannels(Direction.IO);

            if (newHardwareChannels != null)
            {
                foreach (var hwChannel in newHardwareChannels)
                {
                    IChannel channel = null;
                    var typeObjectIdNewChannel = hwChannel.GetTypeDescriptor().TypeObjectId;

                    // New channels with no mapped old channel are left unconnected and keep their
                    // own name.
                    if (mappingChannels.ContainsKey(typeObjectIdNewChannel))
                    {
                        channel = mappingChannels[typeObjectIdNewChannel];
                    }

                    if (channel != null)
                    {
                        // Every source and every target connection is moved: first disconnected
                        // from the old channel, then connected to the new one. The new channel
                        // then takes the old channel's name.
                        var fromObjects = ((IConnectableObject) channel).GetSourceObjects();
                        if (fromObjects != null)
                        {
                            foreach (var fromObject in fromObjects)
                            {
                                fromObject.Disconnect(((IConnectableObject)channel));
                                fromObject.Connect((IConnectableObject)hwChannel);
                            }
                        }

                        var toObjects = ((IConnectableObject) channel).GetTargetObjects();
                        if (toObjects != null)
                        {
                            foreach (var toObject in toObjects)
                            {
                                ((IConnectableObject)channel).Disconnect(toObject);
                                ((IConnectableObject)hwChannel).Connect(toObject);
                            }
                        }
                        ((ICDSObject) hwChannel).Name = ((ICDSObject) channel).Name;
                        if (graphicalConfigEditor != null)
                        {
                            // The editor moves the channel's graphical allocation, told whether
                            // the tool is running.
                            graphicalConfigEditor.ReAllocateChannel(channel, hwChannel, isActRunning);
                        }
                    }
                }
            }
        }

        private static void GetParameterValuesToMigrate(IPCMNavigatorStructureObject iedNso,
                                                               IParameterDataServer pads, IHardwareModule oldhwModule, IHardwareModule newHwModule,
                                                               Dictionary<Guid, Guid> parameterMapping, ref Dictionary<IHardwareModule, Dictionary<Guid, object>> hwModuleParameterMapping)
        {
            var parameterValues = new Dictionary<Guid, object>();

            // The parameter object is found in the navigator's parameter structure by the module's
            // CDS ObjectId.
            var id = ((ICDSObject)oldhwModule).ObjectId;
            var obj = iedNso.Kernel.Navigator.GetStructure(DataStructureType.Parameter).GetObject(id);

            var oldParameters = pads.GetParameters(obj);
            if (oldParameters != null)
            {
                foreach (var parameter in oldParameters)
                {
                    var typeData = parameter.TypeData as IParameterTypeData_v14;
                    if (typeData != null)
                    {
                        var typeId = typeData.TypeId;

                        // Only parameters with version 14 type data and a mapped type id are kept,
                        // keyed by the new type id. The first value for a new id wins.
                        if(parameterMapping.ContainsKey(typeId))
                        {
                            if(!parameterValues.ContainsKey(parameterMapping[typeId]))
                            {
                                parameterValues.Add(parameterMapping[typeId],parameter.GetValue());
                            }
                        }
                    }
                }
            }

            // An entry is added even when it is empty. Add would throw if the same new module were
            // passed twice.
            hwModuleParameterMapping.Add(newHwModule, parameterValues);
        }

        /// <summary>
        /// Each stored value is written to the new module's parameter whose type id matches. Values
        /// whose type id is not found on the new module are dropped.
        /// </summary>
        private static void MigrateParameterValues(IPCMNavigatorStructureObject iedNso, IParameterDataServer pads, Dictionary<IHardwareModule, Dictionary<Guid, object>> hwModuleParameterMapping)
        {
            foreach (var hwModule in hwModuleParameterMapping.Keys)
            {
                var parameterValues = hwModuleParameterMapping[hwModule];
                
                var id = ((ICDSObject)hwModule).ObjectId;
                var obj = iedNso.Kernel.Navigator.GetStructure(DataStructureType.Parameter).GetObject(id);

                var newParameters = pads.GetParameters(obj);

                if (newParameters != null)
                {
                    foreach (var parameter in newParameters)
                    {
                        var typeData = parameter.TypeData as IParameterTypeData_v14;
                        if (typeData != null)
                        {
                            var typeId = typeData.TypeId;

                            if (parameterValues.ContainsKey(typeId))
                            {
                                parameter.SetValue(parameterValues[typeId]);
                            }
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            Nso = null;
        }

        private IPCMNavigatorStructureObject Nso { get; set; }
    }
}
