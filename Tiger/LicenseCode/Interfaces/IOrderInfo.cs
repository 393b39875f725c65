using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackGenUtilities.Order;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Utility;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Interfaces
{
    /// <summary>
    /// Order information a configuration is generated from.
    /// </summary>
    public interface IOrderInfo
    {
        string OrderDetails { get; }

        /// <summary>Whether the details are an order code or a configuration (composition) code.</summary>
        OrderType InfoType { get; }

        /// <summary>The versions of the order.</summary>
        VersionInfo VersionInfo { get; }
    }
}
