// Stand-in for the PCM host's SCL capability interfaces (DRAVEVIO.PCM.PCMInterfaces.Connectivity): what a package
// tells the SCL tools about an IED's access points; declarations only.
using System.Collections.Generic;

namespace DRAVEVIO.PCM.PCMInterfaces.Connectivity
{
    public enum ServerClientCapability { Client, Server, ClientServer }

    public interface ISCLCapabilityTypeData
    {
        uint? GetMaxReportClients(string accessPoint);
        uint? GetMaxSmvIdLength(string accessPoint);
        uint? GetMinSmvIdLength(string accessPoint);
        ServerClientCapability? GetSmvCapability(string accessPoint);
        List<string> GetSupportedSCLEditions(IPCMNavigatorStructureObject nso);
    }

    public interface ISCLCapabilityTypeData_v2 : ISCLCapabilityTypeData
    {
        bool? GetAutoGenerateAppId(string accessPoint);
        bool? GetAutoGenerateRptId(string accessPoint);
        bool? GetAutoGenerateSmvId(string accessPoint);
        uint? GetMaxAppIdLength(string accessPoint);
        uint? GetMaxRptIdLength(string accessPoint);
        uint? GetMinAppIdLength(string accessPoint);
        uint? GetMinRptIdLength(string accessPoint);
    }

    public interface ISCLCapabilityTypeData_v3 : ISCLCapabilityTypeData_v2
    {
        List<string> GetDataSetFCsGse(string accessPoint);
        List<string> GetDataSetFCsRpt(string accessPoint);
        List<string> GetDataSetFCsSmv(string accessPoint);
    }

    public interface ISCLCapabilityTypeDataBroker
    {
        ISCLCapabilityTypeData GetSCLCapabiltyTypeData(IPCMNavigatorStructureObject nso);
    }
}
