using System;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.XHMIEventFiltering.Utils
{
    /// <summary>
    /// File transfer with the IED through the package's CommunicationHelper: one FTP connection
    /// per transfer, with the credentials the connection was opened with kept for the session.
    /// A failed transfer throws.
    /// </summary>
    internal class FtpClient : IDisposable
    {
        private readonly IPCMNavigatorStructureObject _nso;
        private readonly CommunicationHelper _communication;

        public FtpClient(IPCMNavigatorStructureObject nso)
        {
            _nso = nso;
            _communication = new CommunicationHelper(nso);
        }

        public string FTPSessionUserName { get { return _communication.FTPSessionUserName; } }

        public string FTPSessionPassword { get { return _communication.FTPSessionPassword; } }

        public void DownloadFile(string localPath, string remotePath)
        {
            if (!_communication.ReadFileFromIED(_nso, remoteFilePath: remotePath, localFilePath: localPath, silentMode: true))
                throw new Exception("Could not read " + remotePath + " from the IED.");
        }

        public void UploadFile(string localPath, string remotePath)
        {
            if (!_communication.WriteFileToIED(_nso, remoteFilePath: remotePath, localFilePath: localPath, silentMode: true))
                throw new Exception("Could not write " + remotePath + " to the IED.");
        }

        public void Dispose()
        {
            _communication.Dispose();
        }
    }
}
