using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DRAVEVIO.FI.Tiger.AutoSynchronizerTool.Progress_dialog;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackGenUtilities.WPF;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.CompositionCode.Model;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Interfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.WPF.ViewModel
{
    /// <summary>
    /// The option code page: one selection per category, its options code (copied to and pasted from
    /// the clipboard) and the options chosen per slot. The options code is the chosen option codes
    /// joined by '+'; setting it (or a whole composition code) chooses in each category the codes of
    /// its own among them.
    /// </summary>
    public class OptionCodeSelectionViewModel : IViewModel
    {
        private ICommand _copyCommand;
        private ICommand _pasteCommand;

        /// <summary>
        /// The categories of the page, each offering the options the option data lists for its slot.
        /// </summary>
        public OptionCodeSelectionViewModel(List<OptionCategory> categories, string defaultOptionsCode, List<OptionCategory> options)
        {
            SelectionCategories = categories.Select(c => new Category
            {
                Name = c.Name,
                Slot = c.Slot,
                HasMultipleOptions = c.HasMultipleOptions,
                Options = options.Where(o => o.Slot == c.Slot).SelectMany(o => o.Options).Distinct().ToList()
            }).ToList();
            OptionsCode = defaultOptionsCode;
        }

        public List<Category> SelectionCategories { get; private set; }

        public bool IsEnabled { get; set; }

        public string PageInformation { get; set; }

        public string MainCode { get; set; }

        public string OptionsCode
        {
            get { return string.Join("+", SelectionCategories.Where(c => !string.IsNullOrEmpty(c.SelectedOptionCode)).Select(c => c.SelectedOptionCode)); }
            set
            {
                var codes = (value ?? string.Empty).Split('+');
                foreach (var category in SelectionCategories)
                {
                    var chosen = codes.Where(category.Options.Contains).ToList();
                    category.SelectedOptionCode = category.HasMultipleOptions ? string.Join("+", chosen) : chosen.FirstOrDefault();
                }
            }
        }

        public List<Option> Options
        {
            get { return SelectionCategories.Where(c => !string.IsNullOrEmpty(c.SelectedOptionCode)).Select(c => new Option { Code = c.SelectedOptionCode, Slot = c.Slot }).ToList(); }
            set
            {
                foreach (var category in SelectionCategories)
                {
                    category.SelectedOptionCode = string.Join("+", value.Where(o => o.Slot == category.Slot).Select(o => o.Code));
                }
            }
        }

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
