/*
 * Tells whether case typedata carries no settings, either by being the shared CaseTypeData.Empty
 * instance or by having every field unset.
 */
using System;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using ParameterDispatcher.ParameterReader.Typedata.Interfaces;

namespace ParameterDispatcher.ParameterReader.Typedata
{
    internal static class CaseTypeDataExtensions
    {
        public static bool IsEmpty(this ICaseTypeData typedata)
        {
            if (typedata == null)
            {
                throw new ArgumentNullException("typedata");
            }

            // This reference check is a shortcut for the shared instance; every other instance is
            // judged field by field below.
            if (ReferenceEquals(CaseTypeData.Empty, typedata))
            {
                return true;
            }

            // Strings count as unset only when null or empty, so a Caption of a single space makes
            // the typedata non-empty; both collections must have no entries and each nullable must
            // have no value.
            return !typedata.IsParameterVisible.HasValue
                && string.IsNullOrEmpty(typedata.Caption)
                && typedata.Accesses.IsEmpty()
                && string.IsNullOrEmpty(typedata.Description)
                && string.IsNullOrEmpty(typedata.Format)
                && !typedata.IsLockable.HasValue
                && !typedata.MaximumValue.HasValue
                && !typedata.MinimumValue.HasValue
                && !typedata.Step.HasValue
                && !typedata.Type.HasValue
                && string.IsNullOrEmpty(typedata.Unit)
                && typedata.ValueChoices.IsEmpty()
                && !typedata.IsPasswordProtected.HasValue;
        }
    }
}
