// Stand-in for the later versions of the PCM host's SCL type data interface (DRAVEVIO.PCM.PCMInterfaces.Connectivity):
// internal addresses of signals, channels and connectable objects, hardware module LN definitions; declarations only.
using System.Collections.Generic;
using System.IO;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.IEC61850Interfaces;
using DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces.PCMSCLInterfaces;
using DRAVEVIO.PCM.SCLHandlerCommon;

namespace DRAVEVIO.PCM.PCMInterfaces.Connectivity
{
    public interface ISCLTypeData_v2 : ISCLTypeData
    {
        bool HasInternalAddress(ISignal signal);
    }

    public interface ISCLTypeData_v3 : ISCLTypeData_v2
    {
        IConnectableObject GetConnectableObject(IPCMNavigatorStructureObject nso, string intAddr, IApplication application);
        string GetInternalAddress(IPCMNavigatorStructureObject nso, IConnectableObject conn, string gooseInfo);
        bool HasInternalAddress(IConnectableObject conn);
    }

    public interface ISCLTypeData_v4 : ISCLTypeData_v3
    {
        IEC61850DataType[] GetAutoConnectTypes(IPCMNavigatorStructureObject nso, string daName, string cdc);
        string GetInternalAddress(IPCMNavigatorStructureObject nso, ISignal signal, IEC61850DataType basicType, string cdc);
    }

    public interface ISCLTypeData_v9 : ISCLTypeData_v4
    {
        bool AllowAutoSAddrGeneration(IHardwareModule hwModule, IPCMNavigatorStructureObject nsoHwModule);
        bool AllowAutoSAddrGeneration(IFunctionBlock function, IPCMNavigatorStructureObject nsoFunction);
        IConnectableObject GetConnectableObject(IPCMNavigatorStructureObject nso, string sclDataAttribute, string shortAddress);
        string GetDOIDesc(string sPath, IHardwareModule hwModule, IPCMNavigatorStructureObject nsoHwModule);
        List<IAccessPointDefinition> GetDataSetLNDefinitions(IPCMNavigatorStructureObject nso, IHardwareModule hwModule);
        string GetIEDNameBase(IPCMNavigatorStructureObject nsoIED);
        List<IAccessPointDefinition> GetLNDefinitions(IPCMNavigatorStructureObject nso, IHardwareModule hwModule);
        FileInfo GetLNInstanceValSCL(IPCMNavigatorStructureObject nso, IHardwareModule hwModule, FileInfo lnSCLFile);
        string GetSCLDataAttribute(IPCMNavigatorStructureObject nso, IConnectableObject connObject);
        string GetSDIDesc(string sPath, IHardwareModule hwModule, IPCMNavigatorStructureObject nsoHwModule);
        List<IPCMSCLPrimitiveDAType> GetSCLDataAttributes(IPCMNavigatorStructureObject nso, IConnectableObject connObject);
        bool AutoGenerateLNode(IPCMNavigatorStructureObject nso, IPCMNavigatorStructureObject cdsNso);
        string GetInternalAddress(IPCMNavigatorStructureObject nso, IConnectableObject conn, string gooseInfo, string daPath);
        string GetInternalAddress(IPCMNavigatorStructureObject nso, ISignal signal, IEC61850DataType basicType, string cdc, string daName);
        string GetSampledValueInternalAddress(IPCMNavigatorStructureObject nso, IConnectableObject conn, string sampledValueInfo, string daPath);
        string GetSampledValueInternalAddress(IPCMNavigatorStructureObject nso, IConnectableObject conn, string sampledValueInfo);
        FileInfo GetMiniICDFile(IPCMNavigatorStructureObject iedNso, SCLVersion version);
    }
}
