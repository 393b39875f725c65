// PCMHost commands for the Tiger configuration wizard (005) and the Tiger update tool (014).
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using DRAVEVIO.FI.Tiger.UpdateTool;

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
    }
}
