// PCMHost commands for the RIO object type (ObjectTypeRIO), the class the host creates first for a RIO600 IED: its
// descriptor and tools, verbs, structure hooks, parameter type data, localization and the dispatchers it hands out.
// The IED is a RIO600 of a project of its own whose object type is ObjectTypeRIO, created and initialised as the host
// does (run under xvfb-run -a: the type's import helper holds a file dialog).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.RIO;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Tools.CRW;
using DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability;
using DRAVEVIO.PCM.Tools.ACTInterfaces;
using DRAVEVIO.PCM.Tools.ICMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;

namespace PCMHost
{
    public static partial class Program
    {
        /// <summary>A RIO600 IED in a project of its own (with the host's user management and localizer, English), of the
        /// package's object type ObjectTypeRIO.</summary>
        public static NavigatorStructureObject NewRioTypedIed(string orderCode)
        {
            return NewRioProjectIed("RIO1", orderCode);
        }

        /// <summary>Installs an SCL design file as the IED's own copy in the project (where the package looks when it ships
        /// none of the IED's ConnPack version), named as the package names such copies (IED guid, order code hash), and
        /// names it the IED's configuration file.</summary>
        public static void InstallRioDesign(NavigatorStructureObject ied, string file)
        {
            string version = DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO.GetOrderCodeVersionInfo(ied).ConPack_Version;
            string folder = Path.Combine(ied.Kernel.PCMDataLocation, "FIConPackImportedCID", "RIO600", "Application Designs", version);
            string name = ied.GuidValue + "_" + ied.Dso.GetPropertyValue("OrderCode").ToString().GetHashCode() + "_" + Path.GetFileName(file);
            Directory.CreateDirectory(folder);
            File.Copy(file, Path.Combine(folder, name), true);
            ied.SetPropertyValue("ConfigFileName", typeof(string), name);
        }

        [Command("rio-object-type", "<order code>   (xvfb-run -a): ObjectTypeRIO's descriptor and the tools it offers by IED version")]
        static void RioObjectType(string[] args)
        {
            var ied = NewRioTypedIed(Arg(args, 0, "order code"));
            InstallRioDesign(ied, Path.Combine(PackagesFolder, "RIO", "Application Designs", "1.8", "RIO01_AD.xml"));
            var type = (IPCMObjectType_v3)ied.PCMObjectType;
            var v2 = (IPCMObjectType_v2)type;
            Console.WriteLine(type.Name + " (" + type.Type + "): " + v2.Caption + ", " + type.Description + ", group " + v2.Group + ", icon " + v2.Icon.Width + "x" + v2.Icon.Height);
            foreach (var structure in new[] { DataStructureType.PlantStructure, DataStructureType.IEDParameterDataHierarchy })
                Console.WriteLine("parents in " + structure + ": " + string.Join(", ", v2.GetAcceptedParentsByType(structure)) + " / " + string.Join(", ", v2.GetAcceptedParentsByName(structure)));
            ied.Kernel.ActiveStructureType = DataStructureType.IEDParameterDataHierarchy;
            Console.WriteLine("IED version " + DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO.GetIEDVersion(ied) + ", tools: " + string.Join(", ", type.GetObjectTools(ied)));
        }

        [Command("rio-verbs", "<order code> [product family] [debug] [export]   (xvfb-run -a): ObjectTypeRIO's verbs of the IED")]
        static void RioVerbs(string[] args)
        {
            var ied = NewRioTypedIed(Arg(args, 0, "order code"));
            ied.Kernel.ProductFamilyCode = args.Length > 1 ? args[1] : "PCM600";
            ied.Kernel.DebugModeEnabled = args.Contains("debug");
            if (args.Contains("export")) ied.SetPropertyValue("ExportConfigurationFilesChecked", typeof(bool), true);
            foreach (PCMVerb verb in ied.PCMObjectType.GetVerbs(ied))
                Console.WriteLine(verb.Text + (verb.Checked ? " (checked)" : ""));
        }

