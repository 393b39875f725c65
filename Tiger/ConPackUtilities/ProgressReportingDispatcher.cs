using System;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// Helper class that manages raising of events and subscription to events
    /// </summary>
    public abstract class ProgressReportingDispatcher : IProgressReportingDispatcher
    {
        /// <summary>
        /// Called when [report progress event].
        /// </summary>
        /// <param name="currentStep">The current step.</param>
        /// <param name="totalSteps">The total steps.</param>
        protected virtual void OnReportProgressEvent(int currentStep, int totalSteps)
        {
            // With no subscribers the event is null, so raising it without this check would throw.
            if (ReportProgressEvent != null)
            {
                // One new argument object is made per report; both step values are passed through
                // as they are.
                ReportProgressEvent(this, new ReportProgressEventArgs(currentStep, totalSteps));
            }
        }
 

        /// <summary>
        /// Occurs when [report progress event].
        /// </summary>
        public event EventHandler<ReportProgressEventArgs> ReportProgressEvent;

      
    }
}
