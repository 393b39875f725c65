namespace ParameterDispatcher.ParameterReader.Metadata.Interfaces
{
    /// <summary>
    /// The node of the commonSA function group a function belongs to.
    /// </summary>
    public interface IMetaFunctionGroup
    {
        string NameId { get; }
        string Name { get; }
    }
}