        [Command("rio-property-change", "<order code> <property> <old value> <new value>   ObjectTypeRIO (xvfb-run -a): PropertyChange hook, the value stored")]
        static void RioPropertyChange(string[] args)
        {
            var ied = NewRioTypedIed(Arg(args, 0, "order code"));
            string property = Arg(args, 1, "property");
            // The host has changed the value (its property spec defaults to the old one) and then calls the hook.
            ied.Dso.CreatePropertySpec(new DRAVEVIO.PCM.Data.PropertySpec(property, typeof(string)) { DefaultValue = Arg(args, 2, "old value") });
            ied.Dso.SetPropertyValue(property, Arg(args, 3, "new value"));
            int logged = PCMToolMessage.Log.Count;
            ((IPCMStructureHooks)ied.PCMObjectType).PropertyChange("", property, args[2], args[3], ied);
            foreach (var message in PCMToolMessage.Log.Skip(logged).Where(m => m.Category == DRAVEVIO.PCM.Utility.Logging.Category.Error || m.Category == DRAVEVIO.PCM.Utility.Logging.Category.Exception))
                Console.WriteLine(message.Message);
            Console.WriteLine(property + ": " + ied.Dso.GetPropertyValue(property));
        }

        [Command("rio-parameter-types", "<AD file> <function>   ObjectTypeRIO (xvfb-run -a): parameter type data and menu of a function of the IED's design")]
        static void RioParameterTypes(string[] args)
        {
            var ied = NewRioTypedIed(RioCode);
            InstallRioDesign(ied, Arg(args, 0, "AD file"));
            var function = new NavigatorStructureObject(ied.Kernel, Arg(args, 1, "function"), DataStructureObjectType.Function, ied);
            function.Dso.SetPropertyValue("FunctionID", args[1] + "+Settings");
            function.Dso.SetPropertyValue("FunctionRevision", "");
            var broker = (IPCMParameterTypeDataBroker)ied.PCMObjectType;
            IParameterTypeData[] parameters = broker.GetParameters(function);
            if (parameters == null) { Console.WriteLine("no parameter type data for " + args[1] + "+Settings"); return; }
            foreach (IParameterTypeData p in parameters)
                Console.WriteLine(p.NativeName + " (" + ((IParameterTypeData_v11)p).Category + "): " + p.Caption);
            IParameterMenu menu = broker.GetMenu(function);
            if (menu == null) Console.WriteLine("no menu");
            else PrintMenu(menu, "");
        }

        [Command("rio-localization", "<culture> <IEC|ANSI|IEC61850> <name> ...   ObjectTypeRIO (xvfb-run -a): cultures, texts and event descriptions of the package")]
        static void RioLocalization(string[] args)
        {
            var ied = NewRioTypedIed(RioCode);
            var culture = CultureInfo.GetCultureInfo(Arg(args, 0, "culture"));
            var terminology = (Terminology)Enum.Parse(typeof(Terminology), Arg(args, 1, "standard"));
            var localization = (IPCMLocalization_v3)ied.PCMObjectType;
            Console.WriteLine("cultures: " + string.Join(", ", localization.GetSupportedCultures(ied).Select(c => c.Culture.Name + "/" + c.Terminology)));
            foreach (string name in args.Skip(2))
                Console.WriteLine(name + ": " + localization.GetString(name, culture, terminology, ied));
            var descriptions = ((IPCMLanguageMappingBroker)localization).GetCommunicationEventDescriptions(culture, args[1]);
            Console.WriteLine("event descriptions: " + string.Join(", ", descriptions.Keys.Cast<string>().OrderBy(k => k)));
        }

        [Command("rio-health", "<IP or \"\"> [export]   ObjectTypeRIO (xvfb-run -a): connection status and health of the IED (ping of its IP)")]
        static void RioHealth(string[] args)
        {
            var ied = NewRioTypedIed(RioCode);
            ied.Dso.SetPropertyValue("IP", Arg(args, 0, "IP"));
            if (args.Contains("export")) ied.SetPropertyValue("ExportConfigurationFilesChecked", typeof(bool), true);
            var status = (IPCMIEDConnectionStatus)ied.PCMObjectType;
            Console.WriteLine("connected: " + status.GetConnectionStatus(ied) + ", health: " + status.GetIEDHealth(ied));
        }

        /// <summary>A tool of the host by name (the one that stores an IED's configuration).</summary>
        class NamedTool : IPCMTool
        {
            public NamedTool(string name) { Name = name; }
            public string Caption { get { return Name; } }
            public string Name { get; }
            public PCMToolType Type { get { return PCMToolType.Object; } }
        }

