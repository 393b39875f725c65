/*
 * Used as a configured object. The caller sets IEDNso and CompositionCode, builds the properties
 * with GetIedProperties and passes them with the node to UpdateConfiguration. That method reads
 * the option categories for those properties, walks the composition options in order and edits the
 * IED's housing in the configuration data server, with a single Store at the end.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackGenUtilities.Progress;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.CompositionCode;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Interfaces;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.Utility
{
    /// <summary>
    /// Brings the IED's configuration in line with its composition code: each chosen option that puts
    /// a hardware module type in its slot gets a module of that type there. A module of another type
    /// in the slot is replaced, its channel wiring kept (HWConnectionConfiguration); then the
    /// configuration data is stored.
    /// </summary>
    internal class ApplicationUpdate
    {
        public IPCMNavigatorStructureObject IEDNso { get; set; }

        public SynchronizationContext UIThreadContext { get; set; }

        public ProgressBarController ProgressController { get; set; }

        public CompositionOrderInfo CompositionCode { get; set; }

        /// <summary>
        /// The IED's properties the composition code data is read for.
        /// </summary>
        public IIEDProperties GetIedProperties()
        {
            // IEDNso must be set and its PCMObjectType must implement IPropertyDescriptorBroker,
            // otherwise the cast throws. OrderInfo carries the composition code set on this
            // object.
            return new IEDProperties
            {
                IEDDescriptor = ((IPropertyDescriptorBroker)IEDNso.PCMObjectType).GetDescriptor(),
                ConnPackRootDirectory = IEDNso.ConnPackRootDirectory(),
                Language = ConPackUtilities.ConPackUtilities.GetLanguage(IEDNso),
                OrderInfo = CompositionCode
            };
        }

        public void UpdateConfiguration(IPCMNavigatorStructureObject iedNso, IIEDProperties iedProperties, bool isOnline, UserControl associatedUserControl)
        {
            var cds = iedNso.Kernel.GetServiceTool("ConfigurationDataServer") as IPCMConfigurationDataServer;
            var ied = cds.GetRootIEDObject(iedNso);
            var typeSystem = cds.GetCDSTypeSystem(iedNso);
            var categories = CompositionOptionsHandler.FetchOptionCodeOptions(iedProperties);

            foreach (var option in CompositionCode.Options)
            {
                // Options are matched to categories by slot text. An option is skipped when no
                // category has its slot, when its code is empty, or when the category maps no
                // module type to that code. For example, code "B" found in slot "3"'s map
                // proceeds, while code "Z" absent from the map does not.
                var category = categories.FirstOrDefault(c => c.Slot == option.Slot);
                string typeName;
                if (category == null || string.IsNullOrEmpty(option.Code) || !category.HWModules.TryGetValue(option.Code, out typeName))
                {
                    continue;
                }

                // A slot that is not an integer makes int.Parse throw, which ends the whole update
                // before Store.
                int slot = int.Parse(option.Slot);
                var oldModule = ied.Housing.HardwareModules.FirstOrDefault(m => m.SlotIdentifier == slot);
                // A module already of the wanted type is left untouched, so running again with the
                // same code changes nothing.
                if (oldModule != null && oldModule.GetTypeDescriptor().InternalTypeName == typeName)
                {
                    continue;
                }

                var newType = typeSystem.LookupHwModTypeDescriptor(typeName);
                HWConnectionConfiguration wiring = null;
                if (oldModule != null)
                {
                    // The wiring is copied first, while the old module still has its connections.
                    // Its channels are then disconnected in every direction before the module
                    // leaves the housing.
                    wiring = HWConnectionConfiguration.Copy(oldModule);
                    foreach (var channel in oldModule.GetChannels(Direction.Any))
                    {
                        channel.DisconnectAll();
                    }
                    ied.Housing.RemoveHardwareModule(oldModule);
                }

                // An empty slot also gets a new module, but with no wiring to restore.
                var newModule = ied.Housing.CreateHardwareModule(newType);
                newModule.SlotIdentifier = slot;
                if (wiring != null)
                {
                    wiring.Restore(newModule);
                }
                Log.Information(iedNso, "Slot {0}: {1} ({2}).", option.Slot, typeName, isOnline ? "online" : "offline");
            }

            // Store runs once after all options, even when every option was skipped.
            cds.Store(iedNso);
        }
    }
}
