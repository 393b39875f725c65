/*
 * Defines two routed UI commands for copying and pasting an order code, bound to Ctrl+C and
 * Ctrl+V; each uses one localized text as both name and display text, with CustomWizardCommands as
 * owner type.
 */
using System.Windows.Input;
using DRAVEVIO.FI.ConfigurationWizardTiger;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.Commands
{
    public class CustomWizardCommands
    {
        public static readonly RoutedUICommand CopyOrderCode = new RoutedUICommand(Dyn_WizardUITexts.txtCopyStripMenuItem_Text,
            Dyn_WizardUITexts.txtCopyStripMenuItem_Text, typeof(CustomWizardCommands), new InputGestureCollection { new KeyGesture(Key.C, ModifierKeys.Control) });
        public static readonly RoutedUICommand PasteOrderCode = new RoutedUICommand(Dyn_WizardUITexts.txtPasteStripMenuItem_Text,
            Dyn_WizardUITexts.txtPasteStripMenuItem_Text, typeof(CustomWizardCommands), new InputGestureCollection { new KeyGesture(Key.V, ModifierKeys.Control) });
    }
}
