/*
 * Tests the order code and configuration selection pages alone or inside a
 * ConfigurationWizardFrame, on an IED built by NewIed. That IED's kernel has a chosen product
 * identity code, REF615 registered as its object type descriptor and an en-US user management
 * tool. The last test reads the order code through the communication dispatcher from a simulated
 * device and checks that the online state follows the device status.
 */
using System.Globalization;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using DRAVEVIO.FI.CustomizedOrderCodePages;
using DRAVEVIO.FI.REx611OrderCodePage;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Device;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Connectivity;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using Xunit;

namespace Tiger.Tests
{
    [Collection("OrderCode")]
    public class OrderCodePageTests
    {
        /// <summary>
        /// The product identity code defaults to "PCM600". The COM600 test passes another code to
        /// restrict the configuration choices.
        /// </summary>
        internal static NavigatorStructureObject NewIed(string productIdentityCode = "PCM600")
        {
            var kernel = new PCMKernel(System.IO.Path.GetTempPath()) { ProductIdentityCode = productIdentityCode };
            var bay = new NavigatorStructureObject(kernel, "Bay", DataStructureObjectType.Bay);
            var ied = new NavigatorStructureObject(kernel, "IED1", DataStructureObjectType.IED, bay);
            ied.AssignObjectType(new ObjectTypeTiger());
            ied.Dso.SetPropertyValue("IEDType", "REF615");
            kernel.AddObjectTypeDescriptorInstance("REF615", ied.PCMObjectType);
            kernel.AddToolDescriptorInstance("UMS", new UserManagement { Culture = CultureInfo.GetCultureInfo("en-US") });
            return ied;
        }

        [Fact]
        public void REx615PageForwardsDigitChoiceAndGenerate()
        {
            using (var page = new REx615OrderCodePage(NewIed(), new HelpProvider()))
            {
                string chosen = null;
                bool generate = false;
                // The page forwards its mounting combo's change and its generate click as its own
                // events, which these handlers record.
                page.comboMounting_SelectedIndexChanged += (s, e) => chosen = ((ComboBox)s).Text;
                page.GenerateOrderCodeForREx615 += (s, e) => generate = true;
                // The items are added before the selection, so index 1 is "B", and the change
                // handler reports that text.
                page.cmbMounting.Items.AddRange(new object[] { "A", "B" });
                page.cmbMounting.SelectedIndex = 1;
                page.Show();
                page.btnOrderCodeGenerate.PerformClick();
                Assert.Equal("B", chosen);
                Assert.True(generate);
            }
        }

        [Fact]
        public void ConfigurationSelectionWritesConfType()
        {
            var ied = NewIed();
            var page = new ConfigurationSelectionPage(ied, new HelpProvider());
            using (var frame = new ConfigurationWizardFrame(page.wizardPageConfigurationSelection, new WizardPage()))
            {
                page.ParentWizard = frame;
                frame.Show();
                // Showing the frame writes Factory as the default ConfType. Each radio button then
                // writes its own value as soon as it is checked.
                Assert.Equal("Factory", ied.Dso.GetPropertyValue("ConfType", "TIGER_CONFEX"));
                page.rdbEmptyConfig.Checked = true;
                Assert.Equal("Empty", ied.Dso.GetPropertyValue("ConfType", "TIGER_CONFEX"));
                page.rdbExampleConfig.Checked = true;
                Assert.Equal("Example", ied.Dso.GetPropertyValue("ConfType", "TIGER_CONFEX"));
                // No existing file chosen yet: the host wizard may not go on.
                Assert.False(frame.wizardControl.NextButton.Enabled);
            }
        }

        [Fact]
        public void ConfigurationSelectionKeepsChosenTypeWhenThePageIsEnteredAgain()
        {
            var ied = NewIed();
            var page = new ConfigurationSelectionPage(ied, new HelpProvider());
            using (var frame = new ConfigurationWizardFrame(page.wizardPageConfigurationSelection, new WizardPage()))
            {
                page.ParentWizard = frame;
                frame.Show();
                page.rdbEmptyConfig.Checked = true;
                // Going forward and back re-enters the page. The Empty choice and its stored
                // ConfType must survive that.
                frame.wizardControl.NextButton.PerformClick();
                frame.wizardControl.BackButton.PerformClick();
                Assert.True(page.rdbEmptyConfig.Checked);
                Assert.Equal("Empty", ied.Dso.GetPropertyValue("ConfType", "TIGER_CONFEX"));
            }
        }

        [Fact]
        public void Com600OffersFactoryConfigurationOnly()
        {
            // For the "COM600 SP" product identity, the empty and example choices are disabled.
            var page = new ConfigurationSelectionPage(NewIed("COM600 SP"), new HelpProvider());
            using (var frame = new ConfigurationWizardFrame(page.wizardPageConfigurationSelection))
            {
                page.ParentWizard = frame;
                frame.Show();
                Assert.False(page.rdbEmptyConfig.Enabled);
                Assert.False(page.rdbExampleConfig.Enabled);
            }
        }

        [Fact]
        public void REx611PageFillsDigitsFromProductXml()
        {
            using (var page = new REx611OrderCodePage(NewIed(), new HelpProvider()))
            {
                // The product and case lists come from the product XML: one product and two cases.
                Assert.Equal(new object[] { "HBF" }, new System.Collections.ArrayList(page.comboBoxProduct.Items).ToArray());
                Assert.Equal(new object[] { "A", "B" }, new System.Collections.ArrayList(page.comboBoxCase.Items).ToArray());
                // Typing a case letter selects the matching item and shows its description.
                page.txtMounting.Text = "B";
                Assert.Equal("Withdrawable unit", page.labelCaseDescription.Text);
                Assert.Equal(1, page.comboBoxCase.SelectedIndex);
            }
        }

        [Fact]
        public void CommunicationDispatcherReadsOrderCodeOnlyFromAnsweringIed()
        {
            var ied = NewIed();
            ied.Dso.SetPropertyValue("IP", "127.0.0.1");
            var device = IedDevice.Attach(ied);
            // The simulated device answers the order code read with this value.
            device["LD0.LPHD1.PhyNam.eOrdNum"] = "HBFAAE1E";
            using (var dispatcher = ied.GetCommunicationDispatcher())
            {
                Assert.True(dispatcher.ICMPClient.IsOnline());
                // The parameter session is disposed after the read. The dispatcher itself is
                // disposed by the outer using.
                using (dispatcher.ParameterClient.StartNewSession(""))
                    Assert.Equal("HBFAAE1E", dispatcher.ParameterClient.ReadParameters(ied, new System.Collections.Generic.List<string> { "LD0.LPHD1.PhyNam.eOrdNum" })[0].Value);
                // Once the device goes offline, the ICMP check reports the IED as not online.
                device.Status = DRAVEVIO.PCM.PCMInterfaces.Communication.IEDStatus.Offline;
                Assert.False(dispatcher.ICMPClient.IsOnline());
            }
        }
    }
}
