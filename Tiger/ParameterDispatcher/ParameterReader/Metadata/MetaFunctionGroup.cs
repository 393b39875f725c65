/*
 * Settable implementation of IMetaFunctionGroup with no logic beyond its two properties.
 */
using ParameterDispatcher.ParameterReader.Metadata.Interfaces;

namespace ParameterDispatcher.ParameterReader.Metadata
{
    public class MetaFunctionGroup : IMetaFunctionGroup
    {
        public string NameId { get; set; }
        public string Name { get; set; }
    }
}
