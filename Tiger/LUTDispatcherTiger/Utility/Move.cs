using System.Linq;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.Utility
{
    /// <summary>
    /// Struct to hold a from and to move
    /// </summary>
    public struct Move
    {
        /// <summary>
        /// from
        /// </summary>
        public string From;
        /// <summary>
        /// to
        /// </summary>
        public string To;
    }

    /// <summary>
    /// Moving, hold type of move
    /// </summary>
    public enum Moving
    {
        /// <summary>
        /// move from
        /// </summary>
        From,
        /// <summary>
        /// move to
        /// </summary>
        To
    }
}
