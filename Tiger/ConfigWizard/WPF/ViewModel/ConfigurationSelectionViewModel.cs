/*
 * Holds the configuration page's choice between standard, empty and example configuration, and the
 * example's file path; each setter raises PropertyChanged so that bound views update.
 */
namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.ViewModel
{
    /// <summary>
    /// Choice of the configuration page: standard, empty or an example configuration file.
    /// </summary>
    internal class ConfigurationSelectionViewModel : ViewModelBase
    {
        /// <summary>
        /// The three flags are independent fields, and nothing here keeps exactly one of them set.
        /// </summary>
        private bool isStandardConfig;
        public bool IsStandardConfig
        {
            get { return isStandardConfig; }
            // Raised even when the value is unchanged.
            set { isStandardConfig = value; OnPropertyChanged("IsStandardConfig"); }
        }

        private bool isEmptyConfig;
        public bool IsEmptyConfig
        {
            get { return isEmptyConfig; }
            set { isEmptyConfig = value; OnPropertyChanged("IsEmptyConfig"); }
        }

        private bool isExampleConfig;
        public bool IsExampleConfig
        {
            get { return isExampleConfig; }
            set { isExampleConfig = value; OnPropertyChanged("IsExampleConfig"); }
        }

        /// <summary>
        /// Null until set; any value is stored without a check.
        /// </summary>
        private string filePath;
        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; OnPropertyChanged("FilePath"); }
        }
    }
}
