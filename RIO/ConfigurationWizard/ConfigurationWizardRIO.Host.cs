namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard
{
    public partial class ConfigurationWizardRIO
    {
        /// <summary>The host program's product id (e.g. "COM600"), which the finish messages depend on.</summary>
        private string progProID { get { return nso.Kernel.ProductID ?? string.Empty; } }

        /// <summary>Whether the order code read from the IED was validated (set by the Generate handler).</summary>
        private bool orderCodeValidated;

        /// <summary>Runs the action on the wizard's UI thread and waits for it.</summary>
        private void RunInUiThread(System.Action action)
        {
            if (InvokeRequired) Invoke(action); else action();
        }
    }
}
