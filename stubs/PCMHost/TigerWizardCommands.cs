// PCMHost commands for the Tiger configuration wizard (005) and the Tiger update tool (014).
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using DRAVEVIO.FI.ConfigurationWizardTiger.Retrofit;
using DRAVEVIO.FI.Tiger.UpdateTool;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.Model;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;

namespace PCMHost
{
    public static partial class Program
    {
        [Command("tiger-update-nic", "<interface description>   014 NICView (xvfb-run -a): interfaces offered, the one chosen, its IPv4 address")]
        static void TigerUpdateNic(string[] args)
        {
            string wanted = Arg(args, 0, "interface description");
            using (var view = new NICView())
            {
                view.Shown += (s, e) =>
                {
                    var combo = (ComboBox)view.Controls.Find("comboBoxNIC", true)[0];
                    var offered = combo.Items.Cast<NetworkInterface>().ToList();
                    Console.WriteLine(view.Text + ": " + string.Join(", ", offered.Select(n => n.Description)));
                    combo.SelectedItem = offered.FirstOrDefault(n => n.Description == wanted);
                    ((Button)view.Controls.Find("buttonOK", true)[0]).PerformClick();
                };
                view.ShowDialog();
                Console.WriteLine("IPv4Address: " + (view.IPv4Address ?? "(none)"));
            }
        }

        [Command("tiger-ordercode-rules", "<group>=<option> ...   005 RuleHandlerFactory/RuleHandler: rule groups of the package's REF615R_4.0.xml checked")]
        static void TigerOrderCodeRules(string[] args)
        {
            var selected = args.Select(a => a.Split('=')).ToDictionary(a => a[0], a => a[1]);
            foreach (RuleHandler handler in RuleHandlerFactory.FetchRuleHandlers(NewTigerIed("", SclEdition.Scl61850Editions.Edition2)))
            {
                string[] invalid;
                string groups = string.Join("+", handler.GroupIds);
                if (!handler.GroupIds.All(selected.ContainsKey)) Console.WriteLine(groups + ": not all selected");
                else Console.WriteLine(groups + ": " + (handler.Check(selected, out invalid) ? "valid" : "invalid (" + string.Join(",", invalid) + ")"));
            }
        }

        [Command("tiger-replacement-id", "<order code> <hardware type id>   005 PreConfigurationDispatcher_v2: id from the package's ACT/HWModuleTypes.xml")]
        static void TigerReplacementId(string[] args)
        {
            var ied = NewTigerIed(Arg(args, 0, "order code"), SclEdition.Scl61850Editions.Edition2);
            var dispatcher = new PreConfigurationDispatcher_v2(ied);
            Console.WriteLine(dispatcher.GetReplacementId(ied, new Guid(Arg(args, 1, "hardware type id")), args[0]));
        }
    }
}
