// Stand-in for the host's SCL data server and its GOOSE receive model (DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces).
using System.Collections.Generic;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;

namespace DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces
{
    public interface IPCMSCLDataServer : IPCMTool
    {
        List<IGooseReceiveIED> GetGooseReceiveIEDs(DataStructureObject dso, IApplication application);
        void Store(IPCMNavigatorStructureObject nso);
    }
    public interface IGooseReceiveIED
    {
        string IEDName { get; }
        IGooseReceiveLogicalDevice[] LogicalDevices { get; }
    }
    public interface IGooseReceiveLogicalDevice
    {
        string LDInst { get; }
        IGooseReceiveLogicalNode[] LogicalNodes { get; }
    }
    public interface IGooseReceiveLogicalNode
    {
        string LNName { get; }
        IGooseReceiveDataObject[] DataObjects { get; }
    }
    public interface IGooseReceiveDataObject
    {
        string DOIName { get; }
        IGooseReceiveDataAttribute[] DataAttributes { get; }
    }
    public interface IGooseReceiveDataAttribute : IConnectableObject
    {
        string DAIName { get; }
        IGooseReceiveExtRef[] ExtRefs { get; }
    }
    public interface IGooseReceiveExtRef
    {
        string InternalAddress { get; }
    }
}
