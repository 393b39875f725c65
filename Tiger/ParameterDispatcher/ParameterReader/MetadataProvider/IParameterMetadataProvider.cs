using System.Collections.Generic;

using DRAVEVIO.PCM.PCMInterfaces;
using ParameterDispatcher.ParameterReader.Metadata.Interfaces;

namespace ParameterDispatcher.ParameterReader.MetadataProvider
{
    /// <summary>
    /// Builds metadata models from an IED navigator structure object. The concrete collection type
    /// is left to the implementation.
    /// </summary>
    internal interface IParameterMetadataProvider
    {
        /// <summary>
        /// Creates parameter model containing data of all metadata.
        /// </summary>
        /// <param name="iedNso">IED.</param>
        /// <returns>Collection of models.</returns>
        ICollection<IParameterMetadata> CreatePstMetadataModels( IPCMNavigatorStructureObject iedNso );
    }
}
