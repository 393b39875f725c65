using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// Implements the IDisplayNode interface.
    /// </summary>
    public class DisplayNode : CDSObject, IDisplayNode, IConnectableObject
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="displayNodeType"></param>
        public DisplayNode(IDisplayNodeType displayNodeType)
        {
            _displayNodeLinksList = new List<IDisplayNodeLink>();
            _displayNodeType = displayNodeType;

            // Each caption is given this node as its owner. CopyIDisplayNode replaces all three
            // captions right after construction, because an object initializer runs after the
            // constructor body.
            this.Caption = new DisplayCaption(this);
            this.FormatCaption = new DisplayCaption(this);
            this.UnitCaption = new DisplayCaption(this);

        }

        private List<IDisplayNodeLink> _displayNodeLinksList;
        private readonly IDisplayNodeType _displayNodeType;

       

        /// <summary>
        /// return display data of MMI for specified CDS object
        /// </summary>
        /// <param name="iDisplayNode">CDS object</param>
        /// <returns>WFL display data of CDS object</returns>
        internal static DisplayNode CopyIDisplayNode(IDisplayNode iDisplayNode)
        {
            DisplayNode displayNode;

            try
            {
                // Any exception below, from reading the source, a cast or the index, is swallowed
                // and the method returns null, so callers must check for null. SignalPath starts
                // as an empty string, so an unconnected copy never carries null there.
                displayNode = new DisplayNode(iDisplayNode.GetTypeDescriptor())
                {
                    

                    Caption = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.DisplayCaption.CopyIDisplayCaption(iDisplayNode.Caption),
                    Description = iDisplayNode.Description,
                    Name = iDisplayNode.Name,
                    ObjectId = iDisplayNode.ObjectId,
                    FormatCaption = DisplayCaption.CopyIDisplayCaption(iDisplayNode.FormatCaption),
                    LabelPosition = iDisplayNode.LabelPosition,
                    NodeId = iDisplayNode.NodeId,
                    ScaleFactor = iDisplayNode.ScaleFactor,
                    SymbolOrientation = iDisplayNode.SymbolOrientation,
                    SymbolSize = iDisplayNode.SymbolSize,
                    TabOrder = iDisplayNode.TabOrder,
                    UnitCaption = DisplayCaption.CopyIDisplayCaption(iDisplayNode.UnitCaption),
                    XPos = iDisplayNode.XPos,
                    YPos = iDisplayNode.YPos,
                    SignalPath = string.Empty
                };

                // The source must also implement IConnectableObject; if it does not, the cast
                // throws and the copy is null.
                IConnectableObject connectedDisplayNodeObject = (IConnectableObject)iDisplayNode;

                ISignal signal;

                // IsConnected is true only when the target list exists and holds at least one
                // target.
                if (connectedDisplayNodeObject.IsConnected())
                {
                    // Only the first target is taken, and it must be an ISignal; a channel or any
                    // other first target makes the cast throw.
                    signal = (ISignal)((IConnectableObject[])connectedDisplayNodeObject.GetTargetObjects())[0];
                    // SignalPath holds the internal type name of the signal's type descriptor, not
                    // the signal's own Name.
                    displayNode.SignalPath = signal.GetTypeDescriptor().InternalTypeName;
                    // The copy refers to the same signal object the source returned. It ends up
                    // with exactly one target even if the source had several.
                    displayNode.TargetObjects = new List<IConnectableObject>() { (IConnectableObject)signal };
                }                
            }
            catch
            {
                return null;
            }

            return displayNode;
        }

        /// <summary>
        /// This method return the true when All display data are copied. Otherwise return false.
        /// 1.Copies the all Links of given IDisplayNode object and stores into new free typed display node object.
        /// 2.Modifies the destination pointers into new free typed display node.
        /// 3.Creates the new links in new free typed display node data based on existing destination pointers.
        /// </summary>
        /// <param name="iDisplayNode">CDS object to be copied</param>
        /// <param name="displayNodeDictionary">Display Data location</param>
        internal static bool CopyIDisplayNodeLinks(IDisplayNode iDisplayNode, ref Dictionary<Guid, DisplayNode> displayNodeDictionary)
        {
            // Precondition: displayNodeDictionary must already hold a copy of this node and of
            // every link destination, keyed by ObjectId. So every node is copied with
            // CopyIDisplayNode before any links are copied. A missing key throws and the method
            // returns false.
            try
            {
                // On failure, links added before the failing one stay on the copy. Calling this
                // twice for the same node adds every link again, because CreateLink never checks
                // for duplicates.
                foreach (IDisplayNodeLink link in iDisplayNode.Links)
                {
                    // Chack if destination link object (IDisplayNode) is in new Free Typed WFL
                    DisplayNode displayNodeOfDestinationLink = (DisplayNode)displayNodeDictionary[((ICDSObject)link.Destination).ObjectId];
                    // The new link points at the copied destination node, not the original one.
                    // Coordinates and line width are kept; port names are not passed, so they stay
                    // null.
                    displayNodeDictionary[((ICDSObject)iDisplayNode).ObjectId].CreateLink(displayNodeOfDestinationLink, link.SourceX, link.SourceY, link.DestinationX, link.DestinationY, link.LineWidth);
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns / sets the IDisplayCaption interface. See documentation of IDisplayNode for more details.
        /// </summary>
        public IDisplayCaption Caption { get; internal set; }

        /// <summary>
        /// Returns / sets the IDisplayCaption interface. See documentation of IDisplayNode for more details.
        /// </summary>
        public IDisplayCaption FormatCaption { get; internal set; }

        /// <summary>
        /// Returns the type descriptor of the display node. See documentation of IDisplayNode for more details.
        /// </summary>
        public IDisplayNodeType GetTypeDescriptor()
        {
            return _displayNodeType;
        }

        /// <summary>
        /// Returns / sets the value of LHMILabelPosition. See documentation of IDisplayNode for more details.
        /// </summary>
        public LHMILabelPosition LabelPosition { get; set; }

        /// <summary>
        /// Returns the array of IDisplayNodeLink. See documentation of IDisplayNode for more details.
        /// </summary>
        public IDisplayNodeLink[] Links
        {
            get
            {
                // Returns a snapshot. Changing the array does not change the node, and later
                // CreateLink or RemoveLink calls do not show up in it.
                return _displayNodeLinksList.ToArray();
            }
        }

        /// <summary>
        /// Returns / sets the node id of the display node.
        /// </summary>
        public int NodeId { get; set; }

        /// <summary>
        /// Returns / sets the Scale of the display node. See documentation of IDisplayNode for more details.
        /// </summary>
        public float ScaleFactor { get; set; }

        /// <summary>
        /// Returns / sets the display node's symbol orientation. See documentation of IDisplayNode for more details.
        /// </summary>
        public LHMISymbolOrientation SymbolOrientation { get; set; }

        /// <summary>
        /// Returns / sets the display node's label size. See documentation of IDisplayNode for more details.
        /// </summary>
        public int SymbolSize { get; set; }

        /// <summary>
        /// Returns / sets the display node's label tab order. See documentation of IDisplayNode for more details.
        /// </summary>
        public int TabOrder { get; set; }

        /// <summary>
        /// Returns / sets the IDisplayCaption interface. See documentation of IDisplayNode for more details.
        /// </summary>
        public IDisplayCaption UnitCaption { get; internal set; }

        /// <summary>
        /// Returns / sets the X position of the diplay node.
        /// </summary>
        public int XPos { get; set; }

        /// <summary>
        /// Returns / sets the Y position of the diplay node.
        /// </summary>
        public int YPos { get; set; }

        /// <summary>
        /// Creates a link for the display node. See documentation of IDisplayNode for more details.
        /// </summary>
        /// <param name="destination"></param>
        /// <param name="sourceX"></param>
        /// <param name="sourceY"></param>
        /// <param name="destinationX"></param>
        /// <param name="destinationY"></param>
        /// <param name="lineWidth"></param>
        /// <returns></returns>
        public IDisplayNodeLink CreateLink(IDisplayNode destination, int sourceX, int sourceY, int destinationX, int destinationY, int lineWidth)
        {

            // Each link gets a new ObjectId in its constructor, so a copied link never keeps the
            // source link's id.
            DisplayNodeLink d = new DisplayNodeLink();

            d.Destination = destination;
            d.SourceX = sourceX;
            d.SourceY = sourceY;
            d.DestinationX = destinationX;
            d.DestinationY = destinationY;
            d.LineWidth = lineWidth;

            _displayNodeLinksList.Add(d);

            return d;

        }

        /// <summary>
        /// Removes all the links for the display node. See documentation of IDisplayNode for more details.
        /// </summary>
        public void RemoveAllDisplayNodeLinks()
        {
            _displayNodeLinksList = null;
            _displayNodeLinksList = new List<IDisplayNodeLink>();
        }

        /// <summary>
        /// Removes link. See documentation of IDisplayNode for more details.
        /// </summary>
        /// <param name="destinationnode"></param>
        public void RemoveLink(IDisplayNode destinationnode)
        {

            // == on interface references compares identity. Only links to this exact object are
            // removed; a different object with the same ObjectId is kept. Matching nothing is not
            // an error.
            _displayNodeLinksList.RemoveAll(d => d.Destination == destinationnode);

        }




        #region "IConnectableObject Members"
        /// <summary>
        /// Represents the target objects of this display node.
        /// An array list that may contain ILHAIV, or ILHAOV, ISignal or IChannel objects.
        /// </summary>
        private List<IConnectableObject> TargetObjects { get; set; }



        void IConnectableObject.Connect(IConnectableObject obj)
        {
            // A null list means "not connected", and the list is created on the first Connect.
            // Connecting the same object twice adds it twice.
            if (TargetObjects == null)
                TargetObjects = new List<IConnectableObject>();

            TargetObjects.Add(obj);
        }

        void IConnectableObject.Disconnect(IConnectableObject obj)
        {
            // Call only while connected, because the list is null before the first Connect and
            // after DisconnectAll. Removing the last target leaves an empty list, and IsConnected
            // then returns false.
            TargetObjects.Remove(obj);
        }

        void IConnectableObject.DisconnectAll()
        {
            // Setting the list to null makes IsConnected return false again.
            TargetObjects = null;
        }

        IConnectableObject[] IConnectableObject.GetTargetObjects()
        {
            // Returns null, not an empty array, when there is no list. The array is a snapshot.
            if (TargetObjects != null)
                return TargetObjects.ToArray();
            return null;
        }

        /// <summary>
        /// Contains the lock state of the display node
        /// </summary>
        // A display node has no source objects; the interface asks for the member.
        IConnectableObject[] IConnectableObject.GetSourceObjects()
        {
            return null;
        }

        PCMLockType IConnectableObject.InstanceLock { get; set; }

        bool IConnectableObject.IsConnected()
        {
            return TargetObjects != null && TargetObjects.Count > 0;

        }

        /// <summary>
        /// Checks whether or not the display node has a connection to a certain signal or channel
        /// </summary>
        /// <param name="objectId">The object id of the signal/channel object</param>
        /// <returns>True if the display node is connected to the object with the 
        /// specified object, otherwise false.</returns>
        bool IConnectableObject.IsConnectedTo(Guid objectId)
        {
            if (TargetObjects == null)
                return false;

            foreach (IConnectableObject obj in TargetObjects)
            {
                ISignal signalObject = obj as ISignal;
                IChannel channelObject = obj as IChannel;
                // Only ISignal and IChannel targets can match. A target of any other type never
                // counts, even if its id matches.
                if ((signalObject != null && signalObject.ObjectId == objectId) ||
                    (channelObject != null && channelObject.ObjectId == objectId))
                    return true;
            }
            return false;
        }
        #endregion

        #region "Private members"
        

        /// <summary>
        /// corresponds to the currently used signal path, if the property signalPath exists
        /// and a signal is connected to the symbol.
        /// 1. If a signal is connected in a HMI symbol, WFL copy mechanism (UpdateInstancesFromLibrary) doesn't copy the signal path of that signal.
        /// 2. In CSD a signal (weak definition) can be linked to a symbol, LHMI design tool asks to create Signal in CFC for that symbol connection.
        /// Hence just to identify the difference "SignalPath" is used.
        /// </summary>
        internal string SignalPath { get; set; }

        #endregion

        /// <summary>
        /// Comparison of display nodes by tab order
        /// </summary>
        internal static Comparison<DisplayNode> TabOrderComparison = (DisplayNode d1, DisplayNode d2) => d1.TabOrder.CompareTo(d2.TabOrder);
    }



    /// <summary>
    /// Implementation of the IDisplayNodeLink interface
    /// </summary>
    public class DisplayNodeLink : IDisplayNodeLink
    {
        /// <summary>
        /// Constructor.
        /// Initializes the class and generates an object id
        /// </summary>
        public DisplayNodeLink()
        {
            this.ObjectId = Guid.NewGuid();
        }

        /// <summary>
        /// Returns / sets the destination of the displaynode link
        /// </summary>
        public IDisplayNode Destination { get; set; }

        /// <summary>
        /// Returns / sets poft name of the destination. See documentation of interface for more details.
        /// </summary>
        public string DestinationPortName { get; set; }

        /// <summary>
        /// Returns / sets the destination X. See documentation of interface for more details.
        /// </summary>
        public int DestinationX { get; set; }

        /// <summary>
        /// Returns / sets the destination Y. See documentation of interface for more details.
        /// </summary>
        public int DestinationY { get; set; }

        /// <summary>
        /// Returns / sets the line width. See documentation of interface for more details.
        /// </summary>
        public int LineWidth { get; set; }

        /// <summary>
        /// Returns / sets the ObjectId. See documentation of interface for more details.
        /// </summary>
        public Guid ObjectId { get; internal set; }

        /// <summary>
        /// Returns / sets the link's source port name. See documentation of interface for more details.
        /// </summary>
        public string SourcePortName { get; set; }

        /// <summary>
        /// Returns / sets the SourceX. See documentation of interface for more details.
        /// </summary>
        public int SourceX { get; set; }

        /// <summary>
        /// Returns / sets the SourceY. See documentation of interface for more details.
        /// </summary>
        public int SourceY { get; set; }
    }



    /// <summary>
    /// Implementation of the IDisplayNodeType interface
    /// </summary>
    public class DisplayNodeType : IDisplayNodeType
    {
        private string _name;
        private Guid _typeObjectId;
        private string _description;
        private System.Collections.ArrayList _functionBlockTypes = new System.Collections.ArrayList();
        private DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS.IPCMCDSTypeData _typeData;
        private LHMINodeType _nodeType;
        private bool _isINameEditable;


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="typeData"></param>
        /// <param name="typeObjectId"></param>
        /// <param name="name"></param>
        /// <param name="description"></param>
        /// <param name="nodeType"></param>
        /// <param name="isINameEditable"></param>
        public DisplayNodeType(DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS.IPCMCDSTypeData typeData, string typeObjectId, string name, string description, LHMINodeType nodeType, bool isINameEditable)
        {
            _typeData = typeData;
            // The id string must be a valid Guid. A null or malformed value throws here, so no
            // instance is created.
            _typeObjectId = new Guid(typeObjectId);
            _name = name;
            _description = description;
            _nodeType = nodeType;
            _isINameEditable = isINameEditable;
        }

        /// <summary>
        /// Gets the array of IFunctionBlockType elements for the IDisplayNode. See documentation of IDisplayNode for more details.
        /// </summary>
        public IFunctionBlockType[] FunctionTypes
        {
            get
            {
                // ToArray(Type) builds a new typed array on every call. Every element is an
                // IFunctionBlockType because AddFunctionBlockTypes only accepts that type; null
                // entries pass through.
                return (IFunctionBlockType[])_functionBlockTypes.ToArray(typeof(IFunctionBlockType));
            }
        }

        /// <summary>
        /// Gets the type of the LHMINodeType. See documentation of IDisplayNode for more details.
        /// </summary>
        public LHMINodeType Type
        {
            get
            {
                return _nodeType;
            }
        }

        /// <summary>
        /// Gets the description of the IDisplayNode. See documentation of IDisplayNode for more details.
        /// </summary>
        public string Description
        {
            get
            {
                return _description;
            }
        }

        /// <summary>
        /// Gets the name of the IDisplayNode. See documentation of IDisplayNode for more details.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// Gets the internal type name of the IDisplayNode. See documentation of IDisplayNode for more details.
        /// </summary>
        public string InternalTypeName
        {
            get
            {
                // This type has no separate internal name, so InternalTypeName and Name always
                // return the same string.
                return _name;
            }
        }

        /// <summary>
        /// Gets the IPCMCDSTypeData element. See documentation of IDisplayNode for more details.
        /// </summary>
        public DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS.IPCMCDSTypeData TypeData
        {
            get
            {
                return _typeData;
            }
        }

        /// <summary>
        /// Gets the ObjectId of the IDisplayNode. See documentation of IDisplayNode for more details.
        /// </summary>
        public Guid TypeObjectId
        {
            get
            {
                return _typeObjectId;
            }
        }

        /// <summary>
        /// Gets the value, if we can edit or not the IDisplayNode's Name. See documentation of IDisplayNode for more details.
        /// </summary>
        public bool IsNameEditable
        {
            get
            {
                return _isINameEditable;
            }
        }

        /// <summary>
        /// Adds function block elements to the Array list.
        /// </summary>
        /// <param name="fbType"></param>
        public void AddFunctionBlockTypes(IFunctionBlockType fbType)
        {
            // There is no duplicate or null check, so a type added twice appears twice in
            // FunctionTypes.
            _functionBlockTypes.Add(fbType);
        }
    }
}
