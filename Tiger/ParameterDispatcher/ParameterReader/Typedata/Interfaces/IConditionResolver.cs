using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.PCM.PCMInterfaces;

namespace ParameterDispatcher.ParameterReader.Typedata.Interfaces
{
    /// <summary>
    /// A condition resolver.
    /// </summary>
    internal interface IConditionResolver
    {
        /// <summary>
        /// Gets or sets the default type data of a parameter.
        /// </summary>
        ICaseTypeData DefaultTypeData { get; set; }

        /// <summary>
        /// Adds a case.
        /// </summary>
        /// <param name="case">A case.</param>
        void AddCase( ICase @case );

        /// <summary>
        /// Gets a value indicating whether parameter has a cases matching a controlling setting.
        /// </summary>
        bool HasCases { get; }

        /// <summary>
        /// Gets controlling parameters grouped by priority.
        /// </summary>
        IEnumerable<IGrouping<EvaluationPriority, IControllingParameter>> ControllingParametersByPriority { get; }

        /// <summary>
        /// Resolves a condition by fetching new typedata of a parameter.
        /// </summary>
        /// <param name="nativeName">Parameters native name.</param>
        /// <param name="functionNso">Function object.</param>
        /// <param name="newValue">New controlling parameter value.</param>
        /// <returns>Type data of a parameter.</returns>
        ICaseTypeData ResolveCondition( string nativeName, IPCMNavigatorStructureObject functionNso, object newValue );
    }
}
