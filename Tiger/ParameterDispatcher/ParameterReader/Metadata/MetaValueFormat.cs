/*
 * Settable display format of a value, referenced by MetaParameterValues.Format; no logic.
 */
namespace ParameterDispatcher.ParameterReader.Metadata
{
    public class MetaValueFormat
    {
        public string Id { get; set; }
        public string Unit { get; set; }
        public string Format { get; set; }
        public string Transducer { get; set; }
    }
}
