using System.Collections.Generic;
using ParameterDispatcher.ParameterReader.Metadata.Interfaces;

namespace ParameterDispatcher.ParameterReader.Metadata
{
    /// <summary>
    /// A commonSA:Case of a parameter: the type data that applies while its condition holds.
    /// </summary>
    public class MetaCase : MetaParameterType, IMetaCase
    {
        public int Id { get; set; }
        public IMetaCondition Condition { get; set; }
        IEnumerable<IMetaAccess> IMetaCase.Accesses { get { return Accesses; } }
    }
}
