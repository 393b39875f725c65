using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using System;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    public class ShowProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Assigned only in the constructor, so handlers cannot change the reported value.
        /// </summary>
        public readonly int TotalProgress;

        /// <summary>
        /// TotalProgress will be in percentage (0-100)
        /// </summary>
        public ShowProgressEventArgs(int totalProgress)
        {

            if (totalProgress > 100)
            {
                throw new ArgumentOutOfRangeException("totalProgress", string.Format("{0}", Dyn_ConPackUtilities.MaxProgressValue));
            }

            // Zero and negative values are rejected as well as values above 100, so only 1 to 100
            // reach TotalProgress.
            if (totalProgress <= 0)
            {
                throw new ArgumentOutOfRangeException(string.Format("{0}", Dyn_ConPackUtilities.ArgToBeNonZero));
            }

            this.TotalProgress = totalProgress;
        }
    }
}
