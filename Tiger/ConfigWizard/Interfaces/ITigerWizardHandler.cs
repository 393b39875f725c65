/*
 * Contract for a wizard driver: it supplies the pages, answers next and back moves from the
 * current page with an int, handles page entry and attaches user controls to pages.
 */
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.ViewModel;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackGenUtilities.Progress;
using System.Windows.Forms;
using System.Threading;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.Interfaces
{
    internal delegate void HandleSetTargetObject(IPCMNavigatorStructureObject iedNso);
    internal interface ITigerWizardHandler
    {
        ITigerWizardPage[] GetPages();

        int OnNextPageSelection(ITigerWizardPage currentPage);

        int OnPrevPageSelection(ITigerWizardPage currentPage);

        void OnPageEnter(ITigerWizardPage currentPage);

        /// <summary>
        /// Holds the synchronization context of the UI thread, so code on other threads can Post or
        /// Send work back to it.
        /// </summary>
        SynchronizationContext UIThreadContext
        {
            get; set;
        }
        ProgressBarController ProgressBarController
        {
            get; set;
        }

        event HandleSetTargetObject SetTargetObjectChanged;
        void AddUserControlToPage(ITigerWizardPage currentPage);

        string HelpFileUri
        {
            get;
        }
    }
}
