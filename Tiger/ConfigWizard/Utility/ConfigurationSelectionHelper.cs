/*
 * Decides whether the configuration selection page can be shown for an IED and order code: never
 * for SAB600 objects or descriptors without the page; otherwise yes from platform version 6.1.
 */
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Order;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.Utility
{

    internal class ConfigurationSelectionHelper
    {
        const string Series620 = "620";

        public static bool IsConfigurationSelectionPagePossible(IPCMNavigatorStructureObject iedNso, string orderCode)
        {
            if (iedNso.IsSAB600())
                return false;

            IPropertyDescriptor descriptor = ((IPropertyDescriptorBroker)iedNso.PCMObjectType).GetDescriptor();

            if (!descriptor.IsConfigselecPage())
                return false;

            var version = VersionInfo.GetForOrderDetails(iedNso, orderCode).PlatformVersion;

            if (version >= new System.Version(6, 1))
                return true;

            // Older platforms qualify only here: for example, a non-ANSI type ending in "620" on
            // platform 5.2 returns true, but on 4.9 it returns false.
            if (descriptor.IedTypeName.EndsWith(Series620) && !descriptor.IsAnsi() && version >= new System.Version(5, 0))
                return true;

            return false;
        }
    }
}
