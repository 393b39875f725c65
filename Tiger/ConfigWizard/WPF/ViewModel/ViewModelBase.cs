using System.ComponentModel;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackGenUtilities.WPF;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.ViewModel
{
    /// <summary>
    /// Base of the wizard page view models: raises PropertyChanged for the views' bindings.
    /// </summary>
    internal abstract class ViewModelBase : INotifyPropertyChanged, IViewModel
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
