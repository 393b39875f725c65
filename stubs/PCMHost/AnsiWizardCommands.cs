// PCMHost commands for the ANSI catalog-number wizards (ANSICatalogNumber).
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;

namespace PCMHost
{
    public static partial class Program
    {
        [Command("tiger-ansi-wizard", "<IED type> <choice per field and option, in order> ...   ANSI order-code pages offline (xvfb-run -a): Generate")]
        static void TigerAnsiWizard(string[] args)
        {
            var ied = NewAnsiIed(Arg(args, 0, "IED type"));
            ANSICatalogNumberWizardPageManager.ConnPackPath = Path.GetDirectoryName(typeof(ConPackUtilities).Assembly.Location);
            var manager = new ANSICatalogNumberWizardPageManager(ied, new HelpProvider(), new Label());
            using (var frame = new ConfigurationWizardFrame(manager.GetOrderCodeWizardPage(), manager.GetSetupCompletePage()))
            {
                manager.ParentWizardControl = frame;
                manager.SetOnlineMode(false);
                frame.Show();
                Control page = manager.GetOrderCodeWizardPage();
                for (int i = 1; i < args.Length; i++)
                {
                    ComboBox combo = AllControls(page).OfType<ComboBox>().ElementAt(i - 1);
                    combo.SelectedItem = combo.Items.Cast<object>().FirstOrDefault(o => o.ToString().Split(' ')[0] == args[i]);
                    for (int tick = 0; tick < 20; tick++, Thread.Sleep(20)) Application.DoEvents();   // the page takes typed text on a timer
                }
                foreach (ComboBox combo in AllControls(page).OfType<ComboBox>())
                    Console.WriteLine("  " + combo.Text + "   [" + string.Join(" | ", combo.Items.Cast<object>()) + "]");
                AnswerNotice();
                ((Button)page.Controls.Find("m_generateOrScanButton", true)[0]).PerformClick();
                Console.WriteLine("OrderCode = " + ied.Dso.GetPropertyValue("OrderCode") + ", ProductTypeCode = " + ied.Dso.GetPropertyValue("ProductTypeCode")
                    + ", object type OrderCode = " + ((ObjectTypeTiger)ied.PCMObjectType).OrderCode + ", OrderNumber = " + ConPackUtilities.OrderNumber?.Get());
                Console.WriteLine("device file: " + ConPackUtilities.GetDeviceFilePath(ied) + ", Next: " + frame.EnableNextButton);
                PrintTigerConfiguration(ied);
            }
        }

        [Command("tiger-generation", "<design file> [order code]   FunctionGenerationHelp's steps after the licence check (which refuses every code), from behind it: the design as its configuration result names it, the tools populated, the SLD read into the display, the configuration data stored")]
        static void TigerGeneration(string[] args)
        {
            var ied = TigerProject.NewIed(args.Length > 1 ? args[1] : "HBFAAAAANBE1BAN1XE");
            var cds = new ConfigurationDataServer { TypeDataFromObjectType = true };
            ied.Kernel.AddServiceTool("ConfigurationDataServer", cds);
            cds.GetIED(ied);
            // The order code model of the IED's product type (options, versions), as the wizard's order code page has it.
            ConPackUtilities.OrderNumber = new OrderNumber();
            ConPackUtilities.OrderNumber.Init_OrderCodeData(ied);
            string design = Path.GetFullPath(Arg(args, 0, "design file"));
            // As GetConfFileName after CreateComplete: the design is the IED's AD file, its tACT blocks the functions.
            var utils = new ConPackUtilities();
            ConPackUtilities.SetADFilePath(ied, design);
            var functions = utils.GetDeviceBlockNamesFromtACTPrivate(design);
            // As GenerateIedConfiguration and LoadGdeConfiguration.
            ConPackUtilities.DataTypeTemplates.Load(design, ied, true);
            bool result = utils.PopulateToolsWithPreConfiguration(ied, functions, "REF615R", design, "", new System.Collections.Generic.List<string>(), System.Threading.SynchronizationContext.Current, false);
            if (result && ConPackUtilities.IsNewTouchScreenLhmiSupported(ied))
                DRAVEVIO.PCM.ObjectTypes.FI.Tiger.GDEDispatcher.GDEv2.Utility.GDEV2Utility.LoadLHMIConfiguration(ied, false);
            else if (result)
                result = new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.GDEDispatcher.GDEDispatcher().ReadSldPreConfigurationIntoCDS(ied, false, new System.Collections.Generic.List<string>());
            Console.WriteLine("generated: " + (result && utils.StoreCDS(ied)));
            PrintTigerConfiguration(ied);
        }

        /// <summary>The IED's configuration data as generated: housing, hardware modules, function blocks with their
        /// connections, the display's symbols and how often the data was stored.</summary>
        static void PrintTigerConfiguration(NavigatorStructureObject ied)
        {
            var cds = (ConfigurationDataServer)ied.Kernel.GetServiceTool("ConfigurationDataServer");
            CdsIED model = cds.GetIED(ied);
            Console.WriteLine("housing " + model.Housing?.Name + ": " + string.Join(", ", model.Housing?.HardwareModules.Select(m => m.Name + " " + m.ModuleIdentifier + "@" + m.SlotIdentifier) ?? new string[0]));
            foreach (var fb in model.ApplicationList.SelectMany(a => a.TaskList).SelectMany(t => t.POUList).SelectMany(p => p.FunctionBlockList))
                Console.WriteLine("  " + fb.Name + " (" + fb.GetTypeDescriptor().Name + ", " + fb.POU.Task.CycleTimeMs + " ms, order " + fb.ExecutionOrder + ")"
                    + string.Concat(fb.GetSignals(DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.Direction.Input).SelectMany(s => s.GetSourceObjects().Select(o => " " + s.Name + " <- " + SourceName(o)))));
            Console.WriteLine("display: " + (model.LHMIDisplay == null ? "none" : model.LHMIDisplay.Pages.Length + " page(s)"));
            if (model.LHMIDisplay != null) PrintDisplay(model);
            Console.WriteLine("stored " + (cds.StoreCount.ContainsKey(ied.GuidValue) ? cds.StoreCount[ied.GuidValue] : 0) + " time(s)");
        }

