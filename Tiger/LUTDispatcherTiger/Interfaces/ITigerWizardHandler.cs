/*
 * Contract for the component driving a wizard: it supplies the pages and returns an integer for
 * next or previous navigation from the current page. It also handles page entry and places each
 * page's user control, and carries the UI thread context, the progress controller and the help
 * file URI.
 */
using System.Threading;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackGenUtilities.Progress;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.Interfaces
{
   internal interface ITigerWizardHandler
   {
      ITigerWizardPage[] GetPages();
      int OnNextPageSelection( ITigerWizardPage currentPage );
      int OnPrevPageSelection( ITigerWizardPage currentPage );
      void OnPageEnter( ITigerWizardPage currentPage );
      void AddUserControlToPage( ITigerWizardPage currentPage );
      SynchronizationContext UIThreadContext { get; set; }
      ProgressBarController ProgressBarController { get; set; }
      event HandleSetTargetObject SetTargetObjectChanged;
      string HelpFileUri { get; }
   }
}
