using System;
using ParameterDispatcher.ParameterReader.Typedata.Interfaces;

namespace ParameterDispatcher.ParameterReader.Typedata
{
    /// <summary>
    /// Case that has enum type as the controlling parameter.
    /// </summary>
    /// 
    /// <seealso cref="ParameterDispatcher.ParameterReader.Typedata.Case" />
    internal class EnumCase : Case
    {
        private readonly ICondition<long> _condition;

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumCase"/> class.
        /// </summary>
        /// <param name="condition">The condition to evaluate.</param>
        /// <param name="invertCondition">
        /// If set to <c>true</c> invert condition.
        /// </param>
        /// <exception cref="System.ArgumentNullException">If <paramref name="condition"/> is null.</exception>
        public EnumCase(ICondition<long> condition, bool invertCondition = false)
            : base(invertCondition)
        {
            if (condition == null)
            {
                throw new ArgumentNullException("condition");
            }

            this._condition = condition;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumCase"/> class.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="invertCondition">
        /// If set to <c>true</c> invert condition.
        /// </param>
        public EnumCase(IConditionExpression expression, bool invertCondition = false)
            : base(expression, invertCondition)
        {
            // The base constructor has already rejected a null expression, so it can be read here.
            // Condition<long> throws for an empty Operator or Value, even though
            // ConditionExpression accepts empty strings.
            this._condition = new Condition<long>(expression.Operator, expression.Value);
        }

        /// <summary>
        /// Evaluates the typed condition.
        /// </summary>
        /// <param name="value">The value to be evaluated.</param>
        /// <returns>
        /// <c>true</c> if the condition is satisfied; otherwise <c>false</c>.
        /// </returns>
        protected override bool EvaluateTypedCondition(object value)
        {
            // Convert.ToInt64 returns 0 for null and rounds doubles to even (2.5 gives 2, 3.5
            // gives 4). It parses strings with the current culture and throws on overflow or on
            // values that are not IConvertible.
            var castValue = Convert.ToInt64(value);
            return this._condition.Evaluate(castValue);
        }
    }
}
