namespace ParameterDispatcher.ParameterReader.Typedata.Interfaces
{
    /// <summary>
    /// Simple condition interface that should be used for evaluating conditions.
    /// </summary>
    /// <typeparam name="T">Type to evaluate.</typeparam>
    internal interface ICondition<in T>
    {
        /// <summary>
        /// For evaluate conditions, left hand is current value and right hand is expression.
        /// </summary>
        /// <param name="leftOperand">Expressions left operand.</param>
        /// <returns>True if expression was fulfilled.</returns>
        bool Evaluate( T leftOperand );
    }
}
