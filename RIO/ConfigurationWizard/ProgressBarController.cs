using System;
using System.Windows.Forms;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard
{
    /// <summary>
    /// The progress window the wizard shows while a worker builds or reads the configuration: ShowProgressBar
    /// blocks the calling (UI) thread until the worker calls CloseProgressBar; the bar follows the steps the
    /// subscribed dispatcher reports.
    /// </summary>
    public class ProgressBarController
    {
        private readonly bool show;
        private readonly Form form = new Form { FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen, Width = 360, Height = 90, ControlBox = false, ShowInTaskbar = false };
        private readonly ProgressBar bar = new ProgressBar { Dock = DockStyle.Fill };
        private readonly object sync = new object();
        private bool closed;

        public ProgressBarController(bool show)
        {
            this.show = show;
            form.Controls.Add(bar);
            IntPtr handle = form.Handle;
        }

        public string Text { set { Run(() => form.Text = value); } }

        /// <summary>The last step reported, as a percentage.</summary>
        public int Percentage { get; private set; }

        public void SubscribeReporter(IProgressReportingDispatcher reporter)
        {
            reporter.ReportProgressEvent += (s, e) =>
            {
                Percentage = e.TotalSteps == 0 ? 0 : Math.Min(100, e.CurrentStep * 100 / e.TotalSteps);
                Run(() => bar.Value = Percentage);
            };
        }

        public void ShowProgressBar()
        {
            lock (sync) { if (closed) return; }
            if (show) form.ShowDialog();
            else while (!closed) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
        }

        public void HideProgressBar() { Run(() => form.Hide()); }

        public void CloseProgressBar()
        {
            lock (sync) closed = true;
            Run(() => form.Close());
        }

        private void Run(Action action)
        {
            if (form.IsDisposed) return;
            if (form.InvokeRequired) form.BeginInvoke(action); else action();
        }
    }
}
