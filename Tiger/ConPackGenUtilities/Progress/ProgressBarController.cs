using System;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackGenUtilities.Progress
{
    /// <summary>
    /// The progress bar a Tiger wizard handler shows while a worker runs: ShowProgressBar blocks (modally, when
    /// shown) until CloseProgressBar is called
    /// (also when that came first: a controller serves one worker); subscribed reporters move the bar, each operation one share of it.
    /// </summary>
    public class ProgressBarController
    {
        private readonly bool showProgressBar;
        private readonly int numberOfOperations;
        private readonly ManualResetEvent closed = new ManualResetEvent(false);
        private int completedOperations;
        private Form form;
        private ProgressBar bar;

        /// <summary>A controller for one operation (the older configuration wizard's form).</summary>
        public ProgressBarController(bool showProgressBar) : this(showProgressBar, 1)
        {
        }

        public ProgressBarController(bool showProgressBar, int numberOfOperations)
        {
            this.showProgressBar = showProgressBar;
            this.numberOfOperations = Math.Max(1, numberOfOperations);
        }

        /// <summary>Progress in percent of all operations.</summary>
        public int Value { get; private set; }

        public void SubscribeReporter(IProgressReportingDispatcher reporter)
        {
            reporter.ReportProgressEvent += OnReportProgress;
        }

        private void OnReportProgress(object sender, ReportProgressEventArgs e)
        {
            Value = Math.Min(100, (completedOperations * 100 + e.CurrentStep * 100 / e.TotalSteps) / numberOfOperations);
            if (e.CurrentStep == e.TotalSteps)
                completedOperations++;
            if (form != null && form.IsHandleCreated)
                form.BeginInvoke((Action)(() => bar.Value = Value));
        }

        public void ShowProgressBar()
        {
            if (!showProgressBar)
            {
                closed.WaitOne();
                return;
            }
            using (form = new Form { Text = "Progress", Width = 320, Height = 80, FormBorderStyle = FormBorderStyle.FixedDialog, ControlBox = false, StartPosition = FormStartPosition.CenterScreen })
            {
                bar = new ProgressBar { Dock = DockStyle.Fill, Maximum = 100, Value = Value };
                form.Controls.Add(bar);
                form.Shown += (s, e) => { if (closed.WaitOne(0)) form.Close(); };
                form.ShowDialog();
            }
            form = null;
        }

        public void CloseProgressBar()
        {
            closed.Set();
            Form shown = form;
            if (shown != null && shown.IsHandleCreated)
                shown.BeginInvoke((Action)shown.Close);
        }
    }
}
