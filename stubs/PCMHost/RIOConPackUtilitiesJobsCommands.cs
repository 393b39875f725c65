// PCMHost commands for the RIO utilities jobs (ConPackUtilitiesRIO) that need the configuration data, the device or a dialog. The IED is
// a RIO600 object (object type ObjectTypeRIO) in a project Substation1 > Bay > IED, with the host's configuration data
// server, SCL handler and reporting service registered in its kernel.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.Communication.ICommunicationManager;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Device;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.ModbusReportingHelper;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Communication;

namespace PCMHost
{
    public static partial class Program
    {
        /// <summary>A RIO600 IED in a project of its own (data location in a new temp folder).</summary>
        public static NavigatorStructureObject NewRioProjectIed(string caption, string orderCode)
        {
            var kernel = new PCMKernel(Path.Combine(Path.GetTempPath(), "PCMData_" + Guid.NewGuid().ToString("N")));
            kernel.AddServiceTool("ConfigurationDataServer", new ConfigurationDataServer());
            kernel.AddServiceTool("ReportingServiceTool", new ReportingService());
            kernel.AddToolDescriptorInstance("SCLHandler", new SCLHandler());
            var project = new NavigatorStructureObject(kernel, "Substation1", DataStructureObjectType.ParentProject);
            var bay = new NavigatorStructureObject(kernel, "Bay", DataStructureObjectType.Bay, project);
            var ied = new NavigatorStructureObject(kernel, caption, DataStructureObjectType.IED, bay);
            ied.Dso.SetPropertyValue("IEDType", "RIO600");
            ied.Dso.SetPropertyValue("SCLTechnicalKey", caption);
            ied.Dso.SetPropertyValue("OrderCode", orderCode);
            ied.SetPropertyValue("ConfigFileName", typeof(string), "RIO01_AD.xml");
            ied.HostIed(new DRAVEVIO.PCM.ObjectTypes.RIO.ObjectTypeRIO());
            return ied;
        }

        const string RioCode = "---AA-LAGBA-CA-------------------------";

        [Command("rio-export-zip", "<export folder> <file> ...   ConPackUtilitiesRIO: the IED's configuration files zipped per substation, then unzipped")]
        static void RioExportZip(string[] args)
        {
            string export = Path.GetFullPath(Arg(args, 0, "export folder"));
            var ied = NewRioProjectIed("RIO1", RioCode);
            ied.SetPropertyValue(ConPackUtilitiesRIO.EXPORTCONFIGDIRECTORYPROPERTY, typeof(string), export);
            string folder = ConPackUtilitiesRIO.GetADFileDirectory(ied);
            Directory.CreateDirectory(folder);
            foreach (string file in args.Skip(1)) File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
            Console.WriteLine("zipped: " + ConPackUtilitiesRIO.ZipCompress(ied));
            string zip = Path.Combine(export, "Substation1.zip"), unzipped = Path.Combine(export, "unzipped");
            ConPackUtilitiesRIO.UnZipFiles(zip, unzipped, null, false);
            foreach (string file in Directory.GetFiles(unzipped, "*", SearchOption.AllDirectories))
                Console.WriteLine(zip + ": " + file.Substring(unzipped.Length + 1) + " (" + new FileInfo(file).Length + " bytes)");
        }

        [Command("rio-import-export", "<SCL file> <exported file>   ConPackUtilitiesRIO: ImportFile then ExportFile of a switchgear IED through the host's SCL handler")]
        static void RioImportExport(string[] args)
        {
            var ied = NewRioProjectIed("RIO1", RioCode);
            ied.StructureType = DataStructureType.SwitchgearIED;
            bool imported;
            // The user answers the code's message boxes (a file without an IED name) with OK; nothing imported, nothing to export.
            using (AnswerMessageBoxes(System.Windows.Forms.DialogResult.OK))
                Console.WriteLine("imported: " + (imported = ConPackUtilitiesRIO.ImportFile(ied, Path.GetFullPath(Arg(args, 0, "SCL file")), false)));
            if (!imported) return;
            Console.WriteLine("exported: " + ConPackUtilitiesRIO.ExportFile(ied, Path.GetFullPath(Arg(args, 1, "exported file")), false));
            var exported = System.Xml.Linq.XDocument.Load(args[1]).Descendants().First(e => e.Name.LocalName == "IED");
            Console.WriteLine("exported IED: " + (string)exported.Attribute("name") + ", type " + (string)exported.Attribute("type"));
        }

