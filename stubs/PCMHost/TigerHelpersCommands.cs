// PCMHost commands for the Tiger dispatcher helpers: ACT dispatcher (composite function blocks, graphical layout, online monitoring), CMT protocol
// instance, event dispatcher utilities, ICM protocol mapping migration, LCT dispatcher broker.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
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
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using EventDispatcher;

namespace PCMHost
{
    public static partial class Program
    {
        [Command("tiger-act-cfb", "<PCM frame version>   ACTDispatcher_V2: composite function blocks supported")]
        static void TigerActCfb(string[] args)
        {
            var ied = TigerProject.NewIed(TigerOrderCode);
            ((DRAVEVIO.PCM.Host.PCMKernel)ied.Kernel).PCMFrameVersion = new Version(Arg(args, 0, "PCM frame version"));
            var dispatcher = ((IPCMACTDispatcherBroker)ied.PCMObjectType).GetPCMACTDispatcher(ied) as IPCMACTDispatcher_v2;
            Console.WriteLine(dispatcher == null ? "no ACT dispatcher: " + PCMToolMessage.Log.Last().Message : "IsCompositeFunctionblockSupported: " + dispatcher.IsCompositeFunctionblockSupported);
        }

        [Command("tiger-act-layout", "<device.txt> <layout file>   ACTDispatcher: ACT layout written to the device (C:\\ACTLayout.xml) and read back")]
        static void TigerActLayout(string[] args)
        {
            var layout = new XmlDocument();
            layout.Load(Arg(args, 1, "layout file"));
            string temp = Path.Combine(Path.GetTempPath(), "PCMHost-" + Guid.NewGuid().ToString("N"));
            using (var ftp = FtpDeviceServer.Start(Path.Combine(temp, "device"), DeviceFtpUser, DeviceFtpPassword))
            {
                var ied = DeviceIed(Arg(args, 0, "device file"), ftp.Address, TigerProject.NewIed(TigerOrderCode));
                var act = ((IPCMACTDispatcherBroker)ied.PCMObjectType).GetPCMACTDispatcher(ied);
                string onDevice = Path.Combine(ftp.DriveC, "ACTLayout.xml");
                XmlDocument read = null;
                if (act == null) Console.WriteLine("no ACT dispatcher: " + PCMToolMessage.Log.Last().Message);
                else Console.WriteLine("written: " + act.WriteGraphicalData(ied, layout) + ", on the device: " + (File.Exists(onDevice) ? new FileInfo(onDevice).Length + " bytes" : "none")
                    + "\nread back: " + (act.ReadGraphicalData(ied, out read) && read.DocumentElement != null ? read.DocumentElement.Name + ", same: " + (read.OuterXml == layout.OuterXml) : "nothing"));
            }
            Directory.Delete(temp, true);
        }

        [Command("tiger-act-monitor", "<device.txt> <channel address> ...   ACTDispatcher: hardware channels monitored online (first poll after 6 s)")]
        static void TigerActMonitor(string[] args)
        {
            var ied = DeviceIed(Arg(args, 0, "device file"), "127.0.0.1", TigerProject.NewIed(TigerOrderCode));
            var cds = new ConfigurationDataServer();
            ied.Kernel.AddServiceTool("ConfigurationDataServer", cds);
            var module = new CdsType("BIO", "BIO");
            foreach (string address in args.Skip(1)) module.Signals.Add(new CdsType(address, address) { Visibility = SignalTypeVisibility.InsertableSignal });
            cds.TypeSystem.AddHardwareModuleType(module);
            var block = new ACTBlock(UserAction.None, module.TypeObjectId, 0, 0, "BIO1", 1, "BIO", Guid.NewGuid(), "", true);
            var act = ((IPCMACTDispatcherBroker)ied.PCMObjectType).GetPCMACTDispatcher(ied);
            var polled = new ManualResetEvent(false);
            act.SignalValueChangeEvent += (s, e) => { foreach (IACTSignal signal in e.Signals) Console.WriteLine(signal.Name + " = " + signal.SignalValue); polled.Set(); };
            Console.WriteLine("monitoring: " + act.MonitorSignalValues(ied, new IACTSignal[0], module.Signals.Select(s => new ACTSignal(s.Name, block, s.TypeObjectId, 0)).ToArray()));
            if (!polled.WaitOne(10000)) lock (PCMToolMessage.Log) Console.WriteLine("no values: " + PCMToolMessage.Log.Last(m => m.Category == Category.Error).Message);
            act.StopMonitoring();
        }

