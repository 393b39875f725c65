// The host's making of an IED, in one place for every PCMHost command (and the tests that build the host's project).
using System.Globalization;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.PCMInterfaces;

namespace PCMHost
{
    public static class HostSetup
    {
        /// <summary>
        /// Makes the object an IED of the package's object type as the host makes every IED: the type assigned, the IED
        /// at the package's version (ConPackRevision, the type descriptor's CurrentVersion), the host's user management
        /// and localizer tools (en-US) in its kernel.
        /// </summary>
        public static T HostIed<T>(this NavigatorStructureObject ied, T type) where T : IPCMObjectType
        {
            ied.AssignObjectType(type);
            ied.Dso.SetPropertyValue("ConPackRevision", (type as DRAVEVIO.PCM.ObjectTypes.FI.Tiger.IPropertyDescriptorBroker)?.GetDescriptor().CurrentVersion
                ?? ((DRAVEVIO.PCM.ObjectTypes.RIO.PropertyDefinitions.IPropertyDescriptorBroker)type).GetDescriptor().CurrentVersion);
            ied.Kernel.AddToolDescriptorInstance("UMS", new UserManagement { Culture = CultureInfo.GetCultureInfo("en-US") });
            ied.Kernel.AddToolDescriptorInstance("Localizer", new Localizer { Culture = CultureInfo.GetCultureInfo("en-US") });
            return type;
        }
    }
}
