using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;
using DRAVEVIO.FI.Tiger.UpdateTool;
using Xunit;

namespace Tiger.Tests
{
    [Collection("TigerWizard")]
    public class TigerWizardTests
    {
        [Fact]
        public void NicViewOffersNoLoopbackAndGivesTheChosenInterfacesIPv4Address()
        {
            using (var view = new NICView())
            {
                NetworkInterface chosen = null;
                view.Shown += (s, e) =>
                {
                    var combo = (ComboBox)view.Controls.Find("comboBoxNIC", true)[0];
                    var offered = combo.Items.Cast<NetworkInterface>().ToList();
                    Assert.DoesNotContain(offered, n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback);
                    chosen = offered.FirstOrDefault();
                    combo.SelectedItem = chosen;
                    ((Button)view.Controls.Find("buttonOK", true)[0]).PerformClick();
                };
                view.ShowDialog();
                var expected = chosen?.GetIPProperties().UnicastAddresses.Select(a => a.Address)
                    .Where(a => a.AddressFamily == AddressFamily.InterNetwork).Select(a => a.ToString()).LastOrDefault();
                Assert.Equal(expected, view.IPv4Address);
            }
        }
    }
}
