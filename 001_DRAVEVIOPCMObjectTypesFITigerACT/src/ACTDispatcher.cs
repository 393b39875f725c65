using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ACT
{
    /// <summary>
    /// ACT dispatcher of one Tiger device (base of ACTDispatcher_V2), after the RIO ACTDispatcher;
    /// only the members ACTDispatcher_V2 uses.
    /// </summary>
    public class ACTDispatcher
    {
        protected IPCMNavigatorStructureObject IEDNso = null;

        public ACTDispatcher(IPCMNavigatorStructureObject nso)
        {
            IEDNso = nso;
        }
    }
}
