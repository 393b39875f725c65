// PCMHost commands for the Tiger device communication (CommunicationHelper, MMSHelper, FTP clients, FTPMode)
// against the device stand-in: parameters from a device file, FTP from a served temp folder on this machine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using DRAVEVIO.PCM.Communication.ICommunicationManager;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Device;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.FTPHelper;
using DRAVEVIO.PCM.PCMInterfaces.Communication;

namespace PCMHost
{
    public static partial class Program
    {
        // The device's FTP login: the one CommunicationHelper uses by default.
        const string DeviceFtpUser = "ADMINISTRATOR", DeviceFtpPassword = "PASSWORD_PLACEHOLDER";

        /// <summary>An IED at the given address with a device attached. Device file lines: "name=value" is a device
        /// parameter, "@status=Offline" the device status, "@Name=value" a property of the IED object.</summary>
        static NavigatorStructureObject DeviceIed(string deviceFile, string address = "127.0.0.1", NavigatorStructureObject ied = null)
        {
            var kernel = new PCMKernel(Path.Combine(Path.GetTempPath(), "PCMData"));
            if (ied == null)
            {
                ied = new NavigatorStructureObject(kernel, "IED1", DataStructureObjectType.IED, new NavigatorStructureObject(kernel, "Unit", DataStructureObjectType.SubStationUnit));
                ied.Dso.SetPropertyValue("IEDType", ied.HostIed(new ObjectTypeTiger()).Name);
            }
            ied.Dso.SetPropertyValue("IP", address);
            ied.Dso.DataStructureTypeCollection.Add(DataStructureType.CommDomain);
            ied.Kernel.AddServiceTool("CommunicationManager", new CommunicationManager());
            var device = IedDevice.Attach(ied);
            foreach (var line in File.ReadAllLines(deviceFile).Where(l => l.Contains("=") && !l.StartsWith("#")))
            {
                string name = line.Substring(0, line.IndexOf('=')).Trim(), value = line.Substring(line.IndexOf('=') + 1).Trim();
                if (name == "@status") device.Status = (IEDStatus)Enum.Parse(typeof(IEDStatus), value);
                else if (name.StartsWith("@")) ied.Dso.SetPropertyValue(name.Substring(1), value);
                else device[name] = value;
            }
            return ied;
        }

        [Command("tiger-parameters", "<device.txt> [name=value ...]   online check, session, write, read back (CommunicationHelper)")]
        static void TigerParameters(string[] args)
        {
            var ied = DeviceIed(Arg(args, 0, "device file"));
            var writes = args.Skip(1).Select(a => a.Split(new[] { '=' }, 2)).Select(p => new PCMParameterDescription(p[0], p.Length > 1 ? p[1] : "")).ToList();
            using (var comm = new CommunicationHelper(ied))
            {
                Console.WriteLine("online: " + comm.IsDeviceOnline(ied, CommunicationHelper.CommunicationProtocol.IEC61850));
                Console.WriteLine("session: " + comm.BeginSession(ied));
                if (writes.Count > 0) Console.WriteLine("written: " + comm.WriteParameter(ied, writes, 3));
                var names = writes.Count > 0 ? writes.Select(w => w.Name).ToList()
                    : File.ReadAllLines(args[0]).Where(l => l.Contains("=") && !l.StartsWith("#") && !l.StartsWith("@")).Select(l => l.Split('=')[0].Trim()).ToList();
                foreach (var d in comm.ReadParameter(ied, names, 3)) Console.WriteLine(d.Name + " = " + d.Value);
                comm.EndSession();
            }
        }

        [Command("tiger-settings", "<device.txt>   reserve setting rights, commit, nominal unit mode (CommunicationHelper)")]
        static void TigerSettings(string[] args)
        {
            var ied = DeviceIed(Arg(args, 0, "device file"));
            using (var comm = new CommunicationHelper(ied))
            {
                comm.BeginSession(ied);
                Console.WriteLine("reserve setting rights: " + comm.ReserveSettingRights(ied));
                Console.WriteLine("commit: " + comm.ReleaseOrCommitSettingRights(ied, true));
                Console.WriteLine("nominal mode: " + comm.SetIedInNominalMode(ied));
                comm.EndSession();
            }
            foreach (var line in File.ReadAllLines(args[0]).Where(l => l.Contains("=") && !l.StartsWith("#") && !l.StartsWith("@")))
                Console.WriteLine("device " + line.Split('=')[0].Trim() + " = " + IedDevice.Of(ied)[line.Split('=')[0].Trim()]);
        }

        [Command("tiger-reboot", "<device.txt> <seconds>   reboot the IED and wait for it (CommunicationHelper)")]
        static void TigerReboot(string[] args)
        {
            var ied = DeviceIed(Arg(args, 0, "device file"));
            using (var comm = new CommunicationHelper(ied))
                Console.WriteLine("rebooted: " + comm.RebootDevice(ied, int.Parse(Arg(args, 1, "seconds"))));
        }

        [Command("tiger-conf", "<device.txt> <conf.xml> [pcm]   write the configuration to the IED (C:\\conf.xml.gz) and read it back")]
        static void TigerConf(string[] args)
        {
            string temp = Path.Combine(Path.GetTempPath(), "PCMHost-" + Guid.NewGuid().ToString("N"));
            using (var ftp = FtpDeviceServer.Start(Path.Combine(temp, "device"), DeviceFtpUser, DeviceFtpPassword))
            {
                var ied = FtpIed(args, ftp);
                using (var comm = new CommunicationHelper(ied))
                {
                    Console.WriteLine("written: " + comm.WriteFileToIED(ied, Arg(args, 1, "configuration file")) + ", CRW checksum "
                        + (ied.Dso.HasProperty("ACT", "CRW") ? ied.Dso.GetPropertyValue("ACT", "CRW") : "-"));
                    string back = Path.Combine(temp, "read", "conf.xml");
                    Console.WriteLine("read back: " + comm.ReadFileFromIED(ied, back) + ", same as written: "
                        + (File.Exists(back) && File.ReadAllBytes(back).SequenceEqual(File.ReadAllBytes(args[1]))));
                }
            }
            Directory.Delete(temp, true);
        }

