namespace ParameterDispatcher.ParameterReader.Metadata.Interfaces
{
    /// <summary>
    /// A function rule from the tACT section (FdOnOff): when its condition holds, the function's
    /// parameters are hidden.
    /// </summary>
    public interface IMetaFunctionRule
    {
        IMetaCondition Condition { get; }
    }
}
