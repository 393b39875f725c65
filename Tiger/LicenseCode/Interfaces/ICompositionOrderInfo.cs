using System.Collections.Generic;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.CompositionCode.Model;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Interfaces
{
    /// <summary>
    /// Order information given as a composition code: main code and the option chosen per slot.
    /// </summary>
    public interface ICompositionOrderInfo : IOrderInfo
    {
        List<Option> Options { get; }
    }
}
