/*
 * Tests the network interface chooser dialog, the order-code rule handlers from the package,
 * replacement ids from pre-configuration, and how license options in one group change the
 * visibility and validity of options in another group. The xUnit collection attribute keeps these
 * tests from running in parallel with other tests in the same collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;
using DRAVEVIO.FI.ConfigurationWizardTiger.Retrofit;
using DRAVEVIO.FI.ConfigurationWizardTiger.WPF.ViewModel.License;
using DRAVEVIO.FI.Tiger.UpdateTool;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Model;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.Model;
using PCMHost;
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
                // The handler runs once the dialog is shown. It picks the first offered interface
                // and clicks OK, which ends the modal ShowDialog call.
                view.Shown += (s, e) =>
                {
                    var combo = (ComboBox)view.Controls.Find("comboBoxNIC", true)[0];
                    var offered = combo.Items.Cast<NetworkInterface>().ToList();
                    Assert.DoesNotContain(offered, n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback);
                    // FirstOrDefault gives null when nothing is offered, and then the expected
                    // address is null as well.
                    chosen = offered.FirstOrDefault();
                    combo.SelectedItem = chosen;
                    ((Button)view.Controls.Find("buttonOK", true)[0]).PerformClick();
                };
                view.ShowDialog();
                // The expected value is the last IPv4 unicast address of the chosen interface.
                var expected = chosen?.GetIPProperties().UnicastAddresses.Select(a => a.Address)
                    .Where(a => a.AddressFamily == AddressFamily.InterNetwork).Select(a => a.ToString()).LastOrDefault();
                Assert.Equal(expected, view.IPv4Address);
            }
        }

        [Fact]
        public void OrderCodeRulesOfThePackageMatchExactlyOrByMask()
        {
            var handlers = RuleHandlerFactory.FetchRuleHandlers(TigerProject.NewIed("HBFAAAAANBE1BAN1XG")).Cast<RuleHandler>().ToList();
            // The package yields four rule handlers, and the first one is checked.
            Assert.Equal(4, handlers.Count);
            var selected = new Dictionary<string, string> { { "FunctionalApps", "B" }, { "Aios", "A" }, { "Bios", "AB" }, { "FrontPanels", "1" }, { "Options_2", "" } };
            string[] invalid;
            Assert.True(handlers[0].Check(selected, out invalid));   // B##AB# with one '#' empty
            selected["Options_2"] = "NN";
            Assert.False(handlers[0].Check(selected, out invalid));
            // When the check fails, all five selection keys are reported, in this order.
            Assert.Equal(new[] { "FunctionalApps", "Aios", "Bios", "FrontPanels", "Options_2" }, invalid);
        }

        [Fact]
        public void ReplacementIdComesFromTheNewestDefinitionUpToTheIedAndConnPack61()
        {
            var ied = TigerProject.NewIed("HBFAAAAANBE1BAN1XG");
            var id = new Guid("3f2504e0-4f89-11d3-9a0c-0305e82c3301");
            var dispatcher = new PreConfigurationDispatcher_v2(ied);
            // The matching order code maps the id to a different replacement id.
            Assert.Equal(new Guid("9a1b2c3d-0000-4000-8000-000000000060"), dispatcher.GetReplacementId(ied, id, "HBFAAAAANBE1BAN1XG"));
            // A different order code returns the given id unchanged.
            Assert.Equal(id, dispatcher.GetReplacementId(ied, id, "HBFAAAAANBE1BAN1XA"));
        }

        [Fact]
        public void LicenseRulesOfTheChosenOptionMarkAndHideOptionsOfOtherGroups()
        {
            var appB = new LicenseOption("B");
            // Choosing App.B marks Io.A invalid.
            appB.ValidityOptions["Io"] = new Dictionary<string, bool> { { "A", false } };
            var ioB = new LicenseOption("B");
            // Choosing App.B hides Io.B.
            ioB.VisibilityOptions["App"] = new Dictionary<string, bool> { { "B", false } };
            var model = new LicenseModel(new[] { new LicenseGroup("App", 0, new[] { new LicenseOption("A"), appB }), new LicenseGroup("Io", 1, new[] { new LicenseOption("A"), ioB }) });
            var viewModel = new LicenseViewModel(model);
            var handler = new LicenseViewModelHandler(viewModel);
            // "BB" selects option B in each group, in group order 0 then 1.
            handler.UpdateSelection(model, "BB");
            // First and Last are the App and Io groups.
            var app = viewModel.Get().First();
            var io = viewModel.Get().Last();
            Assert.Equal("B", io.GetSelectedOptions().Single().Id);
            handler.UpdateVisibility(app);   // Io.B hidden once App.B is chosen: the first visible option takes its place
            Assert.False(io.Options[1].IsVisible);
            Assert.Equal("A", io.GetSelectedOptions().Single().Id);
            handler.UpdateValidity(app);     // App.B makes Io.A invalid
            Assert.False(io.Options[0].IsValid);
            Assert.False(io.IsValid);
        }
    }
}
