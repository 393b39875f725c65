/*
 * Contract for a view model that signals closing through an event and a command.
 */
using System;
using System.Windows.Input;

namespace DRAVEVIO.FI.Tiger.AutoSynchronizerTool.Progress_dialog
{
    public interface IRequestCloseViewModel
    {
        event EventHandler RequestClose;
        ICommand CloseCommand { get; }
    }
}
