/*
 * Declares a single event that delivers ShowProgressEventArgs to subscribers.
 */
using System;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    public interface IProgressPresenter
    {
        event EventHandler<ShowProgressEventArgs> ShowProgressEvent;    }
}
