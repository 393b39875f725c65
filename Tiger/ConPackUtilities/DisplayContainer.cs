using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
 
namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    ///     Class that represents a container object on a display.
    /// </summary>
    public class DisplayContainer : CDSObject, IDisplayContainer
    {
        /// <summary>
        ///     List of the nodes.
        /// </summary>
        private List<IDisplayNode> _displayNodeList;

        /// <summary>
        ///     Gets or sets the caption.
        /// </summary>
        /// <value>The caption.</value>
        public IDisplayCaption Caption { get; internal set; }

        /// <summary>
        ///     Gets or sets the container id.
        /// </summary>
        /// <value>The container id.</value>
        public int ContainerId { get; set; }

        /// <summary>
        ///     Gets or sets the height.
        /// </summary>
        /// <value>The height.</value>
        public int Height { get; set; }

        /// <summary>
        ///     Get the collection of Nodes.
        /// </summary>
        /// <value>The nodes.</value>
        public IDisplayNode[] Nodes
        {
            get
            {
                return _displayNodeList.ToArray();
            }
            // The setter copies the given array into a fresh list; a null value throws
            // ArgumentNullException.
            internal set
            {
                _displayNodeList = new List<IDisplayNode>(value);
            }
        }

        /// <summary>
        ///     Gets or sets the width.
        /// </summary>
        /// <value>The width.</value>
        public int Width { get; set; }

        /// <summary>
        ///     Gets or sets the X coordinate.
        /// </summary>
        /// <value>The X pos.</value>
        public int XPos { get; set; }

        /// <summary>
        ///     Gets or sets the Y coordinate.
        /// </summary>
        /// <value>The Y pos.</value>
        public int YPos { get; set; }

        internal IDisplayNode[] CopyIDisplayNodes(IDisplayNode[] iDisplayNodes)
        {
            Dictionary<Guid, DisplayNode> listDisplayNodes = new Dictionary<Guid, DisplayNode>();
            List<DisplayNode> SortedDisplayNodes = new List<DisplayNode>();
            try
            {
                foreach (IDisplayNode iDisplayNode in iDisplayNodes)
                {
                    // Nodes are copied first and keyed by source ObjectId, so links can be
                    // resolved in a second pass once all copies exist.
                    DisplayNode displayNode = DisplayNode.CopyIDisplayNode(iDisplayNode);
                    // Duplicate ObjectIds in the source throw here, and the whole node copy
                    // returns null.
                    listDisplayNodes.Add(iDisplayNode.ObjectId, displayNode);
                }

                foreach (IDisplayNode iDisplayNode in iDisplayNodes)
                {
                    bool isSuccess = DisplayNode.CopyIDisplayNodeLinks(iDisplayNode, ref listDisplayNodes);
                    // One failed link copy drops the whole node copy to null, not just that node.
                    if (!isSuccess) return null;
                }

                DisplayNode[] displayNodes = new DisplayNode[listDisplayNodes.Values.Count];
                listDisplayNodes.Values.CopyTo(displayNodes, 0);
                SortedDisplayNodes.AddRange(displayNodes);
                // The result is ordered by tab order, not by the source array order.
                SortedDisplayNodes.Sort(DisplayNode.TabOrderComparison);
            }
            catch
            {
                return null;
            }
            
            return SortedDisplayNodes.Cast<IDisplayNode>().ToArray();
        }

        /// <summary>
        /// Renames the Display Nodes.
        /// </summary>
        /// <param name="dispNodeIndex">The starting suffix value</param>
        internal void RenameDisplayNodes(int dispNodeIndex)
        {
            DisplayNode displaynode;
            LHMINodeType type;
            string typeName;
            // Names follow node order: if the start index is 5 and the nodes are a button then a
            // label, they become typeName_5 and typeName_6.
            foreach (IDisplayNode node in Nodes)
            {
                // The cast assumes every node is a DisplayNode; any other IDisplayNode throws
                // InvalidCastException.
                displaynode = (DisplayNode)node;
                type = displaynode.GetTypeDescriptor().Type;
                typeName = System.Enum.GetName(typeof(LHMINodeType), type);
                displaynode.Name = typeName + "_" + dispNodeIndex.ToString(CultureInfo.InvariantCulture);
                dispNodeIndex++;
            }
        }

        /// <summary>
        /// Default constructor for the DisplayContainer class.
        /// </summary>
        public DisplayContainer()
        {
            _displayNodeList = new List<IDisplayNode>();
            // The default caption points back to this container as its parent.
            this.Caption = new DisplayCaption(this);
        }

        /// <summary>
        ///     Creates a Node on the Container.
        /// </summary>
        /// <param name = "nodeType">Name of the node type</param>
        /// <returns>CDS Instance data object of the Display Node.</returns>
        public IDisplayNode CreateNode(IDisplayNodeType nodeType)
        {
            DisplayNode displayNode = new DisplayNode(nodeType);
            _displayNodeList.Add(displayNode);
            return displayNode;
        }


        /// <summary>
        ///     Removes the node from the Container.
        /// </summary>
        /// <param name = "node">The Node to be removed.</param>
        public void RemoveNode(IDisplayNode node)
        {
            // Nodes not in this container are ignored, and only the first matching entry is
            // removed.
            if (_displayNodeList.Contains(node))
            {
                _displayNodeList.Remove(node);
            }
        }

        /// <summary>
        /// Containers are ordered by ascending ContainerId; equal ids have no defined relative
        /// order because List.Sort is unstable.
        /// </summary>
        internal static System.Comparison<DisplayContainer> ContainerIdComparison =
        new System.Comparison<DisplayContainer>(
            (c1, c2) => c1.ContainerId.CompareTo(c2.ContainerId));
    }
}
