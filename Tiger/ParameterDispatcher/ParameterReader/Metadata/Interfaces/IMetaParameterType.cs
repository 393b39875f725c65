using System.Collections.Generic;

namespace ParameterDispatcher.ParameterReader.Metadata.Interfaces
{
    /// <summary>
    /// What a parameter and each of its cases describe: texts, values and access layers.
    /// </summary>
    public interface IMetaParameterType
    {
        string CaptionId { get; }
        string DescriptionId { get; }
        IMetaParameterValues Values { get; }
        ICollection<IMetaAccess> Accesses { get; }
    }
}
