// Stand-in for the PCM host's memory handling interfaces (DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling):
// an object type that caches parameter type data releases it when asked.
namespace DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling
{
    public interface IPCMPaDSMemoryHandling
    {
        void ReleaseTypedataReferences(IPCMNavigatorStructureObject nso);
    }

    public interface IPCMCDSMemoryHandling
    {
        void ReleaseTypedataReferences(IPCMNavigatorStructureObject nso);
    }
}
