/*
 * Holds the summary values shown for a wizard selection: device type, product version, IP address
 * and order number, each setter calling OnPropertyChanged with its property name when the value
 * changes.
 */
using System.Windows.Controls;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.ViewModel
{
    internal class WizardSelectionSummaryViewModel : ViewModelBase
    {
        private string iedType;
        public string IEDType
        {
            get { return iedType; }
            set
            {
                // The string comparison is ordinal and case-sensitive, so setting the same text
                // again raises no notification; the other setters follow the same pattern.
                if (iedType != value)
                {
                    iedType = value;
                    // The name passed must match the property name exactly, or bindings to it will
                    // not update.
                    OnPropertyChanged("IEDType");
                }
            }
        }

        private string productVersion;
        public string ProductVersion
        {
            get { return productVersion; }
            set
            {
                if (productVersion != value)
                {
                    productVersion = value;
                    OnPropertyChanged("ProductVersion");
                }
            }
        }

        private string ipAddress;
        public string IPAddress
        {
            get { return ipAddress; }
            set
            {
                if (ipAddress != value)
                {
                    ipAddress = value;
                    OnPropertyChanged("IPAddress");
                }
            }
        }

        private string orderNumber;
        public string OrderNumber
        {
            get { return orderNumber; }
            set
            {
                if (orderNumber != value)
                {
                    orderNumber = value;
                    OnPropertyChanged("OrderNumber");
                }
            }
        }
    }
}
