using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Tools.ACTInterfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ACT;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ACT
{
    public class ACTDispatcher_V2 : ACTDispatcher, IPCMACTDispatcher_v2
    {
        public ACTDispatcher_V2(IPCMNavigatorStructureObject nso) :base(nso) { }

        /// <summary>
        /// Explicit interface implementation, so this property is reachable only through an
        /// IPCMACTDispatcher_v2 reference, not through ACTDispatcher_V2 itself.
        /// </summary>
        bool IPCMACTDispatcher_v2.IsCompositeFunctionblockSupported
        {
            get
            {
                //CFB is not supported for Fault Infeeder and Arc Infeeder, but FI's IED Sytem Function Block is running already DmpACTFIM_V11.5, 
                //which supports CFB. Current ACT way can not handle IED system function block, so add CFB supported type directly in dispatcher.
                return DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.IsCFBSupported(IEDNso);
            }
        }
    }
}
