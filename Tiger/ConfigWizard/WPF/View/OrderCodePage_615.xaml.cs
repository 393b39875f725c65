/*
 * Code-behind of the order code page: its copy and paste handlers move the order code between the
 * clipboard and the OptionSelectionViewModel found in DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.ViewModel;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.View
{
    /// <summary>
    /// The order code page: the code typed, copied or pasted (CustomWizardCommands), its digit groups shown.
    /// </summary>
    public partial class OrderCodePage_615 : UserControl
    {
        public OrderCodePage_615()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Null when DataContext is unset or of another type.
        /// </summary>
        private OptionSelectionViewModel Model
        {
            get { return DataContext as OptionSelectionViewModel; }
        }

        private void CopyExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (Model != null)
                Clipboard.SetText(Model.OrderCode);
        }

        private void PasteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Paste is offered only with a model, an enabled page and text on the clipboard.
            e.CanExecute = Model != null && Model.IsEnabled && Clipboard.ContainsText();
        }

        private void PasteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Relies on PasteCanExecute having checked Model; surrounding whitespace is trimmed
            // before the setter reparses the code.
            Model.OrderCode = Clipboard.GetText().Trim();
        }
    }
}
