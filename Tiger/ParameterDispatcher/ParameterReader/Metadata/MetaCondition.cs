/*
 * Settable condition data; Index and Type exist only on the class, so code holding an
 * IMetaCondition cannot read them.
 */
using ParameterDispatcher.ParameterReader.Metadata.Interfaces;

namespace ParameterDispatcher.ParameterReader.Metadata
{
    public class MetaCondition : IMetaCondition
    {
        public string Operator { get; set; }
        public string Value { get; set; }
        public int Index { get; set; }
        public MetaConditionType Type { get; set; }
        public MetaControllingParameter ControllingParameter { get; set; }
    }
}
