/*
 * Turns an order code string into per-group selections and validity flags. Setting OrderCode runs
 * UpdateSelection. That method lets the handler select options from the code and resets every
 * option to valid and visible. It then reapplies the handler's validity and visibility rules to
 * the groups that have a selection, and finally runs the rule handlers over the selected option
 * ids. The licence view model and its handler are built once in the constructor and are shared by
 * every update.
 */
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.FI.ConfigurationWizardTiger.WPF.ViewModel.Interfaces;
using DRAVEVIO.FI.ConfigurationWizardTiger.WPF.ViewModel.License;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.Model;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Model;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.ViewModel
{
    /// <summary>
    /// The order code page: the order code as one digit group per licence group. Setting the code selects each
    /// group's options, applies the licence rules of the selection (validity, visibility) and then the order
    /// code rules of the product (a group named by a failing rule is invalid).
    /// </summary>
    internal class OptionSelectionViewModel : ViewModelBase
    {
        private readonly ILicenseModel licenseModel;
        private readonly LicenseViewModel licenseViewModel;
        private readonly LicenseViewModelHandler handler;
        private string orderCode = string.Empty;
        private bool isEnabled;
        private string pageInformation;

        public OptionSelectionViewModel(ILicenseModel licenseModel)
        {
            this.licenseModel = licenseModel;
            licenseViewModel = new LicenseViewModel(licenseModel);
            handler = new LicenseViewModelHandler(licenseViewModel);
            // An empty array rather than null, so that UpdateSelection can enumerate it before any
            // rules are assigned.
            RuleHandlers = new IRuleHandler[0];
        }

        public IRuleHandler[] RuleHandlers { get; set; }

        /// <summary>The digit groups of the order code with their options and validity.</summary>
        public IEnumerable<ILicenseGroupViewModel> SelectionDigits
        {
            // Fetched anew on each read; UpdateSelection reads it several times.
            get { return licenseViewModel.Get(); }
        }

        public string OrderCode
        {
            get { return orderCode; }
            set
            {
                // Null is stored as empty, so the handler gets a string.
                orderCode = value ?? string.Empty;
                // The selection is updated before the notifications, so that bound views read the
                // new digit state.
                UpdateSelection();
                OnPropertyChanged("OrderCode");
                OnPropertyChanged("SelectionDigits");
            }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; OnPropertyChanged("IsEnabled"); }
        }

        public string PageInformation
        {
            get { return pageInformation; }
            set { pageInformation = value; OnPropertyChanged("PageInformation"); }
        }

        private void UpdateSelection()
        {
            handler.UpdateSelection(licenseModel, orderCode);
            foreach (ILicenseGroupViewModel digit in SelectionDigits)
            {
                // At first a group is valid only if at least one of its options is selected.
                digit.IsValid = digit.GetSelectedOptions().Any();
                foreach (ILicenseOptionViewModel option in digit.Options)
                {
                    // Reset before the handler's rules run, so that flags from an earlier code do
                    // not remain.
                    option.IsValid = true;
                    option.IsVisible = true;
                }
            }
            foreach (ILicenseGroupViewModel digit in SelectionDigits.Where(d => d.GetSelectedOptions().Any()))
            {
                handler.UpdateValidity(digit);
                handler.UpdateVisibility(digit);
            }

            // Maps each group id to the id of its first selected option; groups without a
            // selection are absent. ToDictionary throws if two such groups share an Id.
            Dictionary<string, string> selectedOptions = SelectionDigits.Where(d => d.GetSelectedOptions().Any())
                .ToDictionary(d => d.LicenseGroup.Id, d => d.GetSelectedOptions().First().Id);
            // Only handlers of the concrete RuleHandler type run, and only when every group they
            // name has a selection; e.g. a rule over groups A and B is skipped while B is empty.
            foreach (RuleHandler ruleHandler in RuleHandlers.OfType<RuleHandler>().Where(r => r.GroupIds.All(selectedOptions.ContainsKey)))
            {
                string[] invalidGroups;
                // True means the rule passed; on failure invalidGroups names the groups to mark.
                if (ruleHandler.Check(selectedOptions, out invalidGroups))
                    continue;
                // This only ever clears IsValid, so a group made invalid by an earlier step or
                // rule stays invalid.
                foreach (ILicenseGroupViewModel digit in SelectionDigits.Where(d => invalidGroups.Contains(d.LicenseGroup.Id)))
                    digit.IsValid = false;
            }
        }
    }
}
