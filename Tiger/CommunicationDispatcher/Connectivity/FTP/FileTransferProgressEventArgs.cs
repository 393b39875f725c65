/*
 * Carries the status and progress of one file-transfer event; the values are fixed at
 * construction. The dispatcher's Report raises only Progressing, Completed and Failed, and there a
 * final event's percentage is the share still missing to 100.
 */
using System;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Connectivity.FTP
{
    public enum FileTransferStatus { Progressing, Completed, Failed, Stopped, Error }

    /// <summary>ProgressPercentage is the progress made since the previous event.</summary>
    public class FileTransferProgressEventArgs : EventArgs
    {
        public FileTransferProgressEventArgs(FileTransferStatus status, int progressPercentage, string remoteFile)
        {
            Status = status;
            ProgressPercentage = progressPercentage;
            RemoteFile = remoteFile;
        }

        public FileTransferStatus Status { get; private set; }
        public int ProgressPercentage { get; private set; }
        public string RemoteFile { get; private set; }
    }
}
