// Stands in for the LicenseCode library's configuration side (order info of an order code, the configuration
// handler that creates an IED's configuration from it). The library is not in the code base; it builds on the
// package's own interfaces, so this folder compiles into the Tiger assembly. Its licence check stays in force:
// the configuration of an order code is created only after LicenseValidator accepts the code, which it never does.
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackGenUtilities.Order;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Order;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Model;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode
{
    public class LicenseCodeFactory
    {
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

        private class ConfigurationHandler : IConfiguration
        {
            public ConfigResult CreateComplete(IIEDProperties iedProperties)
            {
                var result = new ConfigResult { ConfigInfomation = new ConfigInformation { ConfType = iedProperties.ConfTypeSelected } };
                if (LicenseValidator.IsValid(iedProperties as IIEDProperty, iedProperties.OrderInfo.OrderDetails))
                    throw new System.NotSupportedException("The LicenseCode library's configuration data is not in the code base.");
                // Refused order code: no configuration (Result false, no files).
                new PCMToolMessage("LicenseCode: no valid licence for order code " + iedProperties.OrderInfo.OrderDetails + ".", Category.Error);
                return result;
            }
        }
    }

    public class ConfigResult
    {
        public bool Result { get; set; }
        public string ConfTypeFilePath { get; set; } = string.Empty;
        public string LayoutFilePath { get; set; } = string.Empty;
        public IEnumerable<string> AdditionalSLDFiles { get; set; } = Enumerable.Empty<string>();
        public ConfigInformation ConfigInfomation { get; set; }
    }

    public class ConfigInformation
    {
        public string ModulesFilePath { get; set; } = string.Empty;
        /// <summary>The configuration type the configuration was created as.</summary>
        public string ConfType { get; set; }
    }
}

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Interfaces
{
    public interface IConfiguration
    {
        ConfigResult CreateComplete(IIEDProperties iedProperties);
    }
}

