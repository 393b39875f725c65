// Stand-in for the PCM host's CDS instance data interfaces (DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData):
// the IED model (applications, tasks, POUs, function blocks, housing, hardware modules), signals and the LHMI display objects.
using System;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

namespace DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData
{
    public interface ICDSObject
    {
        string Comment { get; set; }
        string CustomerName { get; set; }
        string Description { get; set; }
        string Name { get; set; }
        Guid ObjectId { get; }
        void Remove();
    }

    public interface IAspect { }

    public interface IAspectContainer
    {
        void AddAspect(IAspect aspect);
        IAspect[] GetAllAspects();
        IAspect[] GetAllAspectsOfType(Type aspectInterfaceType);
        void RemoveAspect(IAspect aspect);
    }

    public interface IConnectableObject
    {
        void Connect(IConnectableObject obj);
        void Disconnect(IConnectableObject obj);
        void DisconnectAll();
        IConnectableObject[] GetSourceObjects();
        IConnectableObject[] GetTargetObjects();
        PCMLockType InstanceLock { get; set; }
        bool IsConnected();
        bool IsConnectedTo(Guid objectId);
    }

    public interface IIED : ICDSObject
    {
        IApplication[] Applications { get; }
        IHousing Housing { get; }
        IFunctionBlock[] GetFunctions(IApplication application);
    }

    public interface IApplication : ICDSObject
    {
        ITask[] Tasks { get; }
    }

    public interface ITask : ICDSObject
    {
        IProgramOrganizationalUnit[] POUs { get; }
    }

    public interface IProgramOrganizationalUnit : ICDSObject
    {
        IFunctionBlock[] FunctionBlocks { get; }
    }

    public interface IFunctionBlock : ICDSObject
    {
        IFunctionBlockType GetTypeDescriptor();
    }

    public interface IHousing : ICDSObject
    {
        IHardwareModule[] HardwareModules { get; }
    }

    public interface IHardwareModule : ICDSObject
    {
        string SlotIdentifier { get; }
        IHardwareModuleType GetTypeDescriptor();
    }

    public interface ISignal : ICDSObject, IConnectableObject
    {
        ISignalType GetTypeDescriptor();
    }

    public interface IChannel : ICDSObject, IConnectableObject
    {
        IChannelType GetTypeDescriptor();
    }

    public interface IDisplay : ICDSObject
    {
        LHMISymbolLibrary SymbolLibrary { get; set; }
        IDisplayType DisplayType { get; set; }
        IFrontPanelLED[] LEDs { get; }
        IDisplayPage[] Pages { get; }
        IDisplayType GetTypeDescriptor();
        IDisplayPage CreatePage(int PageType);
        void RemovePage(IDisplayPage page);
    }

    public interface IDisplayPage : ICDSObject
    {
        IDisplayContainer[] Containers { get; }
        IDisplayCaption PageCaption { get; }
        int PageId { get; set; }
        int PageTypeEnum { get; }
        IDisplayContainer CreateContainer();
        void RemoveContainer(IDisplayContainer displayContainer);
    }

    public interface IDisplayContainer : ICDSObject
    {
        IDisplayCaption Caption { get; }
        int ContainerId { get; set; }
        int Height { get; set; }
        IDisplayNode[] Nodes { get; }
        int Width { get; set; }
        int XPos { get; set; }
        int YPos { get; set; }
        IDisplayNode CreateNode(IDisplayNodeType nodeType);
        void RemoveNode(IDisplayNode node);
    }

    public interface IDisplayNode : ICDSObject
    {
        IDisplayCaption Caption { get; }
        IDisplayCaption FormatCaption { get; }
        IDisplayNodeType GetTypeDescriptor();
        LHMILabelPosition LabelPosition { get; set; }
        IDisplayNodeLink[] Links { get; }
        int NodeId { get; set; }
        float ScaleFactor { get; set; }
        LHMISymbolOrientation SymbolOrientation { get; set; }
        int SymbolSize { get; set; }
        int TabOrder { get; set; }
        IDisplayCaption UnitCaption { get; }
        int XPos { get; set; }
        int YPos { get; set; }
        IDisplayNodeLink CreateLink(IDisplayNode destination, int sourceX, int sourceY, int destinationX, int destinationY, int lineWidth);
        void RemoveAllDisplayNodeLinks();
        void RemoveLink(IDisplayNode destinationnode);
    }

    public interface IDisplayNodeLink
    {
        IDisplayNode Destination { get; set; }
        string DestinationPortName { get; set; }
        int DestinationX { get; set; }
        int DestinationY { get; set; }
        int LineWidth { get; set; }
        Guid ObjectId { get; }
        string SourcePortName { get; set; }
        int SourceX { get; set; }
        int SourceY { get; set; }
    }

    public interface IDisplayCaption
    {
        int CaptionId { get; set; }
        int FontId { get; set; }
        Guid ObjectId { get; }
        string Text { get; set; }
        int XPos { get; set; }
        int YPos { get; set; }
        ICDSObject Parent { get; }
    }

    public interface IFrontPanelLED : ICDSObject
    {
        int ColourType { get; set; }
        int LEDIndex { get; set; }
    }
}
