/*
 * Carries a progress position as a current step and a total, both fixed at construction in
 * readonly fields after range checks.
 */
using System;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    public class ReportProgressEventArgs : EventArgs
    {
        public readonly int CurrentStep;
        public readonly int TotalSteps;
        
        public ReportProgressEventArgs(int currentStep, int totalSteps)
        {
            // (6, 5) throws here, while (5, 5) passes, so the last step may equal the total.
            if (currentStep > totalSteps)
            {
                throw new ArgumentOutOfRangeException("currentStep", "Current step can't be greater than total steps.");
            }
            // (0, 0) passes the first check and is rejected here instead.
            if (currentStep == 0 || totalSteps == 0)
            {
                throw new ArgumentOutOfRangeException("Arguments have to be non-zero.");
            }
            CurrentStep = currentStep;
            TotalSteps = totalSteps;
        }
    }
}
