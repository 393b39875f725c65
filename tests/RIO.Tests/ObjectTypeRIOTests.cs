/*
 * Tests ObjectTypeRIO through the host interfaces it is cast to: tools, verbs, structure and
 * project hooks, parameter type data and its cache, localization, connection health, dispatchers,
 * the export verb, the configuration wizard and SCL import. NewIed gives each test a new kernel
 * with configuration data server, user management and localizer in en-US, and an IED under a bay
 * of a project. It also copies an application design into the PCM data folder and stores the
 * copy's name in ConfigFileName. Tests that show forms act on them through WhenShown, whose
 * Windows Forms timer runs while the code under test pumps messages.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using System.Windows.Forms;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Forms;
using DRAVEVIO.PCM.Tools.ACTInterfaces;
using Xunit;

namespace RIO.Tests
{
    /// <summary>ObjectTypeRIO as the host uses it: descriptor and tools, verbs, structure hooks,
    /// parameter type data, localization and the dispatchers it hands out.</summary>
    public class ObjectTypeRIOTests
    {
        /// <summary>
        /// The two order codes differ only at index 8, "G" against "E". NewIed maps Code18 to
        /// design version "1.8" and any other code to "1.6".
        /// </summary>
        const string Code18 = "---AA-LAGBA-CA-------------------------", Code16 = "---AA-LAEBA-CA-------------------------";
        /// <summary>
        /// Every NewIed call in one test uses this same folder, so several IEDs of one test share
        /// one PCM data location.
        /// </summary>
        readonly string temp = Path.Combine(Path.GetTempPath(), "RIOType_" + Guid.NewGuid().ToString("N"));

        /// <summary>A RIO600 IED of a project with the host's tools, given ObjectTypeRIO as the host does.</summary>
        NavigatorStructureObject NewIed(string orderCode, string design = null)
        {
            // Each call builds a new kernel, so IEDs from separate NewIed calls do not share tools
            // or structure.
            var kernel = new PCMKernel(Path.Combine(temp, "PCMData"));
            kernel.AddServiceTool("ConfigurationDataServer", new ConfigurationDataServer());
            kernel.AddToolDescriptorInstance("UMS", new UserManagement { Culture = CultureInfo.GetCultureInfo("en-US") });
            kernel.AddToolDescriptorInstance("Localizer", new Localizer { Culture = CultureInfo.GetCultureInfo("en-US") });
            var project = new NavigatorStructureObject(kernel, "Substation1", DataStructureObjectType.ParentProject);
            var ied = new NavigatorStructureObject(kernel, "RIO1", DataStructureObjectType.IED, new NavigatorStructureObject(kernel, "Bay", DataStructureObjectType.Bay, project));
            ied.Dso.SetPropertyValue("IEDType", "RIO600");
            ied.Dso.SetPropertyValue("OrderCode", orderCode);
            ied.AssignObjectType(new DRAVEVIO.PCM.ObjectTypes.RIO.ObjectTypeRIO());
            // The IED's design, as the package keeps its own copy in the project (IED guid, order code hash).
            string file = design ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "Application Designs", "1.8", "RIO01_AD.xml");
            // Only Code18 selects the "1.8" folder; e.g. Code16 selects "1.6", whatever design
            // file is passed.
            string version = orderCode == Code18 ? "1.8" : "1.6";
            // The copy's name is the IED guid, the order code's hash and the design file name,
            // joined by underscores.
            string name = ied.GuidValue + "_" + orderCode.GetHashCode() + "_" + Path.GetFileName(file);
            Directory.CreateDirectory(Path.Combine(kernel.PCMDataLocation, "FIConPackImportedCID", "RIO600", "Application Designs", version));
            // File.Copy without overwrite throws IOException if a file of that name is already in
            // the folder.
            File.Copy(file, Path.Combine(kernel.PCMDataLocation, "FIConPackImportedCID", "RIO600", "Application Designs", version, name));
            // Only the file name is stored; the folder is the one the file was copied into above.
            ied.SetPropertyValue("ConfigFileName", typeof(string), name);
            return ied;
        }

        [Fact]
        public void ToolsFollowTheIedVersion()
        {
            var ied = NewIed(Code16);
            var type = (IPCMObjectType_v3)ied.PCMObjectType;
            Assert.Equal("RIO600", type.Name);
            // In the plant structure, Subnetwork is the only accepted parent type.
            Assert.Equal(new[] { DataStructureObjectType.Subnetwork }, ((IPCMObjectType_v2)type).GetAcceptedParentsByType(DataStructureType.PlantStructure));
            // The tools are asked for with the IED parameter data hierarchy as the active
            // structure.
            ied.Kernel.ActiveStructureType = DataStructureType.IEDParameterDataHierarchy;
            Assert.Equal(new[] { "PST", "SMT", "CMTFor61850", "IedUmConfigurationTool", "ACTMain", "ICM" }, type.GetObjectTools(ied));
            // A version 1.8 IED lacks the ICM tool that a 1.6 IED lists last.
            Assert.DoesNotContain("ICM", type.GetObjectTools(NewIed(Code18)));
        }

        [Fact]
        public void VerbsOfPcm600FollowTheIedVersionAndTheExportState()
        {
            var ied = NewIed(Code16);
            // A 1.6 IED gets three verbs; a 1.8 IED gets a fourth, whose Checked state follows the
            // stored ExportConfigurationFilesChecked value.
            Assert.Equal(3, ied.PCMObjectType.GetVerbs(ied).Count);
            ied = NewIed(Code18);
            ied.SetPropertyValue("ExportConfigurationFilesChecked", typeof(bool), true);
            var verbs = ied.PCMObjectType.GetVerbs(ied);
            Assert.Equal(4, verbs.Count);
            Assert.True(verbs[3].Checked);
            // With an empty product family code no verbs are offered at all.
            ied.Kernel.ProductFamilyCode = "";
            Assert.Empty(ied.PCMObjectType.GetVerbs(ied));
        }

        [Fact]
        public void PropertyChangeNormalisesTheTypeAndChecksTheMacFromVersion17()
        {
            var ied = NewIed(Code18);
            var hooks = (IPCMStructureHooks)ied.PCMObjectType;
            // Arguments after the property name are the old and then the new value. The lowercase
            // "rio600" is expected back in upper case.
            hooks.PropertyChange("", "IEDType", "RIO600", "rio600", ied);
            Assert.Equal("RIO600", ied.Dso.GetPropertyValue("IEDType"));
            // The incomplete MAC "00-1A-2B" is expected to be rejected, leaving the old value. A
            // full six-part value with dots is kept as given.
            hooks.PropertyChange("", "MacAddress", "00-11-22-33-44-55", "00-1A-2B", ied);
            Assert.Equal("00-11-22-33-44-55", ied.Dso.GetPropertyValue("MacAddress"));
            hooks.PropertyChange("", "MacAddress", "00-11-22-33-44-55", "00.1A.2B.3C.4D.5E", ied);
            Assert.Equal("00.1A.2B.3C.4D.5E", ied.Dso.GetPropertyValue("MacAddress"));
            var old = NewIed(Code16);
            // The hooks from the 1.8 IED are used on a 1.6 IED, where the new MAC is expected to
            // end as all zeros.
            hooks.PropertyChange("", "MacAddress", null, "00-1A-2B-3C-4D-5E", old);
            Assert.Equal("00-00-00-00-00-00", old.Dso.GetPropertyValue("MacAddress"));
        }

        [Fact]
        public void ParameterTypeDataAndMenuOfAFunctionComeFromTheDesignPerSettingGroup()
        {
            // The RIO7 design supplies the parameters. The FunctionID has the form
            // module+category, here module BIO1 and category Settings.
            var ied = NewIed(Code18, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "ObjectTypeRIO", "RIO7_AD.xml"));
            var function = new NavigatorStructureObject(ied.Kernel, "BIO1", DataStructureObjectType.Function, ied);
            function.Dso.SetPropertyValue("FunctionID", "BIO1+Settings");
            var broker = (IPCMParameterTypeDataBroker)ied.PCMObjectType;
            // Ch1Op is expected once per setting group, _SG_1 to _SG_4, while FltTm appears once,
            // without a group suffix.
            Assert.Equal(new[] { "LD0.BIO1.Ch1Op_SG_1", "LD0.BIO1.Ch1Op_SG_2", "LD0.BIO1.Ch1Op_SG_3", "LD0.BIO1.Ch1Op_SG_4", "LD0.BIO1.FltTm" },
                broker.GetParameters(function).Select(p => p.NativeName));
            IParameterMenu menu = broker.GetMenu(function).Menus.Single();
            // The single top menu's first item links to FltTm, and its fifth item has one submenu
            // linking to Ch1Op_SG_4.
            Assert.Equal("LD0.BIO1.FltTm", menu.Menus[0].LinkedParameter);
            Assert.Equal("LD0.BIO1.Ch1Op_SG_4", menu.Menus[4].Menus.Single().LinkedParameter);
        }

        [Fact]
        public void ModuleChangedByACompositionUpdateIsReadAgainOnceThenCached()
        {
            // The list holds module names, so the entry is removed by the module's name, not by
            // "<func>+<category>"; otherwise it stays and every call re-reads the design.
            var ied = NewIed(Code18, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "ObjectTypeRIO", "RIO7_AD.xml"));
            var function = new NavigatorStructureObject(ied.Kernel, "BIO1", DataStructureObjectType.Function, ied);
            function.Dso.SetPropertyValue("FunctionID", "BIO1+Settings");
            var broker = (IPCMParameterTypeDataBroker)ied.PCMObjectType;
            IParameterTypeData first = broker.GetParameters(function)[0];
            // Naming BIO1 in the modified-module list forces the next call to read the design
            // again instead of using the cached objects.
            ied.SetPropertyValue("lstModifiedModulesDuringCUT", typeof(System.Collections.Generic.List<string>), new System.Collections.Generic.List<string> { "BIO1" });
            IParameterTypeData reread = broker.GetParameters(function)[0];
            Assert.NotSame(first, reread);
            // The third call returns the re-read object, so the entry was consumed and caching
            // resumes.
            Assert.Same(reread, broker.GetParameters(function)[0]);
        }

        /// <summary>
        /// A minimal tool whose Name "ICM" makes the store below count as one done by the migration
        /// tool.
        /// </summary>
        class IcmTool : IPCMTool
        {
            public string Caption { get { return "ICM"; } }
            public string Name { get { return "ICM"; } }
            public PCMToolType Type { get { return PCMToolType.Object; } }
        }

        [Fact]
        public void ProjectOpenSetsTheConnPackRevisionAndAStoreByIcmDropsTheCachedParameters()
        {
            var ied = NewIed(Code18, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "ObjectTypeRIO", "RIO7_AD.xml"));
            ied.Dso.SetPropertyValue("ConPackRevision", "1.6");
            ((IPCMProjectHooks)ied.PCMObjectType).ProjectOpen("", "P", "", HookPhase.POST);
            Assert.Equal("1.8", ied.Dso.GetPropertyValue("ConPackRevision"));
            ied.Kernel.ProjectDataServer.OpenProject("P");
            var function = new NavigatorStructureObject(ied.Kernel, "BIO1", DataStructureObjectType.Function, ied);
            function.Dso.SetPropertyValue("FunctionID", "BIO1+Settings");
            var broker = (IPCMParameterTypeDataBroker)ied.PCMObjectType;
            IParameterTypeData first = broker.GetParameters(function)[0];
            // Without a store, repeated calls return the same cached parameter object.
            Assert.Same(first, broker.GetParameters(function)[0]);
            ((ConfigurationDataServer)ied.Kernel.GetServiceTool("ConfigurationDataServer")).Store(ied, new IcmTool());
            // After a store by the ICM tool, the cached parameters are gone and a new object is
            // returned.
            Assert.NotSame(first, broker.GetParameters(function)[0]);
        }

        [Fact]
        public void HostsPaDSMemoryHandlingDropsTheCachedParameters()
        {
            var ied = NewIed(Code18, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "ObjectTypeRIO", "RIO7_AD.xml"));
            var function = new NavigatorStructureObject(ied.Kernel, "BIO1", DataStructureObjectType.Function, ied);
            function.Dso.SetPropertyValue("FunctionID", "BIO1+Settings");
            var broker = (IPCMParameterTypeDataBroker)ied.PCMObjectType;
            IParameterTypeData first = broker.GetParameters(function)[0];
            ((DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling.IPCMPaDSMemoryHandling)ied.PCMObjectType).ReleaseTypedataReferences(function);
            Assert.NotSame(first, broker.GetParameters(function)[0]);
        }

        [Fact]
        public void TextsAndCulturesComeFromThePackagesLanguageFolders()
        {
            var ied = NewIed(Code18);
            var localization = (IPCMLocalization_v3)ied.PCMObjectType;
            // A known key returns its text from the package's language folder; an unknown key such
            // as "Unknown" is expected back unchanged.
            Assert.Equal("Channel operation", localization.GetString("Operation", CultureInfo.GetCultureInfo("en-US"), Terminology.ANSI, ied));
            Assert.Equal("Unknown", localization.GetString("Unknown", CultureInfo.GetCultureInfo("en-US"), Terminology.IEC, ied));
            // Event descriptions are keyed by their text, so the key list is searched for "Filter
            // time".
            Assert.Contains("Filter time", ((IPCMLanguageMappingBroker)localization).GetCommunicationEventDescriptions(CultureInfo.GetCultureInfo("en-US"), "IEC").Keys.Cast<string>());
        }

        [Fact]
        public void HealthIsUpWhenTheIpAnswersAndDownWithoutIp()
        {
            var ied = NewIed(Code18);
            var status = (IPCMIEDConnectionStatus)ied.PCMObjectType;
            // The loopback address answers on this machine, so the status is expected to be
            // connected and UP. An empty IP gives not connected and DOWN.
            ied.Dso.SetPropertyValue("IP", "127.0.0.1");
            Assert.True(status.GetConnectionStatus(ied));
            Assert.Equal(DRAVEVIO.PCM.PCMInterfaces.Communication.IEDHealthStatus.UP, status.GetIEDHealth(ied));
            ied.Dso.SetPropertyValue("IP", "");
            Assert.False(status.GetConnectionStatus(ied));
            Assert.Equal(DRAVEVIO.PCM.PCMInterfaces.Communication.IEDHealthStatus.DOWN, status.GetIEDHealth(ied));
        }

        [Fact]
        public void DispatchersHandedOutFollowTheIedAndFrameVersions()
        {
            var ied = NewIed(Code18);
            object type = ied.PCMObjectType;
            // The dispatcher class is checked by name: a 1.8 IED gets the _v6 CDS dispatcher and,
            // by default, the plain ACT dispatcher.
            Assert.Equal("CDSTypeDataDispatcherRIO_v6", ((IPCMCDSTypeDataBroker)type).GetCDSTypeData(ied).GetType().Name);
            Assert.Equal("ACTDispatcher", ((IPCMACTDispatcherBroker)type).GetPCMACTDispatcher(ied).GetType().Name);
            // Setting the frame version to 4.8 switches the ACT dispatcher to ACTDispatcherV4.
            ied.Kernel.PCMFrameVersion = new Version(4, 8);
            Assert.Equal("ACTDispatcherV4", ((IPCMACTDispatcherBroker)type).GetPCMACTDispatcher(ied).GetType().Name);
            Assert.Equal("SCLTypeData_9", ((ISCLTypeDataBroker)type).GetSCLTypeData(ied).GetType().Name);
            var old = NewIed(Code16);
            // The object type from the 1.8 IED gives the older CDS dispatcher for the 1.6 IED, so
            // the choice follows the IED passed, not the object it was fetched from.
            Assert.Equal("CDSTypeDataDispatcherRIO", ((IPCMCDSTypeDataBroker)type).GetCDSTypeData(old).GetType().Name);
        }

        /// <summary>Does the user's part once on the first form of type T the code shows (the test thread's message loop).</summary>
        internal static Timer WhenShown<T>(Action<T> user) where T : Form
        {
            // This is the Windows Forms timer, so each tick runs on the creating thread and only
            // while that thread pumps messages. It polls every 200 ms.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                // Only visible forms count. The timer stops before user runs, so user acts once
                // even if the form stays open.
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form != null) { timer.Stop(); user(form); }
            };
            timer.Start();
            // The caller disposes the timer, normally with using. Until then it keeps polling if
            // no form of type T appears.
            return timer;
        }

        [Fact]
        public void ExportVerbStoresTheExportStateAndFolderOfTheCheckedDevicesOfTheSameType()
        {
            var ied = NewIed(Code18);
            // A second IED under the same parent but of another object type; the export verb must
            // leave its properties untouched.
            var other = new NavigatorStructureObject(ied.Kernel, "REF1", DataStructureObjectType.IED, (NavigatorStructureObject)ied.GetParent()) { PCMObjectType = new PCMObjectTypeInfo("REF615", DataStructureObjectType.IED) };
            using (WhenShown<ExportConfigurationWindow>(window =>
            {
                // Checks every node on the third level of the tree, the children of the first
                // node's first child, then sets the target folder and confirms.
                foreach (TreeNode node in ((TreeView)window.Controls.Find("treeView", true)[0]).Nodes[0].Nodes[0].Nodes) node.Checked = true;
                window.Controls.Find("txtDirectory", true)[0].Text = temp;
                ((Button)window.Controls.Find("btnOk", true)[0]).PerformClick();
            }))
                ied.PCMObjectType.GetVerbs(ied).Last().PerformClick(ied);
            object state = null, folder = null;
            // The IED is expected to hold both the checked state and the chosen folder afterwards.
            Assert.True(ied.TryGetPropertyValue("ExportConfigurationFilesChecked", ref state) && (bool)state);
            Assert.True(ied.TryGetPropertyValue("ExportConfigurationDirectoryPath", ref folder) && (string)folder == temp);
            Assert.False(other.TryGetPropertyValue("ExportConfigurationFilesChecked", ref state));
        }

        [Fact]
        public void NewIedWhoseWizardIsCancelledIsDeletedButNotInACompositionUpdate()
        {
            var ied = NewIed(Code18);
            ((NavigatorStructureObject)ied.GetParent()).Attributes["DataModelVersion"] = "BayObjBased";
            var hooks = (IPCMStructureHooks)ied.PCMObjectType;
            Action run = () =>
            {
                // run starts its timer only after the code that opens the wizard has returned. It
                // pumps messages for up to 30 seconds until the wizard has been seen and no wizard
                // is open, cancelling it on first sight.
                bool shown = false;
                using (WhenShown<PCMConfigurationWizard>(frame => { shown = true; frame.wizardControl.CancelButton.PerformClick(); }))
                    for (DateTime until = DateTime.Now.AddSeconds(30); DateTime.Now < until && !(shown && !Application.OpenForms.OfType<PCMConfigurationWizard>().Any()); System.Threading.Thread.Sleep(20))
                        Application.DoEvents();
            };
            ied.PCMObjectType.GetVerbs(ied)[1].PerformClick(ied);
            run();
            // After cancelling the wizard opened by the second verb, the IED is expected to remain
            // in the active structure.
            Assert.NotNull(ied.Kernel.Navigator.ActiveStructure.GetObject(ied.GuidValue));
            ied.Dso.SetPropertyValue("IsCompositionUpdateTool", true);
            // The create hooks run PRE and then POST. The flag is expected to be reset to false on
            // the IED and not copied to the parent.
            hooks.ObjectCreate(ied.GetParent(), ied, HookPhase.PRE);
            hooks.ObjectCreate(ied.GetParent(), ied, HookPhase.POST);
            Assert.False((bool)ied.Dso.GetPropertyValue("IsCompositionUpdateTool"));
            Assert.False(ied.GetParent().Dso.HasProperty("IsCompositionUpdateTool"));
            run();
            // This time cancelling the wizard is expected to delete the IED from the active
            // structure.
            Assert.Null(ied.Kernel.Navigator.ActiveStructure.GetObject(ied.GuidValue));
        }

        [Fact]
        public void ImportFromTheWizardGoesThroughTheSclHandlerAndKeepsTheIp()
        {
            var ied = NewIed(Code18);
            ied.Kernel.AddToolDescriptorInstance("SCLHandler", new SCLHandler());
            ied.StructureType = DataStructureType.ApplicationFunctionLogic;
            // The IP is set before the import so the final assert shows that the import leaves it
            // unchanged.
            ied.Dso.SetPropertyValue("RevisionRIO", "G");
            ied.Dso.SetPropertyValue("IP", "127.0.0.1");
            string file = Path.Combine(temp, "RIO7.cid"), exported = Path.Combine(temp, "exported.cid");
            // The CID is copied into the temp folder, which NewIed already created, so the import
            // works on a copy of the test data.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "ObjectTypeRIO", "RIO7.cid"), file);
            ((IPCMConfigurationWizardBroker)ied.PCMObjectType).ImportConfigurationFromWizard(ied, file);
            ((IPCMSCLHandler)ied.Kernel.GetToolDescriptorInstance("SCLHandler")).ExportSCL(ied, exported);
            // The exported SCL is expected to have exactly one AccessPoint, named "LD0".
            Assert.Equal(new[] { "LD0" }, System.Xml.Linq.XDocument.Load(exported).Descendants().Where(e => e.Name.LocalName == "AccessPoint").Select(e => (string)e.Attribute("name")));
            Assert.Equal("127.0.0.1", ied.Dso.GetPropertyValue("IP"));
        }
    }
}
