/*
 * The main code is kept only as the per-digit selections. Reading MainCode concatenates each
 * digit's selected option, and writing it spreads the string over the digits one character each;
 * the copy and paste commands both go through that property.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DRAVEVIO.FI.Tiger.AutoSynchronizerTool.Progress_dialog;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackGenUtilities.WPF;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.CompositionCode.Model;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.WPF.ViewModel
{
    /// <summary>
    /// The main code page: one selection per digit of the main code, its code (copied to and pasted
    /// from the clipboard). Setting the code chooses each digit's character in order.
    /// </summary>
    public class MainCodeSelectionViewModel : IViewModel
    {
        private ICommand _copyCommand;
        private ICommand _pasteCommand;

        public MainCodeSelectionViewModel(List<CodeDigit> mainCodeOptions, string defaultCompositionCode)
        {
            SelectionDigits = mainCodeOptions.Select(d => new SelectionDigit { Name = d.Name, Options = d.Options }).ToList();
            MainCode = defaultCompositionCode;
        }

        public List<SelectionDigit> SelectionDigits { get; private set; }

        public bool IsEnabled { get; set; }

        public string PageInformation { get; set; }

        public string MainCode
        {
            get { return string.Concat(SelectionDigits.Select(d => d.SelectedOption)); }
            set
            {
                for (int i = 0; i < SelectionDigits.Count; i++)
                {
                    // Missing characters clear the remaining digits and extra characters are
                    // dropped. With three digits, "AB" gives A, B and none, and "ABCD" gives A, B,
                    // C. A null value clears every digit.
                    SelectionDigits[i].SelectedOption = value != null && i < value.Length ? value[i].ToString() : null;
                }
            }
        }

        public ICommand CopyCommand
        {
            // Each command is built once, on first read. Copy is offered only while some digit has
            // a non-empty selection, since the concatenation of nulls is empty.
            get { return _copyCommand ?? (_copyCommand = new RelayCommand(p => Clipboard.SetText(MainCode), p => !string.IsNullOrEmpty(MainCode))); }
        }

        public ICommand PasteCommand
        {
            // Pasted text is trimmed before it is spread over the digits.
            get { return _pasteCommand ?? (_pasteCommand = new RelayCommand(p => MainCode = Clipboard.GetText().Trim(), p => Clipboard.ContainsText())); }
        }
    }
}
