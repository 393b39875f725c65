using DRAVEVIO.PCM.PCMInterfaces;

namespace ParameterDispatcher.ParameterReader.TypedataFixes
{
    /// <summary>
    /// Optionally implemented by the IED object type.
    /// </summary>
    public interface IParameterTypedataFixesProviderBroker
    {
        IParameterTypedataFixesProvider GetParameterTypedataFixesProvider(IPCMNavigatorStructureObject iedNso);
    }
}
