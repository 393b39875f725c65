// Stand-in for the PCM host's configuration data server interface (DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces),
// the "ConfigurationDataServer" service tool that hands out the CDS instance model of an IED.
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;

namespace DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces
{
    public interface IPCMConfigurationDataServer : IPCMTool
    {
        IIED GetRootIEDObject(IPCMNavigatorStructureObject nso);
    }
}