        [Command("tiger-cmt-instance", "<DNP30|IEC101_104|IEC103|MODBUS> [short address id] [instance id]   CommProtocolInstance")]
        static void TigerCmtInstance(string[] args)
        {
            var protocol = (CMTProtocolEnum)Enum.Parse(typeof(CMTProtocolEnum), Arg(args, 0, "protocol"));
            var instance = args.Length > 1 ? new CommProtocolInstance(protocol, args[1], args.Length > 2 ? args[2] : "", "") : new CommProtocolInstance(protocol);
            Console.WriteLine("ShortAddressId " + instance.ShortAddressId + ", full " + instance.GetFullShortAddressId() + ", PropertyId " + instance.PropertyId);
        }

        /// <summary>The message texts the (missing) Tiger event dispatcher hands to its utilities.</summary>
        internal static ResourceManager EventDispatcherMessages { get { return new ResourceManager("EventDispatcher.Dyn_EventDispatcher", typeof(ConPackUtilities).Assembly); } }

        [Command("tiger-event-signal", "<AD file> <signal name>   EventDispatcherUtils: type data of the IED, signal guid, alarm, technical key")]
        static void TigerEventSignal(string[] args)
        {
            var ied = TigerProject.NewIed(TigerOrderCode);
            ied.Dso.SetPropertyValue("SCLTechnicalKey", "AA1J1Q01A1");
            InstallAdFile(ied, Arg(args, 0, "AD file"));
            EventDispatcherUtils.LoadTypeDataAndResources(ied, EventDispatcherMessages, out XmlDocument typeData, out ResourceManager texts);
            string signal = Arg(args, 1, "signal name");
            Console.WriteLine("guid " + EventDispatcherUtils.GetEventSignalGuid(ref typeData, signal) + ", alarm " + EventDispatcherUtils.IsAnAlarm(ref typeData, signal)
                + ", IED technical key " + EventDispatcherUtils.GetTechnicalKey(ied, DataStructureObjectType.IED));
        }

        /// <summary>The IED's application design file, where the package looks for it.</summary>
        internal static void InstallAdFile(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject ied, string adFile)
        {
            string path = ConPackUtilities.GetADFilePath(ied);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if (File.Exists(adFile)) File.Copy(adFile, path, true); else File.Delete(path);
        }

        [Command("tiger-event-phases", "<10 characters of 0/1>   EventDispatcherUtils.ParsePhasesIEC/ANSI")]
        static void TigerEventPhases(string[] args)
        {
            string phases = Arg(args, 0, "phases");
            Console.WriteLine("IEC: " + EventDispatcherUtils.ParsePhasesIEC(phases) + "; ANSI: " + EventDispatcherUtils.ParsePhasesANSI(phases));
        }

        [Command("tiger-event-utc", "<IED version> <local time> <DST parameter values...>   EventDispatcherUtils.ConvertToUTC")]
        static void TigerEventUtc(string[] args)
        {
            var ied = TigerProject.NewIed(TigerOrderCode);
            var dst = args.Skip(2).Select((v, i) => new PCMParameterDescription("DST" + i, v)).ToArray();
            DateTime utc = EventDispatcherUtils.ConvertToUTC(ied, dst, new Version(Arg(args, 0, "IED version")), DateTime.Parse(Arg(args, 1, "local time")));
            Console.WriteLine("UTC " + utc.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        [Command("tiger-cmt-migrate", "<old SCL> <new SCL> <mapping rules> <output> [original IED version]   CMTHandler: protocol mappings of the old IED moved to the new")]
        static void TigerCmtMigrate(string[] args)
        {
            var ied = TigerProject.NewIed(TigerOrderCode);
            CMTHandler.SaveOriginalIedVersionInfo(ied, args.Length > 4 ? args[4] : "5.0");
            Directory.CreateDirectory(Path.GetDirectoryName(CMTHandler.GetCidFilePath(ied)));
            CMTHandler.CacheProtocolMappingSignalIds(ied);
            var translation = CMTHandler.SignalNameTranslation(ied, new Dictionary<Guid, Guid>());
            File.Copy(Arg(args, 1, "new SCL"), Arg(args, 3, "output"), true);
            new CMTHandler().HandleCMTMappings(ied, Arg(args, 0, "old SCL"), args[3], Arg(args, 2, "mapping rules"), translation);
            foreach (var e in XDocument.Load(args[3]).Descendants().Where(e => e.Attribute("sAddr") != null))
                Console.WriteLine(e.Parent.Attribute("name")?.Value + "." + e.Attribute("name")?.Value + ": " + e.Attribute("sAddr").Value);
        }

        [Command("tiger-lct", "   LCTDispatcherBroker: the LCT dispatcher the Tiger object type hands out")]
        static void TigerLct(string[] args)
        {
            var broker = (ILCTDispatcherBroker)TigerProject.NewIed(TigerOrderCode).PCMObjectType;
            ILCTDispatcher first = broker.GetLCTDispatcher();
            Console.WriteLine("LCT dispatcher " + first.GetType().FullName + ", a new one per call: " + !ReferenceEquals(first, broker.GetLCTDispatcher()));
        }
    }
}
