using System;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Connectivity.FTP;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Interfaces
{
    /// <summary>
    /// File transfer with one IED: whether its file server answers, and the progress of reads and writes.
    /// </summary>
    public interface IFileTransferClient
    {
        bool IsOnline();
        event EventHandler<FileTransferProgressEventArgs> FileReadProgressChanged;
        event EventHandler<FileTransferProgressEventArgs> FileWriteProgressChanged;
    }

    /// <summary>The outcome of a file transfer: Exception is null when it succeeded.</summary>
    public interface IFileTransferDescription
    {
        string LocalFile { get; }
        Exception Exception { get; }
    }
}
