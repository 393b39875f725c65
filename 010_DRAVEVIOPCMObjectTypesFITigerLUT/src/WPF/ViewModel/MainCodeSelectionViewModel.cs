using System.Windows;
using System.Windows.Input;
using DRAVEVIO.FI.Tiger.AutoSynchronizerTool.Progress_dialog;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.WPF.ViewModel
{
    /// <summary>
    /// The main code page: its code, copied to and pasted from the clipboard.
    /// </summary>
    public class MainCodeSelectionViewModel
    {
        private ICommand _copyCommand;
        private ICommand _pasteCommand;

        public string MainCode { get; set; }

        public ICommand CopyCommand
        {
            get { return _copyCommand ?? (_copyCommand = new RelayCommand(p => Clipboard.SetText(MainCode), p => !string.IsNullOrEmpty(MainCode))); }
        }

        public ICommand PasteCommand
        {
            get { return _pasteCommand ?? (_pasteCommand = new RelayCommand(p => MainCode = Clipboard.GetText().Trim(), p => Clipboard.ContainsText())); }
        }
    }
}
