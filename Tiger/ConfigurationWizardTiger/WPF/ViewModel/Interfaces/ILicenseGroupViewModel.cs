/*
 * View model over one license group: an observable collection of option view models, a settable
 * validity flag, Map to apply selected model options, and a getter for the selected option view
 * models.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Model;

namespace DRAVEVIO.FI.ConfigurationWizardTiger.WPF.ViewModel.Interfaces
{
    internal interface ILicenseGroupViewModel
    {
        bool                                         IsValid       { get; set; }
        ILicenseGroup                                LicenseGroup  { get; }
        ObservableCollection<ILicenseOptionViewModel> Options      { get; }

        void                                   Map(IEnumerable<ILicenseOption> selectedLicenseOptions);
        IEnumerable<ILicenseOptionViewModel>   GetSelectedOptions();
    }
}
