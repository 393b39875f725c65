/*
 * A fixed-size dialog with no control box that shows a caption, a header line, a status message
 * and a progress bar at fixed pixel positions. A caller sets all four values at once through
 * UpdateDisplay and can read the header, message and bar value back through the properties.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.FI.ConfigurationWizardTiger
{
	/// <summary>
	/// Window of ProgressDialog: caption, header, status message and the completion bar.
	/// </summary>
	public class ProgressDialogUI : Form
	{
		private readonly Label lblHeader = new Label { Location = new Point(12, 12), Size = new Size(360, 20) };
		private readonly Label lblMessage = new Label { Location = new Point(12, 36), Size = new Size(360, 20) };
		private readonly ProgressBar progressBar = new ProgressBar { Location = new Point(12, 62), Size = new Size(360, 20) };

		public ProgressDialogUI()
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(384, 94);
			Controls.AddRange(new Control[] { lblHeader, lblMessage, progressBar });
		}

		public void UpdateDisplay(string caption, string header, string message, int mainCompletionPercentage)
		{
			Text = caption;
			lblHeader.Text = header;
			lblMessage.Text = message;
			// The percentage is clamped into the bar's range, so out-of-range values never reach
			// ProgressBar.Value, which would throw. With the default range of 0 to 100, 130 shows
			// as 100 and -5 shows as 0.
			progressBar.Value = System.Math.Max(progressBar.Minimum, System.Math.Min(progressBar.Maximum, mainCompletionPercentage));
		}

		public string Header { get { return lblHeader.Text; } }

		public string Message { get { return lblMessage.Text; } }

		public int Percentage { get { return progressBar.Value; } }
	}
}
