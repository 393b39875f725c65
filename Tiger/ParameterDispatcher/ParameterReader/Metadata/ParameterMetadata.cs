/*
 * Collects what was read for one function, from parameters and menu to group, node data, on/off
 * rule, version and hashes; AddParameters links each parameter back to this object.
 */
using System;
using System.Collections.Generic;
using ParameterDispatcher.ParameterReader.Metadata.Interfaces;

namespace ParameterDispatcher.ParameterReader.Metadata
{
    /// <summary>
    /// The parameters, menu, group and on/off rule of one commonSA function.
    /// </summary>
    public class ParameterMetadata : IParameterMetadata
    {
        private readonly List<IMetaParameter> _parameters = new List<IMetaParameter>();

        public string FunctionName { get; set; }
        public string FunctionNsoId { get; set; }
        public IMetaMenu Menu { get; set; }
        public IMetaFunctionGroup FunctionGroup { get; set; }
        public MetaFunctionData FunctionData { get; set; }
        public IMetaFunctionRule FunctionOnOffRule { get; set; }
        public DateTime? CreationTime { get; set; }
        public string Version { get; set; }
        public string NodeHash { get; set; }
        public string FunctionHash { get; set; }
        public ICollection<IMetaParameter> Parameters { get { return _parameters; } }

        /// <summary>
        /// Parent is set before each add; parameters added straight through Parameters, as Patch
        /// does, keep whatever Parent they had.
        /// </summary>
        public void AddParameters(ICollection<MetaParameter> parameters)
        {
            // An empty collection adds nothing; a null one throws.
            foreach (var parameter in parameters)
            {
                parameter.Parent = this;
                _parameters.Add(parameter);
            }
        }
    }
}
