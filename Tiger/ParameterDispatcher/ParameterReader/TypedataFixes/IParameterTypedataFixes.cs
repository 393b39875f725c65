using ParameterDispatcher.ParameterReader.Metadata.Interfaces;

namespace ParameterDispatcher.ParameterReader.TypedataFixes
{
    /// <summary>
    /// Corrections to the parameter metadata of one function.
    /// </summary>
    public interface IParameterTypedataFixes
    {
        IParameterMetadata ParameterMetadata { get; }
    }
}
