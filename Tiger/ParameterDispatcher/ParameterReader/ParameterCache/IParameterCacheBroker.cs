using DRAVEVIO.PCM.PCMInterfaces;

namespace ParameterDispatcher.ParameterReader.ParameterCache
{
    /// <summary>
    /// Implemented by the IED object type: hands out the parameter cache of an IED.
    /// </summary>
    public interface IParameterCacheBroker
    {
        IParameterCache GetParameterCache(IPCMNavigatorStructureObject iedNso);
    }
}
