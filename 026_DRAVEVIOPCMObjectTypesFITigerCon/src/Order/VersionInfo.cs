using System;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Order
{
    public interface IVersionInfo
    {
        Version PlatformVersion { get; }
    }

    /// <summary>
    /// Versions named by an order code: its version letters (see ConPackUtilities.GetOrderCodeVersion)
    /// mapped to the IED platform version (OrderCodeVersionInfo.GetPlatformIEDVersion, 0.0 when unmapped).
    /// </summary>
    public class VersionInfo : IVersionInfo
    {
        public Version PlatformVersion { get; private set; }

        public static IVersionInfo GetForOrderDetails(IPCMNavigatorStructureObject nso, string orderCode)
        {
            string letters = orderCode != null && orderCode.Length == ConPackUtilities.ORDER_CODE_LENGTH ? orderCode.Substring(ConPackUtilities.VER_INFO_LOC, 2) : string.Empty;
            bool isAnsi = ((IPropertyDescriptorBroker)nso.PCMObjectType).GetDescriptor().IsAnsi();
            return new VersionInfo { PlatformVersion = OrderCodeVersionInfo.GetPlatformIEDVersion(letters, isAnsi) };
        }

        /// <summary>
        /// The versions named by the two version letters of an order code (its last two characters).
        /// </summary>
        public static IVersionInfo Get(IPCMNavigatorStructureObject nso, string versionLetters)
        {
            bool isAnsi = ((IPropertyDescriptorBroker)nso.PCMObjectType).GetDescriptor().IsAnsi();
            return new VersionInfo { PlatformVersion = OrderCodeVersionInfo.GetPlatformIEDVersion(versionLetters, isAnsi) };
        }

        /// <summary>
        /// Like Get; false and null when the letters map to no platform version.
        /// </summary>
        public static bool TryGet(IPCMNavigatorStructureObject nso, string versionLetters, out IVersionInfo versionInfo)
        {
            versionInfo = Get(nso, versionLetters);
            if (versionInfo.PlatformVersion == new Version(0, 0))
                versionInfo = null;
            return versionInfo != null;
        }
    }

    /// <summary>
    /// The order version letters set for the IED before its order code is known (kept on the IED object).
    /// </summary>
    public static class PreDefinedOrderVersion
    {
        private const string PropertyName = "PreDefinedOrderVersion";

        public static string Get(IPCMNavigatorStructureObject nso)
        {
            return nso.Dso.HasProperty(PropertyName) ? Convert.ToString(nso.Dso.GetPropertyValue(PropertyName)) : string.Empty;
        }

        public static void Set(IPCMNavigatorStructureObject nso, string orderVersion)
        {
            nso.Dso.SetPropertyValue(PropertyName, orderVersion);
        }
    }
}
