/*
 * Sends every public overload through Write, which formats the text, appends an exception's
 * message and posts the result as a PCMToolMessage under the chosen category and the object's
 * caption.
 */
using System;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils
{
    /// <summary>
    /// Writes a message about a navigator object to the host's log, with the level given by the
    /// method; the text is formatted with SafeFormat and an exception adds its message.
    /// </summary>
    public static class Log
    {
        public static void Debug(IPCMNavigatorStructureObject nso, string format, params object[] args) { Write(Category.Debug, nso, null, format, args); }
        public static void Debug(IPCMNavigatorStructureObject nso, Exception ex, string format, params object[] args) { Write(Category.Debug, nso, ex, format, args); }
        public static void Debug(Exception ex, string format, params object[] args) { Write(Category.Debug, null, ex, format, args); }
        public static void Information(IPCMNavigatorStructureObject nso, string format, params object[] args) { Write(Category.Information, nso, null, format, args); }
        public static void Warning(IPCMNavigatorStructureObject nso, string format, params object[] args) { Write(Category.Warning, nso, null, format, args); }
        public static void Warning(IPCMNavigatorStructureObject nso, Exception ex, string format, params object[] args) { Write(Category.Warning, nso, ex, format, args); }
        public static void Error(IPCMNavigatorStructureObject nso, string format, params object[] args) { Write(Category.Error, nso, null, format, args); }
        public static void Error(string format, params object[] args) { Write(Category.Error, null, null, format, args); }
        public static void Information(string format, params object[] args) { Write(Category.Information, null, null, format, args); }
        public static void Error(IPCMNavigatorStructureObject nso, Exception ex, string format, params object[] args) { Write(Category.Error, nso, ex, format, args); }

        /// <summary>
        /// Overloads without an object pass null, which leaves the message's caption null; those
        /// without an exception pass null and get no suffix.
        /// </summary>
        private static void Write(Category category, IPCMNavigatorStructureObject nso, Exception ex, string format, object[] args)
        {
            string message = format;
            // If SafeFormat throws ArgumentException, the raw format string is logged as it
            // stands; any other exception type leaves Write.
            try
            {
                message = StringUtils.SafeFormat(format, args);
            }
            catch (ArgumentException)
            {
            }
            if (ex != null)
            {
                // A space joins the text and the exception message: "Load failed" with "Access
                // denied." gives "Load failed Access denied."
                message += " " + ex.Message;
            }
            // The new PCMToolMessage is not assigned anywhere; the call relies on constructing it
            // alone.
            new PCMToolMessage(message, category, null, nso != null ? nso.Caption : null);
        }
    }
}
