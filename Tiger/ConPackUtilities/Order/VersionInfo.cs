using System;
using System.Linq;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Order
{
    public interface IVersionInfo
    {
        Version PlatformVersion { get; }

        string ConnPackDataVersion { get; }
    }

    /// <summary>
    /// Versions named by an order code: its version letters (see ConPackUtilities.GetOrderCodeVersion)
    /// mapped to the IED platform version (OrderCodeVersionInfo.GetPlatformIEDVersion, 0.0 when unmapped).
    /// </summary>
    public class VersionInfo : IVersionInfo
    {
        public Version PlatformVersion { get; private set; }

        /// <summary>
        /// The package data version (folder of the description files) of the version letters; null when unknown.
        /// </summary>
        public string ConnPackDataVersion { get; private set; }

        public static IVersionInfo GetForOrderDetails(IPCMNavigatorStructureObject nso, string orderCode)
        {
            string letters = orderCode != null && orderCode.Length == ConPackUtilities.ORDER_CODE_LENGTH ? orderCode.Substring(ConPackUtilities.VER_INFO_LOC, 2) : string.Empty;
            bool isAnsi = ((IPropertyDescriptorBroker)nso.PCMObjectType).GetDescriptor().IsAnsi();
            return new VersionInfo { PlatformVersion = OrderCodeVersionInfo.GetPlatformIEDVersion(letters, isAnsi), ConnPackDataVersion = DataVersion(nso, letters) };
        }

        /// <summary>
        /// The versions of an order code for an IED type: the revision of the descriptor whose order code version
        /// is the code's version letters gives the package data version ("XE" is the two-character form of "E", as in
        /// OrderCodeVersionInfo's table).
        /// </summary>
        public static IVersionInfo GetForOrderDetails(IPropertyDescriptor descriptor, string orderCode)
        {
            string letters = orderCode != null && orderCode.Length == ConPackUtilities.ORDER_CODE_LENGTH ? orderCode.Substring(ConPackUtilities.VER_INFO_LOC, 2) : string.Empty;
            object revision = Enum.GetValues(descriptor.GetRevisionEnum()).Cast<object>().FirstOrDefault(r => letters == descriptor.GetOrderCodeVersion(r) || letters == "X" + descriptor.GetOrderCodeVersion(r));
            return new VersionInfo { PlatformVersion = OrderCodeVersionInfo.GetPlatformIEDVersion(letters, descriptor.IsAnsi()), ConnPackDataVersion = revision != null ? descriptor.GetConnPackVersion(revision) : null };
        }

        /// <summary>
        /// The versions of the IED's own order code (its OrderCode property).
        /// </summary>
        public static IVersionInfo Get(IPCMNavigatorStructureObject nso)
        {
            return Get(nso, ConPackUtilities.GetOrderCodeVersion(nso));
        }

        /// <summary>
        /// The product version of the IED's order code version letters; empty when unknown.
        /// </summary>
        public static string GetProductVersion(IPCMNavigatorStructureObject nso)
        {
            OrderCodeVersionInfo info = ConPackUtilities.GetOrderCodeVersionInfo(nso);
            return info != null ? info.Product_Version : string.Empty;
        }

        private static string DataVersion(IPCMNavigatorStructureObject nso, string letters)
        {
            OrderCodeVersionInfo info = ConPackUtilities.GetOrderCodeVersionInfo(nso, letters);
            return info != null ? info.ConPack_Version : null;
        }

        /// <summary>
        /// The versions named by the two version letters of an order code (its last two characters).
        /// </summary>
        public static IVersionInfo Get(IPCMNavigatorStructureObject nso, string versionLetters)
        {
            bool isAnsi = ((IPropertyDescriptorBroker)nso.PCMObjectType).GetDescriptor().IsAnsi();
            return new VersionInfo { PlatformVersion = OrderCodeVersionInfo.GetPlatformIEDVersion(versionLetters, isAnsi), ConnPackDataVersion = DataVersion(nso, versionLetters) };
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
