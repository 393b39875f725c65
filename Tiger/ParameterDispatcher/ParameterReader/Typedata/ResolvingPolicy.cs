namespace ParameterDispatcher.ParameterReader.Typedata
{
    /// <summary>
    /// Determines how a parameter is resolved.
    /// </summary>
    internal enum ResolvingPolicy
    {
        /// <summary>
        /// An invalid resolving policy.
        /// </summary>
        Invalid = 0,

        /// <summary>
        /// Resolved independently of setting groups.
        /// </summary>
        Standalone = 1,

        /// <summary>
        /// Resolved per setting group.
        /// </summary>
        SettingGroupDependent = 2
    }
}
