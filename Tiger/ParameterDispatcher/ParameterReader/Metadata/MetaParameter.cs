/*
 * Adds a parameter's name, default value, cases and owning function to the shared type data.
 */
using System.Collections.Generic;
using ParameterDispatcher.ParameterReader.Metadata.Interfaces;

namespace ParameterDispatcher.ParameterReader.Metadata
{
    /// <summary>
    /// A commonSA:Parameter of a function.
    /// </summary>
    public class MetaParameter : MetaParameterType, IMetaParameter
    {
        private readonly List<IMetaCase> _cases = new List<IMetaCase>();

        public string Name { get; set; }
        /// <summary>
        /// Set on its own; nothing here keeps it equal to the count of Cases.
        /// </summary>
        public int NumberOfCases { get; set; }
        public string DefaultValue { get; set; }
        /// <summary>
        /// Set by ParameterMetadata.AddParameters.
        /// </summary>
        public IParameterMetadata Parent { get; set; }
        public IEnumerable<IMetaCase> Cases { get { return _cases; } }

        public void AddCase(MetaCase metaCase)
        {
            _cases.Add(metaCase);
        }
    }
}
