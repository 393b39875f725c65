using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Interfaces
{
    /// <summary>
    /// Implemented by the IED object type: keeps the application data version chosen for an IED.
    /// </summary>
    public interface IApplicationDataVersionBroker
    {
        void SetApplicationDataVersion(IPCMNavigatorStructureObject iedNso, string version);
    }
}
