/*
 * Wraps a WinForms ProgressBar that is created with the helper and shown only after Initialize
 * attaches it to a parent and sets a 0–100 range with step 1. Stepping, Value and StepSize then
 * act directly on that bar.
 */
using System.Windows.Forms;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    public class ProgressBarHelper
    {
        private ProgressBar pBar = new ProgressBar();

        public void Initialize(Control parent)
        {
            parent.Controls.Add(pBar);
            pBar.Visible = true;
            pBar.Minimum = 0;
            pBar.Maximum = 100;
            pBar.Value = 0;
            pBar.Step = 1;
            pBar.Show();
        }

        public void MakeStep()
        {
            // PerformStep adds Step to Value and stops at Maximum, so with the defaults, 100 calls
            // fill the bar.
            pBar.PerformStep();
        }

        public void Dispose()
        {
            // Only the reference is dropped, so any later member call throws
            // NullReferenceException.
            pBar = null;
        }

        public int Value
        {
            get
            {
                return pBar.Value;
            }
            set
            {
                // A value outside Minimum–Maximum (0–100 after Initialize) makes ProgressBar throw
                // ArgumentOutOfRangeException.
                pBar.Value = value;
            }
        }

        public int StepSize
        {
            get { return pBar.Step; }
            set { pBar.Step = value; }
        }

    }
}
