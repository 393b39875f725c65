/*
 * Runs the RIO dispatchers against a simulated device and an FTP server in a temporary folder.
 * NewIed builds a project, station, bay and IED tree on a new kernel. AttachDevice then registers
 * communication, attaches the device, starts the FTP server with the package's credentials, copies
 * the given data files to it and points the IED's IP at it. Each test gets a dispatcher from the
 * object type through a broker interface, runs a job or transaction, and checks what ends up on
 * the server or in the host. Transactions are driven by one JobReady call per returned job,
 * followed by Commit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using DRAVEVIO.PCM.Communication.ICommunicationManager;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Device;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.PCMInterfaces.Tools.CRW;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.Tools.ACTInterfaces;
using Xunit;

namespace RIO.Tests
{
    /// <summary>The RIO dispatchers against the device: ACT layout and monitoring (ACTDispatcher), parameters (ParameterDispatcherRIO), common read (TransactionDispatcherRIO).</summary>
    public class RIOOnlineDispatcherTests
    {
        /// <summary>
        /// Default order code for NewIed. The parameter and transaction tests pass a different one,
        /// and their expected modules follow from it.
        /// </summary>
        const string Code = "---AA-LAGBA-CA-------------------------";
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder under the
        /// system temp path.
        /// </summary>
        readonly string temp = Path.Combine(Path.GetTempPath(), "RIOOnline_" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Test data lives in the output folder under Data, then the dispatcher's subfolder, then
        /// the file name.
        /// </summary>
        static string Data(string part, string name) { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", part, name); }

        /// <summary>A new RIO600 IED of a station (object type ObjectTypeRIO), without an AD file: the code makes it from the package's design.</summary>
        NavigatorStructureObject NewIed(string orderCode = Code)
        {
            // The kernel's data root is temp/PCMData. The ACT test checks that the created AD file
            // path falls under it.
            var kernel = new PCMKernel(Path.Combine(temp, "PCMData"));
            kernel.AddServiceTool("ConfigurationDataServer", new ConfigurationDataServer());
            kernel.AddServiceTool("SCLDataServer", new SCLDataServer());
            var project = new NavigatorStructureObject(kernel, "Project1", DataStructureObjectType.ParentProject);
            project.Dso.SetPropertyValue("SclVersion", "2003A");
            var unit = new NavigatorStructureObject(kernel, "Station1", DataStructureObjectType.SubStationUnit, project);
            var station = new NavigatorStructureObject(kernel, "Substation1", DataStructureObjectType.System, unit);
            var ied = new NavigatorStructureObject(kernel, "RIO1", DataStructureObjectType.IED, new NavigatorStructureObject(kernel, "Bay", DataStructureObjectType.Bay, station));
            ied.Dso.SetPropertyValue("IEDType", "RIO600");
            ied.Dso.SetPropertyValue("SCLTechnicalKey", "RIO1");
            ied.Dso.SetPropertyValue("OrderCode", orderCode);
            // Empty module maps: the IED starts without any recorded modules or positions.
            ied.Dso.SetPropertyValue("ModulesInformation", new Dictionary<string, int>());
            ied.Dso.SetPropertyValue("ModulesPosInformation", new Dictionary<string, int>());
            ied.AssignObjectType(new DRAVEVIO.PCM.ObjectTypes.RIO.ObjectTypeRIO());
            return ied;
        }

        /// <summary>
        /// The FTP server is returned so the caller can dispose of it with using and can reach its
        /// Root and Address.
        /// </summary>
        FtpDeviceServer AttachDevice(NavigatorStructureObject ied, string part, params string[] files)
        {
            ied.Dso.DataStructureTypeCollection.Add(DataStructureType.Protocol);
            ied.Dso.DataStructureTypeCollection.Add(DataStructureType.CommDomain);
            ied.Kernel.AddServiceTool("CommunicationManager", new CommunicationManager());
            var device = IedDevice.Attach(ied);
            device.Status = IEDStatus.Ready;
            // Device value for the hardware signal that the monitoring test reads back as 1.
            device["LD0.DIGGIO1.Ind1.stVal"] = "True";
            var ftp = FtpDeviceServer.Start(Path.Combine(temp, "device"), ConPackUtilitiesRIO.FTP_USER_NAME, ConPackUtilitiesRIO.FTP_PASSWORD);
            // Overwriting lets a file be copied even if the server root already holds one with
            // that name.
            foreach (string file in files) File.Copy(Data(part, file), Path.Combine(ftp.Root, file), true);
            ied.Dso.SetPropertyValue("IP", ftp.Address);
            return ftp;
        }

        [Fact]
        public void ActLayoutOfAnIedWithoutADFileGoesToTheDeviceAndBack()
        {
            var ied = NewIed();
            var layout = new XmlDocument();
            layout.Load(Data("ACT", "RIO_ACTLayout.xml"));
            using (var ftp = AttachDevice(ied, "ACT"))
            {
                // The FTP user name and password are stored as the IED's CRW credentials, and CRW
                // is marked as ongoing before the layout write.
                new ConPackUtilitiesRIO().SaveIedUserPassword(ied, "PD_IEDValue", "CRWUsername", "CRWPassword", ConPackUtilitiesRIO.FTP_USER_NAME, ConPackUtilitiesRIO.FTP_PASSWORD);
                ConPackUtilitiesRIO.SetCRWOngoing(ied, true);
                var act = ((IPCMACTDispatcherBroker)ied.PCMObjectType).GetPCMACTDispatcher(ied);
                Assert.True(act.WriteGraphicalData(ied, layout));
                // The IED had no AD file, so writing the layout created one under the kernel's
                // FIConPackImportedCID folder.
                Assert.StartsWith(Path.Combine(temp, "PCMData", "FIConPackImportedCID"), ConPackUtilitiesRIO.GetADFilePath(ied));
                var onDevice = new XmlDocument();
                onDevice.Load(Path.Combine(ftp.Root, "RIO_ACTLayout.xml"));
                // Comparing OuterXml needs an exact round trip: the file on the server and the
                // layout read back must both match what was written.
                Assert.Equal(layout.OuterXml, onDevice.OuterXml);
                XmlDocument read;
                act.ReadGraphicalData(ied, out read);
                Assert.Equal(layout.OuterXml, read.OuterXml);
            }
        }

        [Fact]
        public void ActMonitoringDeliversTheDeviceValuesOfHardwareChannels()
        {
            var ied = NewIed();
            // The module's only signal uses the same path that AttachDevice gives a device value,
            // so monitoring has something to deliver.
            var module = new CdsType("BIO", "BIO");
            module.Signals.Add(new CdsType("Ind1", "LD0.DIGGIO1.Ind1.stVal") { Visibility = SignalTypeVisibility.InsertableSignal });
            ((ConfigurationDataServer)ied.Kernel.GetServiceTool("ConfigurationDataServer")).TypeSystem.AddHardwareModuleType(module);
            // The block and signal refer to the registered module type and signal type by their
            // type IDs.
            var signal = new ACTSignal("Ind1", new ACTBlock(UserAction.None, module.TypeObjectId, 0, 0, "BIO1", 1, "BIO", Guid.NewGuid(), "", true), module.Signals[0].TypeObjectId, 0);
            using (AttachDevice(ied, "ACT"))
            {
                var act = ((IPCMACTDispatcherBroker)ied.PCMObjectType).GetPCMACTDispatcher(ied);
                var polled = new ManualResetEvent(false);
                // The first value-change event releases the wait. The test allows 10 s and stops
                // monitoring while the device is still attached.
                act.SignalValueChangeEvent += (s, e) => polled.Set();
                Assert.True(act.MonitorSignalValues(ied, new IACTSignal[0], new IACTSignal[] { signal }));
                Assert.True(polled.WaitOne(10000));
                act.StopMonitoring();
            }
            // The device value "True" reaches the signal as 1.
            Assert.Equal(1, signal.SignalValue);
        }

        [Fact]
        public void ParameterReadOnlineNamesTheDeviceParametersAfterTheConfiguredModules()
        {
            var ied = NewIed("---AA-LAGCA-BA-------------------------");
            // The returned path is not used: the call is made before the device is attached and
            // the dispatcher is fetched.
            ConPackUtilitiesRIO.GetADFilePath(ied);
            using (AttachDevice(ied, "ParameterDispatcher", "HWCompos.xml", "IOParams_Backup.xml", "RioConf_Backup.xml"))
            {
                var dispatcher = (IPCMParameterDispatcher_v11)((IPCMParameterDispatcherBrokerWithIedNso)ied.PCMObjectType).GetParameterDispatcher(ied);
                var done = new ManualResetEvent(false);
                ParameterJobStatus? status = null;
                // The job runs asynchronously: the ready event records its status and releases the
                // wait, which is given up to 60 s.
                dispatcher.ParameterJobReadyEvent += (s, d) => { status = s; done.Set(); };
                dispatcher.ParameterJobStatusEvent += (s, d, index, count) => { };
                dispatcher.BeginSession(ied);
                var parameters = new[] { new PCMParameterDescription("General.IEDName", ""), new PCMParameterDescription("BIOGGIO1.Filter", ""), new PCMParameterDescription("BIOGGIO1.1.Inversion", "") };
                // The descriptions are filled in place. The assert reads Value from the same
                // objects.
                dispatcher.StartParameterReadJob(parameters, ParameterJobControl.SyncNoSubstitution, new IEditedParameter[0]);
                Assert.True(done.WaitOne(60000));
                Assert.Equal(ParameterJobStatus.Success, status);
                // Read from the copied device files: the IED name, the module's filter setting and
                // channel 1's inversion.
                Assert.Equal(new object[] { "RIO1", "5", "0" }, parameters.Select(p => p.Value));
            }
        }

        [Fact]
        public void CommonReadOnlineRunsTheJobsAndTakesTheDeviceConfiguration()
        {
            var ied = NewIed("---AA-LAGCA-BA-------------------------");
            // The ACT tool and the parameter hierarchy structure type are set up before the common
            // read begins.
            ied.Kernel.AddToolDescriptorInstance("ACTMain", new ACTTool());
            ied.Kernel.ActiveStructureType = DataStructureType.IEDParameterDataHierarchy;
            ConPackUtilitiesRIO.GetADFilePath(ied);
            using (AttachDevice(ied, "ParameterDispatcher", "HWCompos.xml", "RioConf.xml", "RioConf_Backup.xml", "RIO_ACTLayout.xml"))
            {
                var crw = ((IPCMTransactionDispatcherBroker)ied.PCMObjectType).GetTransactionDispatcher(ied);
                var jobs = crw.BeginReadTransaction(ied);
                // The read transaction lists four jobs. The test reads the layout before the first
                // JobReady and the SCL after the second, then acknowledges the remaining two.
                Assert.Equal(new[] { ConfigurationDataType.Reference, ConfigurationDataType.Application, ConfigurationDataType.SCL, ConfigurationDataType.CDS }, jobs);
                XmlDocument layout;
                ((IPCMACTDispatcherBroker)ied.PCMObjectType).GetPCMACTDispatcher(ied).ReadGraphicalData(ied, out layout);
                crw.JobReady(ied);
                crw.JobReady(ied);
                FileInfo scl = ((ISCLDispatcherBroker)ied.PCMObjectType).GetDispatcher().ReadIEDSCL(ied);
                crw.JobReady(ied);
                crw.JobReady(ied);
                // Commit succeeds only after all four jobs have been acknowledged.
                Assert.True(crw.Commit(ied));
                Assert.Equal("GraphicalLayout", layout.DocumentElement.Name);
                // The IED's SCL now holds the gateway address taken from the device configuration.
                Assert.Contains("<P type=\"IP-GATEWAY\">192.0.2.254</P>", File.ReadAllText(scl.FullName));
            }
        }

        [Fact]
        public void CommonWriteOnlineBuildsTheDeviceFileFromTheWrittenSclAndCommits()
        {
            var ied = NewIed("---AA-LAGCA-BA-------------------------");
            ied.Kernel.AddToolDescriptorInstance("ACTMain", new ACTTool());
            ied.Kernel.ActiveStructureType = DataStructureType.IEDParameterDataHierarchy;
            // The frame version is set to 2.9 before the write transaction.
            ied.Kernel.PCMFrameVersion = new Version(2, 9);
            ConPackUtilitiesRIO.GetADFilePath(ied);
            using (var ftp = AttachDevice(ied, "ParameterDispatcher", "HWCompos.xml", "IOParams_Backup.xml", "RioConf.xml", "RioConf_Backup.xml"))
            {
                // The device's parameter file tells its own address (the write takes it as the IED's address after the reboot).
                var io = XDocument.Load(Path.Combine(ftp.Root, "IOParams_Backup.xml"));
                // Setting eIp to the server's address lets the dispatcher reach the same FTP
                // server after the write.
                io.Descendants("P").Single(p => (string)p.Attribute("name") == "eIp").Value = ftp.Address;
                io.Save(Path.Combine(ftp.Root, "IOParams_Backup.xml"));
                var crw = ((IPCMTransactionDispatcherBroker)ied.PCMObjectType).GetTransactionDispatcher(ied);
                // In a write, SCL comes first, unlike in the read transaction.
                Assert.Equal(new[] { ConfigurationDataType.SCL, ConfigurationDataType.Reference, ConfigurationDataType.Application, ConfigurationDataType.CDS }, crw.BeginWriteTransaction(ied));
                // The IED's SCL as the host exports it: with the IED's own address.
                var scl = XDocument.Load(Data("ParameterDispatcher", "RioConf.xml"));
                // Every P element of type IP in the exported SCL is set to the server's address.
                foreach (var ip in scl.Descendants().Where(e => e.Name.LocalName == "P" && (string)e.Attribute("type") == "IP")) ip.Value = ftp.Address;
                scl.Save(Path.Combine(temp, "RIO1_export.xml"));
                ((ISCLDispatcherBroker)ied.PCMObjectType).GetDispatcher().WriteIEDSCL(ied, new FileInfo(Path.Combine(temp, "RIO1_export.xml")));
                // One JobReady for each of the four jobs that BeginWriteTransaction returned.
                for (int job = 0; job < 4; job++) crw.JobReady(ied);
                Assert.True(crw.Commit(ied));
                var written = XDocument.Load(Path.Combine(ftp.Root, "RioConf.xml")).Descendants().ToList();
                // The written RioConf.xml holds the IED and two SNTP server IED entries in this
                // order. Its logical nodes are LLN0, LPHD1 and two GGIO instances.
                Assert.Equal(new[] { "RIO1", "SNTPServer_Primary", "SNTPServer_Secondary" }, written.Where(e => e.Name.LocalName == "IED").Select(e => (string)e.Attribute("name")));
                Assert.Equal(new[] { "LLN0", "LPHD1", "GGIO1", "GGIO2" }, written.Where(e => e.Name.LocalName.StartsWith("LN")).Select(e => (string)e.Attribute("lnClass") + (string)e.Attribute("inst")));
            }
        }
    }
}
