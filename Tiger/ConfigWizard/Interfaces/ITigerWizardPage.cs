/*
 * Contract for a wizard page: an id, a settable WinForms user control, a help provider,
 * desired-size and resize methods, and a WizResize event.
 */
using System.Windows.Forms;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.Interfaces
{
    internal interface ITigerWizardPage
    {
        string PageId
        {
            get;
        }

        UserControl AssociatedUserControl
        {
            get;
            set;
        }

        HelpProvider WizardHelpProvider
        {
            get;
        }

        System.Drawing.Size GetDesiredSize();

        System.Drawing.Size ResizePage(System.Drawing.Size layoutSpecification);

        event System.EventHandler WizResize;
    }
}
