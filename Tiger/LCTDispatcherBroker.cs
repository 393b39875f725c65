/*
 * Hands out an ILCTDispatcher by building a fresh LCTDispatcher on each call, so no dispatcher is
 * cached or shared between callers.
 */
using Microsoft.Win32;

using DRAVEVIO.PCM.Tools.LCT;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger
{
    internal class LCTDispatcherBroker : ILCTDispatcherBroker
    {
        #region ILCTDispatcherBroker Members

        public ILCTDispatcher GetLCTDispatcher()
        {
            ILCTDispatcher dispatcher = new LCTDispatcher();
            return dispatcher;
        }

        #endregion
    }
}
