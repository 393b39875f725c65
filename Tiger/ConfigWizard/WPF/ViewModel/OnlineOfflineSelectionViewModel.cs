/*
 * Holds the online/offline page's offline-mode flag, a note text and the IsPCM600 flag as plain
 * auto-properties.
 */
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Order;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.ViewModel
{
    internal class OnlineOfflineSelectionViewModel : ViewModelBase
    {
        public bool OfflineMode { get; set; }

        public string Note { get; set; }

        public bool IsPCM600 { get; set; }
    }
}
