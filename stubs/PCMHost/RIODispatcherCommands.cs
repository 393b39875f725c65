// PCMHost commands for the RIO dispatchers the host gets for a RIO600 IED: signal matrix capability, parameter
// read, common read/write transaction, SCL type data. The IED is a RIO600 object of a project of its own; its object type
// ObjectTypeRIO hands out the dispatchers.
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.RIO.ParameterDispatcher;
using DRAVEVIO.PCM.ObjectTypes.RIO.SCLDispatcher;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.ObjectTypes.RIO.SMTCapability;
using DRAVEVIO.PCM.ObjectTypes.RIO.TransactionDispatcher;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability;
using DRAVEVIO.PCM.PCMInterfaces.Tools.CRW;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;

namespace PCMHost
{
    public static partial class Program
    {
        [Command("rio-smt-grids", "<order code>   SMTCapabilityRIO: signal matrix grids of the IED version (ACT/RIO_IEDCapability.xml)")]
        static void RioSmtGrids(string[] args)
        {
            var ied = NewRioTypedIed(Arg(args, 0, "order code"));
            foreach (IPCMSMTGridSettings grid in ((IPCMSMTCapabilityBroker)ied.PCMObjectType).PCMCapability().GetSMTGridSettings(ied))
                Console.WriteLine(grid.GridOrder + " " + grid.GridName + " (" + grid.GridType + ", binary " + grid.BinaryGrid + "): "
                    + string.Join("+", grid.SourceModuleTypes.Select(t => t.Name)) + " [" + grid.SourceQuantity + "; " + string.Join("|", grid.SourceGooseDataTypes) + "] -> "
                    + string.Join("+", grid.TargetModuleTypes.Select(t => t.Name)) + " [" + grid.TargetQuantity + "]"
                    + (grid is IPCMSMTGridSettings_V2 ? ", more GOOSE connections: " + ((IPCMSMTGridSettings_V2)grid).IsGooseGridSupportMoreConnections : ""));
        }
    
