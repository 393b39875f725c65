using System.Windows.Forms;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard
{
    /// <summary>Hands out the progress window of a wizard operation.</summary>
    public static class CommonTimedProgressDialog
    {
        public static ProgressBarController GetProgressBarInstance(Form owner)
        {
            return new ProgressBarController(true);
        }
    }
}
