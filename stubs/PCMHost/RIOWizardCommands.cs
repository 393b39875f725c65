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
