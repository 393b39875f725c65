namespace ParameterDispatcher.ParameterReader.Metadata
{
    /// <summary>
    /// The parameter a condition tests: its name, the id of its function and its value kind.
    /// </summary>
    public class MetaControllingParameter
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public string DataCategory { get; set; }
        public string DataType { get; set; }
    }
}
