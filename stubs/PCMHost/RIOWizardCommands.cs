// PCMHost commands for the RIO configuration wizard (030) and its application-type page (032), run as the host runs
// them: the pages sit in the host's wizard frame, which raises their Enter and its Back/Next/Finish.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.RIO.CustomizedOrderCodePages;

namespace PCMHost
{
    public static partial class Program
    {
        [Command("rio-wizard", "<order code> [online|offline] [application type]   030 (xvfb-run -a): the RIO configuration wizard as the host runs it, Next through its pages")]
        static void RioWizard(string[] args)
        {
            // The host runs its wizards on its UI thread, inside its message loop.
            System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var ied = NewRioTypedIed(Arg(args, 0, "order code"));
            ((NavigatorStructureObject)ied.GetParent()).Attributes["DataModelVersion"] = "BayObjBased";
            ((NavigatorStructureObject)ied.GetParent().GetParent()).Dso.SetPropertyValue("SclVersion", "2007B");
            // The host's frame for the IED: its object type (ObjectTypeRIO) hands out the wizard.
            using (var frame = new DRAVEVIO.PCM.PCMConfigurationWizard.PCMConfigurationWizard(ied))
            {
                frame.Show();
                Console.WriteLine(string.Join(" | ", frame.wizardControl.WizardPages.Select(p => p.CaptionTitle ?? p.Title)));
                Find<RadioButton>(frame, args.Length > 1 && args[1] == "online" ? "OnlineRadioButton" : "OfflineRadioButton").Checked = true;
                for (int page = -1; page != frame.wizardControl.SelectedIndex; )
                {
                    page = frame.wizardControl.SelectedIndex;
                    foreach (DataGridViewRow row in Find<DataGridView>(frame, "dataGridApplicationType").Rows) row.Cells["cmb"].Value = args.Length > 2 ? args[2] : "1";
                    if (!frame.wizardControl.NextButton.Enabled) break;
                    frame.wizardControl.NextButton.PerformClick();
                    Console.WriteLine("Next: page " + frame.wizardControl.SelectedIndex + " " + (frame.wizardControl.SelectedPage.CaptionTitle ?? frame.wizardControl.SelectedPage.Title) + "; order code fields " + string.Join(",", new[] { "cmbComMod", "cmbPosition1", "cmbPosition2", "cmbPosition3" }.Select(n => Find<ComboBox>(frame, n).Text)));
                }
                var types = ied.Dso.HasProperty("ApplicationTypes", "TIGER_CONF") ? (Dictionary<string, string>)ied.Dso.GetPropertyValue("ApplicationTypes", "TIGER_CONF") : new Dictionary<string, string>();
                Console.WriteLine("IED: OrderCode " + ied.Dso.GetPropertyValue("OrderCode") + ", IEDVersion " + (ied.Dso.HasProperty("IEDVersion") ? ied.Dso.GetPropertyValue("IEDVersion") : "-") + ", ApplicationTypes " + string.Join(",", types.Select(t => t.Key + "=" + t.Value)));
            }
        }

        [Command("rio-apptype", "<order code> [slot=application type ...]   032 (xvfb-run -a): application type of each SCM slot, Next on the wizard")]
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