        [Command("tiger-read-dir", "<device.txt> <folder> <.EXT[,.EXT]> [pcm]   read the IED's C: files with these extensions (device C: = folder)")]
        static void TigerReadDir(string[] args)
        {
            string temp = Path.Combine(Path.GetTempPath(), "PCMHost-" + Guid.NewGuid().ToString("N"));
            using (var ftp = FtpDeviceServer.Start(Path.Combine(temp, "device"), DeviceFtpUser, DeviceFtpPassword))
            {
                foreach (var file in Directory.GetFiles(Arg(args, 1, "folder"))) File.Copy(file, Path.Combine(ftp.DriveC, Path.GetFileName(file)));
                var ied = FtpIed(args, ftp);
                var filter = new Hashtable();
                foreach (var ext in Arg(args, 2, "extensions").Split(',')) filter[ext] = ext;
                Directory.CreateDirectory(Path.Combine(temp, "read"));
                List<string> files;
                using (var comm = new CommunicationHelper(ied))
                    Console.WriteLine("read: " + comm.ReadDirectoryFromIED("C:", Path.Combine(temp, "read"), DeviceFtpUser, DeviceFtpPassword, ftp.Address, filter, "", "", ied, out files));
                foreach (var file in files) Console.WriteLine(Path.GetFileName(file) + " " + (File.Exists(file) ? new FileInfo(file).Length + " bytes" : "missing"));
            }
            Directory.Delete(temp, true);
        }

        /// <summary>The IED of a device file at the FTP device's address; "pcm" as last argument selects the host's FTP client.</summary>
        static NavigatorStructureObject FtpIed(string[] args, FtpDeviceServer ftp)
        {
            var ied = DeviceIed(Arg(args, 0, "device file"), ftp.Address);
            if (args.Last() == "pcm") ied.Kernel.PCMFrameVersion = new Version(3, 2);
            return ied;
        }

        [Command("tiger-ftp-mode", "<ied|parent> <Automatic|Explicit|Implicit|None|-> [secure]   set and get the FTP security mode of an object")]
        static void TigerFtpMode(string[] args)
        {
            var ied = NewIed("IED1", "REF615");
            ied.HostIed(new ObjectTypeTiger());
            var nso = Arg(args, 0, "object") == "parent" ? (NavigatorStructureObject)ied.GetParent() : ied;
            if (Arg(args, 1, "mode") != "-") FTPMode.SetMode(nso, (FTPSecurityMode)Enum.Parse(typeof(FTPSecurityMode), args[1], true));
            Console.WriteLine("FTP mode: " + FTPMode.GetMode(nso, args.Length > 2 && args[2] == "secure"));
        }

        [Command("tiger-ied-name", "<device.txt> <device SCL> <name>   IED name setter (xvfb-run -a): read the device SCL, type a name, OK, write back")]
        static void TigerIedName(string[] args)
        {
            string temp = Path.Combine(Path.GetTempPath(), "PCMHost-" + Guid.NewGuid().ToString("N"));
            using (var ftp = FtpDeviceServer.Start(Path.Combine(temp, "device"), DeviceFtpUser, DeviceFtpPassword))
            {
                string gz, scl = Path.Combine(temp, "conf.xml");
                File.Copy(Arg(args, 1, "device SCL"), scl);
                ConPackUtilities.GZipCompress(scl, out gz);
                File.Move(gz, Path.Combine(ftp.DriveC, "conf.xml.gz"));
                var ied = DeviceIed(Arg(args, 0, "device file"), ftp.Address);
                using (var dialog = new IEDNameSetter())
                {
                    Console.WriteLine("device SCL read: " + dialog.Initialize(ied, true));
                    Console.WriteLine("dialog: " + ShowNameSetter(dialog, Arg(args, 2, "name"), Console.WriteLine));
                }
                Console.WriteLine("project name: " + ied.Dso.GetPropertyValue("SCLTechnicalKey"));
                string back = Path.Combine(temp, "back.xml.gz"), backXml;
                File.Copy(Path.Combine(ftp.DriveC, "conf.xml.gz"), back);
                ConPackUtilities.GZipDecompress(back, out backXml);
                Console.WriteLine("device name: " + XMLHandler.GetXPathNodes(backXml, "/SCL/IED")[0].Attributes["name"].Value);
            }
            Directory.Delete(temp, true);
        }

        /// <summary>Shows the dialog as a user would use it: picks "another name", types the name, presses OK; a
        /// message box it shows is reported and closed.</summary>
        public static DialogResult ShowNameSetter(Form dialog, string name, Action<string> message)
        {
            var timer = new Timer { Interval = 100 };
            bool typed = false;
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    message("message: " + form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
                    form.Close();
                }
                if (typed || !dialog.Visible) return;
                typed = true;
                ((RadioButton)dialog.Controls["customNameRadio"]).Checked = true;
                dialog.Controls["customNameBox"].Text = name;
                dialog.BeginInvoke((Action)(() => ((Button)dialog.Controls["okButton"]).PerformClick()));
            };
            timer.Start();
            try { return dialog.ShowDialog(); }
            finally { timer.Dispose(); }
        }
    }
}
