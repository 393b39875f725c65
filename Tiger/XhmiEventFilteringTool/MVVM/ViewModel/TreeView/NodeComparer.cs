using System;
using System.Collections;

namespace DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.MVVM.ViewModel.TreeView
{
    /// <summary>
    /// Orders sibling nodes by sort index, then by name.
    /// </summary>
    public class NodeComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            var a = (TreeViewNode)x;
            var b = (TreeViewNode)y;
            int result = a.SortIndex.CompareTo(b.SortIndex);
            return result != 0 ? result : string.Compare(a.Name, b.Name, StringComparison.CurrentCulture);
        }
    }
}
