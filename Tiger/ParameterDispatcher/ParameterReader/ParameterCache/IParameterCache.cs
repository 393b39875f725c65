using DRAVEVIO.PCM.PCMInterfaces;
using ParameterDispatcher.ParameterReader.Metadata.Interfaces;

namespace ParameterDispatcher.ParameterReader.ParameterCache
{
    /// <summary>
    /// Parameter metadata of one IED, read once and kept by function id.
    /// </summary>
    public interface IParameterCache
    {
        bool IsInitialized { get; }
        void AddMetadataToCache(string key, IParameterMetadata metadata);
        IParameterMetadata GetMetadataFromCache(string key);
        IPCMNavigatorStructureObject GetFunctionNso(string functionId);
    }
}
