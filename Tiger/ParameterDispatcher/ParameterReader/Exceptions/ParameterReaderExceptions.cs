/*
 * Defines three exception types that derive straight from Exception and add no members of their
 * own. Each offers the three usual constructors, passing the message and inner exception to the
 * base, and since none has an access modifier, each is internal to its assembly.
 */
using System;

namespace ParameterDispatcher.ParameterReader.Exceptions
{
    class CommonSaException : Exception
    {

        public CommonSaException()
        {

        }

        public CommonSaException(string message)
            : base(message)
        {

        }

        /// <summary>
        /// Passing innerException keeps the original failure reachable through InnerException when
        /// a lower-level error is wrapped.
        /// </summary>
        public CommonSaException(string message, Exception innerException)
            : base(message, innerException)
        {

        }
    }

    class ConditionResolvingException : Exception
    {

        public ConditionResolvingException()
        {

        }

        public ConditionResolvingException(string message)
            : base(message)
        {

        }

        public ConditionResolvingException(string message, Exception innerException)
            : base(message, innerException)
        {

        }

    }

    class TActException : Exception
    {

        public TActException()
        {

        }

        public TActException(string message)
            : base(message)
        {

        }

        public TActException(string message, Exception innerException)
            : base(message, innerException)
        {

        }

    }
}
