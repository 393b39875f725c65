/*
 * Shared behaviour of the event tree's nodes. Each node owns its children, links them to itself in
 * AddChild, and shows them through a sorted view filtered on IsMatch. A search runs
 * MarkNodesVisible from the root to set IsMatch on the nodes, and ApplyFilter then refreshes the
 * views below. Setting a check state pushes it down to the visible children, and each change is
 * summed back up through UpdateCheckState. Initialize is meant to run once the tree is built, so
 * that views exist and parents take their children's states.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

namespace DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.MVVM.ViewModel.TreeView
{
    /// <summary>
    /// A node of the event tree: a category, a function block or an event. Children are shown
    /// through a sorted view that hides the nodes the last search did not match; the check state
    /// of a parent sums up its children's (null when mixed).
    /// </summary>
    public abstract class TreeViewNode : INotifyPropertyChanged, IDisposable
    {
        private readonly ObservableCollection<TreeViewNode> _children = new ObservableCollection<TreeViewNode>();
        /// <summary>
        /// Created on the first read of Children, or rebuilt by Initialize.
        /// </summary>
        private ListCollectionView _childrenView;
        private string _name;
        private bool? _isChecked = false;
        private bool _isExpanded;

        protected TreeViewNode(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        public int SortIndex { get; set; }

        public TreeViewNode Parent { get; private set; }

        /// <summary>Set by the last search: the node matches it or holds a node that does.</summary>
        public bool IsMatch { get; private set; } = true;

        public ListCollectionView Children
        {
            get { return _childrenView ?? (_childrenView = CreateChildrenView()); }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { _isExpanded = value; OnPropertyChanged("IsExpanded"); }
        }

        public virtual bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (value.HasValue)
                {
                    // Only children the last search left visible take the new value, so hidden
                    // events keep their state. Null (mixed) is not pushed down.
                    foreach (var child in _children.Where(c => c.IsMatch))
                    {
                        child.IsChecked = value;
                    }
                }
                // Each child's setter has already made this node re-sum its children; this call
                // sets the requested value before the parent is told.
                SetCheckState(value);
                if (Parent != null)
                {
                    Parent.UpdateCheckState();
                }
            }
        }

        protected void SetCheckState(bool? value)
        {
            _isChecked = value;
            OnPropertyChanged("IsChecked");
        }

        public void AddChild(TreeViewNode node)
        {
            // Parent must be set here, because check-state changes climb through it.
            node.Parent = this;
            _children.Add(node);
        }

        /// <summary>This node and every node below it.</summary>
        public IEnumerable<TreeViewNode> Descendants()
        {
            yield return this;
            foreach (var node in _children.SelectMany(child => child.Descendants()))
            {
                yield return node;
            }
        }

        public void Initialize()
        {
            foreach (var child in _children)
            {
                child.Initialize();
            }
            // Children are initialized first, so their states are final before this node sums
            // them.
            _childrenView = CreateChildrenView();
            UpdateCheckState();
        }

        private ListCollectionView CreateChildrenView()
        {
            return new ListCollectionView(_children) { CustomSort = new NodeComparer(), Filter = node => ((TreeViewNode)node).IsMatch };
        }

        /// <summary>
        /// A node whose name matches shows all below it; else it shows when a child does. An empty
        /// token matches all; a predefined token matches a whole name, a typed one any part of it,
        /// case ignored.
        /// </summary>
        public bool MarkNodesVisible(string searchToken, bool isPredefined)
        {
            // Example: the typed token "trip" on a category named "Trip signals" marks the
            // category and everything below it visible, without searching deeper.
            if (string.IsNullOrEmpty(searchToken) || Matches(searchToken, isPredefined))
            {
                foreach (var node in Descendants())
                {
                    node.IsMatch = true;
                }
                return true;
            }
            // With no match here, the node stays visible only if some child subtree matched. |=
            // evaluates its right side for every child, so every branch gets its flags set.
            bool anyChild = false;
            foreach (var child in _children)
            {
                anyChild |= child.MarkNodesVisible(searchToken, isPredefined);
            }
            IsMatch = anyChild;
            return anyChild;
        }

        protected virtual bool Matches(string searchToken, bool isPredefined)
        {
            // A predefined "Trip" does not match "Trip 2", while a typed one does; a null name
            // never matches.
            return isPredefined
                ? string.Equals(Name, searchToken, StringComparison.InvariantCultureIgnoreCase)
                : Name != null && Name.IndexOf(searchToken, StringComparison.InvariantCultureIgnoreCase) >= 0;
        }

        public void ApplyFilter()
        {
            foreach (var child in _children)
            {
                child.ApplyFilter();
            }
            // Refresh re-runs the view's IsMatch filter and its NodeComparer sort.
            Children.Refresh();
        }

        public virtual void UpdateCheckState()
        {
            // Example: visible children in states true, false and true give {true, false}, so this
            // node becomes null (mixed). With no visible child, the state is left as it is and the
            // parent is not told.
            var states = _children.Where(c => c.IsMatch).Select(c => c.IsChecked).Distinct().ToList();
            if (states.Count == 0)
            {
                return;
            }
            SetCheckState(states.Count == 1 ? states[0] : null);
            if (Parent != null)
            {
                Parent.UpdateCheckState();
            }
        }

        public void ExpandAll()
        {
            foreach (var node in Descendants())
            {
                node.IsExpanded = true;
            }
        }

        public void CollapseAll()
        {
            foreach (var node in Descendants())
            {
                node.IsExpanded = false;
            }
        }

        public virtual void Dispose()
        {
            foreach (var child in _children)
            {
                child.Dispose();
            }
            _children.Clear();
            // Drops the subscribers, so no further change notices reach them.
            PropertyChanged = null;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