        [Command("rio-transaction-read", "<order code> [online <device file> <device folder> [write <SCL file> <layout file>]]   TransactionDispatcherRIO: common read of an IED that is offline (refused, also in debug mode), or online: common read (or write) as the host runs it")]
        static void RioTransactionRead(string[] args)
        {
            bool online = args.Length > 1 && args[1] == "online", write = args.Length > 4 && args[4] == "write";
            var ied = online ? NewRioIedWithoutAD(Arg(args, 0, "order code")) : NewRioTypedIed(Arg(args, 0, "order code"));
            ied.Kernel.DebugModeEnabled = !online;
            // The host's ACT is installed, the IED's tools are asked in its parameter view; the write runs on a host with
            // its own FTP client (RIOFtpClient, of older hosts, wants a CRW user before the write has stored one).
            ied.Kernel.AddToolDescriptorInstance("ACTMain", new ACTTool());
            ied.Kernel.ActiveStructureType = DRAVEVIO.PCM.Data.EnumTypes.DataStructureType.IEDParameterDataHierarchy;
            if (write) ied.Kernel.PCMFrameVersion = new Version(2, 9);
            using (var ftp = online ? AttachRioDevice(ied, Arg(args, 2, "device file"), Directory.GetFiles(Arg(args, 3, "device folder"))) : null)
            {
                if (online) Console.WriteLine("configured: " + Path.GetFileName(ConPackUtilitiesRIO.GetADFilePath(ied)));
                // The device's parameter file tells its own address (a write takes it as the IED's address after the reboot).
                var io = online ? XDocument.Load(Path.Combine(ftp.Root, "IOParams_Backup.xml")) : null;
                if (online) { io.Descendants("P").Single(p => (string)p.Attribute("name") == "eIp").Value = ftp.Address; io.Save(Path.Combine(ftp.Root, "IOParams_Backup.xml")); }
                var before = online ? Directory.GetFiles(ftp.Root).ToDictionary(f => f, File.ReadAllText) : null;
                var crw = ((IPCMTransactionDispatcherBroker)ied.PCMObjectType).GetTransactionDispatcher(ied);
                ConfigurationDataType[] jobs;
                // The user answers the code's message boxes (a mismatch of the device) with OK.
                using (AnswerMessageBoxes(System.Windows.Forms.DialogResult.OK))
                    jobs = write ? crw.BeginWriteTransaction(ied) : crw.BeginReadTransaction(ied);
                Console.WriteLine((write ? "write" : "read") + " jobs: " + string.Join(", ", jobs));
                if (!online) return;
                // The host runs each job (SCL through the object type's SCL dispatcher, the layout through its ACT dispatcher)
                // and then tells the transaction; a write goes to the device at the transaction's write moment.
                var scl = ((ISCLDispatcherBroker)ied.PCMObjectType).GetDispatcher();
                var act = ((DRAVEVIO.PCM.Tools.ACTInterfaces.IPCMACTDispatcherBroker)ied.PCMObjectType).GetPCMACTDispatcher(ied);
                try
                {
                    foreach (var job in jobs)
                    {
                        var layout = new XmlDocument();
                        if (job == ConfigurationDataType.SCL && write)
                        {
                            string exported = Path.Combine(ied.Kernel.PCMDataLocation, "RIO1_export.xml");
                            // The host exports the IED's SCL with the IED's own address (the device stand-in's).
                            var sclIn = XDocument.Load(Arg(args, 5, "SCL file"));
                            foreach (var ip in sclIn.Descendants().Where(e => e.Name.LocalName == "P" && (string)e.Attribute("type") == "IP")) ip.Value = ftp.Address;
                            sclIn.Save(exported);
                            scl.WriteIEDSCL(ied, new FileInfo(exported));
                        }
                        if (job == ConfigurationDataType.SCL && !write)
                            Console.WriteLine("SCL read: " + string.Join(", ", XDocument.Load(scl.ReadIEDSCL(ied).FullName).Descendants().Where(e => e.Name.LocalName == "ConnectedAP")
                                .Select(e => (string)e.Attribute("iedName") + " " + string.Join(" ", e.Descendants().Where(p => p.Name.LocalName == "P").Select(p => (string)p.Attribute("type") + "=" + p.Value)))));
                        // The host's CDS writes the IED's application through the object type's configuration dispatcher (CDSDispatcherRIO).
                        if (job == ConfigurationDataType.Application && write)
                        {
                            var model = ((ConfigurationDataServer)ied.Kernel.GetServiceTool("ConfigurationDataServer")).GetIED(ied);
                            Console.WriteLine("application written: " + ((DRAVEVIO.PCM.ObjectTypes.RIO.CDS.CDSDispatcherRIO)((DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS.IPCMCDSDispatcherBroker)ied.PCMObjectType)
                                .GetPCMConfigurationDispatcher(ied)).WriteApplicationToIED(ied, model.ApplicationList.FirstOrDefault() ?? model.AddApplication("Application"), model));
                        }
                        if (job == ConfigurationDataType.Reference && write) { layout.Load(Arg(args, 6, "layout file")); act.WriteGraphicalData(ied, layout); }
                        if (job == ConfigurationDataType.Reference && !write) { act.ReadGraphicalData(ied, out layout); Console.WriteLine("layout read: " + (layout.DocumentElement == null ? "none" : layout.DocumentElement.Name)); }
                        crw.JobReady(ied);
                    }
                    Console.WriteLine("committed: " + crw.Commit(ied));
                }
                catch (Exception e) { Console.WriteLine("job failed: " + e.Message + ", cancelled: " + crw.CancelTransaction(ied)); }
                // What the transaction wrote to the device: its IEDs, addresses and logical nodes, or its parameters.
                foreach (string file in Directory.GetFiles(ftp.Root).Where(f => !before.ContainsKey(f) || before[f] != File.ReadAllText(f)))
                    Console.WriteLine("written to the device: " + Path.GetFileName(file) + ": " + string.Join(" ", XDocument.Load(file).Descendants().Where(e => e.Name.LocalName == "IED" && e.Attribute("name") != null || e.Name.LocalName == "ConnectedAP"
                        || e.Name.LocalName.StartsWith("LN") || e.Name.LocalName == "P").Select(e => e.Name.LocalName.EndsWith("AP") ? "| " + e.Attribute("iedName").Value + ":" : e.Name.LocalName == "IED" ? "| IED " + e.Attribute("name").Value + ":" : e.Name.LocalName == "P"
                        ? (string)e.Attribute("type") + (string)e.Attribute("name") + "=" + e.Value : (string)e.Attribute("prefix") + (string)e.Attribute("lnClass") + (string)e.Attribute("inst"))));
            }
        }

