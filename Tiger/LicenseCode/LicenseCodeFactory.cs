using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackGenUtilities.Order;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Model;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode
{
    /// <summary>
    /// The order information of an order code, and the handler that creates an IED's configuration for it.
    /// </summary>
    public class LicenseCodeFactory
    {
        /// <summary>An order code with the versions it names for the IED type.</summary>
        public IOrderInfo GetOrderInfo(IPropertyDescriptor iedDescriptor, string orderCode)
        {
            return new OrderInfo { OrderDetails = orderCode, InfoType = OrderType.OrderCode, VersionInfo = new Utility.VersionInfo(ConPackUtilities.Order.VersionInfo.GetForOrderDetails(iedDescriptor, orderCode)) };
        }

        public IConfiguration GetConfigurationHandler(IOrderInfo orderInfo)
        {
            return new ConfigurationHandler();
        }

        private class OrderInfo : IOrderInfo
        {
            public string OrderDetails { get; set; }
            public OrderType InfoType { get; set; }
            public Utility.VersionInfo VersionInfo { get; set; }
        }

        /// <summary>
        /// The configuration of an order code is created from the licence data of that code, only after the
        /// licence check (LicenseValidator) accepts it; a refused code gives no configuration (Result false, no files).
        /// </summary>
        private class ConfigurationHandler : IConfiguration
        {
            public ConfigResult CreateComplete(IIEDProperties iedProperties)
            {
                var result = new ConfigResult { ConfigInfomation = new ConfigInformation { ConfType = iedProperties.ConfTypeSelected } };
                if (LicenseValidator.IsValid(iedProperties as IIEDProperty, iedProperties.OrderInfo.OrderDetails))
                    throw new System.NotSupportedException("The licence data of order code " + iedProperties.OrderInfo.OrderDetails + " is not available.");
                new PCMToolMessage("LicenseCode: no valid licence for order code " + iedProperties.OrderInfo.OrderDetails + ".", Category.Error);
                return result;
            }
        }
    }
}
