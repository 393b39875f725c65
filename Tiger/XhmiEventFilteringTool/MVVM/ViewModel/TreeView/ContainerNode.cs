/*
 * A tree node that carries one function block's event container, so code walking the tree can
 * reach the model behind a node; its display name is passed in separately.
 */
using DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.MVVM.Model;

namespace DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.MVVM.ViewModel.TreeView
{
    /// <summary>
    /// A function block with its events.
    /// </summary>
    public class ContainerNode : TreeViewNode
    {
        public ContainerNode(string name, EventContainer eventFunctionBlock) : base(name)
        {
            EventFunctionBlock = eventFunctionBlock;
        }

        public EventContainer EventFunctionBlock { get; private set; }
    }
}
