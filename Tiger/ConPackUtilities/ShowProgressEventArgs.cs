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

            // Zero and negative values are rejected, so only 1 to 100 reach TotalProgress.
            if (totalProgress <= 0)
            {
                throw new ArgumentOutOfRangeException("Arguments have to be greater than zero.");
            }

            this.TotalProgress = totalProgress;
        }
    }
}
