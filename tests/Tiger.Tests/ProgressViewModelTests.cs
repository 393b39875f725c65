/*
 * Checks that the progress view model mirrors an operation the test drives by hand. The model
 * starts indeterminate with the operation's status text and shows reported percentages capped at
 * 100. On completion it raises RequestClose and enables its close command.
 */
using System;
using System.ComponentModel;
using DRAVEVIO.FI.Tiger.AutoSynchronizerTool.Progress_dialog;
using Xunit;

namespace Tiger.Tests
{
    public class ProgressViewModelTests
    {
        /// <summary>
        /// The test raises progress and completion itself; StartAsync, Cancel and Dispose do
        /// nothing.
        /// </summary>
        class Operation : IProgressOperation
        {
            public event PropertyChangedEventHandler PropertyChanged;
            public event EventHandler Completed;
            public string StatusInformation { get; set; }
            public bool CanCancel { get { return true; } }
            public int ProgressPercentage { get; private set; }
            /// <summary>
            /// PropertyChanged is invoked without a null check, so Report works only once the view
            /// model has subscribed; Complete relies on Completed the same way.
            /// </summary>
            public void Report(int p) { ProgressPercentage = p; PropertyChanged(this, new PropertyChangedEventArgs("ProgressPercentage")); }
            public void Complete() { Completed(this, EventArgs.Empty); }
            public void StartAsync() { }
            public void Cancel() { }
            public void Dispose() { }
        }

        [Fact]
        public void MirrorsProgressClampsAbove100AndRequestsCloseWhenDone()
        {
            var op = new Operation { StatusInformation = "Reading" };
            var vm = new ProgressViewModel(op);
            bool closeRequested = false;
            vm.RequestClose += (s, e) => closeRequested = true;
            Assert.Equal("Reading", vm.StatusInformation);
            // No progress has been reported yet, so the model is indeterminate.
            Assert.True(vm.IsIndeterminate);

            op.Report(40);
            // The first report switches the model to a known percentage.
            Assert.False(vm.IsIndeterminate);
            Assert.Equal(40, vm.ProgressPercentage);
            op.Report(130);
            // Two reports above 100 both end as 100.
            op.Report(140);
            Assert.Equal(100, vm.ProgressPercentage);

            // The close command stays disabled until the operation completes.
            Assert.False(vm.CloseCommand.CanExecute(null));
            op.Complete();
            Assert.True(closeRequested);
            Assert.True(vm.CloseCommand.CanExecute(null));
        }
    }
}
