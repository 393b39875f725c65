/*
 * Exercises the Tiger communication helper and related tools against an in-memory device and an
 * FTP server on this machine. The tests cover parameter reads and writes, offline detection, and
 * gzipped configuration transfer with both FTP clients. They also cover filtered directory reads,
 * per-IED FTP mode, setting-right reservation and commit, reboot, IED renaming, the wizard's order
 * code read, and the FTP login falling back to a stored user. Ied builds a fresh kernel and IED
 * and attaches the device, which each test then seeds or checks through its indexer. Files live
 * under a per-instance temp folder that Dispose removes. Message boxes are found and closed on
 * Windows Forms timer ticks, which fire while a modal loop runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DRAVEVIO.PCM.Communication.ICommunicationManager;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Device;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.Utility;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.FTPHelper;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM;
using DRAVEVIO.PCM.Utility.Exceptions;
using Xunit;

namespace Tiger.Tests
{
    /// <summary>CommunicationHelper against the device stand-in (parameters in memory, FTP served on this machine).</summary>
    [Collection("TigerComm")]
    public class TigerCommTests : IDisposable
    {
        /// <summary>
        /// The FTP server is started with this login in most tests; in the login test it is the
        /// first login tried and refused.
        /// </summary>
        const string User = "ADMINISTRATOR", Password = "PASSWORD_PLACEHOLDER";
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder.
        /// </summary>
        readonly string temp = Path.Combine(Path.GetTempPath(), "TigerComm-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Set by each call to Ied; tests use it to seed or read device values.
        /// </summary>
        IedDevice device;

        /// <summary>
        /// The address defaults to loopback; FTP tests pass the server's address so the helper
        /// connects there.
        /// </summary>
        NavigatorStructureObject Ied(string address = "127.0.0.1")
        {
            var kernel = new PCMKernel(Path.Combine(temp, "PCMData"));
            var ied = new NavigatorStructureObject(kernel, "IED1", DataStructureObjectType.IED, new NavigatorStructureObject(kernel, "Unit", DataStructureObjectType.SubStationUnit));
            // Assigns the Tiger object type to the IED and stores that type's name as its IEDType
            // property.
            ied.Dso.SetPropertyValue("IEDType", ied.AssignObjectType(new ObjectTypeTiger()).Name);
            ied.Dso.SetPropertyValue("IP", address);
            ied.Dso.SetPropertyValue("OrderCode", "HBFHAEAGNBA1BNN1XA");
            // Adds the communication domain to the IED's structure types alongside the IP and
            // order code set above.
            ied.Dso.DataStructureTypeCollection.Add(DataStructureType.CommDomain);
            kernel.AddServiceTool("CommunicationManager", new CommunicationManager());
            device = IedDevice.Attach(ied);
            // Both setting group control fields start at 0, so any 1 a test sees was written by
            // the code under test.
            device["LD0.LLN0.SGCB.EditSG"] = "0";
            device["LD0.LLN0.SGCB.CnfEdit"] = "0";
            return ied;
        }

        /// <summary>
        /// Deletes the whole temp tree recursively, including the FTP drive folders and read-back
        /// files.
        /// </summary>
        public void Dispose() { if (Directory.Exists(temp)) Directory.Delete(temp, true); }

        [Fact]
        public void ParametersWrittenAreReadBack()
        {
            var ied = Ied();
            using (var comm = new CommunicationHelper(ied))
            {
                // Online check, session and both calls below all use the IEC 61850 path of the
                // helper on the attached device.
                Assert.True(comm.IsDeviceOnline(ied, CommunicationHelper.CommunicationProtocol.IEC61850));
                Assert.True(comm.BeginSession(ied));
                Assert.True(comm.WriteParameter(ied, new List<PCMParameterDescription> { new PCMParameterDescription("LD0.LLN0.SGCB.EditSG", "3") }, 3));
                var read = comm.ReadParameter(ied, new List<string> { "LD0.LLN0.SGCB.EditSG", "LD0.LLN0.SGCB.CnfEdit" }, 3);
                Assert.Equal(new object[] { "3", "False" }, read.Select(d => d.Value).ToArray());   // CnfEdit reads False: no confirmation running
                // An unknown parameter name makes the read throw rather than return an empty
                // value.
                Assert.ThrowsAny<Exception>(() => comm.ReadParameter(ied, new List<string> { "LD0.LLN0.Unknown.stVal" }, 1));
                comm.EndSession();
            }
        }

        [Fact]
        public void OfflineDeviceGivesTheDeviceOfflineMessage()
        {
            var ied = Ied();
            // Set after Ied, because Ied attaches the device and the status must be changed on
            // that instance.
            device.Status = IEDStatus.Offline;
            using (var comm = new CommunicationHelper(ied))
            {
                Assert.False(comm.IsDeviceOnline(ied, CommunicationHelper.CommunicationProtocol.IEC61850));
                var e = Assert.ThrowsAny<Exception>(() => comm.BeginSession(ied));
                // The exception message begins with the helper assembly's deviceOffline resource
                // text.
                Assert.StartsWith(Dyn("deviceOffline"), e.Message);
            }
        }

        /// <summary>
        /// Reads a string from the helper assembly's resources, so the assertion follows that text
        /// rather than a copy of it.
        /// </summary>
        static string Dyn(string key)
        {
            return new System.Resources.ResourceManager("DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Dyn_ConPackUtilities", typeof(CommunicationHelper).Assembly).GetString(key);
        }

        [Theory]
        [InlineData(2, 12)] // TigerFtpClient (own FTP on sockets)
        [InlineData(3, 2)]  // PCMFtpClient (the host's IFtpClient)
        public void ConfigurationIsWrittenGzippedAndReadBack(int major, int minor)
        {
            using (var ftp = FtpDeviceServer.Start(Path.Combine(temp, "device"), User, Password))
            {
                var ied = Ied(ftp.Address);
                // The frame version chooses which FTP client the helper uses, as the InlineData
                // comments name.
                ied.Kernel.PCMFrameVersion = new Version(major, minor);
                string conf = Path.Combine(temp, "conf.xml"), back = Path.Combine(temp, "read", "conf.xml");
                // A small SCL document whose exact text must survive the round trip.
                File.WriteAllText(conf, "<SCL version=\"2007\"><Header id=\"t\"/></SCL>");
                using (var comm = new CommunicationHelper(ied))
                {
                    Assert.True(comm.WriteFileToIED(ied, conf));
                    // 0x1f is the first byte of the gzip header, so the file on drive C is stored
                    // compressed under the .gz name.
                    Assert.Equal(0x1f, File.ReadAllBytes(Path.Combine(ftp.DriveC, "conf.xml.gz"))[0]);
                    // Writing the configuration also stores a 32-character value in the IED's ACT
                    // property CRW.
                    Assert.Equal(32, ((string)ied.Dso.GetPropertyValue("ACT", "CRW")).Length);
                    // The read-back path's folder is not created beforehand, and reading still
                    // succeeds and decompresses to that path.
                    Assert.True(comm.ReadFileFromIED(ied, back));
                    Assert.Equal(File.ReadAllText(conf), File.ReadAllText(back));
                    Assert.False(comm.TempOldConfFileVersion);
                }
            }
        }

        [Fact]
        public void DirectoryFilesWithFilteredExtensionsAreRead()
        {
            using (var ftp = FtpDeviceServer.Start(Path.Combine(temp, "device"), User, Password))
            {
                File.WriteAllText(Path.Combine(ftp.DriveC, "report01.cfg"), "cfg");
                File.WriteAllText(Path.Combine(ftp.DriveC, "report01.dat"), "dat");
                // A shorter file with the same extension; the count of 1 below shows it is not
                // read.
                File.WriteAllText(Path.Combine(ftp.DriveC, "A.CFG"), "short");
                var ied = Ied(ftp.Address);
                Directory.CreateDirectory(Path.Combine(temp, "read"));
                List<string> files;
                using (var comm = new CommunicationHelper(ied))
                    Assert.Equal(1, comm.ReadDirectoryFromIED("C:", Path.Combine(temp, "read"), User, Password, ftp.Address, new Hashtable { { ".CFG", 1 } }, "X_", "_1", ied, out files));
                Assert.Equal("cfg", File.ReadAllText(Assert.Single(files)));
                Assert.Equal("X_REPORT01_1.CFG", Path.GetFileName(files[0]));
            }
        }

        [Fact]
        public void FtpModeIsKeptPerIed()
        {
            var ied = Ied();
            // Nothing is stored for this IED yet, so Automatic comes back.
            Assert.Equal(FTPSecurityMode.Automatic, FTPMode.GetMode(ied, true));
            FTPMode.SetMode(ied, FTPSecurityMode.Explicit);
            Assert.Equal(FTPSecurityMode.Explicit, FTPMode.GetMode(ied, false));
            // A non-IED node is refused. Only the first line of each text is compared, so the
            // parameter-name line and the line-ending style do not matter.
            Assert.Equal("Not an IED NSO.\r\nParameter name: iedNso".Split('\r')[0], Assert.Throws<ArgumentException>(() => FTPMode.GetMode(ied.Parent, false)).Message.Split('\n')[0].TrimEnd('\r'));
        }

        [Fact]
        public void SettingRightsAreReservedAndCommitted()
        {
            var ied = Ied();
            using (var comm = new CommunicationHelper(ied))
            {
                comm.BeginSession(ied);
                // Reserving writes 1 to EditSG on the device.
                Assert.True(comm.ReserveSettingRights(ied));
                Assert.Equal(1, device["LD0.LLN0.SGCB.EditSG"]);
                // Passing true commits, which sets CnfEdit to 1.
                Assert.True(comm.ReleaseOrCommitSettingRights(ied, true));
                Assert.Equal(1, device["LD0.LLN0.SGCB.CnfEdit"]);
                // Order code variant F, version XA: the IED runs in nominal mode already; nothing is written.
                Assert.True(comm.SetIedInNominalMode(ied));
                comm.EndSession();
            }
        }

        [Fact]
        public void RebootCommitsAndWaitsForTheDevice()
        {
            var ied = Ied();
            using (var comm = new CommunicationHelper(ied))
                Assert.True(comm.RebootDevice(ied, 3));
            // Version XA (order code digit 17 'A'): the reboot is a commit of the setting group edit.
            Assert.Equal(1, device["LD0.LLN0.SGCB.CnfEdit"]);
        }

        [Fact]
        public void IedNameSetterRefusesADigitFirstAndWritesTheNewNameToTheDevice()
        {
            using (var ftp = FtpDeviceServer.Start(Path.Combine(temp, "device"), User, Password))
            {
                string gz, scl = Path.Combine(temp, "conf.xml");
                // IED1 appears as LNode iedName, ConnectedAP iedName and IED name in this
                // configuration.
                File.WriteAllText(scl, "<SCL xmlns=\"http://www.iec.ch/61850/2003/SCL\" version=\"2007\"><Substation name=\"S\"><LNode iedName=\"IED1\"/></Substation>"
                    + "<Communication><SubNetwork name=\"N\"><ConnectedAP iedName=\"IED1\" apName=\"AP1\"/></SubNetwork></Communication><IED name=\"IED1\"/></SCL>");
                // The configuration is compressed and moved to drive C as conf.xml.gz, the name
                // the transfer test writes to.
                ConPackUtilities.GZipCompress(scl, out gz);
                File.Move(gz, Path.Combine(ftp.DriveC, "conf.xml.gz"));
                var ied = Ied(ftp.Address);
                ied.Dso.SetPropertyValue("SCLTechnicalKey", "IED1");
                // Seeds the device with an address for each of these five parameters before the
                // dialog opens.
                foreach (var p in new[] { "GNRLLTMS1.IPAddrSNTP1", "GNRLLTMS1.IPAddrSNTP2", "LDEV1.IPAddrGtw", "LDEV1.IPAddr", "LDEV1.IPAddrSubNtw" })
                    device["LD0." + p + ".setVal"] = "127.0.0.1";
                var messages = new List<string>();
                using (var dialog = new IEDNameSetter())
                {
                    Assert.True(dialog.Initialize(ied, true));
                    // A name starting with a digit is refused with one message box, and the dialog
                    // returns Retry.
                    Assert.Equal(DialogResult.Retry, Show(dialog, "1BAY", messages));
                    Assert.StartsWith("The name may contain only letters", Assert.Single(messages));
                    // A valid name closes the dialog with OK, then updates the project's technical
                    // key and the configuration on the device.
                    Assert.Equal(DialogResult.OK, Show(dialog, "BAY_7", messages));
                }
                Assert.Equal("BAY_7", ied.Dso.GetPropertyValue("SCLTechnicalKey"));
                string back;
                ConPackUtilities.GZipDecompress(Path.Combine(ftp.DriveC, "conf.xml.gz"), out back);
                Assert.Contains("<IED name=\"BAY_7\"", File.ReadAllText(back));
            }
        }

        [Fact]
        public void WizardOrderCodeReadIsRefusedByTheLicenceCheck()
        {
            using (var ftp = FtpDeviceServer.Start(Path.Combine(temp, "device"), User, Password))
            {
                string gz, scl = Path.Combine(temp, "conf.xml");
                File.WriteAllText(scl, "<SCL xmlns=\"http://www.iec.ch/61850/2003/SCL\" version=\"2007\"><Communication><SubNetwork name=\"N\"><ConnectedAP iedName=\"IED1\"/></SubNetwork></Communication></SCL>");
                ConPackUtilities.GZipCompress(scl, out gz);
                File.Move(gz, Path.Combine(ftp.DriveC, "conf.xml.gz"));
                var ied = Ied(ftp.Address);
                // Registers the user management service tool before the order code read.
                ied.Kernel.AddServiceTool("UMS", new UserManagement());
                ied.Dso.SetPropertyValue("SCLTechnicalKey", "");
                // The order code and revisions the reader takes from the device.
                device["LD0.LDEV1.OrdrNum.stVal"] = "HBFHAEAGNBA1BNN11G";
                device["LD0.LPHD1.PhyNam.swRev"] = "6.1.0";
                device["LD0.LINF1.DevRev.setVal"] = "6.1";
                var reader = new OrderCodeReadHelper();
                reader.InitializeReader(ied);
                var messages = new List<string>();
                // Closes boxes with BeginInvoke, so each close runs after the tick handler
                // returns.
                var timer = new Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        // The box text is taken from the non-public field msgbox_text by
                        // reflection.
                        messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                        box.BeginInvoke((Action)box.Close);
                    }
                };
                timer.Start();
                Assert.True(reader.ReadOrderCode());   // the device name is taken into the project
                timer.Dispose();
                Assert.Equal("IED1", ied.Dso.GetPropertyValue("SCLTechnicalKey"));
                // No licence data stands in, so the code read is not valid: the wizard's message names it and no order code is kept.
                Assert.Equal("The order code HBFHAEAGNBA1BNN11G read from the REF615R is not valid.", Assert.Single(messages));
                Assert.Equal("", reader.OrderCode);
                Assert.Equal("", ied.Dso.GetPropertyValue("OrderCode"));
            }
        }

        /// <summary>Uses the dialog as a user would: picks "another name", types it, presses OK; message boxes are read and closed.</summary>
        static DialogResult Show(Form dialog, string name, List<string> messages)
        {
            // Makes sure the name is typed only on the first tick that finds the dialog visible.
            bool typed = false;
            // The typing handler is added to the same timer that closes message boxes, so one tick
            // can do both. Disposing it ends both.
            using (var timer = CloseMessageBoxes(messages))
            {
                timer.Tick += (s, e) =>
                {
                    // Ticks before the dialog shows, or after the name is typed, do nothing.
                    if (typed || !dialog.Visible) return;
                    typed = true;
                    ((RadioButton)dialog.Controls["customNameRadio"]).Checked = true;
                    dialog.Controls["customNameBox"].Text = name;
                    // The OK click is posted with BeginInvoke, so it runs after this tick returns,
                    // inside the dialog's modal loop.
                    dialog.BeginInvoke((Action)(() => ((Button)dialog.Controls["okButton"]).PerformClick()));
                };
                // ShowDialog runs a modal message loop, which lets the timer's ticks fire while it
                // waits.
                return dialog.ShowDialog();
            }
        }

        /// <summary>While the timer runs, each message box shown is read and closed (as a user pressing OK).</summary>
        static Timer CloseMessageBoxes(List<string> messages)
        {
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // ToList copies the open forms first, because closing a box changes
                // Application.OpenForms during the loop.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    box.Close();
                }
            };
            timer.Start();
            // The caller owns the timer; boxes are read until it is disposed.
            return timer;
        }

        [Fact]
        public void LoginRefusedAgainWithTheStoredUserEndsInFalse()
        {
            // The server accepts only the OPERATOR account, so the default login is refused.
            using (var ftp = FtpDeviceServer.Start(Path.Combine(temp, "device"), "OPERATOR", "secret"))
            {
                var ied = Ied(ftp.Address);
                // Frame version 3.2 selects the host's FTP client, as in the configuration
                // transfer test.
                ied.Kernel.PCMFrameVersion = new Version(3, 2);
                var users = new IEDUMServiceTool();
                ied.Kernel.AddServiceTool(IEDUMToolIDs.IEDUMServicetoolID, users);
                var messages = new List<string>();
                using (var comm = new CommunicationHelper(ied))
                using (CloseMessageBoxes(messages))
                {
                    string user = User, password = Password;
                    // The default login is refused; the IED's stored user is taken from IEDUM.
                    users.StoreUser(ied.GuidValue, "OPERATOR", "secret");
                    // After the default login fails, the helper logs in as the stored user; user
                    // and password are passed by reference.
                    Assert.True(comm.OpenFTPConnection(ied, ref user, ref password, ConPackUtilities.ConnPackDispatcher.Any, false));
                    Assert.Equal("OPERATOR", comm.FTPSessionUserName);
                    comm.FTPClose();
                    // S2: the stored user is refused too; the client gives up (no null dereference) with the code's message.
                    users.StoreUser(ied.GuidValue, "OPERATOR", "old");
                    // Resets both values, since the first call may have changed them through the
                    // ref parameters.
                    user = User; password = Password;
                    // Counts the log now, so only entries from this attempt are checked.
                    int logged = PCMToolMessage.Log.Count;
                    Assert.False(comm.OpenFTPConnection(ied, ref user, ref password, ConPackUtilities.ConnPackDispatcher.Any, false));
                    // Exactly one message box, with this text, was shown during the attempt.
                    Assert.Equal(new[] { "Invalid user name or password." }, messages);
                    Assert.DoesNotContain(PCMToolMessage.Log.Skip(logged), m => m.Message.Contains("Object reference"));
                }
            }
        }
    }
}
