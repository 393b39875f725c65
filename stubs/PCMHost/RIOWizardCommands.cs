// PCMHost commands for the RIO configuration wizard (ConfigurationWizardRIO) and its application-type page (CustomizedOrderCodePages), run as the host runs
// them: the pages sit in the host's wizard frame, which raises their Enter and its Back/Next/Finish.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.RIO.CustomizedOrderCodePages;

namespace PCMHost
{
    public static partial class Program
    {
        [Command("rio-wizard", "<order code> [online|offline] [application type] [device file] [device's file ...] [composition=<order code>]   ConfigurationWizardRIO (xvfb-run -a): the RIO configuration wizard as the host runs it, Next through its pages to Finish; composition=: then the composition update of the IED to the second order code, to Finish")]
        static void RioWizard(string[] args)
        {
            string composition = args.FirstOrDefault(a => a.StartsWith("composition="));
            args = args.Where(a => a != composition).ToArray();
            // The host runs its wizards on its UI thread, inside its message loop.
            System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var ied = NewRioWizardIed(Arg(args, 0, "order code"), composition != null);
            var cds = (ConfigurationDataServer)ied.Kernel.GetServiceTool("ConfigurationDataServer");
            CdsIED model = cds.GetIED(ied);
            // The host's CDS type data of the IED type: its housing, and a module type and a function type per module LN
            // of the package's modules file.
            AddRioTypes(cds);
            foreach (string ln in System.Xml.Linq.XDocument.Load(Path.Combine(ConPackUtilitiesRIO.GetDescriptionFileDirectory(ied), "1.8", "RIO01_products.xml")).Descendants("LN").Select(l => (string)l.Attribute("name")).Distinct())
            {
                cds.TypeSystem.AddHardwareModuleType(new CdsType(ln, ln) { VariantName = ln.Substring(4).TrimEnd("0123456789".ToCharArray()) });
                var function = new CdsType(ln, ln, false, DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LogicType.none);
                var rule = new CdsCreationRule(10, true);
                rule.Instances.Add(new DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.PIDFnInstance(1, false));
                function.CreationRules.Add(rule);
                cds.TypeSystem.AddFunctionType(function);
            }
            // Online: the IED's device (its FTP side holds the given files).
            using (args.Length > 3 ? AttachRioDevice(ied, args[3], args.Skip(4).ToArray()) : null)
            {
            // The host creates the IED: ObjectTypeRIO's ObjectCreate hook readies it and opens the wizard it hands out.
            var hooks = (DRAVEVIO.PCM.PCMInterfaces.IPCMStructureHooks)ied.PCMObjectType;
            // The user goes ahead (OK) where the code asks (the device's SCL edition differs from the project's).
            using (AnswerMessageBoxes(DialogResult.OK))
                RunRioWizardUntilClosed(ied, args, () =>
                {
                    hooks.ObjectCreate(ied.GetParent(), ied, DRAVEVIO.PCM.PCMInterfaces.HookPhase.PRE);
                    hooks.ObjectCreate(ied.GetParent(), ied, DRAVEVIO.PCM.PCMInterfaces.HookPhase.POST);
                });
            if (composition != null)
            {
                // The composition update tool (the IED's verb) on the IED made above, its order code changed.
                // The host's SCL data server holds the IED's SCL as the first run gave it (its AD file).
                var sds = new SCLDataServer();
                ied.Kernel.AddServiceTool("SCLDataServer", sds);
                sds.Load(ied, ConPackUtilitiesRIO.GetADFilePath(ied), "RIO1");
                Console.WriteLine("modules before: " + string.Join(", ", model.Housing.HardwareModules.OrderBy(m => m.SlotIdentifier).Select(m => m.Name + "@" + m.SlotIdentifier)));
                ied.Dso.SetPropertyValue("OrderCode", composition.Substring("composition=".Length));
                var captions = new List<string>();
                using (AnswerMessageBoxes(DialogResult.Yes, captions))
                    RunRioWizardUntilClosed(ied, args, () => ied.PCMObjectType.GetVerbs(ied)[1].PerformClick(ied));
                Console.WriteLine("answered Yes: " + string.Join(" | ", captions));
            }
            }
            var types = ied.Dso.HasProperty("ApplicationTypes", "TIGER_CONF") ? (Dictionary<string, string>)ied.Dso.GetPropertyValue("ApplicationTypes", "TIGER_CONF") : new Dictionary<string, string>();
            Console.WriteLine("IED: OrderCode " + ied.Dso.GetPropertyValue("OrderCode") + ", IEDVersion " + (ied.Dso.HasProperty("IEDVersion") ? ied.Dso.GetPropertyValue("IEDVersion") : "-") + ", ApplicationTypes " + string.Join(",", types.Select(t => t.Key + "=" + t.Value)));
            object file = null;
            DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions.PCMNavigatorStructureObjectExtensions.TryGetPropertyValue(ied, "ConfigFileName", ref file);
            Console.WriteLine("configuration file " + file + ", AD file " + Path.GetFileName(ConPackUtilitiesRIO.GetADFilePath(ied, false)) + ", module positions " + string.Join(", ", ((Dictionary<string, int>)ied.Dso.GetPropertyValue("ModulesPosInformation")).Select(p => p.Key + "=" + p.Value)));
            Console.WriteLine("hardware modules: " + (model.Housing == null ? "-" : model.Housing.Name + ": " + string.Join(", ", model.Housing.HardwareModules.OrderBy(m => m.SlotIdentifier).Select(m => m.Name + " in slot " + m.SlotIdentifier))));
            Console.WriteLine("functions: " + string.Join(", ", model.ApplicationList.SelectMany(a => model.GetFunctions(a)).Select(f => f.Name + "." + f.InstanceNumber)));
            Console.WriteLine("configuration data stored: " + (cds.StoreCount.ContainsKey(ied.GuidValue) ? cds.StoreCount[ied.GuidValue] : 0) + " times");
        }

