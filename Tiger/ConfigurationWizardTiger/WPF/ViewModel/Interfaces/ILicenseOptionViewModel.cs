/*
 * View model over one license option, with settable id, description, validity and visibility, and
 * read-only access to the model option.
 */
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Model;

namespace DRAVEVIO.FI.ConfigurationWizardTiger.WPF.ViewModel.Interfaces
{
    internal interface ILicenseOptionViewModel
    {
        string        Id           { get; set; }
        string        Description  { get; set; }
        bool          IsValid      { get; set; }
        bool          IsVisible    { get; set; }
        ILicenseOption LicenseOption { get; }
    }
}
