// Stand-in for the PCM host's configuration data server interface (DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces),
// the "ConfigurationDataServer" service tool that hands out the CDS instance model of an IED.
using System;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

namespace DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces
{
    public interface IPCMConfigurationDataServer : IPCMTool
    {
        IIED GetRootIEDObject(IPCMNavigatorStructureObject nso);
        ICDSTypeSystem GetCDSTypeSystem(IPCMNavigatorStructureObject nso);
        void Store(IPCMNavigatorStructureObject nso);
        void Store(IPCMNavigatorStructureObject nso, object context);
        IFunctionBlock[] LookupFunctionBlocksOfType(IPCMNavigatorStructureObject nso, IFunctionBlockType type);
        /// <summary>Raised after a tool changed an IED's configuration, so other views resynchronise.</summary>
        event CDSResyncControlsEventHandler CDSResyncControlsEvent;
    }

    public delegate void CDSResyncControlsEventHandler(IPCMTool originatorTool, Guid rootObjectId);

    public interface IPCMConfigurationDataServer_v2 : IPCMConfigurationDataServer
    {
        void ReLoadTypeData(IPCMNavigatorStructureObject nso);
    }

    /// <summary>The CDS type system of an IED: its type lists and lookups.</summary>
    public interface ICDSTypeSystem
    {
        ICDSTypeData TypeData { get; }
        IFunctionBlockType LookupFBTypeDescriptor(int id);
        IFunctionBlockType LookupFBTypeDescriptor(Guid id);
        IHardwareModuleType LookupHwModTypeDescriptor(int id);
        IHardwareModuleType LookupHwModTypeDescriptor(Guid id);
        IHardwareModuleType LookupHwModTypeDescriptor(string name);
        ICDSTypeDescriptor LookupHousingTypeDescriptor(string name);
        IDisplayType LookupDisplayTypeDescriptor(string name);
        IDisplayNodeType LookupDNodeTypeDescriptor(LHMINodeType type);
        IChannelType LookupChannelTypeDescriptor(Guid id);
        ISignalType LookupSignalTypeDescriptor(Guid id);
    }
}
