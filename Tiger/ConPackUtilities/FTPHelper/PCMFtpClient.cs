namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.FTPHelper
{
    using System;
    using System.Collections.Generic;
    using System.Resources;
    using System.Windows.Forms;

    using DRAVEVIO.PCM.Communication.ICommunicationManager;
    using DRAVEVIO.PCM.PCMInterfaces;
    using DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM;
    using DRAVEVIO.PCM.Tools.IEDUM.BusinessObjects;
    using DRAVEVIO.PCM.Utility.Exceptions;
    using DRAVEVIO.PCM.Utility.Logging;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Linq;
    /// <summary>
    /// PCM Ftp client wrapper over IFtpClient;
    /// </summary>
    internal class PCMFtpClient : FtpHelperBase
    {
        /// <summary>
        /// FTPclient used to perform FTP operations.
        /// </summary>
        private IFtpClient _ftps;

        /// <summary>
        /// Manual reset event for Read FTP Operation. This use to sych with the ftp reading async API.
        /// </summary>
        private System.Threading.ManualResetEvent _ftpsReadMre;

        /// <summary>
        /// JobStatus is used to know if the FTP Read finished with failed or success
        /// </summary>
        private JobStatus _ftpsReadStatus;

        /// <summary>
        /// Manual reset Event for ftp Write operation.This use to sych with the ftp writting async API.
        /// </summary>
        private System.Threading.ManualResetEvent _ftpsWriteMre;

        /// <summary>
        /// JobStatus is used to know if the FTP Write finished with failed or success
        /// </summary>
        private JobStatus _ftpsWriteStatus;

        /// <summary>
        /// Instance variable for manual reset event for FTP list directory operation.
        /// </summary>
        private System.Threading.ManualResetEvent _ftpsListMre;

        /// <summary>
        /// JobStatus is instance variable used to know the result of the FTP List Dir operation.
        /// </summary>
        private JobStatus _ftpsListReadyStatus;

        /// <summary>
        /// FTP List directory to store the fileItem.
        /// </summary>
        private List<string> _files;

        /// <summary>
        /// Resource manager of main application.
        /// </summary>
        private readonly ResourceManager _resourceManager;

        /// <summary>
        /// Instance variable used to determine whether Dispose has been called.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Initializes a new instance of the PCMFtpClient.
        /// </summary>
        /// <param name="resourceManager">
        /// Resource manager for the main application
        /// </param>
        public PCMFtpClient(ResourceManager resourceManager)
        {
            // The resource manager supplies every progress and dialog text used by this class.
            this._resourceManager = resourceManager;
        }

        /// <summary>
        /// Method to show the authentication dialog and get the username and password of the FTP operation.
        /// </summary>
        /// <param name="nso">
        /// The device object to perform FTP operation.
        /// </param>
        /// <param name="userName">
        /// User name for connecting the device.
        /// </param>
        /// <param name="passWord">
        /// Password for the connecting the device.
        /// </param>
        /// <param name="forceRefresh">forceRefresh to refreesh the credentials</param>
        /// <returns>
        /// IEDUM success fail status.
        /// </returns>
        private IEDUMDialogResult ShowAuthenticateDialog(IPCMNavigatorStructureObject nso, ref string userName, ref string passWord, bool forceRefresh = false)
        {
            // Failure is returned when the service tool is unavailable. The ref parameters change
            // only on Success.
            IEDUMDialogResult getUserResultCode = IEDUMDialogResult.Failure;
            IIEDUMServiceTool iedumserviceTool = nso.Kernel.GetServiceTool(IEDUMToolIDs.IEDUMServicetoolID) as IIEDUMServiceTool;

            IUser user;
            if (iedumserviceTool != null)
            {
                // forceRefresh asks the service tool for a refreshed login instead of the normal
                // connect login.
                LoginType loginType = forceRefresh ? LoginType.Refresh : LoginType.Connect;
                getUserResultCode = iedumserviceTool.GetUser(nso.Dso.GuidValue, loginType, out user);
                if (getUserResultCode == IEDUMDialogResult.Success)
                {
                    userName = user.Name;
                    passWord = user.Password.PasswordValue;
                }
            }

            return getUserResultCode;
        }

        /// <summary>
        /// Event handler for write operation. This is one of the call back method called from the communication manager.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The event ready e.
        /// </param>
        private void ftp_WriteReadyEvent(object sender, FileReadyEventArgs e)
        {
            // Interim notifications are ignored, so the wait handle is set only on a terminal
            // status.
            if (e.Status == JobStatus.StillWorking)
            {
                return;
            }

            try
            {
                if (e.Status == JobStatus.Failure || e.Status == JobStatus.Aborted)
                {
                    // Failure is reported at 100 percent and success at 95, leaving room for the
                    // caller's final report.
                    FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, this._resourceManager.GetString("ftpWriteFail")));
                }
                else
                {
                    FireMyEvent(new UpdateEventEventArgs(95, UpdateEventEventArgs.UpdateStatus.Completed, this._resourceManager.GetString("ftpWriteSuccess")));
                }
            }
            finally
            {
                // The status is stored before Set so the waiting thread reads the final status
                // once it wakes. The finally releases the waiter even if raising the progress
                // event throws.
                this._ftpsWriteStatus = e.Status;
                this._ftpsWriteMre.Set();
            }
        }

        /// <summary>
        /// Event handler for List Dir operation. This is one of the call back method called from the communication manager.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// List Ready event handler.
        /// </param>
        private void ftp_ListReadyEvent(object sender, ListReadyEventArgs e)
        {
            // Interim notifications are ignored, so the list is built and the wait handle set only
            // on a terminal status.
            if (e.Status == JobStatus.StillWorking)
            {
                return;
            }

            try
            {
                // The list is rebuilt on every terminal status, including failure. GetFileList
                // reads it only after a Done status.
                this._files = new List<string>();
                if (e.Items != null)
                {
                    foreach (var fileItem in e.Items)
                    {
                        this._files.Add(fileItem.Name);
                    }
                }
                if (e.Status == JobStatus.Failure || e.Status == JobStatus.Aborted)
                {
                    FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, this._resourceManager.GetString("ftpListFail")));
                }
                else
                {
                    FireMyEvent(new UpdateEventEventArgs(95, UpdateEventEventArgs.UpdateStatus.Completed, this._resourceManager.GetString("ftpListSuccess")));
                }
            }
            finally
            {
                this._ftpsListReadyStatus = e.Status;
                this._ftpsListMre.Set();
            }
        }

        /// <summary>
        /// Event handler for read operation. This is one of the call back method called from the communication manager.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The event ready e.
        /// </param>
        private void ftp_ReadReadyEvent(object sender, FileReadyEventArgs e)
        {
            if (e.Status == JobStatus.StillWorking)
            {
                return;
            }

            try
            {
                if (e.Status == JobStatus.Failure || e.Status == JobStatus.Aborted)
                {
                    FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, this._resourceManager.GetString("ftpReadFail")));
                }
                else
                {
                    FireMyEvent(new UpdateEventEventArgs(95, UpdateEventEventArgs.UpdateStatus.Completed, this._resourceManager.GetString("ftpReadSuccess")));
                }
            }
            finally
            {
                this._ftpsReadStatus = e.Status;
                this._ftpsReadMre.Set();
            }
        }

        /// <summary>
        /// Event handler for status of the operation. This is one of the call back method called from the communication
        /// manager.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The status event e.
        /// </param>
        private void ftp_StatusEvent(object sender, StatusEventArgs e)
        {
            if (e.Status == JobStatus.StillWorking)
            {
                // Maps transfer progress 0..100 onto 7..94, between the 7 reported at start and
                // the 95 reported on completion. Example: 50 percent gives 7 +
                // Convert.ToInt32(43.5) = 7 + 44 = 51, because Convert rounds halves to even. 100
                // percent gives 94.
                FireMyEvent(new UpdateEventEventArgs(Convert.ToInt32(e.Percentage * 0.87) + 7, UpdateEventEventArgs.UpdateStatus.OK, this._resourceManager.GetString("ftpOpProgress")));
            }
        }

        /// <summary>Occurs when the remote certificate is validated. </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DRAVEVIO.PCM.Communication.ICommunicationManager.CertificateValidationEventArgs"/> instance containing the event data.</param>
        private void _ftp_CertificateValidationEvent(object sender, CertificateValidationEventArgs e)
        {
            // A certificate already in the current user's personal store is accepted without a
            // prompt. A certificate the user approves is added to that store, so later connections
            // presenting it skip the prompt.
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);

            try
            {
                if (store.Certificates.Contains(e.Certificate))
                {
                    e.Valid = true;
                    return;
                }

                var valid = CertificationValidation(sender, e.Certificate, e.Chain, e.PolicyErrors);
                if (valid)
                {
                    store.Add(e.Certificate);
                    e.Valid = true;
                }
                else
                    e.Valid = false;
            }
            catch (Exception)
            {
                // Any failure while checking or adding the certificate rejects it.
                e.Valid = false;
            }
            finally
            {
                store.Close();
            }
           
        }

        /// <summary>Validates the certification.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="certificate">The certificate.</param>
        /// <param name="chain">The chain.</param>
        /// <param name="sslPolicyErrors">The SSL policy errors.</param>
        /// <returns>returns true if it doesnt have any error else false</returns>
        private static bool CertificationValidation(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // With no policy errors the certificate is accepted without asking the user.
            if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.None)
                return true;

            StringBuilder sb = new StringBuilder();
            if (chain != null)
            {
                foreach (X509ChainStatus status in chain.ChainStatus)
                {
                    sb.Append(status.StatusInformation).AppendLine();
                }
            }

            // Policy error names are added when the chain gave no text, or when there are errors
            // besides chain errors. Example: NameMismatch plus ChainErrors gives the chain status
            // lines followed by "RemoteCertificateNameMismatch, RemoteCertificateChainErrors".
            if (sb.Length == 0 || (sslPolicyErrors & ~System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors) != System.Net.Security.SslPolicyErrors.None)
            {
                sb.Append(sslPolicyErrors.ToString()).AppendLine();
            }

            sb.Append("Do you want to Proceed?");
            var userIResponse = MessageBox.Show(sb.ToString(), Dyn_ConPackUtilities.CertificateValid, MessageBoxButtons.YesNo, MessageBoxIcon.Hand);
            // Only a Yes answer accepts the certificate.
            return userIResponse == System.Windows.Forms.DialogResult.Yes;
        }

        /// <summary>
        /// Process the file to get the file list from the IED.
        /// </summary>
        /// <returns>
        /// returns true if the operation is success false if its failed.
        /// </returns>
        private bool ProcessFile()
        {
            bool retValue = false;
            if (this._ftps != null)
            {
                try
                {
                    // Handlers are attached only for this call and removed in finally, so they do
                    // not pile up and fire more than once on later operations.
                    this._ftps.StatusEvent += this.ftp_StatusEvent;
                    this._ftps.ListReadyEvent += this.ftp_ListReadyEvent;
                    // Cleared so a listing from an earlier call cannot be taken for this one.
                    this._files = null;
                    // Reset before starting, otherwise the Set left by the previous listing would
                    // release WaitOne at once.
                    this._ftpsListMre.Reset();

                    this._ftps.ListDir();
                    // WaitOne without a timeout blocks until the list callback sets the handle.
                    bool green = this._ftpsListMre.WaitOne();

                    if (green)
                    {
                        // Only Done counts as success. Failure, Aborted and any other status leave
                        // the result false.
                        switch (this._ftpsListReadyStatus)
                        {
                            case JobStatus.Done:
                                retValue = true;
                                break;
                            case JobStatus.Failure:
                                break;
                            case JobStatus.Aborted:
                                break;
                        }
                    }
                }
                catch (Exception)
                {
                    retValue = false;
                }
                finally
                {
                    this._ftps.StatusEvent -= this.ftp_StatusEvent;
                    this._ftps.ListReadyEvent -= this.ftp_ListReadyEvent;
                }
            }

            return retValue;
        }

        /// <summary>
        /// Method to write the config file to the IED.
        /// </summary>
        /// <param name="remote">
        /// The remote file name of the config file.
        /// </param>
        /// <param name="local">
        /// The locla file name of the config file.
        /// </param>
        /// <returns>
        /// Returns true if the operation is sucess,faise if it failed.
        /// </returns>
        private bool WriteFileToRemoteServer(string remote, string local)
        {
            bool retValue = false;
            if (this._ftps != null)
            {
                try
                {
                    this._ftps.StatusEvent += this.ftp_StatusEvent;
                    this._ftps.WriteReadyEvent += this.ftp_WriteReadyEvent;
                    // Reset before starting the write so an earlier Set does not release the wait
                    // at once.
                    this._ftpsWriteMre.Reset();
                    this._ftps.WriteFile(local, remote);
                    bool result = this._ftpsWriteMre.WaitOne();

                    if (result)
                    {
                        // Only Done counts as success.
                        switch (this._ftpsWriteStatus)
                        {
                            case JobStatus.Done:
                                retValue = true;
                                break;
                            case JobStatus.Failure:
                                break;
                            case JobStatus.Aborted:
                                break;
                        }
                    }
                }
                catch (Exception)
                {
                    retValue = false;
                }
                finally
                {
                    this._ftps.StatusEvent -= this.ftp_StatusEvent;
                    this._ftps.WriteReadyEvent -= this.ftp_WriteReadyEvent;
                }
            }

            return retValue;
        }

        /// <summary>
        /// Method to read the file from the IED.
        /// </summary>
        /// <param name="remote">
        /// The remote file name of the config file.
        /// </param>
        /// <param name="local">
        /// The local file name of the config file.
        /// </param>
        /// <returns>
        /// Returns true if the operation is sucess,faise if it failed.
        /// </returns>
        private bool ReadFileFromRemoteServer(string remote, string local)
        {
            bool retValue = false;
            if (this._ftps != null)
            {
                try
                {
                    this._ftps.StatusEvent += this.ftp_StatusEvent;
                    this._ftps.ReadReadyEvent += this.ftp_ReadReadyEvent;
                    // Reset before starting the read so an earlier Set does not release the wait
                    // at once.
                    this._ftpsReadMre.Reset();
                    this._ftps.ReadFile(remote, local);
                    bool result = this._ftpsReadMre.WaitOne();

                    if (result)
                    {
                        // Only Done counts as success.
                        switch (this._ftpsReadStatus)
                        {
                            case JobStatus.Done:
                                retValue = true;
                                break;
                            case JobStatus.Failure:
                                break;
                            case JobStatus.Aborted:
                                break;
                        }
                    }
                }
                catch (Exception)
                {
                    retValue = false;
                }
                finally
                {
                    this._ftps.StatusEvent -= this.ftp_StatusEvent;
                    this._ftps.ReadReadyEvent -= this.ftp_ReadReadyEvent;
                }
            }

            return retValue;
        }

        /// <summary>
        /// Method to get the username or password from the project database.PD_IEDValue property table.EVTUsername and 
        /// EVTPassword properties have the values.
        /// </summary>
        /// <param name="nso">
        /// The structure object.
        /// </param>
        /// <param name="userName">
        /// The out user name.
        /// </param>
        /// <param name="passWord">
        /// The pass word.
        /// </param>
        /// <param name="dispatcher">
        /// The dispatcher. for CRW or EVT or ICT. if cannot understand the dispather we cannot update the user name and password
        /// </param>
        private void GetUserNameAndPasswordFromProjectDataBase(
            IPCMNavigatorStructureObject nso,
            ref string userName,
            ref string passWord,
            ConPackUtilities.ConnPackDispatcher dispatcher)
        {
            // Creates the property table on first use so the lookups below have a table to read.
            if (!nso.Dso.HasPropertyTable(@"PD_IEDValue"))
                nso.Dso.CreatePropertyTable(@"PD_IEDValue");

            // The dispatcher is a flag set, and only the EVT bit is tested here.
            if ((dispatcher & ConPackUtilities.ConnPackDispatcher.EVT) == ConPackUtilities.ConnPackDispatcher.EVT)
            {
                if (nso.Dso.HasProperty(@"EVTUsername", @"PD_IEDValue") && nso.Dso.HasProperty(@"EVTPassword", @"PD_IEDValue"))
                {
                    userName = nso.Dso.GetPropertyValue(@"EVTUsername", @"PD_IEDValue").ToString();
                    passWord = nso.Dso.GetPropertyValue(@"EVTPassword", @"PD_IEDValue").ToString();
                }
            }

            // These assignments run in order, so a CRW session overrides ICT, and ICT overrides
            // EVT. If none applies, the caller's values are left unchanged.
            if (ConPackUtilities.IsIedCompareOngoing(nso))
            {
                userName = nso.Dso.GetPropertyValue(@"ICTUsername", @"PD_IEDValue").ToString();
                passWord = nso.Dso.GetPropertyValue(@"ICTPassword", @"PD_IEDValue").ToString();
            }

            if (ConPackUtilities.IsCRWOngoing(nso))
            {
                userName = nso.Dso.GetPropertyValue(@"CRWUsername", @"PD_IEDValue").ToString();
                passWord = nso.Dso.GetPropertyValue(@"CRWPassword", @"PD_IEDValue").ToString();
            }
        }

        /// <summary>
        /// Method to change the directory to parent directory.
        /// </summary>
        /// <returns>
        /// Returns parent directory name.
        /// </returns>
        private string ChangeToParentDirectory()
        {
            // An empty string is returned when there is no client or CdUp fails. The failure is
            // reported only through a tool message.
            string retValue = string.Empty;

            if (this._ftps != null)
            {
                try
                {
                    retValue = this._ftps.CdUp();
                }
                catch (Exception e)
                {
                    new PCMToolMessage(string.Format("Failed to change directory: {0}", e), Category.Communication);
                }
            }

            return retValue;
        }

        /// <summary>
        /// Method to remove the directory from the IED.
        /// </summary>
        /// <param name="dirName">
        /// The directory name.
        /// </param>
        /// <returns>
        /// Returns true if the operation is sucess,faise if it failed.
        /// </returns>
        private bool RemoveDirectoryFromRemoteServer(string dirName)
        {
            bool retValue = false;

            // A null or empty name is rejected without contacting the device.
            if (this._ftps != null && !string.IsNullOrEmpty(dirName))
            {
                try
                {
                    this._ftps.RemoveDir(dirName);
                    retValue = true;
                }
                catch (Exception e)
                {
                    retValue = false;
                    new PCMToolMessage(string.Format("Failed to remove directory: {0}", e), Category.Communication);
                }
            }

            return retValue;
        }

        /// <summary>
        /// Method to rename the directory from the IED.
        /// </summary>
        /// <param name="fromFileName">
        /// The from file Name.
        /// </param>
        /// <param name="toFileName">
        /// The to file Name.
        /// </param>
        /// <returns>
        /// Returns true if the operation is sucess,faise if it failed.
        /// </returns>
        private bool RenameFile(string fromFileName, string toFileName)
        {
            bool retValue = false;

            if (this._ftps != null)
            {
                try
                {
                    this._ftps.Rename(fromFileName, toFileName);
                    retValue = true;
                }
                catch (Exception e)
                {
                    retValue = false;
                    new PCMToolMessage(string.Format("Failed to rename file: {0}", e), Category.Communication);
                }
            }

            return retValue;
        }

        /// <summary>
        /// Method to cancel the FTP transfer 
        /// </summary>
        /// <returns>
        /// Returns true if the operation is sucess,faise if it failed.
        /// </returns>
        private bool CancelTransfer()
        {
            bool retValue = false;

            if (this._ftps != null)
            {
                try
                {
                    this._ftps.CancelTransfer();
                    retValue = true;
                }
                catch (Exception e)
                {
                    retValue = false;
                    new PCMToolMessage(string.Format("Failed to Cancel the operation: {0}", e), Category.Communication);
                }
            }

            return retValue;
        }

        /// <summary>
        /// Method to get the current directory name from the IED.
        /// </summary>
        /// <returns>
        /// Returns a directory name.
        /// </returns>
        private string GetCurrentDirectory()
        {
            // An empty string is returned when there is no client or the query fails. The failure
            // is reported only through a tool message.
            string retValue = string.Empty;

            if (this._ftps != null)
            {
                try
                {
                    retValue = this._ftps.CurrentDir();
                }
                catch (Exception e)
                {
                    new PCMToolMessage(string.Format("Failed to get current directory: {0}", e), Category.Communication);
                }
            }

            return retValue;
        }


        #region FTpHelper Base Members


        /// <summary>
        /// Method to connect to the remote device
        /// </summary>
        /// <param name="nso">
        /// The remote device structure object.
        /// </param>
        /// <param name="host">
        /// The remote device host name.
        /// </param>
        /// <param name="userName">
        /// The remote device user name.
        /// </param>
        /// <param name="passWord">
        /// The remote device password.
        /// </param>
        /// <param name="dispatcher">
        /// The dispatcher.
        /// </param>
        /// <param name="displayInvalidCredentialsMessage">
        /// The display Credentials Message.
        /// </param>
        /// <returns>
        /// returns true if it is connected false on failure.
        /// </returns>
        public override bool CreateAndConnect(IPCMNavigatorStructureObject nso, string host, ref string userName, ref string passWord, ConPackUtilities.ConnPackDispatcher dispatcher, bool displayInvalidCredentialsMessage)
        {
            this.ThrowIfDisposed();
            var authenticate = false;

            if (this._ftps == null)
            {
                var ftpManager = (ICommunicationManager)nso.Kernel.GetServiceTool("CommunicationManager");
                this._ftps = ftpManager.GetFtpClient();
                // Stored credentials are read only when a new client is created. On the retry
                // above the client still exists, so the credentials just entered in the dialog are
                // not replaced by the project database values.
                GetUserNameAndPasswordFromProjectDataBase(nso, ref userName, ref passWord, dispatcher);
                // The handler is attached before Connect because certificate validation happens
                // during the connect handshake.
                this._ftps.CertificateValidationEvent += new CertificateValidationEventHandler(_ftp_CertificateValidationEvent);
            }

            try
            {
                this._ftps.Connect(host, userName, passWord);
                // The wait handles are created only after a successful connect. Read, Write and
                // List wait on them.
                this._ftpsReadMre = new System.Threading.ManualResetEvent(false);
                this._ftpsWriteMre = new System.Threading.ManualResetEvent(false);
                this._ftpsListMre = new System.Threading.ManualResetEvent(false);
                // After a successful connect the certificate prompt is no longer needed, so the
                // handler is detached here.
                this._ftps.CertificateValidationEvent -= new CertificateValidationEventHandler(_ftp_CertificateValidationEvent);

                this.FireMyEvent(new UpdateEventEventArgs(5, UpdateEventEventArgs.UpdateStatus.OK, this._resourceManager.GetString("connSuccess")));
                return true;
            }
            catch (ConnectionException ex)
            {
                //Added to retry Authentication when previous password fails.
                if (ex.ExceptionType == ConnectionException.Type.AuthenticationDenied)
                {
                    var showIndialogHeader = false;
                    if (displayInvalidCredentialsMessage)
                    {
                        MessageBox.Show(this._resourceManager.GetString(@"inValidCredentials"), this._resourceManager.GetString(@"ftpCaption"), MessageBoxButtons.OK);
                        showIndialogHeader = true;
                    }

                    var result = this.ShowAuthenticateDialog(nso, ref userName, ref passWord, showIndialogHeader);
                    if (result == IEDUMDialogResult.Success)
                    {
                        // The retry passes true, so every further denial shows the
                        // invalid-credentials message again and asks the service tool for a
                        // refreshed login. The loop ends when the dialog does not return Success
                        // or when a connect succeeds.
                        authenticate = this.CreateAndConnect(nso, host, ref userName, ref passWord, dispatcher,true);
                    }
                }

                if (!authenticate && this._ftps != null)
                {
                    this._ftps.CertificateValidationEvent -= new CertificateValidationEventHandler(_ftp_CertificateValidationEvent);
                    // Disposing and clearing the client makes the next call build a fresh client
                    // and reload the stored credentials.
                    this._ftps.Dispose();
                    this._ftps = null;
                    this.FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, this._resourceManager.GetString("connectionFailed")));
                    new PCMToolMessage(string.Format("{0} {1}", this._resourceManager.GetString("connectionToIEDFailed"), ex.ExceptionType), Category.Warning);
                }

                return authenticate;
            }
            catch (SslException sslEx)
            {
                this.FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, this._resourceManager.GetString("connectionFailed")));
                new PCMToolMessage(string.Format("{0} {1}", this._resourceManager.GetString("sslException"), sslEx.ExceptionType), Category.Warning);
                this._ftps.CertificateValidationEvent -= new CertificateValidationEventHandler(_ftp_CertificateValidationEvent);
                this._ftps.Dispose();
                this._ftps = null;
                return false;
            }
            catch (Exception e)
            {
                this.FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, this._resourceManager.GetString("connectionFailed")));
                new PCMToolMessage(string.Format("{0} {1}", this._resourceManager.GetString("connectionToIEDFailed"), e.Message), Category.Warning);
                this._ftps.CertificateValidationEvent -= new CertificateValidationEventHandler(_ftp_CertificateValidationEvent);
                this._ftps.Dispose();
                this._ftps = null;
                return false;
            }
        }

        /// <summary>
        /// Method for reading the file from the IED
        /// </summary>
        /// <param name="remote">
        /// The remote file name.
        /// </param>
        /// <param name="local">
        /// The local file name.
        /// </param>
        /// <returns>
        /// returns true if it is read from IED false on failure.
        /// </returns>
        public override bool ReadFileFromIed(string remote, string local)
        {
            this.ThrowIfDisposed();
            // 7 follows the 5 reported on connect, and transfer progress then runs from 7 to 94.
            this.FireMyEvent(new UpdateEventEventArgs(7, UpdateEventEventArgs.UpdateStatus.OK, this._resourceManager.GetString("startRead")));
            bool retVal = this.ReadFileFromRemoteServer(remote, local);

            if (retVal)
            {
                this.FireMyEvent(new UpdateEventEventArgs(96, UpdateEventEventArgs.UpdateStatus.OK, this._resourceManager.GetString("fileReadSucceeded")));
            }
            else
            {
                this.FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.OK, this._resourceManager.GetString("fileReadFailed")));
            }

            return retVal;
        }

        /// <summary>
        /// Method for writting the file to the IED.
        /// </summary>
        /// <param name="remote">
        /// The name of the remote file.
        /// </param>
        /// <param name="local">
        /// The local name of the remote file.
        /// </param>
        /// <returns>
        /// returns true if the opertion is sucessfully finished, return false on failure.
        /// </returns>
        public override bool WriteFileToIed(string remote, string local)
        {
            this.ThrowIfDisposed();
            // 7 follows the 5 reported on connect, and transfer progress then runs from 7 to 94.
            this.FireMyEvent(new UpdateEventEventArgs(7, UpdateEventEventArgs.UpdateStatus.OK, this._resourceManager.GetString("startWrite")));

            bool retVal = this.WriteFileToRemoteServer(remote, local);
            if (retVal)
            {
                this.FireMyEvent(new UpdateEventEventArgs(95, UpdateEventEventArgs.UpdateStatus.OK, this._resourceManager.GetString("fileWriteSucceeded")));
            }
            else
            {
                this.FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, this._resourceManager.GetString("fileWriteFailed")));
            }

            return retVal;
        }

        /// <summary>
        /// Method to get the file list from the IED.
        /// </summary>
        /// <param name="fileNameMask">
        /// The filename mask.
        /// </param>
        /// <returns>
        /// returns the string array having the list of file. 
        /// </returns>
        public override List<string> GetFileList(string fileNameMask)
        {
            this.ThrowIfDisposed();

            List<string> procFiles = new List<string>();
            if (this._ftps != null)
            {
                bool result = this.ProcessFile();
                if (result)
                {
                    // An empty mask returns the listed collection itself, not a copy. A mask
                    // without * is matched as a case-insensitive suffix, so "xml" matches
                    // "config.xml".
                    if (string.IsNullOrEmpty(fileNameMask) || fileNameMask == "*.*")
                    {
                        procFiles = this._files;
                    }
                    else if (fileNameMask.Contains(@"*"))
                    {
                        // Example: "cfg*.xml" splits into "cfg" and ".xml" and matches names that
                        // start with the first part and end with the second, ignoring case.
                        // "*.scd" keeps only the suffix test, and "*" returns every name.
                        var filter = fileNameMask.Split('*');
                        if (filter.Length >= 2)
                        {
                            foreach (var fileItem in this._files)
                            {
                                if (!string.IsNullOrEmpty(filter[0]) && !string.IsNullOrEmpty(filter[1]))
                                {
                                    if (fileItem.StartsWith(filter[0], StringComparison.InvariantCultureIgnoreCase) &&
                                        fileItem.EndsWith(filter[1], StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        procFiles.Add(fileItem);
                                    }
                                }
                                else if (!string.IsNullOrEmpty(filter[0]) && string.IsNullOrEmpty(filter[1]))
                                {
                                    if (fileItem.StartsWith(filter[0], StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        procFiles.Add(fileItem);
                                    }
                                }
                                else if (string.IsNullOrEmpty(filter[0]) && !string.IsNullOrEmpty(filter[1]))
                                {
                                    //If *.scd is given then ignore the first one and search for the other
                                    if (fileItem.EndsWith(filter[1], StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        procFiles.Add(fileItem);
                                    }
                                }
                                else if (string.IsNullOrEmpty(filter[0]) && string.IsNullOrEmpty(filter[1]))
                                {
                                    // if * is only a filter then add all files and return
                                    procFiles = this._files;
                                }
                            }
                        }
                    }
                    else
                    {
                        //fileNameMask was an extension to be searched for
                        procFiles.AddRange(this._files.Where(fileItem => fileItem.EndsWith(fileNameMask, StringComparison.InvariantCultureIgnoreCase)));
                        return procFiles;
                    }
                }
                else
                {
                    new PCMToolMessage(@"Failed to list the files", Category.Communication);
                }
            }

            return procFiles;
        }
        /// <summary>
        /// Method to close the communication established between devices.
        /// </summary>
        /// <returns>
        /// Returns true if the ftp operation success. return false if failed.
        /// </returns>
        public override bool Close()
        {
            this.ThrowIfDisposed();
            bool retVal = false;

            if (this._ftps != null)
            {
                try
                {
                    
                    this._ftps.Disconnect();
                    retVal = true;
                }
                catch (TransferException)
                {
                    // A TransferException means a transfer is still running, so the user decides
                    // whether to cut it off. Answering No leaves the connection open and the
                    // client kept, so Close can be called again.
                    DialogResult abortTransfer = MessageBox.Show(this._resourceManager.GetString(@"ftpTransfer"), this._resourceManager.GetString(@"ftpCaption"), MessageBoxButtons.YesNo);
                    if (abortTransfer == DialogResult.Yes)
                    {
                        this._ftps.ForceDisconnect();
                        retVal = true;
                    }
                }
                catch (Exception)
                {
                    // Any other failure while disconnecting falls back to a forced disconnect and
                    // is counted as closed.
                    this._ftps.ForceDisconnect();
                    retVal = true;
                }
                finally
                {
                    if (retVal)
                    {
                        this.FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Completed, this._resourceManager.GetString("connClose")));
                        // The wait handles are dropped with the client, and the next successful
                        // CreateAndConnect creates new ones.
                        this._ftpsReadMre = null;
                        this._ftpsWriteMre = null;
                        this._ftpsListMre = null;
                        this._ftps.Dispose();
                        this._ftps = null;
                    }
                    else
                    {
                        this.FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Completed, this._resourceManager.GetString("connCloseFailed")));
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Method to change the current directory to different directory
        /// </summary>
        /// <param name="dirName">
        /// The directory name.
        /// </param>
        /// <returns>
        /// Returns true if the directory change operation is success.
        /// </returns>
        public override bool ChangeDirectory(string dirName)
        {
            this.ThrowIfDisposed();
            bool retVal = false;

            // A null or empty name is rejected without contacting the device.
            if (this._ftps != null && !string.IsNullOrEmpty(dirName))
            {
                try
                {
                    this._ftps.Cd(dirName);
                    retVal = true;
                }
                catch (Exception e)
                {
                    retVal = false;
                    new PCMToolMessage(string.Format("Failed to change directory: {0}", e), Category.Communication);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Method to create the directory in remote device.
        /// </summary>
        /// <param name="dirName">
        /// The directory name.
        /// </param>
        /// <returns>
        /// returns true if the directory chnages successfully.
        /// </returns>
        public override bool CreateDirectory(string dirName)
        {
            this.ThrowIfDisposed();
            bool retVal = false;

            if (this._ftps != null && !string.IsNullOrEmpty(dirName))
            {
                try
                {
                    this._ftps.CreateDir(dirName);
                    retVal = true;
                }
                catch (Exception e)
                {
                    retVal = false;
                    new PCMToolMessage(string.Format("Failed to create directory: {0}", e), Category.Communication);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Method to delete the file from the remote device.
        /// </summary>
        /// <param name="fileName">
        /// The name of the file to be deleted.
        /// </param>
        /// <returns>
        /// Returns true if the file is deleted successfully.
        /// </returns>
        public override bool DeleteFile(string fileName)
        {
            this.ThrowIfDisposed();
            bool retVal = false;

            // A null or empty name is rejected without contacting the device.
            if (this._ftps != null && !string.IsNullOrEmpty(fileName))
            {
                try
                {
                    this._ftps.DelFile(fileName);
                    retVal = true;
                }
                catch (Exception e)
                {
                    retVal = false;
                    new PCMToolMessage(string.Format("Failed to delete file: {0}", e), Category.Communication);
                }
            }

            return retVal;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Throws if the PCMftp object has been disposed.
        /// </summary>
        private void ThrowIfDisposed()
        {
            if (this._disposed)
            {
                throw new ObjectDisposedException(@"PCMFtpClinet");
            }
        }

        /// <summary>
        /// Method to dispose PCM FTP client and the communication manager object.
        /// </summary>
        /// <param name="disposing">
        /// The disposing.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Repeated Dispose calls do nothing.
            if (this._disposed)
                return;

            if (disposing)
            {
                if (this._ftps != null)
                {
                    // Disconnects without the transfer prompt that Close shows.
                    this._ftps.ForceDisconnect();
                    this._ftps.Dispose();
                }

                if (this._resourceManager != null)
                {
                    // Releases the resource manager passed to the constructor.
                    this._resourceManager.ReleaseAllResources();
                }

                this._files = null;
            }

            // Set on both paths, so a call with disposing false also marks the object disposed.
            this._disposed = true;

            base.Dispose(disposing);
        }
        #endregion
    }
}
