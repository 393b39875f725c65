using System;
using System.Windows.Forms;

namespace DRAVEVIO.FI.ConfigurationWizardTiger
{
    /// <summary>Runs an action on a control's UI thread (the wizard's near-copy of RIO's ControlUtils).</summary>
    public static class ControlUtils
    {
        /// <summary>Runs the action on the control's thread, waiting for it when wait is set (to read a value back); a disposed control is skipped.</summary>
        public static void SafeInvoke(Control control, Action action, bool wait)
        {
            if (control == null || control.IsDisposed) return;
            if (!control.InvokeRequired) action();
            else if (wait) control.Invoke(action);
            else control.BeginInvoke(action);
        }
    }
}
