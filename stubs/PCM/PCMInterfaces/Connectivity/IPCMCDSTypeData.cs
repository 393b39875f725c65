// Stand-in for the PCM host's CDS type data provider interface (DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS); declaration only.
namespace DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS
{
    public interface IPCMCDSTypeData { }
}
