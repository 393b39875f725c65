// PCMHost commands for the Tiger configuration wizard (ConfigurationWizardTiger) and the Tiger update tool (UpdateTool).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using DRAVEVIO.FI.ConfigurationWizardTiger.Retrofit;
using DRAVEVIO.FI.ConfigurationWizardTiger.WPF.ViewModel.License;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Model;
using DRAVEVIO.FI.Tiger.UpdateTool;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.Model;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;

namespace PCMHost
{
    public static partial class Program
    {
        [Command("tiger-update-nic", "<interface description>   NICView (xvfb-run -a): interfaces offered, the one chosen, its IPv4 address")]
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

        [Command("tiger-ordercode-rules", "<group>=<option> ...   RuleHandlerFactory/RuleHandler: rule groups of the package's REF615R_4.0.xml checked")]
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

        [Command("tiger-replacement-id", "<order code> <hardware type id>   PreConfigurationDispatcher_v2: id from the package's ACT/HWModuleTypes.xml")]
        static void TigerReplacementId(string[] args)
        {
            var ied = NewTigerIed(Arg(args, 0, "order code"), SclEdition.Scl61850Editions.Edition2);
            var dispatcher = new PreConfigurationDispatcher_v2(ied);
            Console.WriteLine(dispatcher.GetReplacementId(ied, new Guid(Arg(args, 1, "hardware type id")), args[0]));
        }

        [Command("tiger-license-rules", "<order code> <group>:<position>:<option>,... ... [<group>.<option>><group>.<option>=invalid|valid|hidden|visible ...]   LicenseViewModelHandler: options chosen by the order code, rules (of the first option, when the second is chosen) applied group by group")]
        static void TigerLicenseRules(string[] args)
        {
            TigerWizardLicense.Run(args);
        }
    }

    // The licence command's lambdas name package types; kept out of Program, whose closures load before the
    // package assembly can be resolved.
    static class TigerWizardLicense
    {
        public static void Run(string[] args)
        {
            var options = new Dictionary<string, LicenseOption>();
            var groups = args.Skip(1).Where(a => a.Count(c => c == ':') == 2).Select(a => a.Split(':')).Select(g => new LicenseGroup(g[0], int.Parse(g[1]),
                g[2].Split(',').Select(o => options[g[0] + "." + o] = new LicenseOption(o)).ToList())).ToList();
            foreach (var rule in args.Skip(1).Where(a => a.Contains(">")).Select(a => a.Split('>', '=', '.')))
            {
                var rules = rule[4] == "hidden" || rule[4] == "visible" ? options[rule[0] + "." + rule[1]].VisibilityOptions : options[rule[0] + "." + rule[1]].ValidityOptions;
                if (!rules.ContainsKey(rule[2])) rules[rule[2]] = new Dictionary<string, bool>();
                rules[rule[2]][rule[3]] = rule[4] == "valid" || rule[4] == "visible";
            }
            var model = new LicenseModel(groups);
            var viewModel = new LicenseViewModel(model);
            var handler = new LicenseViewModelHandler(viewModel);
            handler.UpdateSelection(model, args[0]);
            foreach (var group in viewModel.Get()) { handler.UpdateValidity(group); handler.UpdateVisibility(group); }
            foreach (var group in viewModel.Get())
                Console.WriteLine(group.LicenseGroup.Id + ": selected " + string.Join(",", group.GetSelectedOptions().Select(o => o.Id)) + (group.IsValid ? ", valid; " : ", invalid; ")
                    + string.Join(" ", group.Options.Select(o => o.Id + (o.IsValid ? "" : "(invalid)") + (o.IsVisible ? "" : "(hidden)"))));
        }
    }
}
