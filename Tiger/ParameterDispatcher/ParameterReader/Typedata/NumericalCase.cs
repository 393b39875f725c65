using System;
using ParameterDispatcher.ParameterReader.Typedata.Interfaces;

namespace ParameterDispatcher.ParameterReader.Typedata
{
    /// <summary>
    /// Case that has numerical (floating point) type as the controlling parameter.
    /// </summary>
    /// 
    /// <seealso cref="ParameterDispatcher.ParameterReader.Typedata.Case" />
    internal class NumericalCase : Case
    {
        private readonly ICondition<double> _condition;

        /// <summary>
        /// Initializes a new instance of the <see cref="NumericalCase"/> class.
        /// </summary>
        /// <param name="condition">The condition to evaluate.</param>
        /// <param name="invertCondition">
        /// If set to <c>true</c> invert condition.
        /// </param>
        /// <exception cref="System.ArgumentNullException">If <paramref name="condition"/> is null.</exception>
        public NumericalCase(ICondition<double> condition, bool invertCondition = false)
            : base(invertCondition)
        {
            if (condition == null)
            {
                throw new ArgumentNullException("condition");
            }

            this._condition = condition;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NumericalCase"/> class.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="invertCondition">
        /// If set to <c>true</c> invert condition.
        /// </param>
        public NumericalCase(IConditionExpression expression, bool invertCondition = false)
            : base(expression, invertCondition)
        {
            // The base constructor has already rejected a null expression. An empty Operator or
            // Value throws in Condition<double>.
            this._condition = new Condition<double>(expression.Operator, expression.Value);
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
            var castValue = Convert.ToDouble(value);
            return this._condition.Evaluate(castValue);
        }
    }
}
