/*
 * Handles file transfer and reboot by handing each call to a new CommunicationHelper for the given
 * object, which is disposed when the call returns. Reads and writes subscribe a lambda to the
 * helper's update events. That lambda passes each event to Report together with a per-call
 * counter, turning the helper's absolute percentages into increments on FileReadProgressChanged or
 * FileWriteProgressChanged. ReadIedSclEdition reads the configuration into a temporary file and
 * inspects its root. IsOnline only tests a TCP connect to port 21 at the wrapper's selected
 * address, using the m_nso and m_wrapper of the main partial.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Xml.Linq;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Connectivity.FTP;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Connectivity
{
    /// <summary>
    /// File transfer and reboot through the package's CommunicationHelper (ConPackUtilities): the configuration file is read from
    /// and written to the IED over FTP; the helper's absolute progress is passed on as increments.
    /// </summary>
    public partial class CommunicationDispatcher : IFileTransferClient
    {
        private const int FtpPort = 21;
        /// <summary>
        /// Not passed to the helper; it only labels the progress events of reads and of the
        /// silent-mode write.
        /// </summary>
        private const string ConfigurationFile = @"C:\conf.xml.gz";

        public event EventHandler<FileTransferProgressEventArgs> FileReadProgressChanged;
        public event EventHandler<FileTransferProgressEventArgs> FileWriteProgressChanged;

        public IFileTransferClient FileTransferClient
        {
            get { return this; }
        }

        /// <summary>
        /// The IED's file server accepts a connection.
        /// </summary>
        bool IFileTransferClient.IsOnline()
        {
            try
            {
                // The socket is closed straight after a successful connect. Any exception, from
                // address selection or the connect itself, counts as offline.
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(m_wrapper.GetSelectedIPAddress(m_nso), FtpPort);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public IFileTransferDescription ReadFileFromIED(IPCMNavigatorStructureObject nso, string localFilePath)
        {
            bool oldConfFile;
            return ReadFileFromIED(nso, localFilePath, out oldConfFile);
        }

        public IFileTransferDescription ReadFileFromIED(IPCMNavigatorStructureObject nso, string localFilePath, out bool oldConfFile)
        {
            using (CommunicationHelper helper = new CommunicationHelper(nso))
            {
                // Starts at 0 for each transfer. The lambda captures it, so Report keeps the
                // highest percentage seen across this transfer's events.
                int last = 0;
                helper.OnUpdateEvent += (sender, e) => Report(FileReadProgressChanged, e, ref last, ConfigurationFile);
                bool read = helper.ReadFileFromIED(nso, localFilePath);
                // Taken from the helper whether or not the read succeeded.
                oldConfFile = helper.TempOldConfFileVersion;
                // A failed read is not thrown; it comes back as an IOException in the description,
                // and LocalFile is the requested path either way.
                return new FileTransferDescription(localFilePath, read ? null : new IOException("Reading the configuration of " + nso.Caption + " failed."));
            }
        }

        public bool WriteFileToIED(IPCMNavigatorStructureObject nso, string localFilePath, string remoteFilePath)
        {
            using (CommunicationHelper helper = new CommunicationHelper(nso))
            {
                int last = 0;
                helper.OnUpdateEvent += (sender, e) => Report(FileWriteProgressChanged, e, ref last, remoteFilePath);
                return helper.WriteFileToIED(nso, remoteFilePath: remoteFilePath, localFilePath: localFilePath);
            }
        }

        public bool WriteFileToIED(IPCMNavigatorStructureObject nso, string localFilePath, bool silentMode)
        {
            using (CommunicationHelper helper = new CommunicationHelper(nso))
            {
                int last = 0;
                helper.OnUpdateEvent += (sender, e) => Report(FileWriteProgressChanged, e, ref last, ConfigurationFile);
                return helper.WriteFileToIED(nso, localFilePath, silentMode: silentMode);
            }
        }

        public bool WriteFileToIED(IPCMNavigatorStructureObject nso, string localFilePath)
        {
            return WriteFileToIED(nso, localFilePath, false);
        }

        /// <summary>
        /// The SCL edition of the configuration file on the IED: version 2007 is edition 2, 2003 or none edition 1.
        /// </summary>
        public bool ReadIedSclEdition(IPCMNavigatorStructureObject nso, out SclEdition.Scl61850Editions iedSclEdition)
        {
            iedSclEdition = SclEdition.Scl61850Editions.Undetermined;
            // GetTempFileName creates the file. The finally block deletes it on every path,
            // including the early false return and exceptions.
            string localFilePath = Path.GetTempFileName();
            bool oldConfFile;
            try
            {
                if (ReadFileFromIED(nso, localFilePath, out oldConfFile).Exception != null)
                    return false;
                // A missing, empty or malformed file throws and is caught below. A version other
                // than 2003 or 2007 keeps Undetermined but still returns true. For example,
                // version="2007" gives Edition2, and no version attribute gives Edition1.
                XAttribute version = XDocument.Load(localFilePath).Root.Attribute("version");
                if (version == null || version.Value == "2003")
                    iedSclEdition = SclEdition.Scl61850Editions.Edition1;
                else if (version.Value == "2007")
                    iedSclEdition = SclEdition.Scl61850Editions.Edition2;
                return true;
            }
            catch (Exception ex)
            {
                // The exception is not rethrown: its message goes into an Error-category
                // PCMToolMessage, and the caller only sees false.
                new PCMToolMessage("ReadIedSclEdition: " + ex.Message, Category.Error);
                return false;
            }
            finally
            {
                File.Delete(localFilePath);
            }
        }

        /// <summary>
        /// Reboots the IED and waits for it to answer again; throws when it does not.
        /// </summary>
        public void Reboot(TimeSpan timeToWait, string technicalKey)
        {
            using (CommunicationHelper helper = new CommunicationHelper(m_nso))
            {
                // Fractional seconds are dropped (90.7 s waits 90). Any result but true throws.
                // This uses the dispatcher's own m_nso, whereas RebootIED uses the object it is
                // given.
                if (helper.RebootDevice(m_nso, (int)timeToWait.TotalSeconds) != true)
                    throw new InvalidOperationException("The IED " + technicalKey + " did not reboot.");
            }
        }

        /// <summary>
        /// Takes the IED's name as the technical key of the object in the project.
        /// </summary>
        public bool SetTechnicalKeyInPCM(string iedName)
        {
            // Without that property the object is left unchanged and false is returned.
            if (!m_nso.Dso.HasProperty("SCLTechnicalKey"))
                return false;
            m_nso.Dso.SetPropertyValue("SCLTechnicalKey", iedName);
            return true;
        }

        string ICommunicationDispatcher.IPAddress
        {
            // The string form of the address. The main partial parses the same string into
            // System.Net.IPAddress for IParameterClient.
            get { return m_wrapper.GetSelectedIPAddress(m_nso); }
        }

        /// <summary>
        /// Reboots the IED; with waitForIed the IED is given up to a minute to answer again.
        /// </summary>
        public bool RebootIED(IPCMNavigatorStructureObject nso, string caption, bool waitForIed)
        {
            new PCMToolMessage(caption + ": rebooting " + nso.Caption, Category.Information);
            using (CommunicationHelper helper = new CommunicationHelper(nso))
            {
                // When waitForIed is false the helper gets 0 seconds to wait.
                return helper.RebootDevice(nso, waitForIed ? 60 : 0) == true;
            }
        }

        /// <summary>
        /// For OK events it sends the gain over the highest percentage so far, clamped at 0, then
        /// raises that high mark. For example, 30, 30, 80 sends 30, 0, 50. Any other status ends
        /// the transfer with 100 minus the high mark as Failed or Completed, so a run sums to 100:
        /// 30 + 50 + 20.
        /// </summary>
        private void Report(EventHandler<FileTransferProgressEventArgs> handler, UpdateEventEventArgs e, ref int last, string remoteFile)
        {
            if (handler == null)
                return;
            if (e.Status == UpdateEventEventArgs.UpdateStatus.OK)
            {
                handler(this, new FileTransferProgressEventArgs(FileTransferStatus.Progressing, Math.Max(0, e.Percentage - last), remoteFile));
                last = Math.Max(last, e.Percentage);
            }
            else
            {
                handler(this, new FileTransferProgressEventArgs(e.Status == UpdateEventEventArgs.UpdateStatus.Failed ? FileTransferStatus.Failed : FileTransferStatus.Completed, 100 - last, remoteFile));
            }
        }

        private class FileTransferDescription : IFileTransferDescription
        {
            public FileTransferDescription(string localFile, Exception exception)
            {
                LocalFile = localFile;
                Exception = exception;
            }

            public string LocalFile { get; private set; }
            public Exception Exception { get; private set; }
        }
    }
}
