namespace ParameterDispatcher.ParameterReader.Metadata.Interfaces
{
    /// <summary>
    /// The commonSA:Condition of a case, or the tACT on/off rule of a function.
    /// </summary>
    public interface IMetaCondition
    {
        string Operator { get; }
        string Value { get; }
        MetaControllingParameter ControllingParameter { get; }
    }
}
