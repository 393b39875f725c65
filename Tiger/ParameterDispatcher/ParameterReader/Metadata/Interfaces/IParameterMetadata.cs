using System;
using System.Collections.Generic;
using ParameterDispatcher.ParameterReader.Metadata;

namespace ParameterDispatcher.ParameterReader.Metadata.Interfaces
{
    /// <summary>
    /// Interface for function definition forms. May be used to access different function definition form versions. 
    /// </summary>
    public interface IParameterMetadata
    {
        /// <summary>
        /// Only root nodes can be assigned to function names.
        /// </summary>
        string FunctionName { get; set; }

        /// <summary>
        /// Creation time of the definition form. May be used to discard definition forms generated
        /// occationally with definition forms in e.g. installation folder.
        /// </summary>
        DateTime? CreationTime { get; set; }

        /// <summary>
        /// Version of the definition form. May be used to discard entry if version is not supported.
        /// </summary>
        string Version { get; set; }

        /// <summary>
        /// MD5-hash of the the Ied compatible CCD file.
        /// </summary>
        string NodeHash { get; set; }

        /// <summary>
        /// MD5-hash of the subnode functions which the function in function name maps to.
        /// </summary>
        string FunctionHash { get; set; }


        /// <summary>
        /// Containings parameters.
        /// </summary>
        ICollection<IMetaParameter> Parameters { get; }

        string FunctionNsoId { get; }
        IMetaMenu Menu { get; }
        IMetaFunctionGroup FunctionGroup { get; }
        MetaFunctionData FunctionData { get; }
        IMetaFunctionRule FunctionOnOffRule { get; }
    }
}
