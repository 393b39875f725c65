// PCMHost commands for the RIO ACT dispatcher (ACTDispatcher) the host's application configuration tool uses for a RIO600 IED:
// the graphical layout written and read back, signal values monitored online. The IED has no AD file of its own
// (none stored, none named): the code makes it from the package's design for its order code.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.Tools.ACTInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace PCMHost
{
    public static partial class Program
    {
        /// <summary>A RIO600 IED (in a station) with no AD file of its own: the code makes it from the package's design.</summary>
        public static NavigatorStructureObject NewRioIedWithoutAD(string orderCode = RioCode)
        {
            // Project (SCL edition 1) > substation unit > system > bay > IED, with the host's services.
            var kernel = new PCMKernel(Path.Combine(Path.GetTempPath(), "PCMData_" + Guid.NewGuid().ToString("N")));
            kernel.AddServiceTool("ConfigurationDataServer", new ConfigurationDataServer());
            kernel.AddServiceTool("SCLDataServer", new SCLDataServer());
            var project = new NavigatorStructureObject(kernel, "Project1", DataStructureObjectType.ParentProject);
            project.Dso.SetPropertyValue("SclVersion", "2003A");
            var unit = new NavigatorStructureObject(kernel, "Station1", DataStructureObjectType.SubStationUnit, project);
            var bay = new NavigatorStructureObject(kernel, "Bay", DataStructureObjectType.Bay, new NavigatorStructureObject(kernel, "Substation1", DataStructureObjectType.System, unit));
            var ied = new NavigatorStructureObject(kernel, "RIO1", DataStructureObjectType.IED, bay);
            ied.Dso.SetPropertyValue("IEDType", "RIO600");
            ied.Dso.SetPropertyValue("SCLTechnicalKey", "RIO1");
            ied.Dso.SetPropertyValue("OrderCode", orderCode);
            ied.HostIed(new DRAVEVIO.PCM.ObjectTypes.RIO.ObjectTypeRIO());
            // The module positions the object type gives a new IED (empty until the IED is configured).
            ied.Dso.SetPropertyValue("ModulesInformation", new System.Collections.Generic.Dictionary<string, int>());
            ied.Dso.SetPropertyValue("ModulesPosInformation", new System.Collections.Generic.Dictionary<string, int>());
            return ied;
        }

        [Command("rio-act-layout", "<layout file> local|<device file>   ACTDispatcher: ACT layout written to the IED's folder (local-disk mode) or to the device and read back")]
        static void RioActLayout(string[] args)
        {
            var ied = NewRioIedWithoutAD();
            var layout = new XmlDocument();
            layout.Load(Arg(args, 0, "layout file"));
            var act = ((IPCMACTDispatcherBroker)ied.PCMObjectType).GetPCMACTDispatcher(ied);
            if (Arg(args, 1, "local or device file") == "local")
            {
                ied.SetPropertyValue(ConPackUtilitiesRIO.EXPORTCONFIGSTATUAPROPERTY, typeof(bool), true);
                Console.WriteLine("AD file: " + ConPackUtilitiesRIO.GetADFilePath(ied));
                string saved = Path.Combine(ConPackUtilitiesRIO.GetADFileDirectory(ied), "RIO_ACTLayout.xml");
                Console.WriteLine("written: " + act.WriteGraphicalData(ied, layout) + ", " + saved + (File.Exists(saved) ? " (" + new FileInfo(saved).Length + " bytes)" : " missing"));
                return;
            }
            using (var ftp = AttachRioDevice(ied, args[1]))
            {
                // The layout goes to the device as the Reference data of a common write/read (TransactionDispatcherRIO keeps the user and the state on the IED).
                new ConPackUtilitiesRIO().SaveIedUserPassword(ied, "PD_IEDValue", "CRWUsername", "CRWPassword", ConPackUtilitiesRIO.FTP_USER_NAME, ConPackUtilitiesRIO.FTP_PASSWORD);
                ConPackUtilitiesRIO.SetCRWOngoing(ied, true);
                string onDevice = Path.Combine(ftp.Root, "RIO_ACTLayout.xml");
                Console.WriteLine("written: " + act.WriteGraphicalData(ied, layout) + ", on the device: " + (File.Exists(onDevice) ? new FileInfo(onDevice).Length + " bytes" : "none"));
                XmlDocument read;
                act.ReadGraphicalData(ied, out read);
                Console.WriteLine("read back: " + (read.DocumentElement == null ? "nothing" : read.DocumentElement.Name + " with " + read.DocumentElement.ChildNodes.Count + " nodes, same: " + (read.OuterXml == layout.OuterXml)));
            }
        }

        [Command("rio-act-monitor", "<device file> <channel address> ...   ACTDispatcher: hardware channels monitored online (first poll after 6 s)")]
        static void RioActMonitor(string[] args)
        {
            var ied = NewRioIedWithoutAD();
            var module = new CdsType("BIO", "BIO");
            foreach (string address in args.Skip(1)) module.Signals.Add(new CdsType(address, address) { Visibility = SignalTypeVisibility.InsertableSignal });
            ((ConfigurationDataServer)ied.Kernel.GetServiceTool("ConfigurationDataServer")).TypeSystem.AddHardwareModuleType(module);
            var block = new ACTBlock(UserAction.None, module.TypeObjectId, 0, 0, "BIO1", 1, "BIO", Guid.NewGuid(), "", true);
            var signals = module.Signals.Select(s => new ACTSignal(s.Name, block, s.TypeObjectId, 0)).ToArray();
            using (AttachRioDevice(ied, Arg(args, 0, "device file")))
            {
                var act = ((IPCMACTDispatcherBroker)ied.PCMObjectType).GetPCMACTDispatcher(ied);
                var polled = new ManualResetEvent(false);
                act.SignalValueChangeEvent += (s, e) => { foreach (IACTSignal signal in e.Signals) Console.WriteLine(signal.Name + " = " + signal.SignalValue); polled.Set(); };
                Console.WriteLine("monitoring: " + act.MonitorSignalValues(ied, new IACTSignal[0], signals));
                if (!polled.WaitOne(10000)) lock (PCMToolMessage.Log) Console.WriteLine("no values: " + PCMToolMessage.Log.Last(m => m.Category == Category.Error).Message);
                act.StopMonitoring();
            }
        }
    }
}
