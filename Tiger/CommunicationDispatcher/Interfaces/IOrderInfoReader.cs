using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Interfaces;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Interfaces
{
    /// <summary>
    /// Reads the order information of the connected IED.
    /// </summary>
    public interface IOrderInfoReader
    {
        /// <summary>
        /// The IED's order information; null when it can't be read or is not valid.
        /// </summary>
        IOrderInfo Read(IPCMNavigatorStructureObject nso, string password);
    }
}