        [Command("rio-modbus-report", "<type data file> <csv|pdf> <report file> <module>=<position> ...   MBSReportFactory: Modbus point list")]
        static void RioModbusReport(string[] args)
        {
            var ied = NewRioProjectIed("RIO1", RioCode);
            ied.Dso.SetPropertyValue("ModulesPosInformation", args.Skip(3).Select(a => a.Split('=')).ToDictionary(a => a[0], a => int.Parse(a[1])));
            string report = Path.GetFullPath(Arg(args, 2, "report file"));
            IMBSReport helper = MBSReportFactory.GetMBSReportHelper(Arg(args, 1, "csv|pdf"));
            Console.WriteLine("saved: " + helper.SaveReport(ied, report, Path.GetFullPath(Arg(args, 0, "type data file"))));
            if (File.Exists(report)) Console.Write(File.ReadAllText(report));
            foreach (var shown in ((ReportingService)ied.Kernel.GetServiceTool("ReportingServiceTool")).Shown)
            {
                Console.WriteLine("report shown: " + shown.Name);
                foreach (object part in shown.Content)
                {
                    var table = part as DataTable;
                    if (table == null) { Console.WriteLine("-- page break --"); continue; }
                    Console.WriteLine(string.Join(" | ", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName.Trim())));
                    foreach (DataRow row in table.Rows) Console.WriteLine(string.Join(" | ", row.ItemArray.Select(v => v.ToString().Trim())));
                }
            }
        }
        /// <summary>
        /// The IED's device: parameters and status from the device file (see TigerProject.AttachDevice), its FTP side
        /// served on this machine over a temp folder holding the given files (the RIO device's FTP root is its drive); the IED's IP points at it.
        /// </summary>
        public static FtpDeviceServer AttachRioDevice(NavigatorStructureObject ied, string deviceFile, params string[] files)
        {
            ied.Dso.DataStructureTypeCollection.Add(DataStructureType.Protocol);
            ied.Kernel.AddServiceTool("CommunicationManager", new CommunicationManager());
            TigerProject.AttachDevice(ied, deviceFile);
            var ftp = FtpDeviceServer.Start(Path.Combine(ied.Kernel.PCMDataLocation, "device"), ConPackUtilitiesRIO.FTP_USER_NAME, ConPackUtilitiesRIO.FTP_PASSWORD);
            foreach (string file in files) File.Copy(file, Path.Combine(ftp.Root, Path.GetFileName(file)), true);
            ied.Dso.SetPropertyValue("IP", ftp.Address);
            return ftp;
        }