        static void RunRioWizardUntilClosed(NavigatorStructureObject ied, string[] args, Action open)
        {
            bool shown = false;
            using (WhenShown<DRAVEVIO.PCM.PCMConfigurationWizard.PCMConfigurationWizard>(frame => { shown = true; RunRioWizard(frame, ied, args); }))
            {
                open();
                for (DateTime until = DateTime.Now.AddSeconds(120); DateTime.Now < until && !(shown && !Application.OpenForms.OfType<DRAVEVIO.PCM.PCMConfigurationWizard.PCMConfigurationWizard>().Any()); System.Threading.Thread.Sleep(20))
                    Application.DoEvents();
            }
        }

        /// <summary>The user's part: offline or online, Next through the pages (the application type for each SCM slot), Finish.</summary>
        static void RunRioWizard(DRAVEVIO.PCM.PCMConfigurationWizard.PCMConfigurationWizard frame, NavigatorStructureObject ied, string[] args)
        {
            Console.WriteLine(string.Join(" | ", frame.wizardControl.WizardPages.Select(p => p.CaptionTitle ?? p.Title)) + "; at page " + frame.wizardControl.SelectedIndex);
            Find<RadioButton>(frame, args.Length > 1 && args[1] == "online" ? "OnlineRadioButton" : "OfflineRadioButton").Checked = true;
            for (int page = -1; page != frame.wizardControl.SelectedIndex; )
            {
                page = frame.wizardControl.SelectedIndex;
                foreach (DataGridViewRow row in Find<DataGridView>(frame, "dataGridApplicationType").Rows) row.Cells["cmb"].Value = args.Length > 2 ? args[2] : "1";
                if (!frame.wizardControl.NextButton.Visible || !frame.wizardControl.NextButton.Enabled) break;
                frame.wizardControl.NextButton.PerformClick();
                Console.WriteLine("Next: page " + frame.wizardControl.SelectedIndex + " " + (frame.wizardControl.SelectedPage.CaptionTitle ?? frame.wizardControl.SelectedPage.Title) + "; order code fields " + string.Join(",", new[] { "cmbComMod", "cmbPosition1", "cmbPosition2", "cmbPosition3" }.Select(n => Find<ComboBox>(frame, n).Text)));
            }
            if (frame.wizardControl.FinishButton.Visible)
            {
                Console.WriteLine("Finish page: " + string.Join(" | ", frame.wizardControl.SelectedPage.Controls.OfType<TextBox>().Reverse().Select(t => t.Text.Trim().Replace("\r\n", "; "))));
                frame.wizardControl.FinishButton.PerformClick();
            }
            else frame.wizardControl.CancelButton.PerformClick();
        }

