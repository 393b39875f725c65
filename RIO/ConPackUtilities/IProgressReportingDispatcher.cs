/*
 * Declares a single event that delivers ReportProgressEventArgs to subscribers.
 */
using System;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    public interface IProgressReportingDispatcher
    {
        event EventHandler<ReportProgressEventArgs> ReportProgressEvent;
    }
}
