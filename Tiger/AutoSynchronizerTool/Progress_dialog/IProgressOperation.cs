using System;
using System.ComponentModel;

namespace DRAVEVIO.FI.Tiger.AutoSynchronizerTool.Progress_dialog
{
    /// <summary>
    /// A long-running operation the progress dialog tracks: it reports status text, percentage and
    /// whether it may be cancelled through PropertyChanged, and raises Completed when it ends.
    /// </summary>
    public interface IProgressOperation : INotifyPropertyChanged, IDisposable
    {
        event EventHandler Completed;
        string StatusInformation { get; }
        bool CanCancel { get; }
        int ProgressPercentage { get; }
        void StartAsync();
        void Cancel();
    }
}
