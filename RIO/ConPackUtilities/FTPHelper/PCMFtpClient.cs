/*
 * Runs file transfers to a remote device over a connection-manager FTP client and turns their
 * progress into UpdateEventEventArgs notifications, from 5 on connect to 100 on failure or close.
 * CreateAndConnect must succeed first: it creates the client, picks credentials from the project
 * database and, on an authentication failure, prompts the user and retries. List, read and write
 * each start an operation on the client and then block on a ManualResetEvent. The matching
 * completion handler stores the final JobStatus and sets that event. Certificates are checked only
 * while connecting, against the current user's store or by asking the user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM;
using DRAVEVIO.PCM.Communication.ICommunicationManager;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.FTPHelper
{
    /// <summary>
    /// PCM invoked Ftp Client.
    /// </summary>
    internal class PCMFtpClient : FtpHelperBase
    {
        #region Private Members
        /// <summary>
        /// Created by CreateAndConnect from the CommunicationManager tool and shared by every
        /// operation; while it is null each private helper returns its failure value instead of
        /// throwing.
        /// </summary>
        private IFtpClient _ftps = null;
        /// <summary>
        /// Each ManualResetEvent/JobStatus pair links a blocking call to its completion handler:
        /// the handler stores the status and then sets the event, and the waiting method reads the
        /// status only after WaitOne returns. The events are recreated on each successful connect
        /// and set to null by Close.
        /// </summary>
        private System.Threading.ManualResetEvent _ftpsReadMre;
        private JobStatus _ftpsReadStatus;
        private System.Threading.ManualResetEvent _ftpsWriteMre;
        private JobStatus _ftpsWriteStatus;
        private System.Threading.ManualResetEvent _ftpsListMre;
        private JobStatus _ftpsListReadyStatus;
        /// <summary>
        /// Names from the most recent directory listing; set to null before each listing starts and
        /// rebuilt by ftp_ListReadyEvent.
        /// </summary>
        private List<string> _files;
        private readonly ResourceManager _resourceManager;
        /// <summary>
        /// Compared with the user name entered in the login dialog in AuthenticateRemoteServer.
        /// </summary>
        private const string FTP_ADMIN_USER = "ADMINISTRATOR";
        private const string FTP_FACTORY_USER = "FACTORY";
        private bool _disposed;
        /// <summary>
        /// True only while AuthenticateRemoteServer runs its nested CreateAndConnect, so that call
        /// keeps the credentials the user just typed.
        /// </summary>
        private bool _useEnteredCredentials;
        #endregion

        #region Constructor
        /// <summary>
        /// The resource manager supplies every progress, log and dialog text, and Dispose releases
        /// its resources.
        /// </summary>
        public PCMFtpClient(ResourceManager resourceManager)
        {
            _resourceManager = resourceManager;
        }
        #endregion

        #region "Ftp Client Methods specific to PCM"

        /// <summary>
        /// Asks the user-management service tool for credentials and retries the connection with
        /// them. It returns false if the tool is missing or the dialog does not return Ok, so
        /// CreateAndConnect then reports the failure.
        /// </summary>
        private bool AuthenticateRemoteServer(IPCMNavigatorStructureObject nso, string host, ref string userName, ref string passWord, ConPackUtilitiesRIO.ConnPackDispatcher dispatcher)
        {
            var retval = false;
            var tool = (IIEDUMServiceTool)nso.Kernel.GetServiceTool("IEDUMServiceTool");
            if (tool != null)
            {
                DRAVEVIO.PCM.Tools.IEDUM.BusinessObjects.IUser user;
                var result = tool.GetUser(nso.Dso.GuidValue, LoginType.CONPACK, out user, false);
                if (result == DRAVEVIO.PCM.Tools.IEDUM.BusinessObjects.IEDUMDialogResult.Ok)
                {
                    userName = user.Name;
                    passWord = user.Password.PasswordValue;
                    // Equals is ordinal and case-sensitive: "ADMINISTRATOR" becomes "FACTORY",
                    // "FACTORY" becomes "FACTORY1", and any other name, "administrator" included,
                    // is kept. The result goes back to the caller through ref.
                    if (userName.Equals(FTP_ADMIN_USER))
                        userName = FTP_FACTORY_USER;
                    else if (userName.Equals(FTP_FACTORY_USER))
                        userName = "FACTORY1";
                    // Without the flag the nested CreateAndConnect would overwrite the entered
                    // values from the project database. The finally resets it even if the call
                    // throws, so later connections read the stored values again.
                    _useEnteredCredentials = true;
                    try
                    {
                        // The nested call passes silentMode true, so another authentication
                        // failure shows the message box and prompts again. This repeats until a
                        // connect succeeds or the dialog is not confirmed with Ok.
                        retval = CreateAndConnect(nso, host, ref userName, ref passWord, dispatcher, true);
                    }
                    finally
                    {
                        _useEnteredCredentials = false;
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Completion handler for WriteFileToRemoteServer.
        /// </summary>
        private void ftp_WriteReadyEvent(object sender, FileReadyEventArgs e)
        {
            // Intermediate notifications are ignored here; progress comes through ftp_StatusEvent,
            // and only a final status may release the waiting thread.
            if (e.Status == JobStatus.InProgress)
                return;
            try
            {
                if (e.Status == JobStatus.Timeout || e.Status == JobStatus.Failed)
                    FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, _resourceManager.GetString("ftpWriteFail")));
                else
                    FireMyEvent(new UpdateEventEventArgs(95, UpdateEventEventArgs.UpdateStatus.Completed, _resourceManager.GetString("ftpWriteSuccess")));
            }
            finally
            {
                // In finally so the waiting method is released even if raising the progress event
                // throws. The status is stored before Set so the waiter never reads the previous
                // operation's value.
                _ftpsWriteStatus = e.Status;
                _ftpsWriteMre.Set();
            }
        }

        /// <summary>
        /// Completion handler for ProcessFile; it collects the entry names of the listing.
        /// </summary>
        private void ftp_ListReadyEvent(object sender, ListReadyEventArgs e)
        {
            if (e.Status == JobStatus.InProgress)
                return;
            try
            {
                // Rebuilt on every final notification, failures included, so after a Timeout
                // _files holds whatever items arrived; a null Items gives an empty list.
                _files = new List<string>();
                if (e.Items != null)
                {
                    foreach (var item in e.Items)
                    {
                        _files.Add(item.Name);
                    }
                }
                if (e.Status == JobStatus.Timeout || e.Status == JobStatus.Failed)
                    FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, _resourceManager.GetString("ftpListFail")));
                else
                    FireMyEvent(new UpdateEventEventArgs(95, UpdateEventEventArgs.UpdateStatus.Completed, _resourceManager.GetString("ftpListSuccess")));

            }
            finally
            {
                // Same ordering as the write handler: status first, then Set, both in finally.
                _ftpsListReadyStatus = e.Status;
                _ftpsListMre.Set();
            }

        }

        /// <summary>
        /// Completion handler for ReadFileFromRemoteServer.
        /// </summary>
        private void ftp_ReadReadyEvent(object sender, FileReadyEventArgs e)
        {
            if (e.Status == JobStatus.InProgress)
                return;
            try
            {
                if (e.Status == JobStatus.Timeout || e.Status == JobStatus.Failed)
                    FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, _resourceManager.GetString("ftpReadFail")));
                else
                    FireMyEvent(new UpdateEventEventArgs(95, UpdateEventEventArgs.UpdateStatus.Completed, _resourceManager.GetString("ftpReadSuccess")));
            }
            finally
            {
                // Status is stored before Set so ReadFileFromRemoteServer reads this operation's
                // result; the finally releases it even if the notification throws.
                _ftpsReadStatus = e.Status;
                _ftpsReadMre.Set();
            }
        }

        /// <summary>
        /// Maps the transfer percentage into the band between the start notification (7) and the
        /// completion notification (95). For example, 0 gives 7 and 100 gives 87 + 7 = 94. For 50,
        /// Convert.ToInt32(43.5) rounds half to even, giving 44, so the value is 51.
        /// </summary>
        private void ftp_StatusEvent(object sender, StatusEventArgs e)
        {
            if (e.Status == JobStatus.InProgress)
            {
                FireMyEvent(new UpdateEventEventArgs(Convert.ToInt32(e.Percentage * 0.87) + 7, UpdateEventEventArgs.UpdateStatus.OK, _resourceManager.GetString("ftpOpProgress")));
            }
        }

        /// <summary>
        /// Raised while connecting. It sets e.Valid to accept a certificate already in the current
        /// user's personal store, or one the user approves.
        /// </summary>
        private void _ftp_CertificateValidationEvent(object sender, CertificateValidationEventArgs e)
        {
            var targetStore = new X509Store("MY", StoreLocation.CurrentUser);
            // ReadWrite is needed for Add below; OpenExistingOnly makes Open throw if the store
            // does not exist, and that call sits outside the try.
            targetStore.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);
            try
            {
                // A certificate already in the store is accepted without a prompt.
                if (targetStore.Certificates.Contains(e.Certificate))
                {
                    e.Valid = true;
                }
                else
                {
                    var valid = CertificationValidation(sender, e.Certificate, e.Chain, e.PolicyErrors);
                    if (valid)
                    {
                        // Storing the approved certificate makes the next connection to the same
                        // server pass the check above without asking again.
                        targetStore.Add(e.Certificate);
                        e.Valid = true;
                    }
                    else
                        e.Valid = false;
                }
            }
            catch (Exception)
            {
                // Any exception while checking or adding rejects the certificate.
                e.Valid = false;
            }
            finally
            {
                // In finally so the store is closed on every path after a successful Open.
                targetStore.Close();
            }
        }

        /// <summary>
        /// Accepts a certificate with no policy errors; otherwise shows the problems and returns
        /// true only if the user answers Yes.
        /// </summary>
        private static bool CertificationValidation(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            var retval = false;
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                retval = true;
            }
            else
            {
                var message = new System.Text.StringBuilder();
                if (chain != null)
                {
                    foreach (var status in chain.ChainStatus)
                    {
                        // One line per chain status entry, e.g. an untrusted root or an expired
                        // certificate.
                        message.Append(status.StatusInformation).AppendLine();
                    }
                }
                // Falls back to the enum text of the policy errors when the chain gives no status
                // text, so the dialog never shows only the question.
                if (message.Length == 0)
                    message.Append(sslPolicyErrors).AppendLine();
                message.Append("Do you want to Proceed?");
                // Modal dialog; it blocks the connecting thread until the user answers.
                var result = MessageBox.Show(message.ToString(), Dyn_ConPackUtilities.CertificateValid, MessageBoxButtons.YesNo, MessageBoxIcon.Error);
                retval = result == DialogResult.Yes;
            }
            return retval;
        }

        /// <summary>
        /// Lists the current remote directory into _files and returns true only when the listing
        /// completes.
        /// </summary>
        private bool ProcessFile()
        {
            var retVal = false;
            if (_ftps != null)
            {
                try
                {
                    // Handlers are added per call and removed in finally; without the removal each
                    // call would add another subscription and progress would be reported more than
                    // once.
                    _ftps.StatusEvent += ftp_StatusEvent;
                    _ftps.ListReadyEvent += ftp_ListReadyEvent;
                    _files = null;
                    // Reset before starting the listing. A manual-reset event stays signaled, so a
                    // completion raised before WaitOne is reached is not lost.
                    _ftpsListMre.Reset();
                    _ftps.ListDir();
                    // WaitOne without a timeout blocks until the handler calls Set, so it only
                    // returns true; a listing that never reports a final status blocks here.
                    var isReady = _ftpsListMre.WaitOne();
                    if (isReady)
                    {
                        // Only Completed counts as success; Timeout and Failed leave false,
                        // although _files may hold partial names.
                        switch (_ftpsListReadyStatus)
                        {
                            case JobStatus.Completed:
                                retVal = true;
                                break;
                            case JobStatus.Timeout:
                                break;
                            case JobStatus.Failed:
                                break;
                        }
                    }
                }
                catch (Exception)
                {
                    retVal = false;
                }
                finally
                {
                    _ftps.StatusEvent -= ftp_StatusEvent;
                    _ftps.ListReadyEvent -= ftp_ListReadyEvent;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Uploads local to remote, blocking until the write handler reports a final status; true
        /// only for Completed.
        /// </summary>
        private bool WriteFileToRemoteServer(string remote, string local)
        {
            var retVal = false;
            if (_ftps != null)
            {
                try
                {
                    _ftps.StatusEvent += ftp_StatusEvent;
                    _ftps.WriteReadyEvent += ftp_WriteReadyEvent;
                    // Reset so a signal left from an earlier write does not release the wait
                    // early.
                    _ftpsWriteMre.Reset();
                    // Argument order here is local then remote, the reverse of ReadFile below.
                    _ftps.WriteFile(local, remote);
                    var isReady = _ftpsWriteMre.WaitOne();
                    if (isReady)
                    {
                        switch (_ftpsWriteStatus)
                        {
                            case JobStatus.Completed:
                                retVal = true;
                                break;
                            case JobStatus.Timeout:
                                break;
                            case JobStatus.Failed:
                                break;
                        }
                    }
                }
                catch (Exception)
                {
                    retVal = false;
                }
                finally
                {
                    _ftps.StatusEvent -= ftp_StatusEvent;
                    _ftps.WriteReadyEvent -= ftp_WriteReadyEvent;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Downloads remote to local using the same subscribe, reset, start, wait and unsubscribe
        /// sequence as the write.
        /// </summary>
        private bool ReadFileFromRemoteServer(string remote, string local)
        {
            var retVal = false;
            if (_ftps != null)
            {
                try
                {
                    _ftps.StatusEvent += ftp_StatusEvent;
                    _ftps.ReadReadyEvent += ftp_ReadReadyEvent;
                    _ftpsReadMre.Reset();
                    _ftps.ReadFile(remote, local);
                    // Blocks with no timeout until ftp_ReadReadyEvent sets the event.
                    var isReady = _ftpsReadMre.WaitOne();
                    if (isReady)
                    {
                        switch (_ftpsReadStatus)
                        {
                            case JobStatus.Completed:
                                retVal = true;
                                break;
                            case JobStatus.Timeout:
                                break;
                            case JobStatus.Failed:
                                break;
                        }
                    }
                }
                catch (Exception)
                {
                    retVal = false;
                }
                finally
                {
                    _ftps.StatusEvent -= ftp_StatusEvent;
                    _ftps.ReadReadyEvent -= ftp_ReadReadyEvent;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Overwrites the ref credentials with values stored on the device object. The blocks run
        /// in order and a later match overwrites an earlier one, so the last matching source wins.
        /// If nothing matches, the caller's values stay.
        /// </summary>
        private void GetUserNameAndPasswordFromProjectDataBase(IPCMNavigatorStructureObject nso, ref string userName, ref string passWord, ConPackUtilitiesRIO.ConnPackDispatcher dispatcher)
        {
            // Creating the table when missing lets the lookups below run on an existing table.
            if(!nso.Dso.HasPropertyTable("PD_IEDValue"))
                nso.Dso.CreatePropertyTable("PD_IEDValue");
            // The EVT pair needs the EVT flag in the dispatcher and both properties present, but
            // unlike the pairs below its values are used even when empty.
            if ((dispatcher & ConPackUtilitiesRIO.ConnPackDispatcher.EVT) == ConPackUtilitiesRIO.ConnPackDispatcher.EVT)
            {
                if (nso.Dso.HasProperty("EVTUsername", "PD_IEDValue") && nso.Dso.HasProperty("EVTPassword", "PD_IEDValue"))
                {
                    userName = nso.Dso.GetPropertyValue("EVTUsername", "PD_IEDValue").ToString();
                    passWord = nso.Dso.GetPropertyValue("EVTPassword", "PD_IEDValue").ToString();
                }
            }
            // Outside CRW the order is CW, STK, PST, UMT. For example, if both the CW and UMT
            // pairs are filled, UMT is used. A pair applies only when username and password are
            // both non-empty.
            if (!ConPackUtilitiesRIO.IsCRWOngoing(nso))
            {
                // Compare with string.Empty returns zero only for an empty value, so each half of
                // the condition is a non-empty test.
                if (nso.Dso.HasProperty("CWUsername", "PD_IEDValue") && string.Compare(nso.Dso.GetPropertyValue("CWUsername", "PD_IEDValue").ToString(), string.Empty, StringComparison.InvariantCultureIgnoreCase) != 0
                    && nso.Dso.HasProperty("CWPassword", "PD_IEDValue") && string.Compare(nso.Dso.GetPropertyValue("CWPassword", "PD_IEDValue").ToString(), string.Empty, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    userName = nso.Dso.GetPropertyValue("CWUsername", "PD_IEDValue").ToString();
                    passWord = nso.Dso.GetPropertyValue("CWPassword", "PD_IEDValue").ToString();
                }

                if (nso.Dso.HasProperty("STKUsername", "PD_IEDValue") && string.Compare(nso.Dso.GetPropertyValue("STKUsername", "PD_IEDValue").ToString(), string.Empty, StringComparison.InvariantCultureIgnoreCase) != 0
                    && nso.Dso.HasProperty("STKPassword", "PD_IEDValue") && string.Compare(nso.Dso.GetPropertyValue("STKPassword", "PD_IEDValue").ToString(), string.Empty, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    userName = nso.Dso.GetPropertyValue("STKUsername", "PD_IEDValue").ToString();
                    passWord = nso.Dso.GetPropertyValue("STKPassword", "PD_IEDValue").ToString();
                }

                if (nso.Dso.HasProperty("PSTUsername", "PD_IEDValue") && string.Compare(nso.Dso.GetPropertyValue("PSTUsername", "PD_IEDValue").ToString(), string.Empty, StringComparison.InvariantCultureIgnoreCase) != 0
                    && nso.Dso.HasProperty("PSTPassword", "PD_IEDValue") && string.Compare(nso.Dso.GetPropertyValue("PSTPassword", "PD_IEDValue").ToString(), string.Empty, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    userName = nso.Dso.GetPropertyValue("PSTUsername", "PD_IEDValue").ToString();
                    passWord = nso.Dso.GetPropertyValue("PSTPassword", "PD_IEDValue").ToString();
                }

                if (nso.Dso.HasProperty("UMTUsername", "PD_IEDValue") && string.Compare(nso.Dso.GetPropertyValue("UMTUsername", "PD_IEDValue").ToString(), string.Empty, StringComparison.InvariantCultureIgnoreCase) != 0
                    && nso.Dso.HasProperty("UMTPassword", "PD_IEDValue") && string.Compare(nso.Dso.GetPropertyValue("UMTPassword", "PD_IEDValue").ToString(), string.Empty, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    userName = nso.Dso.GetPropertyValue("UMTUsername", "PD_IEDValue").ToString();
                    passWord = nso.Dso.GetPropertyValue("UMTPassword", "PD_IEDValue").ToString();
                }
            }
            // When a compare is ongoing, a filled ICT pair overrides any choice made above.
            if (ConPackUtilitiesRIO.IsIedCompareOngoing(nso))
            {
                if (nso.Dso.HasProperty("ICTUsername", "PD_IEDValue") && string.Compare(nso.Dso.GetPropertyValue("ICTUsername", "PD_IEDValue").ToString(), string.Empty, StringComparison.InvariantCultureIgnoreCase) != 0
                    && nso.Dso.HasProperty("ICTPassword", "PD_IEDValue") && string.Compare(nso.Dso.GetPropertyValue("ICTPassword", "PD_IEDValue").ToString(), string.Empty, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    userName = nso.Dso.GetPropertyValue("ICTUsername", "PD_IEDValue").ToString();
                    passWord = nso.Dso.GetPropertyValue("ICTPassword", "PD_IEDValue").ToString();
                }
            }
            // In CRW mode the CW to UMT block is skipped, so only EVT, ICT and CRW compete, and
            // CRW, as the last block, wins.
            if (ConPackUtilitiesRIO.IsCRWOngoing(nso))
            {
                if (nso.Dso.HasProperty("CRWUsername", "PD_IEDValue") && string.Compare(nso.Dso.GetPropertyValue("CRWUsername", "PD_IEDValue").ToString(), string.Empty, StringComparison.InvariantCultureIgnoreCase) != 0
                    && nso.Dso.HasProperty("CRWPassword", "PD_IEDValue") && string.Compare(nso.Dso.GetPropertyValue("CRWPassword", "PD_IEDValue").ToString(), string.Empty, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    userName = nso.Dso.GetPropertyValue("CRWUsername", "PD_IEDValue").ToString();
                    passWord = nso.Dso.GetPropertyValue("CRWPassword", "PD_IEDValue").ToString();
                }
            }
        }

        /// <summary>
        /// Moves to the parent directory and returns the client's result. A failure is logged
        /// through a PCMToolMessage, created only for its constructor's effect, and gives an empty
        /// string.
        /// </summary>
        private string ChangeToParentDirectory()
        {
            var retVal = string.Empty;
            if (_ftps != null)
            {
                try
                {
                    retVal = _ftps.CdUp();
                }
                catch (Exception exception)
                {
                    // ReSharper disable once ObjectCreationAsStatement
                    new PCMToolMessage(string.Format("Failed to change directory: {0}", exception), Category.Error);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Removes a named remote directory; a null or empty name, or no client, returns false
        /// without calling the client.
        /// </summary>
        private bool RemoveDirectoryFromRemoteServer(string dirName)
        {
            var retVal = false;
            if (_ftps != null && !string.IsNullOrEmpty(dirName))
            {
                try
                {
                    _ftps.RemoveDir(dirName);
                    retVal = true;
                }
                catch (Exception exception)
                {
                    retVal = false;
                    // ReSharper disable once ObjectCreationAsStatement
                    new PCMToolMessage(string.Format("Failed to remove directory: {0}", exception), Category.Error);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Renames a remote file; an exception is logged and turned into false.
        /// </summary>
        private bool RenameFile(string fromFileName, string toFileName)
        {
            var retVal = false;
            if (_ftps != null)
            {
                try
                {
                    _ftps.Rename(fromFileName, toFileName);
                    retVal = true;
                }
                catch (Exception exception)
                {
                    retVal = false;
                    // ReSharper disable once ObjectCreationAsStatement
                    new PCMToolMessage(string.Format("Failed to rename file: {0}", exception), Category.Error);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Cancels the client's current transfer; returns false and logs if the client throws.
        /// </summary>
        private bool CancelTransfer()
        {
            var retVal = false;
            if (_ftps != null)
            {
                try
                {
                    _ftps.CancelTransfer();
                    retVal = true;
                }
                catch (Exception exception)
                {
                    retVal = false;
                    // ReSharper disable once ObjectCreationAsStatement
                    new PCMToolMessage(string.Format("Failed to Cancel the operation: {0}", exception), Category.Error);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns the client's current directory, or an empty string when not connected or when
        /// the call throws.
        /// </summary>
        private string GetCurrentDirectory()
        {
            var retVal = string.Empty;
            if (_ftps != null)
            {
                try
                {
                    retVal = _ftps.CurrentDir();
                }
                catch (Exception exception)
                {
                    // ReSharper disable once ObjectCreationAsStatement
                    new PCMToolMessage(string.Format("Failed to get current directory: {0}", exception), Category.Error);
                }
            }
            return retVal;
        }
        #endregion "Ftp Client Methods specific to PCM"

        #region Override Methods
        ///<summary>
        ///Create and Connect the remote server
        ///</summary>
        public override bool CreateAndConnect(IPCMNavigatorStructureObject nso, string host, ref string userName, ref string passWord, ConPackUtilitiesRIO.ConnPackDispatcher dispatcher, bool silentMode)
        {
            // Every public operation starts with this check, so any call after Dispose throws
            // ObjectDisposedException.
            ThrowIfDisposed();
            var isAuthenticated = false;
            // An existing client is reused. In the nested call from AuthenticateRemoteServer the
            // validation handler is still attached from the failed attempt, because the removal
            // below is only reached after a successful connect.
            if (_ftps == null)
            {
                var tool = (ICommunicationManager)nso.Kernel.GetServiceTool("CommunicationManager");
                _ftps = tool.GetFtpClient();
                _ftps.CertificateValidationEvent += _ftp_CertificateValidationEvent;
            }
            try
            {
                // Stored project credentials take precedence over the values passed in, unless the
                // user has just entered new ones.
                if (!_useEnteredCredentials)
                    GetUserNameAndPasswordFromProjectDataBase(nso, ref userName, ref passWord, dispatcher);
                // Connect reports failure by throwing; the catch blocks below decide between a
                // credential prompt and teardown.
                _ftps.Connect(host, userName, passWord);
                // New unsignaled events are created only after a successful connect, so list, read
                // and write are usable only from this point.
                _ftpsReadMre = new System.Threading.ManualResetEvent(false);
                _ftpsWriteMre = new System.Threading.ManualResetEvent(false);
                _ftpsListMre = new System.Threading.ManualResetEvent(false);
                // Removing the handler here limits certificate checks and prompts to the connect
                // step.
                _ftps.CertificateValidationEvent -= _ftp_CertificateValidationEvent;
                // Progress 5 marks the connection; transfers then start at 7.
                FireMyEvent(new UpdateEventEventArgs(5, UpdateEventEventArgs.UpdateStatus.OK, _resourceManager.GetString("connSuccess")));
                return true;
            }
            catch (ConnectionException cnException)
            {
                // Only an authentication failure leads to a credential prompt; other connection
                // errors go straight to cleanup.
                if (cnException.ExceptionType == ConnectionException.Type.AuthenticationFailed)
                {
                    if (silentMode)
                    {
                        MessageBox.Show(_resourceManager.GetString("inValidCredentials"), _resourceManager.GetString("ftpCaption"), MessageBoxButtons.OK);
                    }
                    isAuthenticated = AuthenticateRemoteServer(nso, host, ref userName, ref passWord, dispatcher);
                }
                if (!isAuthenticated)
                {
                    // The null check is needed because a failing nested CreateAndConnect may
                    // already have disposed and cleared _ftps.
                    if (_ftps != null)
                    {
                        _ftps.CertificateValidationEvent -= _ftp_CertificateValidationEvent;
                        _ftps.Dispose();
                        _ftps = null;
                    }
                    FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, _resourceManager.GetString("connectionFailed")));
                    // ReSharper disable once ObjectCreationAsStatement
                    new PCMToolMessage(string.Format("{0} {1}", _resourceManager.GetString("connectionToIEDFailed"), cnException.ExceptionType), Category.Warning);
                }
                // Returns the nested attempt's result, which is true if the credentials the user
                // entered worked.
                return isAuthenticated;
            }
            catch (SslException sslException)
            {
                // An SSL failure, for example a rejected certificate, tears the client down so the
                // next CreateAndConnect builds a new one.
                FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, _resourceManager.GetString("connectionFailed")));
                // ReSharper disable once ObjectCreationAsStatement
                new PCMToolMessage(string.Format("{0} {1}", _resourceManager.GetString("sslException"), sslException.ExceptionType), Category.Warning);
                _ftps.CertificateValidationEvent -= _ftp_CertificateValidationEvent;
                _ftps.Dispose();
                _ftps = null;
                return false;
            }
            catch (Exception exception)
            {
                // Any other failure also disposes and clears the client after reporting it.
                FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, _resourceManager.GetString("connectionFailed")));
                // ReSharper disable once ObjectCreationAsStatement
                new PCMToolMessage(string.Format("{0} {1}", _resourceManager.GetString("connectionToIEDFailed"), exception.Message), Category.Warning);
                _ftps.CertificateValidationEvent -= _ftp_CertificateValidationEvent;
                _ftps.Dispose();
                _ftps = null;
                return false;
            }
        }

        /// <summary>
        ///  Read the file from the IED
        /// </summary>
        /// <param name="remote">file in IED to be read.</param>
        /// <param name="local">file path in PCM.</param>
        public override bool ReadFileFromIed(string remote, string local)
        {
            ThrowIfDisposed();
            // Progress runs 7 at start, 7 to 94 during the transfer, 95 from the handler, then 96
            // on success or 100 on failure.
            FireMyEvent(new UpdateEventEventArgs(7, UpdateEventEventArgs.UpdateStatus.OK, _resourceManager.GetString("startRead")));
            // Returns false without a transfer when not connected.
            var isSuccess = ReadFileFromRemoteServer(remote, local);
            if (isSuccess)
                FireMyEvent(new UpdateEventEventArgs(96, UpdateEventEventArgs.UpdateStatus.OK, _resourceManager.GetString("fileReadSucceeded")));
            else
                FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.OK, _resourceManager.GetString("fileReadFailed")));
            return isSuccess;
        }

        /// <summary>
        /// Write the file to the IED
        /// </summary>
        /// <param name="remote">file in IED to be written.</param>
        /// <param name="local">file path in PCM.</param>
        public override bool WriteFileToIed(string remote, string local)
        {
            ThrowIfDisposed();
            // Same progress band as the read; success ends at 95 and failure at 100 with Failed
            // status.
            FireMyEvent(new UpdateEventEventArgs(7, UpdateEventEventArgs.UpdateStatus.OK, _resourceManager.GetString("startWrite")));
            var isSuccess = WriteFileToRemoteServer(remote, local);
            if (isSuccess)
                FireMyEvent(new UpdateEventEventArgs(95, UpdateEventEventArgs.UpdateStatus.OK, _resourceManager.GetString("fileWriteSucceeded")));
            else
                FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, _resourceManager.GetString("fileWriteFailed")));
            return isSuccess;
        }

        /// <summary>
        /// Gets the File list based on filter
        /// </summary>
        public override List<string> GetFileList(string fileNameMask)
        {
            // Lists the current directory and filters the names by a simple mask; it returns an
            // empty list when not connected or when the listing fails.
            ThrowIfDisposed();
            List<string> fileList = new List<string>();
            if (_ftps != null)
            {
                var isSuccess = ProcessFile();
                if (isSuccess)
                {
                    // An empty mask or "*.*" returns the _files instance itself, so changes a
                    // caller makes to the list also change _files until the next listing replaces
                    // it.
                    if (string.IsNullOrEmpty(fileNameMask) || fileNameMask == "*.*")
                    {
                        fileList = _files;
                    }
                    else
                    {
                        // The mask is split at '*' and only the first two parts are used as prefix
                        // and suffix, compared ignoring case. For example, "log*.txt" keeps names
                        // starting with "log" and ending with ".txt", "*.cfg" keeps names ending
                        // with ".cfg", and "abc*" keeps names starting with "abc".
                        if (fileNameMask.Contains("*"))
                        {
                            var nameSection = fileNameMask.Split('*');
                            // Splitting a string that contains '*' yields at least two parts, so
                            // this holds whenever it is reached.
                            if (nameSection.Length >= 2)
                            {
                                foreach (string name in _files)
                                {
                                    if (!string.IsNullOrEmpty(nameSection[0]) && !string.IsNullOrEmpty(nameSection[1]))
                                    {
                                        if (name.StartsWith(nameSection[0], StringComparison.InvariantCultureIgnoreCase) && name.EndsWith(nameSection[1], StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            fileList.Add(name);
                                        }
                                    }
                                    else if (!string.IsNullOrEmpty(nameSection[0]) && string.IsNullOrEmpty(nameSection[1]))
                                    {
                                        if (name.StartsWith(nameSection[0], StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            fileList.Add(name);
                                        }
                                    }
                                    else if (string.IsNullOrEmpty(nameSection[0]) && !string.IsNullOrEmpty(nameSection[1]))
                                    {
                                        if (name.EndsWith(nameSection[1], StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            fileList.Add(name);
                                        }
                                    }
                                    else if (string.IsNullOrEmpty(nameSection[0]) && string.IsNullOrEmpty(nameSection[1]))
                                    {
                                        // With both parts empty, e.g. "*" or "**", the result
                                        // becomes the _files instance; later iterations only
                                        // assign the same list again.
                                        fileList = _files;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A mask without '*' is a case-insensitive suffix test, e.g. ".xml"
                            // keeps every name ending in ".xml"; an exact file name also matches
                            // itself.
                            fileList.AddRange(_files.Where(fileItem => fileItem.EndsWith(fileNameMask, StringComparison.InvariantCultureIgnoreCase)));
                            return fileList;
                        }
                    }
                }
                else
                {
                    // ReSharper disable once ObjectCreationAsStatement
                    new PCMToolMessage("Failed to list the files", Category.Warning);
                }
            }
            return fileList;
        }

        /// <summary>
        /// Closes the connection of ITT4C
        /// </summary>
        public override bool Close()
        {
            // Disconnects and, on success, disposes the client so the next CreateAndConnect starts
            // fresh.
            ThrowIfDisposed();
            var retVal = false;
            if (_ftps != null)
            {
                try
                {
                    _ftps.Disconnect();
                    retVal = true;
                }
                catch (TransferException)
                {
                    // A TransferException asks whether to force the disconnect; answering No
                    // leaves the client and its connection in place.
                    var response = MessageBox.Show(_resourceManager.GetString("ftpTransfer"), _resourceManager.GetString("ftpCaption"), MessageBoxButtons.YesNo);
                    if (response == DialogResult.Yes)
                    {
                        _ftps.ForceDisconnect();
                        retVal = true;
                    }
                }
                catch (Exception)
                {
                    // Any other exception forces the disconnect without asking.
                    _ftps.ForceDisconnect();
                    retVal = true;
                }
                finally
                {
                    // The events are dropped together with the client because CreateAndConnect
                    // recreates both.
                    if (retVal)
                    {
                        FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Completed, _resourceManager.GetString("connClose")));
                        _ftpsReadMre = null;
                        _ftpsWriteMre = null;
                        _ftpsListMre = null;
                        _ftps.Dispose();
                        _ftps = null;
                    }
                    else
                    {
                        // Both outcomes use Completed status; only the message text tells them
                        // apart.
                        FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Completed, _resourceManager.GetString("connCloseFailed")));
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Wrapper for change directory of ITT4C
        /// </summary>
        /// <param name="dirName">Directory to be changed</param>
        public override bool ChangeDirectory(string dirName)
        {
            // Changes the remote working directory; a null or empty name, or no client, returns
            // false without calling the client.
            ThrowIfDisposed();
            var retVal = false;
            if (_ftps != null && !string.IsNullOrEmpty(dirName))
            {
                try
                {
                    _ftps.Cd(dirName);
                    retVal = true;
                }
                catch (Exception exception)
                {
                    retVal = false;
                    // ReSharper disable once ObjectCreationAsStatement
                    new PCMToolMessage(string.Format("Failed to change directory: {0}", exception), Category.Error);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Wrapper for create directory of ITT4C
        /// </summary>
        public override bool CreateDirectory(string dirName)
        {
            // Creates a remote directory; a client exception is logged and returns false.
            ThrowIfDisposed();
            var retVal = false;
            if (_ftps != null && !string.IsNullOrEmpty(dirName))
            {
                try
                {
                    _ftps.CreateDir(dirName);
                    retVal = true;
                }
                catch (Exception exception)
                {
                    retVal = false;
                    // ReSharper disable once ObjectCreationAsStatement
                    new PCMToolMessage(string.Format("Failed to create directory: {0}", exception), Category.Error);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Deletes files under the working directory of ITT4C
        /// </summary>
        /// <param name="fileName">Name  of file</param>
        public override bool DeleteFile(string fileName)
        {
            // Deletes a file in the remote working directory; a null or empty name returns false
            // without calling the client.
            ThrowIfDisposed();
            var retVal = false;
            if (_ftps != null && !string.IsNullOrEmpty(fileName))
            {
                try
                {
                    _ftps.DelFile(fileName);
                    retVal = true;
                }
                catch (Exception exception)
                {
                    retVal = false;
                    // ReSharper disable once ObjectCreationAsStatement
                    new PCMToolMessage(string.Format("Failed to delete file: {0}", exception), Category.Error);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Guard used at the start of each public operation.
        /// </summary>
        private void ThrowIfDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("PCMFtpClinet");
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Repeated calls do nothing, so Dispose is idempotent.
            if (_disposed) return;

            if (disposing)
            {
                // Dispose any managed resource
                if (_ftps != null)
                {
                    // Forces the disconnect without the user prompt that Close shows for a pending
                    // transfer.
                    _ftps.ForceDisconnect();
                    _ftps.Dispose();
                }
                if (_resourceManager != null)
                {
                    // Releases the cached resource sets of the manager passed to the constructor;
                    // further GetString calls on it load them again.
                    _resourceManager.ReleaseAllResources();
                }
                _files = null;
            }
            // Set before the base call so ThrowIfDisposed rejects any later use.
            _disposed = true;
            // call base excution
            base.Dispose(disposing);
        }
        #endregion
    }
}
