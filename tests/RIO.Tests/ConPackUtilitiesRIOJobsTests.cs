/*
 * Exercises the RIO600 configuration utilities end to end against host services registered on a
 * fresh kernel: zipping, SCL import and export, Modbus point lists, device parameters and FTP
 * transfers, the IP, name and mismatch dialogs, GOOSE subscriptions, tACT logic, ExtRefs, display
 * and data sets. Each test builds its IED through NewIed and keeps its files in the temp folder,
 * which xUnit makes unique because it creates a new class instance for every test. Tests that need
 * a device use AttachDevice or start an FtpDeviceServer themselves. Tests that show dialogs
 * combine ShowAndDrive with AnswerMessageBoxes, so the modal loops are driven without a person at
 * the screen.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using DRAVEVIO.PCM.Communication.ICommunicationManager;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Device;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Forms;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.ModbusReportingHelper;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using Xunit;

namespace RIO.Tests
{
    /// <summary>ConPackUtilitiesRIO jobs on the configuration data, the device and dialogs.</summary>
    public class ConPackUtilitiesRIOJobsTests
    {
        /// <summary>
        /// Order code given to every IED from NewIed; one test swaps its LAG segment for LAC to get
        /// an IED the display writer skips.
        /// </summary>
        const string Code = "---AA-LAGBA-CA-------------------------";
        /// <summary>
        /// Per-instance scratch root with a GUID suffix, so parallel or repeated runs never share
        /// PCMData, export or device folders; nothing here deletes it afterwards.
        /// </summary>
        readonly string temp = Path.Combine(Path.GetTempPath(), "RIOJobs_" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Resolves a fixture under Data/ConPackUtilities next to the test assembly, so the
        /// fixtures must be copied to the output folder.
        /// </summary>
        static string Data(string name) { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "ConPackUtilities", name); }

        /// <summary>A RIO600 IED in a project Substation1 > Bay > IED with the host's services.</summary>
        NavigatorStructureObject NewIed(string name = "RIO1")
        {
            // Each call makes its own kernel, so two IEDs from NewIed in one test share nothing
            // but the temp root.
            var kernel = new PCMKernel(Path.Combine(temp, "PCMData"));
            // ConfigurationDataServer and ReportingService are registered under the names the
            // tests later cast them back from with GetServiceTool.
            kernel.AddServiceTool("ConfigurationDataServer", new ConfigurationDataServer());
            kernel.AddServiceTool("ReportingServiceTool", new ReportingService());
            kernel.AddToolDescriptorInstance("SCLHandler", new SCLHandler());
            var project = new NavigatorStructureObject(kernel, "Substation1", DataStructureObjectType.ParentProject);
            // The IED's parent is the Bay, whose parent is the project named Substation1; the zip
            // test expects that project name as the archive name.
            var ied = new NavigatorStructureObject(kernel, name, DataStructureObjectType.IED, new NavigatorStructureObject(kernel, "Bay", DataStructureObjectType.Bay, project));
            ied.Dso.SetPropertyValue("IEDType", "RIO600");
            // SCLTechnicalKey starts out equal to the display name; the name setter test reads it
            // back as the current name and expects it to change.
            ied.Dso.SetPropertyValue("SCLTechnicalKey", name);
            ied.Dso.SetPropertyValue("OrderCode", Code);
            // ConfigFileName goes on the navigator object, not on its Dso, unlike the properties
            // above; the data set test overrides it with RIO1.cid.
            ied.SetPropertyValue("ConfigFileName", typeof(string), "RIO01_AD.xml");
            // The object type is assigned last, after every property it may read has been set.
            ied.AssignObjectType(new DRAVEVIO.PCM.ObjectTypes.RIO.ObjectTypeRIO());
            return ied;
        }

        [Fact]
        public void ConfigurationFilesOfAnIedAreZippedPerSubstationAndUnzipped()
        {
            var ied = NewIed();
            string export = Path.Combine(temp, "export");
            // The export directory has to be set before ZipCompress, because the archive is
            // expected at export/Substation1.zip.
            ied.SetPropertyValue(ConPackUtilitiesRIO.EXPORTCONFIGDIRECTORYPROPERTY, typeof(string), export);
            // The AD file directory is derived from the IED and is not created by that call, hence
            // the CreateDirectory.
            string folder = ConPackUtilitiesRIO.GetADFileDirectory(ied);
            Directory.CreateDirectory(folder);
            File.Copy(Data("RioConf.xml"), Path.Combine(folder, "RioConf.xml"), true);
            Assert.True(ConPackUtilitiesRIO.ZipCompress(ied));
            // ZipCompress moves the file into the archive instead of copying it: the source is
            // expected to be gone afterwards.
            Assert.False(File.Exists(Path.Combine(folder, "RioConf.xml")));
            // The archive is named after the project, and the IED's files sit in a RIO1_RIO1
            // subfolder inside it, as the next assertion expects.
            ConPackUtilitiesRIO.UnZipFiles(Path.Combine(export, "Substation1.zip"), Path.Combine(temp, "out"), null, false);
            Assert.Equal(File.ReadAllText(Data("RioConf.xml")), File.ReadAllText(Path.Combine(temp, "out", "RIO1_RIO1", "RioConf.xml")));
        }

        [Fact]
        public void SclOfASwitchgearIedIsImportedAndExportedWithTheHostsOptions()
        {
            var ied = NewIed();
            // Marking the IED as SwitchgearIED selects the path whose import and export options
            // come from the host.
            ied.StructureType = DataStructureType.SwitchgearIED;
            string exported = Path.Combine(temp, "exported.cid");
            Directory.CreateDirectory(temp);
            // Remembers the log length, so only messages written by this import and export are
            // checked for errors.
            int logged = PCMToolMessage.Log.Count;
            Assert.True(ConPackUtilitiesRIO.ImportFile(ied, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "ObjectTypeRIO", "RIO7.cid"), false));
            Assert.True(ConPackUtilitiesRIO.ExportFile(ied, exported, false));
            // The options come from the host's SCLHandlerCommon assembly; without it both log an error and fall back.
            Assert.DoesNotContain(PCMToolMessage.Log.Skip(logged), m => m.Category == Category.Error);
            // The exported IED keeps the name RIO7 taken from the imported file, even though the
            // project's IED is RIO1.
            Assert.Equal("RIO7", (string)XDocument.Load(exported).Descendants().First(e => e.Name.LocalName == "IED").Attribute("name"));
        }

        [Fact]
        public void ModbusPointListCountsPositionsAfterThePowerSupply()
        {
            var ied = NewIed();
            // Positions are given out of order, with the power supply at 1; the report has to
            // order modules by position, not by insertion.
            ied.Dso.SetPropertyValue("ModulesPosInformation", new Dictionary<string, int> { { "LD0.PSM1", 1 }, { "LD0.BIO2", 3 }, { "LD0.RTD1", 4 }, { "LD0.BIO1", 2 } });
            string csv = Path.Combine(temp, "points.csv");
            Directory.CreateDirectory(temp);
            // The filter string picks the CSV helper; the point list is written to csv using the
            // mappings in MbsTypes.xml.
            Assert.True(MBSReportFactory.GetMBSReportHelper("Csv files (*.csv)|*.csv").SaveReport(ied, csv, Data("MbsTypes.xml")));
            string[] lines = File.ReadAllLines(csv);
            // Each row lists module, module description, address, signal, signal description, a
            // number and access, separated by comma and space.
            Assert.Contains("LD0.BIO2, Binary inputs, 200, LD0.BIO2.Ind1, Input 1, 1, R", lines);
            Assert.Contains("LD0.RTD1, RTD inputs, '300.0', Tmp1, Temperature, 2, R", lines);

            // Given the "Pdf" key and a null path, the helper hands a report to the reporting
            // service instead of writing a file.
            Assert.True(MBSReportFactory.GetMBSReportHelper("Pdf").SaveReport(ied, null, Data("MbsTypes.xml")));
            var report = ((ReportingService)ied.Kernel.GetServiceTool("ReportingServiceTool")).Shown.Single();
            // Picks the first table with a Signal Name column and exactly four rows, and expects
            // BIO1's Ind1 in its second row.
            DataTable oneX = report.Content.OfType<DataTable>().First(t => t.Columns.Contains("Signal Name") && t.Rows.Count == 4);
            Assert.Equal("LD0.BIO1.Ind1", oneX.Rows[1]["Signal Name"]);
        }
        [Fact]
        public void ModbusPointListOfAnIedWithoutSimulationInformationListsItsDualDirectionModule()
        {
            var ied = NewIed();
            // PWRRDIR1 stands between the power supply and BIO1, and the IED has no simulation
            // information set.
            ied.Dso.SetPropertyValue("ModulesPosInformation", new Dictionary<string, int> { { "LD0.PSM1", 1 }, { "LD0.PWRRDIR1", 2 }, { "LD0.BIO1", 3 } });
            Directory.CreateDirectory(temp);
            string types = Path.Combine(temp, "MbsTypes.xml");
            // A minimal mapping file with one signal each for PWRRDIR and BIO, both using the
            // module name as a prefix.
            File.WriteAllText(types, "<MBSTypes><MBS1xMappings><Module name=\"PWRRDIR\" desc=\"Power direction\"><Signal instNo=\"1\" address=\"150\" access=\"R\" desc=\"Forward\" name=\"DirFw\" useModuleName=\"true\" /></Module>" +
                "<Module name=\"BIO\" desc=\"Binary inputs\"><Signal instNo=\"1\" address=\"100\" access=\"R\" desc=\"Input 1\" name=\"Ind1\" useModuleName=\"true\" /></Module></MBS1xMappings></MBSTypes>");
            string csv = Path.Combine(temp, "points.csv");
            Assert.True(MBSReportFactory.GetMBSReportHelper("Csv files (*.csv)|*.csv").SaveReport(ied, csv, types));
            string[] lines = File.ReadAllLines(csv);
            // Only the middle of the row is pinned, so the module column and the trailing columns
            // of the dual direction row may vary.
            Assert.Contains(lines, l => l.Contains(", Power direction, 150, LD0.PWRRDIR1.DirFw,"));
            Assert.Contains("LD0.BIO1, Binary inputs, 100, LD0.BIO1.Ind1, Input 1, 1, R", lines);
        }

        [Fact]
        public void DeviceParametersAndFilesAreWrittenAndReadBackAndAnOfflineDeviceIsRefused()
        {
            var ied = NewIed();
            // Adding the Protocol structure type lets the CommunicationManager handle this IED.
            ied.Dso.DataStructureTypeCollection.Add(DataStructureType.Protocol);
            ied.Kernel.PCMFrameVersion = new Version(2, 9); // the host's FTP client (PCMFtpClient)
            ied.Kernel.AddServiceTool("CommunicationManager", new CommunicationManager());
            // IedDevice keeps parameters in memory; the status and the Mod value set below are
            // what the helper sees.
            var device = IedDevice.Attach(ied);
            device.Status = IEDStatus.Ready;
            device["LD0.LLN0.Mod.stVal"] = "1";
            // The FTP server serves temp/device with the RIO credentials; both it and the helper
            // are disposed when the block ends.
            using (var ftp = FtpDeviceServer.Start(Path.Combine(temp, "device"), ConPackUtilitiesRIO.FTP_USER_NAME, ConPackUtilitiesRIO.FTP_PASSWORD))
            using (var comm = new CommunicationHelper(ied))
            {
                File.Copy(Data("HWCompos.xml"), Path.Combine(ftp.Root, "HWCompos.xml"));
                // Pointing the IED's IP at the local server is what makes IsDeviceOnline and the
                // file writes reach it.
                ied.Dso.SetPropertyValue("IP", ftp.Address);
                Assert.True(comm.IsDeviceOnline(ied));
                // Parameter writes and reads run inside a session opened by BeginSession and
                // closed by EndSession.
                comm.BeginSession(ied);
                // Writes 2 over the 1 set on the device above, so the read that follows proves the
                // write landed.
                Assert.True(comm.WriteParameter(ied, new List<PCMParameterDescription> { new PCMParameterDescription("LD0.LLN0.Mod.stVal", "2") }, 1));
                Assert.Equal("2", comm.ReadParameter(ied, new List<string> { "LD0.LLN0.Mod.stVal" }, 1).Single().Value);
                comm.EndSession();
                // The order code read from the device's HWCompos.xml is expected to differ from
                // Code, so it is not just the stored property.
                Assert.Equal("---AA-LAGGBA-CA", new ConPackUtilitiesRIO().GetOrderCodeFrmHWCompos(ied));
                // The RIO credentials are passed to the upload explicitly; the file is then
                // compared byte for byte in the server root.
                Assert.True(comm.WriteFileToIED(ied, Data("RioConf.xml"), ConPackUtilitiesRIO.FTP_USER_NAME, ConPackUtilitiesRIO.FTP_PASSWORD, true));
                Assert.Equal(File.ReadAllText(Data("RioConf.xml")), File.ReadAllText(Path.Combine(ftp.Root, "RioConf.xml")));

                // Once the device reports Offline, BeginSession has to throw rather than open a
                // session.
                device.Status = IEDStatus.Offline;
                var e = Assert.ThrowsAny<Exception>(() => comm.BeginSession(ied));
                // The message is the localized deviceOffline text with the status name appended in
                // parentheses.
                Assert.Equal(Dyn("deviceOffline") + " (Offline)", e.Message);
            }
        }

        [Fact]
        public void AHelperStillGivesItsMessagesAfterAnotherHelperIsDisposed()
        {
            var ied = NewIed();
            ied.Dso.DataStructureTypeCollection.Add(DataStructureType.Protocol);
            ied.Kernel.AddServiceTool("CommunicationManager", new CommunicationManager());
            // The device is Offline from the start, so the first BeginSession on comm has to fail
            // with the offline message.
            IedDevice.Attach(ied).Status = IEDStatus.Offline;
            using (var comm = new CommunicationHelper(ied))
            {
                // A second helper on the same IED is created and disposed while comm is still
                // alive; comm's message must not depend on it.
                new CommunicationHelper(ied).Dispose();
                var e = Assert.ThrowsAny<Exception>(() => comm.BeginSession(ied));
                Assert.Equal(Dyn("deviceOffline") + " (Offline)", e.Message);
            }
        }

        static string Dyn(string key)
        {
            // Reads from the resources of the assembly holding CommunicationHelper under the
            // current UI culture, so the expected text matches what the code itself builds.
            return new System.Resources.ResourceManager("DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Dyn_ConPackUtilities", typeof(CommunicationHelper).Assembly).GetString(key);
        }
        /// <summary>Shows the dialog and, once it is on screen, works its controls as a user would.</summary>
        static DialogResult ShowAndDrive(Form form, Action<Form> user)
        {
            // BeginInvoke queues the user's actions until after the Shown handler returns, so they
            // run on the UI thread inside the modal loop, with the controls live.
            form.Shown += (s, e) => form.BeginInvoke(new Action(() => user(form)));
            // Blocks until the user's actions close the dialog, typically by clicking OK, and
            // returns the result.
            return form.ShowDialog();
        }

        /// <summary>
        /// Searches child controls recursively; Single throws if the name is missing or found more
        /// than once.
        /// </summary>
        static T Find<T>(Control form, string name) where T : Control { return (T)form.Controls.Find(name, true).Single(); }

        [Fact]
        public void MismatchDialogKeepsTheDeviceSubscriptionsWhenTheProjectSideIsUnchecked()
        {
            var ied = NewIed();
            Directory.CreateDirectory(temp);
            string project = Path.Combine(temp, "project.cid");
            // The dialog writes into the project file, so a copy is used and the Data fixture
            // stays untouched.
            File.Copy(Data("project.cid"), project);
            var dialog = new ConfigurationMismatchDialog(ied, project, Data("device.cid"));
            Assert.True(dialog.HasDifferences);
            // Starts as true, so the assertion on false proves that the callback ran and found the
            // SMV box disabled.
            bool smvDiffers = true;
            Assert.Equal(DialogResult.OK, ShowAndDrive(dialog, f =>
            {
                smvDiffers = Find<CheckBox>(f, "chkSMV").Enabled;
                // Unchecking GOOSE for the project side should leave the device's subscriptions in
                // the project after OK.
                Find<CheckBox>(f, "chkGOOSE").Checked = false;
                Find<Button>(f, "btnOk").PerformClick();
            }));
            Assert.False(smvDiffers);
            // Afterwards the project holds exactly one ExtRef, and it points at IED3.
            Assert.Equal(new[] { "IED3" }, XDocument.Load(project).Descendants().Where(e => e.Name.LocalName == "ExtRef").Select(e => (string)e.Attribute("iedName")));
        }
        /// <summary>Answers the message boxes the code shows on this thread with the given button.</summary>
        static Timer AnswerMessageBoxes(DialogResult answer)
        {
            // A Windows Forms timer ticks on the thread that started it, so it fires inside the
            // modal loops of the dialogs and message boxes on this thread.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                // Finds open message boxes by their form type's name; setting DialogResult on a
                // modal form closes it with that answer.
                foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList()) box.DialogResult = answer;
            };
            timer.Start();
            // Returned so callers can dispose it in a using block, which stops the ticks.
            return timer;
        }

        /// <summary>The IED's device answering parameters from memory and FTP on this machine over a folder with the given files.</summary>
        FtpDeviceServer AttachDevice(NavigatorStructureObject ied, params string[] files)
        {
            // Gives the IED the same protocol, communication manager and Ready device as the
            // parameter test, so the dialogs can reach it.
            ied.Dso.DataStructureTypeCollection.Add(DataStructureType.Protocol);
            ied.Kernel.AddServiceTool("CommunicationManager", new CommunicationManager());
            IedDevice.Attach(ied).Status = IEDStatus.Ready;
            var ftp = FtpDeviceServer.Start(Path.Combine(temp, "device"), ConPackUtilitiesRIO.FTP_USER_NAME, ConPackUtilitiesRIO.FTP_PASSWORD);
            // Copies the named fixtures into the server root, overwriting any file already there.
            foreach (string file in files) File.Copy(Data(file), Path.Combine(ftp.Root, file), true);
            ied.Dso.SetPropertyValue("IP", ftp.Address);
            // The caller owns the server and must dispose it; the IED's IP now points at it.
            return ftp;
        }

        [Fact]
        public void IpSetterWritesTheNewAddressToTheDeviceAndTheIedFollowsIt()
        {
            var ied = NewIed();
            using (var ftp = AttachDevice(ied, "RioConf_Backup.xml", "IOParams_Backup.xml", "HWCompos.xml"))
            using (var moved = FtpDeviceServer.Start(ftp.Root, ConPackUtilitiesRIO.FTP_USER_NAME, ConPackUtilitiesRIO.FTP_PASSWORD))
            using (AnswerMessageBoxes(DialogResult.OK))
            {
                var dialog = new IEDIPSetter();
                // initialize must succeed before showing, as it loads what the dialog displays
                // from the device.
                Assert.True(dialog.initialize(ied, false));
                string shown = null;
                Assert.Equal(DialogResult.OK, ShowAndDrive(dialog, f =>
                {
                    shown = dialog.ipTextBox.Text;
                    dialog.ipTextBox.Text = moved.Address;
                    Find<Button>(f, "okButton").PerformClick();
                }));
                Assert.Equal("127.0.0.99", shown);
                // After OK the IED's own IP property has moved to the new address.
                Assert.Equal(moved.Address, ied.Dso.GetPropertyValue("IP"));
                // The device's new RioConf.xml has to hold a P element carrying the new address.
                Assert.Contains(XDocument.Load(Path.Combine(ftp.Root, "RioConf.xml")).Descendants(), e => e.Name.LocalName == "P" && e.Value == moved.Address);
            }
        }
        [Fact]
        public void IpSetterWritesANewSubnetMaskWhenTheAddressIsKept()
        {
            var ied = NewIed();
            using (var ftp = AttachDevice(ied, "RioConf_Backup.xml", "IOParams_Backup.xml", "HWCompos.xml"))
            using (var kept = FtpDeviceServer.Start(ftp.Root, ConPackUtilitiesRIO.FTP_USER_NAME, ConPackUtilitiesRIO.FTP_PASSWORD))
            using (AnswerMessageBoxes(DialogResult.OK))
            {
                // The device answers on an address past 127.0.0.1, which the SCL address edit skips.
                ied.Dso.SetPropertyValue("IP", kept.Address);
                string backup = Path.Combine(ftp.Root, "RioConf_Backup.xml");
                // Makes the backup's address match the device's address, so only the mask changes
                // in the dialog.
                File.WriteAllText(backup, File.ReadAllText(backup).Replace("127.0.0.99", kept.Address));
                var dialog = new IEDIPSetter();
                Assert.True(dialog.initialize(ied, false));
                Assert.Equal(DialogResult.OK, ShowAndDrive(dialog, f =>
                {
                    Find<TextBox>(f, "smTextBox").Text = "255.255.0.0";
                    Find<Button>(f, "okButton").PerformClick();
                }));
                // The new mask must appear in a P element of type IP-SUBNET in the written
                // RioConf.xml.
                Assert.Contains(XDocument.Load(Path.Combine(ftp.Root, "RioConf.xml")).Descendants(), e => e.Name.LocalName == "P" && (string)e.Attribute("type") == "IP-SUBNET" && e.Value == "255.255.0.0");
            }
        }
        [Fact]
        public void NameSetterWritesACustomNameToTheDeviceAndTheProject()
        {
            var ied = NewIed();
            using (var ftp = AttachDevice(ied, "RioConf_Backup.xml", "IOParams_Backup.xml", "HWCompos.xml"))
            using (AnswerMessageBoxes(DialogResult.OK))
            {
                var dialog = new IEDNameSetter();
                Assert.True(dialog.Initialize(ied, false));
                string current = null;
                Assert.Equal(DialogResult.OK, ShowAndDrive(dialog, f =>
                {
                    current = Find<TextBox>(f, "currentNameBox").Text;
                    // Choosing the custom name option and typing RIO7 replaces the name shown in
                    // currentNameBox.
                    Find<RadioButton>(f, "customNameRadio").Checked = true;
                    Find<TextBox>(f, "customNameBox").Text = "RIO7";
                    Find<Button>(f, "okButton").PerformClick();
                }));
                Assert.Equal("RIO1", current);
                // The project's SCLTechnicalKey follows the new name, not only the file on the
                // device.
                Assert.Equal("RIO7", ied.Dso.GetPropertyValue("SCLTechnicalKey"));
                // The device file's ConnectedAP has to name the IED RIO7 after the change.
                Assert.Contains(XDocument.Load(Path.Combine(ftp.Root, "RioConf.xml")).Descendants(), e => e.Name.LocalName == "ConnectedAP" && (string)e.Attribute("iedName") == "RIO7");
            }
        }
        [Fact]
        public void GooseSubscriptionsAreTakenFromTheDeviceFileAndSurviveARemoveAndAdd()
        {
            var ied = NewIed();
            Directory.CreateDirectory(temp);
            string project = Path.Combine(temp, "project.cid");
            File.Copy(Data("project.cid"), project);
            var utils = new ConPackUtilitiesRIO();
            // Copies the GOOSE subscriptions from device.cid into the project copy.
            Assert.True(utils.UpdateGooseConnections(ied, Data("device.cid"), project));
            // Exactly one subscription is read back, and it refers to IED3.
            Assert.Contains("iedName=\"IED3\"", utils.ReadGooseConnections(ied, project).Single());

            var cds = (ConfigurationDataServer)ied.Kernel.GetServiceTool("ConfigurationDataServer");
            CdsIED model = cds.GetIED(ied);
            // The model needs a housing before applications and blocks can be added to it.
            model.HousingObject = new CdsHousing();
            var type = new CdsType("GOOSERCV_BIN", "GOOSERCV_BIN");
            // Both signals are External, the direction GetSignals asks for below; the first one
            // becomes the GOOSE input.
            type.Signals.Add(new CdsType("IN", "IN") { Direction = Direction.External });
            type.Signals.Add(new CdsType("IN2", "IN2") { Direction = Direction.External });
            ISignal input = model.AddApplication("RIO600").AddTask("T").AddPOU("P").AddFunctionBlock("GOOSERCV_BIN1", type).GetSignals(Direction.External).First();
            var sds = new SCLDataServer();
            ied.Kernel.AddServiceTool("SCLDataServer", sds);
            // Loading the project under the name RIO1 gives the receive IEDs whose single data
            // attribute is connected to the block input.
            sds.Load(ied, project, "RIO1");
            var attribute = sds.GetGooseReceiveIEDs(ied.Dso, null).Single().LogicalDevices.Single().LogicalNodes.Single().DataObjects.Single().DataAttributes.Single();
            attribute.Connect(input);

            // Removal returns the connections keyed by source reference, with the block recorded
            // as GOOSERCV_BIN_1 even though its function block is named GOOSERCV_BIN1.
            var removed = utils.RemoveGOOSEConnections(ied);
            Assert.Equal(new[] { "GOOSERCV_BIN_1.IN" }, removed["IED3_LD0.GGIO2.Ind1.stVal"]);
            Assert.False(input.IsConnected());
            // Feeding the same dictionary back has to reconnect the attribute to the very same
            // input object.
            utils.AddGOOSEConnections(ied, removed);
            Assert.Equal(new IConnectableObject[] { input }, attribute.GetTargetObjects());
        }
        /// <summary>The host's type data (housing RIO600, blocks AND and OR, signals named by pin) and the tACT logic of logic.cid (or of the given file)
        /// read into the IED's CDS model, or taken as its pre-configuration with the file's CALLs as block names.</summary>
        ConfigurationDataServer ReadLogic(NavigatorStructureObject ied, string source = null, bool preConfiguration = false)
        {
            var cds = (ConfigurationDataServer)ied.Kernel.GetServiceTool("ConfigurationDataServer");
            // Registers RIO600 as a housing type, the housing name the loaders and the tACT test
            // expect.
            cds.TypeSystem.AddHousingType(new CdsType("RIO600", "RIO600"));
            foreach (string name in new[] { "AND", "OR" })
            {
                // Parses LogicType from the block name, so AND and OR must exist as members of
                // that enum.
                var type = new CdsType(name, name, false, (LogicType)Enum.Parse(typeof(LogicType), name));
                var rule = new CdsCreationRule(10, true);
                rule.Instances.Add(new PIDFnInstance(1, false));
                type.CreationRules.Add(rule);
                // Each gate has one input IN1 and one output OUT, and both carry 1 as their second
                // name.
                type.Signals.Add(new CdsType("IN1", "1") { Direction = Direction.Input });
                type.Signals.Add(new CdsType("OUT", "1") { Direction = Direction.Output });
                cds.TypeSystem.AddFunctionType(type);
            }
            // Two 61850 blocks, each listing its name followed by its signal names.
            foreach (var block in new[] { new[] { "LD0.XGGIO1", "Ind1.stVal", "Ind2.stVal" }, new[] { "LD0.SPCGGIO1", "SPCSO1.stVal", "SPCSO2.stVal" } })
            {
                var type = new CdsType(block[0], block[0]);
                var rule = new CdsCreationRule(10, true);
                rule.Instances.Add(new PIDFnInstance(1, false));
                type.CreationRules.Add(rule);
                foreach (string signal in block.Skip(1))
                    type.Signals.Add(new CdsType(signal, block[0] + "." + signal) { Direction = block[0] == "LD0.XGGIO1" ? Direction.Output : Direction.Input });
                cds.TypeSystem.AddFunctionType(type);
            }
            Directory.CreateDirectory(temp);
            // The file is named after the IED's GUID; File.Copy does not overwrite, so ReadLogic
            // can run once per IED only.
            string file = Path.Combine(temp, ied.GuidValue + ".cid");
            File.Copy(source ?? Data("logic.cid"), file);
            // Makes sure the IED's model exists before either loader fills it.
            cds.GetIED(ied);
            var utils = new ConPackUtilitiesRIO();
            // The pre-configuration path first reads block names from the file's CALLs; otherwise
            // the whole tACT logic is read into the model.
            Assert.True(preConfiguration ? utils.PopulateCDSWithPreConfiguration(ied, utils.GetDeviceBlockNamesFromtACTPrivate(file), "RIO600", file, null, false, false)
                : utils.ReadConfigurationFromtACTToCDS(ied, "RIO600", file, null));
            return cds;
        }

        [Fact]
        public void CompositionUpdateCreatesAndRemovesFunctions()
        {
            var ied = NewIed();
            var cds = ReadLogic(ied);
            // Adds a second AND instance and removes OR instance 1 from the logic read from
            // logic.cid.
            Assert.True(new ConPackUtilitiesRIO().UpdateFunctionsUsingCUT(ied, new List<string> { "AND.2" }, new List<string> { "OR.1" }));
            CdsIED model = cds.GetIED(ied);
            // Lists the remaining functions as type and instance number: AND.1 from the file plus
            // the new AND.2, and OR.1 gone.
            Assert.Equal(new[] { "AND.1", "AND.2" }, model.GetFunctions(model.Applications[0]).Select(f => f.GetTypeDescriptor().InternalTypeName + "." + f.InstanceNumber));
            // The update stores the model exactly once.
            Assert.Equal(1, cds.StoreCount[ied.GuidValue]);
        }

        [Fact]
        public void TactLogicOfAFileBuildsTheConfigurationDataIsWrittenBackAndReadAgain()
        {
            var ied = NewIed();
            var cds = ReadLogic(ied);
            CdsIED model = cds.GetIED(ied);
            var utils = new ConPackUtilitiesRIO();

            Assert.Equal("RIO600", model.Housing.Name);
            var blocks = model.GetFunctions(model.Applications.Single()).ToDictionary(b => b.Name);
            // The task holding the AND block runs every 10 ms after reading logic.cid.
            Assert.Equal(10, blocks["AND"].POU.Task.CycleTimeMs);
            // Execution orders 3 and 4 come from the ExecOrder attributes of the file's CALLs.
            Assert.Equal(new[] { 3, 4 }, new[] { blocks["AND"].ExecutionOrder, blocks["OR"].ExecutionOrder });
            // The single output of AND targets the single input of OR.
            Assert.Equal(blocks["OR"].GetSignals(Direction.Input).Single(), blocks["AND"].GetSignals(Direction.Output).Single().GetTargetObjects().Single());

            string written = Path.Combine(temp, "written.cid");
            File.Copy(Data("logic.cid"), written);
            // Writes the model's first application as tACT logic into a copy of logic.cid.
            Assert.True(utils.WriteAppToFileAsLogics(ied, model, model.Applications[0], ConPackUtilitiesRIO.GetADFilePath(ied), written));
            var logic = XDocument.Load(written).Descendants().Single(e => e.Name.LocalName == "LOGIC").Elements().ToList();
            // The written LOGIC element lists the CALLs AND.1 then OR.1.
            Assert.Equal(new[] { "AND.1", "OR.1" }, logic.Where(e => e.Name.LocalName == "CALL").Select(e => (string)e.Attribute("Name")));
            var op = logic.Single(e => e.Name.LocalName == "OP");
            // The single OP runs from AND.1.O1 to OR.1.I1, using pin 1 on both blocks.
            Assert.Equal("AND.1.O1 > OR.1.I1", (string)op.Attribute("s") + " > " + (string)op.Attribute("t"));

            // A fresh IED with its own kernel reads the written file, so nothing is carried over
            // from the first model.
            var again = NewIed();
            CdsIED read = ReadLogic(again, written).GetIED(again);
            var readBlocks = read.GetFunctions(read.Applications.Single()).ToDictionary(b => b.Name);
            // Round trip: the same execution orders and the same connection come back from the
            // written file.
            Assert.Equal(new[] { 3, 4 }, new[] { readBlocks["AND"].ExecutionOrder, readBlocks["OR"].ExecutionOrder });
            Assert.Equal(readBlocks["OR"].GetSignals(Direction.Input).Single(), readBlocks["AND"].GetSignals(Direction.Output).Single().GetTargetObjects().Single());
        }

        [Fact]
        public void ConnectionsOf61850BlocksAreWrittenAsExtRefsDirectOrThroughAGate()
        {
            var ied = NewIed();
            // The IP is set before writing ExtRefs, though the expected rows show no address.
            ied.Dso.SetPropertyValue("IP", "127.0.0.1");
            CdsIED model = ReadLogic(ied, Data("extrefs.cid")).GetIED(ied);
            string written = Path.Combine(temp, "extrefs.cid");
            File.Copy(Data("extrefs.cid"), written);
            // Flattens each ExtRef into its eight reference attributes joined by spaces, in
            // document order.
            Func<IEnumerable<string>> extRefs = () => XDocument.Load(written).Descendants().Where(e => e.Name.LocalName == "ExtRef")
                .Select(e => string.Join(" ", new[] { "iedName", "ldInst", "prefix", "lnClass", "lnInst", "doName", "daName", "intAddr" }.Select(a => (string)e.Attribute(a))));
            // Both signals of XGGIO1 feed SPCGGIO1; the gate between them, OR or AND, shows up
            // inside intAddr.
            var expected = new[] { "RIO1 LD0 X GGIO 1 Ind1 stVal FF-FF-FF-FF-FF-FF,0,0,LD0.SPCGGIO1.SPCSO1.stVal,A,0,OR,Dynamic",
                "RIO1 LD0 X GGIO 1 Ind2 stVal FF-FF-FF-FF-FF-FF,0,0,LD0.SPCGGIO1.SPCSO2.stVal,A,0,AND,Dynamic" };

            Assert.True(new ConPackUtilitiesRIO().WriteAppToFileAsExtRefs(ied, model, model.Applications[0], ConPackUtilitiesRIO.GetADFilePath(ied), written));
            Assert.Equal(expected, extRefs());
            // The full application writer has to produce the same two ExtRefs as the ExtRef-only
            // writer.
            Assert.True(new ConPackUtilitiesRIO().WriteApplicationFromCDSToFile(model, ConPackUtilitiesRIO.GetADFilePath(ied), written, ied, false, "", "", "", "", ""));
            Assert.Equal(expected, extRefs());
        }

        [Fact]
        public void WrittenDeviceFileKeepsTheLogicalNodesOfEachLogicalDevice()
        {
            var ied = NewIed();
            ied.Dso.SetPropertyValue("IP", "127.0.0.1");
            CdsIED model = ReadLogic(ied, Data("extrefs.cid")).GetIED(ied);
            string written = Path.Combine(temp, "twoldevices.cid");
            // Closes the file's first LDevice and appends LD1 with its own LLN0 and GGIO2 nodes.
            File.WriteAllText(written, File.ReadAllText(Data("extrefs.cid")).Replace("</LDevice>",
                "</LDevice><LDevice inst=\"LD1\"><LN0 lnClass=\"LLN0\" inst=\"\" lnType=\"LLN0_T\" /><LN prefix=\"Y\" lnClass=\"GGIO\" inst=\"2\" lnType=\"GGIO_I\" /></LDevice>"));

            Assert.True(new ConPackUtilitiesRIO().WriteApplicationFromCDSToFile(model, ConPackUtilitiesRIO.GetADFilePath(ied), written, ied, false, "", "", "", "", ""));
            // Keys by LDevice inst, so a duplicate inst would throw; each LN is written as prefix,
            // class and instance.
            var lns = XDocument.Load(written).Descendants().Where(e => e.Name.LocalName == "LDevice")
                .ToDictionary(d => (string)d.Attribute("inst"), d => string.Join(" ", d.Elements().Where(e => e.Name.LocalName.StartsWith("LN")).Select(e => (string)e.Attribute("prefix") + (string)e.Attribute("lnClass") + (string)e.Attribute("inst"))));
            // LD0 keeps LLN0 and its two GGIO nodes in order, and LD1 is left exactly as written
            // in.
            Assert.Equal("LLN0 XGGIO1 SPCGGIO1", lns["LD0"]);
            Assert.Equal("LLN0 YGGIO2", lns["LD1"]);
        }

        [Fact]
        public void PreConfigurationConnectsTheSourceOutputToTheTargetInput()
        {
            var ied = NewIed();
            // Builds the model from the pre-configuration path rather than the full tACT reader.
            CdsIED model = ReadLogic(ied, null, true).GetIED(ied);
            var blocks = model.GetFunctions(model.Applications.Single()).ToDictionary(b => b.Name);
            // The pre-configuration still ends with AND's output connected to OR's input.
            Assert.Equal(blocks["OR"].GetSignals(Direction.Input).Single(), blocks["AND"].GetSignals(Direction.Output).Single().GetTargetObjects().Single());
        }

        [Fact]
        public void SavedSignalDetailsAndGooseVisibilityOfAFunctionAreTakenFromTheFile()
        {
            var ied = NewIed();
            // This file goes to the system temp folder, not the per-test folder, so ReadLogic can
            // copy it into its own.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cid");
            // Swaps AND.1's self-closing CALL for one with a Visibility attribute and an INCALL
            // renaming input 1 to Start.
            File.WriteAllText(file, File.ReadAllText(Data("logic.cid")).Replace("<tACT:CALL Name=\"AND.1\" ExecOrder=\"3\" />",
                "<tACT:CALL Name=\"AND.1\" ExecOrder=\"3\" Visibility=\"80\"><tACT:INCALL Name=\"1\" UserDefinedName=\"Start\" /></tACT:CALL>"));
            CdsIED model = ReadLogic(ied, file).GetIED(ied);
            IFunctionBlock and = model.GetFunctions(model.Applications.Single()).Single(b => b.Name == "AND");
            // Only the input named by the INCALL is renamed; the output keeps its type name OUT.
            Assert.Equal(new[] { "Start", "OUT" }, new[] { and.GetSignals(Direction.Input).Single().Name, and.GetSignals(Direction.Output).Single().Name });
            // GOOSE comes from the saved visibility; the block's other visibility bits stay its own.
            Assert.Equal(PCMDataVisibility.GOOSE, and.Visibility);
        }

        [Fact]
        public void EachBranchBehindAGateKeepsItsOwnCondition()
        {
            // Builds free-standing blocks of a given logic type with one input and one output,
            // without a model.
            Func<string, LogicType, CdsFunctionBlock> block = (name, logic) =>
            {
                var type = new CdsType(name, name, false, logic);
                type.Signals.Add(new CdsType("IN", "IN") { Direction = Direction.Input });
                type.Signals.Add(new CdsType("OUT", "OUT") { Direction = Direction.Output });
                return new CdsFunctionBlock(type);
            };
            // AND feeds NOT and T2, and NOT feeds T1, so T1 sits behind a negation.
            CdsFunctionBlock and = block("AND", LogicType.AND), not = block("NOT", LogicType.NOT), first = block("T1", LogicType.Default), second = block("T2", LogicType.Default);
            and.GetSignals(Direction.Output)[0].Connect(not.GetSignals(Direction.Input)[0]);
            and.GetSignals(Direction.Output)[0].Connect(second.GetSignals(Direction.Input)[0]);
            not.GetSignals(Direction.Output)[0].Connect(first.GetSignals(Direction.Input)[0]);
            var targets = new List<IConnectableObject>();
            var conditions = new Dictionary<IConnectableObject, List<string>>();
            var path = new List<ISignal>();
            var conversions = new List<string>();
            string cond = "AND";
            // The walk starts from condition AND with no negation; the lists are filled in place
            // through ref.
            bool negation = false;
            // Follows the signal from AND's input to every reachable target and records the
            // condition for each branch.
            new ConPackUtilitiesRIO().ResolveTargetSignal(and.GetSignals(Direction.Input)[0], ref targets, ref cond, ref negation, ref conditions, ref path, ref conversions);
            // T1, behind NOT, gets the negated condition, while T2 keeps the plain one; the NOT on
            // one branch does not leak into the other.
            Assert.Equal(new[] { "!AND" }, conditions[first.GetSignals(Direction.Input)[0]]);
            Assert.Equal(new[] { "AND" }, conditions[second.GetSignals(Direction.Input)[0]]);
        }

        [Fact]
        public void SingleLineDiagramOfAFileIsReadIntoTheDisplayWrittenBackAndReadAgain()
        {
            var ied = NewIed();
            var cds = (ConfigurationDataServer)ied.Kernel.GetServiceTool("ConfigurationDataServer");
            // Registers a display node type for every LHMINodeType value, so any node in the file
            // can be created.
            foreach (LHMINodeType t in Enum.GetValues(typeof(LHMINodeType))) cds.TypeSystem.AddDisplayNodeType(new CdsDisplayNodeType(t));
            CdsIED model = cds.GetIED(ied);
            model.CreateDisplay(new CdsDisplayType("Large", 0) { DisplayWidth = 320, DisplayHeight = 240, SymbolSize = 20, CharacterWidth = 8, CharacterHeight = 14 });
            var pou = model.AddApplication("RIO600").AddTask("T").AddPOU("P");
            // Each entry is a signal path and a short suffix, split at the colon; the suffix
            // completes the signal's TypeObjectId.
            foreach (var s in new[] { "LD0.CBCSWI1.Pos.stVal:e2", "LD0.DCXSWI1.Pos.stVal:e4", "LD0.MMXU1.TotW.mag:e6" }.Select(s => s.Split(':')))
            {
                var type = new CdsType(s[0], s[0]);
                // Each block exposes one output signal visible as a display node.
                type.Signals.Add(new CdsType(s[0], s[0]) { Direction = Direction.Output, Visibility = SignalVisibility.DisplayNode, TypeObjectId = new Guid("72900000-0000-0000-0000-0000000000" + s[1]) });
                pou.AddFunctionBlock(s[0], type);
            }
            // The IED is flagged as in a CRW operation before the display is read and written.
            ConPackUtilitiesRIO.SetCRWOngoing(ied, true);
            var utils = new ConPackUtilitiesRIO();
            // Renders each node as type, name, position, connected signal names and link
            // destinations, joined by semicolons.
            Func<string> display = () => string.Join("; ", model.LHMIDisplay.Pages.Single().Containers.Single().Nodes.Cast<CdsDisplayNode>().Select(n => n.GetTypeDescriptor().Type + " " + n.Name + " " + n.XPos + "," + n.YPos
                + string.Concat(n.GetTargetObjects().Cast<ISignal>().Select(g => " " + g.Name)) + string.Concat(n.Links.Select(l => " >" + l.Destination.Name))));
            Directory.CreateDirectory(temp);
            string written = Path.Combine(temp, "display.cid");
            File.Copy(Data("display.cid"), written);

            Assert.True(utils.ReadDisplayConfigurationFromFile(ied, model.LHMIDisplay, model, written));
            string read = display();
            // The breaker and the isolator each link to the connectivity node CN1; the measurand
            // and the text node carry no name.
            Assert.Equal("CB CB1 40,60 LD0.CBCSWI1.Pos.stVal >CN1; Isolator DC1 40,140 LD0.DCXSWI1.Pos.stVal >CN1; Transparent CN1 40,100; Measurand  120,40 LD0.MMXU1.TotW.mag; Text  120,10", read);
            // Writes the display back into the SCL file as substation topology.
            Assert.True(utils.WriteGdeToSclFile(ied, written));
            var bay = XDocument.Load(written).Descendants().Single(e => e.Name.LocalName == "Bay");
            // The Bay holds exactly two terminals, both on the node S1/V1/B1/CN1.
            Assert.Equal(new[] { "S1/V1/B1/CN1", "S1/V1/B1/CN1" }, bay.Descendants().Where(e => e.Name.LocalName == "Terminal").Select(e => (string)e.Attribute("connectivityNode")));
            Assert.True(utils.ReadDisplayConfigurationFromFile(ied, model.LHMIDisplay, model, written));
            // Reading the written file again has to give the identical display string.
            Assert.Equal(read, display());
        }

        [Fact]
        public void DisplayIsNotWrittenForAnIedOfVersionCAndTheWriteSucceeds()
        {
            var ied = NewIed();
            // Changing LAG to LAC in the order code makes WriteGdeToSclFile skip the display.
            ied.Dso.SetPropertyValue("OrderCode", Code.Replace("LAG", "LAC"));
            Directory.CreateDirectory(temp);
            string written = Path.Combine(temp, "display.cid");
            File.Copy(Data("display.cid"), written);
            Assert.True(new ConPackUtilitiesRIO().WriteGdeToSclFile(ied, written));
            // The write reports success yet leaves the file identical to the fixture.
            Assert.Equal(File.ReadAllText(Data("display.cid")), File.ReadAllText(written));
        }

        [Fact]
        public void DefaultBinaryDataSetTakesTheHealthEntriesOfTheFirstRulesSource()
        {
            var ied = NewIed();
            ied.SetPropertyValue("ConfigFileName", typeof(string), "RIO1.cid"); // not in the package: the project's copy
            // The configuration path comes from ConfigFileName, now RIO1.cid, so the fixture is
            // copied to where the splitter looks.
            string file = ConPackUtilitiesRIO.GetConfigurationFilePath(ied);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "RIO1.cid"), file);
            // The rules file sits next to the configuration file; its version 1.8 matches
            // CurrentIEDVersion below, and the binary rule comes before the analog one.
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(file), "DataSetRules.xml"), "<DataSetRules><Version No=\"1.8\"><Modules><Module type=\"LD0.BIO\">" +
                "<Rule TypeDataDS=\"TD_Binary\" ConfigDS=\"StatusDs_\" MaxModulesPerDS=\"4\" AllowOtherData=\"true\" /><Rule TypeDataDS=\"TD_Analog\" ConfigDS=\"AnalogDs_\" MaxModulesPerDS=\"4\" AllowOtherData=\"true\" /></Module></Modules></Version></DataSetRules>");
            // Maps LD0.DIGGIO1 to module LD0.BIO1 and splits in place, with the same file as input
            // and output.
            new DataSetSplitter { CurrentIEDVersion = "1.8" }.SplitDataSets(ied, new Dictionary<string, string> { { "LD0.DIGGIO1", "LD0.BIO1" } }, file, file, "RIO1");
            XElement binary = XDocument.Load(file).Descendants().Single(e => e.Name.LocalName == "DataSet" && (string)e.Attribute("name") == "BinaryDs_1");
            // BinaryDs_1 is expected to hold just the LPHD1 health entry.
            Assert.Equal(new[] { "LPHD1" }, binary.Elements().Select(f => (string)f.Attribute("lnClass") + (string)f.Attribute("lnInst")));
        }

        [Fact]
        public void SplitByModulesKeepsADataSetOfAnotherName()
        {
            var ied = NewIed();
            Directory.CreateDirectory(temp);
            string file = Path.Combine(temp, "split.cid");
            // An inline SCL with a GooseDs and a BinaryDS data set, each referencing a DIM GGIO1
            // signal.
            File.WriteAllText(file, "<SCL xmlns=\"http://www.iec.ch/61850/2003/SCL\"><IED name=\"RIO1\"><AccessPoint name=\"S1\"><Server><LDevice inst=\"LD0\"><LN0 lnClass=\"LLN0\" inst=\"\" lnType=\"LLN0_T\">" +
                "<DataSet name=\"GooseDs\"><FCDA ldInst=\"LD0\" prefix=\"DIM\" lnClass=\"GGIO\" lnInst=\"1\" doName=\"Ind2\" fc=\"ST\" /></DataSet>" +
                "<DataSet name=\"BinaryDS\"><FCDA ldInst=\"LD0\" prefix=\"DIM\" lnClass=\"GGIO\" lnInst=\"1\" doName=\"Ind1\" fc=\"ST\" /></DataSet></LN0></LDevice></Server></AccessPoint></IED></SCL>");
            // Splits by the module LD0.DIMGGIO1, the prefix, class and instance of both FCDAs.
            new ConPackUtilitiesRIO().SplitDSsByModules(ied, file, new List<string> { "LD0.DIMGGIO1" });
            var dataSets = XDocument.Load(file).Descendants().Where(e => e.Name.LocalName == "DataSet");
            // Both data sets remain unchanged and in their original order, with one FCDA each.
            Assert.Equal(new[] { "GooseDs.Ind2", "BinaryDS.Ind1" }, dataSets.Select(d => (string)d.Attribute("name") + "." + string.Join(",", d.Elements().Select(f => (string)f.Attribute("doName")))));
        }
    }
}
