using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Resources;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM;
using DRAVEVIO.PCM.Tools.IEDUM.BusinessObjects;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.FTPHelper
{
    /// <summary>
    /// A helper class aimed to extend .Net FTPClient.
    /// Added GetFileList for verifying the file upload
    /// Overwrote FTPDownload and FTPUpload for error handling
    /// </summary>
    internal class RIOFtpClient : FtpHelperBase
    {
        #region Member variables
       
        /// Remote port of the control connection.
        private const int RemotePort = 21;
        
        /// Number of bytes received or sent in the last transfer step.
        private int _bytes;

        /// <summary>Client socket.</summary>
        private Socket _clientSocket;

        /// <summary>Second socket for data transfers.</summary>
        private Socket _cSocket;
        
        /// Return value of a server cmd.
        private int _retValue;

        /// Determines whether to display response messages of server.
        private bool _debug;
        
        /// Response data.
        private string _reply;
        
        /// Receive and send buffer.
        private readonly byte[] _buffer = new byte[BlockSize];
        
        private readonly Encoding _ascii = Encoding.ASCII;

        /// <summary>Size of packets to send.</summary>
        private const int BlockSize = 512;

        /// Holds the number of attempts for ReadFTPLine, this member is introduced for
        /// increasing the number of attempts for each time ReadFTPLine needs to wait for
        /// a new read (validate that the current line is not the last one), specifically during data transfer.
        private int _readFtpLineNoDataCount;

        /// Holds the resource manager including all resources and resource strings, which is needed
        /// for writing ObjectType-specific user dialogs (localized resource strings).
        private readonly ResourceManager _resourceManager;

        /// To detect redundant calls
        private bool _disposed;

        #endregion 
        #region Constructor
        /// <summary>
        /// Initializes FTP client for white-listed IED's.
        /// </summary>
        public RIOFtpClient(ResourceManager resourceManager)
        {
        // The manager is owned from here on: Dispose calls ReleaseAllResources on it.
        _resourceManager = resourceManager;
        }

        #endregion 
        #region Methods
        /// <summary>
        /// Sets the server to Binary or ASCII mode for transfers.
        /// </summary>
        /// <param name="mode">
        /// A value of true sets transfer mode to Binary,
        /// A value of false sets transfer mode to ASCII.
        /// </param>
        private void SetBinaryMode(bool mode)
        {
            if(mode)
                SendFTPCommand("TYPE I");
            else
                SendFTPCommand("TYPE A");

            if ( _retValue != 200 )
                throw new Exception(_resourceManager.GetString("ftpClientError") +" "+ _reply.Substring(4));
        }

        /// <summary>
        /// Sets debugging mode.
        /// </summary>
        /// <param name="debugOn">true for enabling debugging, false otherwise.</param>
        private void SetDebugMode(bool debugOn)
        {
            _debug = debugOn;
        }

        /// <summary>
        /// Reads Line from the server.
        /// </summary>
        /// <returns>String consisting of the line.</returns>
        private string ReadFTPLine()
        {
            string result= string.Empty;

            // Interact with the server until no data is available for 150 ms
            int daterverResponseTime = 0;
            // A read ends only after 150 ms with no new bytes, as six idle 25 ms polls. Any
            // arriving data restarts that window, so a long reply keeps the loop going.
            while (daterverResponseTime < 150)
            {
                Thread.Sleep(25);
                if (_clientSocket.Available > 0)
                {
                    // Pickup all incoming bytes and convert to a string
                    _bytes = _clientSocket.Receive(_buffer, _buffer.Length, 0);
                    result  += _ascii.GetString(_buffer, 0, _bytes);

                    // Reset timeout counter since more data can be on its way
                    daterverResponseTime = 0;
                }
                else
                {
                    daterverResponseTime = daterverResponseTime+25;
                }
            }

            string[] lines = result.Split(new[] {'\n'});
            // The reply ends in CRLF, so splitting on '\n' leaves an empty last element and the
            // final complete line sits at Length-2. For example, "220 Ready\r\n" gives ["220
            // Ready\r", ""]. The '\r' stays on the line, so _reply.Substring(4) texts end with it.
            result = result.Length > 2 ? lines[lines.Length - 2] : lines[0];
			
			// Check if no complete reply line has been received
			// Try again a few times
            if (result.Length < 4 || result.Substring(3, 1) != " ")
            {
				// Only a completely empty read counts against the retry budget and triggers the
				// ping. A partial or multi-line reply just reads again without counting.
				if(result == "")
				{
				    var remoteIp = ((IPEndPoint)_clientSocket.RemoteEndPoint).Address.ToString();

				    IPStatus pingResult;
                    // An unreachable device fails at once with the ping status, so the code
                    // doesn't wait out all 60 rounds.
                    if (!CanPing(remoteIp, out pingResult)) throw new PingException(pingResult.ToString());

					// The limit is 60 empty rounds. Each round is at least 150 ms of idle polling
					// plus the 150 ms sleep below, so it gives up after roughly 18 s or more of
					// silence. The counter is reset by ReadFTPReply and after any complete line.
					if (_readFtpLineNoDataCount >=60)  // 60 * 150 = 9000
					{
						throw new SocketException((int)SocketError.NoData);
					}
                    Thread.Sleep(150);
                    _readFtpLineNoDataCount ++;
				}
                // Each retry starts a fresh read, and the text collected in this call is not
                // carried over.
                return ReadFTPLine();
            }

            // A complete reply line has been read
            _readFtpLineNoDataCount = 0;

            if (_debug)
            {
                // Every received line except the empty piece after the last '\n' is logged, so
                // multi-line replies show in full.
                for (int i = 0; i < lines.Length - 1; i++)
                {
                    new PCMToolMessage(lines[i], Category.Communication);
                }
            }
            return result;
        }

        /// <summary>
        /// Sends a command to the server, and marks the position of a response of it.
        /// </summary>
        /// <param name="command">Command to be send.</param>
        private void SendFTPCommand(string command)
        {
            // Commands are sent as ASCII with CRLF, so characters outside ASCII in names become
            // '?'.
            var b = Encoding.ASCII.GetBytes((command + "\r\n").ToCharArray());
            _clientSocket.Send(b, b.Length, 0);
            // Every command blocks until its reply is read, so _retValue and _reply always
            // describe this command afterwards.
            ReadFTPReply();
        }

        /// <summary>
        /// Open a data socket for writing/reading information.
        /// </summary>
        private void CreateDataSocket()
        {
            // PASV must precede every RETR, STOR and NLST, because each transfer uses its own new
            // data connection.
            SendFTPCommand("PASV");

            if ( _retValue != 227 )
                throw new Exception(_resourceManager.GetString("ftpClientError") + " " + _reply.Substring(4));
            
            // Split reply to get IP and port information
            int index1 = _reply.IndexOf('(');
            int index2 = _reply.IndexOf(')');
            string ipData = _reply.Substring(index1+1,index2-index1-1);

            // PASV response starts with code, description, and then
            // a comma-delimited list of IP address and port number. so
            // let's split this info into tokens
            int[] parts = new int[6];
            int len = ipData.Length;
            int partCount = 0;
            string buffer="";

            // The reply is tokenised by hand: digits build a number, a comma or the last character
            // ends it, and any other character, spaces included, rejects the reply.
            for (int i = 0; i < len && partCount <= 6; i++)
            {
                // Only the text between the first '(' and the first ')' is parsed, so a reply
                // without parentheses fails here.
                char ch = char.Parse(ipData.Substring(i, 1));
                if (char.IsDigit(ch)) buffer += ch;
                else if(ch != ',')
                    throw new Exception(_resourceManager.GetString("ftpClientError") + " Malformed PASV reply: " + _reply);
                if (ch == ',' || i + 1 == len)
                {
                    try
                    {
                        parts[partCount++] = int.Parse(buffer);
                        buffer = "";
                    }
                    catch(Exception)
                    {
                        throw new Exception(_resourceManager.GetString("ftpClientError") + " Malformed PASV reply: " + _reply);
                    }
                }
            }

            // We just want the IP information to create the data
            // socket, so put it into one variable
            string ipAddress = parts[0] + "." + parts[1] + "." +
              parts[2] + "." + parts[3];

            // Our port is calculated by multiplying the first of
            // the final two port parts by 256 and then adding the
            // second as so.
            int port = (parts[4] << 8) + parts[5];

            _cSocket = new Socket(AddressFamily.InterNetwork,
                        SocketType.Stream, ProtocolType.Tcp);
            // A stalled data transfer throws after 60 s instead of blocking forever.
            _cSocket.ReceiveTimeout = 60000;    // 60 seconds
            _cSocket.SendTimeout = 60000;       // 60 seconds

            var ep = new IPEndPoint(IPAddress.Parse(ipAddress), port);
            try
            {
                _cSocket.Connect(ep);
                if (_debug)
                    new PCMToolMessage("Data Socket connected", Category.Communication);
            }
            catch (Exception)
            {
                throw new Exception(_resourceManager.GetString("ftpClientError") + " " + _resourceManager.GetString("RemoteServerConnectionFailed"));
            }
        }

        /// <summary> 
        /// Reads response from command connection. 
        /// </summary>
        private void ReadFTPReply()
        {
            // Each reply gets the full empty-read budget, whatever earlier replies used up.
            _readFtpLineNoDataCount = 0;
            _reply = ReadFTPLine();
            // ReadFTPLine only returns lines of at least four characters, so the code prefix and
            // Substring(4) are always in range.
            _retValue = int.Parse(_reply.Substring(0, 3));
        }

        /// <summary>
        /// Gets the size of a file on the ftp server.
        /// </summary>
        /// <param name="fileName">Name of file to get size of (on server).</param>
        /// <returns>Size of file.</returns>
        private long GetFileSize(string fileName)
        {
            SendFTPCommand("SIZE " + fileName);
            long filesize;
            if(_retValue == 213)
            {
                filesize = long.Parse(_reply.Substring(4));
            }
            else
            {
                throw new Exception(_resourceManager.GetString("ftpClientError") + " " + _reply.Substring(4));
            }
            return filesize;
        }

        /// <summary>
        /// Logs onto the server.
        /// </summary>
        /// <param name="ip">remote server IP address.</param>       
        private void ConnectToIED(string ip)
        {
            _clientSocket = new Socket(AddressFamily.InterNetwork,
                        SocketType.Stream, ProtocolType.Tcp);
            // The control connection throws after 60 s of blocked send or receive.
            _clientSocket.ReceiveTimeout = 60000;    // 60 seconds
            _clientSocket.SendTimeout = 60000;       // 60 seconds
            var ep = new IPEndPoint(IPAddress.Parse(ip), RemotePort);
            try
            {
                _clientSocket.Connect(ep);
            }
            catch (Exception)
            {
                throw new Exception(_resourceManager.GetString("ftpClientError") + " " + _resourceManager.GetString("couldNotConnect") + "\n" + _resourceManager.GetString("checkCommunication"));
            }

            // The server must greet with 220 before USER may be sent. Any other greeting closes
            // the session and throws.
            ReadFTPReply();
            if ( _retValue != 220 )
            {
                Close();
                throw new Exception(_resourceManager.GetString("ftpClientError") + " " + _reply.Substring(4) + "\n" + _resourceManager.GetString("ftpReserved"));
            }
            if (_debug)
                new PCMToolMessage("Connected to "+ip, Category.Communication);
        }

        /// <summary>
        /// Authenticate the User account
        /// </summary>
        /// <param name="iedNavigatorStructureObject"></param>
        /// <param name="ipNumber"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="silentMode"> Connecting the IED in silent mode while
        /// performing poll</param>
        /// <param name="dispatcher">Dispatcher</param>
        /// <returns></returns>
        public bool AuthenticateFTPSession(IPCMNavigatorStructureObject iedNavigatorStructureObject, string ipNumber, ref string username,
            ref string password, bool silentMode, ConPackUtilitiesRIO.ConnPackDispatcher dispatcher)
        {
            // The property table is created first so the HasProperty and GetPropertyValue lookups
            // below have a table to read.
            if (!iedNavigatorStructureObject.Dso.HasPropertyTable("PD_IEDValue"))
                iedNavigatorStructureObject.Dso.CreatePropertyTable("PD_IEDValue");
            // ConnPackDispatcher is a flag set. Stored EVT credentials are used only when both the
            // EVT username and password exist.
            if ((dispatcher & ConPackUtilitiesRIO.ConnPackDispatcher.EVT) == ConPackUtilitiesRIO.ConnPackDispatcher.EVT)
            {
                if (iedNavigatorStructureObject.Dso.HasProperty("EVTUsername", "PD_IEDValue") &&
                    iedNavigatorStructureObject.Dso.HasProperty("EVTPassword", "PD_IEDValue"))
                {
                    username = iedNavigatorStructureObject.Dso.GetPropertyValue("EVTUsername", "PD_IEDValue").ToString();
                    password = iedNavigatorStructureObject.Dso.GetPropertyValue("EVTPassword", "PD_IEDValue").ToString();
                }
            }
            // Credential sources are applied in order EVT, then ICT, then CRW, so a later ongoing
            // operation overrides an earlier one. ICT and CRW values are read without checking
            // that the properties exist.
            if(ConPackUtilitiesRIO.IsIedCompareOngoing(iedNavigatorStructureObject))
            {
                username = iedNavigatorStructureObject.Dso.GetPropertyValue("ICTUsername", "PD_IEDValue").ToString();
                password = iedNavigatorStructureObject.Dso.GetPropertyValue("ICTPassword", "PD_IEDValue").ToString();
            }
            if (ConPackUtilitiesRIO.IsCRWOngoing(iedNavigatorStructureObject))
            {
                username = iedNavigatorStructureObject.Dso.GetPropertyValue("CRWUsername", "PD_IEDValue").ToString();
                password = iedNavigatorStructureObject.Dso.GetPropertyValue("CRWPassword", "PD_IEDValue").ToString();
            }
            if(!AuthenticateFTPSession(iedNavigatorStructureObject, ipNumber, ref username, ref password, silentMode))
            {
                return false;
            }
            return true;            
        }

        /// <summary>
        /// Check if ping to the IP is Successful
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        private static bool CanPing(string ipAddress, out IPStatus result)
        {
            result = IPStatus.Unknown;
            // An empty address returns false and leaves the status as Unknown.
            if (String.IsNullOrEmpty(ipAddress)) return false;
            var data = Encoding.ASCII.GetBytes("xthisispingdatafromfiiedconpackx");
            var ping = new Ping();
            var options = new PingOptions();

            // The device gets 1500 ms to answer a single echo request.
            var reply = ping.Send(ipAddress, 1500, data, options);
            if (reply != null)
            {
                result = reply.Status;
                if (reply.Status == IPStatus.Success) return true;
            }
            return false;
        }

        /// <summary>
        /// Authenticate the User account
        /// </summary>
        /// <param name="iedNavigatorStructureObject"></param>
        /// <param name="ipNumber"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="silentMode">Connecting the IED in silent mode while
        /// performing poll</param>
        /// <returns></returns>
        private bool AuthenticateFTPSession(IPCMNavigatorStructureObject iedNavigatorStructureObject, string ipNumber, ref string username,
            ref string password, bool silentMode)
        {
            if(iedNavigatorStructureObject.Kernel != null && iedNavigatorStructureObject.Kernel.DebugModeEnabled)
                SetDebugMode(true);
            if (String.IsNullOrEmpty(ipNumber)) return false;

            try
            {
                FireMyEvent(new UpdateEventEventArgs(1, UpdateEventEventArgs.UpdateStatus.OK, _resourceManager.GetString("connectToIED")));
                new PCMToolMessage("Connectiong to: " + ipNumber, Category.Communication);
                ConnectToIED(ipNumber);
                FireMyEvent(new UpdateEventEventArgs(2, UpdateEventEventArgs.UpdateStatus.OK, _resourceManager.GetString("connected")));
            }
            catch (Exception e)
            {
                new PCMToolMessage("FTP Connection to IED failed." + e.Message, Category.Communication);
                FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, _resourceManager.GetString("connectionToIEDFailed")));
                Cleanup(); 
                return false;
            }
            try
            {
                FireMyEvent(new UpdateEventEventArgs(3, UpdateEventEventArgs.UpdateStatus.OK, _resourceManager.GetString("beginAuth")));
                var attempt = 0;
                // The given credentials are tried 5 times on the same connection, 1 s apart,
                // before prompting or giving up.
                while (attempt < 5)
                {
                    try
                    {
                        FTPAuthentication(username, password);
                        break;
                    }
                    catch
                    {
                        attempt ++;
                        Thread.Sleep(1000);
                    }
                }
                if (attempt >=5)
                    throw new Exception(_resourceManager.GetString("FtpConnectionFailure"));
            }
            catch (Exception e)
            {
                // In silent mode a failed login never opens a dialog and simply returns false.
                if (silentMode)
                {
                    new PCMToolMessage("Login to IED failed.", Category.Communication);
                    FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, _resourceManager.GetString("loginFailed")));
                    return false;
                }
                bool retry = true;
                var changePassword = false;
                // Without the IEDUM service the code falls back to the local PasswordDialog.
                var iedUm = (IIEDUMServiceTool)iedNavigatorStructureObject.Kernel.GetServiceTool("IEDUMServiceTool");
                if (iedUm != null)
                { 
                    // The loop has no limit; it ends only on a successful login, a cancelled
                    // dialog or a failed reconnect.
                    while (retry)
                    {
                        try
                        {
                            // Each prompt first drops the old session, waits 2 s and reconnects.
                            // The USER/PASS exchange therefore always starts right after a fresh
                            // 220 greeting.
                            Cleanup();
                            Thread.Sleep(2000);
                            new PCMToolMessage("Connecting to: " + ipNumber, Category.Communication);
                            this.ConnectToIED(ipNumber);
                        }
                        catch (Exception ex)
                        {
                            new PCMToolMessage("FTP Connection to IED failed." + ex.Message, Category.Communication);
                            FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, _resourceManager.GetString("connectionToIEDFailed")));
                            Cleanup(); 
                            return false;
                        }
                        retry = false;
                        IUser user;
                        IEDUMDialogResult dialogResult;
                        // After the first rejected entry the login type switches from ftpLogin to
                        // defLogin for all later prompts.
                        if (!changePassword)
                            dialogResult = iedUm.GetUser(iedNavigatorStructureObject.Dso.GuidValue.ToString(), LoginType.ftpLogin, out user, false);
                        else
                            dialogResult = iedUm.GetUser(iedNavigatorStructureObject.Dso.GuidValue.ToString(), LoginType.defLogin, out user, false);

                        if (dialogResult == IEDUMDialogResult.OK)
                        {
                            if (!string.IsNullOrEmpty(user.Name) && !string.IsNullOrEmpty(user.Password.PasswordValue))
                            {
                                try
                                {
                                    FTPAuthentication(user.Name, user.Password.PasswordValue);
                                    username = user.Name;
                                    password = user.Password.PasswordValue;
                                    try
                                    {
                                        // Working credentials are stored only into DHT properties
                                        // that already exist. A failure while storing is ignored
                                        // so it can't undo a successful login.
                                        if (iedNavigatorStructureObject.Dso.HasPropertyTable("PD_IEDValue"))
                                        {
                                            if (iedNavigatorStructureObject.Dso.HasProperty("DHTPassword", "PD_IEDValue"))
                                            {
                                                iedNavigatorStructureObject.Dso.SetPropertyValue("DHTPassword", "PD_IEDValue", user.Password.PasswordValue);
                                            }
                                            if (iedNavigatorStructureObject.Dso.HasProperty("DHTUsername", "PD_IEDValue"))
                                            {
                                                iedNavigatorStructureObject.Dso.SetPropertyValue("DHTUsername", "PD_IEDValue", user.Name);
                                            }
                                        }
                                    }
                                    catch { }
                                }
                                catch
                                {
                                    // The message shows the text of the first automatic failure,
                                    // not of the rejected dialog entry.
                                    MessageBox.Show(_resourceManager.GetString("loginFailed")
                                        + "\n" + e.Message
                                        , _resourceManager.GetString("ftpRead"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                                    retry = true;
                                    changePassword = true;

                                }
                            }
                            else
                            {
                                MessageBox.Show(_resourceManager.GetString("loginFailed")
                                    + "\n" + e.Message
                                    , _resourceManager.GetString("ftpRead"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                                retry = true;
                                changePassword = true;
                            }
                        }
                        else
                        {
                            new PCMToolMessage("Login to IED failed.", Category.Communication);
                            FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, _resourceManager.GetString("authCancelled")));
                            Cleanup(); 
                            return false;
                        }
                    }
                }
                else
                {
                    var passwordDialog = new PasswordDialog { StartPosition = FormStartPosition.CenterParent };
                    while (retry)
                    {
                        try
                        {
                            Cleanup();
                            Thread.Sleep(2000);
                            new PCMToolMessage("Connecting to: " + ipNumber, Category.Communication);
                            this.ConnectToIED(ipNumber);
                        }
                        catch (Exception ex)
                        {
                            new PCMToolMessage("FTP Connection to IED failed." + ex.Message, Category.Communication);
                            FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, _resourceManager.GetString("connectionToIEDFailed")));
                            Cleanup(); 
                            return false;
                        }
                        retry = false;
                        passwordDialog.ShowDialog();
                        if (passwordDialog.DialogResult == DialogResult.OK)
                        {
                            try
                            {
                                FTPAuthentication(passwordDialog.GetUserName(), passwordDialog.GetPassword());
                                username = passwordDialog.GetUserName();
                                password = passwordDialog.GetPassword();
                                try
                                {
                                    if (iedNavigatorStructureObject.Dso.HasPropertyTable("PD_IEDValue"))
                                    {
                                        if (iedNavigatorStructureObject.Dso.HasProperty("DHTPassword", "PD_IEDValue"))
                                        {
                                            iedNavigatorStructureObject.Dso.SetPropertyValue("DHTPassword", "PD_IEDValue", passwordDialog.GetPassword());
                                        }
                                        if (iedNavigatorStructureObject.Dso.HasProperty("DHTUsername", "PD_IEDValue"))
                                        {
                                            iedNavigatorStructureObject.Dso.SetPropertyValue("DHTUsername", "PD_IEDValue", passwordDialog.GetUserName());
                                        }
                                    }
                                }
                                catch { }
                            }
                            catch
                            {
                                MessageBox.Show(passwordDialog,
                                        _resourceManager.GetString("loginFailed")
                                        + "\n" + e.Message
                                        , _resourceManager.GetString("ftpRead"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                                retry = true;
                            }
                        }
                        else
                        {
                            new PCMToolMessage("Login to IED failed.", Category.Communication);
                            FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, _resourceManager.GetString("authCancelled")));
                            Cleanup(); 
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Send the IED the username and password.
        /// </summary>
        /// <param name="username">User name in the IED.</param>
        /// <param name="pass">user password in the IED.</param>
        private void FTPAuthentication(string username, string pass)
        {
            if (_debug) 
                new PCMToolMessage("USER " + username, Category.Communication);

            SendFTPCommand("USER "+username);
            // 230 after USER means the login is already complete and PASS is skipped. 331 means a
            // password is required.
            if(_retValue != 331 && _retValue != 230 )
            {
                throw new Exception(_resourceManager.GetString("ftpClientError") + " "+ _reply.Substring(4));
            }
            if(_retValue != 230)
            {
                if (_debug)
                    new PCMToolMessage("PASS xxx", Category.Communication);

                SendFTPCommand("PASS "+pass);
                // 202 (superfluous) is accepted as a successful login as well as 230.
                if(_retValue != 230 && _retValue != 202)
                {
                    throw new Exception(_resourceManager.GetString("ftpClientError") + " "+ _reply.Substring(4));
                }
            }
        }

        /// <summary>
        /// This is the generic FtpDownload method, which can be used for
        /// transfering a specific file from FTP client, and resuming transfer.
        /// </summary>
        /// <param name="remFileName">The name of the file that is to be transfered</param>
        /// <param name="locFile">The name of the location you want to save this file</param>
        /// <param name="resume">true to resume previous tranfer, false to start at the beggining</param>
        /// <param name="minPercents">minimum progress value</param>
        /// <param name="maxPercents">maximum progress value</param>
        private void FTPDownload(string remFileName, string locFile, bool resume,
                            int minPercents, int maxPercents)
        {
            // determine path to store file
            string locFileName = locFile;
            
            // Set binary mode.
            SetBinaryMode(true);

            // determine path to store file
            if(locFileName.Equals(""))
            {
                // An empty local name means the remote name is used as the local path, relative to
                // the process working directory.
                locFileName = remFileName;
            }

            // delete old file
            if (File.Exists(locFileName))
                File.Delete(locFileName);

            //create stream for writing data to the local file.
            if(!File.Exists(locFileName))
            {
                Stream st= File.Create(locFileName);
                st.Close();
            }
            var output = new FileStream(locFileName, FileMode.Open);
            try
            {
            if(_debug)
                new PCMToolMessage("File stream open", Category.Communication);

            // open data socket
            CreateDataSocket();

            // if resuming, set stream to file size
            if(resume)
            {
                // open stream to write to file
                long offset = output.Length;
                if(offset > 0)
                {
                    SendFTPCommand("REST "+offset);
                    if(_retValue != 350)
                    {
                        offset = 0;
                    }
                }
                if(offset>0)
                {
                    if(_debug)
                    {
                        new PCMToolMessage("seeking to " + offset, Category.Communication);
                    }
                    long npos = output.Seek(offset,SeekOrigin.Begin);
                    if (_debug)
                        new PCMToolMessage("new pos=" + npos, Category.Communication);
                }

            }
            SendFTPCommand("RETR "+remFileName);
            // Any code of 300 or above from RETR is a failure. The local file has already been
            // truncated, and the output stream and data socket are closed before throwing.
            if(_retValue >= 300)
            {
                output.Close();
                if(_cSocket.Connected)
                {
                    _cSocket.Close();
                    _cSocket = null;
                    if (_debug)
                        new PCMToolMessage("Data socket closed", Category.Communication);
                }
                // A 550 gets " 550" appended to the message, so callers can tell it apart from
                // other failures by text alone.
                if(_retValue == 550)
                {
                    throw new Exception(_resourceManager.GetString("ftpClientError") + " " + _reply.Substring(4) +" 550");
                }
                throw new Exception(_resourceManager.GetString("ftpClientError") + " "+ _reply.Substring(4));
            }

            // Download progress is paced against a fixed 300000 bytes, not the real file size.
            // 300000 / 512 = 585 blocks, and with the range 6..95 that is 585 / 89 = 6 blocks per
            // percent step. maxPercents must be greater than minPercents, otherwise the division
            // throws.
            var resp = 300000/_buffer.Length;
            var number = 0;
            var numbersToProgress = 0;
            var progress = minPercents;
            numbersToProgress = Convert.ToInt32(resp / (maxPercents - minPercents));
            while (true)
            {
                if (number >= numbersToProgress)
                {
                    // During the loop progress stops at maxPercents - 1, and maxPercents itself is
                    // only reported after the final reply.
                    if (progress < maxPercents)
                    {
                        FireMyEvent(new UpdateEventEventArgs(progress, UpdateEventEventArgs.UpdateStatus.OK, _resourceManager.GetString("FileReadInProgress")));
                        progress = progress + 1;
                    }
                    number = 0;
                }
                number ++;
                _bytes = _cSocket.Receive(_buffer, _buffer.Length, 0);
                output.Write(_buffer,0,_bytes);
                // A zero-byte receive means the server closed the data connection, which ends the
                // file. Writing those zero bytes first does nothing.
                if(_bytes <= 0)
                {
                    break;
                }
            }
            }
            finally
            {
                output.Close();
            }
            if(_debug)
                new PCMToolMessage("File stream closed", Category.Communication);

            if(_cSocket.Connected)
            {
                _cSocket.Close();
                _cSocket = null;
                if (_debug)
                    new PCMToolMessage("Data socket closed", Category.Communication);
            }

            // A 1xx reply to RETR/STOR is only preliminary. The final 226/250 arrives after the
            // data connection is closed, so it must be read after closing _cSocket, not before. If
            // the reply was already 2xx, no further line is read.
            if(_retValue < 200)
            {
                ReadFTPReply();
                if(_retValue != 226 && _retValue != 250)
                {
                    throw new Exception(_resourceManager.GetString("ftpClientError")+ " "+ _reply.Substring(4));
                }
            }
            FireMyEvent(new UpdateEventEventArgs(maxPercents, UpdateEventEventArgs.UpdateStatus.OK, _resourceManager.GetString("FtpTransactionSuccess")));
               
           
        }


       /// <summary>
       /// This is the generic FtpUpload method, which can be used for
       /// transfering a specific file to FTP servrr, and resuming transfer.
       /// </summary>
       /// <param name="remoteFileName">The name of the file that is to be transfered</param>
       /// <param name="locFileName">The name of the location you want to save this file</param>
       /// <param name="resume">true to resume previous tranfer, false to start at the beggining</param>
       /// <param name="minPercents">minimum progress value</param>
       /// <param name="maxPercents">maximum progress value</param>
        private void FTPUpload(string remoteFileName, string locFileName, bool resume, int minPercents, int maxPercents)
        {
            //  Set binary mode.
            SetBinaryMode(true);

            // Check file.
            if (!File.Exists(locFileName))
            {
                throw new Exception(_resourceManager.GetString("ftpClientError") + " " + _resourceManager.GetString("LocalFilesNotExist") );
            }

            // open data socket
            CreateDataSocket(); 

            // if resuming, set write position to end-of-file
            long offset=0;
            if(resume)
            {
                try
                {
                    offset = GetFileSize(remoteFileName);
                }
                catch
                {
                    offset = 0;
                }
            }
            // REST is sent only when resuming found a positive remote size. If the server refuses
            // with anything but 350, the upload falls back to starting at offset 0.
            if(offset > 0)
            {
            
                SendFTPCommand("REST " + offset); // allow resume of transfer
                if(_retValue != 350)
                {
                    offset =0;
                }
            }
            // Only the file name part is sent, so the upload lands in the server's current
            // directory as set by ChangeDirectory, whatever path remoteFileName carries.
            SendFTPCommand("STOR "+ Path.GetFileName(remoteFileName));
            if(_retValue >= 300)
            {

                throw new Exception(_reply.Substring(4));
            }
            var input = new FileStream(locFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            if(offset != 0)
            {
                input.Seek(offset,SeekOrigin.Begin);
            }
            new PCMToolMessage("Uploading file " + locFileName + " to " + remoteFileName, Category.Communication);
            // send file
            var fi=new FileInfo(locFileName);
            long fileSize=fi.Length;
            long resp = fileSize/_buffer.Length;

            var number = 0;
            var progress = minPercents;
            // Blocks per percent step come from the real local size. A 102400-byte file is 200
            // blocks, and 200 / (94 - 8) = 2. Files under (max - min) * 512 bytes give 0, which
            // fires an event on every block until maxPercents - 1.
            var numbersToProgress = Convert.ToInt32(resp / (maxPercents - minPercents));
            while((_bytes=input.Read(_buffer, 0, _buffer.Length))>0)
            {
                if (number >= numbersToProgress)
                {
                    if (progress < maxPercents)
                    {
                        FireMyEvent(new UpdateEventEventArgs(progress, UpdateEventEventArgs.UpdateStatus.OK, _resourceManager.GetString("FileWriteInProgress")));
                        progress = progress + 1;
                    }
                    number = 0;
                }
                number++;
              _cSocket.Send(_buffer,_bytes,0);
            }
            

            // close streams

            input.Close();
            if(_debug)
                new PCMToolMessage("File stream closed", Category.Communication);

            // Closing the data connection is what marks end-of-file for the server on STOR, so it
            // has to happen before the final reply is read.
            if(_cSocket.Connected)
            {
                _cSocket.Close();
                _cSocket = null;
                if (_debug)
                    new PCMToolMessage("Data socket closed", Category.Communication);
            }

            if(_retValue < 200)
            {
                ReadFTPReply();
                if(_retValue != 226 && _retValue != 250)
                {
                    throw new Exception(_resourceManager.GetString("ftpClientError") + " "+ _reply.Substring(4));
                }
            }
            FireMyEvent(new UpdateEventEventArgs(maxPercents, UpdateEventEventArgs.UpdateStatus.OK, _resourceManager.GetString("FtpTransactionSuccess")));
        }
        /// <summary>
        /// Releases unmanaged resources used by FTP Client and optionally reclaims managed resources.
        /// </summary>
        public  void Cleanup()
        {
            // Cleanup throws once disposed, so Dispose must call it before setting _disposed.
            ThrowIfDisposed();

            // Clean up if we're connected
            if(_cSocket!=null)
            {
                _cSocket.Close();
                _cSocket=null;
            }
            if(_clientSocket!=null)
            {
                _clientSocket.Close();
                _clientSocket=null;
                if (_debug)
                    new PCMToolMessage("Socket closed", Category.Communication);            
            }
        }

        #endregion
        #region Public interface

        /// <summary>
        /// Authenticate the user and initialize the communication with IED
        /// </summary>
        /// <param name="host">.</param>
        /// <param name="userName">The IED user name.</param>
        /// <param name="passWord">The IED user password.</param>
        /// <param name="dispatcher">The dispatcher to indicate which configuration/disturbnance</param>
        /// <param name="silentMode"> Connecting the IED in silent mode while performing poll</param>
        /// <param name="nso">.</param>
        /// <returns></returns>
        public override bool CreateAndConnect(IPCMNavigatorStructureObject nso, string host, ref string userName,
            ref string passWord, ConPackUtilitiesRIO.ConnPackDispatcher dispatcher, bool silentMode)
        {
            ThrowIfDisposed();

            bool result;
            try
            {
                // Any exception during connect or login ends as false, so callers only see the
                // events and the return value.
                result = AuthenticateFTPSession(nso, host, ref userName, ref passWord, silentMode, dispatcher);
            }
            catch (Exception)
            {
                result = false; 
            }
            return result;
        }
        /// <summary>
        /// Reads a file from the IED
        /// </summary>
        /// <param name="remote">The remote file.</param>
        /// <param name="local">The local file.</param>
        /// <returns></returns>
        public override bool ReadFileFromIed(string remote, string local)
        {
            ThrowIfDisposed();

            bool result = false;
            try
            {
                FireMyEvent(new UpdateEventEventArgs(5,
                    UpdateEventEventArgs.UpdateStatus.OK,
                    _resourceManager.GetString("startRead")));

                // Progress plan: 5 at start, 6..95 during transfer, 96 on success, 100 with Failed
                // on error.
                FTPDownload(remote, local, false, 6, 95);
                result = true;
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Reading the file failed. " + ex.Message, Category.Communication);
                result = false;
            }
            if (result)
            {
                FireMyEvent(new UpdateEventEventArgs(96, UpdateEventEventArgs.UpdateStatus.OK, _resourceManager.GetString("fileReadSucceeded")));
            }
            else
            {
                FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, _resourceManager.GetString("fileReadFailed")));
            }
            return result;
        }
        /// <summary>
        /// Writes File to IED
        /// </summary>
        /// <param name="remote">The remote file.</param>
        /// <param name="local">The local file.</param>
        /// <returns></returns>
        public override bool WriteFileToIed(string remote, string local)
        {
            ThrowIfDisposed();

            bool result = false;
            try
            {
                FireMyEvent(new UpdateEventEventArgs(7, 
                    UpdateEventEventArgs.UpdateStatus.OK, 
                    _resourceManager.GetString("startWrite")));

                // Progress plan: 7 at start, 8..94 during transfer, 95 on success, 100 with Failed
                // on error.
                FTPUpload(remote, local, false, 8, 94);
                result = true;
            }
            catch (Exception)
            {
                result = false; ;
            }
            if (result)
            {
                FireMyEvent(new UpdateEventEventArgs(95,
                    UpdateEventEventArgs.UpdateStatus.OK,
                    _resourceManager.GetString("fileWriteSucceeded")));
            }
            else
            {
                FireMyEvent(new UpdateEventEventArgs(100,
                    UpdateEventEventArgs.UpdateStatus.Failed,
                    _resourceManager.GetString("fileWriteFailed")));
            }
            return result;
        }

        /// <summary>
        /// Returns a list of Files from the FTP server.
        /// </summary>
        /// <param name="fileNameMask">File name or file name mask (like *.dat).
        /// universal file name mask for all files, use only *.*
        /// extension file name mask (all files with .evt extensions), use only *.evt</param>
        /// <returns></returns>
        public override List<string> GetFileList(string fileNameMask)
        {
            ThrowIfDisposed();
            //OPEN CONNECTION
            CreateDataSocket();

            if(String.IsNullOrEmpty(fileNameMask))
                SendFTPCommand("NLST");
            else
                SendFTPCommand("NLST " + fileNameMask);

            if(_retValue >= 300)
            {
                // 550 from NLST is treated as "no matching files" and returns an empty list rather
                // than failing.
                if(_retValue == 550)
                {
                    return new List<string>();
                }
                // Handle other FTP status codes.
                throw new Exception(_resourceManager.GetString("ftpClientError") + " "+ _reply.Substring(4));
            }
            var strbFileData = string.Empty;    
            // Interact with server until no data is available for 5 seconds.
            var serverResponseTime = 0;   
            // Before entering the loop, Read once to avoid situation where 
            // IED has not even started to respond. 
            Thread.Sleep(50); 
            // The listing is complete only after 5 s with no data on the data socket, so every
            // call takes at least that long.
            while (serverResponseTime < 5000)     
            {
                if (_cSocket.Available > 0)
                {
                    // Pickup all incoming bytes and convert to a string.
                    _bytes = _cSocket.Receive(_buffer, _buffer.Length, 0);
                    strbFileData  += _ascii.GetString(_buffer, 0, _bytes);

                    // Reset timeout counter since more data can be on its way.
                    serverResponseTime = 0;
                    Thread.Sleep(50);
                }
                else
                {
                    Thread.Sleep(200);
                    serverResponseTime = serverResponseTime+200;
                }
            }
            if(_cSocket != null && _cSocket.Connected)
            {
                _cSocket.Close();
                _cSocket = null;
                if (_debug)
                    new PCMToolMessage("Data socket closed", Category.Communication);
            }

            // If the 226/250 already arrived together with the 150, ReadFTPLine returned it as the
            // last line. Reading again here would then wait for a reply that never comes.
            if(_retValue != 226 && _retValue != 250)
            {
                ReadFTPReply();
                if(_retValue != 226 && _retValue != 250)
                {
                    throw new Exception(_resourceManager.GetString("ftpClientError") + " "+ _reply.Substring(4));
                }
            }
            // Output is normalised to '\n' and trimmed. An empty listing gives a list holding one
            // empty string, not an empty list.
            var listFiles = new List<string>(strbFileData.Trim().Replace("\r\n","\n").Split('\n'));
            return listFiles;
        }

        /// <summary>
        /// Disconnect the ftp session
        /// </summary>
        /// <returns></returns>
        public override bool Close()
        {
            ThrowIfDisposed();

            var result = true;
            try
            {
                // close the connection.
                if (_clientSocket != null)
                {
                    // QUIT is only sent while a control connection exists, so Close may be called
                    // after a failed connect.
                    SendFTPCommand("QUIT");
                }
                Cleanup();

                if (_debug)
                    new PCMToolMessage("Closed", Category.Communication);
            }
            catch (Exception)
            {
                new PCMToolMessage("Failed to Closed Ftp Connection", Category.Communication);
                result = false; 
            }
            return result;
        }

        /// <summary>
        /// Change the current directory on the remote machine
        /// </summary>
        /// <param name="dirName"></param>
        /// <returns>True if succesfull else False</returns>
        public override bool ChangeDirectory(string dirName)
        {
            ThrowIfDisposed();

            var result = true;
            // "." is rejected without contacting the server and reported as false.
            if (dirName.Equals("."))
            {
                return false;
            }
            try
            {    
                SendFTPCommand("CWD "+dirName);
                // Only 250 counts as success; any other reply is logged and returns false.
                if(_retValue != 250)
                {
                    throw new Exception(_resourceManager.GetString("ftpClientError") + " "+ _reply.Substring(4));
                }
            }
            catch (Exception e)
            {
                new PCMToolMessage(e.Message, Category.Communication);
                result = false;
            }
            return result;
        }
        
        /// <summary>
        /// Create a new directory on the remote machine
        /// </summary>
        /// <param name="dirName"></param>
        /// <returns>True if succesfull else False</returns>
        public override bool CreateDirectory(string dirName)
        {
            ThrowIfDisposed();

            var result = true;
            if (dirName.Equals("."))
            {
                return false;
            }
            try
            {
                SendFTPCommand("MKD " + dirName);
                
                if (_retValue != 257 && _retValue != 250)
                {
                    throw new Exception(_resourceManager.GetString("ftpClientError") + " " + _reply.Substring(4));
                }
            }
            catch (Exception e)
            {
                new PCMToolMessage(e.Message, Category.Communication);
                result = false;
            }
            return result;
        }
        
        /// <summary>
        /// delete a file on the remote machine
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns>True if succesfull else False</returns>
        public override bool DeleteFile(string fileName)
        {
            ThrowIfDisposed();

            var result = true;
            try
            {
                SendFTPCommand("DELE "+fileName);
                // Only 250 counts as a successful delete.
                if(_retValue != 250)
                {
                    throw new Exception(_resourceManager.GetString("ftpClientError") + " " + _reply.Substring(4));
                }
            }
            catch (Exception e)
            {
                new PCMToolMessage(e.Message, Category.Communication);
                result = false;
            }
            return result;
        }									  
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Checks if this helper is disposed, and if this is what its supposed to do.
        /// </summary>
        private void ThrowIfDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("TigerFtpClinet");
            }
        }

        /// <summary>
        /// Supports a simple IDisposable pattern.
        /// Suppresses the finalize, since all non-managed memory is freed, and disposes
        /// managed ressources (if there are).
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed) return;

            if (disposing)
            {
                // Sockets are closed while _disposed is still false, because Cleanup checks it.
                Cleanup();

                if (_resourceManager != null)
                {
                    // This instance releases the ResourceManager handed to its constructor, so the
                    // manager must not be shared beyond this client's lifetime.
                    _resourceManager.ReleaseAllResources();
                }
            }

            // Later public calls throw ObjectDisposedException, and a repeated Dispose returns
            // early.
            _disposed = true;           
            base.Dispose(disposing);
        }
        #endregion
    }
}
