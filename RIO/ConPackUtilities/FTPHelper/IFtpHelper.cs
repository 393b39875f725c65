/*
 * Declares a disposable helper that connects to a host using a navigator object and dispatcher,
 * then reads and writes files, lists, deletes, changes and creates directories and closes, each
 * returning a bool or list, with an update event.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.FTPHelper
{
    public interface IFtpHelper : IDisposable
    {
        event EventHandler<UpdateEventEventArgs> OnUpdateEvent;

        /// <summary>
        /// userName and passWord are passed by ref, so an implementation can hand changed
        /// credentials back to the caller.
        /// </summary>
        bool CreateAndConnect(IPCMNavigatorStructureObject nso, string host, ref string userName, ref string passWord,
                              ConPackUtilitiesRIO.ConnPackDispatcher dispatcher ,bool silentMode);

        bool ReadFileFromIed(string remote, string local);

        bool WriteFileToIed(string remote, string local);

        bool ChangeDirectory(string dirName);

        bool CreateDirectory(string dirName);

        bool DeleteFile(string fileName);

        List<string> GetFileList(string fileNameMask);

        bool Close();
    }
}