        /// <summary>A RIO600 IED in a project as the host's plant structure has it (project, substation, station unit, bay), the project's
        /// SCL version 2007B, the bay's data model BayObjBased.</summary>
        public static NavigatorStructureObject NewRioWizardIed(string orderCode, bool inApplication = false)
        {
            var kernel = new PCMKernel(Path.Combine(Path.GetTempPath(), "PCMData_" + Guid.NewGuid().ToString("N")));
            kernel.AddServiceTool("ConfigurationDataServer", new ConfigurationDataServer());
            var project = new NavigatorStructureObject(kernel, "Project", DataStructureObjectType.ParentProject);
            project.Dso.SetPropertyValue("SclVersion", "2007B");
            // The composition update names its files after the IED's Application object: one between project and substation.
            var system = new NavigatorStructureObject(kernel, "Substation1", DataStructureObjectType.System, inApplication ? new NavigatorStructureObject(kernel, "Application", DataStructureObjectType.Application, project) : project);
            var bay = new NavigatorStructureObject(kernel, "Bay", DataStructureObjectType.BAY, new NavigatorStructureObject(kernel, "Unit1", DataStructureObjectType.SubStationUnit, system));
            bay.Attributes["DataModelVersion"] = "BayObjBased";
            var ied = new NavigatorStructureObject(kernel, "RIO1", DataStructureObjectType.IED, bay);
            ied.Dso.SetPropertyValue("IEDType", "RIO600");
            ied.Dso.SetPropertyValue("SCLTechnicalKey", "RIO1");
            ied.Dso.SetPropertyValue("OrderCode", orderCode);
            ied.Dso.SetPropertyValue("RevisionRIO", "G");
            ied.HostIed(new DRAVEVIO.PCM.ObjectTypes.RIO.ObjectTypeRIO());
            return ied;
        }

        [Command("rio-apptype", "<order code> [slot=application type ...]   CustomizedOrderCodePages (xvfb-run -a): application type of each SCM slot, Next on the wizard")]
        static void RioApplicationType(string[] args)
        {
            var ied = NewRioIed("RIO1", Arg(args, 0, "order code"));
            ConPackUtilitiesRIO.OrderNumber = new OrderNumber();
            ConPackUtilitiesRIO.OrderNumber.Init_OrderCodeData(ied);
            var page = new ApplicationTypeSelectionPage(ied, new HelpProvider());
            using (var frame = new ConfigurationWizardFrame(page.wizardControl.WizardPages[0], new Crownwood.DotNetMagic.Controls.WizardPage()))
            {
                page.ParentWizard = frame;
                frame.Show();
                var grid = Find<DataGridView>(frame, "dataGridApplicationType");
                foreach (DataGridViewRow row in grid.Rows)
                    Console.WriteLine(string.Join(" | ", row.Cells.Cast<DataGridViewCell>().Select(c => c.FormattedValue)));
                Console.WriteLine("Next enabled: " + frame.wizardControl.NextButton.Enabled);
                foreach (string[] choice in args.Skip(1).Select(a => a.Split('=')))
                {
                    DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => (string)r.Cells[0].Value == choice[0]);
                    if (row == null) Console.WriteLine("slot " + choice[0] + " holds no SCM module");
                    else row.Cells["cmb"].Value = choice[1];
                }
                var types = (Dictionary<string, string>)ied.Dso.GetPropertyValue("ApplicationTypes", "TIGER_CONF");
                Console.WriteLine("ApplicationTypes: " + string.Join(", ", types.Select(t => t.Key + "=" + t.Value)) + "; Next enabled: " + frame.wizardControl.NextButton.Enabled);
            }
        }
    }
}
