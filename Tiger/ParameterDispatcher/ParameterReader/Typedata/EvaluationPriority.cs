using ParameterDispatcher.ParameterReader.Typedata.Interfaces;

namespace ParameterDispatcher.ParameterReader.Typedata
{
    /// <summary>
    /// Determines in which order cases are evaluated.
    /// </summary>
    internal enum EvaluationPriority
    {
        /// <summary>
        /// An invalid evaluation priority. 
        /// <remarks>This value exists as a safe guard and is never valid.</remarks>
        /// </summary>
        Invalid = 0,

        /// <summary>
        /// Highest evaluation priority.
        /// </summary>
        Highest = 1,

        /// <summary>
        /// Evaluated after Highest. Zero is reserved for Invalid, so a default-initialised value is
        /// never a usable priority.
        /// </summary>
        Normal = 2
    }
}
