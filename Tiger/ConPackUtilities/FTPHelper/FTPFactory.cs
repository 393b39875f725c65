using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.PCM.PCMInterfaces;
using System.Resources;


namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.FTPHelper
{
    class FTPFactory
    {
        /// <summary>
        /// This method will return Object Of IFTPHelper class
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="resourceManager"></param>
        /// <returns></returns>
        public static IFtpHelper GetFtpHelper(IPCMNavigatorStructureObject nso, ResourceManager resourceManager)
        {
            IFtpHelper ftpHelper;

            // Devices for which IsNewPCMFeaturesSupported is true get PCMFtpClient, and every
            // other device gets TigerFtpClient. Both receive the same resource manager. A new
            // client is created on every call, and the caller owns it.
            if (ConPackUtilities.IsNewPCMFeaturesSupported(nso))
            {
                ftpHelper = new PCMFtpClient(resourceManager);
            }
            else
            {
                ftpHelper = new TigerFtpClient(resourceManager);    
            }
            return ftpHelper;
        }
    }

    
    /// <summary>
    /// Derived clients implement every transfer and directory operation. This base only supplies
    /// the update event and the dispose pattern.
    /// </summary>
    abstract class FtpHelperBase : IFtpHelper, IDisposable
    {
      
        /// <summary>
        /// This method will create an Connection with the IED
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="host"></param>
        /// <param name="userName"></param>
        /// <param name="passWord"></param>
        /// <param name="dispatcher"></param>
        /// <param name="silentMode">no user interaction</param>
        /// <returns></returns>
        public abstract bool CreateAndConnect(IPCMNavigatorStructureObject nso, string host, ref string userName, ref string passWord, ConPackUtilities.ConnPackDispatcher dispatcher, bool silentMode);

        /// <summary>
        /// Reads a file from the current directoty in the ied.
        /// If no directory is set, read the file from the root directory.
        /// </summary>
        /// <param name="remote">The file to read. If a directory has been set earlier along with full path only for file, read that file 
        /// from the directory.</param>
        /// <param name="local">The file to save to. Full path for the file or just the file name.</param>
        /// <returns>True if the operation is successfull, otherwise false.</returns>
        public abstract bool ReadFileFromIed(string remote, string local);
        /// <summary>
        /// Writes a file to the ied. If the remote file path contains a directory, that directory will be created
        /// if it doesn't already exist.
        /// If no directory is set, write the file to the root directory.
        /// </summary>
        /// <param name="remote">The file to write.</param>
        /// <param name="local">The file to write to.If a directory has been set earlier along with full path only for file, write that file 
        /// to the directory. Full path for the file or just the file name</param>
        /// <returns>True if the operation is successfull, otherwise false.</returns>
        public abstract bool WriteFileToIed(string remote, string local);
        /// <summary>
        /// Gets a list of files in the current diretory of the IED, that matches a certain mask. 
        /// * means any charachter and , means an OR operation when two or more masks are defined.
        /// </summary>
        /// <param name="fileNameMask">Eg *.SCL. If no directory is set, return the list of matching files in the root directory
        /// If a directory has been set earlier, return the list of matching files in the set directory </param>
        /// <returns>A list of strings, containing all the filenames matching the requirements.</returns>
        public abstract List<string> GetFileList(string fileNameMask);
        /// <summary>
        /// Closes the connection to the IED
        /// </summary>
        /// <returns>True if the closing operation was successfull, otherwise false.</returns>
        public abstract bool Close();
        /// <summary>
        /// Changes the current directly in the IED
        /// </summary>
        /// <param name="dirName">The name of the directory to move the program. Only directory patharameter or the filepath with directory can be accepted. File path without directory  
        /// is not acceptable. Only full path needs to be given to change the directory</param>
        /// <returns>True if the operation is successfull, otherwise false.</returns>
        public abstract bool ChangeDirectory(string dirName);
        /// <summary>
        /// Creates a new directory on the IED, relative to the current directory.
        /// </summary>
        /// <param name="dirName">The name of the directory. Only full directpryPath is  acceptable  as input parameter</param>
        /// <returns>True if the operation is successfull, otherwise false.</returns>
        public abstract bool CreateDirectory(string dirName);
        /// <summary>
        /// Deletes a file in the current IED directory.
        /// </summary>
        /// <param name="fileName">The file to delete. Full file path can be used. If the filepath includes the directory then the directory should be
        /// available and needs to be set to delete the file</param>
        /// <returns></returns>
        public abstract bool DeleteFile(string fileName);

        /// <summary>
        /// Raised only through FireMyEvent. Handlers run synchronously on the thread that calls it.
        /// </summary>
        public event EventHandler<UpdateEventEventArgs> OnUpdateEvent;

        public void FireMyEvent(UpdateEventEventArgs args)
        {
            // The handler is copied to a local first, so a subscriber leaving between the null
            // check and the call cannot cause a NullReferenceException. With no subscribers the
            // call does nothing.
            EventHandler<UpdateEventEventArgs> handler = OnUpdateEvent;
            if (null != handler) 
            {
                handler(this, args);
            }   
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            // No finalizer is declared here. This call stops a finalizer added by a derived class
            // from running after an explicit Dispose.
            GC.SuppressFinalize(this);
        }

        private bool _disposed = false; 
        
        /// <summary>
        /// The base owns no resources, so the disposing branch is empty. A derived class that holds
        /// a connection overrides this and calls the base, so the flag gets set. The flag makes
        /// repeated Dispose calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing)
            {
            }

            _disposed = true;
        }

        #endregion
    }
}
