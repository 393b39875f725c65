/*
 * Plain settable record of a function node's identifying texts, revision and guid, reached through
 * ParameterMetadata.FunctionData; it has no logic.
 */
namespace ParameterDispatcher.ParameterReader.Metadata
{
    /// <summary>
    /// The commonSA:Node of a function.
    /// </summary>
    public class MetaFunctionData
    {
        public string NameId { get; set; }
        public string Name { get; set; }
        public string DecriptionId { get; set; }
        public string FunctionBlockRevision { get; set; }
        public string Guid { get; set; }
    }
}
