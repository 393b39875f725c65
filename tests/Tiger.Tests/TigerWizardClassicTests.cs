/*
 * Drives the Tiger configuration wizard through the host's wizard frame: the offline order-code
 * path through to generation, online order-code reads from an attached device, the thread on which
 * generation enables Next, and order-code masks matched against the package's configurations. The
 * tests click buttons and pump the Windows Forms message loop with Application.DoEvents on the
 * test thread, and they answer the dialogs the wizard opens from a background thread or a timer.
 * Private wizard members are reached by reflection. ConPackUtilities.OrderCodeVersion and
 * OrderNumber are static and outlive a test.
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
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.Utility.Exceptions;
using Xunit;

namespace Tiger.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, so the static order-code state set
    /// here is not changed by a parallel test in the same collection.
    /// </summary>
    [Collection("OrderCode")]
    public class TigerWizardClassicTests
    {
        [Fact]
        public void OfflineRunGeneratesTheConfigurationOfTheCatalogNumbersOrderCodeIntoTheTools()
        {
            // Work posted to this context runs on the test thread when its message loop is pumped,
            // here by Application.DoEvents.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            // A unique data folder per run keeps files from earlier runs out of this kernel.
            var kernel = new PCMKernel(Path.Combine(Path.GetTempPath(), "PCMData", Guid.NewGuid().ToString("N")));
            var project = new NavigatorStructureObject(kernel, "Project1", DataStructureObjectType.Project);
            project.Dso.SetPropertyValue("SclVersion", "2007B");
            var station = new NavigatorStructureObject(kernel, "Station1", DataStructureObjectType.SubStationUnit, project);
            // The IED sits in an imported CID folder under the station, which sits under the
            // project.
            var ied = new NavigatorStructureObject(kernel, "IED1", DataStructureObjectType.IED, new NavigatorStructureObject(kernel, "Imported", DataStructureObjectType.FIConPackImportedCIDFolder, station));
            ied.AssignObjectType(new ObjectTypeTiger());
            ied.Dso.SetPropertyValue("IEDType", "REF615");
            // The config file name is stored in the TIGER_CONF category of the IED's Dso.
            ied.Dso.SetPropertyValue("ConfigFileName", ConPackUtilities.TIGER_CONF, "AD_STD.XML");
            var ums = new UserManagement { Culture = System.Globalization.CultureInfo.GetCultureInfo("en-US") };
            kernel.AddServiceTool("UMS", ums);
            // The same user management object is registered both as a service tool and as a tool
            // descriptor, and the localizer is given the same culture.
            kernel.AddToolDescriptorInstance("UMS", ums);
            kernel.AddToolDescriptorInstance("Localizer", new Localizer { Culture = ums.Culture });
            // The host's configuration data of the IED, typed by the package's type data for version E.
            var cds = new ConfigurationDataServer { TypeDataFromObjectType = true };
            kernel.AddServiceTool("ConfigurationDataServer", cds);
            CdsIED model = cds.GetIED(ied);
            // The version is set before the type system is requested from the server.
            ConPackUtilities.OrderCodeVersion = "E";
            cds.GetCDSTypeSystem(ied);

            using (var frame = new DRAVEVIO.PCM.PCMConfigurationWizard.PCMConfigurationWizard(new DRAVEVIO.FI.ConfigurationWizardTiger.ConfigurationWizardTiger(), ied))
            {
                frame.Show();
                frame.wizardControl.NextButton.PerformClick();   // offline: the ANSI catalog number page
                Control page = frame.wizardControl.SelectedPage;
                // Polls up to 300 times at 100 ms, about 30 seconds, for a notice with a visible
                // button and clicks it once; Invoke runs the click on the form's own thread.
                new Thread(() =>
                {
                    for (int i = 0; i < 300; i++, Thread.Sleep(100))
                    {
                        NoticeForm notice = null;
                        // OpenForms can change on the UI thread while this thread enumerates it,
                        // which throws InvalidOperationException; that attempt is skipped until
                        // the next poll.
                        try { notice = Application.OpenForms.OfType<NoticeForm>().FirstOrDefault(); } catch (InvalidOperationException) { }
                        Button ok = notice == null ? null : notice.Controls.OfType<Button>().FirstOrDefault(b => b.Visible);
                        if (ok != null) { notice.Invoke((MethodInvoker)ok.PerformClick); return; }
                    }
                }) { IsBackground = true }.Start();
                // Descendants walks depth first in Controls order, so the indices below depend on
                // the page's control layout.
                ComboBox[] combos = Descendants(page).OfType<ComboBox>().ToArray();
                foreach (int i in new[] { 5, 7 })   // earth-fault E, version E (full functions)
                {
                    combos[i].SelectedItem = combos[i].Items.Cast<object>().First(o => o.ToString().StartsWith("E"));
                    // About 20 pumps 20 ms apart let the page handle each selection before the
                    // next one.
                    for (int tick = 0; tick < 20; tick++, Thread.Sleep(20)) Application.DoEvents();
                }
                ((Button)page.Controls.Find("m_generateOrScanButton", true)[0]).PerformClick();
                // Generation writes the order code built from the selections to the IED's Dso.
                Assert.Equal("HBFAAE1E", ied.Dso.GetPropertyValue("OrderCode"));

                frame.wizardControl.NextButton.PerformClick();   // configuration selection
                frame.wizardControl.NextButton.PerformClick();   // edition
                Assert.Equal("Version Selection", frame.wizardControl.SelectedPage.CaptionTitle);
                // Only the log messages written after this point are searched below.
                int logged = PCMToolMessage.Log.Count;
                frame.wizardControl.NextButton.PerformClick();   // generation of the order code's configuration
                // HBFAA#1E of the package's Configurations: its design and modules file; the sub-type file of the design
                // populates the tools: module, blocks, tACT connections, the SLD's breaker; the configuration data stored.
                Assert.Contains(PCMToolMessage.Log.Skip(logged), m => m.Message.StartsWith("Using file ") && m.Message.EndsWith(Path.Combine("4.0", "AD_STD.XML")));
                // CaptionTitle may be null, and then the page's Title is compared.
                Assert.Equal("Setup complete", frame.wizardControl.SelectedPage.CaptionTitle ?? frame.wizardControl.SelectedPage.Title);
                Assert.Contains("AD_STD_" + ied.GuidValue, ConPackUtilities.GetDeviceFilePath(ied));
                Assert.Equal("LD0.XGGIO1", model.Housing.HardwareModules.Single().ModuleIdentifier);
                // ToDictionary throws if two function blocks share a name.
                var blocks = model.ApplicationList.Single().TaskList.SelectMany(t => t.POUList).SelectMany(p => p.FunctionBlockList).ToDictionary(b => b.Name);
                // Each input of OR.1 must have exactly one source signal, and its block names are
                // expected in input order.
                Assert.Equal(new[] { "LD0.PHLPTOC1", "LD0.EFLPTOC1" }, blocks["OR.1"].GetSignals(DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.Direction.Input)
                    .Select(i => ((DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.ISignal)i.GetSourceObjects().Single()).FBlock.Name));
                // The display node QA1 must exist once and have exactly one target.
                Assert.Single(model.LHMIDisplay.Pages.Single().Containers.SelectMany(c => c.Nodes).Cast<CdsDisplayNode>().Single(n => n.Name == "QA1").GetTargetObjects());
                Assert.Equal(3, cds.StoreCount[ied.GuidValue]);   // the catalog number page's generation (populated, display read) and this one
            }
        }

        // An online edition 1 IED of the IED type's revision E, as the host opens it, and the device that answers for it.
        private static NavigatorStructureObject OnlineEdition1Ied(out DRAVEVIO.PCM.Device.IedDevice device)
        {
            // The IED starts with an empty order code, so the code must come from the device.
            var ied = PCMHost.TigerProject.NewIed(string.Empty);
            // The edition is set both for the PCM side and for the IED side.
            ied.SetSclEdition(SclEdition.Scl61850Editions.Edition1, SclEdition.Of.PCM);
            ied.SetSclEdition(SclEdition.Scl61850Editions.Edition1, SclEdition.Of.IED);
            ied.Kernel.AddServiceTool("UMS", new UserManagement());
            ConPackUtilities.OrderCodeVersion = "E";
            // The communication domain type is added before the device is attached.
            ied.Dso.DataStructureTypeCollection.Add(DataStructureType.CommDomain);
            // Values on the attached device are keyed by data attribute path, as set with its
            // indexer below.
            device = DRAVEVIO.PCM.Device.IedDevice.Attach(ied);
            return ied;
        }

        [Fact]
        public void OnlineReadOfTheOrderCodeFailsWhenTheDeviceDoesNotAnswerItsParameters()
        {
            // An edition 1 device that is online and has its order code but not the software revision read with it.
            var ied = OnlineEdition1Ied(out var device);
            device["LD0.LPHD1.PhyNam.eOrdNum"] = "HBFHAEAGNBA1BNN11E";
            var wizard = new DRAVEVIO.FI.ConfigurationWizardTiger.ConfigurationWizardTiger();
            using (var frame = new DRAVEVIO.PCM.PCMConfigurationWizard.PCMConfigurationWizard(wizard, ied))
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                var messages = new System.Collections.Generic.List<string>();
                // The timer ticks on this thread while the read runs, records each message box's
                // text from its private field and closes the box.
                timer.Tick += (s, e) =>
                {
                    // ToList takes a snapshot first, because closing a form changes OpenForms.
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        messages.Add((string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box));
                        box.Close();
                    }
                };
                timer.Start();
                // The order code page's online read: the failure is shown, the code is not taken into the fields.
                typeof(DRAVEVIO.FI.ConfigurationWizardTiger.ConfigurationWizardTiger).GetMethod("ReadOrderCodeOnline", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(wizard, null);
                // Exactly one message, the read failure text, is expected.
                Assert.Equal(new[] { DRAVEVIO.FI.ConfigurationWizardTiger.Dyn_WizardUITexts.readingOrderCodeFailed }, messages);
                // The order number stays empty, so nothing from the device was taken into it.
                Assert.Equal("", ConPackUtilities.OrderNumber.Get());
            }
        }

        [Fact]
        public void OnlineReadOfTheOrderCodeFailsWhenTheDeviceAnswersAShortOrderCode()
        {
            // An edition 1 device that answers its order code, two characters short, and its software revision.
            var ied = OnlineEdition1Ied(out var device);
            device["LD0.LPHD1.PhyNam.eOrdNum"] = "HBFHAEAGNBA1BNN1";
            device["LD0.LPHD1.PhyNam.swRev"] = "1.0";
            var wizard = new DRAVEVIO.FI.ConfigurationWizardTiger.ConfigurationWizardTiger();
            // The frame is built but not shown, which binds the wizard to it.
            using (new DRAVEVIO.PCM.PCMConfigurationWizard.PCMConfigurationWizard(wizard, ied))
            {
                // The one progress step of the read, as the order code page sets it.
                typeof(DRAVEVIO.FI.ConfigurationWizardTiger.ConfigurationWizardTiger).GetField("totalStepsInOperation", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(wizard, 1);
                string orderCode, productTypeCode, iedVersion, productVersion;
                // A 16-character code against the 18 of the first test: the read returns false.
                Assert.False(wizard.ReadOrderCode(ied, out orderCode, out productTypeCode, out iedVersion, out productVersion));
            }
        }

        [Fact]
        public void GenerateEnablesTheFramesButtonsOnTheUiThread()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var ied = PCMHost.TigerProject.NewIed("HBFAAE1C");   // a catalog number without a configuration
            ied.Kernel.AddServiceTool("UMS", new UserManagement());
            var wizard = new DRAVEVIO.FI.ConfigurationWizardTiger.ConfigurationWizardTiger();
            // The frame records the thread of each change to Next.
            using (var frame = new ThreadRecordingFrame(wizard, ied))
            {
                frame.Show();
                // The click handler is called directly, with a null sender.
                typeof(DRAVEVIO.FI.ConfigurationWizardTiger.ConfigurationWizardTiger).GetMethod("btnOrderCodeGenerate_Click", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(wizard, new object[] { null, EventArgs.Empty });
                // Pumps up to 100 times, 20 ms apart, until Next is enabled.
                for (int tick = 0; tick < 100 && frame.EnableNextButton != Crownwood.DotNetMagic.Controls.Status.Yes; tick++, Thread.Sleep(20)) Application.DoEvents();
                Assert.Equal(Crownwood.DotNetMagic.Controls.Status.Yes, frame.EnableNextButton);
                // Every recorded change must have run on the test thread.
                Assert.All(frame.NextButtonThreads, id => Assert.Equal(Thread.CurrentThread.ManagedThreadId, id));
            }
        }

        /// <summary>The host's frame, noting the thread of each change of its Next button.</summary>
        class ThreadRecordingFrame : DRAVEVIO.PCM.PCMConfigurationWizard.PCMConfigurationWizard, DRAVEVIO.PCM.PCMConfigurationWizard.IPCMConfigurationWizardControl
        {
            /// <summary>
            /// A concurrent queue, as the setter may be called from any thread.
            /// </summary>
            public readonly System.Collections.Concurrent.ConcurrentQueue<int> NextButtonThreads = new System.Collections.Concurrent.ConcurrentQueue<int>();
            public ThreadRecordingFrame(DRAVEVIO.PCM.PCMConfigurationWizard.IPCMConfigurationWizard wizard, DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso) : base(wizard, nso) { }
            /// <summary>
            /// Because the class lists the interface again, calls through
            /// IPCMConfigurationWizardControl map to this new property and not to the hidden base
            /// one, so the wizard's changes are recorded.
            /// </summary>
            public new Crownwood.DotNetMagic.Controls.Status EnableNextButton
            {
                get { return base.EnableNextButton; }
                set { NextButtonThreads.Enqueue(Thread.CurrentThread.ManagedThreadId); base.EnableNextButton = value; }
            }
        }

        /// <summary>
        /// Yields controls in pre-order, each parent before its children, lazily as the caller
        /// enumerates.
        /// </summary>
        static System.Collections.Generic.IEnumerable<Control> Descendants(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in Descendants(c)) yield return child;
            }
        }

        [Fact]
        public void ConfigurationOfOrderCodeFollowsMaskAndProjectEdition()
        {
            var kernel = new PCMKernel(Path.Combine(Path.GetTempPath(), "PCMData", Guid.NewGuid().ToString("N")));
            var station = new NavigatorStructureObject(kernel, "Station1", DataStructureObjectType.SubStationUnit);
            var ied = new NavigatorStructureObject(kernel, "IED1", DataStructureObjectType.IED, station);
            ied.AssignObjectType(new ObjectTypeTiger());
            var orderNumber = new OrderNumber();

            // The configuration depends on the IED's edition, so edition 2 is set first.
            ied.SetSclEdition(SclEdition.Scl61850Editions.Edition2);
            Assert.Equal("STD_NOEF", orderNumber.GetConfiguration_of_OrderCode(ied, "HBFAAN2E").Name);   // the first pattern that matches
            Assert.Equal("STD_FULL", orderNumber.GetConfiguration_of_OrderCode(ied, "HBFAAE2E").Name);
            Assert.Equal("ADV_FULL", orderNumber.GetConfiguration_of_OrderCode(ied, "HBFBB1E").Name);   // '#' stands for no character too
            // An order code that matches no configuration's mask gives null.
            Assert.Null(orderNumber.GetConfiguration_of_OrderCode(ied, "HBFAAE1C"));
            ied.SetSclEdition(SclEdition.Scl61850Editions.Edition1);
            Assert.Null(orderNumber.GetConfiguration_of_OrderCode(ied, "HBFAAE1E"));   // the package's configurations are edition 2's
        }
    }
}
