using System.Collections.Generic;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackGenUtilities.Order;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.CompositionCode.Model;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Utility;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.CompositionCode
{
    /// <summary>
    /// A composition code: order details "&lt;main code&gt;+&lt;options code&gt;", the option chosen per slot
    /// and the versions of the IED type.
    /// </summary>
    public class CompositionOrderInfo : ICompositionOrderInfo
    {
        public string OrderDetails { get; set; }

        public VersionInfo VersionInfo { get; set; }

        /// <summary>A composition code is a configuration order.</summary>
        public OrderType InfoType { get { return OrderType.Configuration; } }

        public List<Option> Options { get; set; } = new List<Option>();
    }
}
