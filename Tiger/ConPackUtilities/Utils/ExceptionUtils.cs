/*
 * Builds exceptions by reflection and throws argument exceptions for null input. Make formats its
 * message through StringUtils.SafeFormat and then creates the requested exception type with a
 * (string) or (string, Exception) constructor. ThrowIfAny and ThrowIfAnyNull test a sequence with
 * a predicate and, on a match, throw an exception created with no arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils
{
    public static class ExceptionUtils
    {
        /// <summary>
        /// Activator picks the constructor that matches the runtime types of args and throws
        /// MissingMethodException if T has none. An empty args array asks for the parameterless
        /// constructor.
        /// </summary>
        private static T _makeException<T>(params object[] args) where T : Exception
        {
            return (T)Activator.CreateInstance(typeof(T), args);
        }

        public static T Make<T>(string format, params object[] args) where T : Exception
        {
            string message = StringUtils.SafeFormat(format, args);
            return _makeException<T>(message);
        }

        public static T Make<T>(Exception innerEx, string format, params object[] args) where T : Exception
        {
            string message = StringUtils.SafeFormat(format, args);
            return _makeException<T>(message, innerEx);
        }

        public static void ThrowIfNull<T>(T obj) where T : class
        {
            if (obj == null)
                throw new ArgumentNullException();
        }

        public static void ThrowIfNull<T>(T obj, string name) where T : class
        {
            System.Diagnostics.Debug.Assert(name != null);
            if (obj == null)
                throw new ArgumentNullException(name);
        }

        /// <summary>
        /// An empty string is reported as ArgumentNullException too, not as ArgumentException.
        /// </summary>
        public static void ThrowIfNullOrEmpty(string obj)
        {
            if (string.IsNullOrEmpty(obj))
                throw new ArgumentNullException();
        }

        public static void ThrowIfNullOrEmpty(string obj, string name)
        {
            System.Diagnostics.Debug.Assert(name != null);
            if (string.IsNullOrEmpty(obj))
                throw new ArgumentNullException(name);
        }

        public static void ThrowIfAnyNull<T>(IEnumerable<T> sequence) where T : class
        {
            ThrowIfAny<T, ArgumentNullException>(sequence, item => item == null);
        }

        public static void ThrowIfAny<T, TException>(IEnumerable<T> sequence, Func<T, bool> predicate) where T : class where TException : Exception
        {
            ThrowIfNull(sequence);
            ThrowIfNull(predicate);
            // Any stops at the first match. The thrown exception has no custom message and no
            // parameter name.
            if (sequence.Any(predicate))
                throw _makeException<TException>();
        }
    }
}
