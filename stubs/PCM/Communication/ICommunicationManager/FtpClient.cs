// Stand-in for the PCM host's communication manager FTP client (DRAVEVIO.PCM.Communication.ICommunicationManager):
// a plain FTP client on raw sockets (control port 21, passive mode, binary) whose list/read/write jobs run on
// a worker thread and report through the host's events, as the host's asynchronous client does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.Communication.ICommunicationManager
{
    public interface ICommunicationManager
    {
        IFtpClient GetFtpClient();
    }

    /// <summary>The host's "CommunicationManager" service tool.</summary>
    public class CommunicationManager : ICommunicationManager, IPCMTool
    {
        public string Caption { get { return "CommunicationManager"; } }
        public string Name { get { return Caption; } }
        public DRAVEVIO.PCM.PCMInterfaces.PCMToolType Type { get { return DRAVEVIO.PCM.PCMInterfaces.PCMToolType.Service; } }
        public IFtpClient GetFtpClient() { return new FtpClient(); }
    }

    public enum JobStatus { StillWorking, InProgress = StillWorking, Done, Completed = Done, Failure, Failed = Failure, Aborted, Timeout }

    public class FileReadyEventArgs : EventArgs
    {
        public FileReadyEventArgs(JobStatus status) { Status = status; }
        public JobStatus Status { get; }
    }

    public class FtpItem
    {
        public FtpItem(string name) { Name = name; }
        public string Name { get; }
    }

    public class ListReadyEventArgs : EventArgs
    {
        public ListReadyEventArgs(JobStatus status, FtpItem[] items) { Status = status; Items = items; }
        public JobStatus Status { get; }
        public FtpItem[] Items { get; }
    }

    public class StatusEventArgs : EventArgs
    {
        public StatusEventArgs(JobStatus status, int percentage) { Status = status; Percentage = percentage; }
        public JobStatus Status { get; }
        public int Percentage { get; }
    }

    public delegate void CertificateValidationEventHandler(object sender, CertificateValidationEventArgs e);

    public class CertificateValidationEventArgs : EventArgs
    {
        public X509Certificate2 Certificate { get; set; }
        public X509Chain Chain { get; set; }
        public SslPolicyErrors PolicyErrors { get; set; }
        public bool Valid { get; set; }
    }

    public class ConnectionException : Exception
    {
        public enum Type { ConnectionFailed, AuthenticationDenied, AuthenticationFailed = AuthenticationDenied }
        public ConnectionException(Type type, string message) : base(message) { ExceptionType = type; }
        public Type ExceptionType { get; }
    }

    public class SslException : Exception
    {
        public enum Type { HandshakeFailed }
        public SslException(Type type, string message) : base(message) { ExceptionType = type; }
        public Type ExceptionType { get; }
    }

    /// <summary>Thrown by Disconnect while a transfer is still running.</summary>
    public class TransferException : Exception
    {
        public TransferException(string message) : base(message) { }
    }

    public interface IFtpClient : IDisposable
    {
        event EventHandler<StatusEventArgs> StatusEvent;
        event EventHandler<ListReadyEventArgs> ListReadyEvent;
        event EventHandler<FileReadyEventArgs> ReadReadyEvent;
        event EventHandler<FileReadyEventArgs> WriteReadyEvent;
        event CertificateValidationEventHandler CertificateValidationEvent;
        void Connect(string host, string userName, string password);
        void Disconnect();
        void ForceDisconnect();
        void ListDir();
        void ReadFile(string remote, string local);
        void WriteFile(string local, string remote);
        void Cd(string directory);
        string CdUp();
        string CurrentDir();
        void CreateDir(string directory);
        void RemoveDir(string directory);
        void DelFile(string file);
        void Rename(string from, string to);
        void CancelTransfer();
    }

    public class FtpClient : IFtpClient
    {
        public const int Port = 21;
        TcpClient control;
        StreamReader reader;
        Stream stream;
        volatile bool cancel, busy;

        public event EventHandler<StatusEventArgs> StatusEvent;
        public event EventHandler<ListReadyEventArgs> ListReadyEvent;
        public event EventHandler<FileReadyEventArgs> ReadReadyEvent;
        public event EventHandler<FileReadyEventArgs> WriteReadyEvent;
        public event CertificateValidationEventHandler CertificateValidationEvent;

        public void Connect(string host, string userName, string password)
        {
            try
            {
                control = new TcpClient(host, Port);
                stream = control.GetStream();
                reader = new StreamReader(stream, Encoding.ASCII);
                Expect(Reply(), 220);
            }
            catch (Exception e)
            {
                ForceDisconnect();
                throw new ConnectionException(ConnectionException.Type.ConnectionFailed, e.Message);
            }
            string reply = Command("USER " + userName);
            if (reply.StartsWith("331")) reply = Command("PASS " + password);
            if (!reply.StartsWith("230"))
            {
                ForceDisconnect();
                throw new ConnectionException(ConnectionException.Type.AuthenticationDenied, reply);
            }
            Expect(Command("TYPE I"), 200);
        }

        public void Disconnect()
        {
            if (busy) throw new TransferException("A transfer is running.");
            if (control != null) Command("QUIT");
            ForceDisconnect();
        }

        public void ForceDisconnect()
        {
            cancel = true;
            control?.Close();
            control = null;
        }

        public void Dispose() { ForceDisconnect(); }

        public void Cd(string directory) { Expect(Command("CWD " + directory), 250); }
        public string CdUp() { Expect(Command("CDUP"), 200, 250); return CurrentDir(); }
        public string CurrentDir()
        {
            string reply = Expect(Command("PWD"), 257);
            int first = reply.IndexOf('"'), last = reply.LastIndexOf('"');
            return last > first ? reply.Substring(first + 1, last - first - 1) : reply.Substring(4);
        }
        public void CreateDir(string directory) { Expect(Command("MKD " + directory), 257); }
        public void RemoveDir(string directory) { Expect(Command("RMD " + directory), 250); }
        public void DelFile(string file) { Expect(Command("DELE " + file), 250); }
        public void Rename(string from, string to) { Expect(Command("RNFR " + from), 350); Expect(Command("RNTO " + to), 250); }
        public void CancelTransfer() { cancel = true; }

        public void ListDir()
        {
            Run(() =>
            {
                var names = new List<FtpItem>();
                using (var data = Transfer("NLST"))
                using (var lines = new StreamReader(data, Encoding.UTF8))
                    for (string line; (line = lines.ReadLine()) != null;)
                        if (line.Length > 0) names.Add(new FtpItem(line));
                Expect(Reply(), 226, 250);
                busy = false;
                ListReadyEvent?.Invoke(this, new ListReadyEventArgs(JobStatus.Done, names.ToArray()));
            }, status => ListReadyEvent?.Invoke(this, new ListReadyEventArgs(status, null)));
        }

        public void ReadFile(string remote, string local)
        {
            Run(() =>
            {
                long size = 0;
                string reply = Command("SIZE " + remote);
                if (reply.StartsWith("213")) long.TryParse(reply.Substring(4).Trim(), out size);
                using (var data = Transfer("RETR " + remote))
                using (var file = File.Create(local))
                    Copy(data, file, size);
                Expect(Reply(), 226, 250);
                busy = false;
                ReadReadyEvent?.Invoke(this, new FileReadyEventArgs(JobStatus.Done));
            }, status => ReadReadyEvent?.Invoke(this, new FileReadyEventArgs(status)));
        }

        public void WriteFile(string local, string remote)
        {
            Run(() =>
            {
                using (var file = File.OpenRead(local))
                {
                    using (var data = Transfer("STOR " + remote))
                        Copy(file, data, file.Length);
                }
                Expect(Reply(), 226, 250);
                busy = false;
                WriteReadyEvent?.Invoke(this, new FileReadyEventArgs(JobStatus.Done));
            }, status => WriteReadyEvent?.Invoke(this, new FileReadyEventArgs(status)));
        }

        /// <summary>Runs a transfer job on a worker thread; a failure or cancel ends it with that status. The job
        /// counts as running (Disconnect refuses) until just before its ready event.</summary>
        void Run(Action work, Action<JobStatus> failed)
        {
            cancel = false;
            busy = true;
            new Thread(() =>
            {
                try { work(); }
                catch (Exception) { busy = false; failed(cancel ? JobStatus.Aborted : JobStatus.Failure); }
            }) { IsBackground = true }.Start();
        }

        void Copy(Stream from, Stream to, long size)
        {
            var buffer = new byte[8192];
            long done = 0;
            for (int n; (n = from.Read(buffer, 0, buffer.Length)) > 0;)
            {
                if (cancel) throw new OperationCanceledException();
                to.Write(buffer, 0, n);
                done += n;
                StatusEvent?.Invoke(this, new StatusEventArgs(JobStatus.StillWorking, size > 0 ? (int)(done * 100 / size) : 0));
            }
        }

        /// <summary>Opens a passive data connection and sends the transfer command on the control connection.</summary>
        Stream Transfer(string command)
        {
            string pasv = Expect(Command("PASV"), 227);
            string[] p = pasv.Substring(pasv.IndexOf('(') + 1).TrimEnd(')', '.', ' ').Split(',');
            var data = new TcpClient(string.Join(".", p, 0, 4), int.Parse(p[4]) * 256 + int.Parse(p[5]));
            string reply = Command(command);
            if (!reply.StartsWith("1")) { data.Close(); throw new IOException(reply); }
            return data.GetStream();
        }

        string Command(string command)
        {
            if (control == null) throw new IOException("Not connected.");
            byte[] bytes = Encoding.ASCII.GetBytes(command + "\r\n");
            stream.Write(bytes, 0, bytes.Length);
            return Reply();
        }

        string Reply()
        {
            string line = reader.ReadLine() ?? throw new IOException("Connection closed.");
            if (line.Length > 3 && line[3] == '-')
                for (string next = line; !(next.Length > 3 && next[3] == ' ' && next.StartsWith(line.Substring(0, 3)));)
                    next = reader.ReadLine() ?? throw new IOException("Connection closed.");
            return line;
        }

        static string Expect(string reply, params int[] codes)
        {
            foreach (int code in codes) if (reply.StartsWith(code.ToString())) return reply;
            throw new IOException(reply);
        }
    }
}
