/*
 * Hands out the typedata fixes for one navigator object.
 */
using DRAVEVIO.PCM.PCMInterfaces;

namespace ParameterDispatcher.ParameterReader.TypedataFixes
{
    public interface IParameterTypedataFixesProvider
    {
        IParameterTypedataFixes GetParameterFixes(IPCMNavigatorStructureObject nso);
    }
}
