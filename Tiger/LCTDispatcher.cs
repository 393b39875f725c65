using DRAVEVIO.PCM.Tools.LCT;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger
{
    /// <summary>
    /// The Tiger LCT dispatcher LCTDispatcherBroker hands out; the package declares no more of it
    /// than that it is one.
    /// </summary>
    internal class LCTDispatcher : ILCTDispatcher
    {
    }
}
