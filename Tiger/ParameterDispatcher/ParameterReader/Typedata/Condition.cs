using System;
using ParameterDispatcher.ParameterReader.Metadata.Interfaces;
using ParameterDispatcher.ParameterReader.ParameterCreator.PCM600;
using ParameterDispatcher.ParameterReader.Typedata.Interfaces;

namespace ParameterDispatcher.ParameterReader.Typedata
{
    /// <summary>
    /// Condition used in a parameter typedata case.
    /// </summary>
    /// <typeparam name="T">The type for which to instantiate this generic class.</typeparam>
    internal class Condition<T> : ICondition<T>
    {
        /// <summary>
        /// Operator and operand are kept only for ToString; evaluation uses the delegate built from
        /// them.
        /// </summary>
        private readonly string _operator;
        private readonly string _rightOperand;
        private readonly Func<T, bool> _condition;

        /// <summary>
        /// Initializes a new instance of the <see cref="Condition{T}"/> class.
        /// </summary>
        /// <param name="metaCondition">Metadata condition to base this Condition upon.</param>
        /// <exception cref="System.ArgumentNullException">If <paramref name="metaCondition"/> is null.</exception>
        /// <exception cref="System.ArgumentException">If <see cref="IMetaCondition.Operator"/> is null or empty.</exception>
        /// <exception cref="System.ArgumentException">If <see cref="IMetaCondition.Value"/> is null or empty.</exception>
        public Condition(IMetaCondition metaCondition)
        {
            // Same rules as the string constructor: both Operator and Value must be non-empty.
            if (metaCondition == null)
            {
                throw new ArgumentNullException("metaCondition");
            }

            if (string.IsNullOrEmpty(metaCondition.Operator))
            {
                throw new ArgumentException("\"metaCondition.Operator\" cannot be null or empty.");
            }

            if (string.IsNullOrEmpty(metaCondition.Value))
            {
                throw new ArgumentException("\"metaCondition.Value\" cannot be null or empty.");
            }

            this._operator = metaCondition.Operator;
            this._rightOperand = metaCondition.Value;
            // The predicate is created once here; Evaluate only invokes the stored delegate.
            this._condition = ConditionFactory<T>.Create(this._operator, this._rightOperand);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Condition{T}"/> class.
        /// </summary>
        /// <param name="operator">The condition operator.</param>
        /// <param name="value">The right operand.</param>
        /// <exception cref="System.ArgumentException">If <paramref name="operator"/> is null or empty.</exception>
        /// <exception cref="System.ArgumentException">If <paramref name="value"/> is null or empty.</exception>
        public Condition(string @operator, string value)
        {
            if (string.IsNullOrEmpty(@operator))
            {
                throw new ArgumentException("Argument \"operator\" cannot be null or empty.", "operator");
            }

            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException("Argument \"value\" cannot be null or empty.", "value");
            }

            this._operator = @operator;
            this._rightOperand = value;
            this._condition = ConditionFactory<T>.Create(this._operator, this._rightOperand);
        }

        /// <summary>
        /// Evaluates the specified left operand.
        /// </summary>
        /// <param name="leftOperand">The left operand.</param>
        /// <returns><c>true</c> if the condition is satisfied; otherwise <c>false</c>.</returns>
        public bool Evaluate(T leftOperand)
        {
            // leftOperand is not checked for null; the delegate receives it as given.
            return this._condition(leftOperand);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Example: operator "==" and operand "3" give "x == 3", where x stands for the
            // evaluated value.
            return string.Format("x {0} {1}", this._operator, this._rightOperand);
        }
    }
}
