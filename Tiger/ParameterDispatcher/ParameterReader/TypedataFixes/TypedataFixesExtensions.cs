using System.Linq;
using ParameterDispatcher.ParameterReader.Metadata.Interfaces;
using ParameterDispatcher.ParameterReader.TypedataFixes;

namespace ParameterDispatcher.Common.Translation.Typedata
{
    internal static class TypedataFixesExtensions
    {
        /// <summary>
        /// Each parameter of the fixes replaces the parameter of the same name, or is added.
        /// </summary>
        public static void Patch(this IParameterMetadata metadata, IParameterTypedataFixes fixes)
        {
            if (fixes.ParameterMetadata == null)
                return;
            foreach (var parameter in fixes.ParameterMetadata.Parameters)
            {
                var old = metadata.Parameters.FirstOrDefault(p => p.Name == parameter.Name);
                if (old != null)
                    metadata.Parameters.Remove(old);
                metadata.Parameters.Add(parameter);
            }
        }
    }
}
