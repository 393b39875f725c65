/*
 * Wraps one ProgressBar that Initialize attaches to a parent with range 0 to 100 and step 1;
 * MakeStep advances it by StepSize.
 */
using System.Windows.Forms;
namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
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
			pBar.PerformStep();
		}

		public void Dispose()
		{
			// Only drops the reference; afterwards every other member throws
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
				pBar.Value = value;
			}
		}

		public int StepSize
		{
			get
			{
				return pBar.Step;
			}
			set
			{
				pBar.Step = value;
			}
		}

	}
}
