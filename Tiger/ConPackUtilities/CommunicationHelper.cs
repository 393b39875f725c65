/*
 * Gives callers one object for talking to an IED over two channels: an MMS helper for sessions,
 * parameters, status and reboot, and an FTP helper, chosen by FTPFactory from the navigator
 * object, for file transfer. Many public methods check for disposal, forward to one helper, and
 * turn exceptions into an Error PCMToolMessage plus a false or empty result. Several others, such
 * as BeginSession, ReadParameter, WriteParameter and DeleteFileFromIed, let exceptions reach the
 * caller. The whole-file transfer methods open an FTP connection, walk the backslash-separated
 * remote path one directory at a time, transfer, and close in finally. FtpDownload, FtpUpload,
 * GetFileList, DeleteFileFromIed and ChangeFtpDirectory instead work on a connection the caller
 * opened with OpenFTPConnection and must close with FTPClose.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Resources;
using System.Net.NetworkInformation;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using System.IO;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.FTPHelper;
using DRAVEVIO.PCM.PCMInterfaces.Tools.CRW;
using Trace = System.Diagnostics.Trace;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    public class CommunicationHelper : IDisposable
    {
        #region Variables

        /// <summary>
        /// Only two distinct values exist, 0, 1 and 2 counted once each: every named protocol is an
        /// alias of None, IP or MMS. IsDeviceOnline tests these values bitwise, so for example Ftp
        /// and OPC behave exactly like IP.
        /// </summary>
        public enum CommunicationProtocol
        {
            None = 0,
            IP = 1,
            MMS = 2,
            Unknown = None,
            TCPIP_OR_SPA_OR_OPC = IP,
            AOU = IP,
            Ftp = IP,
            OPC = IP,
            IEC61850 = MMS
        }

        public enum LDeviceArea
        {
            LDOMAIN = 1
        }

        /// <summary>
        /// These two constants are the default username and password arguments for every FTP read
        /// and write method below, used when the caller passes none.
        /// </summary>
        const string Username = "ADMINISTRATOR";
        const string Password = "PASSWORD_PLACEHOLDER";
        /// <summary>
        /// Raised with the FTP helper as sender, because _ftpHelper_OnUpdateEvent forwards the
        /// helper's own events unchanged.
        /// </summary>
        public event EventHandler<UpdateEventEventArgs> OnUpdateEvent;
        /// <summary>
        /// Set by the one-argument ReadFileFromIED: reset to false at the start of each call and
        /// set true only when the compressed file failed and the older uncompressed file was read
        /// instead.
        /// </summary>
        public bool TempOldConfFileVersion { get; private set; }

        private readonly MMSHelper _mmsHelper;
        private IFtpHelper _ftpHelper;
        private bool _disposed;

        /// <summary>
        /// A field initializer runs before the constructor body, so this manager already exists
        /// when it is handed to both helpers. Dispose releases it and sets it to null.
        /// </summary>
        private ResourceManager _resourceManager = new ResourceManager("DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Dyn_ConPackUtilities",
                System.Reflection.Assembly.GetExecutingAssembly());

        #endregion

        #region ctor

        /// <summary>
        /// Contruct a CommunicationHelper
        /// </summary>
        /// <param name="nso">Refer an IED tobe communicated.</param>
        public CommunicationHelper(IPCMNavigatorStructureObject nso)
        {
            // Both helpers are built from the same navigator object. The MMS helper is readonly
            // and kept for the object's lifetime, while the FTP helper is set to null in Dispose.
            _mmsHelper = new MMSHelper(nso, _resourceManager);
            _ftpHelper = FTPFactory.GetFtpHelper(nso, _resourceManager);
            // This subscription is removed in Dispose before the FTP helper is disposed, so
            // forwarding stops once this object is disposed.
            _ftpHelper.OnUpdateEvent += _ftpHelper_OnUpdateEvent;
        }

        private void _ftpHelper_OnUpdateEvent(object sender, UpdateEventEventArgs e)
        {
            // With no subscribers the event is dropped. The handler is invoked as-is, so the
            // caller sees the FTP helper as sender, not this object.
            if (OnUpdateEvent != null)
            {
                OnUpdateEvent(sender, e);
            }
        }

        #endregion

        #region IED Communication

        /// <summary>
        /// Check whether the device is online
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="protocolCheck"></param>
        /// <returns></returns>
        public bool? IsDeviceOnline(IPCMNavigatorStructureObject nso, CommunicationProtocol protocolCheck = CommunicationProtocol.IP)
        {
            ThrowIfDisposed();
            bool? isOnline;

            try
            {
                // HasFlag tests bits: IP (1) and its aliases match here. MMS (2) fails this test
                // because 2 AND 1 is 0, so it reaches the next branch. None (0) matches neither
                // test and falls through to the assumed-online branch.
                if (protocolCheck.HasFlag(CommunicationProtocol.IP))
                {
                    isOnline = _mmsHelper.IsDeviceOnline(nso);
                }

                else if (protocolCheck.HasFlag(CommunicationProtocol.MMS))
                {
                    // For MMS the plain online test must pass first. Only then does CheckStatus
                    // decide the final answer, so an unreachable device never has its status
                    // queried.
                    isOnline = _mmsHelper.IsDeviceOnline(nso);
                    
                    if (isOnline == true)
                    {
                        isOnline = _mmsHelper.CheckStatus(nso);
                    }
                }
                else
                {
                    isOnline = true; // Check nothing, we assume "online"
                }
            }
            catch (Exception ex)
            {
                // Any exception from the helper becomes an Error message and a false result.
                // Callers therefore see false, not an exception, and null only if the helper
                // itself returns null.
                new PCMToolMessage(ex.Message, Category.Error);
                isOnline = false;
            }

            return isOnline;
        }

        /// <summary>
        /// Wait until MMS connection is possible. Return true if IED is ready to conncet to, false otherwise
        /// </summary>
        /// <param name="nso"></param>
        /// <returns></returns>
        public bool WaitUntilMMSPossible(IPCMNavigatorStructureObject nso)
        {
            ThrowIfDisposed();
            // Holds the single read result for each attempt. It is cleared before every read
            // because AddRange appends, and index 0 must be the value from the current attempt.
            List<PCMParameterDescription> parFiness = new List<PCMParameterDescription>();
            List<string> parNames = new List<string>();
            // The only parameter polled. The loop below treats a value of "false" or "0" as the
            // sign that an MMS session can be used.
            parNames.Add("LD0.LLN0.SGCB.CnfEdit");

            // Up to 60 attempts, each starting with a one-second sleep, so a device that never
            // becomes ready costs at least about 60 seconds before false is returned.
            for (int i = 0; i < 60; i++)
            {
                System.Threading.Thread.Sleep(1000);

                try
                {
                    // BeginSession logs and rethrows on failure. The exception is swallowed here
                    // so that a failed session start does not end the wait, and the online test
                    // below decides instead.
                    BeginSession(nso);
                }
                catch { }

                bool? isDeviceOnline = IsDeviceOnline(nso, CommunicationProtocol.IP);

                // Anything but true, including null, stops the wait at once with false rather than
                // retrying, so an unreachable device returns after about one second.
                if (isDeviceOnline != true)
                {
                    return false;
                }

                try
                {
                    parFiness.Clear();
                    // Reads with up to 5 tries. An empty result makes parFiness[0] throw, and the
                    // empty catch below turns that into one more loop pass.
                    parFiness.AddRange(ReadParameter(nso, parNames, 5));

                    // Compared as strings, ignoring case, so both a boolean false and a numeric 0
                    // count as ready. Any other value, for example "true" or "1", ends the session
                    // and the loop tries again.
                    if (string.Compare(parFiness[0].Value.ToString(), "false", StringComparison.InvariantCultureIgnoreCase) == 0 ||
                        string.Compare(parFiness[0].Value.ToString(), "0", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        try
                        {
                            // The session opened above is ended before returning true, so the
                            // caller starts from a closed MMS session.
                            EndSession();
                        }
                        catch { }
                        return true;
                    }
                }
                catch
                {
                }

                try
                {
                    // Reached after a failed read or a not-ready value. Ending the session here
                    // lets the next pass open a fresh one.
                    EndSession();
                }
                catch { }
            }

            return false;
        }

        /// <summary>
        /// No exception handling here: failures from the MMS helper reach the caller directly.
        /// </summary>
        public bool RestartOPCServer(IPCMNavigatorStructureObject nso)
        {
            ThrowIfDisposed();
            return _mmsHelper.RestartOPCServer(nso);
        }

        /// <summary>
        /// Returns the helper's nullable answer unchanged. An exception becomes an Error message
        /// and false.
        /// </summary>
        public bool? RebootDevice(IPCMNavigatorStructureObject nso, int secondsToWait)
        {
            ThrowIfDisposed();
            bool? isRebootSucceeded;

            try
            {
                isRebootSucceeded = _mmsHelper.RebootDevice(nso, secondsToWait);
            }
            catch (Exception ex)
            {
                new PCMToolMessage(ex.Message, Category.Error);
                isRebootSucceeded = false;
            }

            return isRebootSucceeded;
        }

        /// <summary>
        /// The reserve call and ReleaseOrCommitSettingRights both pass straight to the MMS helper
        /// with no exception handling, so the caller must handle their failures.
        /// </summary>
        public bool ReserveSettingRights(IPCMNavigatorStructureObject nso)
        {
            ThrowIfDisposed();
            return _mmsHelper.ReserveSettingRights(nso);
        }

        public bool ReleaseOrCommitSettingRights(IPCMNavigatorStructureObject nso, bool commitrelease)
        {
            ThrowIfDisposed();
            // The parameter order matches the helper's: commitrelease chooses between committing
            // and releasing as the MMS helper defines it.
            return _mmsHelper.CommitOrReleaseSettingRights(nso, commitrelease);
        }


        public bool SetIedInNominalMode(IPCMNavigatorStructureObject nso)
        {
            ThrowIfDisposed();
            return _mmsHelper.SetIEDUnitModeAsNominal(nso);
        }

        /// <summary>
        /// Returns an empty string when the lookup throws. OpenFTPConnection passes this value on,
        /// so a failed lookup reaches CreateAndConnect as an empty address.
        /// </summary>
        public string GetIPAddress(IPCMNavigatorStructureObject iedNavigatorStructureObject)
        {
            ThrowIfDisposed();
            string ret = string.Empty;

            try
            {
                ret = _mmsHelper.GetIPAddress(iedNavigatorStructureObject);
            }
            catch (Exception e)
            {
                new PCMToolMessage(e.Message, Category.Error);
            }

            return ret;
        }


        #region Communication Manager interface

        /// <summary>
        /// Create communication channel to IED and enter configuration mode.
        /// </summary>
        /// <param name="nso">Refer an IED tobe communicated.</param>
        /// <returns>ture if configuration mode is successfully entered</returns>
        public bool BeginSession(IPCMNavigatorStructureObject nso)
        {
            ThrowIfDisposed();
            bool result = false;

            try
            {
                // Unlike EndSession, this wrapper rethrows after logging. WaitUntilMMSPossible
                // relies on catching that itself.
                result = _mmsHelper.BeginSession(nso);
            }
            catch (Exception ex)
            {
                new PCMToolMessage(ex.Message, Category.Error);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Quits the configuration mode for IED.
        /// </summary>
        public void EndSession()
        {
            ThrowIfDisposed();

            try
            {
                // Exceptions are logged and swallowed, so callers can end a session in cleanup
                // paths without a try block of their own.
                _mmsHelper.EndSession();
            }
            catch (Exception ex)
            {
                new PCMToolMessage(ex.Message, Category.Error);
            }
        }

        /// <summary>
        /// Read parameters from the IED
        /// </summary>
        /// <param name="iedNavigatorStructureObject">Refer to an IED</param>
        /// <param name="parameterNames"> parameters to be read </param>
        /// <param name="tryCount"></param>
        /// <returns></returns>
        public PCMParameterDescription[] ReadParameter(IPCMNavigatorStructureObject iedNavigatorStructureObject, List<String> parameterNames, int tryCount)
        {
            ThrowIfDisposed();

            // A thin pass-through with no exception handling. Retries, if any, are governed by
            // tryCount inside the MMS helper.
            return _mmsHelper.ReadParameter(iedNavigatorStructureObject, parameterNames, tryCount);
        }

        /// <summary>
        /// Write parameters to IED
        /// </summary>
        /// <param name="iedNavigatorStructureObject">Refer to an IED</param>
        /// <param name="parameters"> Parameter IEDparameter </param>
        /// <param name="tryCount">Maximum count to try again.</param>
        /// <returns></returns>
        public bool WriteParameter(IPCMNavigatorStructureObject iedNavigatorStructureObject, List<PCMParameterDescription> parameters, int tryCount)
        {
            ThrowIfDisposed();
            
            // A thin pass-through. Any exception from the helper reaches the caller.
            return _mmsHelper.WriteParameter(iedNavigatorStructureObject, parameters, tryCount);
        }

        /// <summary>
        /// Writes and reads parameter(s) to the IED
        /// </summary>
        /// <param name="iedNavigatorStructureObject">Refer to an IED</param>
        /// <param name="writeParameters">Parameter IEDParameter</param>
        /// <param name="readParameters">Parameter IEDParameter</param>
        /// <param name="tryCount">Maximum try count 0...</param>
        /// <returns>PCMParameterDescriprion, If success, otherwise 0 length.</returns>
        public PCMParameterDescription[] WriteReadeFDParameter(IPCMNavigatorStructureObject iedNavigatorStructureObject
            , List<PCMParameterDescription> writeParameters, List<string> readParameters, int tryCount)
        {
            ThrowIfDisposed();

            // A thin pass-through. The documented empty-array result on failure comes from the MMS
            // helper, not from this wrapper.
            return _mmsHelper.WriteReadeFDParameter(iedNavigatorStructureObject,
                                                writeParameters, readParameters, tryCount);
        }

        #endregion Communication Manager interface

        #endregion

        #region FTP

        /// <summary>
        /// Read file from IED.
        /// </summary>
        /// <param name="nso">Refer to an IED tobe communicated.</param>
        /// <param name="localFilePath">Path to save the file</param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="silentMode"></param>
        /// <returns>true if file was read successfully</returns>
        public bool ReadFileFromIED(IPCMNavigatorStructureObject nso, string localFilePath, string username = Username, string password = Password, bool silentMode = false)
        {
            ThrowIfDisposed();
            bool ret = false;

            string remoteFilePath = @"C:\conf.xml.gz";
            // Reset on every call, so the flag only describes the most recent read.
            TempOldConfFileVersion = false;

            // The target folder is created if missing. Failure to create it ends the call with an
            // error message before any FTP connection is opened.
            if (!Directory.Exists(Path.GetDirectoryName(localFilePath)))
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(localFilePath));
                }
                catch (Exception e)
                {
                    new PCMToolMessage("Can't create path " + Path.GetDirectoryName(localFilePath) + ".  " + e.Message, Category.Error);
                    return false;
                }
            }

            // Try compressed SCL file
            ret = ReadFileFromIED(nso, remoteFilePath, localFilePath, username, password, silentMode);

            // For backwards compatibility, try old file.
            if (!ret)
            {
                // At this point the path is always the compressed name, so a failed first read
                // switches to the older uncompressed file.
                if (remoteFilePath == @"C:\conf.xml.gz")
                    remoteFilePath = @"C:\REF615.xml";
                else if (remoteFilePath == @"C:\REF615.xml")
                    remoteFilePath = @"C:\conf.xml.gz";

                ret = ReadFileFromIED(nso, remoteFilePath, localFilePath, username, password, silentMode);
            }

            // The compressed name still being in use here means the first read succeeded. The
            // download is then decompressed and the result replaces the downloaded file under the
            // same local path.
            if ((remoteFilePath == @"C:\conf.xml.gz") && ret)
            {
                string decompressedFilePath;
                // If decompression fails, ret becomes false and the compressed download is left at
                // localFilePath.
                ret = ConPackUtilities.GZipDecompress(localFilePath, out decompressedFilePath);
                if (ret)
                {
                    File.Delete(localFilePath);
                    // The delete must come first because File.Move fails when the target file
                    // already exists.
                    File.Move(decompressedFilePath, localFilePath);
                }
            }

            else if (ret)
            {
                // Reached only when the older uncompressed file was read. It sets a shared
                // order-code value on ConPackUtilities, which outlives this call, and flags the
                // old file version.
                ConPackUtilities.OrderCodeVersion = "XA";
                TempOldConfFileVersion = true;
            }

            return ret;
        }

        /// <summary>
        /// Read file from IED.
        /// </summary>
        /// <param name="iedNavigatorStructureObject">Refer to an IED tobe communicated.</param>
        /// <param name="remoteFilePath">Path and name of the file to read from the IED</param>
        /// <param name="localFilePath">Path to save the file</param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="silentMode"></param>
        /// <returns>true if file was read successfully</returns>
        public bool ReadFileFromIED(IPCMNavigatorStructureObject iedNavigatorStructureObject, string remoteFilePath, string localFilePath, string username = Username, string password = Password, bool silentMode = false)
        {
            ThrowIfDisposed();
            // A new FTP connection is opened for this one transfer. If it cannot be opened, the
            // method returns false without touching the remote path.
            if (!OpenFTPConnection(iedNavigatorStructureObject, ref username, ref password, ConPackUtilities.ConnPackDispatcher.Any, silentMode))
                return false;

            bool ret = false;
            try
            {
                char[] separators = { '\\' };
                // Splits a Windows-style path into directory steps and a file name. For example
                // C:\config\configsum.xml gives C:, config and configsum.xml, so the helper
                // changes into C: and then config before reading configsum.xml.
                string[] stringArr = remoteFilePath.Split(separators);

                // A path with no backslash, such as conf.xml, yields one element and is rejected,
                // because there is no directory to change into.
                if (stringArr.Length < 2)
                {
                    new PCMToolMessage("Give full filepaths!", Category.Error);
                    FTPClose();
                    return false;
                }

                for (int i = 0; i < stringArr.Length - 1; i++)
                    _ftpHelper.ChangeDirectory(stringArr[i]);
                ret = _ftpHelper.ReadFileFromIed(stringArr[stringArr.Length - 1], localFilePath);
               
            }
            catch (Exception e) {
                new PCMToolMessage("Reading the file failed. " + e.Message, Category.Error);
                ret = false; 
            }
            finally
            {
                try
                {
                    // The connection is closed on every exit path, including the early return
                    // above. Close failures are ignored so they cannot hide the read result.
                    FTPClose();
                }
                catch (Exception)
                {
                }
            }

            return ret;
        }

        /// <summary>
        /// Read multiple files from IED.
        /// </summary>
        /// <param name="iedNavigatorStructureObject">Refer to an IED tobe communicated.</param>
        /// <param name="remoteAndLocalFileNames">Pairs of the path and name of the file to read from the IED and the path and file name to save the file</param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="silentMode"></param>
        /// <returns>true if file was read successfully</returns>
        public bool ReadFilesFromIED(IPCMNavigatorStructureObject iedNavigatorStructureObject, List<string[]> remoteAndLocalFileNames, string username = Username, string password = Password, bool silentMode = false)
        {
            ThrowIfDisposed();
            // One connection serves all pairs. Each pair's remote path is walked from its own
            // first element before its file is read.
            if (!OpenFTPConnection(iedNavigatorStructureObject, ref username, ref password, ConPackUtilities.ConnPackDispatcher.Any, silentMode))
                return false;

            bool ret = false;
            try
            {
                // An empty list leaves ret false. The returned value is false if any pair failed.
                bool anyFailed = false;
                foreach (string[] namePair in remoteAndLocalFileNames)
                {

                    // Each array must hold the remote path at index 0 and the local path at index
                    // 1.
                    string remoteFileName = namePair[0];
                    string localFileName = namePair[1];

                    char[] separators = { '\\' };
                    string[] stringArr = remoteFileName.Split(separators);

                    if (stringArr.Length < 2)
                    {
                        // One invalid remote path aborts the whole batch with false, even if
                        // earlier pairs were already read.
                        new PCMToolMessage("Give full filepaths!", Category.Error);
                        FTPClose();
                        return false;
                    }



                    for (int i = 0; i < stringArr.Length - 1; i++)
                        _ftpHelper.ChangeDirectory(stringArr[i]);

                    ret = _ftpHelper.ReadFileFromIed(stringArr[stringArr.Length - 1], localFileName);
                    anyFailed |= !ret;
                }
                // ret holds only the last pair's result, so anyFailed is needed for earlier
                // failures. For example, results true, false, true leave ret true and anyFailed
                // true, so the method returns false.
                ret = ret && !anyFailed;
            }
            catch (Exception e)
            {
                new PCMToolMessage("Reading the file failed. " + e.Message, Category.Error);
                ret = false;
            }
            finally
            {
                try
                {
                    FTPClose();
                }
                catch (Exception)
                {
                }
            }

            return ret;
        }

        /// <summary>
        /// The ref arguments are passed on by value, so this method leaves the caller's variables
        /// unchanged. The credentials that actually connected can be read from FTPSessionUserName
        /// and FTPSessionPassword.
        /// </summary>
        public bool ReadCheckSumFileFromIED(IPCMNavigatorStructureObject nso, string local, ref string userName, ref string passWord)
        {
            ThrowIfDisposed();
            bool retValue = false;

            try
            {
                // Silent mode is forced for this read. The path splits into C:, config and
                // configsum.xml.
                retValue = ReadFileFromIED(nso, @"C:\config\configsum.xml", local, userName, passWord, true);
            }
            catch (Exception ex)
            {
                // The message uses the whole exception text, including its stack trace, not only
                // its message.
                new PCMToolMessage("Could not read the Check sum file from IED : " + ex, Category.Error);
            }

            return retValue;
        }

        /// <summary>
        /// Reads files from the directory on the IED. Filters by the given file extension.
        /// Only files whose extension is in the filter will be read.
        /// </summary>
        /// <param name="remoteFilePath"> IED directory path</param>
        /// <param name="localFilePath">Local directory path to copy the files </param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="ipNumber"></param>
        /// <param name="filter">Hash table containing the file extensions of the files to be read.</param>
        /// <param name="prefix">Prefix to be added to the file names of read files.</param>
        /// <param name="suffix">Suffix to be added to the file names of read files.</param>
        /// <param name="nso"></param>
        /// <param name="files">Out parameter containing a list of the complete paths to read files.</param>
        /// <returns>The number of read files. Returns -1 if the directory could not be entered.</returns>
        public int ReadDirectoryFromIED(string remoteFilePath, string localFilePath, string username, string password, string ipNumber, Hashtable filter,
            string prefix, string suffix, IPCMNavigatorStructureObject nso, out List<string> files)
        {
            // Returns -1 both when the connection fails and when any step throws. On a throw,
            // files may already hold paths added before the failure.
            ThrowIfDisposed();
            int count = 0;
            files = new List<string>();

            if (!OpenFTPConnection(nso, ref username, ref password, ConPackUtilities.ConnPackDispatcher.Any, false))
            {
                return -1;
            }
            else
            {
                try
                {
                    _ftpHelper.ChangeDirectory(remoteFilePath);

                    // An empty mask is passed to list the current remote directory, the one
                    // entered just above.
                    foreach (string remoteFile in _ftpHelper.GetFileList(""))
                    {
                        string file = remoteFile.ToUpperInvariant();
                        // The extension is taken as the last four characters of the upper-cased
                        // name. Filter keys must therefore be upper-case four-character strings
                        // such as ".XML", and names of eight characters or fewer are skipped
                        // because dotpos must exceed 4.
                        int dotpos = file.Length - 4;
                        if (dotpos > 4 && filter.Contains(file.Substring(dotpos)))
                        {
                            // For example, events.log becomes EVENTS.LOG, with dotpos 6. With
                            // prefix P_ and suffix _1 the local name is P_EVENTS_1.LOG.
                            file = prefix + file.Substring(0, dotpos) + suffix + file.Substring(dotpos);
                            string localFile = Path.Combine(localFilePath, file);
                            // The path is recorded before the read, so files lists every matching
                            // file. count includes only those that were read successfully.
                            files.Add(localFile);
                            if (_ftpHelper.ReadFileFromIed(remoteFile, localFile))
                                count++;
                        }
                    }
                }
                catch (Exception)
                {
                    return -1;
                }
                finally
                {
                    try
                    {
                        FTPClose();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Write file to IED.
        /// </summary>
        /// <param name="nso">Refer to an IED tobe communicated.</param>
        /// <param name="localFilePath">Path and name of the file to write to the IED</param>
        /// <returns></returns>
        public bool WriteFileToIED(IPCMNavigatorStructureObject nso, string localFilePath, string username = Username, string password = Password, bool silentMode = false)
        {
            ThrowIfDisposed();
            bool ret = false;

            string decompressedFilePath;

            // The out variable receives the path of the compressed copy, despite its name. That
            // copy is what gets uploaded, checksummed and then deleted.
            ret = ConPackUtilities.GZipCompress(localFilePath, out decompressedFilePath);
            if (ret)
            {
                // Uploading to this path makes the overload run its storing-in-progress precheck,
                // because the name matches case-insensitively.
                ret = WriteFileToIED(nso, @"C:\conf.xml.gz", decompressedFilePath, username, password, silentMode);

                if (ret)
                {
                    ConfigRevHandler revHandler = new ConfigRevHandler();
                    // The checksum is taken from the compressed file that was actually sent and
                    // saved under the revision tag ACT. It is recorded only after a successful
                    // upload.
                    ConfigRevInfo revInfo = new ConfigRevInfo("ACT") { CheckSum = revHandler.CalculateFileChecksum(decompressedFilePath) };
                    revHandler.SaveRevisionDetails(nso, revInfo);
                }

                // The temporary compressed file is removed whether or not the upload succeeded. A
                // failed compression leaves nothing to delete.
                File.Delete(decompressedFilePath);
            }

            return ret;
        }

        /// <summary>
        /// Write file from to IED.  
        /// </summary>
        /// <param name="iedNavigatorStructureObject">Refer to an IED tobe communicated.</param>
        /// <param name="remoteFilePath">the path where the file will be copied</param>
        /// <param name="localFilePath">Path and name of the file to write to the IED</param>
        /// <returns></returns>
        public bool WriteFileToIED(IPCMNavigatorStructureObject iedNavigatorStructureObject, string remoteFilePath, string localFilePath, string username = Username, string password = Password, bool silentMode = false)
        {
            ThrowIfDisposed();

            #region Precheck if Ied Data in Unsaved State

            try
            {
                // The MMS helper is called directly, not through BeginSession above, so a thrown
                // exception skips that wrapper's message and is caught below. If the session is
                // not begun, the precheck is skipped and the upload still proceeds.
                if ((_mmsHelper.BeginSession(iedNavigatorStructureObject)))
                {
                    // Only the two configuration file names are checked, ignoring case. Uploads to
                    // any other path go ahead even while the IED is storing.
                    if (remoteFilePath.Equals(@"c:\conf.xml.gz", StringComparison.OrdinalIgnoreCase) || remoteFilePath.Equals(@"C:\REF615.xml", StringComparison.OrdinalIgnoreCase))
                    {
                        if (_mmsHelper.IsStoringOnIEDOngoing(iedNavigatorStructureObject))
                        {
                            new PCMToolMessage("IED is storing previous configuration", Category.Warning);
                            return false;
                        }
                    }
                }
            }
            catch (Exception)
            {
                new PCMToolMessage("Failed to Check Commit state in IED", Category.Error);
                return false;
            }
            finally
            {
                // The session is ended on every path out of the precheck, including the early
                // returns, so the FTP transfer below never runs inside an open MMS session.
                _mmsHelper.EndSession();
            }

            #endregion Precheck if Ied Data in Unsaved State

            // The FTP connection is opened only after the MMS session is closed, so the two
            // channels are not held open together here.
            if (!OpenFTPConnection(iedNavigatorStructureObject, ref username, ref password, ConPackUtilities.ConnPackDispatcher.Any, silentMode))
                return false;

            bool ret = false;
            try
            {
                char[] separators = { '\\' };
                string[] stringArr = remoteFilePath.Split(separators);

                if (stringArr.Length < 2)
                {
                    new PCMToolMessage("Give full filepaths!", Category.Error);
                    FTPClose();
                    return false;
                }

                for (int i = 0; i < stringArr.Length - 1; i++)
                    _ftpHelper.ChangeDirectory(stringArr[i]);
                // The last path element is the remote file name, written into the directory
                // reached by the loop above.
                ret = _ftpHelper.WriteFileToIed(stringArr[stringArr.Length - 1], localFilePath);

            }
            catch (Exception e)
            {
                new PCMToolMessage("Writing the file failed. " + e.Message, Category.Error);
                ret = false;
            }
            finally
            {
                try
                {
                    FTPClose();
                }
                catch (Exception e)
                {
                    // Unlike the read methods, close failures are reported here, but they still do
                    // not change the returned result.
                    new PCMToolMessage("FTP close connection failed. " + e.Message, Category.Error);
                }
            }
            return ret;
        }

        /// <summary>
        /// Writing multiple files to IED
        /// </summary>
        /// <param name="iedNavigatorStructureObject">Refer to an IED tobe communicated.</param>
        /// <param name="remoteAndLocalFileNames">Pairs of the path where the file will be copied and the path and name of the file to write to the IED</param>
        /// <returns></returns>
        public bool WriteFilesToIED(IPCMNavigatorStructureObject iedNavigatorStructureObject, List<string[]> remoteAndLocalFileNames, string username = Username, string password = Password, bool silentMode = false)
        {
            ThrowIfDisposed();

            #region Precheck if Ied Data in Unsaved State

            try
            {
                // Unlike the single-file overload, the storing check runs for every batch,
                // whatever remote names the pairs hold.
                if ((_mmsHelper.BeginSession(iedNavigatorStructureObject)))
                {
                    if (_mmsHelper.IsStoringOnIEDOngoing(iedNavigatorStructureObject))
                    {
                        new PCMToolMessage("IED is storing previous configuration", Category.Warning);
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                new PCMToolMessage("Failed to Check Commit state in IED", Category.Error);
                return false;
            }
            finally
            {
                _mmsHelper.EndSession();
            }

            #endregion Precheck if Ied Data in Unsaved State

            if (!OpenFTPConnection(iedNavigatorStructureObject, ref username, ref password, ConPackUtilities.ConnPackDispatcher.Any, silentMode))
                return false;

            bool ret = false;
            try
            {
                // An empty list leaves ret false. The result is false if any pair failed.
                bool anyFailed = false;
                foreach (string[] namePair in remoteAndLocalFileNames)
                {

                    string remoteFileName = namePair[0];
                    string localFileName = namePair[1];

                    char[] separators = { '\\' };
                    string[] stringArr = remoteFileName.Split(separators);

                    if (stringArr.Length < 2)
                    {
                        new PCMToolMessage("Give full filepaths!", Category.Error);
                        FTPClose();
                        // One invalid remote path aborts the batch with false, even though earlier
                        // files may already be on the IED.
                        return false;
                    }

                    for (int i = 0; i < stringArr.Length - 1; i++)
                        _ftpHelper.ChangeDirectory(stringArr[i]);
                    ret = _ftpHelper.WriteFileToIed(stringArr[stringArr.Length - 1], localFileName);
                    anyFailed |= !ret;
                }
                // As in ReadFilesFromIED, ret alone would reflect only the last pair. For example,
                // results false then true still give false.
                ret = ret && !anyFailed;
            }
            catch (Exception e)
            {
                new PCMToolMessage("Writing the file failed. " + e.Message, Category.Error);
                ret = false;
            }
            finally
            {
                try
                {
                    FTPClose();
                }
                catch (Exception e)
                {
                    new PCMToolMessage("FTP close connection failed. " + e.Message, Category.Error);
                }
            }
            return ret;
        }

        public bool OpenFTPConnection(IPCMNavigatorStructureObject iedNavigatorStructureObject, ref string username, ref string password, ConPackUtilities.ConnPackDispatcher dispatcher, bool silentMode)
        {
            ThrowIfDisposed();
            bool ret;

            try
            {
                // The IP address comes from the MMS helper. username and password are passed by
                // ref, so CreateAndConnect may replace them and the caller sees the replacements.
                ret = _ftpHelper.CreateAndConnect(iedNavigatorStructureObject, GetIPAddress(iedNavigatorStructureObject),
                     ref username, ref password, dispatcher, silentMode);

                if (ret)
                {
                    // The session credentials are updated only after a successful connect. A
                    // failed attempt keeps the previous values.
                    FTPSessionUserName = username;
                    FTPSessionPassword = password;
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage(ex.Message, Category.Error);
                ret = false;
            }

            return ret;
        }

        public bool FTPClose()
        {
            ThrowIfDisposed();
            bool ret;

            try
            {
                // Closing is delegated to the FTP helper. Any exception becomes an Error message
                // and false.
                ret = _ftpHelper.Close();
            }
            catch (Exception)
            {
                new PCMToolMessage("Data socket closed", Category.Error);
                ret = false;
            }

            return ret;
        }

        public bool FtpDownload(string remote, string local)
        {
            ThrowIfDisposed();
            bool ret;

            try
            {
                // Works on the current remote directory of an already open connection. This method
                // neither opens nor closes one.
                ret = _ftpHelper.ReadFileFromIed(remote, local);
            }
            catch (Exception)
            {
                new PCMToolMessage("Failed to read file from IED", Category.Error);
                ret = false;
            }

            return ret;
        }

        public bool FtpUpload(string remote, string local)
        {
            ThrowIfDisposed();
            bool ret;

            try
            {
                // Needs a connection opened by OpenFTPConnection, and the remote name is resolved
                // in the current remote directory.
                ret = _ftpHelper.WriteFileToIed(remote, local);
            }
            catch (Exception)
            {
                new PCMToolMessage("Failed to Write file to IED", Category.Error);
                ret = false;
            }

            return ret;
        }

        public List<string> GetFileList(string fileNameMask)
        {
            ThrowIfDisposed();
            List<string> filelist;

            try
            {
                // Any exception yields an empty list, so callers cannot tell a failed listing from
                // an empty directory.
                filelist = _ftpHelper.GetFileList(fileNameMask);
            }
            catch (Exception)
            {
                filelist = new List<string>();
            }

            return filelist;
        }

        public bool DeleteFileFromIed(string fileName)
        {
            ThrowIfDisposed();
            // No exception handling: failures from the FTP helper reach the caller, as in
            // ChangeFtpDirectory.
            return _ftpHelper.DeleteFile(fileName);
        }

        public bool ChangeFtpDirectory(string dirName)
        {
            ThrowIfDisposed();
            return _ftpHelper.ChangeDirectory(dirName);
        }
        #endregion

        #region Non PCMInterface Methods

        /// <summary>
        /// Holds the username from the most recent successful OpenFTPConnection. FTPClose does not
        /// clear it.
        /// </summary>
        public string FTPSessionUserName { get; private set; }

        /// <summary>
        /// Holds the password from the most recent successful connect, possibly replaced by
        /// CreateAndConnect. FTPClose does not clear it.
        /// </summary>
        public string FTPSessionPassword { get; private set; }

        #endregion Non PCMInterface Methods

        #region Dispose methods

        /// <summary>
        /// Called first by nearly every public method, so any use after Dispose throws
        /// ObjectDisposedException before a helper is touched.
        /// </summary>
        private void ThrowIfDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("CommunicationHelper");
            }
        }

        /// <summary>
        /// Implements IDisposable.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Implements Dispose pattern
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls harmless: the second call returns here.
            if (_disposed)
                return;

            if (disposing)
            {
                // Dispose managed resources
                if (_mmsHelper != null)
                {
                    // The MMS session is ended before the helper is disposed, so a session still
                    // open from a caller is closed first.
                    _mmsHelper.EndSession();
                    _mmsHelper.Dispose();
                }

                if (_ftpHelper != null)
                {
                    // The connection is closed and the event handler removed before disposal, so
                    // no update event can be forwarded from a disposed helper.
                    _ftpHelper.Close();
                    _ftpHelper.OnUpdateEvent -= _ftpHelper_OnUpdateEvent;
                    _ftpHelper.Dispose();
                    _ftpHelper = null;
                }

                if (_resourceManager != null)
                {
                    _resourceManager.ReleaseAllResources();
                    _resourceManager = null;
                }
            }

            // Set even when disposing is false, so later calls through ThrowIfDisposed fail either
            // way.
            _disposed = true;
        }

        #endregion
    }
}
