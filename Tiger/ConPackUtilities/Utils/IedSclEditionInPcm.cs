using System;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils
{
    /// <summary>
    /// Keeps the project's (PCM) SCL edition of an IED for the time the IED is written: the edition in force when the
    /// object is created is restored when it is disposed.
    /// </summary>
    public class IedSclEditionInPcm : IDisposable
    {
        private readonly IPCMNavigatorStructureObject _iedNso;
        private readonly SclEdition.Scl61850Editions _edition;

        public IedSclEditionInPcm(IPCMNavigatorStructureObject iedNso)
        {
            _iedNso = iedNso;
            _edition = iedNso.GetSclEdition(SclEdition.Of.PCM);
        }

        public void Dispose()
        {
            if (_edition != SclEdition.Scl61850Editions.Unknown)
                _iedNso.SetSclEdition(_edition, SclEdition.Of.PCM);
        }
    }
}
