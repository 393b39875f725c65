// PCMHost command for the older Tiger configuration wizard (ConfigurationWizardTiger), run as the host runs it:
// its pages in the host's wizard frame, which raises their Enter and its Back/Next/Finish.
using System;
using System.IO;
using DRAVEVIO.PCM.Data.EnumTypes;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;

namespace PCMHost
{
    public static partial class Program
    {
        [Command("tiger-wizard-classic", "<IED type> <choice per field and option, in order> ...   ConfigurationWizardTiger (xvfb-run -a): the older Tiger configuration wizard offline, Next through its pages")]
        static void TigerWizardClassic(string[] args)
        {
            System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            // The IED in a folder of imported IEDs of a substation unit of a project whose SCL edition is 2 (SclVersion 2007B).
            string iedType = Arg(args, 0, "IED type");
            var kernel = new PCMKernel(Path.Combine(Path.GetTempPath(), "PCMData", Guid.NewGuid().ToString("N")));
            var project = new NavigatorStructureObject(kernel, "Project1", DataStructureObjectType.Project);
            project.Dso.SetPropertyValue("SclVersion", "2007B");
            var station = new NavigatorStructureObject(kernel, "Station1", DataStructureObjectType.SubStationUnit, project);
            var ied = new NavigatorStructureObject(kernel, "IED1", DataStructureObjectType.IED, new NavigatorStructureObject(kernel, "Imported", DataStructureObjectType.FIConPackImportedCIDFolder, station));
            ied.HostIed(new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ObjectTypeTiger());
            ied.Dso.SetPropertyValue("IEDType", iedType);
            ied.Dso.SetPropertyValue("IP", "127.0.0.1");
            ied.Dso.SetPropertyValue("ConfigFileName", ConPackUtilities.TIGER_CONF, "AD_STD.XML");
            ied.Kernel.AddServiceTool("UMS", ied.Kernel.GetToolDescriptorInstance("UMS"));
            // The host's configuration data of the IED, typed by the IED type's own type data.
            // The host opens it (its type data) before the pages, for the version of the IED type's revision.
            var cds = new ConfigurationDataServer { TypeDataFromObjectType = true };
            kernel.AddServiceTool("ConfigurationDataServer", cds);
            cds.GetIED(ied);
            ConPackUtilities.OrderCodeVersion = IedTypeOrderCodeVersion(ied);
            cds.GetCDSTypeSystem(ied);
            var wizard = new DRAVEVIO.FI.ConfigurationWizardTiger.ConfigurationWizardTiger();
            using (var frame = new DRAVEVIO.PCM.PCMConfigurationWizard.PCMConfigurationWizard(wizard, ied))
            {
                frame.Show();
                Console.WriteLine(string.Join(" | ", frame.wizardControl.WizardPages.Cast<Crownwood.DotNetMagic.Controls.WizardPage>().Select(p => p.CaptionTitle ?? p.Title)));
                int logged = 0;
                for (int page = -1; page != frame.wizardControl.SelectedIndex; )
                {
                    page = frame.wizardControl.SelectedIndex;
                    Button generate = (Button)frame.wizardControl.SelectedPage.Controls.Find("m_generateOrScanButton", true).FirstOrDefault();
                    if (generate != null)
                    {
                        // The ANSI catalog number page: one choice per combo, then its Generate (notice answered OK).
                        var combos = AllControls(frame.wizardControl.SelectedPage).OfType<ComboBox>().ToList();
                        for (int i = 1; i < args.Length && i <= combos.Count; i++)
                        {
                            combos = AllControls(frame.wizardControl.SelectedPage).OfType<ComboBox>().ToList();   // a relay choice makes its own option combos
                            combos[i - 1].SelectedItem = combos[i - 1].Items.Cast<object>().FirstOrDefault(o => o.ToString().Split(' ')[0] == args[i]);
                            for (int tick = 0; tick < 20; tick++, System.Threading.Thread.Sleep(20)) Application.DoEvents();
                        }
                        AnswerNotice();
                        generate.PerformClick();
                        Console.WriteLine("Generate: OrderCode " + ied.Dso.GetPropertyValue("OrderCode") + ", Next " + frame.wizardControl.NextButton.Enabled);
                    }
                    if (!frame.wizardControl.NextButton.Enabled) break;
                    logged = DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage.Log.Count;
                    frame.wizardControl.NextButton.PerformClick();
                    Console.WriteLine("Next: page " + frame.wizardControl.SelectedIndex + " " + (frame.wizardControl.SelectedPage.CaptionTitle ?? frame.wizardControl.SelectedPage.Title));
                }
                // What the code reported on the last Next (where the run stopped).
                foreach (var message in DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage.Log.Skip(logged))
                    Console.WriteLine("  " + message);
                Console.WriteLine("IED: OrderCode " + ied.Dso.GetPropertyValue("OrderCode") + ", OrderNumber " + ConPackUtilities.OrderNumber?.Get() + ", device file: " + ConPackUtilities.GetDeviceFilePath(ied));
                PrintTigerConfiguration(ied);
            }
        }
    }
}
