using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using DRAVEVIO.FI.Tiger.AutoSynchronizerTool.Progress_dialog;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.CompositionCode.Model;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Interfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.WPF.ViewModel
{
    /// <summary>
    /// The option code page: its options code (copied to and pasted from the clipboard) and the
    /// options chosen per slot.
    /// </summary>
    public class OptionCodeSelectionViewModel
    {
        private ICommand _copyCommand;
        private ICommand _pasteCommand;

        public string OptionsCode { get; set; }

        public List<Option> Options { get; set; } = new List<Option>();

        public ICommand CopyCommand
        {
            get { return _copyCommand ?? (_copyCommand = new RelayCommand(p => Clipboard.SetText(OptionsCode), p => !string.IsNullOrEmpty(OptionsCode))); }
        }

        public ICommand PasteCommand
        {
            get { return _pasteCommand ?? (_pasteCommand = new RelayCommand(p => OptionsCode = Clipboard.GetText().Trim(), p => Clipboard.ContainsText())); }
        }

        /// <summary>
        /// The composition code of a license file. Reading and checking license files is not in this
        /// code, so no file is accepted: null, and the page keeps its selection.
        /// </summary>
        public static ICompositionOrderInfo GetLicenseFileCompositionCode(string licenseFilePath)
        {
            return null;
        }
    }
}