        static string SourceName(DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IConnectableObject o)
        {
            var signal = o as DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.ISignal;
            var channel = o as DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IChannel;
            return signal != null ? signal.FBlock.Name + "." + signal.Name : channel != null ? channel.HWModule.Name + "." + channel.Name : o.ToString();
        }

        [Command("tiger-ansi-wizard-legacy", "<IED type> <catalog number>   older ANSI wizard (xvfb-run -a): number typed, the host's Next writes it")]
        static void TigerAnsiWizardLegacy(string[] args)
        {
            var ied = NewAnsiIed(Arg(args, 0, "IED type"));
            ANSICatalogNumberWizardPageManager.ConnPackPath = Path.GetDirectoryName(typeof(ConPackUtilities).Assembly.Location);
            var wizard = new ANSICatalogNumberWizard(ied, new HelpProvider(), new Label());
            using (var frame = new ConfigurationWizardFrame(wizard.wizardControl.WizardPages[0], new Crownwood.DotNetMagic.Controls.WizardPage(), new Crownwood.DotNetMagic.Controls.WizardPage()))
            {
                wizard.ParentWizardControl = frame;
                wizard.SetOnlineMode(false);
                frame.Show();
                Control page = frame.wizardControl.WizardPages[0];
                page.Controls.Find("m_orderCodeRichTextBox", true)[0].Text = Arg(args, 1, "catalog number");
                for (int tick = 0; tick < 20; tick++, Thread.Sleep(20)) Application.DoEvents();
                Console.WriteLine("basic unit: " + page.Controls.Find("m_basicUnitComboBox", true)[0].Text + ", plus code: " + page.Controls.Find("m_plusCodeTextBox", true)[0].Text);
                using (AnswerMessageBoxes(DialogResult.OK))   // the code's box when the generation fails
                {
                    frame.wizardControl.NextButton.PerformClick();   // the page is entered
                    frame.wizardControl.NextButton.PerformClick();   // and left: the configuration is written
                }
                Console.WriteLine("OrderCode = " + ied.Dso.GetPropertyValue("OrderCode") + ", ProductTypeCode = " + ied.Dso.GetPropertyValue("ProductTypeCode")
                    + ", Caption = " + ((ObjectTypeTiger)ied.PCMObjectType).Caption + ", device file: " + ConPackUtilities.GetDeviceFilePath(ied));
            }
        }

        /// <summary>The user's OK on the notice form once it shows its OK button (the form runs on a thread of its own).</summary>
        static void AnswerNotice()
        {
            new Thread(() =>
            {
                for (int i = 0; i < 600; i++, Thread.Sleep(100))
                {
                    NoticeForm notice = null;
                    try { notice = Application.OpenForms.OfType<NoticeForm>().FirstOrDefault(); } catch (InvalidOperationException) { }
                    Button ok = notice == null ? null : notice.Controls.OfType<Button>().FirstOrDefault(b => b.Visible);
                    if (ok == null) continue;
                    notice.Invoke((MethodInvoker)delegate { Console.WriteLine("notice: " + notice.Message); ok.PerformClick(); });
                    return;
                }
            }) { IsBackground = true }.Start();
        }

        static System.Collections.Generic.IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in AllControls(c)) yield return child;
            }
        }

        /// <summary>
        /// An IED of the given type in a project folder of imported IEDs, with IP and property specs the wizards write; the
        /// host opens its configuration data (the type data of the IED type) for the version of the IED type's revision.
        /// </summary>
        static NavigatorStructureObject NewAnsiIed(string iedType)
        {
            var kernel = new PCMKernel(Path.Combine(Path.GetTempPath(), "PCMData", Guid.NewGuid().ToString("N")));
            var folder = new NavigatorStructureObject(kernel, "Project1", DataStructureObjectType.FIConPackImportedCIDFolder);
            var ied = new NavigatorStructureObject(kernel, "IED1", DataStructureObjectType.IED, folder);
            ied.HostIed(new ObjectTypeTiger());
            ied.Dso.SetPropertyValue("IEDType", iedType);
            ied.Dso.SetPropertyValue("IP", "127.0.0.1");
            ied.Dso.SetPropertyValue("ConfigFileName", ConPackUtilities.TIGER_CONF, "AD_STD.XML");
            // The host's configuration data of the IED, typed by the IED type's own type data.
            var cds = new ConfigurationDataServer { TypeDataFromObjectType = true };
            kernel.AddServiceTool("ConfigurationDataServer", cds);
            cds.GetIED(ied);
            ConPackUtilities.OrderCodeVersion = IedTypeOrderCodeVersion(ied);
            cds.GetCDSTypeSystem(ied);
            return ied;
        }

        /// <summary>The order code version of the revision the host creates an IED of the type at (the type's default
        /// revision): before the catalog number exists, the version the host opens the IED's type data for.</summary>
        static string IedTypeOrderCodeVersion(NavigatorStructureObject ied)
        {
            var descriptor = ((IPropertyDescriptorBroker)ied.PCMObjectType).GetDescriptor();
            return descriptor.GetOrderCodeVersion(descriptor.GetDefaultRevision());
        }
    }
}
