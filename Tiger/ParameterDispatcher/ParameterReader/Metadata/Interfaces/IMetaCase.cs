using System.Collections.Generic;

namespace ParameterDispatcher.ParameterReader.Metadata.Interfaces
{
    /// <summary>
    /// Interface for mileventone specific definition form cases.
    /// </summary>
    public interface IMetaCase : IMetaParameterType
    {
        /// <summary>
        /// Condition text is not read by the shown COM600 creator; case selection there depends
        /// only on access visibility.
        /// </summary>
        IMetaCondition Condition { get; set; }
        string Alias { get; set; }

        /// <summary>
        /// Parameter type.
        /// </summary>
        IMetaParameterType Type { get; set; }

        /// <summary>
        /// Parameter unit.
        /// </summary>
        string Unit { get; set; }

        /// <summary>
        /// Replaces the parameter's format when this case is the first visible one.
        /// </summary>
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
        /// Not copied from a case: the parameter's own multiplier is kept even when a case applies.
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
        bool? PasswordProtected { get; set; }

        /// <summary>
        /// Not used in current steel.
        /// </summary>
        bool? PluginSupported { get; set; }

        /// <summary>
        /// Replaces the parameter's Lockable value when this case is applied.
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
        /// Not copied from a case, so the type id always comes from the parameter's Guid.
        /// </summary>
        string Guid { get; set; }

        /// <summary>
        /// Reference is not read by the shown creators.
        /// </summary>
        string Reference { get; set; }

        /// <summary>
        /// A case is chosen when any access has Visible unset or true; an unset value counts as
        /// visible.
        /// </summary>
        IEnumerable<IMetaAccess> Accesses { get; }
    }
}
