/*
 * Hosts the Tiger configuration wizard as a WizardDialog that the host drives through
 * IPCMConfigurationWizard. SetWizardControl hooks the button events and the picture,
 * SetTargetObject records the object and title, and GetWizardPages builds a handler from
 * WizardHandlerFactory and merges its pages with the communication wizard's pages. Next and Back
 * clicks on handler pages ask the handler for an index offset, and page-enter events let the
 * handler refresh models, set help and reset default button states. The dialog resizes itself
 * around each page using per-page size caches and follows target-object changes reported by the
 * handler. Finish, Cancel and Dispose all detach the events and dispose the handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.FI.ConfigurationWizardTiger;
using DRAVEVIO.PCM.Communication;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WizardHandlers;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackGenUtilities.Progress;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using Crownwood.DotNetMagic.Controls;
using Crownwood.DotNetMagic.Forms;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WizardTiger
{
    using Utils = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
    /// <summary>
    /// Wizard implementation for Tiger IEDs
    /// </summary>
    public class ConfigWizardTiger : WizardDialog, IPCMConfigurationWizard, IDisposable

    {
        /// <summary>
        /// Root folder of the connection pack, worked out in the constructor; images are loaded
        /// relative to it.
        /// </summary>
        private readonly string connPackPath;

        /// <summary>
        /// Both maps are keyed by page id. desiredSizeMapping keeps the first size a page asked
        /// for, and currentSizeMapping starts from the size the page accepted and then follows
        /// later resizes.
        /// </summary>
        private readonly Dictionary<string, Size> desiredSizeMapping = new Dictionary<string, Size>();
        private readonly Dictionary<string, Size> currentSizeMapping = new Dictionary<string, Size>();

        private PCMInterfaces.IPCMNavigatorStructureObject iedNso;
        private string iedType = string.Empty;
        private bool isDisposed;
        /// <summary>
        /// Cleared after the first page has had its second resize in WizPageOnEnter.
        /// </summary>
        private bool firstTimeLoading = true;

        /// <summary>
        /// Dialog order: the handler's first page, then the communication pages, then the handler's
        /// remaining pages.
        /// </summary>
        private WizardPage[] wizardPages;
        private IPCMConfigurationWizardControl pcmWizardControl;
        private ITigerWizardHandler wizHandler;
        /// <summary>
        /// Stays null for SAB600 targets, in which case only the handler's pages are shown.
        /// </summary>
        private CommunicationConfigWizard communicationWizard;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public ConfigWizardTiger()
        {
            // After installation, the .dlls are copied in the <ConnPack>\PCMFrame\PCMFrame.
            var path = Path.GetDirectoryName(System.Reflection.Assembly.GetCallingAssembly().Location);
            if (string.IsNullOrEmpty(path))
            {
                throw new DirectoryNotFoundException("Could not find installation directory of ConnPack");
            }

            // Example: for an assembly in X\Pack\PCMFrame\PCMFrame, the parent X\Pack\PCMFrame is
            // named PCMFrame, so the path becomes X\Pack. In any other folder the assembly's own
            // folder is used.
            if (string.Compare(Directory.GetParent(path).Name, "PCMFrame", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                var connPack = Directory.GetParent(path)?.Parent;
                if (connPack != null)
                {
                    path = connPack.FullName;
                }
            }

            this.connPackPath = path;
        }

        /// <summary>
        /// SetWizardControl and SetTargetObject must run first, because the handler is built for
        /// iedNso and the pages use pcmWizardControl. The handler gets the synchronization context
        /// of the calling thread, so this should be called on the UI thread. Events are subscribed
        /// after the pages have been added.
        /// </summary>
        WizardPage[] IPCMConfigurationWizard.GetWizardPages()
        {
            this.wizHandler = WizardHandlerFactory.GetWizardHandler(this.iedNso);
            this.wizHandler.UIThreadContext = System.Threading.SynchronizationContext.Current;
            var pages = this.wizHandler.GetPages();
            this.AddWizardPages(pages.Cast<WizardPage>().ToArray());

            this.pcmWizardControl.WizardPageEnter += this.WizardPageEnter;
            ((IUpdateWizardButtonStatus)this.wizHandler).WizardTrailerButtonHandler +=
                this.HandleWizardTrailerButtonStatus;
            this.wizHandler.SetTargetObjectChanged += this.TigerObjectChanged;
            return this.wizardPages;
        }

        void IPCMConfigurationWizard.SetTargetObject(PCMInterfaces.IPCMNavigatorStructureObject nso)
        {
            this.iedNso = nso;

            if (this.iedNso != null && this.iedNso.Dso.HasProperty("IEDType"))
            {
                this.iedType = this.iedNso.Dso.GetPropertyValue("IEDType").ToString();
            }
            else
            {
                this.iedType = "Tiger";
            }

            // Requires SetWizardControl to have run, since the title is set on that control.
            this.pcmWizardControl.Title = string.Format(Dyn_WizardUITexts.configurationWizard, this.iedType);
        }

        /// <summary>
        /// Also replaces the picture with the relay image, or with the logo if that fails.
        /// </summary>
        void IPCMConfigurationWizard.SetWizardControl(IPCMConfigurationWizardControl wizControl)
        {
            this.pcmWizardControl = wizControl;

            this.pcmWizardControl.NextClick += this.wizardControl_NextClick;
            this.pcmWizardControl.BackClick += this.wizardControl_BackClick;
            this.pcmWizardControl.FinishClick += this.wizardControl_FinishClick;
            this.pcmWizardControl.CancelClick += this.wizardControl_CancelClick;

            this.SetWizardRelayImage();
        }

        /// <summary>
        /// Dispose method for objects and unregister events
        /// </summary>
        public void Dispose()
        {
            // If base.Dispose() routes back into the override, the isDisposed flag turns that
            // second call into a no-op.
            this.Dispose(true);
            base.Dispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Unregister event
        /// </summary>
        /// <param name="isDisposing">bool value</param>
        protected override void Dispose(bool isDisposing)
        {
            // Events are unregistered only on explicit disposal, not from a finalizer.
            if (!this.isDisposed)
            {
                if (isDisposing)
                {
                    this.UnRegisterEvents();
                }

                base.Dispose(isDisposing);
            }

            this.isDisposed = true;
        }

        /// <summary>
        /// Dispatcher registration
        /// </summary>
        /// <param name="dispatcher">Instance of progress</param>
        public void RegisterWizardProgress(IProgressReportingDispatcher dispatcher)
        {
            // Does nothing before GetWizardPages has created the handler.
            if (this.wizHandler != null && this.wizHandler.ProgressBarController != null)
            {
                this.wizHandler.ProgressBarController.SubscribeReporter(dispatcher);
            }
        }

        /// <summary>
        /// Merges the handler's pages with the communication pages. Example: 5 handler pages and 3
        /// communication pages give 8 slots. Index 0 is handler page 0, indexes 1 to 3 hold the
        /// communication pages, and indexes 4 to 7 take handler pages 1 to 4 through j minus 3.
        /// Every page gets Enter and Leave handlers, and the control starts on the first page.
        /// </summary>
        private void AddWizardPages(WizardPage[] customPages)
        {
            if (!this.iedNso.IsSAB600())
            {
                // The communication wizard shares the same wizard control and target object; its
                // pages have their help set before they are merged.
                this.communicationWizard = new CommunicationConfigWizard();
                this.communicationWizard.SetWizardControl(this.pcmWizardControl);
                this.communicationWizard.SetTargetObject(this.iedNso);
            }

            if (this.communicationWizard == null)
            {
                this.wizardPages = customPages;
            }
            else
            {
                var pages = this.communicationWizard.GetWizardPages();
                this.SetHelpNavigationToImportedPages(pages);
                int communicationPageCount = pages.GetLength(0);
                var totalPagesCount = customPages.GetLength(0);
                this.wizardPages = new WizardPage[totalPagesCount + communicationPageCount];
                this.wizardPages[0] = customPages[0];

                for (int i = 0; i < pages.GetLength(0); i++)
                {
                    this.wizardPages[i + 1] = pages[i];
                }

                for (int j = communicationPageCount + 1; j < this.wizardPages.Length; j++)
                {
                    this.wizardPages[j] = customPages[j - communicationPageCount];
                }
            }

            this.wizardPages.ForEach(wizPage => wizPage.Enter += this.WizPageOnEnter);
            this.wizardPages.ForEach(wizPage => wizPage.Leave += this.WizPageOnLeave);

            this.WizardControl.WizardPages.Clear();
            this.WizardControl.WizardPages.AddRange(this.wizardPages);
            this.WizardControl.SelectedIndex = 0;
        }

        /// <summary>
        /// Maps a handler's button request onto the host control; an unknown button value throws.
        /// </summary>
        private void HandleWizardTrailerButtonStatus(WizardButtons buttonType, bool enable)
        {
            switch (buttonType)
            {
                case WizardButtons.Next:
                    this.pcmWizardControl.EnableNextButton = enable ? Status.Yes : Status.No;
                    break;
                case WizardButtons.Back:
                    this.pcmWizardControl.EnableBackButton = enable ? Status.Yes : Status.No;
                    break;
                case WizardButtons.Cancel:
                    this.pcmWizardControl.EnableCancelButton = enable ? Status.Yes : Status.No;
                    break;
                case WizardButtons.Finish:
                    this.pcmWizardControl.EnableFinishButton = enable ? Status.Yes : Status.No;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(buttonType), buttonType, null);
            }
        }

        /// <summary>
        /// Applied on every page enter. On the last page, Finish replaces Next and Back is
        /// disabled. In a wizard with more than one page, though, the second block then shows and
        /// enables Back again, while the first page hides Back.
        /// </summary>
        private void HandleDefaultButtonStatus(WizardControl wc)
        {
            if (wc.SelectedIndex == this.wizardPages.GetLength(0) - 1)
            {
                this.pcmWizardControl.EnableFinishButton = Status.Yes;
                this.pcmWizardControl.ShowFinishButton = Status.Yes;
                this.pcmWizardControl.ShowNextButton = Status.No;
                this.pcmWizardControl.EnableBackButton = Status.No;
            }
            else
            {
                    this.pcmWizardControl.EnableFinishButton = Status.No;
                    this.pcmWizardControl.ShowFinishButton = Status.No;
                    this.pcmWizardControl.ShowNextButton = Status.Yes;
            }
            if (wc.SelectedIndex == 0)
            {
                this.pcmWizardControl.ShowBackButton = Status.No;
            }
            else
            {
                this.pcmWizardControl.ShowBackButton = Status.Yes;
                this.pcmWizardControl.EnableBackButton = Status.Yes;
            }
        }

        /// <summary>
        /// Cancel and Finish both detach all events and dispose the handler.
        /// </summary>
        private void wizardControl_CancelClick(object sender, EventArgs e)
        {
            this.UnRegisterEvents();
        }

        private void wizardControl_FinishClick(object sender, EventArgs e)
        {
            this.UnRegisterEvents();
        }

        /// <summary>
        /// Pages that are not Tiger pages, such as the communication pages, get no adjustment. For
        /// Tiger pages the handler's offset is subtracted from the selected index, for example 1
        /// from the edition page when the configuration page was not available.
        /// </summary>
        private void wizardControl_BackClick(object sender, CancelEventArgs e)
        {
            var s = sender as WizardControl;
            if (s == null)
            {
                return;
            }

            var page = this.wizardPages[s.SelectedIndex];
            if (!(page is ITigerWizardPage))
                return;
            var selectedPage = page as ITigerWizardPage;
            var allowToGoBack = this.wizHandler.OnPrevPageSelection(selectedPage);
            s.SelectedIndex = s.SelectedIndex - allowToGoBack;
        }

        /// <summary>
        /// Help is cleared before the handler's Next logic runs, and WizardPageEnter sets it again
        /// for the page that is entered. The handler's offset, -1 on a failed generation, is added
        /// to the selected index.
        /// </summary>
        private void wizardControl_NextClick(object sender, CancelEventArgs e)
        {
            var s = sender as WizardControl;
            if (s == null)
            {
                return;
            }
            var page = this.wizardPages[s.SelectedIndex];

            if (!(page is ITigerWizardPage))
            {
                return;
            }

            this.UnsetWizardControlHelp();

            var selectedPage = (ITigerWizardPage)page;
            var allowToGoNext = this.wizHandler.OnNextPageSelection(selectedPage);
            s.SelectedIndex = s.SelectedIndex + allowToGoNext;
        }

        /// <summary>
        /// Raised by the host control. For Tiger pages the handler refreshes the page's model and
        /// the help is taken from the page's help provider; default button states and focus apply
        /// to every page.
        /// </summary>
        private void WizardPageEnter(WizardPage wp, WizardControl wc)
        {
            if (wp is ITigerWizardPage navTiger)
            {
                this.wizHandler.OnPageEnter(navTiger);
                this.UnsetWizardControlHelp();
                this.SetWizardControlHelp(
                    navTiger.WizardHelpProvider.HelpNamespace,
                    navTiger.WizardHelpProvider.GetHelpNavigator(wp),
                    navTiger.WizardHelpProvider.GetHelpKeyword(wp));
            }

            this.HandleDefaultButtonStatus(wc);
            var form = wp.FindForm();
            if (form != null)
            {
                form.Focus();
            }
        }

        /// <summary>
        /// The first entry to a Tiger page without a control asks the handler to build one; pages
        /// that already have one, such as the import/export page, skip that. WizResize is
        /// subscribed on every entry and removed in WizPageOnLeave, so only the page being shown
        /// triggers resizing.
        /// </summary>
        private void WizPageOnEnter(object sender, EventArgs eventArgs)
        {
            var page = sender as WizardPage;
            if (page == null)
            {
                return;
            }

            var newPage = page as ITigerWizardPage;
            if (newPage == null)
            {
                return;
            }

            if (this.wizHandler != null && newPage != null && newPage.AssociatedUserControl == null)
            {
                this.SetWizardControlHelp(newPage.WizardHelpProvider.HelpNamespace, newPage.WizardHelpProvider.GetHelpNavigator(page), newPage.WizardHelpProvider.GetHelpKeyword(page));
                this.wizHandler.AddUserControlToPage(newPage);
            }

            // The page is resized to its own desired size before the dialog is fitted around the
            // cached current size.
            newPage.ResizePage(newPage.GetDesiredSize());

            Size pageSize = this.GetDesiredSize(newPage);
            this.ResizeWizardDialog(page, pageSize);

            if (this.pcmWizardControl == null)
            {
                return;
            }
             //one non-reproducible problem was if we call the resize when the first page of wizard dialog is  loaded the name of the page controls disappear
                   //the way to resolve that problem is call the resize once more.
                   //this is the place where we can address the problem.
            if (this.firstTimeLoading && (this.pcmWizardControl.SelectedIndex == 0))
            {
                this.firstTimeLoading = false;
                pageSize = this.GetDesiredSize(newPage);
                this.ResizeWizardDialog(page, pageSize);
            }

            newPage.WizResize += this.TigerWizPageOnResize;

            Trace.WriteLine(string.Format("WizPageOnEnter : Current page selected is Page {0}", this.pcmWizardControl.SelectedIndex));
        }

        private void WizPageOnLeave(object sender, EventArgs eventArgs)
        {
            var page = sender as WizardPage;

            var newPage = page as ITigerWizardPage;
            if (newPage == null)
            {
                return;
            }

            // Release resources.
            newPage.WizResize -= this.TigerWizPageOnResize;
            Trace.WriteLine(string.Format("WizPageOnLeave : Current page selected is Page {0}", this.pcmWizardControl.SelectedIndex));
        }

        /// <summary>
        /// Keeps the current-size cache in step with the page and refits the dialog. When the
        /// selected page is not a Tiger page, the first page's entry is updated instead, and
        /// GetDesiredSize falls back to the first page as well. The indexer relies on
        /// GetDesiredSize having added the page id, which WizPageOnEnter does before it subscribes.
        /// </summary>
        private void TigerWizPageOnResize(object sender, EventArgs eventArgs)
        {
            var page = sender as Control;
            if (page == null)
            {
                return;
            }

            var selectedIndex = this.pcmWizardControl.SelectedIndex;

            if (selectedIndex == -1 || !(selectedIndex < this.wizardPages.Length))
            {
                return;
            }

            var tempPage = this.wizardPages[selectedIndex];
            var tigerWizPage = tempPage as ITigerWizardPage ?? this.wizardPages[0] as ITigerWizardPage;
            if (tigerWizPage == null)
            {
                return;
            }

            var currentPageSize = this.currentSizeMapping[tigerWizPage.PageId];
            var newPageSize = page.Size;
            if (currentPageSize != newPageSize)
            {
                this.currentSizeMapping[tigerWizPage.PageId] = newPageSize;
            }

            //// Leader panel increases in size by adding user control and the entire form is resized.
            var screenSize = this.GetDesiredSize(this.wizardPages[selectedIndex] as ITigerWizardPage);
            this.ResizeWizardDialog(tempPage, screenSize);
            Trace.WriteLine(string.Format("Resize : Current page selected is Page {0}", this.pcmWizardControl.SelectedIndex));
        }

        private void TigerObjectChanged(PCMInterfaces.IPCMNavigatorStructureObject nso)
        {
            this.iedNso = nso;
            // A communication wizard does not exist for SAB600 targets, so it is updated only
            // when present.
            this.communicationWizard?.SetTargetObject(nso);
        }

        /// <summary>
        /// Reflection checks the host control's type for both help methods and does nothing if
        /// either is missing. Otherwise the old help is removed before the new file, navigator and
        /// keyword are set.
        /// </summary>
        private void SetWizardControlHelp(string helpFile, HelpNavigator helpNavigator, string helpKeyword)
        {
            var t = this.pcmWizardControl.GetType();
            if (null == t.GetMethod("UnsetWizardControlHelp") || null == t.GetMethod("SetWizardControlHelp"))
            {
                return;
            }

            var flags = System.Reflection.BindingFlags.DeclaredOnly
                       | System.Reflection.BindingFlags.Instance
                       | System.Reflection.BindingFlags.Public
                       | System.Reflection.BindingFlags.NonPublic
                       | System.Reflection.BindingFlags.InvokeMethod;

            var attribs = new object[] { helpFile, helpNavigator, helpKeyword };
            t.InvokeMember("UnsetWizardControlHelp", flags, null, this.pcmWizardControl, null);
            t.InvokeMember("SetWizardControlHelp", flags, null, this.pcmWizardControl, attribs);
        }

        /// <summary>
        /// Same reflection lookup as SetWizardControlHelp, but it only removes the help.
        /// </summary>
        private void UnsetWizardControlHelp()
        {
            var t = this.pcmWizardControl.GetType();
            if (null == t.GetMethod("UnsetWizardControlHelp"))
            {
                return;
            }

            var flags = System.Reflection.BindingFlags.DeclaredOnly
                       | System.Reflection.BindingFlags.Instance
                       | System.Reflection.BindingFlags.Public
                       | System.Reflection.BindingFlags.NonPublic
                       | System.Reflection.BindingFlags.InvokeMethod;
            t.InvokeMember("UnsetWizardControlHelp", flags, null, this.pcmWizardControl, null);
        }

        /// <summary>
        /// This function is set DRAVEVIO Logo picture on left upper corner on wizard form.
        /// </summary>
        private void SetDRAVEVIOLogo()
        {
            // The path is split on backslash and the platform separator, and the last two segments
            // are dropped. Example: C:\A\B\C has 4 segments, so the first 2 are joined into C:\A,
            // and the logo is looked up from there.
            string toSplitBy = "\\" + Path.DirectorySeparatorChar;
            char[] chars = toSplitBy.ToCharArray();
            string[] pathArray = this.connPackPath.Split(chars);
            string previousFolder = string.Empty;
            if (pathArray.Length > 0)
                previousFolder = string.Join(Path.DirectorySeparatorChar.ToString(), pathArray, 0, pathArray.Length - 2);

            try
            {
                // Oberve the ConPack Folder Structure for the images
                var image = Image.FromFile(Path.Combine(previousFolder, "FI IED Common", "Configuration Wizard", "dravevio_logo.gif"));
                // Scaled to a 64 by 32 thumbnail; any load failure is only logged.
                this.pcmWizardControl.Picture =
                    image.GetThumbnailImage(64, 32, null, new IntPtr());
            }
            catch
            {
                Utils.Log.Information(this.iedNso, Dyn_WizardUITexts.wizPicNotFound);
            }
        }

        /// <summary>
        /// Loads Tiger.jpg from the connection-pack root and scales it to the current picture size.
        /// Any failure, including a missing picture, falls back to the logo.
        /// </summary>
        private void SetWizardRelayImage()
        {
            try
            {
                var image = Image.FromFile(Path.Combine(this.connPackPath, "Tiger.jpg"));
                var size = this.pcmWizardControl.Picture.Size;
                this.pcmWizardControl.Picture = image.GetThumbnailImage(size.Width, size.Height, null, new IntPtr());
            }
            catch
            {
                this.SetDRAVEVIOLogo();
            }
        }

        /// <summary>
        /// Sets the client size of the page's form and of the host control's form, then processes
        /// pending messages so the new layout is painted at once.
        /// </summary>
        private void ResizeWizardDialog(WizardPage wp, Size desiredSize)
        {
            var wizardForm = wp.FindForm();

            if (wizardForm != null)
            {
                wizardForm.SuspendLayout();
                var currentWizDialogSize = wizardForm.Size;
                var currentWizDialogClientSize = wizardForm.ClientSize;
                int deltaWidth = currentWizDialogSize.Width - currentWizDialogClientSize.Width;
                int deltaHeight = currentWizDialogSize.Height - currentWizDialogClientSize.Height;
                var currentSize = wizardForm.ClientSize;

                wizardForm.ClientSize = desiredSize;
                wizardForm.ResumeLayout();
                wizardForm.Invalidate(true);
                wizardForm.Refresh();
            }

            // If control is on control library - the above process will return the null value.
            var pcmWizardForm = (Form)this.pcmWizardControl;
            if (pcmWizardForm != null)
            {
                pcmWizardForm.SuspendLayout();
                var currentSize = pcmWizardForm.ClientSize;
                pcmWizardForm.ClientSize = desiredSize;
                pcmWizardForm.ResumeLayout();
                pcmWizardForm.Invalidate(true);
            }

            Application.DoEvents();
        }

        /// <summary>
        /// Width is the page's cached current width. Height adds the taller of the picture and the
        /// header, both vertical margins and the trailer height. Example: picture 64, header 80,
        /// trailer 40, margins of 6 each and a 500 by 300 page give 500 by 432. Without a Tiger
        /// first page or a host control the result is 400 by 400, and a null page falls back to the
        /// first page.
        /// </summary>
        private Size GetDesiredSize(ITigerWizardPage tigerWizardPage)
        {
            var wizardPage = this.wizardPages[0] as ITigerWizardPage;
            if (wizardPage == null || this.pcmWizardControl == null)
            {
                return new Size(400, 400);
            }

            var tigerPage = tigerWizardPage ?? wizardPage;
            var headerPanel = ((WizardDialog)this.pcmWizardControl).WizardControl.HeaderPanel;
            var trailerPanel = ((WizardDialog)this.pcmWizardControl).WizardControl.TrailerPanel;

            var leftSpace = 0;
            var topSpace = Math.Max(this.pcmWizardControl.Picture.Height, headerPanel.Height)
                           + headerPanel.Margin.Vertical + trailerPanel.Height + trailerPanel.Margin.Vertical;

            // The desired size is requested once per page id; the current size starts as whatever
            // ResizePage returned for it.
            if (!this.desiredSizeMapping.ContainsKey(tigerPage.PageId))
            {
                this.desiredSizeMapping.Add(tigerPage.PageId, tigerPage.GetDesiredSize());
            }

            var desiredSize = this.desiredSizeMapping[tigerPage.PageId];
            var width = leftSpace;
            var height = topSpace;
            if (!this.currentSizeMapping.ContainsKey(tigerPage.PageId))
            {
                this.currentSizeMapping.Add(tigerPage.PageId, tigerPage.ResizePage(desiredSize));
            }

            var currentSize = this.currentSizeMapping[tigerPage.PageId];
            width += currentSize.Width;
            height += currentSize.Height;

            return new Size(width, height);
        }

        /// <summary>
        /// Can run more than once, from Cancel, Finish and Dispose; removing a delegate that is not
        /// attached has no effect. It also disposes the handler and, through it, the view models.
        /// </summary>
        private void UnRegisterEvents()
        {
            this.pcmWizardControl.NextClick -= this.wizardControl_NextClick;
            this.pcmWizardControl.BackClick -= this.wizardControl_BackClick;
            this.pcmWizardControl.FinishClick -= this.wizardControl_FinishClick;
            this.pcmWizardControl.CancelClick -= this.wizardControl_CancelClick;
            this.pcmWizardControl.WizardPageEnter -= this.WizardPageEnter;

            if (this.wizHandler != null)
            {
                ((IUpdateWizardButtonStatus)this.wizHandler).WizardTrailerButtonHandler -= this.HandleWizardTrailerButtonStatus;
                this.wizHandler.SetTargetObjectChanged -= this.TigerObjectChanged;
                ((IDisposable)this.wizHandler).Dispose();
            }

            if (this.wizardPages != null)
            {
                this.wizardPages.ForEach(wizPage => wizPage.Enter -= this.WizPageOnEnter);
                this.wizardPages.ForEach(wizPage => wizPage.Leave -= this.WizPageOnLeave);
            }
        }

        /// <summary>
        /// Communication pages get the handler's help file and a keyword chosen by caption: pages
        /// starting with IEC61850 get their own topic and the rest share a common one. Object types
        /// whose name contains 611 are skipped, and so is the case with no handler.
        /// </summary>
        private void SetHelpNavigationToImportedPages(WizardPage[] importedWizardPages)
        {
            if (this.iedNso.PCMObjectType.Name.Contains("611"))
                return;
            if (this.wizHandler == null)
                return;
            var helpProv = new HelpProvider();
            helpProv.HelpNamespace = this.wizHandler.HelpFileUri;

            foreach (var importedWizardPage in importedWizardPages)
            {
                var helpKeyWord = Dyn_WizardUITexts.Define_Communication_Page_Help;
                if (importedWizardPage.CaptionTitle.StartsWith("IEC61850"))
                {
                    helpKeyWord = Dyn_WizardUITexts.Define_IEC61850Comm_Page_Help;
                }

                helpProv.SetHelpKeyword(importedWizardPage, helpKeyWord);
                helpProv.SetShowHelp(importedWizardPage, true);
                helpProv.SetHelpNavigator(importedWizardPage, HelpNavigator.Topic);
            }
        }
    }
}
