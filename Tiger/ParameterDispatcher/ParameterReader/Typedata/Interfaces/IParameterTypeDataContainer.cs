using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;

namespace ParameterDispatcher.ParameterReader.Typedata.Interfaces
{
    /// <summary>
    /// A container of parameter typedata.
    /// </summary>
    internal interface IParameterTypeDataContainer
    {
        /// <summary>
        /// Adds a value choice of the parameter.
        /// </summary>
        /// <param name="item">Value choice to add</param>
        void AddValueChoice( ListElement item );

        /// <summary>
        /// Adds accesses of the parameter.
        /// </summary>
        /// <param name="items">Accesses.</param>
        void AddParameterAccesses( IEnumerable<ParameterAccess> items );
    }
}
