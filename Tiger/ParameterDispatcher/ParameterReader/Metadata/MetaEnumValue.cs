/*
 * Pairs one enumeration value with the text id labelling it.
 */
namespace ParameterDispatcher.ParameterReader.Metadata
{
    public class MetaEnumValue
    {
        public string TextId { get; set; }
        public string Value { get; set; }
    }
}
