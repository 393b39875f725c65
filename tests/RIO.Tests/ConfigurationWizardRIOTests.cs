using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.RIO.CustomizedOrderCodePages;
using Xunit;

namespace RIO.Tests
{
    /// <summary>The RIO configuration wizard (030) and its application-type page (032), in the host's wizard frame.</summary>
    public class ConfigurationWizardRIOTests
    {
        readonly string temp = Path.Combine(Path.GetTempPath(), "RIOWizard_" + Guid.NewGuid().ToString("N"));

        NavigatorStructureObject NewIed(string orderCode)
        {
            var kernel = new PCMKernel(Path.Combine(temp, "PCMData"));
            kernel.AddServiceTool("ConfigurationDataServer", new ConfigurationDataServer());
            var project = new NavigatorStructureObject(kernel, "Substation1", DataStructureObjectType.ParentProject);
            var ied = new NavigatorStructureObject(kernel, "RIO1", DataStructureObjectType.IED, new NavigatorStructureObject(kernel, "Bay", DataStructureObjectType.Bay, project));
            ied.Dso.SetPropertyValue("IEDType", "RIO600");
            ied.Dso.SetPropertyValue("SCLTechnicalKey", "RIO1");
            ied.Dso.SetPropertyValue("OrderCode", orderCode);
            RIOObjectType.AssignPackageType(ied);
            return ied;
        }

        [Fact]
        public void ApplicationTypePageOffersTheScmSlotsAndEnablesNextOnceEachHasAType()
        {
            var ied = NewIed("---AA-LAGGA-CA-GA-BA-BA-BA-BA-BA-BA-BA-");
            ConPackUtilitiesRIO.OrderNumber = new OrderNumber();
            ConPackUtilitiesRIO.OrderNumber.Init_OrderCodeData(ied);
            var page = new ApplicationTypeSelectionPage(ied, new HelpProvider());
            using (var frame = new ConfigurationWizardFrame(page.wizardControl.WizardPages[0], new Crownwood.DotNetMagic.Controls.WizardPage()))
            {
                page.ParentWizard = frame;
                frame.Show();
                var grid = (DataGridView)frame.Controls.Find("dataGridApplicationType", true).Single();
                Assert.Equal(new[] { "1", "3" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value));
                grid.Rows[0].Cells["cmb"].Value = "2";
                Assert.False(frame.wizardControl.NextButton.Enabled);
                grid.Rows[1].Cells["cmb"].Value = "1";
                Assert.True(frame.wizardControl.NextButton.Enabled);
                var types = (Dictionary<string, string>)ied.Dso.GetPropertyValue("ApplicationTypes", "TIGER_CONF");
                Assert.Equal("Position1=2,Position3=1", string.Join(",", types.Select(t => t.Key + "=" + t.Value)));
            }
        }

        [Fact]
        public void WizardRunByTheHostOfflineTakesTheOrderCodeAndApplicationTypesToTheEditionPage()
        {
            System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var ied = NewIed("---AA-LAGGA-CA-GA-BA-BA-BA-BA-BA-BA-BA-");
            ((NavigatorStructureObject)ied.GetParent().GetParent()).Dso.SetPropertyValue("SclVersion", "2007B");
            ied.Kernel.AddToolDescriptorInstance("UMS", new UserManagement { Culture = System.Globalization.CultureInfo.GetCultureInfo("en-US") });
            ied.Kernel.AddToolDescriptorInstance("Localizer", new Localizer { Culture = System.Globalization.CultureInfo.GetCultureInfo("en-US") });
            var wizard = new DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard.ConfigurationWizardRIO();
            using (var frame = new DRAVEVIO.PCM.PCMConfigurationWizard.PCMConfigurationWizard(wizard, ied))
            {
                frame.Show();
                ((RadioButton)frame.Controls.Find("OfflineRadioButton", true).Single()).Checked = true;
                frame.wizardControl.NextButton.PerformClick();
                frame.wizardControl.NextButton.PerformClick();
                Assert.Equal(2, frame.wizardControl.SelectedIndex);
                foreach (DataGridViewRow row in ((DataGridView)frame.Controls.Find("dataGridApplicationType", true).Single()).Rows) row.Cells["cmb"].Value = "2";
                frame.wizardControl.NextButton.PerformClick();
                Assert.Equal(3, frame.wizardControl.SelectedIndex);
                Assert.Equal("1.8", ied.Dso.GetPropertyValue("IEDVersion"));
            }
        }
    }
}
