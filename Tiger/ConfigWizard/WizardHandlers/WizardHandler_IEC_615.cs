/*
 * Drives the configuration wizard for one IED navigator object. GetPages builds five pages and
 * starts a background task that creates view models for all but the first. AddUserControlToPage
 * attaches the matching WPF view when a page is first shown. OnPageEnter fills models from the
 * object, and the next and previous handlers decide page skips. The viewModels dictionary, keyed
 * by page id, is the shared state: the task writes it under viewModelsLock while the UI thread
 * reads it. Once the order code and selections allow it, leaving a page generates or imports the
 * configuration, and button-status handlers subscribed here are forwarded to every view model that
 * reports button status.
 */
using DRAVEVIO.FI.ConfigurationWizardTiger;
using DRAVEVIO.PCM.ConnPackInterfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackGenUtilities.Progress;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackGenUtilities.WPF;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Order;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Model;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.Controls;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.Utility;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.Model;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.View;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.ViewModel;
using DRAVEVIO.PCM.PCMInterfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WizardHandlers
{
    internal class WizardHandler_IEC_615 : ITigerWizardHandler, IUpdateWizardButtonStatus, IDisposable
    {
        public ProgressBarController ProgressBarController { get; set; }
        /// <summary>
        /// Set by the dialog before GetPages; passed to every FunctionGenerationHelp and
        /// ExampleConfigurationImportHelper created in OnNextPageSelection.
        /// </summary>
        public SynchronizationContext UIThreadContext { get; set; }
        /// <summary>
        /// Raised after the example-configuration import replaces the target object and iedNso has
        /// been switched over.
        /// </summary>
        public event HandleSetTargetObject SetTargetObjectChanged;
        private IPCMNavigatorStructureObject iedNso;
        /// <summary>
        /// Read once in the constructor; it is not refreshed when WizardTargetObjectChanged swaps
        /// iedNso.
        /// </summary>
        private readonly string iedType;

        private const string HelpFilePath = "Documents";
        private const string HelpFileName = "IED Configuration Wizard REx615.chm";
        /// <summary>
        /// OnlineOfflinePage is added on the UI thread in GetPages; the other four entries are
        /// added by CreateViewModels on a background task.
        /// </summary>
        private readonly Dictionary<string, IViewModel> viewModels = new Dictionary<string, IViewModel>();
        /// <summary>
        /// Guards viewModels and the private handler delegate, so subscription and AddViewModel
        /// cannot interleave.
        /// </summary>
        private readonly object viewModelsLock = new object();
        private ITigerWizardPage[] wizardPages;
        /// <summary>
        /// Set when leaving the order-code page and read by OnPrevPageSelection when going back
        /// from the edition page.
        /// </summary>
        private bool isConfigSelPagePossible;
        private bool isEditionSelPagePossible;
        /// <summary>
        /// Written by the continuation of the background task; true only when CreateViewModels
        /// finished without an exception.
        /// </summary>
        private bool isViewModelCreated;

        /// <summary>
        /// Backing delegate for the public event; AddViewModel copies its invocation list onto view
        /// models created after a subscription.
        /// </summary>
        private event HandleWizardTrailerButtons wizardTrailerButtonHandler;
        /// <summary>
        /// Handlers added or removed here are forwarded to every view model that reports button
        /// status; view models added later receive the handlers attached at that time.
        /// </summary>
        public event HandleWizardTrailerButtons WizardTrailerButtonHandler
        {
            // Because add, remove and AddViewModel all take viewModelsLock, a handler subscribed
            // while CreateViewModels is running reaches each view model exactly once, either
            // through this loop or through AddViewModel.
            add
            {
                lock (viewModelsLock)
                {
                    wizardTrailerButtonHandler += value;
                    foreach (KeyValuePair<string, IViewModel> viewModel in viewModels)
                    {
                        IUpdateWizardButtonStatus buttonStatus = viewModel.Value as IUpdateWizardButtonStatus;
                        if (buttonStatus != null)
                        {
                            buttonStatus.WizardTrailerButtonHandler += value;
                        }
                    }
                }
            }
            // Removal mirrors add, so a view model keeps no handler that the subscriber has
            // dropped.
            remove
            {
                lock (viewModelsLock)
                {
                    wizardTrailerButtonHandler -= value;
                    foreach (KeyValuePair<string, IViewModel> viewModel in viewModels)
                    {
                        IUpdateWizardButtonStatus buttonStatus = viewModel.Value as IUpdateWizardButtonStatus;
                        if (buttonStatus != null)
                        {
                            buttonStatus.WizardTrailerButtonHandler -= value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Filled by GetPages; SetPageProperties passes it to each page, and the dialog uses it for
        /// the help of the communication pages.
        /// </summary>
        public string HelpFileUri { get; private set; }

        /// <summary>
        /// A null object, or one without an IEDType property, gets the type name "Tiger". The
        /// progress controller is created here, so it exists as soon as the handler does.
        /// </summary>
        public WizardHandler_IEC_615(IPCMNavigatorStructureObject iedNso)
        {
            this.iedNso = iedNso;
            if (this.iedNso != null && this.iedNso.Dso.HasProperty("IEDType"))
            {
                iedType = this.iedNso.Dso.GetPropertyValue("IEDType").ToString();
            }
            else
            {
                iedType = "Tiger";
            }

            ProgressBarController = new ProgressBarController(true, 5);
        }

        /// <summary>
        /// Must run once per handler, because Dictionary.Add would reject a second
        /// OnlineOfflinePage entry. The online/offline page gets its view and help immediately. The
        /// other four pages are returned empty and get their views later in AddUserControlToPage.
        /// Offline mode starts selected.
        /// </summary>
        ITigerWizardPage[] ITigerWizardHandler.GetPages()
        {
            HelpFileUri = GetHelpFileUri();

            TigerWizardPage onlineOfflinePage = new TigerWizardPage("OnlineOfflinePage");
            // For an SAB600 target the note text differs and IsPCM600 is false.
            var selection = new OnlineOfflineSelectionViewModel { OfflineMode = true, Note = (iedNso.IsSAB600()) ? Dyn_WizardUITexts.label1_COM600_Text : Dyn_WizardUITexts.label1_Text, IsPCM600 = !iedNso.IsSAB600() };
            viewModels.Add("OnlineOfflinePage", selection);
            CommonPageControl onlineOfflineSelection = new CommonPageControl { View = new OnlineOfflineSelection { DataContext = selection } };
            onlineOfflinePage.AddUserControl(onlineOfflineSelection);
            onlineOfflinePage.CaptionTitle = Dyn_WizardUITexts.OnlineOfflinePage_CaptionTitle;
            onlineOfflinePage.SubTitle = Dyn_WizardUITexts.OnlineOfflinePage_SubTitle;
            onlineOfflinePage.Title = Dyn_WizardUITexts.OnlineOfflinePage_Title;
            onlineOfflinePage.SetHelpInfo(Dyn_WizardUITexts.OnlineOfflinePage_help, HelpFileUri);

            TigerWizardPage orderCodePage = new TigerWizardPage("OrderCodePage");
            TigerWizardPage configSelectionPage = new TigerWizardPage("ConfigurationSelectionPage");
            TigerWizardPage editionSelectionPage = new TigerWizardPage("EditionSelectionPage");
            TigerWizardPage summaryPage = new TigerWizardPage("WizardSummaryPage");

            wizardPages = new ITigerWizardPage[]
            {
                onlineOfflinePage,
                orderCodePage,
                configSelectionPage,
                editionSelectionPage,
                summaryPage
            };

            // Create view models for wizard pages asynchronously
            Task.Factory.StartNew(() => CreateViewModels()).ContinueWith(t => isViewModelCreated = t.Result);

            // The pages are returned without waiting for the task; code that needs the models goes
            // through WaitForViewModelCreation.
            return wizardPages;
        }

        /// <summary>
        /// Runs for a page that has no control yet. It waits up to about two seconds for the
        /// models, then builds the WPF view for the page id with its model as DataContext. Page ids
        /// other than the four listed add nothing.
        /// </summary>
        public void AddUserControlToPage(ITigerWizardPage currentPage)
        {
            if (currentPage == null) return;

            string pageId = currentPage.PageId;
            if (string.IsNullOrEmpty(pageId)) return;

            // Wait for view model creation
            WaitForViewModelCreation();

            IViewModel viewModel;
            lock (viewModelsLock)
            {
                // The error path is taken only when creation has not finished and this page's
                // model is absent; a model added before an unfinished or failed creation is still
                // used.
                if (!isViewModelCreated && !viewModels.ContainsKey(pageId))
                {
                    Log.Error(iedNso, "Failed to add control to wizard page {0}.", pageId);
                    return;
                }

                viewModel = viewModels[pageId];
            }
            switch (pageId)
            {
                case "OrderCodePage":
                    OrderCodePage_615 orderCodePage = new OrderCodePage_615 { DataContext = viewModel };
                    AddPageControl(currentPage, orderCodePage);
                    break;

                case "ConfigurationSelectionPage":
                    ConfigurationSelection configSection = new ConfigurationSelection { DataContext = viewModel };
                    AddPageControl(currentPage, configSection);
                    break;

                case "EditionSelectionPage":
                    EditionSelection editionSection = new EditionSelection { DataContext = viewModel };
                    AddPageControl(currentPage, editionSection);
                    break;

                case "WizardSummaryPage":
                    WizardSelectionSummary selSummaryView = new WizardSelectionSummary { DataContext = viewModel };
                    AddPageControl(currentPage, selSummaryView);
                    break;

                default:
                    break;
            }
        }

        // Navigate to next wizard page
        int ITigerWizardHandler.OnNextPageSelection(ITigerWizardPage currentPage)
        {
            // Each branch returns an index offset that the dialog's Next handler adds to the
            // selected page index. -1 is returned only when generation or import fails; every
            // other case returns 0 unless a branch names another offset.
            if (currentPage.PageId.Equals("OnlineOfflinePage"))
            {
                return 0;
            }
            else if (currentPage.PageId.Equals("OrderCodePage"))
            {
                // Read order code and check whether to go to configuration selection page or edition selection page
                string orderCode = GetOrderCode();
                // Both flags come from the order code now held in the order-code model;
                // isConfigSelPagePossible is kept for OnPrevPageSelection.
                isConfigSelPagePossible = ConfigurationSelectionHelper.IsConfigurationSelectionPagePossible(iedNso, orderCode);
                isEditionSelPagePossible = EditionSelectionHelper.IsEditionSelectionPagePossible(iedNso, orderCode);

                // With neither selection page available, a standard, non-empty configuration is
                // generated right away; the last argument is true when online mode was chosen. Any
                // exception becomes -1.
                if (!isConfigSelPagePossible && !isEditionSelPagePossible)
                {
                    // Build default configuration
                    try
                    {
                        bool isOfflineSelectionPage = ((OnlineOfflineSelectionViewModel)viewModels["OnlineOfflinePage"]).OfflineMode;

                        // Generate binary configuration and decode
                        var functionGenerationHelp = new FunctionGenerationHelp
                        {
                            IEDNso = iedNso,
                            UIThreadContext = UIThreadContext,
                            ProgressController = ProgressBarController
                        };
                        functionGenerationHelp.GenerateConfiguration(GetOrderCode(), iedType, true, false, !isOfflineSelectionPage);
                    }
                    catch
                    {
                        return -1;
                    }

                    // Navigate to summary page
                    return 2;
                }
                else if (isEditionSelPagePossible && !isConfigSelPagePossible)
                {
                    // Navigate to edition selection page
                    return 1;
                }
            }
            // Edition selection page - generate configuration based on order code and edition selection
            else if (currentPage.PageId.Equals("EditionSelectionPage"))
            {
                //set the selected scl edition on to the object.
                try
                {
                    // The chosen edition is written to the object before generation runs.
                    var selectedEdition = ((EditionSelectionViewModel)viewModels["EditionSelectionPage"]).SelectedEdition;
                    EditionSelectionHelper.SetSelectedEdition(iedNso, selectedEdition);

                    // Generate binary configuration and decode
                    var functionGenerationHelp = new FunctionGenerationHelp
                    {
                        IEDNso = iedNso,
                        UIThreadContext = UIThreadContext,
                        ProgressController = ProgressBarController
                    };
                    bool isEmptyConfig = false;
                    bool isStandardConfig = true;

                    // If the configuration model is missing, the defaults (standard, not empty)
                    // match the direct generation on the order-code page.
                    if (viewModels.ContainsKey("ConfigurationSelectionPage"))
                    {
                        var ConfigurationSelectionViewModel = (ConfigurationSelectionViewModel)viewModels["ConfigurationSelectionPage"];
                        isEmptyConfig = ConfigurationSelectionViewModel.IsEmptyConfig;
                        isStandardConfig = ConfigurationSelectionViewModel.IsStandardConfig;
                    }
                    var isOfflineSelectionPage = ((OnlineOfflineSelectionViewModel)viewModels["OnlineOfflinePage"]).OfflineMode;
                    functionGenerationHelp.GenerateConfiguration(GetOrderCode(), iedType, isStandardConfig, isEmptyConfig, !isOfflineSelectionPage);
                    
                }
                catch
                {
                    return -1;
                }
            }
            // Configuration selection page - generate configuration
            else if (currentPage.PageId.Equals("ConfigurationSelectionPage"))
            {
                // The helper's target-object event is hooked only for this branch. The finally
                // block always unhooks it and re-enables Cancel on every exit, including after a
                // successful example import.
                var helper = new ExampleConfigurationImportHelper { IEDNso = iedNso, UIThreadContext = UIThreadContext };
                try
                {
                    helper.SetTargetObjectChanged += WizardTargetObjectChanged;
                    var configurationSelectionViewModel = (ConfigurationSelectionViewModel)(viewModels["ConfigurationSelectionPage"]);
                    bool isExampleConfigSelected = configurationSelectionViewModel.IsExampleConfig;
                    // An example configuration is imported from the chosen file instead of being
                    // generated, and Cancel stays disabled during the import. ConfType is set
                    // first, so it is written even if the import fails.
                    if (isExampleConfigSelected)
                    {
                        String exampleConfigFileName = configurationSelectionViewModel.FilePath;
                        iedNso.SetPropertyValue("ConfType", "TIGER_CONFEX", typeof(String), "Example");
                        if (wizardTrailerButtonHandler != null)
                        {
                            // Disable Cancel button
                            wizardTrailerButtonHandler(WizardButtons.Cancel, false);
                        }
                        return helper.GenerateExampleIEDConfig(GetOrderCode(), exampleConfigFileName) ? 1 : -1;
                    }

                    // ConfType records the kind chosen: Empty, or Factory for a standard
                    // configuration.
                    if (configurationSelectionViewModel.IsEmptyConfig)
                    {
                        iedNso.SetPropertyValue("ConfType", "TIGER_CONFEX", typeof(String), "Empty");
                    }
                    else
                    {
                        iedNso.SetPropertyValue("ConfType", "TIGER_CONFEX", typeof(String), "Factory");
                    }

                    string orderCode = GetOrderCode();
                    // If an edition page follows, generation is left to the edition branch and the
                    // method returns 0. Otherwise the configuration is generated here with this
                    // page's standard and empty flags.
                    if (!EditionSelectionHelper.IsEditionSelectionPagePossible(iedNso, orderCode))
                    {
                        bool isOfflineSelectionPage = ((OnlineOfflineSelectionViewModel)viewModels["OnlineOfflinePage"]).OfflineMode;

                        var functionGenerationHelp = new FunctionGenerationHelp
                        {
                            IEDNso = iedNso,
                            UIThreadContext = UIThreadContext,
                            ProgressController = ProgressBarController
                        };

                        functionGenerationHelp.GenerateConfiguration(orderCode, iedType, configurationSelectionViewModel.IsStandardConfig, configurationSelectionViewModel.IsEmptyConfig, !isOfflineSelectionPage);

                        return 1;
                    }

                }
                catch
                {
                    return -1;
                }
                finally
                {
                    // Restore default Cancel button status
                    if (wizardTrailerButtonHandler != null)
                    {
                        wizardTrailerButtonHandler(WizardButtons.Cancel, true);
                    }
                    helper.SetTargetObjectChanged -= WizardTargetObjectChanged;
                }
            }

            return 0;
        }

        // Navigate to previous wizard page
        int ITigerWizardHandler.OnPrevPageSelection(ITigerWizardPage currentPage)
        {
            // Only going back from the edition page can skip. It returns offset 1, which the
            // dialog subtracts from the selected index, when the configuration page was not
            // available on the way forward.
            if (!currentPage.PageId.Equals("EditionSelectionPage")) return 0;
            return isConfigSelPagePossible ? 0 : 1;
        }

        /// <summary>
        /// Refreshes each page's model from the object and from earlier pages just before the page
        /// is shown.
        /// </summary>
        void ITigerWizardHandler.OnPageEnter(ITigerWizardPage currentPage)
        {
            // Read order code and set it to respective models
            if (currentPage.PageId.Equals("OrderCodePage"))
            {
                string helpFileUri = GetHelpFileUri();
                bool offlineMode = ((OnlineOfflineSelectionViewModel)viewModels["OnlineOfflinePage"]).OfflineMode;
                OptionSelectionViewModel model = (OptionSelectionViewModel)viewModels[currentPage.PageId];
                // In online mode the order code is read from the device and the selection is
                // locked. In offline mode it stays editable.
                model.IsEnabled = offlineMode;
                TigerWizardPage orderCodeWizPage = (TigerWizardPage)currentPage;
                if (!offlineMode)
                {
                    orderCodeWizPage.CaptionTitle = Dyn_WizardUITexts.OrderCodePage_CaptionTitle_Gen;
                    orderCodeWizPage.SubTitle = Dyn_WizardUITexts.OrderCodePage_SubTitle_Gen;
                    orderCodeWizPage.SetHelpInfo(Dyn_WizardUITexts.OrderCodePage_Online_help, helpFileUri);
                    model.PageInformation = Dyn_WizardUITexts.OrderPageOnlineInformation;
                    model.OrderCode = string.Empty;
                    // Read order code from the IED
                    OrderCodeReadHelper readHelper = new OrderCodeReadHelper();
                    readHelper.InitializeReader(iedNso);
                    // The read runs synchronously on the calling thread. Because the code was
                    // blanked first, the model shows an empty order code until the read returns.
                    readHelper.ReadOrderCode();
                    model.OrderCode = readHelper.OrderCode;
                }
                else
                {
                    orderCodeWizPage.CaptionTitle = Dyn_WizardUITexts.OrderCodePage_CaptionTitle_Sel;
                    orderCodeWizPage.SubTitle = Dyn_WizardUITexts.OrderCodePage_SubTitle_Sel;
                    orderCodeWizPage.SetHelpInfo(Dyn_WizardUITexts.OrderCodePage_Offline_help, helpFileUri);
                    model.PageInformation = Dyn_WizardUITexts.OrderPageOfflineInformation;
                    // A code already entered is kept only if it is non-empty and every selection
                    // digit is valid; otherwise the descriptor's default order code is used. For
                    // example, coming back to this page keeps a valid code the user chose, while
                    // an invalid leftover is replaced.
                    model.OrderCode = !string.IsNullOrEmpty(model.OrderCode) && !model.SelectionDigits.Any(option => !option.IsValid)
                        ? model.OrderCode
                        : GetDefaultOrderCode();
                }
            }
            else if (currentPage.PageId.Equals("EditionSelectionPage"))
            {
                // Editing is enabled only if the helper allows it for this object. The selected
                // edition is then reset to the one derived from the object's default SCL edition,
                // and it is assigned only when it differs.
                var isEditionSelectionPossible = EditionSelectionHelper.IsEditionSelectionPossible(iedNso);
                var editionSelectionViewModel = (EditionSelectionViewModel)viewModels[currentPage.PageId];
                    editionSelectionViewModel.IsEnabled = isEditionSelectionPossible;

                var editionSelectedNow = EditionSelectionHelper.GetSelectedEdition(EditionSelectionHelper.GetDefaultSCLEdition(iedNso));
                if (!editionSelectedNow.Equals(editionSelectionViewModel.SelectedEdition))
                {
                    editionSelectionViewModel.SelectedEdition = editionSelectedNow;
                }
            }
            else if (currentPage.PageId.Equals("WizardSummaryPage"))
            {
                // The IP property is optional; without it the summary shows an empty address.
                string ipAddress = string.Empty;
                if (iedNso.Dso.HasProperty("IP"))
                {
                    ipAddress = (string)iedNso.Dso.GetPropertyValue("IP");
                }

                string orderCode = GetOrderCode();

                // The wizard's order code is stored on the object before its product version is
                // read.
                iedNso.Dso.SetPropertyValue("OrderCode", orderCode);
                string version = VersionInfo.GetProductVersion(iedNso);
                WizardSelectionSummaryViewModel viewmodel = (WizardSelectionSummaryViewModel)viewModels[currentPage.PageId];
                viewmodel.IPAddress = ipAddress;
                viewmodel.OrderNumber = orderCode;
                viewmodel.ProductVersion = version;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Disposes each view model that implements IDisposable; the entries stay in the
        /// dictionary.
        /// </summary>
        public void Dispose()
        {
            if (viewModels != null)
            {
                foreach (KeyValuePair<string, IViewModel> pair in viewModels)
                {
                    IDisposable disposeModel = pair.Value as IDisposable;
                    if (disposeModel != null)
                    {
                        disposeModel.Dispose();
                    }
                }
            }
        }

        #endregion

        #region "Helper Methods"
        /// <summary>
        /// Looks for the help file under Documents in the connection-pack root, trying four folders
        /// in order: &lt;language&gt;/&lt;standard&gt;, &lt;language&gt;/IEC, EN/&lt;standard&gt;,
        /// then EN/IEC. The last candidate is returned even if it does not exist. Any exception is
        /// logged and rethrown as a FileNotFoundException that carries the localized message.
        /// </summary>
        private string GetHelpFileUri()
        {
            string connPackRootDirectory = iedNso.ConnPackRootDirectory();
            string helpFileUri = "";

            try
            {
                if (iedNso != null)
                {
                    string helpFileName = HelpFileName; 
                    helpFileUri = Path.Combine(Path.Combine(Path.Combine(Path.Combine(connPackRootDirectory, HelpFilePath), ConPackUtilities.ConPackUtilities.GetLanguage(iedNso)), ConPackUtilities.ConPackUtilities.GetStandard(iedNso)), helpFileName);
                    
                    if (!File.Exists(helpFileUri))
                    {
                        helpFileUri = Path.Combine(Path.Combine(Path.Combine(Path.Combine(connPackRootDirectory, HelpFilePath), ConPackUtilities.ConPackUtilities.GetLanguage(iedNso)), "IEC"), helpFileName);
                        if (!File.Exists(helpFileUri))
                        {
                            helpFileUri = Path.Combine(Path.Combine(Path.Combine(Path.Combine(connPackRootDirectory, HelpFilePath), "EN"), ConPackUtilities.ConPackUtilities.GetStandard(iedNso)), helpFileName);
                        }

                        if (!File.Exists(helpFileUri))
                        {
                            helpFileUri = Path.Combine(Path.Combine(Path.Combine(Path.Combine(connPackRootDirectory, HelpFilePath), "EN"), "IEC"), helpFileName);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Log.Information(iedNso, Dyn_WizardUITexts.noLocalization);
                throw new FileNotFoundException(Dyn_WizardUITexts.noLocalization, exception);
            }

            return helpFileUri;
        }

        /// <summary>
        /// Throws KeyNotFoundException when CreateViewModels has not added the order-code model.
        /// </summary>
        private string GetOrderCode()
        {
            string orderCode = ((OptionSelectionViewModel)viewModels["OrderCodePage"]).OrderCode;
            return orderCode;
        }

        /// <summary>
        /// From here on every method uses the new object, and the event forwards it to the dialog
        /// so that the communication pages follow.
        /// </summary>
        private void WizardTargetObjectChanged(IPCMNavigatorStructureObject nso)
        {
            iedNso = nso;
            if (SetTargetObjectChanged != null)
            {
                SetTargetObjectChanged(nso);
            }
        }

        /// <summary>
        /// Adds a view model and attaches the button handlers already subscribed.
        /// </summary>
        private void AddViewModel(string pageId, IViewModel viewModel)
        {
            // Holding the lock ties the add to subscription: handlers attached earlier are copied
            // here one by one, and handlers attached later are forwarded by the event's add
            // accessor. A duplicate page id makes Add throw.
            lock (viewModelsLock)
            {
                viewModels.Add(pageId, viewModel);
                IUpdateWizardButtonStatus buttonStatus = viewModel as IUpdateWizardButtonStatus;
                if (buttonStatus != null && wizardTrailerButtonHandler != null)
                {
                    foreach (HandleWizardTrailerButtons handler in wizardTrailerButtonHandler.GetInvocationList())
                    {
                        buttonStatus.WizardTrailerButtonHandler += handler;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the thread-pool task started by GetPages. Each model is added as soon as it is
        /// built, so a failure partway through leaves the earlier ones in place. The exception is
        /// logged and false is returned, and the continuation stores that in isViewModelCreated.
        /// </summary>
        private bool CreateViewModels()
        {
            bool success = false;
            try
            {
                // Order code view model
                ILicenseModel model = LicenseModelFactory.GetModel(GetIEDProperty(iedNso));
                IRuleHandler[] ruleHandlers = RuleHandlerFactory.FetchRuleHandlers(iedNso);
                // The license model and rule handlers are built from the object's descriptor,
                // connection-pack root and language.
                OptionSelectionViewModel orderCodePageViewModel = new OptionSelectionViewModel(model) { RuleHandlers = ruleHandlers };
                AddViewModel("OrderCodePage", orderCodePageViewModel);

                // Configuration selection
                var configurationSelectionViewModel = new ConfigurationSelectionViewModel { IsStandardConfig = true };
                AddViewModel("ConfigurationSelectionPage", configurationSelectionViewModel);

                //Edition Selection
                var editionSelectionViewModel = new EditionSelectionViewModel { EditionOptions = EditionSelectionHelper.GetEditionOptions(), IsEnabled = true, SelectedEdition = Dyn_WizardUITexts.Edition_1 };
                // The edition model starts at Edition_1; OnPageEnter later replaces that with the
                // edition derived from the object.
                AddViewModel("EditionSelectionPage", editionSelectionViewModel);

                // Summary page
                WizardSelectionSummaryViewModel summaryPageViewModel = new WizardSelectionSummaryViewModel { IEDType = iedType };
                AddViewModel("WizardSummaryPage", summaryPageViewModel);
                success = true;
            }
            catch (Exception exception)
            {
                Log.Error(iedNso, exception, "Failed to create models for wizard pages.");
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Collects what the license model factory needs: the property descriptor of the object's
        /// type, the connection-pack root and the language.
        /// </summary>
        private static IIEDProperties GetIEDProperty(IPCMNavigatorStructureObject iedNso)
        {
            IPropertyDescriptor_v2 iedDescriptor = (iedNso.PCMObjectType as IPropertyDescriptorBroker).GetDescriptor() as IPropertyDescriptor_v2;
            string connPackRootDirectory = iedNso.ConnPackRootDirectory();
            return new IEDProperties
            {
                ConnPackRootDirectory = connPackRootDirectory,
                IEDDescriptor = iedDescriptor,
                Language = ConPackUtilities.ConPackUtilities.GetLanguage(iedNso)
            };
        }

        /// <summary>
        /// Picks the caption, subtitle and help keyword by page id, using the offline texts for the
        /// order-code page; unknown ids get empty strings. OnPageEnter sets the order-code texts
        /// again for online mode.
        /// </summary>
        private void SetPageProperties(TigerWizardPage tigerWizardPage)
        {
            if (tigerWizardPage == null) return;

            String pageId = tigerWizardPage.PageId;
            if (string.IsNullOrEmpty(pageId)) return;

            string pageCaptionTitle = string.Empty;
            string pageSubTitle = string.Empty;
            string pageHelpUri = string.Empty;

            switch (pageId)
            {
                case "OrderCodePage":
                    pageSubTitle = Dyn_WizardUITexts.OrderCodePage_SubTitle_Sel;
                    pageCaptionTitle = Dyn_WizardUITexts.OrderCodePage_CaptionTitle_Sel;
                    pageHelpUri = Dyn_WizardUITexts.OrderCodePage_Offline_help;
                    break;

                case "ConfigurationSelectionPage":
                    pageSubTitle = Dyn_WizardUITexts.Config_Selection_Page_SubTitle;
                    pageCaptionTitle = Dyn_WizardUITexts.Config_Selection_Page_Caption;
                    pageHelpUri = Dyn_WizardUITexts.Config_Selection_Page_Help;
                    break;

                case "EditionSelectionPage":
                    pageSubTitle = Dyn_WizardUITexts.Edition_Selection_Page_SubTitle;
                    pageCaptionTitle = Dyn_WizardUITexts.Edition_Selection_Page_Caption;
                    pageHelpUri = Dyn_WizardUITexts.Edition_Selection_Page_Help;
                    break;

                case "WizardSummaryPage":
                    pageSubTitle = Dyn_WizardUITexts.FinishPage_SubTitle;
                    pageCaptionTitle = Dyn_WizardUITexts.FinishPage_CaptionTitle;
                    pageHelpUri = Dyn_WizardUITexts.FinishPage_help;
                    break;

                default:
                    break;
            }

            tigerWizardPage.CaptionTitle = pageCaptionTitle;
            tigerWizardPage.SubTitle = pageSubTitle;
            tigerWizardPage.SetHelpInfo(pageHelpUri, HelpFileUri);
        }

        /// <summary>
        /// Blocks the calling thread for at most about two seconds, checking the flag after each
        /// one-second sleep. It returns whether or not creation has finished, so callers check the
        /// dictionary themselves.
        /// </summary>
        private void WaitForViewModelCreation()
        {
            if (isViewModelCreated) return;

            for (int i = 0; i < 2; i++)
            {
                // Wait for some more 1 second or so
                Thread.Sleep(1000);
                if (isViewModelCreated) return;
            }
        }

        /// <summary>
        /// Does nothing when the page is not a TigerWizardPage. Page properties are set after the
        /// control is added.
        /// </summary>
        private void AddPageControl(ITigerWizardPage tigerWizPage, UserControl viewUserControl)
        {
            if (tigerWizPage == null) return;
            CommonPageControl pageControl = new CommonPageControl { View = viewUserControl };
            TigerWizardPage tigerWizardPage = tigerWizPage as TigerWizardPage;
            if (tigerWizardPage == null) return;
            tigerWizardPage.AddUserControl(pageControl);
            SetPageProperties(tigerWizardPage);
        }

        /// <summary>
        /// Used when the offline order-code page has no valid code to show.
        /// </summary>
        private string GetDefaultOrderCode()
        {
            var iedDescriptor = (iedNso.PCMObjectType as IPropertyDescriptorBroker).GetDescriptor();
            return iedDescriptor.DefaultOrderCode;
        }
        #endregion
    }
}
