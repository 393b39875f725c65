/*
 * Drives the RIO configuration wizard through its real forms: IEDs are built under project,
 * optional Application, system, unit and Bay nodes with a ConfigurationDataServer, and
 * RunWizardOfNewIed registers module and function types in it before firing the IED's ObjectCreate
 * hooks, which open the wizard. FinishWizard registers a handler through
 * ObjectTypeRIOTests.WhenShown that clicks through the pages when the wizard form appears, then
 * pumps Windows messages until the handler has run and the form is gone. Online runs need
 * AttachDevice first, which marks the IED ready and serves HWCompos.xml from a local FTP server at
 * the IED's IP. Assertions read the CdsIED model fetched before the wizard ran.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Communication.ICommunicationManager;
using DRAVEVIO.PCM.Device;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.RIO.CustomizedOrderCodePages;
using Xunit;

namespace RIO.Tests
{
    /// <summary>The RIO configuration wizard (ConfigurationWizardRIO) and its application-type page (CustomizedOrderCodePages), in the host's wizard frame.</summary>
    public class ConfigurationWizardRIOTests
    {
        readonly string temp = Path.Combine(Path.GetTempPath(), "RIOWizard_" + Guid.NewGuid().ToString("N"));

        NavigatorStructureObject NewIed(string orderCode, bool inApplication = false)
        {
            // Each IED gets its own kernel under the test's temp folder, with a
            // ConfigurationDataServer that the wizard and RunWizardOfNewIed both use.
            var kernel = new PCMKernel(Path.Combine(temp, "PCMData"));
            kernel.AddServiceTool("ConfigurationDataServer", new ConfigurationDataServer());
            var project = new NavigatorStructureObject(kernel, "Substation1", DataStructureObjectType.ParentProject);
            // With inApplication the system sits under an Application node rather than directly
            // under the project, adding one level of nesting.
            var unit = new NavigatorStructureObject(kernel, "Unit1", DataStructureObjectType.SubStationUnit, new NavigatorStructureObject(kernel, "Substation1", DataStructureObjectType.System, inApplication ? new NavigatorStructureObject(kernel, "Application", DataStructureObjectType.Application, project) : project));
            var ied = new NavigatorStructureObject(kernel, "RIO1", DataStructureObjectType.IED, new NavigatorStructureObject(kernel, "Bay", DataStructureObjectType.BAY, unit));
            ied.Dso.SetPropertyValue("IEDType", "RIO600");
            ied.Dso.SetPropertyValue("SCLTechnicalKey", "RIO1");
            ied.Dso.SetPropertyValue("OrderCode", orderCode);
            ied.AssignObjectType(new DRAVEVIO.PCM.ObjectTypes.RIO.ObjectTypeRIO());
            return ied;
        }

        [Fact]
        public void ApplicationTypePageOffersTheScmSlotsAndEnablesNextOnceEachHasAType()
        {
            // Slices after the version letter G: GA, CA, GA; the grid below offers slots 1 and 3,
            // the two GA slices.
            var ied = NewIed("---AA-LAGGA-CA-GA----------------------");
            ConPackUtilitiesRIO.OrderNumber = new OrderNumber();
            ConPackUtilitiesRIO.OrderNumber.Init_OrderCodeData(ied);
            var page = new ApplicationTypeSelectionPage(ied, new HelpProvider());
            using (var frame = new ConfigurationWizardFrame(page.wizardControl.WizardPages[0], new Crownwood.DotNetMagic.Controls.WizardPage()))
            {
                page.ParentWizard = frame;
                frame.Show();
                // The search is recursive, since the grid sits inside the page hosted by the
                // frame.
                var grid = (DataGridView)frame.Controls.Find("dataGridApplicationType", true).Single();
                Assert.Equal(new[] { "1", "3" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value));
                grid.Rows[0].Cells["cmb"].Value = "2";
                // One row typed out of two: Next stays disabled.
                Assert.False(frame.wizardControl.NextButton.Enabled);
                grid.Rows[1].Cells["cmb"].Value = "1";
                // Every row now has a type, which enables Next.
                Assert.True(frame.wizardControl.NextButton.Enabled);
                var types = (Dictionary<string, string>)ied.Dso.GetPropertyValue("ApplicationTypes", "TIGER_CONF");
                // Choices are stored at once on the IED's ApplicationTypes property, keyed
                // PositionN by slot number.
                Assert.Equal("Position1=2,Position3=1", string.Join(",", types.Select(t => t.Key + "=" + t.Value)));
            }
        }

        /// <summary>A new RIO600 IED of the project with the host's CDS types of the package's module LNs; the host's
        /// ObjectCreate of it opens the wizard, which is run offline or online (application type 2) to Finish.</summary>
        CdsIED RunWizardOfNewIed(NavigatorStructureObject ied, string mode, out int finishPage)
        {
            // Sets a Windows Forms synchronization context on the test thread, so work posted
            // through it runs in the message loop that FinishWizard pumps.
            System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            ((NavigatorStructureObject)ied.GetParent().GetParent().GetParent().GetParent()).Dso.SetPropertyValue("SclVersion", "2007B");
            ((NavigatorStructureObject)ied.GetParent()).Attributes["DataModelVersion"] = "BayObjBased";
            // Revision G and ConnPack 1.8 match the version letter of every order code these tests
            // use.
            ied.Dso.SetPropertyValue("RevisionRIO", "G");
            ied.Dso.SetPropertyValue("ConPackRevision", "1.8");
            // Both tools are given en-US so the wizard's texts and lookups do not depend on the
            // machine's culture.
            ied.Kernel.AddToolDescriptorInstance("UMS", new UserManagement { Culture = System.Globalization.CultureInfo.GetCultureInfo("en-US") });
            ied.Kernel.AddToolDescriptorInstance("Localizer", new Localizer { Culture = System.Globalization.CultureInfo.GetCultureInfo("en-US") });
            var cds = (ConfigurationDataServer)ied.Kernel.GetServiceTool("ConfigurationDataServer");
            // Fetched before the wizard runs; the tests assert on this same object afterwards.
            CdsIED model = cds.GetIED(ied);
            cds.TypeSystem.AddHousingType(new CdsType("RIO600", "RIO600"));
            foreach (string ln in new[] { "LD0.SCMC1", "LD0.SCMC2", "LD0.SCMCV1", "LD0.SCMCV2", "LD0.RTD1", "LD0.RTD2", "LD0.DIM1", "LD0.DIM2", "LD0.DIM3", "LD0.DIM4", "LD0.DIM5", "LD0.DIM6", "LD0.DIM7" })
            {
                // VariantName drops the LD0. prefix and the last character: LD0.SCMC1, length 9,
                // gives Substring(4, 4) = SCMC, and LD0.SCMCV1 gives SCMCV.
                cds.TypeSystem.AddHardwareModuleType(new CdsType(ln, ln) { VariantName = ln.Substring(4, ln.Length - 5) });
                var function = new CdsType(ln, ln, false, DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LogicType.none);
                var rule = new CdsCreationRule(10, true);
                rule.Instances.Add(new DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.PIDFnInstance(1, false));
                function.CreationRules.Add(rule);
                cds.TypeSystem.AddFunctionType(function);
            }
            // The RIO object type is also the IED's structure hooks; PRE then POST, as the host
            // calls them on creation, opens the wizard.
            var hooks = (DRAVEVIO.PCM.PCMInterfaces.IPCMStructureHooks)ied.PCMObjectType;
            finishPage = FinishWizard(mode, () =>
            {
                hooks.ObjectCreate(ied.GetParent(), ied, DRAVEVIO.PCM.PCMInterfaces.HookPhase.PRE);
                hooks.ObjectCreate(ied.GetParent(), ied, DRAVEVIO.PCM.PCMInterfaces.HookPhase.POST);
            });
            return model;
        }

        /// <summary>The user's part once <paramref name="open"/> opens the wizard: Next through its pages (application type 2), Finish.</summary>
        static int FinishWizard(string mode, Action open)
        {
            // Stays -1 until the handler has run, which the wait loop tests.
            int page = -1;
            using (ObjectTypeRIOTests.WhenShown<DRAVEVIO.PCM.PCMConfigurationWizard.PCMConfigurationWizard>(frame =>
            {
                ((RadioButton)frame.Controls.Find(mode + "RadioButton", true).Single()).Checked = true;
                frame.wizardControl.NextButton.PerformClick();
                frame.wizardControl.NextButton.PerformClick();
                // Every slot of the application-type page gets type 2 before moving on.
                foreach (DataGridViewRow row in ((DataGridView)frame.Controls.Find("dataGridApplicationType", true).Single()).Rows) row.Cells["cmb"].Value = "2";
                frame.wizardControl.NextButton.PerformClick();
                frame.wizardControl.NextButton.PerformClick();
                // The page index is taken just before Finish; the tests expect 4.
                page = frame.wizardControl.SelectedIndex;
                frame.wizardControl.FinishButton.PerformClick();
            }))
            {
                // Called inside the using, so the handler is registered before the wizard form is
                // shown.
                open();
                // Pumps messages every 20 ms until the handler has run and no wizard form is open,
                // giving up after 90 seconds with whatever page was recorded.
                for (DateTime until = DateTime.Now.AddSeconds(90); DateTime.Now < until && !(page >= 0 && !Application.OpenForms.OfType<DRAVEVIO.PCM.PCMConfigurationWizard.PCMConfigurationWizard>().Any()); System.Threading.Thread.Sleep(20))
                    Application.DoEvents();
            }
            return page;
        }

        [Fact]
        public void CompositionUpdateOfflineGoesThroughTheOrderCodePageAndGeneratesTheChangedOrderCode()
        {
            var ied = NewIed("---AA-LAGGA-CA-GA-BA-BA-BA-BA-BA-BA-BA-", true);
            int finishPage;
            CdsIED model = RunWizardOfNewIed(ied, "Offline", out finishPage);
            var sds = new SCLDataServer();
            ied.Kernel.AddServiceTool("SCLDataServer", sds);
            // The SCL data server is loaded from the design file the first run generated, under
            // the key RIO1.
            sds.Load(ied, ConPackUtilitiesRIO.GetADFilePath(ied), "RIO1");
            // Only the slice of slot 6 changes, BA to CA, which turns that DIM into an RTD.
            string changed = "---AA-LAGGA-CA-GA-BA-BA-CA-BA-BA-BA-BA-";
            ied.Dso.SetPropertyValue("OrderCode", changed);
            // The second verb reopens the wizard for the existing IED; it also finishes on page 4.
            Assert.Equal(4, FinishWizard("Offline", () => ied.PCMObjectType.GetVerbs(ied)[1].PerformClick(ied)));
            // The regenerated design file is named from the IED's GUID, the new order code's hash
            // code and an underscore.
            Assert.StartsWith(ied.GuidValue + "_" + changed.GetHashCode() + "_", Path.GetFileName(ConPackUtilitiesRIO.GetADFilePath(ied, false)));
            Assert.Equal("RTD", model.Housing.HardwareModules.Single(m => m.SlotIdentifier == 6).Name);
        }

        [Fact]
        public void WizardOfANewIedOfflineGeneratesTheModulesAndFunctionsOfTheOrderCodeAndApplicationTypes()
        {
            var ied = NewIed("---AA-LAGGA-CA-GA-BA-BA-BA-BA-BA-BA-BA-");
            int finishPage;
            CdsIED model = RunWizardOfNewIed(ied, "Offline", out finishPage);
            Assert.Equal(4, finishPage);
            Assert.Equal("1.8", ied.Dso.GetPropertyValue("IEDVersion"));
            // Slot n takes the nth slice after G: GA gives SCMC, CA RTD, BA DIM, so GA, CA, GA and
            // seven BA give these ten modules.
            Assert.Equal("SCMC@1 RTD@2 SCMC@3 DIM@4 DIM@5 DIM@6 DIM@7 DIM@8 DIM@9 DIM@10", string.Join(" ", model.Housing.HardwareModules.OrderBy(m => m.SlotIdentifier).Select(m => m.Name + "@" + m.SlotIdentifier)));
            // One function for each of the ten modules, summed over all applications.
            Assert.Equal(10, model.ApplicationList.SelectMany(a => model.GetFunctions(a)).Count());
        }

        FtpDeviceServer AttachDevice(NavigatorStructureObject ied)
        {
            // Adds the Protocol type so the IED can have a communication side.
            ied.Dso.DataStructureTypeCollection.Add(DataStructureType.Protocol);
            ied.Kernel.AddServiceTool("CommunicationManager", new CommunicationManager());
            IedDevice.Attach(ied).Status = DRAVEVIO.PCM.PCMInterfaces.Communication.IEDStatus.Ready;
            // The server uses the user name and password the RIO utilities connect with, and
            // serves the device folder under temp.
            var ftp = FtpDeviceServer.Start(Path.Combine(temp, "device"), ConPackUtilitiesRIO.FTP_USER_NAME, ConPackUtilitiesRIO.FTP_PASSWORD);
            // The device's composition file is what online mode reads the order code and modules
            // from.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "ConfigurationWizard", "HWCompos.xml"), Path.Combine(ftp.Root, "HWCompos.xml"));
            // The IED's IP is pointed at the local server.
            ied.Dso.SetPropertyValue("IP", ftp.Address);
            return ftp;
        }

        [Fact]
        public void WizardOfANewIedOnlineTakesTheOrderCodeOfTheDevice()
        {
            // The IED starts with a short three-slice code; after the online run it holds the
            // ten-module code of the device's composition file.
            var ied = NewIed("---AA-LAGBA-CA-------------------------");
            using (var ftp = AttachDevice(ied))
            {
                int finishPage;
                CdsIED model = RunWizardOfNewIed(ied, "Online", out finishPage);
                Assert.Equal(4, finishPage);
                Assert.Equal("---AA-LAGGA-CA-GA-BA-BA-BA-BA-BA-BA-BA-", ied.Dso.GetPropertyValue("OrderCode"));
                Assert.Equal(10, model.Housing.HardwareModules.Length);
            }
        }

        [Fact]
        public void ModuleCheckDownloadsTheCompositionFileFromTheDeviceWhenItIsNotThereYet()
        {
            var ied = NewIed("---AA-LAGBA-CA-------------------------");
            using (var ftp = AttachDevice(ied))
            using (var wizard = new DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard.ConfigurationWizardRIO())
            {
                ConPackUtilitiesRIO.OrderNumber = new OrderNumber();
                ConPackUtilitiesRIO.OrderNumber.Init_OrderCodeData(ied);
                // The point limits of configuration G in RIO600_1.8.xml, as the wizard's pages set them
                wizard.MAX_POINTS = wizard.SINGLE_PSM_LIMITED_POINT = 200;
                // The target path under temp does not exist yet; the check still succeeds, taking
                // the file from the device.
                Assert.True(wizard.CheckModulesInIED(ied, Path.Combine(temp, "HWCompos.xml")));
            }
        }
    }
}
