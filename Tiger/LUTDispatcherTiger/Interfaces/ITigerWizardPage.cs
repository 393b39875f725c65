/*
 * Contract for one wizard page: identified by PageId, hosting a WinForms UserControl, reporting
 * and negotiating its size, exposing help and enabled state, and raising WizResize.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.Interfaces
{
   internal interface ITigerWizardPage
   {
      string PageId { get; }
      
      UserControl AssociatedUserControl { get; set; }

      Size GetDesiredSize();
      Size ResizePage( Size layoutSpecification );
      HelpProvider WizardHelpProvider { get; }
      bool IsEnabled { get; }
      event EventHandler WizResize;
   }
}
