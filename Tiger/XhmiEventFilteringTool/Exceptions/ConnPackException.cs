/*
 * Exception type that carries only a message and adds nothing else.
 */
using System;

namespace DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.Exceptions
{
    internal class ConnPackException : Exception
    {
        public ConnPackException(string message) : base(message)
        {
        }
    }
}
