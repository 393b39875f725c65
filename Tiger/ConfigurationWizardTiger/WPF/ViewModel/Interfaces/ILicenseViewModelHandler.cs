/*
 * Updates the validity and visibility of a group view model, and applies a selection to a license
 * model from an order code string.
 */
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Model;

namespace DRAVEVIO.FI.ConfigurationWizardTiger.WPF.ViewModel.Interfaces
{
    internal interface ILicenseViewModelHandler
    {
        void UpdateValidity(ILicenseGroupViewModel selectedGroupViewModel);
        void UpdateVisibility(ILicenseGroupViewModel selectedGroupViewModel);
        void UpdateSelection(ILicenseModel licenseModel, string orderCode);
    }
}
