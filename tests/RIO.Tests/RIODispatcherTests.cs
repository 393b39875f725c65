/*
 * Tests the RIO dispatchers on IEDs built under a Bay of a project, the order code's version
 * letter choosing the IED version (G 1.8, E 1.6, A 1.0). SCL type-data tests load the sample
 * RIO1.cid, often after a string Replace that adds or changes one element, and check the SCL files
 * SCLTypeDataRIO writes. ProgressDialog is internal to the dispatcher assembly, so it is created
 * and driven through reflection. The last two tests check that reading from an IED with no device
 * connection is refused by the transaction and parameter dispatchers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.RIO.ParameterDispatcher;
using DRAVEVIO.PCM.ObjectTypes.RIO.SCLDispatcher;
using DRAVEVIO.PCM.ObjectTypes.RIO.SMTCapability;
using DRAVEVIO.PCM.ObjectTypes.RIO.TransactionDispatcher;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.CRW;
using DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability;
using Xunit;

namespace RIO.Tests
{
    /// <summary>The RIO dispatchers: SMT capability (SMTCapabilityRIO), SCL type data (SCLTypeDataRIO), transaction (TransactionDispatcherRIO), parameters (ParameterDispatcherRIO).</summary>
    public class RIODispatcherTests
    {
        readonly string temp = Path.Combine(Path.GetTempPath(), "RIODisp_" + Guid.NewGuid().ToString("N"));

        NavigatorStructureObject NewIed(string orderCode)
        {
            var kernel = new PCMKernel(Path.Combine(temp, "PCMData"));
            var project = new NavigatorStructureObject(kernel, "Substation1", DataStructureObjectType.ParentProject);
            var ied = new NavigatorStructureObject(kernel, "RIO1", DataStructureObjectType.IED, new NavigatorStructureObject(kernel, "Bay", DataStructureObjectType.Bay, project));
            ied.Dso.SetPropertyValue("IEDType", "RIO600");
            ied.Dso.SetPropertyValue("SCLTechnicalKey", "RIO1");
            ied.Dso.SetPropertyValue("OrderCode", orderCode);
            ied.AssignObjectType(new DRAVEVIO.PCM.ObjectTypes.RIO.ObjectTypeRIO());
            return ied;
        }

        [Fact]
        public void SmtGridsAreThoseOfTheIedVersionOrOfTheNearestLowerVersion()
        {
            // G: IED 1.8 has its own entry (two grids); E: IED 1.6 falls back to the 1.5 entry.
            List<IPCMSMTGridSettings> grids = new SMTCapabilityRIO().GetSMTGridSettings(NewIed("---AA-LAGBA-CA-------------------------"));
            // Grids come ordered by GridOrder, 10 then 20.
            Assert.Equal(new[] { 10, 20 }, grids.Select(g => g.GridOrder));
            // The second grid takes its sources only from GOOSE receive logical devices.
            Assert.Equal(new[] { typeof(IGooseReceiveLogicalDevice) }, grids[1].SourceModuleTypes);
            Assert.Equal(Quantity.Many | Quantity.One, grids[0].SourceQuantity);
            // Version E (IED 1.6) has no entry of its own, so the single grid of the 1.5 entry is
            // used.
            Assert.Single(new SMTCapabilityRIO().GetSMTGridSettings(NewIed("---AA-LAEBA-CA-------------------------")));
        }

        [Fact]
        public void LnTypeSclHoldsTheLnTypeWithTheTypesItUses()
        {
            var ied = NewIed("---AA-LAGBA-CA-------------------------");
            var doc = new XmlDocument();
            doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "RIO1.cid"));
            var tempFolders = new List<string>();
            // The constructor takes the list of temp folders by ref; the same document is passed
            // for both SCL arguments.
            var typeData = new SCLTypeDataRIO(ied, ref tempFolders, doc, doc);
            // The written file holds the LN type with only the DO types it refers to, SPS_T here,
            // under DataTypeTemplates.
            FileInfo file = typeData.GetLNTypeSCL(ied, "GGIO_T");
            Assert.Equal(new[] { "LNodeType GGIO_T", "DOType SPS_T" }, XDocument.Load(file.FullName).Descendants()
                .Where(e => e.Parent != null && e.Parent.Name.LocalName == "DataTypeTemplates").Select(e => e.Name.LocalName + " " + (string)e.Attribute("id")));
            // An LN type the document lacks gives null rather than a file.
            Assert.Null(typeData.GetLNTypeSCL(ied, "MMXU_T"));
        }

        [Fact]
        public void DataSetLnDefinitionsKeepTheAccessPointsClockAndRouterFlags()
        {
            // IED 1.0 reads the access point from the file: clock="true", no router
            var ied = NewIed("---AA-LAABA-CA-------------------------");
            var doc = new XmlDocument();
            // The access point S1 gets clock="true" in the text before parsing; it has no router
            // attribute.
            doc.LoadXml(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "RIO1.cid")).Replace("<AccessPoint name=\"S1\"", "<AccessPoint name=\"S1\" clock=\"true\""));
            var tempFolders = new List<string>();
            // A block named by its logical device and LN, with no owning POU.
            var function = new CdsPOU(null).AddFunctionBlock("LD0.DIGGIO1", new CdsType("LD0.DIGGIO1", "LD0.DIGGIO1"));
            // Exactly one access-point definition is expected for the block.
            var ap = new SCLTypeDataRIO(ied, ref tempFolders, doc, doc).GetDataSetLNDefinitions(ied, function).Single();
            Assert.True(ap.IsClock);
            Assert.False(ap.IsRouter);
        }

        [Fact]
        public void LnInstanceSclOfABlockWithoutItsLDeviceLeavesTheFunctionFileAsItWas()
        {
            var ied = NewIed("---AA-LAGBA-CA-------------------------");
            var doc = new XmlDocument();
            doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "RIO1.cid"));
            var tempFolders = new List<string>();
            Directory.CreateDirectory(temp);
            string functionFile = Path.Combine(temp, "function.cid");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "RIO1.cid"), functionFile);
            // LD1 is not a logical device of the sample, so nothing can be taken for this block.
            var function = new CdsPOU(null).AddFunctionBlock("LD1.DIGGIO1", new CdsType("LD1.DIGGIO1", "LD1.DIGGIO1"));
            FileInfo file = new SCLTypeDataRIO(ied, ref tempFolders, doc, doc).GetLNInstanceValSCL(ied, function, new FileInfo(functionFile));
            // The given function file is handed back as the result.
            Assert.Equal(functionFile, file.FullName);
            Assert.Equal(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "RIO1.cid")), File.ReadAllText(functionFile));
        }

        [Fact]
        public void LnInstanceSclTakesTheSettingControlOfAnLn0WithoutDataSetOrDoiOfTheBlock()
        {
            var ied = NewIed("---AA-LAGBA-CA-------------------------");
            var doc = new XmlDocument();
            // The Health DOI of LN0 is replaced by a SettingControl, leaving LN0 without DataSet
            // or DOI.
            doc.LoadXml(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "RIO1.cid")).Replace("<DOI name=\"Health\" />", "<SettingControl numOfSGs=\"1\" />"));
            var tempFolders = new List<string>();
            // XGGIO9 has no LN of its own in the sample, so only LN0's content matters here.
            var function = new CdsPOU(null).AddFunctionBlock("LD0.XGGIO9", new CdsType("LD0.XGGIO9", "LD0.XGGIO9"));
            FileInfo file = new SCLTypeDataRIO(ied, ref tempFolders, doc, doc).GetLNInstanceValSCL(ied, function, new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "RIO1.cid")));
            // Of LN0's children only SettingControl is carried into the result.
            Assert.Equal(new[] { "SettingControl" }, XDocument.Load(file.FullName).Descendants().Where(e => e.Name.LocalName == "LN0").Elements().Select(e => e.Name.LocalName));
        }

        [Fact]
        public void LnInstanceSclCopiesAnLnTypeSharedByTwoLnsOnce()
        {
            var ied = NewIed("---AA-LAGBA-CA-------------------------");
            var doc = new XmlDocument();
            // Inserts a second GGIO LN, prefix DI and instance 2, before LPHD, using the same
            // lnType GGIO_T as DIGGIO1.
            doc.LoadXml(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "RIO1.cid")).Replace("<LN lnClass=\"LPHD\"", "<LN prefix=\"DI\" lnClass=\"GGIO\" inst=\"2\" lnType=\"GGIO_T\" /><LN lnClass=\"LPHD\""));
            var tempFolders = new List<string>();
            Directory.CreateDirectory(temp);
            string functionFile = Path.Combine(temp, "function.cid");
            // The edited document is saved as the function file so both inputs hold the extra LN.
            doc.Save(functionFile);
            var function = new CdsPOU(null).AddFunctionBlock("LD0.DIGGIO1", new CdsType("LD0.DIGGIO1", "LD0.DIGGIO1"));
            FileInfo file = new SCLTypeDataRIO(ied, ref tempFolders, doc, doc).GetLNInstanceValSCL(ied, function, new FileInfo(functionFile));
            // GGIO_T appears once although two LNs use it, between the LLN0 and LPHD types.
            Assert.Equal(new[] { "LLN0_T", "GGIO_T", "LPHD_T" }, XDocument.Load(file.FullName).Descendants().Where(e => e.Name.LocalName == "LNodeType").Select(e => (string)e.Attribute("id")));
        }

        /// <summary>
        /// Looked up by its full name from the dispatcher assembly, since it is not public.
        /// </summary>
        static readonly Type ProgressDialogType = typeof(ParameterDispatcherRIO).Assembly.GetType("DRAVEVIO.PCM.ObjectTypes.RIO.ParameterDispatcher.ProgressDialog");

        [Fact]
        public void ProgressDialogPausedByAWorkerWhileItsTimerTicksIsHidden()
        {
            bool hidden = false;
            // The dialog lives on its own thread with its own message pumping, as a UI thread
            // would.
            var ui = new Thread(() =>
            {
                using (var dialog = (Form)Activator.CreateInstance(ProgressDialogType, "Rebooting", "Please wait"))
                {
                    dialog.Show();
                    // Paused is set from a second thread, not the dialog's own.
                    var worker = new Thread(() => ProgressDialogType.GetProperty("Paused").SetValue(dialog, true)) { IsBackground = true };
                    worker.Start();
                    // Gives the worker time so the tick below lands while Paused is being set.
                    Thread.Sleep(500);
                    // The timer's tick comes while the worker sets Paused.
                    ProgressDialogType.GetMethod("TickEventHandler", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { null, EventArgs.Empty });
                    while (worker.IsAlive) Application.DoEvents();
                    // Read once the worker is done and its messages pumped; a paused dialog is
                    // expected to be hidden.
                    hidden = !dialog.Visible;
                }
            }) { IsBackground = true };
            ui.Start();
            Assert.True(ui.Join(TimeSpan.FromSeconds(20)));
            Assert.True(hidden);
        }

        [Fact]
        public void ProgressDialogClosesOnlyOnceItIsDone()
        {
            using (var dialog = (Form)Activator.CreateInstance(ProgressDialogType, "Rebooting", "Please wait"))
            {
                dialog.Show();
                // Closing before ShowDone is refused, so the form is not disposed.
                dialog.Close();
                Assert.False(dialog.IsDisposed);
                ProgressDialogType.GetMethod("ShowDone").Invoke(dialog, null);
                dialog.Close();
                // After ShowDone the close goes through, and a form opened with Show is disposed
                // on close.
                Assert.True(dialog.IsDisposed);
            }
        }

        [Fact]
        public void ReadOfAnOfflineIedIsRefusedAlsoInDebugMode()
        {
            var ied = NewIed("---AA-LAGBA-CA-------------------------");
            // Debug mode does not change the outcome: the offline read still throws.
            ied.Kernel.DebugModeEnabled = true;
            var e = Assert.Throws<CommonReadWriteException>(() => new TransactionDispatcherRIO().BeginReadTransaction(ied));
            Assert.Equal(CommonReadWriteException.ExceptionSeverity.Transaction, e.Severity);
        }

        [Fact]
        public void ParameterReadOfAnOfflineIedStops()
        {
            var ied = NewIed("---AA-LAGBA-CA-------------------------");
            var dispatcher = new ParameterDispatcherRIO(ied);
            ParameterJobStatus? status = null;
            // The handler records the job status the dispatcher reports.
            dispatcher.ParameterJobReadyEvent += (s, d) => status = s;
            // Beginning a session on an IED with no device is cancelled with an exception.
            Assert.Throws<BeginSessionCancelledException>(() => dispatcher.BeginSession(ied));
            // A read job started after the refused session is still answered through the event.
            dispatcher.StartParameterReadJob(new[] { new PCMParameterDescription("General.IEDName", "") }, ParameterJobControl.SyncNoSubstitution, new IEditedParameter[0]);
            // Checked right after the call, so the Stopped status is reported before
            // StartParameterReadJob returns.
            Assert.Equal(ParameterJobStatus.Stopped, status);
        }
    }
}
