// Stand-in for the IED device's FTP side: a real FTP server (Debian's python3-pyftpdlib) serving a local folder
// on this machine (127.0.0.x, port 21; Debian's /usr/bin/python3), with the device's one user. The device's drive C: is the folder "C:".
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace DRAVEVIO.PCM.Device
{
    public sealed class FtpDeviceServer : IDisposable
    {
        Process process;

        public string Address { get; private set; }
        public string Root { get; private set; }
        public string DriveC { get { return Path.Combine(Root, "C:"); } }

        /// <summary>Serves the folder on the first free loopback address 127.0.0.1, 127.0.0.2, ...</summary>
        public static FtpDeviceServer Start(string root, string userName, string password)
        {
            Directory.CreateDirectory(Path.Combine(root, "C:"));
            for (int i = 1; i < 30; i++)
            {
                var server = new FtpDeviceServer { Address = "127.0.0." + i, Root = root };
                if (Answers(server.Address)) continue;
                server.process = Process.Start(new ProcessStartInfo(File.Exists("/usr/bin/python3") ? "/usr/bin/python3" : "python3",
                    "-m pyftpdlib -i " + server.Address + " -p 21 -w -d \"" + root + "\" -u \"" + userName + "\" -P \"" + password + "\"")
                { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
                // The server logs "starting FTP server on <address>" once it listens; another run's server may answer on
                // the same address while this one fails to bind.
                var listening = new ManualResetEvent(false);
                server.process.ErrorDataReceived += (s, e) => { if (e.Data != null && e.Data.Contains("starting FTP server on")) listening.Set(); };
                server.process.BeginErrorReadLine();
                server.process.BeginOutputReadLine();
                AppDomain.CurrentDomain.ProcessExit += (s, e) => server.Dispose();
                for (int t = 0; t < 100 && !server.process.HasExited; t++)
                {
                    if (listening.WaitOne(0) && Answers(server.Address)) return server;
                    Thread.Sleep(100);
                }
                server.Dispose();
            }
            throw new InvalidOperationException("The FTP device server (python3 -m pyftpdlib) did not start.");
        }

        static bool Answers(string address)
        {
            try { using (new TcpClient(address, 21)) return true; }
            catch (SocketException) { return false; }
        }

        public void Dispose()
        {
            if (process != null && !process.HasExited) { process.Kill(); process.WaitForExit(2000); }
            process = null;
        }
    }
}
