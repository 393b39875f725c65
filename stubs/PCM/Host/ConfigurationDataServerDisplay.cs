// Stand-in for the PCM host's configuration data server, LHMI display part: the in-memory display model of an IED
// (display → pages → containers → nodes with captions and links; a node connects to the signal it shows) and the
// display node types of the type system.
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;

namespace DRAVEVIO.PCM.Host
{
    public class CdsDisplay : CdsObject, IDisplay
    {
        public CdsDisplay(IDisplayType type) { DisplayType = type; Name = type.Name; }
        public List<CdsDisplayPage> PageList { get; } = new List<CdsDisplayPage>();
        public LHMISymbolLibrary SymbolLibrary { get; set; }
        public IDisplayType DisplayType { get; set; }
        public IFrontPanelLED[] LEDs { get { return new IFrontPanelLED[0]; } }
        public IDisplayPage[] Pages { get { return PageList.ToArray(); } }
        public IDisplayType GetTypeDescriptor() { return DisplayType; }
        public IDisplayPage CreatePage(int PageType) { var p = new CdsDisplayPage(PageType); PageList.Add(p); return p; }
        public void RemovePage(IDisplayPage page) { PageList.Remove(page as CdsDisplayPage); }
    }

    public class CdsDisplayPage : CdsObject, IDisplayPage
    {
        public CdsDisplayPage(int pageType) { PageTypeEnum = pageType; PageCaption = new CdsDisplayCaption(this); }
        public List<CdsDisplayContainer> ContainerList { get; } = new List<CdsDisplayContainer>();
        public IDisplayContainer[] Containers { get { return ContainerList.ToArray(); } }
        public IDisplayCaption PageCaption { get; }
        public int PageId { get; set; }
        public int PageTypeEnum { get; }
        public IDisplayContainer CreateContainer() { var c = new CdsDisplayContainer(); ContainerList.Add(c); return c; }
        public void RemoveContainer(IDisplayContainer displayContainer) { ContainerList.Remove(displayContainer as CdsDisplayContainer); }
    }

    public class CdsDisplayContainer : CdsObject, IDisplayContainer
    {
        public CdsDisplayContainer() { Caption = new CdsDisplayCaption(this); }
        public List<CdsDisplayNode> NodeList { get; } = new List<CdsDisplayNode>();
        public IDisplayCaption Caption { get; }
        public int ContainerId { get; set; }
        public int Height { get; set; }
        public IDisplayNode[] Nodes { get { return NodeList.ToArray(); } }
        public int Width { get; set; }
        public int XPos { get; set; }
        public int YPos { get; set; }
        public IDisplayNode CreateNode(IDisplayNodeType nodeType) { var n = new CdsDisplayNode(nodeType); NodeList.Add(n); return n; }
        /// <summary>The node goes with its links, those to it from other nodes and its signal connection.</summary>
        public void RemoveNode(IDisplayNode node)
        {
            if (!NodeList.Remove(node as CdsDisplayNode)) return;
            foreach (var other in NodeList) other.RemoveLink(node);
            ((CdsDisplayNode)node).DisconnectAll();
        }
    }

    /// <summary>A display node; connected (as source) to the signal it shows.</summary>
    public class CdsDisplayNode : CdsConnectable, IDisplayNode
    {
        readonly IDisplayNodeType type;
        readonly List<CdsDisplayNodeLink> links = new List<CdsDisplayNodeLink>();
        public CdsDisplayNode(IDisplayNodeType type)
        {
            this.type = type;
            Caption = new CdsDisplayCaption(this); FormatCaption = new CdsDisplayCaption(this); UnitCaption = new CdsDisplayCaption(this);
        }
        public IDisplayCaption Caption { get; }
        public IDisplayCaption FormatCaption { get; }
        public IDisplayCaption UnitCaption { get; }
        public IDisplayNodeType GetTypeDescriptor() { return type; }
        public LHMILabelPosition LabelPosition { get; set; }
        public IDisplayNodeLink[] Links { get { return links.ToArray(); } }
        public int NodeId { get; set; }
        public float ScaleFactor { get; set; }
        public LHMISymbolOrientation SymbolOrientation { get; set; }
        public int SymbolSize { get; set; }
        public int TabOrder { get; set; }
        public int XPos { get; set; }
        public int YPos { get; set; }
        public IDisplayNodeLink CreateLink(IDisplayNode destination, int sourceX, int sourceY, int destinationX, int destinationY, int lineWidth)
        {
            var l = new CdsDisplayNodeLink { Destination = destination, SourceX = sourceX, SourceY = sourceY, DestinationX = destinationX, DestinationY = destinationY, LineWidth = lineWidth };
            links.Add(l);
            return l;
        }
        public void RemoveAllDisplayNodeLinks() { links.Clear(); }
        public void RemoveLink(IDisplayNode destinationnode) { links.RemoveAll(l => l.Destination == destinationnode); }
    }

    public class CdsDisplayNodeLink : IDisplayNodeLink
    {
        public IDisplayNode Destination { get; set; }
        public string DestinationPortName { get; set; }
        public int DestinationX { get; set; }
        public int DestinationY { get; set; }
        public int LineWidth { get; set; }
        public Guid ObjectId { get; } = Guid.NewGuid();
        public string SourcePortName { get; set; }
        public int SourceX { get; set; }
        public int SourceY { get; set; }
    }

    public class CdsDisplayCaption : IDisplayCaption
    {
        public CdsDisplayCaption(ICDSObject parent) { Parent = parent; }
        public int CaptionId { get; set; }
        public int FontId { get; set; }
        public Guid ObjectId { get; } = Guid.NewGuid();
        public string Text { get; set; } = "";
        public int XPos { get; set; }
        public int YPos { get; set; }
        public ICDSObject Parent { get; }
    }

    /// <summary>A display node type (symbol) of the type system.</summary>
    public class CdsDisplayNodeType : IDisplayNodeType
    {
        public CdsDisplayNodeType(LHMINodeType type) { Type = type; Name = InternalTypeName = type.ToString(); }
        public string Name { get; }
        public string Description { get; set; }
        public string InternalTypeName { get; }
        public LHMINodeType Type { get; }
        public IFunctionBlockType[] FunctionTypes { get { return new IFunctionBlockType[0]; } }
        public Guid TypeObjectId { get; } = Guid.NewGuid();
        public bool IsNameEditable { get; set; }
        public IPCMCDSTypeData TypeData { get; set; }
    }
}
