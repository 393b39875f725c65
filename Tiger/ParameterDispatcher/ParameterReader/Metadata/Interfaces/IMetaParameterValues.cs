using System.Collections.Generic;

namespace ParameterDispatcher.ParameterReader.Metadata.Interfaces
{
    /// <summary>
    /// The commonSA:Values element of a parameter or case.
    /// </summary>
    public interface IMetaParameterValues
    {
        string Type { get; }
        string DataCategory { get; }
        string Min { get; }
        string Max { get; }
        string Step { get; }
        string Length { get; }
        MetaValueFormat Format { get; }
        IEnumerable<MetaEnumValue> Enums { get; }
    }
}
