/*
 * Tests that the migration interface handed out by ObjectTypeRIO moves an IED to version 1.8. The
 * test builds a kernel with the configuration and SCL data servers, a project, system, bay and IED
 * tree, and hardware module types. It then loads a CID file into the SCL server and gives the
 * IED's configuration model one application and one DIM module. Next it calls the migration steps
 * in the order the migration tool uses them. Finally it checks the new order code, hardware
 * modules, exported SCL, version state and module order codes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.ObjectTypes.RIO;
using DRAVEVIO.PCM.Tools.ICMInterfaces;
using Xunit;

namespace RIO.Tests
{
    /// <summary>The RIO ICM dispatcher: an IED of version 1.7 migrated to 1.8 as the host's migration tool runs it
    /// (the dispatcher handed out by ObjectTypeRIO).</summary>
    public class ICMDispatcherTests
    {
        /// <summary>
        /// Each test instance gets its own folder under the system temp path, so PCM data of other
        /// runs does not mix with this one.
        /// </summary>
        readonly string temp = Path.Combine(Path.GetTempPath(), "RIOICM_" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void IedOfVersion17IsMigratedTo18WithTheModulesAndModuleOrderCodesOfTheNewVersion()
        {
            var kernel = new PCMKernel(Path.Combine(temp, "PCMData"));
            var cds = new ConfigurationDataServer();
            kernel.AddServiceTool("ConfigurationDataServer", cds);
            var sds = new SCLDataServer();
            kernel.AddServiceTool("SCLDataServer", sds);
            // The IED's parent chain is Bay1, then the system Substation1, then the project
            // Project1, each parent passed as the last constructor argument.
            var system = new NavigatorStructureObject(kernel, "Substation1", DataStructureObjectType.System, new NavigatorStructureObject(kernel, "Project1", DataStructureObjectType.ParentProject));
            var ied = new NavigatorStructureObject(kernel, "RIO1", DataStructureObjectType.IED, new NavigatorStructureObject(kernel, "Bay1", DataStructureObjectType.BAY, system));
            ied.Dso.SetPropertyValue("IEDType", "RIO600");
            ied.Dso.SetPropertyValue("SCLTechnicalKey", "RIO1");
            // The pre-migration order code has "F" at index 8. After SetCurrentIEDVersion the test
            // expects "G" there ("LAFBA" becomes "LAGBA").
            ied.Dso.SetPropertyValue("OrderCode", "---AA-LAFBA-CA-------------------------");
            ied.Dso.SetPropertyValue("ConPackRevision", "1.8");
            // Module order codes keyed by slot number; after migration the test expects "LAB-1"
            // and "FFAC-2" to become "LAG-1" and "FFAD-2".
            ied.SetPropertyValue("moduleOrderCodes", typeof(Dictionary<int, string>), new Dictionary<int, string> { { 1, "LAB-1" }, { 2, "FFAC-2" } });
            ied.AssignObjectType(new ObjectTypeRIO());
            // VariantName is characters 4 to 6 of the module name, e.g. "LD0.DIM1".Substring(4, 3)
            // gives "DIM".
            foreach (string module in new[] { "LD0.DIM1", "LD0.BIO1", "LD0.AIM1" })
                cds.TypeSystem.AddHardwareModuleType(new CdsType(module, module) { VariantName = module.Substring(4, 3) });
            // The CID file comes from the Data/ICM folder of the test output and is loaded under
            // the technical key "RIO1" set above.
            sds.Load(ied, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "ICM", "RIO1.cid"), "RIO1");
            CdsIED model = cds.GetIED(ied);
            model.AddApplication("Application");
            // The IED starts with a single DIM module in slot 2, so the module assert below shows
            // that migration removed it rather than only adding modules.
            model.AddHardwareModule("DIM", 2, (CdsType)cds.TypeSystem.LookupHwModTypeDescriptor("LD0.DIM1")).ModuleIdentifier = "LD0.DIM1";
            // Both casts throw InvalidCastException if the object type does not implement
            // ICMBroker or its migration object lacks the V4 interface.
            var icm = (IIEDConfigurationMigration_V4)((ICMBroker)ied.PCMObjectType).GetIEDConfigurationMigration();

            // The steps run in the migration tool's order: supported versions, prepare, set
            // version, complete the update. The prepare, set-version and complete steps are each
            // expected to return true.
            Assert.Equal(new[] { "1.8" }, icm.GetSupportedIEDVersions(ied));
            Assert.True(icm.PrepareForMigration(ied));
            Assert.True(icm.SetCurrentIEDVersion(ied, "1.8"));
            Assert.Equal("---AA-LAGBA-CA-------------------------", ied.Dso.GetPropertyValue("OrderCode"));
            Assert.True(icm.CompleteConfigurationUpdate(ied));
            // The products file of 1.8 (package data) lists BIO and AIM at positions 1 and 2: DIM goes, both come.
            Assert.Equal(new[] { "BIO 1", "AIM 2" }, model.Housing.HardwareModules.Select(m => m.Name + " " + m.SlotIdentifier));
            // The IED's SCL exported, given the services of the 1.8 AD file and the new configVersion, and imported again.
            var scl = sds.GetSCL(ied).Descendants().First(e => e.Name.LocalName == "IED");
            Assert.Equal("G", (string)scl.Attribute("configVersion"));
            Assert.Equal("8", (string)scl.Descendants().First(e => e.Name.LocalName == "GOOSE").Attribute("max"));
            Assert.False(icm.IEDConfigurationMigrationCompleted(ied, true));
            Assert.Equal("1.8", icm.GetCurrentIEDVersion(ied));
            // ICMInProgress is static, so it is shared by every test in the process; it is
            // expected to be false again once migration is done.
            Assert.False(ConPackUtilitiesRIO.ICMInProgress);
            object codes = null;
            // TryGetPropertyValue fills codes through ref. The values are then compared in the
            // dictionary's enumeration order, slot 1 before slot 2.
            ied.TryGetPropertyValue("moduleOrderCodes", ref codes);
            Assert.Equal(new[] { "LAG-1", "FFAD-2" }, ((Dictionary<int, string>)codes).Values);
        }
    }
}
