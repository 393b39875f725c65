// PCMHost command for the Tiger XHMI event filtering dispatcher (XhmiEventFilteringDispatcher): the host's XHMI event filtering tool reads the
// event visibility from the IED (FTP device stand-in), writes the user's changes and commits them to the IED.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using DRAVEVIO.PCM.Communication.ICommunicationManager;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Device;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.XHMIEventFiltering;
using DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering;
using DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering.TypeData;

namespace PCMHost
{
    /// <summary>The XHMI event filtering tool's event (type from the IED's event list) and event container.</summary>
    public class XhmiEvent : IEvent, IEventType
    {
        public XhmiEvent(string internalTypeName) { InternalTypeName = internalTypeName; Name = "Event " + internalTypeName; }
        public string Name { get; }
        public string InternalTypeName { get; }
        public string TypeId { get { return InternalTypeName; } }
        public IEventType SignalType { get { return this; } }
        public EventVisibility Visibility { get; set; }
    }

    public class XhmiEventContainer : IEventContainer
    {
        public XhmiEventContainer(IEnumerable<IEvent> events) { Signals = events.ToList(); }
        public IEventContainerType FunctionBlockType { get { return null; } }
        public IEnumerable<IEvent> Signals { get; }
    }

    public static partial class Program
    {
        [Command("tiger-xhmi-filter", "<hmi.xml> [<event>=<Visible|Hidden> ...]   XhmiEventFilteringDispatcher: read from the IED, write, commit (upload)")]
        static void TigerXhmiFilter(string[] args)
        {
            string hmi = Arg(args, 0, "hmi.xml"), temp = Path.Combine(Path.GetTempPath(), "PCMHost-" + Guid.NewGuid().ToString("N"));
            if (Environment.GetEnvironmentVariable("temp") == null) Environment.SetEnvironmentVariable("temp", Path.GetTempPath());
            using (var ftp = FtpDeviceServer.Start(Path.Combine(temp, "device"), DeviceFtpUser, DeviceFtpPassword))
            {
                string deviceFile = Path.Combine(ftp.DriveC, "config", "hmi.xml");
                Directory.CreateDirectory(Path.GetDirectoryName(deviceFile));
                if (File.Exists(hmi)) File.Copy(hmi, deviceFile);
                var ied = XhmiIed(ftp.Address, hmi);
                var events = File.Exists(hmi) ? XDocument.Load(hmi).Descendants("map").Select(m => new XhmiEvent((string)m.Attribute("name"))).ToList() : new List<XhmiEvent>();
                var containers = new List<IEventContainer> { new XhmiEventContainer(events) };
                using (var dispatcher = new XhmiEventFilteringDispatcher(ied))
                {
                    dispatcher.ReadFilterConfiguration(ied, containers, CancellationToken.None, OperationInvoker.SccTool);
                    Console.WriteLine("read: " + string.Join(", ", events.Select(e => e.InternalTypeName + "=" + e.Visibility)));
                    foreach (var change in args.Skip(1).Select(a => a.Split('=')))
                        events.First(e => e.InternalTypeName == change[0]).Visibility = (EventVisibility)Enum.Parse(typeof(EventVisibility), change[1]);
                    dispatcher.WriteFilterConfiguration(ied, containers, CancellationToken.None, OperationInvoker.SccTool);
                    dispatcher.Commit(ied, CancellationToken.None, OperationInvoker.SccTool);
                }
                Console.WriteLine("IED: " + string.Join(", ", XDocument.Load(deviceFile).Descendants("map").Select(m => (string)m.Attribute("name") + "=" + m.Value)));
            }
            Directory.Delete(temp, true);
        }

        /// <summary>A Tiger IED at the FTP device's address, its project configuration file (with the HMI mappings) given.</summary>
        internal static DRAVEVIO.PCM.Host.NavigatorStructureObject XhmiIed(string address, string configurationFile)
        {
            var ied = TigerProject.NewIed(TigerOrderCode);
            ied.SetSclEdition(SclEdition.Scl61850Editions.Edition2);
            ied.SetSclEdition(SclEdition.Scl61850Editions.Edition2, SclEdition.Of.IED);
            ied.Dso.SetPropertyValue("IP", address);
            ied.Dso.DataStructureTypeCollection.Add(DataStructureType.CommDomain);
            ied.Kernel.AddServiceTool("CommunicationManager", new CommunicationManager());
            IedDevice.Attach(ied);
            InstallAdFile(ied, configurationFile);
            return ied;
        }
    }
}
