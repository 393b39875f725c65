using System;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Security
{
    /// <summary>
    /// Scope of an operation on an IED: when it ends, its span is written to the IED's log.
    /// </summary>
    public class GeneralLog : IDisposable
    {
        private readonly DateTime started = DateTime.Now;

        public IPCMNavigatorStructureObject IedNso { get; set; }

        public void Dispose()
        {
            if (IedNso != null)
                Log.Debug(IedNso, "Operation on {0} from {1:T} to {2:T}.", IedNso.Caption, started, DateTime.Now);
        }
    }
}
