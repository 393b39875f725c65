using System.Collections.Generic;

namespace ParameterDispatcher.ParameterReader.Metadata.Interfaces
{
    /// <summary>
    /// Interface for definition form function block parameter.
    /// </summary>
    public interface IMetaParameter : IMetaParameterType
    {
        #region Common Properties

        /// <summary>
        /// Alias and Reference are not read directly by the shown creators.
        /// </summary>
        string Alias { get; set; }

        string Reference { get; set; }

        /// <summary>
        /// Parameter type.
        /// </summary>
        IMetaParameterType Type { get; set; }

        /// <summary>
        /// Parameter unit.
        /// </summary>
        string Unit { get; set; }

        string Format { get; set; }

        /// <summary>
        /// Default value i string format.
        /// </summary>
        string Default { get; set; }

        /// <summary>
        /// Maximum value.
        /// </summary>
        string MaxValue { get; set; }

        /// <summary>
        /// Minimum value.
        /// </summary>
        string MinValue { get; set; }

        /// <summary>
        /// Copied into ParameterMultiplier when type data is built.
        /// </summary>
        double? Multiplier { get; set; }

        double? Step { get; set; }

        /// <summary>
        /// Native function block representation.
        /// </summary>
        string NativeValueRepresentation { get; set; }

        /// <summary>
        /// Returns native parameter structure.
        /// </summary>
        string NativeName { get; set; }
        /// <summary>
        /// Feeds PassWordProtected; a case can override it.
        /// </summary>
        bool? PasswordProtected { get; set; }

        /// <summary>
        /// Not used in current steel.
        /// </summary>
        bool? PluginSupported { get; set; }

        /// <summary>
        /// Feeds the Lockable flag of the generated type data; a case can override it.
        /// </summary>
        bool? Locked { get; set; }

        /// <summary>
        /// Related to SPA channels.
        /// </summary>
        int? SPAGid { get; set; }

        /// <summary>
        /// Related to SPA channels.
        /// </summary>
        int? SPAStart { get; set; }

        /// <summary>
        /// Related to SPA channels.
        /// </summary>
        int? SPALength { get; set; }

        /// <summary>
        /// Settings category.
        /// </summary>
        int? Category { get; set; }

        /// <summary>
        /// Guid of the settings group.
        /// </summary>
        string OwnerSettingGroup { get; set; }
        string IEC61850Name { get; set; }
        string ParameterHelpID { get; set; }

        /// <summary>
        /// Parsed with new Guid(...) to form the type id, so it must be a well-formed GUID string
        /// or creation fails.
        /// </summary>
        string Guid { get; set; }


        /// <summary>
        /// When non-empty, the first case with a visible access overrides type, limits, caption and
        /// access layers; if no case has one, type data creation throws.
        /// </summary>
        IEnumerable<IMetaCase> Cases { get; }

		string Name { get; }
		string DefaultValue { get; }
		IParameterMetadata Parent { get; }

        #endregion // Common Properties
    }
}
