/*
 * Abstract base for FTP helpers: subclasses supply connecting, file transfer, listing and
 * directory operations, while the base raises OnUpdateEvent through FireMyEvent and keeps a
 * one-way disposal flag.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.FTPHelper
{
    internal abstract class FtpHelperBase : IFtpHelper, IDisposable
    {
        /// <summary>
        /// Set once by Dispose(bool), so later calls return early and disposal runs at most once.
        /// </summary>
        private bool _disposed;

        // Abstract Methods
        public abstract bool CreateAndConnect(IPCMNavigatorStructureObject nso, string host, ref string userName, ref string passWord, ConPackUtilitiesRIO.ConnPackDispatcher dispatcher, bool silentMode);
        public abstract bool ReadFileFromIed(string remote, string local);
        public abstract bool WriteFileToIed(string remote, string local);
        public abstract List<string> GetFileList(string fileNameMask);
        public abstract bool Close();
        public abstract bool ChangeDirectory(string dirName);
        public abstract bool CreateDirectory(string dirName);
        public abstract bool DeleteFile(string fileName);

        // Events
        /// <summary>
        /// Event for communication to caller class.
        /// </summary>
        public event EventHandler<UpdateEventEventArgs> OnUpdateEvent;

        public void FireMyEvent(UpdateEventEventArgs args)
        {
            // Copying the delegate first means a handler removed on another thread after the null
            // check cannot cause a null call.
            EventHandler<UpdateEventEventArgs> handler = OnUpdateEvent;
            if (null != handler)
            {
                handler(this, args);
            }
        }

        // Disposal of resources
        #region Disposal Pattern Implementation
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Overrides can release their connection resources here; calling the base sets the flag
        /// that stops repeat runs.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed) { return; }
            if (disposing)
            {
            }

            _disposed = true;
        }
        #endregion
    }
}