        [Command("rio-device", "<device file> <HWCompos.xml> <RioConf.xml> [pcm] [name[=value] ...]   CommunicationHelper: online check, parameters, files over FTP (own client, or the host's with pcm)")]
        static void RioDevice(string[] args)
        {
            var ied = NewRioProjectIed("RIO1", RioCode);
            bool pcm = args.Length > 3 && args[3] == "pcm";
            if (pcm) ied.Kernel.PCMFrameVersion = new Version(2, 9);
            using (var ftp = AttachRioDevice(ied, Arg(args, 0, "device file"), Arg(args, 1, "HWCompos.xml")))
            using (var comm = new CommunicationHelper(ied))
            {
                Console.WriteLine("device at " + ftp.Address + " online: " + comm.IsDeviceOnline(ied));
                comm.BeginSession(ied);
                var parameters = args.Skip(pcm ? 4 : 3).Select(a => a.Split('=')).ToList();
                var writes = parameters.Where(p => p.Length == 2).Select(p => new PCMParameterDescription(p[0], p[1])).ToList();
                if (writes.Count > 0) Console.WriteLine("written: " + comm.WriteParameter(ied, writes, 3));
                foreach (var d in comm.ReadParameter(ied, parameters.Select(p => p[0]).ToList(), 3)) Console.WriteLine("read " + d.Name + " = " + d.Value);
                comm.EndSession();
                var utils = new ConPackUtilitiesRIO();
                Console.WriteLine("order code in HWCompos.xml: " + utils.GetOrderCodeFrmHWCompos(ied) + ", MAC address " + utils.GetMacAddressFrmHWCompos(ied));
                string local = Path.GetFullPath(Arg(args, 2, "RioConf.xml"));
                Console.WriteLine("RioConf.xml written: " + comm.WriteFileToIED(ied, local, ConPackUtilitiesRIO.FTP_USER_NAME, ConPackUtilitiesRIO.FTP_PASSWORD, true)
                    + ", on the device: " + File.Exists(Path.Combine(ftp.Root, "RioConf.xml")));
                string back = Path.Combine(ied.Kernel.PCMDataLocation, "RioConf.xml");
                Console.WriteLine("RioConf.xml read back: " + comm.ReadFileFromIED(ied, "C:\\RioConf.xml", back, ConPackUtilitiesRIO.FTP_USER_NAME, ConPackUtilitiesRIO.FTP_PASSWORD, true)
                    + ", same: " + (File.Exists(back) && File.ReadAllText(back) == File.ReadAllText(local)));
            }
        }
        /// <summary>Shows the dialog (under Xvfb) and, once it is on screen, works its controls as a user would.</summary>
        public static System.Windows.Forms.DialogResult ShowAndDrive(System.Windows.Forms.Form form, Action<System.Windows.Forms.Form> user)
        {
            form.Shown += (s, e) => form.BeginInvoke(new Action(() => user(form)));
            return form.ShowDialog();
        }

