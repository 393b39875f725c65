using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;

namespace ParameterDispatcher.ParameterReader.Typedata.Interfaces
{
    /// <summary>
    /// Typedata for a case.
    /// </summary>
    internal interface ICaseTypeData : IEquatable<ICaseTypeData>
    {
        /// <summary>Gets the caption.</summary>
        string Caption { get; }

        /// <summary>Gets the description.</summary>
        string Description { get; }

        /// <summary>Gets the format.</summary>
        string Format { get; }

        /// <summary>
        /// Gets the maximum value.
        /// </summary>
        double? MaximumValue { get; }

        /// <summary>
        /// Gets the minimum value.
        /// </summary>
        double? MinimumValue { get; }

        /// <summary>Gets the unit.</summary>
        string Unit { get; }

        /// <summary>
        /// Gets the step.
        /// </summary>
        double? Step { get; }

        /// <summary>
        /// Gets a value indicating whether the parameter is password protected or not.
        /// </summary>
        bool? IsPasswordProtected { get; }

        /// <summary>
        /// Gets the accesses.
        /// </summary>
        System.Collections.Generic.ICollection<DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.ParameterAccess> Accesses { get; }

        /// <summary>
        /// Gets the value choices.
        /// </summary>
        System.Collections.Generic.ICollection<DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.ListElement> ValueChoices { get; }

        /// <summary>
        /// Gets a value indicating whether the parameter can be locked.
        /// </summary>
        bool? IsLockable { get; }

        /// <summary>
        /// Gets the type.
        /// </summary>
        ParameterType? Type { get; }

        /// <summary>
        /// Gets a value indicating whether the parameter should be visible or not
        /// </summary>
        bool? IsParameterVisible { get; }
    }
}
