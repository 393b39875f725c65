namespace ParameterDispatcher.ParameterReader.Typedata.Interfaces
{
    /// <summary>
    /// A case that defines a condition for when the type data is valid.
    /// </summary>
    internal interface ICase
    {
        /// <summary>
        /// Gets the controlling parameter to evaluate.
        /// </summary>
        IControllingParameter ControllingParameter { get; }

        /// <summary>
        /// Gets the evaluation priority.
        /// </summary>
        EvaluationPriority Priority { get; }

        /// <summary>
        /// Gets the policy for how to resolve the parameter.
        /// </summary>
        ResolvingPolicy Policy { get; }

        /// <summary>
        /// Gets the type data that should be applied if condition is fulfilled.
        /// </summary>
        ICaseTypeData TypeData { get; }

        /// <summary>
        /// Gets the condition to fulfill.
        /// </summary>
        IConditionExpression Expression { get; }

        /// <summary>
        /// Evaluates the condition toward new value.
        /// </summary>
        /// <param name="value">New value.</param>
        /// <returns>True if new value fulfills the condition.</returns>
        bool EvaluateCondition( object value );
    }
}
