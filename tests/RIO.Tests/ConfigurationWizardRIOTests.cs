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
            var system = new NavigatorStructureObject(kernel, "Substation1", DataStructureObjectType.System, project);
            var ied = new NavigatorStructureObject(kernel, "RIO1", DataStructureObjectType.IED, new NavigatorStructureObject(kernel, "Bay", DataStructureObjectType.BAY, system));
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
        public void WizardOfANewIedOfflineGeneratesTheModulesAndFunctionsOfTheOrderCodeAndApplicationTypes()
        {
            System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var ied = NewIed("---AA-LAGGA-CA-GA-BA-BA-BA-BA-BA-BA-BA-");
            ((NavigatorStructureObject)ied.GetParent().GetParent().GetParent()).Dso.SetPropertyValue("SclVersion", "2007B");
            ((NavigatorStructureObject)ied.GetParent()).Attributes["DataModelVersion"] = "BayObjBased";
            ied.Dso.SetPropertyValue("RevisionRIO", "G");
            ied.Dso.SetPropertyValue("ConPackRevision", "1.8");
            ied.Kernel.AddToolDescriptorInstance("UMS", new UserManagement { Culture = System.Globalization.CultureInfo.GetCultureInfo("en-US") });
            ied.Kernel.AddToolDescriptorInstance("Localizer", new Localizer { Culture = System.Globalization.CultureInfo.GetCultureInfo("en-US") });
            var cds = (ConfigurationDataServer)ied.Kernel.GetServiceTool("ConfigurationDataServer");
            CdsIED model = cds.GetIED(ied);
            cds.TypeSystem.AddHousingType(new CdsType("RIO600", "RIO600"));
            foreach (string ln in new[] { "LD0.SCMC1", "LD0.SCMC2", "LD0.SCMCV1", "LD0.SCMCV2", "LD0.RTD1", "LD0.DIM1", "LD0.DIM2", "LD0.DIM3", "LD0.DIM4", "LD0.DIM5", "LD0.DIM6", "LD0.DIM7" })
            {
                cds.TypeSystem.AddHardwareModuleType(new CdsType(ln, ln) { VariantName = ln.Substring(4, ln.Length - 5) });
                var function = new CdsType(ln, ln, false, DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LogicType.none);
                var rule = new CdsCreationRule(10, true);
                rule.Instances.Add(new DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.PIDFnInstance(1, false));
                function.CreationRules.Add(rule);
                cds.TypeSystem.AddFunctionType(function);
            }
            int finishPage = -1;
            var hooks = (DRAVEVIO.PCM.PCMInterfaces.IPCMStructureHooks)ied.PCMObjectType;
            using (ObjectTypeRIOTests.WhenShown<DRAVEVIO.PCM.PCMConfigurationWizard.PCMConfigurationWizard>(frame =>
            {
                ((RadioButton)frame.Controls.Find("OfflineRadioButton", true).Single()).Checked = true;
                frame.wizardControl.NextButton.PerformClick();
                frame.wizardControl.NextButton.PerformClick();
                foreach (DataGridViewRow row in ((DataGridView)frame.Controls.Find("dataGridApplicationType", true).Single()).Rows) row.Cells["cmb"].Value = "2";
                frame.wizardControl.NextButton.PerformClick();
                frame.wizardControl.NextButton.PerformClick();
                finishPage = frame.wizardControl.SelectedIndex;
                frame.wizardControl.FinishButton.PerformClick();
            }))
            {
                hooks.ObjectCreate(ied.GetParent(), ied, DRAVEVIO.PCM.PCMInterfaces.HookPhase.PRE);
                hooks.ObjectCreate(ied.GetParent(), ied, DRAVEVIO.PCM.PCMInterfaces.HookPhase.POST);
                for (DateTime until = DateTime.Now.AddSeconds(60); DateTime.Now < until && !(finishPage >= 0 && !Application.OpenForms.OfType<DRAVEVIO.PCM.PCMConfigurationWizard.PCMConfigurationWizard>().Any()); System.Threading.Thread.Sleep(20))
                    Application.DoEvents();
            }
            Assert.Equal(4, finishPage);
            Assert.Equal("1.8", ied.Dso.GetPropertyValue("IEDVersion"));
            Assert.Equal("SCMC@1 RTD@2 SCMC@3 DIM@4 DIM@5 DIM@6 DIM@7 DIM@8 DIM@9 DIM@10", string.Join(" ", model.Housing.HardwareModules.OrderBy(m => m.SlotIdentifier).Select(m => m.Name + "@" + m.SlotIdentifier)));
            Assert.Equal(10, model.ApplicationList.SelectMany(a => model.GetFunctions(a)).Count());
        }
    }
}