        [Command("rio-parameter-read", "<order code> [online <device file> <device folder>] <parameter>[=<value>] ...   ParameterDispatcherRIO: read job of an IED that is offline (stopped), or online: written, then read")]
        static void RioParameterRead(string[] args)
        {
            bool online = args.Length > 1 && args[1] == "online";
            var ied = online ? NewRioIedWithoutAD(Arg(args, 0, "order code")) : NewRioTypedIed(Arg(args, 0, "order code"));
            using (var ftp = online ? AttachRioDevice(ied, Arg(args, 2, "device file"), Directory.GetFiles(Arg(args, 3, "device folder"))) : null)
            {
                var dispatcher = (IPCMParameterDispatcher_v11)((IPCMParameterDispatcherBrokerWithIedNso)ied.PCMObjectType).GetParameterDispatcher(ied);
                var done = new System.Threading.AutoResetEvent(false);
                dispatcher.ParameterJobReadyEvent += (status, descriptions) => { Console.WriteLine("job " + status + ": " + string.Join(", ", descriptions.Select(d => d.Name + "=" + d.Value))); done.Set(); };
                dispatcher.ParameterJobStatusEvent += (status, descriptions, index, count) => { };
                try { dispatcher.BeginSession(ied); }
                catch (BeginSessionCancelledException) { Console.WriteLine("session: " + PCMToolMessage.Log.Last().Message); }
                if (online) Console.WriteLine("configured: " + Path.GetFileName(ConPackUtilitiesRIO.GetADFilePath(ied)) + ", modules " + string.Join(", ", ((Dictionary<string, int>)ied.Dso.GetPropertyValue("ModulesPosInformation")).Select(m => m.Key + " in slot " + m.Value)));
                var parameters = args.Skip(online ? 4 : 1).Select(a => a.Split('=')).ToList();
                var writes = parameters.Where(p => p.Length == 2).Select(p => new PCMParameterDescription(p[0], p[1])).ToArray();
                if (writes.Length > 0)
                {
                    dispatcher.StartParameterWriteJob(writes, ParameterJobControl.SyncNoSubstitution, new IEditedParameter[0]);
                    WaitAnsweringMessageBoxes(done);
                    string written = ftp == null ? "" : Path.Combine(ftp.Root, "IOParams.xml");
                    Console.WriteLine("device's IOParams.xml: " + (File.Exists(written) ? string.Join(", ", XDocument.Load(written).Descendants("P").Select(p => (string)p.Attribute("name") + "=" + p.Value)) : "none"));
                }
                dispatcher.StartParameterReadJob(parameters.Select(p => new PCMParameterDescription(p[0], "")).ToArray(), ParameterJobControl.SyncNoSubstitution, new IEditedParameter[0]);
                WaitAnsweringMessageBoxes(done);
            }
        }

        /// <summary>Waits (at most 3 minutes) for a job on another thread; the message boxes it shows meanwhile are printed and answered OK.</summary>
        public static bool WaitAnsweringMessageBoxes(System.Threading.WaitHandle done)
        {
            using (new System.Threading.Timer(_ =>
            {
                foreach (var box in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.DialogResult == System.Windows.Forms.DialogResult.None).ToList())
                {
                    Console.WriteLine("message box " + box.Text + ": " + box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box));
                    box.BeginInvoke((Action)(() => box.DialogResult = System.Windows.Forms.DialogResult.OK));
                }
            }, null, 200, 200))
                return done.WaitOne(180000);
        }

        [Command("rio-scl-lntype", "<SCL file> <LN type>   SCLTypeDataRIO.GetLNTypeSCL: the LN type with the DO, DA and enum types it uses")]
        static void RioSclLNType(string[] args)
        {
            var ied = NewRioProjectIed("RIO1", RioCode);
            var doc = new XmlDocument();
            doc.Load(Arg(args, 0, "SCL file"));
            var tempFolders = new List<string>();
            FileInfo file = new SCLTypeDataRIO(ied, ref tempFolders, doc, doc).GetLNTypeSCL(ied, Arg(args, 1, "LN type"));
            if (file == null) { Console.WriteLine("no LN type SCL: " + PCMToolMessage.Log.Last().Message); return; }
            Console.WriteLine(file.Name + ": " + string.Join(", ", XDocument.Load(file.FullName).Descendants().Where(e => e.Parent != null && e.Parent.Name.LocalName == "DataTypeTemplates")
                .Select(e => e.Name.LocalName + " " + (string)e.Attribute("id"))));
        }
    }
}
