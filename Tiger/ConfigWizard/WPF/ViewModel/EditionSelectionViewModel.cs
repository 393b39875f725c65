/*
 * Holds the edition page's list of editions, the chosen edition and whether the choice is enabled,
 * notifying bindings on each set.
 */
using System.Collections.Generic;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.ViewModel
{
    /// <summary>
    /// Choice of the IEC 61850 edition page.
    /// </summary>
    internal class EditionSelectionViewModel : ViewModelBase
    {
        /// <summary>
        /// Only replacing the list notifies; adding to it does not, since List&lt;T&gt; raises no
        /// collection events.
        /// </summary>
        private List<string> editionOptions;
        public List<string> EditionOptions
        {
            get { return editionOptions; }
            set { editionOptions = value; OnPropertyChanged("EditionOptions"); }
        }

        private bool isEnabled;
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; OnPropertyChanged("IsEnabled"); }
        }

        /// <summary>
        /// Not checked against EditionOptions.
        /// </summary>
        private string selectedEdition;
        public string SelectedEdition
        {
            get { return selectedEdition; }
            set { selectedEdition = value; OnPropertyChanged("SelectedEdition"); }
        }
    }
}
