/*
 * Adds one capability query to the base dispatcher, exposed only through an explicit interface
 * member: whether the node given at construction supports composite function blocks, as decided by
 * ConPackUtilitiesRIO.
 */
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Tools.ACTInterfaces;

using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ACT
{
    public class ACTDispatcher_V2 : ACTDispatcher, IPCMACTDispatcher_v2
    {
        public ACTDispatcher_V2(IPCMNavigatorStructureObject nso) : base(nso)
        {}

        #region IPCMACTDispatcher_v2 Members
        bool IPCMACTDispatcher_v2.IsCompositeFunctionblockSupported
        {
            get
            {
                return ConPackUtilitiesRIO.IsCFBSupported(IEDNso);
            }
        }
        #endregion
    }
}
