using System;

namespace ParameterDispatcher.ParameterReader.Typedata.Interfaces
{
    /// <summary>
    /// An expression for a condition.
    /// </summary>
    internal interface IConditionExpression : IEquatable<IConditionExpression>
    {
        /// <summary>
        /// Gets the value.
        /// </summary>
        string Value { get; }

        /// <summary>
        /// Gets the operator.
        /// </summary>
        string Operator { get; }
    }
}
