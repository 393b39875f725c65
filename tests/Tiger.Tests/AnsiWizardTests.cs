/*
 * Drives the ANSI catalog number wizards for a REF615 IED through real WinForms controls. The
 * order code test fills the page's combo boxes, pumps the message loop, and clicks generate while
 * a background thread closes the notice form. It then checks the IED properties, the static order
 * number and the configuration data built from AD_STD.XML. Another test resolves the version from
 * an order code alone, and the last one types a code into the older wizard and advances it with
 * Next.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using Xunit;

namespace Tiger.Tests
{
    /// <summary>
    /// xUnit does not run tests of one collection in parallel. These tests, and the order code page
    /// tests, set static ConPackUtilities state such as OrderCodeVersion and OrderNumber.
    /// </summary>
    [Collection("OrderCode")]
    public class AnsiWizardTests
    {
        /// <summary>The IED with the host's configuration data, typed by the package's type data for version E (full functions).</summary>
        static NavigatorStructureObject NewIed()
        {
            // Each IED gets its own kernel data folder, named by a new Guid.
            var kernel = new PCMKernel(Path.Combine(Path.GetTempPath(), "PCMData", Guid.NewGuid().ToString("N")));
            var folder = new NavigatorStructureObject(kernel, "Project1", DataStructureObjectType.FIConPackImportedCIDFolder);
            var ied = new NavigatorStructureObject(kernel, "IED1", DataStructureObjectType.IED, folder);
            ied.AssignObjectType(new ObjectTypeTiger());
            ied.Dso.SetPropertyValue("IEDType", "REF615");
            // Sets AD_STD.XML as the IED's configuration file under the TIGER_CONF key.
            ied.Dso.SetPropertyValue("ConfigFileName", ConPackUtilities.TIGER_CONF, "AD_STD.XML");
            var cds = new ConfigurationDataServer { TypeDataFromObjectType = true };
            kernel.AddServiceTool("ConfigurationDataServer", cds);
            cds.GetIED(ied);
            // The version is set after the IED model is fetched but before the type system is
            // requested, so the type system is built for version E.
            ConPackUtilities.OrderCodeVersion = "E";
            cds.GetCDSTypeSystem(ied);
            return ied;
        }

        /// <summary>
        /// Runs the message loop 20 times with 20 ms pauses, about 0.4 s, so handlers queued by a
        /// selection change can run before the next step.
        /// </summary>
        static void Pump()
        {
            for (int tick = 0; tick < 20; tick++, Thread.Sleep(20)) Application.DoEvents();
        }

        [Fact]
        public void OfflineGenerateWritesChosenOrderCodeToIedAndPopulatesItsConfigurationData()
        {
            var ied = NewIed();
            var cds = (ConfigurationDataServer)ied.Kernel.GetServiceTool("ConfigurationDataServer");
            CdsIED model = cds.GetIED(ied);
            ANSICatalogNumberWizardPageManager.ConnPackPath = Path.GetDirectoryName(typeof(ConPackUtilities).Assembly.Location);
            var manager = new ANSICatalogNumberWizardPageManager(ied, new HelpProvider(), new Label());
            using (var frame = new ConfigurationWizardFrame(manager.GetOrderCodeWizardPage(), manager.GetSetupCompletePage()))
            {
                manager.ParentWizardControl = frame;
                manager.SetOnlineMode(false);
                frame.Show();
                Control page = manager.GetOrderCodeWizardPage();
                // Descendants walks depth-first, so indexes 5 and 7 depend on the order in which
                // the page's controls are nested.
                ComboBox[] combos = Descendants(page).OfType<ComboBox>().ToArray();
                combos[5].SelectedItem = combos[5].Items.Cast<object>().First(o => o.ToString().StartsWith("E "));
                Pump();
                combos[7].SelectedItem = combos[7].Items.Cast<object>().First(o => o.ToString().StartsWith("E"));
                Pump();
                // Watches for up to about 30 s, checking every 100 ms. When a NoticeForm shows a
                // visible button, the thread clicks it on the form's own thread through Invoke.
                // Enumerating OpenForms can throw while forms open or close, so that error only
                // skips one check. The thread is a background thread, so it cannot keep the test
                // process alive.
                new Thread(() =>
                {
                    for (int i = 0; i < 300; i++, Thread.Sleep(100))
                    {
                        NoticeForm notice = null;
                        try { notice = Application.OpenForms.OfType<NoticeForm>().FirstOrDefault(); } catch (InvalidOperationException) { }
                        Button ok = notice == null ? null : notice.Controls.OfType<Button>().FirstOrDefault(b => b.Visible);
                        if (ok != null) { notice.Invoke((MethodInvoker)ok.PerformClick); return; }
                    }
                }) { IsBackground = true }.Start();
                ((Button)page.Controls.Find("m_generateOrScanButton", true)[0]).PerformClick();

                // The generated code is written to the IED, the object type and the static order
                // number. The device file then contains PHLPTOC.
                Assert.Equal("HBFAAE1E", ied.Dso.GetPropertyValue("OrderCode"));
                Assert.Equal("EF21", ied.Dso.GetPropertyValue("ProductTypeCode"));
                Assert.Equal("HBFAAE1E", ((ObjectTypeTiger)ied.PCMObjectType).OrderCode);
                Assert.Equal("HBFAAE1E", ConPackUtilities.OrderNumber.Get());
                Assert.Contains("PHLPTOC", File.ReadAllText(ConPackUtilities.GetDeviceFilePath(ied)));
                Assert.Equal("E", manager.OrderCodeVersion);
                // AD_STD.XML's blocks and tACT logic: module, blocks, connections; its SLD's breaker shows CBCSWI1's position.
                Assert.Equal("LD0.XGGIO1", model.Housing.HardwareModules.Single().ModuleIdentifier);
                var blocks = model.ApplicationList.Single().TaskList.SelectMany(t => t.POUList).SelectMany(p => p.FunctionBlockList).ToDictionary(b => b.Name);
                // AD_STD.XML yields five function blocks across all tasks and POUs, keyed by name.
                Assert.Equal(5, blocks.Count);
                // OR.1's first output is the only source of CBCSWI1's first input, the same
                // object.
                Assert.Same(blocks["OR.1"].GetSignals(DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.Direction.Output)[0],
                    blocks["LD0.CBCSWI1"].GetSignals(DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.Direction.Input)[0].GetSourceObjects().Single());
                Assert.Equal("BI1", ((DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IChannel)blocks["LD0.PHLPTOC1"].GetSignals(DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.Direction.Input)[0].GetSourceObjects().Single()).Name);
                var breaker = model.LHMIDisplay.Pages.Single().Containers.SelectMany(c => c.Nodes).Cast<CdsDisplayNode>().Single(n => n.Name == "QA1");
                Assert.Equal("POSITION", breaker.GetTargetObjects().OfType<DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.ISignal>().Single().Name);
                // A positive store count for this IED shows that the configuration data was
                // stored.
                Assert.True(cds.StoreCount[ied.GuidValue] > 0);
            }
        }

        [Fact]
        public void CatalogNumberTheVersionListLacksHasTheVersionOfItsLastLetter()
        {
            // This IED has no configuration data server. Only the order code is set before
            // OrderNumber is initialised from it.
            var kernel = new PCMKernel(Path.Combine(Path.GetTempPath(), "PCMData", Guid.NewGuid().ToString("N")));
            var ied = new NavigatorStructureObject(kernel, "IED1", DataStructureObjectType.IED, new NavigatorStructureObject(kernel, "Project1", DataStructureObjectType.FIConPackImportedCIDFolder));
            ied.AssignObjectType(new ObjectTypeTiger());
            ied.Dso.SetPropertyValue("IEDType", "REF615");
            ied.Dso.SetPropertyValue("OrderCode", "HBFAAE2E");
            // A new static OrderNumber replaces any left over from another test.
            ConPackUtilities.OrderNumber = new OrderNumber();
            ConPackUtilities.OrderNumber.Init_OrderCodeData(ied);

            // The version comes from the code's last letter, E, and version E maps to ConPack
            // version 4.0.
            Assert.Equal("E", ConPackUtilities.OrderCodeVersion);
            Assert.Equal("4.0", ConPackUtilities.GetOrderCodeVersionInfo(ied).ConPack_Version);
        }

        [Fact]
        public void OlderWizardWritesTypedCatalogNumberOnTheHostsNext()
        {
            var ied = NewIed();
            ANSICatalogNumberWizardPageManager.ConnPackPath = Path.GetDirectoryName(typeof(ConPackUtilities).Assembly.Location);
            var wizard = new ANSICatalogNumberWizard(ied, new HelpProvider(), new Label());
            // The frame holds the wizard's first page and two empty pages, enough for two Next
            // clicks.
            using (var frame = new ConfigurationWizardFrame(wizard.wizardControl.WizardPages[0], new Crownwood.DotNetMagic.Controls.WizardPage(), new Crownwood.DotNetMagic.Controls.WizardPage()))
            {
                wizard.ParentWizardControl = frame;
                wizard.SetOnlineMode(false);
                frame.Show();
                // The typed code is taken from the rich text box. The two Next clicks then write
                // it to the IED, along with the product type code and caption.
                frame.wizardControl.WizardPages[0].Controls.Find("m_orderCodeRichTextBox", true)[0].Text = "HBFAAE1E";
                Pump();
                frame.wizardControl.NextButton.PerformClick();
                frame.wizardControl.NextButton.PerformClick();

                Assert.Equal("HBFAAE1E", ied.Dso.GetPropertyValue("OrderCode"));
                Assert.Equal("EF21", ied.Dso.GetPropertyValue("ProductTypeCode"));
                Assert.Equal("Feeder protection, standard ANSI", ((ObjectTypeTiger)ied.PCMObjectType).Caption);
            }
        }

        /// <summary>
        /// Yields every control below parent, depth-first, each before its own children.
        /// </summary>
        static System.Collections.Generic.IEnumerable<Control> Descendants(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in Descendants(c)) yield return child;
            }
        }
    }
}
