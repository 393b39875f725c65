using System;
using System.Collections.Generic;
using System.Resources;
using System.Text;
using System.Timers;
using System.Windows.Forms;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.Tools.ACTInterfaces;
using DRAVEVIO.PCM.Utility;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;


namespace DRAVEVIO.PCM.ObjectTypes.RIO.ACT
{
	/// <summary>
	/// Adds the v4 interface on top of the v2 dispatcher. Forcing is still unsupported: the forcing
	/// members throw NotSupportedException or return false.
	/// </summary>
	public class ACTDispatcherV4 : ACTDispatcher_V2, IPCMACTDispatcher_v4
    {
        public ACTDispatcherV4(IPCMNavigatorStructureObject nso) : base(nso)
        {
        }

        #region IPCMACTDispatcher_v4 members

        /// <summary>
        /// Gets flag to indicate if the dispatcher version
        /// supports easygoose function block
        /// </summary>
        public bool IsEasyGOOOSESupported
        {
            // Always true for this dispatcher; it does not depend on the device.
            get { return true; }
        }

		/// <summary>
		/// BeginForcingTransaction forcing transaction
		/// for versions 4.0 onwards
		/// </summary>
		/// <param name="nso"></param>
		/// <returns></returns>
		public bool BeginForcingTransaction(IPCMNavigatorStructureObject nso)
		{
			throw new NotSupportedException(resourceManager.GetString("NoRIO600Support"));
		}

		/// <summary>
		/// EndForcingTransaction forcing transaction
		/// for versions 4.0 onwards
		/// </summary>
		/// <param name="nso"></param>
		/// <returns>true on success, false on failure</returns>
		public bool EndForcingTransaction(IPCMNavigatorStructureObject nso)
		{
			throw new NotSupportedException(resourceManager.GetString("NoRIO600Support"));
		}

		public bool ForceOff(IPCMNavigatorStructureObject nso, List<IACTSignal> signals)
		{
			throw new NotSupportedException(resourceManager.GetString("NoRIO600Support"));
		}

		public bool ForceValue(IPCMNavigatorStructureObject nso, List<IACTSignal> signals)
		{
			throw new NotSupportedException(resourceManager.GetString("NoRIO600Support"));
		}

		/// <summary>
		/// Returns false so callers can avoid the forcing members, which all throw.
		/// </summary>
		public bool IsForcingSupported(IPCMNavigatorStructureObject nso)
		{
			return false;
		}

		#endregion

	}
}
