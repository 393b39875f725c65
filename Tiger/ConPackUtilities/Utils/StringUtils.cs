/*
 * Formats messages without failing on a malformed format string.
 */
using System;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils
{
    public static class StringUtils
    {
        private const string NULL_STRING = "null";

        public static string NullString
        {
            get { return NULL_STRING; }
        }

        /// <summary>
        /// A null format or null argument throws ArgumentNullException. With no arguments, or when
        /// string.Format rejects the pattern, the format comes back unchanged, e.g. "{1}" with one
        /// argument.
        /// </summary>
        public static string SafeFormat(string format, params object[] args)
        {
            ExceptionUtils.ThrowIfNull(format);
            ExceptionUtils.ThrowIfAnyNull(args);
            if (args.IsEmpty())
                return format;
            try
            {
                return string.Format(format, args);
            }
            catch (FormatException)
            {
                return format;
            }
        }
    }
}
