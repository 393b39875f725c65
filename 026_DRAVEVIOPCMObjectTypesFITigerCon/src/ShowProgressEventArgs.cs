using System;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// EventArgs used for event that updates progress.
    /// </summary>
    public class ShowProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Readonly, so the percentage is fixed once the constructor has checked it.
        /// </summary>
        public readonly int TotalProgress;
        /// <summary>
        /// Constructor that requires progress. Set the current progress value.
        /// </summary>
        /// <param name="totalProgress">100 is maximum</param>
        public ShowProgressEventArgs(int totalProgress)
        {
            // 100 itself is accepted as complete progress.
            if (totalProgress > 100)
            {
                throw new System.ArgumentOutOfRangeException("totalProgress", "Max progress value is 100.");
            }

            // Only zero and values above 100 are rejected, so negative values still reach
            // TotalProgress.
            if (totalProgress == 0)
            {
                throw new ArgumentOutOfRangeException("Arguments have to be non-zero.");
            }

            this.TotalProgress = totalProgress;
        }
    }
}
