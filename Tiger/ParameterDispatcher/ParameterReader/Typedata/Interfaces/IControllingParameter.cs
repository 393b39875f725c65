namespace ParameterDispatcher.ParameterReader.Typedata.Interfaces
{
    /// <summary>
    /// Representing a controlling parameter.
    /// </summary>
    internal interface IControllingParameter
    {
        /// <summary>
        /// Gets the name of the controlling parameter.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the function id.
        /// </summary>
        string FunctionId { get; }
    }
}
