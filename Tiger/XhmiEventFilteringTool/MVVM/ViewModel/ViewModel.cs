/*
 * Builds a searchable WPF tree of event containers and their signals, grouped under category
 * nodes, and filters it from a search command. Loading happens on the first `TreeView` read or an
 * explicit `LoadTreeView` call. That sets the UI culture, walks the model's containers into nodes
 * kept in `_roots`, and pushes each top-level node through the dispatcher into `_visibleRoots`,
 * which backs a sorted `ListCollectionView`. Loading also ranks signal type names into predefined
 * tokens, then raises `Initialized` and sets `IsInitialized`, which is what enables searching.
 * Searches run on the thread pool under `_searchLock` and move top-level nodes between the visible
 * collection and `_filteredRoots`. A naming-setting change renames container nodes, and `Dispose`
 * unsubscribes from that notification and disposes the nodes and model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering.UIControls;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.FI.Tiger.AutoSynchronizerTool.Progress_dialog;
using DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.MVVM.ViewModel.TreeView;
using DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.MVVM.Model;

namespace DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.MVVM.ViewModel
{
    /// <summary>
    /// Implements `IDisposable` so the subscription to the user management setting event and the
    /// node and model resources can be released.
    /// </summary>
    public class ViewModel:IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Used for kernel access: the "UMS" service lookup and the kernel debug-mode check.
        /// </summary>
        private readonly IPCMNavigatorStructureObject _nso;
        /// <summary>
        /// The same view instance is returned by every call to `LoadTreeView` and every read of
        /// `TreeView`; it sees whatever is currently in `_visibleRoots`.
        /// </summary>
        private readonly ListCollectionView _treeView;
        /// <summary>
        /// Supplies the UI culture, the function naming style and the setting-change notifications.
        /// </summary>
        private readonly IPCMUserManagement_v3 _userManagement;
        private readonly Model.Model _model;

        /// <summary>
        /// Field initializers run before any constructor body, so `_visibleRoots` already exists
        /// here. The view sorts by `NodeComparer` whatever order nodes are added in.
        /// </summary>
        private ViewModel()
        {
            _treeView = new ListCollectionView(_visibleRoots) {CustomSort = new NodeComparer()};            
        }

        /// <summary>
        /// Throws `InvalidCastException` from `GetUserManagementTool` if the "UMS" tool is absent
        /// or of another type. The event subscription made here is removed in `Dispose`.
        /// </summary>
        public ViewModel(IPCMNavigatorStructureObject nso) : this()
        {
            _nso = nso; 
            _model = new Model.Model(nso);
            _userManagement = GetUserManagementTool();            
            _userManagement.systemSettingChanged += SystemSettingChangedInPCM600;
        }
                
        /// <summary>
        /// Filled once per `LoadTreeView` by `SetPredfinedSearchTokens`.
        /// </summary>
        public ObservableCollection<PredefinedSearchToken> PredefinedSearchTokens => _tokens;

        /// <summary>
        /// Only a naming change causes work. Language, symbol standard and FB naming style are
        /// accepted with no action. Any other setting type throws inside this handler.
        /// </summary>
        private void SystemSettingChangedInPCM600(SystemSettingChangedEventArgs e)
        {
            switch (e.SystemSettingType)
            {
                case SystemSetting.Language:
                    break;
                case SystemSetting.Naming:
                    UpdateNamingStyle();
                    break;
                case SystemSetting.SymbolStandard:
                    break;
                case SystemSetting.FBNamingStyle:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Skips entirely until at least one container has been collected and the first one is v2.
        /// Every `ContainerNode` at any depth, including those under hidden roots, is renamed from
        /// its block's type using the style current at call time.
        /// </summary>
        private void UpdateNamingStyle()
        {
            if(!IsNamingSchemeSupported()) return;
            
            foreach (TreeViewNode root in _roots)
            {
                foreach (TreeViewNode node in root.Descendants())
                {
                    if (!(node is ContainerNode))
                    {
                        continue;
                    }

                    ContainerNode containerNode = node as ContainerNode;
                    var containerType_v1 = containerNode.EventFunctionBlock.FunctionBlockType;
                    containerNode.Name = GetNameAccordingToCurrentStyle(containerType_v1);                    
                }
            }
        }

        /// <summary>
        /// Sets each container to the single name for one terminology: IEC gives `IecName`, ANSI
        /// gives `AnsiName`, GENERAL gives the plain `Name`. Containers whose type is not v2 keep
        /// their name.
        /// </summary>
        private void UpdateNamingScheme(Terminology symbolStandard)
        {
            if (!IsNamingSchemeSupported()) return;

            foreach (TreeViewNode root in _roots)
            {
                foreach (TreeViewNode node in root.Descendants())
                {
                    if (!(node is ContainerNode))
                    {
                        continue;
                    }

                    var containerNode = node as ContainerNode;
                    var containerType_v2 = containerNode.EventFunctionBlock.FunctionBlockType as IEventContainerType_v2;

                    if (containerType_v2 == null) continue;
                    
                    switch (symbolStandard)
                    {                        
                        case Terminology.IEC:
                            containerNode.Name = containerType_v2.IecName;
                            break;
                        case Terminology.ANSI:
                            containerNode.Name = containerType_v2.AnsiName;
                            break;
                        case Terminology.GENERAL:
                            containerNode.Name = containerType_v2.Name;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException("symbolStandard");
                    }
                }
            }
        }

        /// <summary>
        /// The answer rests on the first collected container alone. It is false before the tree is
        /// loaded, or when that container's type lacks the v2 interface.
        /// </summary>
        private bool IsNamingSchemeSupported()
        {
            var namingSchemeCheckContainer = _functions.FirstOrDefault();
            
            if (namingSchemeCheckContainer == null)
            {                
                return false;
            }
            if (!(namingSchemeCheckContainer.FunctionBlockType is IEventContainerType_v2))
            {                
                return false;
            }

            return true;
        }

        /// <summary>
        /// The `as` cast yields null both when the lookup returns nothing of that type and when it
        /// returns null, so either case ends in the exception below.
        /// </summary>
        private IPCMUserManagement_v3 GetUserManagementTool()
        {
            var serviceTool = _nso.Kernel.GetServiceTool("UMS");
            var userManagement = serviceTool as IPCMUserManagement_v3;
            if (userManagement == null)
            {
                string message = "Could not cast service tool UMS to IPCMUserManagement_v3.";
                throw new InvalidCastException(message);
            }
            return userManagement;
        }
        
        public ICollection<EventContainer> EventContainers => _functions;

        /// <summary>
        /// The culture is set first so the resource strings formatted for the tokens use the user's
        /// culture. Errors are reported, not rethrown. The `finally` block always marks the model
        /// initialized, so a failed load is not retried by the `TreeView` getter and still returns
        /// the view.
        /// </summary>
        public ListCollectionView LoadTreeView()
        {
            try
            {
                SetUICulture();        
                InitializeTreeView();            
                SetPredfinedSearchTokens();               
            }
            catch (Exception ex)
            {
                string errorMessage =
                    $"XhmiEventFilteringTool: Failed to load the tree view. {ex.Message} {ex.StackTrace}";
                new PCMToolMessage(errorMessage, Category.Exception);                
            }
            finally
            {
                OnInitialized();
            }
            return _treeView;
        }

        /// <summary>
        /// Collects every signal type name across all containers, groups duplicates, and orders
        /// them by count descending, then name ascending. For example, names A, B, A give A with 2
        /// first, then B with 1. Tokens are appended, not replaced.
        /// </summary>
        private void SetPredfinedSearchTokens()
        {
            List<string> tokenList = new List<string>();
            foreach (var container in _functions)
            {
                foreach (var signal in container.Signals)
                {
                    tokenList.Add(signal.SignalType.Name);
                }
            }

            var result =                 
                from name in tokenList
                group name by name into g
                orderby g.Count() descending, g.Key ascending
                select new {Name = g.Key, Count = g.Count()};

            foreach (var tokenInfo in result)
            {
                string name = tokenInfo.Name;
                // A count of exactly 1 uses the singular resource format; every other count uses
                // the plural one.
                string countString = tokenInfo.Count == 1 ? 
                    string.Format(Resources.PredefinedTokenOccurence, tokenInfo.Count) : 
                    string.Format(Resources.PredefinedTokenOccurences, tokenInfo.Count);

                _tokens.Add(new PredefinedSearchToken(name, countString));
            }
        }

        public event EventHandler Initialized;
        /// <summary>
        /// Handlers run before `IsInitialized` is set, so a handler reading `IsInitialized` or
        /// `CanSearch` still sees false.
        /// </summary>
        private void OnInitialized()
        {
            var handler = Initialized;
            if (handler != null) handler(this, EventArgs.Empty);
            IsInitialized = true;
        }
        
        private bool _disposed;        
        /// <summary>
        /// What the bound view shows. It is changed through the application dispatcher, except when
        /// the caller is already on the dispatcher thread.
        /// </summary>
        private readonly ObservableCollection<TreeViewNode> _visibleRoots = new ObservableCollection<TreeViewNode>();
        /// <summary>
        /// Every top-level node ever built, visible or not. Searches, renaming and disposal iterate
        /// this list.
        /// </summary>
        private readonly List<TreeViewNode> _roots = new List<TreeViewNode>();
        /// <summary>
        /// Top-level nodes currently removed from `_visibleRoots` because their filter left no
        /// children. Lets a later search re-add them exactly once.
        /// </summary>
        private readonly HashSet<TreeViewNode> _filteredRoots = new HashSet<TreeViewNode>();
        private readonly List<EventContainer> _functions = new List<EventContainer>();
        /// <summary>
        /// Serializes the thread-pool search bodies so two searches never filter the nodes at the
        /// same time.
        /// </summary>
        private readonly object _searchLock = new object();        
        private bool _isTreeViewEnabled = true;
        private readonly ObservableCollection<PredefinedSearchToken> _tokens = new ObservableCollection<PredefinedSearchToken>();
        private bool _isInitialized;

        public bool IsInitialized
        {
            get { return _isInitialized; }
            private set { _isInitialized = value; }
        }

        public event EventHandler<ProgressChangedEventArgs> InitProgressChanged;
        
        /// <summary>
        /// The percentage is raised on the thread that runs `InitializeTreeView`, not necessarily
        /// the UI thread.
        /// </summary>
        private void OnInitProgressChanged(int percent)
        {            
            var handler = InitProgressChanged;
            if (handler != null)
            {
                handler(this, new ProgressChangedEventArgs(percent, null));
            }
        }
       
        /// <summary>
        /// For each model container, this resolves its category chain, creates a `ContainerNode`
        /// named by the current style, adds one `EventNode` per signal, and attaches it under the
        /// deepest category or as a top-level node. Only after all containers are built is each
        /// root initialized and handed to the UI. On an exception, the nodes built so far stay in
        /// `_roots` and `_functions`.
        /// </summary>
        private void InitializeTreeView()
        {
            var stopWatch = Stopwatch.StartNew();
            
            try
            {                
                // Keyed by category name alone, so the same name on different parent paths reuses
                // the first node created.
                Dictionary<string, TreeViewNode> categoryMappings = new Dictionary<string, TreeViewNode>();
                // The model's containers are enumerated twice, once here and once by the loop.
                // When the count is zero the loop never runs, so `ReportProgresss` never divides
                // by zero.
                int itemCount = _model.EventContainers.Count();
                int currentItem = 0;
                foreach (var container in _model.EventContainers)
                {                    
                    var root = GetCategoryItem(container, categoryMappings);
                    var containerName = GetNameAccordingToCurrentStyle(container.FunctionBlockType);
                    var containerItem = new ContainerNode(containerName, container) {SortIndex = container.SortIndex};

                    foreach (var signal in container.Signals)
                    {
                        var node = new EventNode(signal.SignalType.Name, signal);
                        containerItem.AddChild(node);
                    }
                    
                    if (root != null)
                    {
                        root.AddChild(containerItem);
                    }
                    else
                    {
                        _roots.Add(containerItem);
                    }

                    _functions.Add(container);
                    ReportProgresss(ref currentItem, itemCount);
                }

                foreach (var localRoot in _roots)
                {               
                    localRoot.Initialize();                    
                    // `Dispatcher.Invoke` waits until the UI thread has added the root, so the
                    // view never observes a root before its `Initialize` has run.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.DataBind, new Action(() => _visibleRoots.Add(localRoot)));
                }                
            }
            catch (Exception ex)
            {                
                new PCMToolMessage($"xHMI Event Filtering Tool: InitializeTreeView failed. {ex.Message} {ex.StackTrace}", Category.Exception);
                BreakIfDebugging();
            }
            finally
            {
                stopWatch.Stop();
                Debug.WriteLine($"xHMI Event Filtering Tool: InitializeTreeView, duration {stopWatch.ElapsedMilliseconds} ms.");
            }
        }

        /// <summary>
        /// Non-v2 types use their plain `Name`. For v2, the style is read from user management on
        /// each call. Example with Name "ABC", AnsiName "12", IecName "Q", InstanceNumber 3: FB
        /// gives "ABC: 3", FB_IEC gives "ABC(Q): 3", FB_ANSI gives "ABC(12): 3", and FB_IEC_ANSI
        /// gives "ABC(12; Q): 3", with ANSI before IEC.
        /// </summary>
        private string GetNameAccordingToCurrentStyle(IEventContainerType eventContainerType)
        {
            if (!(eventContainerType is IEventContainerType_v2))
            {
                return eventContainerType.Name;
            }

            FunctionNamingStyle functionNamingStyle = _userManagement.GetFunctionNamingStyle();
            var containerType_v2 = eventContainerType as IEventContainerType_v2;
            string name;
            switch (functionNamingStyle)
            {
                case FunctionNamingStyle.FB:                    
                    name = GetNameByFunctionType(containerType_v2);
                    break;                
                case FunctionNamingStyle.FB_IEC:
                    name = GetNameByFunctionTypeAndIec(containerType_v2);
                    break;
                case FunctionNamingStyle.FB_ANSI:
                    name = GetNameByFunctionTypeAndAnsi(containerType_v2);                    
                    break;
                case FunctionNamingStyle.FB_IEC_ANSI:
                    name = GetNameByFunctionTypeIecAndAnsi(containerType_v2);                    
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return name;
        }

        /// <summary>
        /// If either name is missing, it falls back to the plain FB form, not to the one name that
        /// is present.
        /// </summary>
        private static string GetNameByFunctionTypeIecAndAnsi(IEventContainerType_v2 containerType_v2)
        {
            if (string.IsNullOrEmpty(containerType_v2.IecName) || string.IsNullOrEmpty(containerType_v2.AnsiName))
            {
                return GetNameByFunctionType(containerType_v2);
            }
            return $"{containerType_v2.Name}({containerType_v2.AnsiName}; {containerType_v2.IecName}): {containerType_v2.InstanceNumber}";
        }

        private static string GetNameByFunctionTypeAndAnsi(IEventContainerType_v2 containerType_v2)
        {
            if (string.IsNullOrEmpty(containerType_v2.AnsiName))
            {
                return GetNameByFunctionType(containerType_v2);
            }
            return $"{containerType_v2.Name}({containerType_v2.AnsiName}): {containerType_v2.InstanceNumber}";
        }

        private static string GetNameByFunctionType(IEventContainerType_v2 containerType_v2)
        {
            return $"{containerType_v2.Name}: {containerType_v2.InstanceNumber}";
        }

        private static string GetNameByFunctionTypeAndIec(IEventContainerType_v2 containerType_v2)
        {
            if (string.IsNullOrEmpty(containerType_v2.IecName))
            {
                return GetNameByFunctionType(containerType_v2);
            }
            return $"{containerType_v2.Name}({containerType_v2.IecName}): {containerType_v2.InstanceNumber}";
        }

        /// <summary>
        /// Advances the caller's counter through `ref` before computing the percentage.
        /// `Convert.ToInt32` rounds halves to even: 3 of 8 gives 37.5, reported as 38, and 1 of 8
        /// gives 12.5, reported as 12.
        /// </summary>
        private void ReportProgresss(ref int currentItem, int totalItems)
        {
            currentItem++;
            double percents = (currentItem / (double)totalItems)*100;
            OnInitProgressChanged(Convert.ToInt32(percents));                    
        }

        /// <summary>
        /// Each category in the list is one level deeper than the one before. Empty names are
        /// skipped without breaking the chain. A known name reuses its existing node without moving
        /// it, and the next new level attaches under that node. Returns the deepest node, or null
        /// when no category has a name, in which case the container becomes a top-level node.
        /// </summary>
        private TreeViewNode GetCategoryItem(EventContainer eventContainer, Dictionary<string, TreeViewNode> categoryMappings)
        {
            TreeViewNode root = null;
            TreeViewNode parent = null;
            foreach (var category in eventContainer.Categories)
            {
                if (string.IsNullOrEmpty(category.Name))
                {                    
                    continue;
                }
                if (categoryMappings.ContainsKey(category.Name))
                {
                    root = categoryMappings[category.Name];
                }
                else
                {
                    root = CreateNewCategoryItem(categoryMappings, parent, category);                    
                }
                parent = root;
            }
            return root;
        }

        /// <summary>
        /// With no parent the new node becomes a top-level node. Registering it in the map lets
        /// later containers with the same category name share it.
        /// </summary>
        private TreeViewNode CreateNewCategoryItem(Dictionary<string, TreeViewNode> categoryMappings, TreeViewNode parent, Model.Utils.CategoryContainer category)
        {
            TreeViewNode root = new CategoryNode(category.Name) { SortIndex = category.SortIndex };
            if (parent != null)
            {
                parent.AddChild(root);                        
            }
            else
            {
                _roots.Add(root);
            }                        
            categoryMappings.Add(category.Name, root);
            return root;
        }

        /// <summary>
        /// Calls to this method are removed from builds without the DEBUG symbol. Even in DEBUG it
        /// breaks only when the kernel's debug mode is on and a debugger is attached.
        /// </summary>
        [Conditional(@"DEBUG")]
        private void BreakIfDebugging()
        {
            if (_nso.Kernel.DebugModeEnabled && Debugger.IsAttached)
            {            
                Debugger.Break();
            }
        }

        /// <summary>
        /// Only the calling thread's culture changes; search work on thread-pool threads does not
        /// inherit it.
        /// </summary>
        private void SetUICulture()
        {
            Thread.CurrentThread.CurrentUICulture = _userManagement.GetCurrentCulture();
        }
           
       private RelayCommand _searchCommand;     
        
        /// <summary>
        /// Created on first access and reused afterwards. The command can execute only once the
        /// tree has finished initializing.
        /// </summary>
        public ICommand SearchCommand => _searchCommand ?? (
              _searchCommand = new RelayCommand(SearchAsync, param => CanSearch));

        /// <summary>
        /// The first read performs the whole load synchronously on the reading thread. Later reads
        /// return the same view without reloading.
        /// </summary>
        public ListCollectionView TreeView
        {
            get
            {
                if (!IsInitialized) LoadTreeView();
                return _treeView;
            }
        }

        /// <summary>
        /// A parameter of any other type is ignored. The command returns as soon as the work is
        /// queued, and the filtering happens on a thread-pool thread.
        /// </summary>
        private void SearchAsync(object searchObject)
        {                    
            var searchParameter = searchObject as SearchCommandParameter;
            
            if (searchParameter != null)
            {                   
                string searchToken = searchParameter.SearchToken.Trim();                
                // Don't search if the new search token is same as the previous one.
                // Words "abc" and "aBC" will get same results.
                if (!IsSearchNeeded(searchToken, searchParameter.IsTokenPredefined))
                {
                    return;                    
                }                
                ThreadPool.QueueUserWorkItem(
                delegate
                {
                    try
                    {
                        // Disabled before waiting on the lock and re-enabled in `finally`, so the
                        // tree is re-enabled even when the search throws.
                        IsTreeViewEnabled = false;
                        lock (_searchLock)
                        {
                            var stopWatch = Stopwatch.StartNew();
                            // Hidden roots are filtered too, so a root can reappear. A root with
                            // children left is re-added only if it was recorded as filtered. A
                            // childless root is removed and recorded only once. The set makes
                            // repeated identical outcomes do nothing.
                            foreach (var root in _roots)
                            {
                                root.MarkNodesVisible(searchToken, searchParameter.IsTokenPredefined);
                                root.ApplyFilter();
                                if (!root.Children.IsEmpty)
                                {
                                    if (_filteredRoots.Contains(root))
                                    {
                                        _filteredRoots.Remove(root);
                                        AddNodeToVisibleRoots(root);
                                    }
                                    root.UpdateCheckState();
                                }
                                else
                                {
                                    if (!_filteredRoots.Contains(root))
                                    {
                                        RemoveNodeFromVisibleRoots(root);                                        
                                        _filteredRoots.Add(root);
                                    }                                    
                                }
                            }
                            stopWatch.Stop();
                            Debug.WriteLine($"xHMI Event Filtering Tool: Search operation, duration {stopWatch.ElapsedMilliseconds} ms.");
                            // Recorded only after every root was processed. A search that throws
                            // leaves the previous token, so repeating it is not skipped.
                            _previousSearchToken = searchToken;
                            _wasPreviousSearchFromList = searchParameter.IsTokenPredefined;
                        }
                    }
                    catch (Exception ex)
                    {                        
                        new PCMToolMessage($"Search failed. {ex.Message} {ex.StackTrace}", Category.Exception);
                    }
                    finally
                    {
                        IsTreeViewEnabled = true;
                    }
                });
            }
        }

        /// <summary>
        /// Adds directly on the dispatcher thread; from another thread it blocks on `Invoke` until
        /// the UI thread has added the node.
        /// </summary>
        private void AddNodeToVisibleRoots(TreeViewNode node)
        {
            if (Application.Current.Dispatcher.CheckAccess())
            {
                _visibleRoots.Add(node);
            }
            else
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.DataBind, (Action)(() => _visibleRoots.Add(node)));                
            }
        }

        private void RemoveNodeFromVisibleRoots(TreeViewNode localRoot)
        {
            if (Application.Current.Dispatcher.CheckAccess())
            {
                _visibleRoots.Remove(localRoot);                
            }
            else
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.DataBind, (Action)(() => _visibleRoots.Remove(localRoot)));
            }
        }

        /// <summary>
        /// `PropertyChanged` is raised only on a real change, and may be raised from the search's
        /// thread-pool thread.
        /// </summary>
        public bool IsTreeViewEnabled
        {
            get
            {
                return _isTreeViewEnabled;
            }
            set
            {
                if (_isTreeViewEnabled != value)
                {
                    _isTreeViewEnabled = value;                    
                    PropertyChanged(this, new PropertyChangedEventArgs("IsTreeViewEnabled"));                    
                }
            }
        }

        private string _previousSearchToken;
        private bool? _wasPreviousSearchFromList;

        /// <summary>
        /// Skips when the token equals the previous one ignoring case (invariant culture), or when
        /// there is no previous search and the token is empty, and in both cases the predefined
        /// flag also matches. Before any search, the stored flag is null, so comparing it with true
        /// or false is false and the first search always runs.
        /// </summary>
        private bool IsSearchNeeded(string searchToken, bool isPredefined)
        {
            if (((_previousSearchToken != null &&
                  _previousSearchToken.Equals(searchToken, StringComparison.InvariantCultureIgnoreCase)) ||
                 (_previousSearchToken == null && string.IsNullOrEmpty(searchToken))) &&
                isPredefined == _wasPreviousSearchFromList)
            {
                return false;
            }
            return true;
        }

        public bool CanSearch => IsInitialized;

        public Model.Model Model => _model;
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Repeated calls do nothing once `_disposed` is set. With `disposing` false, only the flag
        /// is set. Every node in `_roots` is disposed, including hidden ones.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {                
                return;
            }
            if (disposing)
            {                
                _userManagement.systemSettingChanged -= SystemSettingChangedInPCM600;
                foreach (TreeViewNode localRoot in _roots)
                {
                    localRoot.Dispose();
                }                
                _model.Dispose();                
            }
            _disposed = true;
        }

        /// <summary>
        /// Only roots currently in `_visibleRoots` are expanded; roots hidden by a search keep
        /// their state.
        /// </summary>
        public void ExpandAllNodes()
        {
            foreach (TreeViewNode localRoot in _visibleRoots)
            {
                localRoot.ExpandAll();
            }
        }

        /// <summary>
        /// Like `ExpandAllNodes`, this affects only the visible roots.
        /// </summary>
        public void CollapseAllNodes()
        {
            foreach (TreeViewNode localRoot in _visibleRoots)
            {
                localRoot.CollapseAll();
            }
        }
        /// <summary>
        /// Starts with an empty handler so raising it in `IsTreeViewEnabled` needs no null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };        
    }
}