        [Command("rio-project-open", "<AD file> <function> <tool>   ObjectTypeRIO (xvfb-run -a): project opened; the tool stores the IED's configuration")]
        static void RioProjectOpen(string[] args)
        {
            var ied = NewRioTypedIed(RioCode);
            InstallRioDesign(ied, Arg(args, 0, "AD file"));
            ied.Dso.SetPropertyValue("ConPackRevision", "1.6");
            ((IPCMProjectHooks)ied.PCMObjectType).ProjectOpen("", "Project", "", HookPhase.POST);
            ied.Kernel.ProjectDataServer.OpenProject("Project");
            Console.WriteLine("ConPackRevision after the project opened: " + ied.Dso.GetPropertyValue("ConPackRevision"));
            var function = new NavigatorStructureObject(ied.Kernel, Arg(args, 1, "function"), DataStructureObjectType.Function, ied);
            function.Dso.SetPropertyValue("FunctionID", args[1] + "+Settings");
            var broker = (IPCMParameterTypeDataBroker)ied.PCMObjectType;
            IParameterTypeData[] before = broker.GetParameters(function);
            if (before == null) { Console.WriteLine("no parameter type data for " + args[1] + "+Settings"); return; }
            // The IED's configuration data in the host's CDS: its application and housing.
            var cds = (ConfigurationDataServer)ied.Kernel.GetServiceTool("ConfigurationDataServer");
            CdsIED model = cds.GetIED(ied);
            model.CreateApplication("Application");
            model.CreateHousing(new CdsType("RIO600", "RIO600"));
            cds.Store(ied, new NamedTool(Arg(args, 2, "tool")));
            Console.WriteLine("stored by " + args[2] + "; parameter type data read again: " + !ReferenceEquals(before[0], broker.GetParameters(function)[0])
                + "; stores " + cds.StoreCount[ied.GuidValue] + ", modification time recorded: " + ied.Dso.HasProperty("LastModification"));
        }

        [Command("rio-brokers", "<order code> [PCM frame version]   (xvfb-run -a): the dispatchers ObjectTypeRIO hands out for the IED")]
        static void RioBrokers(string[] args)
        {
            var ied = NewRioTypedIed(Arg(args, 0, "order code"));
            if (args.Length > 1) ied.Kernel.PCMFrameVersion = Version.Parse(args[1]);
            object type = ied.PCMObjectType;
            Action<string, Func<object>> show = (what, get) =>
            {
                object result;
                try { result = get(); } catch (Exception e) { result = "error: " + e.Message; }
                Console.WriteLine(what + ": " + (result == null ? "none" : result is string ? result : result.GetType().FullName));
            };
            show("parameter dispatcher", () => ((IPCMParameterDispatcherBrokerWithIedNso)type).GetParameterDispatcher(ied));
            show("CDS type data", () => ((IPCMCDSTypeDataBroker)type).GetCDSTypeData(ied));
            show("CDS dispatcher", () => ((IPCMCDSDispatcherBroker)type).GetPCMConfigurationDispatcher(ied));
            show("SCL dispatcher", () => ((ISCLDispatcherBroker)type).GetDispatcher());
            show("SCL type data", () => ((ISCLTypeDataBroker)type).GetSCLTypeData(ied));
            show("transaction dispatcher", () => ((IPCMTransactionDispatcherBroker)type).GetTransactionDispatcher(ied));
            show("IEDUM dispatcher", () => ((IIEDUMDispatcherBroker)type).GetIEDUMDispatcher());
            show("IEDUM type data", () => ((IIEDUMDispatcherBroker)type).GetIEDUMTypeDataBroker());
            show("SMT capability", () => ((IPCMSMTCapabilityBroker)type).PCMCapability());
            show("SCL capability", () => ((ISCLCapabilityTypeDataBroker)type).GetSCLCapabiltyTypeData(ied));
            show("ICM", () => ((ICMBroker)type).GetIEDConfigurationMigration());
            show("ACT dispatcher", () => ((IPCMACTDispatcherBroker)type).GetPCMACTDispatcher(ied));
            show("property descriptor", () => ((DRAVEVIO.PCM.ObjectTypes.RIO.PropertyDefinitions.IPropertyDescriptorBroker)type).GetDescriptor());
            show("configuration wizard", () => ((IPCMConfigurationWizardBroker)type).GetConfigurationWizard());
        }

