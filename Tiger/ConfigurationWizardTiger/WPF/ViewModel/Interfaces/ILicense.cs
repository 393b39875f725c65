/*
 * Source that yields a sequence of license group view models.
 */
using System.Collections.Generic;

namespace DRAVEVIO.FI.ConfigurationWizardTiger.WPF.ViewModel.Interfaces
{
    internal interface ILicense
    {
        IEnumerable<ILicenseGroupViewModel>  Get();
    }
}
