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
    }
}