        /// <summary>Runs the user's part once on the first form of type T the code shows (polled on this thread's loop).</summary>
        public static System.Windows.Forms.Timer WhenShown<T>(Action<T> user) where T : System.Windows.Forms.Form
        {
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                T form = System.Windows.Forms.Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form != null) { timer.Stop(); user(form); }
            };
            timer.Start();
            return timer;
        }

        [Command("rio-export-window", "<export folder>   ObjectTypeRIO (xvfb-run -a): verb 'export configuration files': devices of the project, same type checkable, folder, OK")]
        static void RioExportWindow(string[] args)
        {
            var ied = NewRioTypedIed(RioCode);
            var bay = (NavigatorStructureObject)ied.GetParent();
            var rio2 = new NavigatorStructureObject(ied.Kernel, "RIO2", DataStructureObjectType.IED, bay) { PCMObjectType = ied.PCMObjectType };
            new NavigatorStructureObject(ied.Kernel, "REF1", DataStructureObjectType.IED, bay) { PCMObjectType = new PCMObjectTypeInfo("REF615", DataStructureObjectType.IED) };
            PCMVerb verb = ied.PCMObjectType.GetVerbs(ied).Last();
            using (WhenShown<DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Forms.ExportConfigurationWindow>(window =>
            {
                // (no lambdas over the package's types here: PCMHost's shared lambda cache is loaded before the packages are)
                var shown = new System.Collections.Generic.List<string>();
                foreach (DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Forms.ExportConfigurationWindowTreeNode n in Flatten(Find<System.Windows.Forms.TreeView>(window, "treeView").Nodes))
                {
                    n.Checked = n.IsIED;
                    shown.Add(n.Text + (n.IsIED ? (n.IsSameIED ? " (this IED)" : n.IsSameType ? " (same type)" : " (other type)") + (n.Checked ? " checked" : "") : ""));
                }
                Console.WriteLine(string.Join(", ", shown));
                Find<System.Windows.Forms.TextBox>(window, "txtDirectory").Text = Path.GetFullPath(Arg(args, 0, "export folder"));
                Find<System.Windows.Forms.Button>(window, "btnOk").PerformClick();
            }))
                verb.PerformClick(ied);
            foreach (var device in new[] { ied, rio2 })
            {
                object state = null, folder = null;
                device.TryGetPropertyValue("ExportConfigurationFilesChecked", ref state);
                device.TryGetPropertyValue("ExportConfigurationDirectoryPath", ref folder);
                Console.WriteLine(device.Caption + ": export " + state + " to " + folder + "; verb checked: " + device.PCMObjectType.GetVerbs(device).Last().Checked);
            }
        }

        static System.Collections.Generic.IEnumerable<System.Windows.Forms.TreeNode> Flatten(System.Windows.Forms.TreeNodeCollection nodes)
        {
            foreach (System.Windows.Forms.TreeNode node in nodes)
            {
                yield return node;
                foreach (var child in Flatten(node.Nodes)) yield return child;
            }
        }

        [Command("rio-modbus-verb", "<csv file> <module>=<position> ...   ObjectTypeRIO (xvfb-run -a): verb 'Modbus point list': CSV chosen, file named, OK")]
        static void RioModbusVerb(string[] args)
        {
            var ied = NewRioTypedIed(RioCode);
            ied.Dso.SetPropertyValue("ModulesPosInformation", args.Skip(1).Select(a => a.Split('=')).ToDictionary(a => a[0], a => int.Parse(a[1])));
            string report = Path.GetFullPath(Arg(args, 0, "csv file"));
            PCMVerb verb = ied.PCMObjectType.GetVerbs(ied)[2];
            Console.WriteLine("verb: " + verb.Text);
            using (AnswerMessageBoxes(System.Windows.Forms.DialogResult.OK))
            using (WhenShown<DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Forms.MBSFileTypeSelector>(selector =>
            {
                Console.WriteLine("report types: " + string.Join(", ", Find<System.Windows.Forms.ComboBox>(selector, "cmbFileType").Items.Cast<object>()));
                Find<System.Windows.Forms.TextBox>(selector, "txtFileName").Text = report;
                Find<System.Windows.Forms.Button>(selector, "btnOk").PerformClick();
            }))
                verb.PerformClick(ied);
            if (File.Exists(report)) Console.Write(File.ReadAllText(report));
        }

        [Command("rio-wizard-cancel", "<order code> [composition]   ObjectTypeRIO (xvfb-run -a): a new IED (ObjectCreate) or composition update opens the wizard; Cancel")]
        static void RioWizardCancel(string[] args)
        {
            System.Threading.SynchronizationContext.SetSynchronizationContext(new System.Windows.Forms.WindowsFormsSynchronizationContext());
            var ied = NewRioTypedIed(Arg(args, 0, "order code"));
            ((NavigatorStructureObject)ied.GetParent()).Attributes["DataModelVersion"] = "BayObjBased";
            ((NavigatorStructureObject)ied.GetParent().GetParent()).Dso.SetPropertyValue("SclVersion", "2007B");
            bool shown = false;
            using (WhenShown<PCMConfigurationWizard>(frame =>
            {
                shown = true;
                Console.WriteLine("wizard: " + frame.wizardControl.WizardPages.Count + " pages; Cancel");
                frame.wizardControl.CancelButton.PerformClick();
            }))
            {
                if (args.Contains("composition"))
                    ied.PCMObjectType.GetVerbs(ied)[1].PerformClick(ied);
                else
                {
                    var hooks = (IPCMStructureHooks)ied.PCMObjectType;
                    hooks.ObjectCreate(ied.GetParent(), ied, HookPhase.PRE);
                    hooks.ObjectCreate(ied.GetParent(), ied, HookPhase.POST);
                    Console.WriteLine("created: " + string.Join(", ", new[] { "ModulesInformation", "ModulesPosInformation", "ModulesPrevPosInformation", "LNFDMapping", "diffInComposition", "ismoduleRemoved", "IsCompositionUpdateTool" }.Where(ied.Dso.HasProperty)));
                }
                for (DateTime until = DateTime.Now.AddSeconds(60); DateTime.Now < until && !(shown && !System.Windows.Forms.Application.OpenForms.OfType<PCMConfigurationWizard>().Any()); System.Threading.Thread.Sleep(20))
                    System.Windows.Forms.Application.DoEvents();
            }
            Console.WriteLine("IED in the project: " + (ied.Kernel.Navigator.ActiveStructure.GetObject(ied.GuidValue) != null));
        }

        [Command("rio-import", "<SCL file>   ObjectTypeRIO (xvfb-run -a): the wizard's import of the IED's configuration through the host's SCL handler")]
        static void RioImport(string[] args)
        {
            var ied = NewRioTypedIed(RioCode);
            ied.StructureType = DataStructureType.ApplicationFunctionLogic;
            ied.Dso.SetPropertyValue("RevisionRIO", "G");
            ied.Dso.SetPropertyValue("IP", "127.0.0.1");
            string file = Path.Combine(ied.Kernel.PCMDataLocation, Path.GetFileName(Arg(args, 0, "SCL file")));
            Directory.CreateDirectory(ied.Kernel.PCMDataLocation);
            File.Copy(args[0], file);
            int logged = PCMToolMessage.Log.Count;
            using (AnswerMessageBoxes(System.Windows.Forms.DialogResult.OK))
                ((IPCMConfigurationWizardBroker)ied.PCMObjectType).ImportConfigurationFromWizard(ied, file);
            foreach (var message in PCMToolMessage.Log.Skip(logged).Where(m => m.Category == DRAVEVIO.PCM.Utility.Logging.Category.PCMToolStatus))
                Console.WriteLine(message.Message);
            string exported = file + ".exported";
            ((IPCMSCLHandler)ied.Kernel.GetToolDescriptorInstance("SCLHandler")).ExportSCL(ied, exported);
            var scl = System.Xml.Linq.XDocument.Load(exported);
            Console.WriteLine("SCL handler holds IED " + string.Join(", ", scl.Descendants().Where(e => e.Name.LocalName == "IED").Select(e => (string)e.Attribute("name") + " (" + (string)e.Attribute("type") + "), access points "
                + string.Join("/", e.Elements().Where(a => a.Name.LocalName == "AccessPoint").Select(a => (string)a.Attribute("name")))))
                + "; IP " + ied.Dso.GetPropertyValue("IP"));
        }
    }
}