/*
 * Tests Tiger helper classes on an IED built by TigerProject.NewIed with one order code: the ACT
 * dispatcher (frame version support, layout round trip over an in-process FTP server, monitoring
 * of hardware signals), CMT protocol instances and mapping migration, event dispatcher lookups and
 * UTC conversion with daylight saving, and the LCT dispatcher broker. Data files come from
 * Data/helpers beside the test assembly. The two migration tests share MigratedCmtAddresses and
 * differ only in whether an original IED version is saved first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using DRAVEVIO.PCM.Communication.ICommunicationManager;
using DRAVEVIO.PCM.Device;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CMT;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ICM;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.CMTInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.Tools.ACTInterfaces;
using DRAVEVIO.PCM.Tools.LCT;
using EventDispatcher;
using PCMHost;
using Xunit;

namespace Tiger.Tests
{
    public class TigerHelpersTests
    {
        const string OrderCode = "HBFAAAAANBE1BAN1XE";

        static string Data(string name) { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "helpers", name); }

        [Fact]
        public void ActDispatcherSupportsCompositeBlocksFromFrame29()
        {
            var ied = TigerProject.NewIed(OrderCode);
            ((PCMKernel)ied.Kernel).PCMFrameVersion = new Version(2, 8);
            // The dispatcher is fetched once, while the kernel reports frame 2.8.
            var dispatcher = (IPCMACTDispatcher_v2)((IPCMACTDispatcherBroker)ied.PCMObjectType).GetPCMACTDispatcher(ied);
            Assert.False(dispatcher.IsCompositeFunctionblockSupported);
            ((PCMKernel)ied.Kernel).PCMFrameVersion = new Version(2, 9);
            // The same dispatcher instance answers true after the kernel's frame version changes,
            // so the property reads the kernel's version on each access and not at creation.
            Assert.True(dispatcher.IsCompositeFunctionblockSupported);
        }

        [Fact]
        public void ActLayoutGoesToTheDeviceAndBack()
        {
            // A unique folder, named from a GUID without hyphens, serves as the FTP server's root.
            string temp = Path.Combine(Path.GetTempPath(), "TigerAct-" + Guid.NewGuid().ToString("N"));
            var ied = TigerProject.NewIed(OrderCode);
            // A communication manager is registered before the device is attached from the data
            // file.
            ied.Kernel.AddServiceTool("CommunicationManager", new CommunicationManager());
            TigerProject.AttachDevice(ied, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "TigerDevice.txt"));
            var layout = new XmlDocument();
            layout.Load(Data("ACTLayout.xml"));
            using (var ftp = FtpDeviceServer.Start(temp, "ADMINISTRATOR", "PASSWORD_PLACEHOLDER"))
            {
                // The IED's IP property points the dispatcher at the local FTP server.
                ied.Dso.SetPropertyValue("IP", ftp.Address);
                var act = ((IPCMACTDispatcherBroker)ied.PCMObjectType).GetPCMACTDispatcher(ied);
                Assert.True(act.WriteGraphicalData(ied, layout));
                XmlDocument read;
                act.ReadGraphicalData(ied, out read);
                // OuterXml is compared as an exact string, so the layout must come back unchanged,
                // formatting included.
                Assert.Equal(layout.OuterXml, read.OuterXml);
            }
            Directory.Delete(temp, true);
        }

        [Fact]
        public void ActMonitoringDeliversTheDeviceValuesOfHardwareChannels()
        {
            var ied = TigerProject.NewIed(OrderCode);
            var cds = new ConfigurationDataServer();
            ied.Kernel.AddServiceTool("ConfigurationDataServer", cds);
            ied.Kernel.AddServiceTool("CommunicationManager", new CommunicationManager());
            TigerProject.AttachDevice(ied, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "TigerDevice.txt"));
            // A hardware module type whose one insertable signal carries an LD path as its id is
            // added to the type system of the configuration data server registered above.
            var module = new CdsType("BIO", "BIO");
            module.Signals.Add(new CdsType("Op", "LD0.PHLPTOC1.Op") { Visibility = SignalTypeVisibility.InsertableSignal });
            cds.TypeSystem.AddHardwareModuleType(module);
            // The ACT signal points at a block of that module type and at the signal type's id.
            var signal = new ACTSignal("Op", new ACTBlock(UserAction.None, module.TypeObjectId, 0, 0, "BIO1", 1, "BIO", Guid.NewGuid(), "", true), module.Signals[0].TypeObjectId, 0);
            var act = ((IPCMACTDispatcherBroker)ied.PCMObjectType).GetPCMACTDispatcher(ied);
            var polled = new ManualResetEvent(false);
            // The event handler only sets the handle, so the test thread can wait for the first
            // value change.
            act.SignalValueChangeEvent += (s, e) => polled.Set();
            // The first signal array is empty, and the hardware signal goes in the second one.
            Assert.True(act.MonitorSignalValues(ied, new IACTSignal[0], new IACTSignal[] { signal }));
            // The wait gives up after 10 seconds and fails the test.
            Assert.True(polled.WaitOne(10000));
            act.StopMonitoring();
            Assert.Equal(1, signal.SignalValue);
        }

        [Fact]
        public void CmtProtocolInstanceSplitsShortAddress()
        {
            var instance = new CommProtocolInstance(CMTProtocolEnum.MODBUS, "MBS1", "1", "");
            Assert.Equal(new[] { "MBS", "MBS1", "CDC" }, new[] { instance.ShortAddressId, instance.GetFullShortAddressId(), instance.PropertyId });
        }

        [Fact]
        public void EventSignalGuidAndAlarmFromTypeData()
        {
            var ied = TigerProject.NewIed(OrderCode);
            string ad = ConPackUtilities.GetADFilePath(ied);
            // File.Copy does not create folders, so the AD file's folder is made first; overwrite
            // allows reruns.
            Directory.CreateDirectory(Path.GetDirectoryName(ad));
            File.Copy(Data("AD.xml"), ad, true);
            // The event dispatcher's resources are looked up in the assembly that contains
            // ConPackUtilities.
            var messages = new ResourceManager("EventDispatcher.Dyn_EventDispatcher", typeof(ConPackUtilities).Assembly);
            EventDispatcherUtils.LoadTypeDataAndResources(ied, messages, out XmlDocument typeData, out ResourceManager texts);
            // The GUID and alarm flag are read from the type data loaded above, passed by ref.
            Assert.Equal(new Guid("5C0A3B10-1F2E-4D5C-8B7A-000000000102"), EventDispatcherUtils.GetEventSignalGuid(ref typeData, "LD0.PHLPTOC1.Op.general"));
            Assert.True(EventDispatcherUtils.IsAnAlarm(ref typeData, "LD0.PHLPTOC1.Op.general"));
            Assert.False(EventDispatcherUtils.IsAnAlarm(ref typeData, "LD0.PHLPTOC1.Str.general"));
        }

        [Fact]
        public void EventTimeToUtcInsideDaylightSavingWindow()
        {
            var ied = TigerProject.NewIed(OrderCode);
            int year = DateTime.Now.Year;
            var dst = new object[] { 120, "3:0", "25.3.", 60, "4:0", "25.10.", 0, 0, 0, 0, true }.Select(v => new PCMParameterDescription("p", v)).ToArray();
            // Zone offset 120 plus the 60-minute shift inside the window gives 180 minutes, so
            // 14:00 in July becomes 11:00.
            Assert.Equal(new DateTime(year, 7, 1, 11, 0, 0), EventDispatcherUtils.ConvertToUTC(ied, dst, new Version(6, 1), new DateTime(year, 7, 1, 14, 0, 0)));
            // Outside the window only the 120 minutes apply, so 14:00 in December becomes 12:00.
            Assert.Equal(new DateTime(year, 12, 1, 12, 0, 0), EventDispatcherUtils.ConvertToUTC(ied, dst, new Version(6, 1), new DateTime(year, 12, 1, 14, 0, 0)));
            Assert.Equal("L1,N", EventDispatcherUtils.ParsePhasesIEC("0100100000"));
        }

        [Fact]
        public void EventTimeToUtcInsideDaylightSavingWindowThatSpansNewYear()
        {
            var ied = TigerProject.NewIed(OrderCode);
            int year = DateTime.Now.Year;
            // Summer time from 1 October to 1 April (southern hemisphere), zone offset 600 minutes.
            var dst = new object[] { 600, "2:0", "1.10.", 60, "3:0", "1.4.", 0, 0, 0, 0, true }.Select(v => new PCMParameterDescription("p", v)).ToArray();
            // Early January falls inside the window that wraps the year end: 600 + 60 = 660
            // minutes, so 14:00 becomes 03:00.
            Assert.Equal(new DateTime(year, 1, 2, 3, 0, 0), EventDispatcherUtils.ConvertToUTC(ied, dst, new Version(6, 1), new DateTime(year, 1, 2, 14, 0, 0)));
            // In July the window does not apply: 600 minutes, so 14:00 becomes 04:00.
            Assert.Equal(new DateTime(year, 7, 1, 4, 0, 0), EventDispatcherUtils.ConvertToUTC(ied, dst, new Version(6, 1), new DateTime(year, 7, 1, 14, 0, 0)));
        }

        [Fact]
        public void CmtMappingsMigratedByRulesAndRenamesUnmappedModbusTakenOutOfUse()
        {
            var ied = TigerProject.NewIed(OrderCode);
            CMTHandler.SaveOriginalIedVersionInfo(ied, "5.0");
            // Ind2 was Ind3 before 5.0 (the package's CMT/CmtMigration.xml); Ind4 has no old mapping.
            Assert.Equal(new[] { "MBS:2,DA02,R,0,1702,1", "MBS:2,DA10,R,0,1750", "MBS:2,DA10,R,0,-5" }, MigratedCmtAddresses(ied));
        }

        /// <summary>
        /// Creates the CID file's folder, caches the protocol mapping signal ids, builds the name
        /// translation with an empty GUID map, and migrates the mappings of the old CID into a
        /// fresh temp copy of the new one using the rules file; then returns every sAddr value in
        /// document order.
        /// </summary>
        static IEnumerable<string> MigratedCmtAddresses(NavigatorStructureObject ied)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(CMTHandler.GetCidFilePath(ied)));
            CMTHandler.CacheProtocolMappingSignalIds(ied);
            var translation = CMTHandler.SignalNameTranslation(ied, new Dictionary<Guid, Guid>());
            string output = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cid");
            // The migration writes into output, so each call works on its own copy of the data
            // file.
            File.Copy(Data("cmt-new.cid"), output);
            new CMTHandler().HandleCMTMappings(ied, Data("cmt-old.cid"), output, Data("cmt-rules.xml"), translation);
            return XDocument.Load(output).Descendants().Where(e => e.Attribute("sAddr") != null).Select(e => e.Attribute("sAddr").Value);
        }

        [Fact]
        public void CmtMappingsMigratedForIedWithoutSavedOriginalVersion()
        {
            var ied = TigerProject.NewIed(OrderCode);
            // No original version saved: the rename from 5.0 is not applied, Ind1 still takes its old address.
            Assert.Equal(new[] { "MBS:2,DA02,R,0,1702,1", "MBS:2,DA10,R,0,-5", "MBS:2,DA10,R,0,-5" }, MigratedCmtAddresses(ied));
        }

        [Fact]
        public void DnpRuleMatchesWithoutFieldCount()
        {
            var rule = new MappingObject("DNP.x", "DNP:2,AI01,a,b");
            // The DNP rule has four fields and the address has five, yet they still match.
            Assert.True(rule.IsMatchingRule("DNP:2,AI01,E,5,6", "Ind1.stVal"));
            // For Modbus the count matters: a five-field rule does not match a six-field address.
            Assert.False(new MappingObject("MBS.x", "MBS:2,DA02,R,a,b").IsMatchingRule("MBS:2,DA02,R,0,1702,0", "Ind1.stVal"));
        }

        [Fact]
        public void LctBrokerHandsOutNewDispatcher()
        {
            // The broker is the IED's object type itself, cast to the LCT broker interface.
            var broker = (ILCTDispatcherBroker)TigerProject.NewIed("HBFAAAAANBE1BAN1XE").PCMObjectType;
            ILCTDispatcher dispatcher = broker.GetLCTDispatcher();
            Assert.IsType<LCTDispatcher>(dispatcher);
            // Each call hands out a new dispatcher instance.
            Assert.NotSame(dispatcher, broker.GetLCTDispatcher());
        }
    }
}