        public static T Find<T>(System.Windows.Forms.Control form, string name) where T : System.Windows.Forms.Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        [Command("rio-mismatch", "<project file> <device file> [project|device]   ConfigurationMismatchDialog (xvfb-run -a): GOOSE/SMV subscriptions of project and device compared; the chosen side is kept")]
        static void RioMismatch(string[] args)
        {
            var ied = NewRioProjectIed("RIO1", RioCode);
            string project = Path.Combine(ied.Kernel.PCMDataLocation, Path.GetFileName(Arg(args, 0, "project file")));
            Directory.CreateDirectory(ied.Kernel.PCMDataLocation);
            File.Copy(args[0], project);
            var dialog = new DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Forms.ConfigurationMismatchDialog(ied, project, Path.GetFullPath(Arg(args, 1, "device file")));
            Console.WriteLine("differences: " + dialog.HasDifferences);
            bool device = args.Length > 2 && args[2] == "device";
            var result = ShowAndDrive(dialog, f =>
            {
                Console.WriteLine("GOOSE differs: " + Find<System.Windows.Forms.CheckBox>(f, "chkGOOSE").Enabled + ", SMV differs: " + Find<System.Windows.Forms.CheckBox>(f, "chkSMV").Enabled);
                Find<System.Windows.Forms.CheckBox>(f, "chkGOOSE").Checked = !device;
                Find<System.Windows.Forms.Button>(f, "btnOk").PerformClick();
            });
            Console.WriteLine(result + ", kept the " + (device ? "device's" : "project's") + " subscriptions: " + string.Join(", ",
                System.Xml.Linq.XDocument.Load(project).Descendants().Where(e => e.Name.LocalName == "ExtRef").Select(e => (string)e.Attribute("iedName") + "/" + (string)e.Attribute("ldInst") + "/" + (string)e.Attribute("lnClass") + (string)e.Attribute("lnInst") + "." + (string)e.Attribute("doName"))));
        }
        /// <summary>
        /// Answers the message boxes the code shows on this thread (as a user would, with the given button) and prints
        /// their captions.
        /// </summary>
        public static System.Windows.Forms.Timer AnswerMessageBoxes(System.Windows.Forms.DialogResult answer, List<string> captions = null)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (var box in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    Console.WriteLine("message box: " + box.Text);
                    captions?.Add(box.Text);
                    box.DialogResult = answer;
                }
            };
            timer.Start();
            return timer;
        }

        [Command("rio-set-ip", "<device file> <device folder>   (xvfb-run -a): IEDIPSetter reads the device's RioConf_Backup.xml, the IP is set to the device's second address")]
        static void RioSetIp(string[] args)
        {
            var ied = NewRioProjectIed("RIO1", RioCode);
            string[] files = Directory.GetFiles(Arg(args, 1, "device folder"));
            using (var ftp = AttachRioDevice(ied, Arg(args, 0, "device file"), files))
            using (var second = FtpDeviceServer.Start(ftp.Root, ConPackUtilitiesRIO.FTP_USER_NAME, ConPackUtilitiesRIO.FTP_PASSWORD))
            using (AnswerMessageBoxes(System.Windows.Forms.DialogResult.OK))
            {
                var dialog = new IEDIPSetter();
                Console.WriteLine("device at " + ftp.Address + " read: " + dialog.initialize(ied, false));
                var result = ShowAndDrive(dialog, f =>
                {
                    Console.WriteLine("IP in the device's file: " + dialog.ipTextBox.Text + ", new IP: " + second.Address + " (the IED restarts: 50 s)");
                    dialog.ipTextBox.Text = second.Address;
                    Find<System.Windows.Forms.Button>(f, "okButton").PerformClick();
                });
                // Where the code refused (Retry, Abort) it wrote nothing to the device.
                Console.WriteLine(result + ", IED IP " + ied.Dso.GetPropertyValue("IP") + (result != System.Windows.Forms.DialogResult.OK ? "" : ", device's RioConf.xml IP: " + string.Join(", ",
                    System.Xml.Linq.XDocument.Load(Path.Combine(ftp.Root, "RioConf.xml")).Descendants().Where(e => e.Name.LocalName == "P" && (string)e.Attribute("type") == "IP").Select(e => e.Value))));
            }
        }
        [Command("rio-rename", "<device file> <device folder> <new name>   (xvfb-run -a): IEDNameSetter reads the device's name, a custom name is written to the device")]
        static void RioRename(string[] args)
        {
            var ied = NewRioProjectIed("RIO1", RioCode);
            using (var ftp = AttachRioDevice(ied, Arg(args, 0, "device file"), Directory.GetFiles(Arg(args, 1, "device folder"))))
            using (AnswerMessageBoxes(System.Windows.Forms.DialogResult.OK))
            {
                var dialog = new IEDNameSetter();
                Console.WriteLine("device at " + ftp.Address + " read: " + dialog.Initialize(ied, false));
                var result = ShowAndDrive(dialog, f =>
                {
                    Console.WriteLine("name on the device: " + Find<System.Windows.Forms.TextBox>(f, "currentNameBox").Text + ", in the project: " + Find<System.Windows.Forms.TextBox>(f, "pcmNameBox").Text + " (the IED restarts: 30 s)");
                    Find<System.Windows.Forms.RadioButton>(f, "customNameRadio").Checked = true;
                    Find<System.Windows.Forms.TextBox>(f, "customNameBox").Text = Arg(args, 2, "new name");
                    Find<System.Windows.Forms.Button>(f, "okButton").PerformClick();
                });
                Console.WriteLine(result + ", IED name " + ied.Dso.GetPropertyValue("SCLTechnicalKey") + (result != System.Windows.Forms.DialogResult.OK ? "" : ", device's RioConf.xml: " + string.Join(", ",
                    System.Xml.Linq.XDocument.Load(Path.Combine(ftp.Root, "RioConf.xml")).Descendants().Where(e => e.Name.LocalName == "IED" || e.Name.LocalName == "ConnectedAP").Select(e => (string)e.Attribute("name") ?? (string)e.Attribute("iedName")))));
            }
        }
        /// <summary>
        /// The IED's configuration data with a GOOSE receiving block (GOOSERCV_BIN1, external input IN) and its housing,
        /// and the SCL data server's GOOSE receive model of the SCL file, each received attribute connected to the block
        /// signal its ExtRef's intAddr names, as the host joins them.
        /// </summary>
        public static CdsFunctionBlock AddGooseReceiver(NavigatorStructureObject ied, string sclFile)
        {
            var cds = (ConfigurationDataServer)ied.Kernel.GetServiceTool("ConfigurationDataServer");
            CdsIED model = cds.GetIED(ied);
            model.HousingObject = new CdsHousing { Name = "RIO600" };
            var type = new CdsType("GOOSERCV_BIN", "GOOSERCV_BIN");
            type.Signals.Add(new CdsType("IN", "IN") { Direction = DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.Direction.External });
            CdsFunctionBlock block = model.AddApplication("RIO600").AddTask("RIO600 task").AddPOU("RIO600 POU").AddFunctionBlock("GOOSERCV_BIN1", type);
            var sds = new SCLDataServer();
            ied.Kernel.AddServiceTool("SCLDataServer", sds);
            sds.Load(ied, sclFile, ied.Caption);
            foreach (var da in sds.GetGooseReceiveIEDs(ied.Dso, null).SelectMany(i => i.LogicalDevices).SelectMany(l => l.LogicalNodes).SelectMany(l => l.DataObjects).SelectMany(d => d.DataAttributes))
                foreach (var signal in block.GetSignals(DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.Direction.External))
                    if (da.ExtRefs.Any(r => r.InternalAddress == block.Name + "." + signal.Name)) da.Connect(signal);
            return block;
        }

        [Command("rio-goose", "<project file> <device file>   ConPackUtilitiesRIO: GOOSE subscriptions read, taken over from the device file, removed from and added back to the configuration data")]
        static void RioGoose(string[] args)
        {
            var ied = NewRioProjectIed("RIO1", RioCode);
            string project = Path.Combine(ied.Kernel.PCMDataLocation, Path.GetFileName(Arg(args, 0, "project file")));
            Directory.CreateDirectory(ied.Kernel.PCMDataLocation);
            File.Copy(args[0], project);
            var utils = new ConPackUtilitiesRIO();
            Console.WriteLine("project subscriptions: " + string.Join(" ", utils.ReadGooseConnections(ied, project)));
            Console.WriteLine("taken from the device file: " + utils.UpdateGooseConnections(ied, Path.GetFullPath(Arg(args, 1, "device file")), project));
            Console.WriteLine("project subscriptions: " + string.Join(" ", utils.ReadGooseConnections(ied, project)));
            CdsFunctionBlock block = AddGooseReceiver(ied, project);
            var removed = utils.RemoveGOOSEConnections(ied);
            Console.WriteLine("removed: " + string.Join(", ", removed.Select(r => r.Key + " -> " + string.Join(" ", r.Value))) + "; GOOSERCV_BIN1.IN connected: " + block.GetSignals(DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.Direction.External)[0].IsConnected());
            utils.AddGOOSEConnections(ied, removed);
            Console.WriteLine("added back; GOOSERCV_BIN1.IN connected: " + block.GetSignals(DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.Direction.External)[0].IsConnected());
        }
        /// <summary>The host's RIO type data in the configuration data server: housing RIO600, logic blocks AND and OR (signals named by pin, as CDSTypeDataDispatcherRIO names logic signals).</summary>
        public static void AddRioTypes(ConfigurationDataServer cds)
        {
            cds.TypeSystem.AddHousingType(new CdsType("RIO600", "RIO600"));
            foreach (string name in new[] { "AND", "OR" })
            {
                var type = new CdsType(name, name, false, (LogicType)Enum.Parse(typeof(LogicType), name));
                var rule = new CdsCreationRule(10, true);
                rule.Instances.Add(new PIDFnInstance(1, false));
                type.CreationRules.Add(rule);
                foreach (string pin in new[] { "1", "2" })
                    type.Signals.Add(new CdsType("IN" + pin, pin) { Direction = DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.Direction.Input });
                type.Signals.Add(new CdsType("OUT", "1") { Direction = DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.Direction.Output });
                cds.TypeSystem.AddFunctionType(type);
            }
            // 61850 blocks (no logic type), their signals named by data attribute: a binary input's indications (outputs), a control's outputs (inputs)
            foreach (var block in new[] { new[] { "LD0.XGGIO1", "Ind1.stVal", "Ind2.stVal" }, new[] { "LD0.SPCGGIO1", "SPCSO1.stVal", "SPCSO2.stVal" } })
            {
                var type = new CdsType(block[0], block[0]);
                var rule = new CdsCreationRule(10, true);
                rule.Instances.Add(new PIDFnInstance(1, false));
                type.CreationRules.Add(rule);
                foreach (string signal in block.Skip(1))
                    type.Signals.Add(new CdsType(signal, block[0] + "." + signal) { Direction = block[0] == "LD0.XGGIO1" ? DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.Direction.Output : DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.Direction.Input });
                cds.TypeSystem.AddFunctionType(type);
            }
        }

        [Command("rio-logic", "<SCL file> <written file>   ConPackUtilitiesRIO: the tACT logic of the file into the configuration data, written back as logics and as ExtRefs, the written file read again (also as pre-configuration)")]
        static void RioLogic(string[] args)
        {
            string written = Path.GetFullPath(Arg(args, 1, "written file"));
            var ied = NewRioProjectIed("RIO1", RioCode);
            ied.Dso.SetPropertyValue("IP", "127.0.0.1");
            CdsIED model = ReadLogic(ied, Arg(args, 0, "SCL file"), written, false);
            Console.WriteLine("written: " + new ConPackUtilitiesRIO().WriteAppToFileAsLogics(ied, model, model.ApplicationList[0], ConPackUtilitiesRIO.GetADFilePath(ied), written));
            PrintElements(written, "LOGIC");
            Console.WriteLine("ExtRefs written: " + new ConPackUtilitiesRIO().WriteAppToFileAsExtRefs(ied, model, model.ApplicationList[0], ConPackUtilitiesRIO.GetADFilePath(ied), written));
            PrintElements(written, "Inputs");
            Console.WriteLine("application written: " + new ConPackUtilitiesRIO().WriteApplicationFromCDSToFile(model, ConPackUtilitiesRIO.GetADFilePath(ied), written, ied, false, "", "", "", "", ""));
            PrintElements(written, "Inputs");
            ReadLogic(NewRioProjectIed("RIO1", RioCode), written, null, false);
            ReadLogic(NewRioProjectIed("RIO1", RioCode), written, null, true);
        }
        static void PrintElements(string file, string parent)
        {
            foreach (var e in System.Xml.Linq.XDocument.Load(file).Descendants().Where(e => e.Name.LocalName == parent).SelectMany(l => l.Elements()))
                Console.WriteLine(file + ": " + e.Name.LocalName + " " + string.Join(" ", e.Attributes().Where(a => !a.IsNamespaceDeclaration).Select(a => a.Name.LocalName + "=" + a.Value)));
        }
        /// <summary>The read of a file into a new IED's configuration data (ReadConfigurationFromtACTToCDS, or PopulateCDSWithPreConfiguration
        /// with the file's CALLs as block names); prints the blocks and their connections; copies the file to copyTo.</summary>
        static CdsIED ReadLogic(NavigatorStructureObject ied, string path, string copyTo, bool preConfiguration)
        {
            var cds = (ConfigurationDataServer)ied.Kernel.GetServiceTool("ConfigurationDataServer");
            AddRioTypes(cds);
            CdsIED model = cds.GetIED(ied);
            string file = Path.Combine(ied.Kernel.PCMDataLocation, Path.GetFileName(path));
            Directory.CreateDirectory(ied.Kernel.PCMDataLocation);
            File.Copy(path, file);
            var utils = new ConPackUtilitiesRIO();
            Console.WriteLine((preConfiguration ? "PopulateCDSWithPreConfiguration " : "ReadConfigurationFromtACTToCDS ") + path + ": " + (preConfiguration
                ? utils.PopulateCDSWithPreConfiguration(ied, utils.GetDeviceBlockNamesFromtACTPrivate(file), "RIO600", file, null, false, false)
                : utils.ReadConfigurationFromtACTToCDS(ied, "RIO600", file, null)));
            foreach (var app in model.ApplicationList)
                foreach (var task in app.TaskList)
                    foreach (var pou in task.POUList)
                        foreach (var fb in pou.FunctionBlockList)
                            Console.WriteLine(app.Name + "/" + task.Name + " " + task.CycleTimeMs + " ms/" + pou.Name + "/" + fb.Name + " #" + fb.InstanceNumber + " order " + fb.ExecutionOrder + ": "
                                + string.Join(", ", fb.GetSignals(DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.Direction.Output).Where(g => g.IsConnected()).Select(g => g.Name + " -> " + string.Join(" ", g.GetTargetObjects().OfType<DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.ISignal>().Select(o => o.FBlock.Name + "." + o.Name)))));
            if (copyTo != null)
                File.Copy(file, copyTo, true);
            return model;
        }
        [Command("rio-composition", "<SCL file> [+function|-function ...]   ConPackUtilitiesRIO: after rio-logic's read, functions created/removed for a composition update (UpdateFunctionsUsingCUT)")]
        static void RioComposition(string[] args)
        {
            var ied = NewRioProjectIed("RIO1", RioCode);
            var cds = (ConfigurationDataServer)ied.Kernel.GetServiceTool("ConfigurationDataServer");
            AddRioTypes(cds);
            CdsIED model = cds.GetIED(ied);
            string file = Path.Combine(ied.Kernel.PCMDataLocation, Path.GetFileName(Arg(args, 0, "SCL file")));
            Directory.CreateDirectory(ied.Kernel.PCMDataLocation);
            File.Copy(args[0], file);
            var utils = new ConPackUtilitiesRIO();
            utils.ReadConfigurationFromtACTToCDS(ied, "RIO600", file, null);
            Console.WriteLine("before: " + string.Join(", ", model.GetFunctions(model.Applications[0]).Select(f => f.GetTypeDescriptor().InternalTypeName + "." + f.InstanceNumber)));
            var create = args.Skip(1).Where(a => a.StartsWith("+")).Select(a => a.Substring(1)).ToList();
            var remove = args.Skip(1).Where(a => a.StartsWith("-")).Select(a => a.Substring(1)).ToList();
            Console.WriteLine("updated: " + utils.UpdateFunctionsUsingCUT(ied, create, remove) + ", stored " + (cds.StoreCount.ContainsKey(ied.GuidValue) ? cds.StoreCount[ied.GuidValue] : 0) + " time(s)");
            Console.WriteLine("after: " + string.Join(", ", model.GetFunctions(model.Applications[0]).Select(f => f.GetTypeDescriptor().InternalTypeName + "." + f.InstanceNumber)));
        }
    }
}
