/*
 * Runs a four-page configuration wizard for an IED: online/offline choice, main code, option code
 * and summary. GetPages builds the page shells and the first page's view model at once, then
 * starts a background task that creates the other three view models. AddUserControlToPage waits up
 * to about two seconds for that task before attaching views. OnPageEnter moves the composition
 * code between the view models, the device (online mode) and the "CompositionCode" database
 * property. Leaving the option page joins "main+options" and passes it to
 * ApplicationUpdate.UpdateConfiguration; _viewModelsLock keeps background additions and
 * trailer-button subscriptions from interleaving.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Connectivity;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackGenUtilities.Progress;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackGenUtilities.WPF;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.CompositionCode;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.CompositionCode.Model;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Utility;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.Controls;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.Resources;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.Utility;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.WPF.View;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.WPF.ViewModel;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.ViewModel;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.WizardHandlers
{
  /// <summary>
  /// Class that handles the Tiger Wizard and the Wizard Pages
  /// </summary>
  internal class WizardHandler_IEC_640 : ITigerWizardHandler, IUpdateWizardButtonStatus, IDisposable
  {
    /// <summary>
    /// Page id to view model, using the ids "OnlineOfflinePage", "MainCodePage", "OptionCodePage"
    /// and "WizardSummaryPage". The first is added by GetPages and the rest by CreateViewModels on
    /// a worker thread; the indexer lookups throughout throw KeyNotFoundException when an id is not
    /// yet registered.
    /// </summary>
    private readonly Dictionary<string, IViewModel> _viewModels = new Dictionary<string, IViewModel>();
    /// <summary>
    /// Serialises AddViewModel, the trailer-button add/remove accessors and the lookup in
    /// AddUserControlToPage.
    /// </summary>
    private readonly object _viewModelsLock = new object();

    private IPCMNavigatorStructureObject _iedNso;
    /// <summary>
    /// Fixed in the constructor and passed only to the summary view model.
    /// </summary>
    private readonly string _iedType;
    private ITigerWizardPage[] _wizardPages;
    /// <summary>
    /// Written by the continuation of the background creation task and polled by
    /// WaitForViewModelCreation on another thread.
    /// </summary>
    private bool _isViewModelCreated;
    /// <summary>
    /// Folder under the connectivity package root; GetHelpFileUri combines it with a language
    /// folder, a standard folder and HelpFileName.
    /// </summary>
    private const string HelpFilePath = "Documents";
    private const string HelpFileName = "IED Configuration Wizard REx640.chm";
    /// <summary>
    /// Current order; starts from the database or descriptor default and is replaced by the
    /// device's order info on entering the main code page online.
    /// </summary>
    private CompositionOrderInfo _compositionCode;

    public WizardHandler_IEC_640(IPCMNavigatorStructureObject iedNso)
    {
      _iedNso = iedNso;
      // Falls back to "Tiger" when there is no navigator object or it has no IEDType property.
      if (_iedNso == null || !_iedNso.Dso.HasProperty("IEDType"))
      {
        _iedType = "Tiger";
      }
      else
      {
        _iedType = _iedNso.Dso.GetPropertyValue("IEDType").ToString();
      }

      VersionInfo selectedVersinInfo = null;

      if(_iedNso != null)
      {
        // Version info comes from the object type's descriptor and stays null without a navigator
        // object.
        selectedVersinInfo = new VersionInfo((_iedNso.PCMObjectType as IPropertyDescriptorBroker).GetDescriptor() as IPropertyDescriptor_v2);
      }

      // The initial order details are the stored "CompositionCode" property, or the descriptor's
      // default order code when that property does not exist.
      _compositionCode = new CompositionOrderInfo { OrderDetails= GetCompositionCode(), VersionInfo = selectedVersinInfo};
      ProgressBarController = new ProgressBarController(true, 5);
			
    }

    /// <summary>
    /// HelpFileUri is resolved first because the first page's SetHelpInfo needs it. Only the
    /// online/offline page gets a control here; the other three pages are returned empty and are
    /// filled by AddUserControlToPage once their view models exist.
    /// </summary>
    ITigerWizardPage[] ITigerWizardHandler.GetPages()
    {
      this.HelpFileUri = GetHelpFileUri();

      TigerWizardPage onlineOfflinePage = new TigerWizardPage("OnlineOfflinePage");

      // The wizard starts in offline mode; the note text and IsPCM600 both depend on whether the
      // object is an SAB600.
      var onlineOfflineViewModel = new OnlineOfflineSelectionViewModel
      {
				OfflineMode = true,
				Note = _iedNso.IsSAB600() ? Resources.Dyn_WizardUITexts.label1_COM600_Text : Resources.Dyn_WizardUITexts.label1_Text,
				IsPCM600 = !_iedNso.IsSAB600()
			};
      // Added before the background task starts, so this entry exists before any other view model.
      _viewModels.Add("OnlineOfflinePage", onlineOfflineViewModel);

			var onlineOfflineView = new CommonPageControl()
      {
        View = new OnlineOfflineSelection
        {
          DataContext = onlineOfflineViewModel
        }
      };
      onlineOfflinePage.AddUserControl(onlineOfflineView);
      onlineOfflinePage.CaptionTitle = Resources.Dyn_WizardUITexts.OnlineOfflinePage_CaptionTitle;
      onlineOfflinePage.SubTitle = Resources.Dyn_WizardUITexts.OnlineOfflinePage_SubTitle;
      onlineOfflinePage.Title = Resources.Dyn_WizardUITexts.OnlineOfflinePage_Title;
      onlineOfflinePage.SetHelpInfo(Resources.Dyn_WizardUITexts.OnlineOfflinePage_help, HelpFileUri);


      TigerWizardPage mainCodePage = new TigerWizardPage("MainCodePage");

      TigerWizardPage optionCodePage = new TigerWizardPage("OptionCodePage");

      TigerWizardPage wizardSummaryPage = new TigerWizardPage("WizardSummaryPage");

      _wizardPages = new ITigerWizardPage[]
      {
        onlineOfflinePage,
        mainCodePage,
        optionCodePage,
        wizardSummaryPage
      };

      // CreateViewModels runs on a thread pool thread and GetPages returns without waiting.
      // CreateViewModels catches its own exceptions, so the continuation reads a plain true or
      // false from t.Result.
      Task.Factory.StartNew(CreateViewModels)
        .ContinueWith(t =>
        {
          _isViewModelCreated = t.Result;
        });

      return _wizardPages;
    }

    /// <summary>
    /// Adding user controls to the Tiger wizard pages.
    /// </summary>
    /// <param name="currentPage"></param>
    public void AddUserControlToPage(ITigerWizardPage currentPage)
    {
      if (currentPage == null)
      {
        return;
      }

      string pageId = currentPage.PageId;
      if (string.IsNullOrEmpty(pageId))
      {
        return;
      }
			
      // Blocks the calling thread for up to about two seconds if creation has not finished.
      WaitForViewModelCreation();

      IViewModel viewModel;
      lock (_viewModelsLock)
      {
        // Returns early only when both hold: creation has not reported success and no view model
        // is registered for this id.
        if (_isViewModelCreated == false && _viewModels.ContainsKey(pageId) == false)
        {
          Log.Error(_iedNso, "Failed to add control to wizard page {0}.", pageId);
          return;
        }

        viewModel = _viewModels[pageId];
      }

      // The online/offline page has no case because its control was attached in GetPages; any
      // other id leaves the page unchanged.
      switch (pageId)
      {
        case "MainCodePage":
          var mainCodeViewControl = new MainCodePage_640
          {
            DataContext = viewModel
          };
          AddPageControl(currentPage, mainCodeViewControl);
          break;
        case "OptionCodePage":
          var optionCodeViewControl = new OptionCodePage_640
          {
            DataContext = viewModel
          };
          AddPageControl(currentPage, optionCodeViewControl);
          break;
        case "WizardSummaryPage":
          var summaryPage = new WizardSelectionSummary
          {
            DataContext = viewModel
          };
          AddPageControl(currentPage, summaryPage);
          break;
      }
    }

    /// <summary>
    /// Action to be taken when next is pressed in Tiger wizard
    /// </summary>
    /// <param name="currentPage"></param>
    /// <returns></returns>
    int ITigerWizardHandler.OnNextPageSelection(ITigerWizardPage currentPage)
    {
      // All paths return 0; only the option code page does any work on Next.
      if (currentPage.PageId.Equals("OnlineOfflinePage"))
      {
        return 0;
      }

      if (currentPage.PageId.Equals("OptionCodePage"))
      {
        var appUpdate = new ApplicationUpdate
				{
          IEDNso = _iedNso,
          UIThreadContext = UIThreadContext,
          ProgressController = ProgressBarController,
          CompositionCode = _compositionCode
        };
        // The order string is the main code and options code joined by '+', for example main "A1"
        // and options "B2" give "A1+B2".
        _compositionCode.OrderDetails = $"{GetMainCode()}+{GetOptionsCode()}";

        // A new list on every Next, so leaving the page repeatedly does not pile up options; each
        // category contributes one Option with its selected code and slot.
        _compositionCode.Options = new List<Option>();
        var optionCodeViewModel = (OptionCodeSelectionViewModel)_viewModels["OptionCodePage"];

        foreach(var category in optionCodeViewModel.SelectionCategories)
        {
          _compositionCode.Options.Add(new Option() { Code=category.SelectedOptionCode, Slot = category.Slot});
        }

        // Online means the first page's OfflineMode flag is cleared.
        bool isOnline = !((OnlineOfflineSelectionViewModel)_viewModels["OnlineOfflinePage"]).OfflineMode;
        var iedProperties = appUpdate.GetIedProperties();
        // The option page's own control is passed along with the properties and the online flag.
        appUpdate.UpdateConfiguration(_iedNso, iedProperties, isOnline, currentPage.AssociatedUserControl);
      }
      return 0;
    }

    /// <summary>
    /// Action to be taken when previous is pressed in Tiger wizard
    /// </summary>
    /// <param name="currentPage"></param>
    /// <returns></returns>
    int ITigerWizardHandler.OnPrevPageSelection(ITigerWizardPage currentPage)
    {
      return 0;
    }

    /// <summary>
    /// Each page refreshes its view model from the current state on every entry, so going back and
    /// forth re-reads the codes.
    /// </summary>
    void ITigerWizardHandler.OnPageEnter(ITigerWizardPage currentPage)
    {
      if (currentPage.PageId.Equals("MainCodePage"))
      {
        var helpFileUrl = GetHelpFileUri();
        var isOfflineMode = ((OnlineOfflineSelectionViewModel)_viewModels["OnlineOfflinePage"]).OfflineMode;
        var mainCodeViewModel = (MainCodeSelectionViewModel)_viewModels[currentPage.PageId];

        // Main code editing is only enabled in offline mode.
        mainCodeViewModel.IsEnabled = isOfflineMode;
        TigerWizardPage mainCodeWizardPage = (TigerWizardPage)currentPage;
				

        // Reset on each entry, so a failed online read on an earlier visit does not keep the page
        // disabled.
        mainCodeWizardPage.IsEnabled = true;
        
        var appUpdate = new ApplicationUpdate
        {
          IEDNso = _iedNso,
          UIThreadContext = UIThreadContext,
          ProgressController = ProgressBarController,
          CompositionCode = _compositionCode
        };

        var iedProperties = appUpdate.GetIedProperties();

        if (isOfflineMode == false)
        {
          mainCodeWizardPage.CaptionTitle = Resources.Dyn_WizardUITexts.CompositionCodePage_CaptionTitle_Gen;
          mainCodeWizardPage.SubTitle = Resources.Dyn_WizardUITexts.CompositionCodePage_SubTitle_Gen;
          mainCodeWizardPage.SetHelpInfo(Resources.Dyn_WizardUITexts.OrderCodePage_Online_help, helpFileUrl);
          mainCodeViewModel.PageInformation = Resources.Dyn_WizardUITexts.CompositionCodePageOnlineInformation;

          // Cleared first so no stale offline code stays visible if the device read fails.
          mainCodeViewModel.MainCode = string.Empty;

          // The dispatcher is disposed as soon as the order info has been read.
          using (var communicationDispatcher = _iedNso.GetCommunicationDispatcher())
          {
            var orderInfo = communicationDispatcher.GetService<IOrderInfoReader>().Read(_iedNso, null);
            // The "as" cast yields null when the reader returns something other than a
            // CompositionOrderInfo; that case disables the page below.
            _compositionCode = orderInfo as CompositionOrderInfo;
          }

          if (_compositionCode != null)
          {
            // The part before the first '+' becomes the main code; the full order string goes to
            // the option view model, and SetCompositionCode then stores the device's code in the
            // database.
            mainCodeViewModel.MainCode = _compositionCode.OrderDetails.Split('+')[0];
            ((OptionCodeSelectionViewModel)_viewModels["OptionCodePage"]).OptionsCode = _compositionCode.OrderDetails;
            SetCompositionCode();
          }
          else
          {
            mainCodeWizardPage.IsEnabled = false;
          }
        }
        else
        {
          mainCodeWizardPage.CaptionTitle = Resources.Dyn_WizardUITexts.CompositionCodePage_CaptionTitle_Sel;
          mainCodeWizardPage.SubTitle = Resources.Dyn_WizardUITexts.CompositionCodePage_SubTitle_Sel;
          mainCodeWizardPage.SetHelpInfo(Resources.Dyn_WizardUITexts.OrderCodePage_Offline_help, helpFileUrl);
          mainCodeViewModel.PageInformation = Resources.Dyn_WizardUITexts.CompositionCodePageOfflineInformation;
          // An existing main code is kept only if it is non-empty and every digit is valid; if any
          // digit has IsValidOption false, the default from the IED properties replaces the whole
          // code.
          mainCodeViewModel.MainCode = !string.IsNullOrEmpty(mainCodeViewModel.MainCode) && !mainCodeViewModel.SelectionDigits.Any(option => option.IsValidOption == false)
            ? mainCodeViewModel.MainCode
            : CompositionOptionsHandler.FetchDefaultCompositionCode(iedProperties);
        }
      }
      else if (currentPage.PageId.Equals("OptionCodePage"))
      {
        var optionCodeWizardPage = (TigerWizardPage)currentPage;
        var optionCodeViewModel = (OptionCodeSelectionViewModel)_viewModels[currentPage.PageId];
        var mainCode = ((MainCodeSelectionViewModel)_viewModels["MainCodePage"]).MainCode;
        // Only the options part of the stored order is kept; it is rejoined below with the main
        // code chosen on the previous page.
        var optionsCode = CompositionOptionsHandler.GetOptionsCode(_compositionCode.OrderDetails);

        // Option editing is only enabled in offline mode.
        optionCodeViewModel.IsEnabled = ((OnlineOfflineSelectionViewModel)_viewModels["OnlineOfflinePage"]).OfflineMode;

        // Updated before the ApplicationUpdate is created, so the object it receives already holds
        // the current main code.
        _compositionCode.OrderDetails = $"{mainCode}+{optionsCode}";
        var appUpdate = new ApplicationUpdate
        {
          IEDNso = _iedNso,
          UIThreadContext = UIThreadContext,
          ProgressController = ProgressBarController,
          CompositionCode = _compositionCode
        };
        var iedProperties = appUpdate.GetIedProperties();

        // These are the selection texts, set in both online and offline mode.
        optionCodeWizardPage.CaptionTitle = Resources.Dyn_WizardUITexts.CompositionCodePage_CaptionTitle_Sel;
        optionCodeWizardPage.SubTitle = Resources.Dyn_WizardUITexts.CompositionCodePage_SubTitle_Sel;
        optionCodeWizardPage.SetHelpInfo(Resources.Dyn_WizardUITexts.OrderCodePage_Offline_help, GetHelpFileUri());
        optionCodeViewModel.PageInformation = Resources.Dyn_WizardUITexts.CompositionCodePageOfflineInformation;

        // Same keep-or-default rule as the main code: the existing options code survives only if
        // it is non-empty and every category is valid.
        optionCodeViewModel.OptionsCode = !string.IsNullOrEmpty(optionCodeViewModel.OptionsCode) && !optionCodeViewModel.SelectionCategories.Any(category => category.IsValidCategory == false)
          ? optionCodeViewModel.OptionsCode
          : CompositionOptionsHandler.FetchDefaultOptionsCode(iedProperties);

        optionCodeViewModel.MainCode = mainCode;
      }
      else if (currentPage.PageId.Equals("WizardSummaryPage"))
      {
        // Empty when the object has no IP property.
        string ipAddress = string.Empty;
        if (_iedNso.Dso.HasProperty("IP"))
        {
          ipAddress = (string)_iedNso.Dso.GetPropertyValue("IP");
        }

        // Persists the current order before it is shown, so the summary matches the database.
        SetCompositionCode();

        var orderNumber = _compositionCode.OrderDetails;
        var productVersion = ConPackUtilities.Order.VersionInfo.GetProductVersion(_iedNso);

        WizardSelectionSummaryViewModel selectionSummaryViewModel = (WizardSelectionSummaryViewModel)_viewModels[currentPage.PageId];
        selectionSummaryViewModel.IPAddress = ipAddress;
        selectionSummaryViewModel.OrderNumber = orderNumber;
        selectionSummaryViewModel.ProductVersion = productVersion;
      }

    }

    /// <summary>
    /// Disposes each view model that implements IDisposable; the dictionary itself is left
    /// populated.
    /// </summary>
    public void Dispose()
    {
      if(_viewModels != null)
      {
        foreach(var viewModel in _viewModels)
        {
          if(viewModel.Value is IDisposable viewModelInstance)
          {
            viewModelInstance.Dispose();
          }
        }
      }
    }

    public ProgressBarController ProgressBarController
    {
      get; set;
    }

    public SynchronizationContext UIThreadContext
    {
      get; set;
    }

    public event HandleSetTargetObject SetTargetObjectChanged;
    /// <summary>
    /// Private delegate that keeps the current subscribers so AddViewModel can attach them to view
    /// models created later.
    /// </summary>
    private event HandleWizardTrailerButtons _wizardTrailerButtonHandler;

    /// <summary>
    /// A handler is attached both to this handler's own event and to every view model that exposes
    /// button status. Removing one detaches it from all of them. View models added later receive
    /// the handlers attached at that time.
    /// </summary>
    public event HandleWizardTrailerButtons WizardTrailerButtonHandler
    {
      add
      {
        // Holding the lock while adding means a view model registered concurrently gets the
        // handler exactly once: either this loop finds it, or AddViewModel copies the handler from
        // the delegate.
        lock (_viewModelsLock)
        {
          _wizardTrailerButtonHandler += value;
          foreach (var vm in _viewModels)
          {
            if (vm.Value is IUpdateWizardButtonStatus)
            {
              ((IUpdateWizardButtonStatus)vm.Value).WizardTrailerButtonHandler += value;
            }
          }
        }
      }
      remove
      {
        // Same lock as add, so a handler cannot be detached from the delegate while AddViewModel
        // is copying it to a new view model.
        lock (_viewModelsLock)
        {
          _wizardTrailerButtonHandler -= value;
          foreach (var vm in _viewModels)
          {
            if (vm.Value is IUpdateWizardButtonStatus)
            {
              ((IUpdateWizardButtonStatus)vm.Value).WizardTrailerButtonHandler -= value;
            }
          }
        }
      }
    }
    /// <summary>
    /// Resolved in GetPages and reused by SetPageProperties for every page.
    /// </summary>
    public string HelpFileUri { get; private set; }

    /// <summary>
    /// Tries, in order, language plus standard, language plus "IEC", "EN" plus standard, then "EN"
    /// plus "IEC". The last candidate is returned whether or not that file exists. Any exception is
    /// logged and rethrown as FileNotFoundException with the original exception as its inner
    /// exception.
    /// </summary>
    private string GetHelpFileUri()
    {
      string helpFilePath = _iedNso.ConnPackRootDirectory();
      string uri = string.Empty;
      try
      {
        if (_iedNso != null)
        {
          uri = Path.Combine(Path.Combine(Path.Combine(Path.Combine(helpFilePath,
            HelpFilePath),
            ConPackUtilities.ConPackUtilities.GetLanguage(_iedNso)),
            ConPackUtilities.ConPackUtilities.GetStandard(_iedNso)), HelpFileName);

          // For language L and standard S the first candidate is Documents\L\S\HelpFileName; the
          // next one swaps S for "IEC".
          if (!File.Exists(uri))
          {
            uri = Path.Combine(Path.Combine(Path.Combine(Path.Combine(helpFilePath,
              HelpFilePath),
              ConPackUtilities.ConPackUtilities.GetLanguage(_iedNso)),
              "IEC"), HelpFileName);

            if (!File.Exists(uri))
            {
               uri = Path.Combine(Path.Combine(Path.Combine(Path.Combine(helpFilePath,
              HelpFilePath),
              "EN"),
              ConPackUtilities.ConPackUtilities.GetStandard(_iedNso)), HelpFileName);
            }

            if (!File.Exists(uri))
            {
               uri = Path.Combine(Path.Combine(Path.Combine(Path.Combine(helpFilePath,
              HelpFilePath),
              "EN"),
              "IEC"), HelpFileName);
            }
          }           
        }
      }
      catch(Exception ex)
      {
        Log.Information(_iedNso, Resources.Dyn_WizardUITexts.noLocalization);
        throw new System.IO.FileNotFoundException(Resources.Dyn_WizardUITexts.noLocalization, ex);
      }

      return uri;
    }
		
    /// <summary>
    ///     Get the main code from the Wizard.
    /// </summary>
    /// <returns></returns>
    private string GetMainCode()
    {
      // Throws InvalidCastException if the registered view model is of another type.
      return ((MainCodeSelectionViewModel)_viewModels["MainCodePage"]).MainCode;
    }

    /// <summary>
    ///     Get the options code from the Wizard.
    /// </summary>
    /// <returns></returns>
    private string GetOptionsCode()
    {
      return ((OptionCodeSelectionViewModel)_viewModels["OptionCodePage"]).OptionsCode;
    }

    /// <summary>
    ///     Get the default composition code.
    /// </summary>
    /// <returns></returns>
    private string GetDefaultCompositionCode()
    {
      var descriptorBroker = (IPropertyDescriptorBroker)_iedNso.PCMObjectType;
      // Returns an empty string when the object type is null.
      return descriptorBroker != null ? descriptorBroker.GetDescriptor().DefaultOrderCode : string.Empty;
    }

    /// <summary>
    ///     Gets the composition code from the database.
    /// </summary>
    /// <returns></returns>
    private string GetCompositionCode()
    {
      // Used both for the initial order and by the background creation task, so both start from
      // the same stored value.
      return _iedNso.Dso.HasProperty("CompositionCode") ? _iedNso.Dso.GetPropertyValue("CompositionCode").ToString() : GetDefaultCompositionCode();
    }

    /// <summary>
    ///     Sets the composition code in project database.
    /// </summary>
    private void SetCompositionCode()
    {
      // Creates the string property the first time the code is written.
      if (!_iedNso.Dso.HasProperty("CompositionCode"))
      {
        _iedNso.Dso.CreatePropertySpec(new DRAVEVIO.PCM.Data.PropertySpec("CompositionCode", typeof(string)));
      }

      _iedNso.Dso.SetPropertyValue("CompositionCode", _compositionCode.OrderDetails);
    }
		
    /// <summary>
    /// Creates the view models required in the tiger wizard.
    /// </summary>
    /// <returns>True or False depending on success of creation</returns>
    private bool CreateViewModels()
    {
      try
      {
        var iedType = _iedNso.PCMObjectType as IPropertyDescriptorBroker;
        var selectedVersinInfo = new VersionInfo(iedType.GetDescriptor() as IPropertyDescriptor_v2);

        var appUpdate = new ApplicationUpdate
        {
          IEDNso = _iedNso,
          UIThreadContext = UIThreadContext,
          ProgressController = ProgressBarController,
          CompositionCode = new CompositionOrderInfo { OrderDetails = GetCompositionCode(), VersionInfo = selectedVersinInfo }
        };
        var iedProperties = appUpdate.GetIedProperties();
        var mainCodeOptions = CompositionOptionsHandler.FetchMainCodeOptions(iedProperties);
        var defaultCompositionCode = CompositionOptionsHandler.FetchDefaultCompositionCode(iedProperties);
        var optionCodeOptions = CompositionOptionsHandler.FetchOptionCodeOptions(iedProperties);

        // The main code view model receives the allowed options per digit and the default code.
        var mainCodeViewModel = new MainCodeSelectionViewModel(mainCodeOptions, defaultCompositionCode);
        AddViewModel("MainCodePage", mainCodeViewModel);

        var optionCategories = CompositionOptionsHandler.FetchOptionCodeOptions(iedProperties);
        var defaultOptionCode = CompositionOptionsHandler.FetchDefaultOptionsCode(iedProperties);

        // The option view model receives the categories, the default options code and the option
        // list.
        var optionCodeViewModel = new OptionCodeSelectionViewModel(optionCategories, defaultOptionCode, optionCodeOptions);
        AddViewModel("OptionCodePage", optionCodeViewModel);

        var finishPageViewModel = new WizardSelectionSummaryViewModel()
        {
          IEDType = _iedType
        };
        AddViewModel("WizardSummaryPage", finishPageViewModel);

        return true;
      }
      catch(Exception ex)
      {
        Log.Error(_iedNso, ex, "Failed to create models for wizard pages.");
        return false;
      }
    }

    /// <summary>
    /// Adds a view model and attaches the button handlers already subscribed.
    /// </summary>
    private void AddViewModel(string pageId, IViewModel viewModel)
    {
      lock (_viewModelsLock)
      {
        _viewModels.Add(pageId, viewModel);
        if (viewModel is IUpdateWizardButtonStatus buttonStatus && _wizardTrailerButtonHandler != null)
        {
          // GetInvocationList splits the multicast delegate so each subscriber is attached to the
          // view model individually.
          foreach (HandleWizardTrailerButtons handler in _wizardTrailerButtonHandler.GetInvocationList())
          {
            buttonStatus.WizardTrailerButtonHandler += handler;
          }
        }
      }
    }

    /// <summary>
    /// Set properties for the wizard page
    /// </summary>
    /// <param name="tigerWizardPage">The tiger wizard page for which the properties are to be set</param>
    private void SetPageProperties(TigerWizardPage tigerWizardPage)
    {
      if (tigerWizardPage == null)
      {
        return;
      }

      var pageId = tigerWizardPage.PageId;
      if (string.IsNullOrEmpty(pageId))
      {
        return;
      }

      var subTitle = string.Empty;
      var captionTitle = string.Empty;
      var helpText = string.Empty;
      
      switch (pageId)
      {
        case "MainCodePage":
          subTitle = Resources.Dyn_WizardUITexts.CompositionCodePage_SubTitle_Sel;
          captionTitle = Resources.Dyn_WizardUITexts.CompositionCodePage_CaptionTitle_Sel;
          helpText = Resources.Dyn_WizardUITexts.OrderCodePage_Offline_help;
          break;
        case "OptionCodePage":
          subTitle = Resources.Dyn_WizardUITexts.CompositionCodePage_SubTitle_Sel;
          captionTitle = Resources.Dyn_WizardUITexts.CompositionCodePage_CaptionTitle_Sel;
          helpText = Resources.Dyn_WizardUITexts.OrderCodePage_Offline_help;
          break;
        case "ConfigurationSelectionPage":
          subTitle = Resources.Dyn_WizardUITexts.Config_Selection_Page_SubTitle;
          captionTitle = Resources.Dyn_WizardUITexts.Config_Selection_Page_Caption;
          helpText = Resources.Dyn_WizardUITexts.Config_Selection_Page_Help;
          break;
        case "EditionSelectionPage":
          subTitle = Resources.Dyn_WizardUITexts.Edition_Selection_Page_SubTitle;
          captionTitle = Resources.Dyn_WizardUITexts.Edition_Selection_Page_Caption;
          helpText = Resources.Dyn_WizardUITexts.Edition_Selection_Page_Help;
          break;
        case "WizardSummaryPage":
          subTitle = Resources.Dyn_WizardUITexts.FinishPage_SubTitle;
          captionTitle = Resources.Dyn_WizardUITexts.FinishPage_CaptionTitle;
          helpText = Resources.Dyn_WizardUITexts.FinishPage_help;
          break;
      }

      tigerWizardPage.CaptionTitle = captionTitle;
      tigerWizardPage.SubTitle = subTitle;
      tigerWizardPage.SetHelpInfo(helpText, HelpFileUri);
    }

    /// <summary>
    /// Polls twice at one-second intervals and then returns whether or not creation finished; a
    /// failed creation also waits the full two seconds, and the caller decides what to do.
    /// </summary>
    private void WaitForViewModelCreation()
    {
      if(_isViewModelCreated == true)
      {
        return;
      }

      for (int i = 0; i < 2; i++)
      {
        Thread.Sleep(1000);
        if (_isViewModelCreated)
        {
          return;
        }
      }
    }
		
    /// <summary>
    /// Adds the user control to a page.
    /// </summary>
    /// <param name="tigerWizPage">The page.</param>
    /// <param name="viewUserControl">The user control.</param>
    private void AddPageControl(ITigerWizardPage tigerWizPage, System.Windows.Controls.UserControl viewUserControl)
    {
      // A null page, or one that is not a TigerWizardPage, is ignored and gets no control.
      if (tigerWizPage == null)
        return;

      var view = new CommonPageControl()
      {
        View = viewUserControl
      };

      var page = tigerWizPage as TigerWizardPage;
			
      if(page == null)
      {
        return;
      }

      page.AddUserControl(view);
      // Applies the per-page texts after the control is attached; OnPageEnter can later replace
      // them for the main code page.
      SetPageProperties(page);
    }
  }
}
