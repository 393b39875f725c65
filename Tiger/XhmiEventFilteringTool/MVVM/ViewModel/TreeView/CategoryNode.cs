namespace DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.MVVM.ViewModel.TreeView
{
    /// <summary>
    /// A category grouping function blocks (or further categories).
    /// </summary>
    public class CategoryNode : TreeViewNode
    {
        public CategoryNode(string name) : base(name)
        {
        }
    }
}
