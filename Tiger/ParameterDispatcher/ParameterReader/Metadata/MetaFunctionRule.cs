/*
 * Settable implementation of IMetaFunctionRule holding its single condition.
 */
using ParameterDispatcher.ParameterReader.Metadata.Interfaces;

namespace ParameterDispatcher.ParameterReader.Metadata
{
    public class MetaFunctionRule : IMetaFunctionRule
    {
        public IMetaCondition Condition { get; set; }
    }
}
