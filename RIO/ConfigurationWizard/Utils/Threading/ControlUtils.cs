using System;
using System.Windows.Forms;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard.Utils.Threading
{
    /// <summary>Runs an action on a control's UI thread from a worker thread.</summary>
    public static class ControlUtils
    {
        /// <summary>Runs the action on the control's thread (waiting for it unless async is set); a disposed control is skipped.</summary>
        public static void SafeInvoke(Control control, Action action, bool async)
        {
            if (control == null || control.IsDisposed) return;
            if (!control.InvokeRequired) action();
            else if (async) control.BeginInvoke(action);
            else control.Invoke(action);
        }
    }
}
