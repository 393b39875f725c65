namespace ParameterDispatcher.ParameterReader.Metadata.Interfaces
{
    /// <summary>
    /// The commonSA:Access element: access layer category, protection, visibility and IED access.
    /// </summary>
    public interface IMetaAccess
    {
        string Category { get; }
        string Protected { get; }
        bool? Visible { get; }
        string Value { get; }
    }
}
