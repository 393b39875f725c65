// Stand-in for the ACT tool's dispatcher interface, version 2 (DRAVEVIO.PCM.Tools.ACTInterfaces).
namespace DRAVEVIO.PCM.Tools.ACTInterfaces
{
    public interface IPCMACTDispatcher_v2
    {
        bool IsCompositeFunctionblockSupported { get; }
    }
}
