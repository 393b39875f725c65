using System;
using ParameterDispatcher.ParameterReader.Metadata.Interfaces;
using ParameterDispatcher.ParameterReader.ParameterCreator.PCM600;
using ParameterDispatcher.ParameterReader.ParameterCreator;
using ParameterDispatcher.ParameterReader.Typedata.Interfaces;

namespace ParameterDispatcher.ParameterReader.Typedata
{
    /// <summary>
    /// Base class for all typed cases.
    /// </summary>
    /// 
    /// <seealso cref="ParameterDispatcher.ParameterReader.Typedata.Interfaces.ICase" />
    internal abstract class Case : ICase
    {
        /// <summary>
        /// Fixed at construction and applied to every evaluation of this case.
        /// </summary>
        private readonly bool _invertCondition;

        private IControllingParameter controllingParameter;
        /// <summary>
        /// Gets or sets the controlling parameter.
        /// </summary>
        /// <value>
        /// The controlling parameter.
        /// </value>
        public IControllingParameter ControllingParameter
        {
            get => controllingParameter;
            set => controllingParameter = value;
        }

        private ICaseTypeData typeData;
        /// <summary>
        /// Gets or sets the typedata of the case.
        /// </summary>
        /// <value>
        /// The typedata of the case.
        /// </value>
        public ICaseTypeData TypeData
        {
            get => typeData;
            set => typeData = value;
        }

        private EvaluationPriority priority;
        /// <summary>
        /// Gets or sets the evaluation priority of the case.
        /// </summary>
        /// <value>
        /// The evaluation priority of the case.
        /// </value>
        public EvaluationPriority Priority
        {
            get => priority;
            set => priority = value;
        }

        private ResolvingPolicy policy;
        /// <summary>
        /// Gets or sets the resolving policy of the case.
        /// </summary>
        /// <value>
        /// The resolving policy of the case.
        /// </value>
        public ResolvingPolicy Policy
        {
            get => policy;
            set => policy = value;
        }

        private IConditionExpression expression;
        /// <summary>
        /// Gets the condition expression of the case.
        /// </summary>
        /// <value>
        /// The condition expression of the case.
        /// </value>
        public IConditionExpression Expression
        {
            get => expression;
            // Set only by the expression constructor or by subclasses.
            protected set => expression = value;
        }

        /// <summary>
        /// Evaluates the condition of the case.
        /// </summary>
        /// <param name="value">The value to be evaluated.</param>
        /// <returns>
        /// <c>true</c> if the condition is satisfied; otherwise <c>false</c>.
        /// </returns>
        public bool EvaluateCondition(object value)
        {
            // Inversion wraps the subclass result, so subclasses implement only the plain
            // condition. For example, an inverted case whose condition holds returns false.
            return _invertCondition ? !EvaluateTypedCondition(value) : EvaluateTypedCondition(value);
        }

        /// <summary>
        /// Evaluates the typed condition.
        /// </summary>
        /// <param name="value">The value to be evaluated.</param>
        /// <returns>
        /// <c>true</c> if the condition is satisfied; otherwise <c>false</c>.
        /// </returns>
        protected abstract bool EvaluateTypedCondition(object value);

        /// <summary>
        /// Initializes a new instance of the <see cref="Case"/> class.
        /// </summary>
        /// <param name="invertCondition">
        /// If set to <c>true</c> invert condition.
        /// </param>
        protected Case(bool invertCondition)
        {
            // This path leaves Expression null; ToString then shows only the controlling parameter
            // name, or "???".
            this._invertCondition = invertCondition;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Case"/> class.
        /// </summary>
        /// <param name="expression">The condition expression.</param>
        /// <param name="invertCondition">
        /// If set to <c>true</c> invert condition.
        /// </param>
        /// <exception cref="System.ArgumentNullException">If <paramref name="expression"/> is null.</exception>
        protected Case(IConditionExpression expression, bool invertCondition)
        {
            // Checked here so that subclass constructors can read expression.Operator after the
            // base call without their own null check.
            if (expression == null)
            {
                throw new ArgumentNullException("expression");
            }

            this._invertCondition = invertCondition;
            this.Expression = expression;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // "???" marks a case whose controlling parameter has not been set yet.
            return this.ControllingParameter == null
                ? "???" + Expression
                : this.ControllingParameter.Name + " " + Expression;
        }
    }
}
