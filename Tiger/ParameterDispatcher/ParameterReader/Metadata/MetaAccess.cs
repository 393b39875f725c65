/*
 * Holds one access layer entry of a parameter or case and checks it against fixed lists of known
 * layer categories and IED access values.
 */
using System.Linq;
using ParameterDispatcher.ParameterReader.Metadata.Interfaces;

namespace ParameterDispatcher.ParameterReader.Metadata
{
    public class MetaAccess : IMetaAccess
    {
        /// <summary>
        /// Matching is exact and case-sensitive, so "Basic" or "READ" fails IsValid.
        /// </summary>
        private static readonly string[] _categories = { "basic", "advanced", "expert" };
        private static readonly string[] _iedAccesses =
        {
            "Read", "ReadLockable", "ReadProtocol", "ReadWrite", "ReadWriteLockable", "ReadWriteProtocol",
            "Write", "WriteProtocol", "WriteLockable", "ReadHmi", "WriteHmi", "ReadWriteHmi", "ReadWriteHmiLockable", "None"
        };

        public string Category { get; set; }
        public string Protected { get; set; }
        public bool? Visible { get; set; }
        public string Value { get; set; }

        /// <summary>
        /// An access is valid when its layer category and its IED access are known ones.
        /// </summary>
        public static bool IsValid(IMetaAccess access)
        {
            // A null Category or Value fails, since neither list contains null.
            return access != null && _categories.Contains(access.Category) && _iedAccesses.Contains(access.Value);
        }
    }
}
