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
        IDisplay LHMIDisplay { get; }
        DateTime LastModification { get; set; }
        ICDSTypeDescriptor GetTypeDescriptor();
        IFunctionBlock[] GetFunctions(IApplication application);
        IApplication CreateApplication(string name);
        void RemoveApplication(IApplication application);
        IHousing CreateHousing(ICDSTypeDescriptor type);
        void RemoveHousing(IHousing housing);
        IDisplay CreateDisplay(IDisplayType type);
    }

    public interface IApplication : ICDSObject
    {
        ITask[] Tasks { get; }
        IWorksheet[] Worksheets { get; }
        IIED IED { get; }
        ITask CreateTask(string name);
        IWorksheet CreateWorksheet(string name);
    }

    public interface IApplication_v2 : IApplication
    {
        IFunctionBlock CreateCFB(string name, string typeId);
    }

    public interface ITask : ICDSObject
    {
        IProgramOrganizationalUnit[] POUs { get; }
        double CycleTimeMs { get; set; }
        bool IsTimeDriven { get; set; }
        IApplication Application { get; }
        IProgramOrganizationalUnit CreatePOU(string name);
    }

    public interface IProgramOrganizationalUnit : ICDSObject
    {
        IFunctionBlock[] FunctionBlocks { get; }
        ITask Task { get; }
        IFunctionBlock CreateFunctionBlock(IFunctionBlockType type);
        void RemoveFunctionBlock(IFunctionBlock block);
    }

    public interface IBlock : ICDSObject { }

    public interface IFunctionBlock : IBlock, IConnectableObject
    {
        int InstanceNumber { get; set; }
        PCMDataVisibility Visibility { get; set; }
        IProgramOrganizationalUnit POU { get; }
        int ExecutionOrder { get; set; }
        IFunctionBlockType GetTypeDescriptor();
        ISignal[] GetSignals(Direction direction);
    }

    public interface ICompositeFunctionBlock : IFunctionBlock { }

    public interface ICompositeFunctionBlock_v2 : IFunctionBlock
    {
        Guid InstanceId { get; set; }
        System.Collections.Generic.IDictionary<Guid, string> Elements { get; }
    }

    public interface IWorksheet : ICDSObject
    {
        IFunctionBlock[] FunctionBlocks { get; }
        void Connect(IFunctionBlock block);
    }

    public interface IWorksheet_v2 : IWorksheet
    {
        int WorksheetOrder { get; set; }
    }

    public interface IHousing : ICDSObject
    {
        IHardwareModule[] HardwareModules { get; }
        IHardwareModule CreateHardwareModule(IHardwareModuleType type);
        void RemoveHardwareModule(IHardwareModule module);
    }

    public interface IHardwareModule : ICDSObject
    {
        int SlotIdentifier { get; set; }
        string ModuleIdentifier { get; set; }
        IHardwareModuleType GetTypeDescriptor();
        IChannel[] GetChannels(Direction direction);
    }

    public interface ISignal : ICDSObject, IConnectableObject
    {
        IFunctionBlock FBlock { get; }
        PCMDataVisibility Visibility { get; set; }
        int ExecutionOrder { get; set; }
        ISignalType GetTypeDescriptor();
    }

    public interface ISignal_v3 : ISignal
    {
        bool IsInverted { get; set; }
    }

    public interface IChannel : ICDSObject, IConnectableObject
    {
        IHardwareModule HWModule { get; }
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
