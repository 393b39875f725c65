/*
 * Implements a minimal FTP client over raw TCP sockets that connects to a device on port 21, logs
 * in with stored or user-supplied credentials, and then moves files, lists names and manages
 * directories. Every command goes through SendFTPCommand, which writes one CRLF-terminated line
 * and then calls ReadFTPReply, so _retValue holds the three-digit code and _reply the final reply
 * line; each caller branches on those two fields. Transfers use passive mode: CreateDataSocket
 * sends PASV and connects _cSocket to the control host at the announced port, then the caller
 * sends RETR, STOR or NLST, moves bytes over _cSocket, closes it and reads the completion reply if
 * one is still pending. CreateAndConnect must succeed before the other operations, since they all
 * use _clientSocket, and Close sends QUIT and releases both sockets. Progress is reported through
 * FireMyEvent as percentages, with 100 and Failed marking a failed operation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM;
using DRAVEVIO.PCM.Tools.IEDUM.BusinessObjects;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.FTPHelper
{
    /// <summary>
    /// Summary description for FTPClient.
    /// </summary>
    internal class TigerFtpClient : FtpHelperBase
    {
        //Hold the active data socket until the it
        //completes its job.

        //Hold the clientSocket till the end of the 
        //FTP secction
        private const int RemotePort = 21;
        /// <summary>
        /// Size of the shared transfer buffer and the most bytes read per Receive or Read call; it
        /// is also the block size the progress counters divide by.
        /// </summary>
        private const int BlockSize = 512;
        //Buffer for data transfer
        private readonly byte[] _buffer = new byte[BlockSize];
        private readonly Encoding _ascii = Encoding.ASCII;
        /// <summary>
        /// Byte count from the most recent Receive or Read, kept as a field and overwritten by
        /// every read.
        /// </summary>
        private int _bytes;
        /// <summary>
        /// Control connection; null until ConnectToIED runs and again after Cleanup.
        /// </summary>
        private Socket _clientSocket;
        /// <summary>
        /// Data connection for one transfer; created by CreateDataSocket and closed and set to null
        /// once the transfer's data has been moved.
        /// </summary>
        private Socket _cSocket;
        /// <summary>
        /// Three-digit code of the last reply, parsed in ReadFTPReply; callers compare it right
        /// after each SendFTPCommand.
        /// </summary>
        private int _retValue;
        private bool _debug;
        /// <summary>
        /// Last complete line of the last reply, such as "227 Entering Passive Mode (...)";
        /// Substring(4) gives the server text after the code and separator.
        /// </summary>
        private string _reply;
        /// <summary>
        /// Counts empty reads across the recursive ReadFTPLine calls for one reply; ReadFTPReply
        /// resets it before each reply and ReadFTPLine resets it on success.
        /// </summary>
        private int _readFtpLineNoDataCount;

        /// <summary>
        /// Supplies the localized message texts used in exceptions and progress events; Dispose
        /// calls ReleaseAllResources on it.
        /// </summary>
        private readonly ResourceManager _resourceManager;

        public TigerFtpClient(ResourceManager resourceManager)
        {
            _resourceManager = resourceManager;
        }

        /// <summary>
        /// Sends commands to change the FTP Data Transfer mode between 
        /// Binary and ASCII
        /// </summary>
        /// <param name="mode"></param>
        private void SetBinaryMode(bool mode)
        {
            if (mode)
            {
                SendFTPCommand("TYPE I");
            }
            else
            {
                SendFTPCommand("TYPE A");
            }

            // 200 is the only accepted reply; anything else throws with the server's text after
            // the code.
            if (_retValue != 200)
            {
                throw new Exception(_resourceManager.GetString("ftpClientError") + " " + _reply.Substring(4));
            }
        }

        /// <summary>
        /// Once on, ReadFTPLine and the socket and transfer steps log verbose messages.
        /// </summary>
        private void SetDebugMode(bool debugOn)
        {
            _debug = debugOn;
        }

        /// <summary>
        /// Reads FPT Server reply after sending a command
        /// </summary>
        /// <returns></returns>
        private string ReadFTPLine()
        {                   
            // Collects text from the control socket until it stays quiet, keeps the last complete
            // line and, if that line is not a final reply, waits and reads again recursively.
            string result = string.Empty;

            // Polls every 25 ms; loop grows by 25 per empty poll and drops to 0 whenever data
            // arrives, so the loop ends after six empty polls in a row, about 150 ms of silence.
            var loop = 0;
            while (loop < 150)
            {
                Thread.Sleep(25);

                if (_clientSocket.Available > 0)
                {
                    // At most 512 bytes per Receive; longer replies arrive over several polls and
                    // are concatenated.
                    _bytes = _clientSocket.Receive(_buffer, _buffer.Length, SocketFlags.None);
                    result += _ascii.GetString(_buffer, 0, _bytes);

                    loop = 0;
                }
                else
                {
                    loop += 25;
                }
            }

            // Splitting on LF leaves each line with its trailing CR and an empty element after the
            // last LF, so the following line takes lines[Length-2]: for "230-Hi\r\n230 OK\r\n" it
            // yields "230 OK\r", the final line of a multi-line reply.
            var delimiter = new[] { '\n' };
            var lines = result.Split(delimiter);

            //removes FTP session logout message if received with simple one line ReadFTPLine...
            result = result.Length > 2 ? lines[lines.Length - 2] : lines[0];

            //if not all lines/bytes have been received read the missing lines
            if (result.Length < 4 || result.Substring(3, 1) != " ")
            {
                // A final reply line has a space at index 3, as in "230 OK"; a hyphen there or a
                // line shorter than four characters means the reply is not complete. When nothing
                // at all arrived, the host is pinged: a failed ping throws PingException with the
                // status, otherwise the method sleeps 150 ms and counts one more empty round
                // before reading again.
                if (result == "") //empty records should be avoided...
                {
                    // The ping targets the same address the control socket is connected to.
                    string IPAddress = ((IPEndPoint)_clientSocket.RemoteEndPoint).Address.ToString();
                    IPStatus ipStatus;
                    if (!CanPing(IPAddress, out ipStatus)) 
                        throw new PingException(ipStatus.ToString());
                    else
                    {
                        // Each empty round costs at least 150 ms of polling plus the 150 ms sleep,
                        // so 60 rounds give up after roughly 18 seconds with a NoData
                        // SocketException.
                        if (_readFtpLineNoDataCount >= 60)
                        {
                            throw new SocketException((int)SocketError.NoData);
                        }
                        else
                        {
                            Thread.Sleep(150);
                            _readFtpLineNoDataCount++;
                        }
                    }

                }

                // Recursion depth is bounded by the 60-round limit only for empty reads;
                // incomplete but non-empty text recurses without counting.
                return ReadFTPLine();
            }

            // Reached only with a final reply line, so the empty-read counter starts fresh for the
            // next reply.
            _readFtpLineNoDataCount = 0;
            if (_debug)
            {
                // Logs every received line, skipping the empty element that follows the last LF.
                for (var i = 0; i < lines.Length - 1; i++) { new PCMToolMessage(lines[i], Category.Verbose); }
            }

            // The returned line may still end in CR; ReadFTPReply reads only the first three
            // characters, and long.Parse in GetFileSize accepts the trailing CR as whitespace.
            return result;
        }

        /// <summary>
        /// sends a FTP command to controly the status of the FTP transfer
        /// </summary>
        /// <param name="command"></param>
        private void SendFTPCommand(string command)
        {
            // A CR or LF inside the argument would split one call into several commands on the
            // control connection, so such input is refused before anything is sent.
            if (command.IndexOfAny(new[] { '\r', '\n' }) >= 0)
            {
                throw new Exception(_resourceManager.GetString("ftpClientError") + " Invalid line break in FTP command");
            }

            // FTP commands end with CRLF.
            var message = command + "\r\n";

            var sendBytes = Encoding.ASCII.GetBytes(message.ToCharArray());
            _clientSocket.Send(sendBytes, sendBytes.Length, SocketFlags.None);

            // The reply is read immediately so _retValue and _reply always describe this command
            // when the caller checks them.
            ReadFTPReply();
        }

        private void CreateDataSocket()
        {
            // A 227 reply carries the data endpoint as six comma-separated numbers in parentheses,
            // "(h1,h2,h3,h4,p1,p2)".
            SendFTPCommand("PASV");

            if (_retValue != 227)
            {
                throw new Exception(_resourceManager.GetString("ftpClientError") + " " + _reply.Substring(4));
            }

            // Takes the text between the first "(" and the first ")" of the reply.
            var opening = _reply.IndexOf('(');
            var closing = _reply.IndexOf(')');
            var stringAddress = _reply.Substring(opening + 1, closing - opening - 1);
            var addressParts = new int[6];
            var addressPartLength = stringAddress.Length;
            var addressPartIndex = 0;
            var address = "";
            // Accumulates digits and closes a number at each comma or at the last character.
            // "192,168,1,10,4,1" gives {192,168,1,10,4,1}; a space or other character throws
            // "Malformed PASV reply", an empty number as in ",," fails int.Parse, and a seventh
            // number overruns the array; both of the last two are rethrown as malformed.
            for (var i = 0; i < addressPartLength && addressPartIndex <= 6; i++)
            {
                // Each one-character substring is turned into its char for the digit and comma
                // checks.
                var ch = char.Parse(stringAddress.Substring(i, 1));

                if (char.IsDigit(ch))
                    address += ch;
                else if (ch != ',')
                {
                    throw new Exception(_resourceManager.GetString("ftpClientError") + " Malformed PASV reply: " + _reply);
                }

                // A number is complete at a comma or at the last character, which has no comma
                // after it.
                if (ch == ',' || i + 1 == addressPartLength)
                {
                    try
                    {
                        addressParts[addressPartIndex++] = int.Parse(address);
                        address = "";
                    }
                    catch (Exception)
                    {
                        throw new Exception(_resourceManager.GetString("ftpClientError") + " Malformed PASV reply: " + _reply);
                    }

                }
            }

            var port = (addressParts[4] << 8) + addressParts[5];

            // 60-second send and receive timeouts bound each blocking call on the data socket.
            _cSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
                {
                    ReceiveTimeout = 60*1000,
                    SendTimeout = 60*1000
                };

            var ep = new IPEndPoint(((IPEndPoint)_clientSocket.RemoteEndPoint).Address, port);
            try
            {
                _cSocket.Connect(ep);

                if (_debug)
                    new PCMToolMessage("Data Socket connected", Category.Verbose);
            }
            catch (Exception)
            {
                // Any connect failure becomes a generic "Can't connect" error; the original
                // exception text is not kept.
                throw new Exception(_resourceManager.GetString("ftpClientError") + " Can't connect to remote server");
            }
        }

        /// <summary>
        /// Read the reply from the FTP Server
        /// </summary>
        private void ReadFTPReply()
        {
            // Resets the empty-read counter so each reply gets its own 60-round allowance.
            _readFtpLineNoDataCount = 0;

            _reply = ReadFTPLine();
            // The first three characters must be digits; otherwise int.Parse throws
            // FormatException to the caller.
            _retValue = int.Parse(_reply.Substring(0, 3));
        }

        /// <summary>
        /// Gets the file size of a file present on the ftp path
        /// </summary>
        /// <param name="fileName">file name and path from the ftp home for file size request</param>
        /// <returns>returns the file size in bytes</returns>
        private long GetFileSize(string fileName)
        {
            // SIZE expects 213 followed by the byte count.
            SendFTPCommand("SIZE " + fileName);
            long size;
            if (_retValue != 213)
            {
                throw new Exception(_resourceManager.GetString("ftpClientError") + " " + _reply.Substring(4));
            }
            else
            {
                // The count after the code is parsed as the size; a non-numeric text throws
                // FormatException.
                size = long.Parse(_reply.Substring(4));
            }
            return size;
        }

        private void ConnectToIED(string ip)
        {
            // IPv4 control socket with 60-second timeouts; IPAddress.Parse only accepts a literal
            // address and throws for a host name before the connect try block.
            _clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
                {
                    ReceiveTimeout = 60*1000,
                    SendTimeout = 60*1000
                };

            var ep = new IPEndPoint(IPAddress.Parse(ip), RemotePort);
            try
            {
                _clientSocket.Connect(ep);
            }
            catch (Exception)
            {
                throw new Exception(_resourceManager.GetString("ftpClientError") + " " + _resourceManager.GetString("couldNotConnect") + "\n" + _resourceManager.GetString("checkCommunication"));
            }

            // The server greets with 220 when it is ready for a login.
            ReadFTPReply();

            if (_retValue != 220)
            {

                // Close sends QUIT and releases the sockets before the error is thrown.
                Close();
                throw new Exception(_resourceManager.GetString("ftpClientError") + " " + _reply.Substring(4)+ "\n" + _resourceManager.GetString("ftpReserved"));
            }

            if (_debug)
                new PCMToolMessage("Connected to " + ip, Category.Verbose); 
        }

        /// <summary>
        /// Chooses credentials and then runs the private login flow. Precedence is by order of
        /// assignment: EVT values apply only with the EVT flag and both properties present, an
        /// ongoing IED compare overrides them, and an ongoing CRW overrides both; otherwise the
        /// caller's values stay. On success the ref parameters hold the credentials that worked.
        /// </summary>
        public bool AuthenticateFTPSession(IPCMNavigatorStructureObject iedNavigatorStructureObject, string ipNumber, ref string username, ref string password, bool silentMode, ConPackUtilities.ConnPackDispatcher dispatcher)
        {
            // Creates the PD_IEDValue table so the later property checks and writes have a table
            // to work on.
            if (!iedNavigatorStructureObject.Dso.HasPropertyTable("PD_IEDValue"))
                iedNavigatorStructureObject.Dso.CreatePropertyTable("PD_IEDValue");

            // Bit test on the dispatcher flags, so EVT can be combined with other flags.
            if ((dispatcher & ConPackUtilities.ConnPackDispatcher.EVT) == ConPackUtilities.ConnPackDispatcher.EVT)
            {
                if (iedNavigatorStructureObject.Dso.HasProperty("EVTUsername", "PD_IEDValue") &&
                    iedNavigatorStructureObject.Dso.HasProperty("EVTPassword", "PD_IEDValue"))
                {
                    username = iedNavigatorStructureObject.Dso.GetPropertyValue("EVTUsername", "PD_IEDValue").ToString();
                    password = iedNavigatorStructureObject.Dso.GetPropertyValue("EVTPassword", "PD_IEDValue").ToString();
                }
            }
            // ICT and CRW properties are read without HasProperty checks, unlike the EVT case.
            if (ConPackUtilities.IsIedCompareOngoing(iedNavigatorStructureObject))
            {
                username = iedNavigatorStructureObject.Dso.GetPropertyValue("ICTUsername", "PD_IEDValue").ToString();
                password = iedNavigatorStructureObject.Dso.GetPropertyValue("ICTPassword", "PD_IEDValue").ToString();
            }

            if (ConPackUtilities.IsCRWOngoing(iedNavigatorStructureObject))
            {
                username = iedNavigatorStructureObject.Dso.GetPropertyValue("CRWUsername", "PD_IEDValue").ToString();
                password = iedNavigatorStructureObject.Dso.GetPropertyValue("CRWPassword", "PD_IEDValue").ToString();
            }

            // A false result covers an empty address, a connection failure, a failed silent login
            // and a user cancel alike.
            if (!AuthenticateFTPSession(iedNavigatorStructureObject, ipNumber, ref username, ref password, silentMode))
            {
                //User cancels authentication, just close the session
                return false;
            }

            //Authentication successfull
            return true;
        }
        /// <summary>
        /// Sends one ICMP echo with a 1500 ms timeout; an empty address returns false without
        /// pinging and leaves the status Unknown.
        /// </summary>
        private static bool CanPing(string ipAddress, out IPStatus result)
        {
            result = IPStatus.Unknown;

            if (string.IsNullOrEmpty(ipAddress))
                return false;

            var buffer = Encoding.ASCII.GetBytes("xthisispingdatafromfiiedconpackx");
            var pingSender = new Ping();
            var options = new PingOptions();
            var reply = pingSender.Send(ipAddress, 1500, buffer, options);

            // Only IPStatus.Success counts as reachable; other statuses are returned through
            // result for the caller's exception.
            if (reply != null)
            {
                result = reply.Status;
                if (reply.Status == IPStatus.Success)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Authenticate FTP Session
        /// </summary>
        /// <param name="iedNavigatorStructureObject"></param>
        /// <param name="ipNumber"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        private bool AuthenticateFTPSession(IPCMNavigatorStructureObject iedNavigatorStructureObject, string ipNumber, ref string username, ref string password, bool silentMode)
        {
            // Debug mode is switched on from the kernel setting and is not switched off again in
            // this class.
            if (iedNavigatorStructureObject.Kernel != null && iedNavigatorStructureObject.Kernel.DebugModeEnabled)
                SetDebugMode(true);

            // An empty address returns false before any progress event or connection attempt.
            if (string.IsNullOrEmpty(ipNumber))
                return false;

            //Connect
            try
            {
                // Progress steps 1, 2 and 3 mark connecting, connected and login start; a failure
                // reports 100 with Failed.
                FireMyEvent(new UpdateEventEventArgs(1, UpdateEventEventArgs.UpdateStatus.OK, _resourceManager.GetString("connectToIED")));
                new PCMToolMessage("Connectiong to: " + ipNumber, Category.Verbose);
                ConnectToIED(ipNumber);
                FireMyEvent(new UpdateEventEventArgs(2, UpdateEventEventArgs.UpdateStatus.OK, _resourceManager.GetString("connected")));

            }

            catch (Exception exc)
            {
                new PCMToolMessage("FTP Connection to IED failed." + exc.Message, Category.Verbose);
                FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, _resourceManager.GetString("connectionToIEDFailed")));
                // Releases any partly opened socket before returning false.
                Cleanup();
                return false;
            }

            //Authenticate
            try
            {
                FireMyEvent(new UpdateEventEventArgs(3, UpdateEventEventArgs.UpdateStatus.OK, _resourceManager.GetString("beginAuth")));
                // Up to five attempts one second apart on the same connection, each failure
                // swallowed; after the fifth the throw below enters the recovery block.
                var i = 0;
                while (i < 5) // we try to authenticate 5 times
                {
                    try
                    {
                        FTPAuthentication(username, password);
                        break;
                    }
                    catch 
                    {
                        i++;
                        Thread.Sleep(1000);
                    }
                }
                if (i >= 5)
                    throw new Exception("FTPAuthentication failure");
            }
            catch (Exception exc)
            {
                // In silent mode no dialog is shown and the method returns false after reporting
                // the failure.
                if (silentMode)
                {
                    new PCMToolMessage("Login to IED failed.", Category.Verbose);
                    FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, _resourceManager.GetString("loginFailed")));
                    return false;
                }

                //Could not Authenticate. Maybe the password and username does not work or have been changed, get new username and password from user.

                //User login in to the IED, this dialog box is displayed 

                var proceed = true;
                var relogFromScratch = false;

                // If the IEDUMServiceTool is available its user dialog supplies credentials;
                // otherwise the PasswordDialog below does.
                var iedum = (IIEDUMServiceTool)iedNavigatorStructureObject.Kernel.GetServiceTool("IEDUMServiceTool");

                if (iedum != null)
                {
                    /*
                     * For NLM users, username and passwords are stored IEDUM. So If this function is called, then the user is allready logged in.
                     *  Therefore we use the user name and password stored in the IEDUM, for the FTP session.
                     */
                    IUser iedUser = null;
                    // Each pass opens a new control connection after a 2-second pause, so every
                    // retried login starts on a fresh session.
                    while (proceed)
                    {
                        try
                        {
                            Cleanup();
                            Thread.Sleep(2000);
                            new PCMToolMessage("Connecting to: " + ipNumber, Category.Verbose);
                            ConnectToIED(ipNumber);
                        }

                        catch (Exception exc2)
                        {
                            new PCMToolMessage("FTP Connection to IED failed." + exc2.Message, Category.Verbose);
                            FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, _resourceManager.GetString("connectionToIEDFailed")));
                            Cleanup();
                            return false;
                        }

                        // proceed is set back to true only when the supplied credentials are
                        // rejected, so the loop ends on success, on cancel or on a connection
                        // failure.
                        proceed = false;
                        
                        IEDUMDialogResult dr;
                        // The first request uses LoginType.OpenProject; after a rejected login
                        // relogFromScratch switches later requests to LoginType.RenewCertificate.
                        if (!relogFromScratch)
                            dr = iedum.GetUser(iedNavigatorStructureObject.Dso.GuidValue.ToString(), LoginType.OpenProject, out iedUser, false);
                        else
                            dr = iedum.GetUser(iedNavigatorStructureObject.Dso.GuidValue.ToString(), LoginType.RenewCertificate, out iedUser, false);

                        if (dr == IEDUMDialogResult.Ok)
                        {
                            // Both name and password must be non-empty; otherwise the warning is
                            // shown and the loop asks again.
                            if ((!string.IsNullOrEmpty(iedUser.Name)) && (!string.IsNullOrEmpty(iedUser.Password.PasswordValue)))
                            {
                                //store username and password in the nso
                                //this is used when authenticating a region that opens another ied from a differend region...
                                try
                                {
                                    // Throws if the server rejects the credentials, which skips
                                    // the assignments and leads to the warning below.
                                    FTPAuthentication(iedUser.Name, iedUser.Password.PasswordValue);
                                    username = iedUser.Name;
                                    password = iedUser.Password.PasswordValue;
                                    try
                                    {
                                        // The working credentials are written to DHTUsername and
                                        // DHTPassword only where those properties already exist,
                                        // and any error while writing is ignored so it cannot undo
                                        // a successful login.
                                        if (iedNavigatorStructureObject.Dso.HasPropertyTable("PD_IEDValue"))
                                        {
                                            if (iedNavigatorStructureObject.Dso.HasProperty("DHTPassword", "PD_IEDValue"))
                                            {
                                                iedNavigatorStructureObject.Dso.SetPropertyValue("DHTPassword", "PD_IEDValue", iedUser.Password.PasswordValue);
                                            }
                                            if (iedNavigatorStructureObject.Dso.HasProperty("DHTUsername", "PD_IEDValue"))
                                            {
                                                iedNavigatorStructureObject.Dso.SetPropertyValue("DHTUsername", "PD_IEDValue", iedUser.Name);
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                                catch
                                {
                                    // The warning shows the message of the exception that started
                                    // recovery, not that of the latest attempt.
                                    MessageBox.Show(_resourceManager.GetString("loginFailed") + "\n" + exc.Message, _resourceManager.GetString("ftpRead"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    proceed = true;
                                    relogFromScratch = true;
                                }
                            }
                            else
                            {
                                MessageBox.Show(_resourceManager.GetString("loginFailed") + "\n" + exc.Message, _resourceManager.GetString("ftpRead"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                proceed = true;
                                relogFromScratch = true;
                            }
                        }
                        else
                        {
                            // Any dialog result other than Ok is treated as a cancel and ends with
                            // authCancelled.
                            new PCMToolMessage("Login to IED failed.", Category.Verbose);
                            FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, _resourceManager.GetString("authCancelled")));
                            Cleanup();
                            return false;
                        }
                    }

                }
                else
                {
                    // the logon screen for FTP sessions when the user is not logged in through the IEDUM
                    var ftpAuth = new PasswordDialog
                                      {
                                          StartPosition = FormStartPosition.CenterParent
                                      };
                    // The same dialog instance is shown again on each retry.
                    while (proceed)
                    {
                        try
                        {
                            Cleanup();
                            Thread.Sleep(2000);
                            new PCMToolMessage("Connecting to: " + ipNumber, Category.Verbose);
                            ConnectToIED(ipNumber);
                        }

                        catch (Exception exc2)
                        {
                            new PCMToolMessage("FTP Connection to IED failed." + exc2.Message, Category.Verbose);
                            FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, _resourceManager.GetString("connectionToIEDFailed")));
                            Cleanup();
                            return false;
                        }

                        proceed = false;
                        // Modal; the outcome is read from DialogResult afterwards.
                        ftpAuth.ShowDialog();

                        if (ftpAuth.DialogResult == DialogResult.OK)
                        {
                            //store username and password in the nso
                            //this is used when authenticating a region that opens another ied from a different region...
                            try
                            {
                                FTPAuthentication(ftpAuth.GetUserName(), ftpAuth.GetPassword());
                                username = ftpAuth.GetUserName();
                                password = ftpAuth.GetPassword();
                                try
                                {
                                    if (iedNavigatorStructureObject.Dso.HasPropertyTable("PD_IEDValue"))
                                    {
                                        if (iedNavigatorStructureObject.Dso.HasProperty("DHTPassword", "PD_IEDValue"))
                                        {
                                            iedNavigatorStructureObject.Dso.SetPropertyValue("DHTPassword", "PD_IEDValue", ftpAuth.GetPassword());
                                        }
                                        if (iedNavigatorStructureObject.Dso.HasProperty("DHTUsername", "PD_IEDValue"))
                                        {
                                            iedNavigatorStructureObject.Dso.SetPropertyValue("DHTUsername", "PD_IEDValue", ftpAuth.GetUserName());
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                            catch
                            {
                                // The dialog is the owner of the warning; this branch keeps no
                                // relogin flag.
                                MessageBox.Show(ftpAuth, _resourceManager.GetString("loginFailed") + "\n" + exc.Message, _resourceManager.GetString("ftpRead"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                proceed = true;
                            }
                        }
                        else
                        {
                            new PCMToolMessage("Login to IED failed.", Category.Verbose);
                            FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, _resourceManager.GetString("authCancelled")));
                            Cleanup();
                            return false;
                        }
                    }
                }
            }

            // Reached after the first attempts succeed or after the recovery loop logs in.
            return true;
        }

        /// <summary>
        /// Authenticate the FTP session
        /// </summary>
        /// <param name="username"></param>
        /// <param name="pass"></param>
        private void FTPAuthentication(string username, string pass)
        {
            // The user name is logged while the password is masked as "PASS xxx".
            if (_debug)
                new PCMToolMessage("USER " + username, Category.Verbose);
            SendFTPCommand("USER " + username);

            // 331 means a password is needed and 230 means already logged in; any other code
            // throws.
            if (_retValue != 331 && _retValue != 230)
                throw new Exception(_resourceManager.GetString("ftpClientError") + " " + _reply.Substring(4));
            if (_retValue != 230)
            {
                if (_debug)
                    new PCMToolMessage("PASS xxx", Category.Verbose);
                SendFTPCommand("PASS " + pass);
                // Both 230 and 202 are accepted after PASS.
                if (_retValue != 230 && _retValue != 202)
                {
                    throw new Exception(_resourceManager.GetString("ftpClientError") + " " + _reply.Substring(4));
                }
            }
        }

        /// <summary>
        /// Download the file from IED
        /// </summary>
        /// <param name="remFileName">file name and path from the ftp home for file to download</param>
        /// <param name="locFile">Local file name and path to write the file</param>
        /// <param name="resume">Flag for resume the download</param>
        /// <param name="minPercents"></param>
        /// <param name="maxPercents"></param>
        private void FTPDownload(string remFileName, string locFile, bool resume, int minPercents, int maxPercents)
        {
            // An empty local path makes the remote name serve as the local path.
            var sourceFileName = locFile;
            SetBinaryMode(true);

            if (sourceFileName.Equals(""))
            {
                sourceFileName = remFileName;
            }

            // Any existing local file is deleted and an empty one created, then opened for writing
            // from offset 0.
            if (File.Exists(sourceFileName))
                File.Delete(sourceFileName);

            if (!File.Exists(sourceFileName))
                File.Create(sourceFileName).Close();
            var output = new FileStream(sourceFileName, FileMode.Open);
            try
            {

            if (_debug)
                new PCMToolMessage("File stream open", Category.Verbose);

            // The data socket must be connected before RETR, because the server opens the transfer
            // as soon as it accepts the command.
            CreateDataSocket();

            // REST asks the server to start at the given byte offset; any reply other than 350
            // resets the offset to 0 so the file is written from the start.
            if (resume)
            {
                var position = output.Length;
                if (position > 0)
                {
                    SendFTPCommand("REST " + position);
                    if (_retValue != 350)
                        position = 0;
                }
                if (position > 0)
                {
                    if (_debug)
                        new PCMToolMessage("seeking to " + position, Category.Verbose);
                    var seek = output.Seek(position, SeekOrigin.Begin);

                    if (_debug)
                        new PCMToolMessage("new pos=" + seek, Category.Verbose);
                }
            }
            // Replies below 300 mean the transfer started (1xx) or is already complete (2xx).
            // Higher codes close the file and data socket and throw; 550 gets " 550" appended to
            // the message.
            SendFTPCommand("RETR " + remFileName);
            if (_retValue >= 300)
            {
                output.Close();

                if (_cSocket.Connected)
                {
                    _cSocket.Close();
                    _cSocket = null;
                    if (_debug)
                        new PCMToolMessage("Data socket closed", Category.Verbose);
                }
                if (_retValue == 550)
                {
                    throw new Exception(_resourceManager.GetString("ftpClientError") + " " + _reply.Substring(4) + " 550");
                }
                throw new Exception(_resourceManager.GetString("ftpClientError") + " " + _reply.Substring(4));
            }


            // The remote size is not queried, so progress assumes about 300000 bytes: 585 blocks.
            // With 6..95 that is 89 steps and even = 585/89 = 6, one step every six blocks.
            // maxPercents must exceed minPercents or the division throws; a range above 585 makes
            // even 0 and steps every block.
            var totalSize = 300000/_buffer.Length;
            var bufferCount = 0;
            var even = 0;

            var calcs = minPercents;

            even = Convert.ToInt32(totalSize/(maxPercents - minPercents));
            while (true)
            {
                // calcs stops below maxPercents; the final event sets maxPercents itself.
                if (bufferCount >= even)
                {
                    if (calcs < maxPercents)
                    {
                        FireMyEvent(new UpdateEventEventArgs(calcs, UpdateEventEventArgs.UpdateStatus.OK, "File reading proceeding..."));
                        calcs++;
                    }
                    bufferCount = 0;
                }
                bufferCount++;

                // Blocks for up to the 60-second receive timeout; 0 bytes means the server closed
                // the data connection, which marks the end of the file. The write before the check
                // is then a zero-length write.
                _bytes = _cSocket.Receive(_buffer, _buffer.Length, SocketFlags.None);

                output.Write(_buffer, 0, _bytes);
                if (_bytes <= 0)
                {
                    break;
                }
            }
            }
            finally
            {
                // The file is closed on both success and exception.
                output.Close();
            }

            if (_debug)
                new PCMToolMessage("File stream closed", Category.Verbose);

            // The data socket is closed only on the normal path; on an exception in the loop it
            // stays open until Cleanup.
            if (_cSocket.Connected)
            {
                _cSocket.Close();
                _cSocket = null;
                if (_debug)
                    new PCMToolMessage("Data socket closed", Category.Verbose);
            }

            // If RETR got a 1xx reply the completion reply is still pending on the control
            // connection and must be 226 or 250; a 2xx reply to RETR already counted as
            // completion.
            if (_retValue < 200)
            {
                ReadFTPReply();
                if (_retValue != 226 && _retValue != 250)
                {
                    throw new Exception(_resourceManager.GetString("ftpClientError") + " " + _reply.Substring(4));
                }
            }

            // Final progress step at maxPercents.
            FireMyEvent(new UpdateEventEventArgs(maxPercents, UpdateEventEventArgs.UpdateStatus.OK, "FTP transaction succeeded."));
        }

        /// <summary>
        /// Upload a file to the IED
        /// </summary>
        /// <param name="remoteFileName">file name and path from the ftp home</param>
        /// <param name="locFileName">name of the file in the local file system</param>
        /// <param name="resume">flag to indicate if the interrupted file upload should continue</param>
        /// <param name="minPercents"></param>
        /// <param name="maxPercents"></param>
        private void FTPUpload(string remoteFileName, string locFileName, bool resume, int minPercents, int maxPercents)
        {
            // Binary mode is set before anything else, so a missing local file is only detected
            // after that exchange.
            SetBinaryMode(true);

            if (!File.Exists(locFileName))
            {
                throw new Exception(_resourceManager.GetString("ftpClientError") + " given local file does not exist.");
            }

            CreateDataSocket();

            var offset = 0L;

            if (resume)
            {
                try
                {
                    // With resume the remote size becomes the offset; a failed SIZE falls back to
                    // 0.
                    offset = GetFileSize(remoteFileName);
                }
                catch
                {
                    offset = 0;
                }
            }

            // As in the download, a REST reply other than 350 drops the offset and uploads from
            // the start.
            if (offset > 0)
            {
                SendFTPCommand("REST " + offset);
                if (_retValue != 350)
                {
                    offset = 0;
                }
            }

            // STOR sends only the file name part of remoteFileName, so the file is stored in the
            // server's current directory, while SIZE used the full path.
            SendFTPCommand("STOR " + Path.GetFileName(remoteFileName));

            if (_retValue >= 300)
            {
                // This error carries only the server text, without the ftpClientError prefix.
                throw new Exception(_reply.Substring(4));
            }

            // Opened for reading after the server has accepted STOR.
            var locStream = new FileStream(locFileName, FileMode.Open, FileAccess.Read);

            if (offset != 0)
            {
                locStream.Seek(offset, SeekOrigin.Begin);
            }

            new PCMToolMessage("Uploading file " + locFileName + " to " + remoteFileName, Category.Verbose);

            var info = new FileInfo(locFileName);
            var size = info.Length;
            // Progress is based on the real local size: 51200 bytes give 100 blocks, and with
            // 8..94 even = 100/86 = 1, so about one step per block until 94 is reached. Files
            // smaller than the range give even = 0 and a step on every block.
            var totalSize = size/_buffer.Length;

            var bufferCount = 0;
            var calcs = minPercents;
            var even = Convert.ToInt32(totalSize/(maxPercents - minPercents));

            while ((_bytes = locStream.Read(_buffer, 0, _buffer.Length)) > 0)
            {
                if (bufferCount >= even)
                {
                    if (calcs < maxPercents)
                    {
                        FireMyEvent(new UpdateEventEventArgs(calcs, UpdateEventEventArgs.UpdateStatus.OK, "File writing proceeding..."));
                        calcs++;
                    }
                    bufferCount = 0;
                }
                bufferCount++;
                // The last chunk may be shorter than 512 bytes; only _bytes bytes are sent.
                _cSocket.Send(_buffer, _bytes, SocketFlags.None);
            }

            locStream.Close();
            if (_debug)
                new PCMToolMessage("File stream closed", Category.Verbose);

            // In FTP stream mode closing the data connection is what tells the server the file is
            // complete, so this must happen before the completion reply is read.
            if (_cSocket.Connected)
            {
                _cSocket.Close();
                _cSocket = null;
                if (_debug)
                    new PCMToolMessage("Data socket closed", Category.Verbose);
            }

            // A pending completion reply after a 1xx STOR reply must be 226 or 250.
            if (_retValue < 200)
            {
                ReadFTPReply();
                if (_retValue != 226 && _retValue != 250)
                {
                    throw new Exception(_resourceManager.GetString("ftpClientError") + " " + _reply.Substring(4));
                }
            }

            FireMyEvent(new UpdateEventEventArgs(maxPercents, UpdateEventEventArgs.UpdateStatus.OK, "FTP transaction succeeded."));
        }

        /// <summary>
        /// Clean up function
        /// </summary>
        public void Cleanup()
        {
            // Closes the data and control sockets without sending QUIT; Dispose calls this before
            // setting _disposed, so the check here still passes there.
            ThrowIfDisposed();
            if (_cSocket != null) { _cSocket.Close(); _cSocket = null; }
            if (_clientSocket != null)
            {
                _clientSocket.Close();
                _clientSocket = null;
                if (_debug)
                    new PCMToolMessage("Socket closed", Category.Verbose);
            }
        }

        /// <summary>
        /// Any exception from the login flow becomes false; on true the control connection stays
        /// open for the later calls.
        /// </summary>
        public override bool CreateAndConnect(IPCMNavigatorStructureObject nso, string host, ref string userName, ref string passWord, ConPackUtilities.ConnPackDispatcher dispatcher, bool silentMode)
        {
            ThrowIfDisposed();
            bool retVal;
            try
            {
                retVal = AuthenticateFTPSession(nso, host, ref userName, ref passWord, silentMode, dispatcher);
            }
            catch (Exception)
            {
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Download parameter file from the IED FTP
        /// </summary>
        /// <param name="remote">Path and File name taken from the IED FTP Home</param>
        /// <param name="local">Local drive to save the file</param>
        /// <returns></returns>
        public override bool ReadFileFromIed(string remote, string local)
        {
            ThrowIfDisposed();
            var resultOk = false;
            try
            {
                // Download progress runs 5, then 6..95 inside FTPDownload, then 96 on success;
                // failure reports 100 with Failed.
                FireMyEvent(new UpdateEventEventArgs(5, UpdateEventEventArgs.UpdateStatus.OK, _resourceManager.GetString("startRead")));
                FTPDownload(remote, local, false, 6, 95);
                resultOk = true;
            }
            catch (Exception exc)
            {
                // Only the message text is logged; the exception does not reach the caller.
                new PCMToolMessage("Reading the file failed. " + exc.Message, Category.Verbose);
                resultOk = false;
            }

            if (resultOk)
                FireMyEvent(new UpdateEventEventArgs(96, UpdateEventEventArgs.UpdateStatus.OK, _resourceManager.GetString("fileReadSucceeded")));
            else
                FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, _resourceManager.GetString("fileReadFailed")));

            return resultOk;
        }

        /// <summary>
        /// Upload parameter file to the IED FTP
        /// </summary>
        public override bool WriteFileToIed(string remote, string local)
        {
            ThrowIfDisposed();
            var resultOk = false;

            try
            {
                // Upload progress runs 7, then 8..94 inside FTPUpload, then 95 on success; failure
                // reports 100 with Failed.
                FireMyEvent(new UpdateEventEventArgs(7, UpdateEventEventArgs.UpdateStatus.OK, _resourceManager.GetString("startWrite")));
                FTPUpload(remote, local, false, 8, 94);

                resultOk = true;
            }
            catch (Exception)
            {
                // The upload exception is discarded without logging, so only the false result and
                // the failed event remain.
                resultOk = false;
            }

            if (resultOk)
                FireMyEvent(new UpdateEventEventArgs(95, UpdateEventEventArgs.UpdateStatus.OK, _resourceManager.GetString("fileWriteSucceeded")));
            else
                FireMyEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, _resourceManager.GetString("fileWriteFailed")));

            return resultOk;
        }

        public override List<String> GetFileList(string fileNameMask)
        {
            ThrowIfDisposed();

            // Unlike the bool operations, errors here propagate as exceptions, apart from the 550
            // case.
            CreateDataSocket();

            if (string.IsNullOrEmpty(fileNameMask))
                SendFTPCommand("NLST");
            else
                SendFTPCommand("NLST " + fileNameMask);

            // 550 is treated as no matching files and returns an empty list.
            if (_retValue >= 300)
            {
                if (_retValue == 550)
                {
                    // No files found...
                    return new List<string>();
                }

                throw new Exception(_resourceManager.GetString("ftpClientError") + " " + _reply.Substring(4));
            }

            // Names arrive on the data socket; the collected text is trimmed, CRLF is turned into
            // LF and split, so an empty listing yields a list holding one empty string.
            var result = string.Empty;

            var loop = 0;

            Thread.Sleep(50);

            // Reads until 5000 ms of silence: each empty poll sleeps 200 ms and adds 200, and any
            // data resets the count, so every listing takes at least about five seconds after the
            // last data.
            while (loop < 5000)
            {
                if (_cSocket.Available > 0)
                {
                    _bytes = _cSocket.Receive(_buffer, _buffer.Length, SocketFlags.None);
                    result += _ascii.GetString(_buffer, 0, _bytes);

                    loop = 0;

                    Thread.Sleep(50);
                }
                else
                {
                    Thread.Sleep(200);
                    loop += 200;
                }
            }

            // _cSocket is checked for null here as well as Connected before closing.
            if (_cSocket != null && _cSocket.Connected)
            {
                _cSocket.Close();
                _cSocket = null;

                if (_debug)
                    new PCMToolMessage("Data socket closed", Category.Verbose);
            }

            // A 226 or 250 NLST reply already completed the listing; otherwise the completion
            // reply is read and must be one of those codes.
            if (_retValue != 226 && _retValue != 250)
            {
                ReadFTPReply();
                if (_retValue != 226 && _retValue != 250)
                {
                    throw new Exception(_resourceManager.GetString("ftpClientError") + " " + _reply.Substring(4));
                }
            }

            // Format the result...
            return new List<string>(result.Trim().Replace("\r\n", "\n").Split('\n'));
        }

        /// <summary>
        /// Send quit FTP command to terminate this FTP session
        /// </summary>
        public override bool Close()
        {
            ThrowIfDisposed();
            bool retVal = true;
            try
            {
                // QUIT is sent only while a control connection exists; Cleanup then releases
                // whatever sockets remain.
                if (_clientSocket != null)
                {
                    SendFTPCommand("QUIT");
                }
                Cleanup();

                if (_debug)
                    new PCMToolMessage("Closed", Category.Verbose);
            }
            catch (Exception)
            {
                // Any failure, including an unreadable QUIT reply, is logged and reported as
                // false.
                new PCMToolMessage("Failed to Closed Ftp Connection", Category.Verbose);
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Changes the folder
        /// </summary>
        /// <param name="dirName">Directory to switch in to</param>
        public override bool ChangeDirectory(string dirName)
        {
            ThrowIfDisposed();
            bool retVal = true;
            // "." is refused with false and no command is sent.
            if (dirName.Equals(".")) return false;
            try
            {
                SendFTPCommand("CWD " + dirName);

                // Only 250 counts as success for CWD.
                if (_retValue != 250)
                {
                    throw new Exception(_resourceManager.GetString("ftpClientError") + " " + _reply.Substring(4));
                }

            }
            catch (Exception e)
            {
                new PCMToolMessage(e.Message, Category.Verbose);
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Creates a new folder in present folder
        /// </summary>
        /// <param name="dirName">Name of the folder create</param>
        public override bool CreateDirectory(string dirName)
        {
            ThrowIfDisposed();
            bool retVal = true;
            // As in ChangeDirectory, "." returns false without sending anything.
            if (dirName.Equals(".")) return false;
            try
            {
                SendFTPCommand("MKD " + dirName);
                // 257 is the usual MKD success code; 250 is accepted as well.
                if (_retValue != 250 && _retValue != 257)
                {
                    throw new Exception(_resourceManager.GetString("ftpClientError") + " " + _reply.Substring(4));
                }
            }
            catch (Exception e)
            {
                new PCMToolMessage(e.Message, Category.Verbose);
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Deletes a file from the IED 
        /// </summary>
        /// <param name="fileName">File name</param>
        public override bool DeleteFile(string fileName)
        {
            ThrowIfDisposed();
            bool retVal = true;
            try
            {
                SendFTPCommand("DELE " + fileName);

                // Only 250 counts as success for DELE.
                if (_retValue != 250)
                {
                    throw new Exception(_resourceManager.GetString("ftpClientError") + " " + _reply.Substring(4));
                }
            }
            catch (Exception e)
            {
                new PCMToolMessage(e.Message, Category.Verbose);
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Set once by Dispose; Cleanup and every override except Dispose check it through
        /// ThrowIfDisposed, while the public AuthenticateFTPSession does not.
        /// </summary>
        private bool _disposed;

        private void ThrowIfDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("TigerFtpClinet");
            }
        }

        /// <summary>
        /// A second call returns at once. With disposing true the sockets are closed without QUIT
        /// and the resource manager's resources are released before the flag is set and the base
        /// class runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing)
            {
                Cleanup();
                if (_resourceManager != null)
                {
                    _resourceManager.ReleaseAllResources();
                }
            }
            // there are no unmanaged resources to release, but
            // if we add them, they need to be released here.
            _disposed = true;

            base.Dispose(disposing);
        }
    }
} 
