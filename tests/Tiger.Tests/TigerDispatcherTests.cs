/*
 * Tests the CDS type data, SCL dispatcher, SCL type data and SMT capability that an IED's object
 * type hands out through its broker interfaces. Each test builds a fresh kernel and an
 * Application, Unit and IED tree with NewIed. NewIedWithDesign also copies a test data file into
 * the imported-design folder and names it in the IED's ConfigFileName property, so the brokers
 * work from that file. Written files are loaded back as XML and checked by counting elements or
 * reading attributes, and built types are checked through their properties.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using IPCMCDSTypeData = DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS.IPCMCDSTypeData;
using IPCMCDSTypeDataBroker = DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS.IPCMCDSTypeDataBroker;
using DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability;
using Xunit;

namespace Tiger.Tests
{
    /// <summary>The CDS, SCL and SMT dispatchers as the Tiger IED's object type hands them out.</summary>
    public class TigerDispatcherTests
    {
        /// <summary>
        /// Each call roots a new kernel at a temp folder named by a new GUID, so no two IEDs share
        /// a data location. The IED hangs under a unit under an application, gets the object type
        /// first, and then gets a fixed IED type, the caller's order code and SCL Edition 2.
        /// </summary>
        static NavigatorStructureObject NewIed(string orderCode)
        {
            var kernel = new PCMKernel(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
            var application = new NavigatorStructureObject(kernel, "Application", DataStructureObjectType.Application);
            var unit = new NavigatorStructureObject(kernel, "Unit", DataStructureObjectType.SubStationUnit, application);
            var ied = new NavigatorStructureObject(kernel, "REF1", DataStructureObjectType.IED, unit);
            ied.AssignObjectType(new ObjectTypeTiger());
            ied.Dso.SetPropertyValue("IEDType", "REF615R");
            ied.Dso.SetPropertyValue("OrderCode", orderCode);
            ied.SetSclEdition(SclEdition.Scl61850Editions.Edition2);
            return ied;
        }

        /// <summary>The IED with the given application design installed as its imported design.</summary>
        internal static NavigatorStructureObject NewIedWithDesign(string adFile)
        {
            var ied = NewIed("HBFAAAAANBE1BAN1XE");
            // The target is the kernel's data location plus the IED type set by NewIed and a fixed
            // version folder, keeping only the file name. The data location is new for each IED,
            // so File.Copy, which does not overwrite, finds no file there.
            string target = Path.Combine(ied.Kernel.PCMDataLocation, "FIConPackImportedCID", "REF615R", "Application Designs", "4.0", Path.GetFileName(adFile));
            // Creates every missing folder in the chain, because File.Copy throws when the target
            // folder does not exist.
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(adFile, target);
            // Only the bare file name is stored, which matches the name the file was given in the
            // design folder.
            ied.SetPropertyValue("ConfigFileName", typeof(string), Path.GetFileName(adFile));
            return ied;
        }

        /// <summary>
        /// Test data is found relative to the test assembly's base directory, under Data/CDS here
        /// and Data/SCL below.
        /// </summary>
        static string Data(string name) { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "CDS", name); }
        static string SclData(string name) { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "SCL", name); }

        /// <summary>
        /// XmlDocument.Load throws if the file is missing or is not well-formed XML, so a bad file
        /// fails the test at this point.
        /// </summary>
        static XmlDocument Load(string file) { var d = new XmlDocument(); d.Load(file); return d; }

        [Fact]
        public void SclReadOfflineGivesTheConfigurationPrunedAndWithClientReferences()
        {
            var ied = NewIedWithDesign(SclData("station.scd"));
            // ReadIEDSCL returns a FileInfo for the file it wrote, which is then loaded as XML.
            FileInfo file = ((ISCLDispatcherBroker)ied.PCMObjectType).GetDispatcher().ReadIEDSCL(ied);
            XmlDocument d = Load(file.FullName);
            // LNodes of LNs not in the file (PDIF1, the IED REF9) are pruned from the single line diagram
            Assert.Equal(1, d.GetElementsByTagName("LNode", "*").Count);
            // the report client becomes the IHMI LN of a client IED added to the file
            Assert.Equal("IHMI", ((XmlElement)d.GetElementsByTagName("ClientLN", "*")[0]).GetAttribute("lnClass"));
            // The configured IED plus the client IED that the read added.
            Assert.Equal(2, d.GetElementsByTagName("IED", "*").Count);
            // No FB element is left in that namespace.
            Assert.Equal(0, d.GetElementsByTagName("FB", "tACT.dravevio.com").Count);
            // local-name() matches the DAI whatever namespace prefix the file uses.
            Assert.Equal("direct-with-normal-security", d.SelectSingleNode("//*[local-name()='DAI'][@name='ctlModel']").InnerText);
        }

        [Fact]
        public void SclReadOfflineGivesNoFileWhenTheIedHasNoConfiguration()
        {
            // an IED whose configuration was never made: the read fails and no file is handed out
            var ied = NewIed("HBFAAAAANBE1BAN1XE");
            Assert.Null(((ISCLDispatcherBroker)ied.PCMObjectType).GetDispatcher().ReadIEDSCL(ied));
        }

        [Fact]
        public void DataSetLnDefinitionsKeepTheAccessPointsClockAndRouterFlags()
        {
            var ied = NewIedWithDesign(SclData("station.scd"));
            // The POU has a null parent and serves only to create a function block whose type name
            // matches the LN in the file. Single() also checks that exactly one access point
            // definition comes back.
            var function = new CdsPOU(null).AddFunctionBlock("LD0.PHLPTOC1", new CdsType("LD0.PHLPTOC1", "LD0.PHLPTOC1"));
            var ap = ((ISCLTypeDataBroker)ied.PCMObjectType).GetSCLTypeData(ied).GetDataSetLNDefinitions(ied, function).Single();
            // AccessPoint AP1 has clock="true" and no router
            Assert.True(ap.IsClock);
            Assert.False(ap.IsRouter);
            // The cast reaches the logical device tree. First() takes the first LN, which is
            // expected to hold the only data set.
            var ln0 = ((IAccessPointServerDefinition)ap).LogicalDevices.Single().LogicalNodes.First();
            Assert.Equal("DS1", ln0.DataSets.Single().Name);
        }

        [Fact]
        public void SclWriteMakesTheDeviceFileBesideTheGivenOne()
        {
            var ied = NewIedWithDesign(SclData("station.scd"));
            string given = Path.Combine(ied.Kernel.PCMDataLocation, "given.scd");
            File.Copy(SclData("station.scd"), given);
            ((ISCLDispatcherBroker)ied.PCMObjectType).GetDispatcher().WriteIEDSCL(ied, new FileInfo(given));
            // The written file sits in the same folder as the given file, with "_" added before
            // the extension: given.scd becomes given_.scd.
            XmlDocument d = Load(Path.Combine(ied.Kernel.PCMDataLocation, "given_.scd"));
            // The sum is zero only when neither element is present.
            Assert.Equal(0, d.GetElementsByTagName("Substation", "*").Count + d.GetElementsByTagName("DataTypeTemplates", "*").Count);
            Assert.Equal(0, d.GetElementsByTagName("FB", "tACT.dravevio.com").Count);
        }

        [Fact]
        public void CdsTypeDataBuildsFunctionBlockTypesFromTheApplicationDesign()
        {
            var ied = NewIedWithDesign(Data("tiger_ad.xml"));
            IPCMCDSTypeData typeData = ((IPCMCDSTypeDataBroker)ied.PCMObjectType).GetCDSTypeData(ied);
            // InitializeTypeData has to run and return true before FunctionBlockTypes is read.
            Assert.True(typeData.InitializeTypeData(ied));
            // ToDictionary throws on a duplicate InternalTypeName, so this line also checks that
            // the names are unique.
            var blocks = typeData.FunctionBlockTypes.Values.Cast<IFunctionBlockType>().ToDictionary(f => f.InternalTypeName);
            // Sorting makes the check independent of the collection's enumeration order.
            Assert.Equal(new[] { "AND", "LD0.LEDGGIO1", "LD0.PHLPTOC1" }, blocks.Keys.OrderBy(k => k));
            Assert.True(blocks["LD0.LEDGGIO1"].IsSystemFunction);
            Assert.Equal("Protection", blocks["LD0.PHLPTOC1"].CategoryName);
            Assert.Equal(new[] { "OPERATE", "START" }, blocks["LD0.PHLPTOC1"].GetSignalTypeDescriptors(Direction.Output).Select(s => s.Name));
            Assert.Equal(LogicType.AND, blocks["AND"].LogicType);
            // the function's guid comes from the package's TempGuidStorage.xml
            Assert.Equal(new Guid("0c3a1f6e-7d59-4a5b-9c1e-2f6b8d4e1a01"), typeData.FunctionTypeEnums.GetObjectId(typeData.FunctionTypeEnums.GetIndex("PHLPTOC")));
        }

        [Fact]
        public void SystemFunctionsAreBuiltForAnAnsiIedOnAnOldFrame()
        {
            // PCM frame 2.1 gets the first function block type version; the ANSI IED's system
            // function was lost when the v1 branch read the (unset) v2 type
            var ied = NewIedWithDesign(Data("tiger_ad.xml"));
            // The frame version is set before GetCDSTypeData, so the type data is built for frame
            // 2.1.
            ied.Kernel.PCMFrameVersion = new Version(2, 1);
            IPCMCDSTypeData typeData = ((IPCMCDSTypeDataBroker)ied.PCMObjectType).GetCDSTypeData(ied);
            typeData.InitializeTypeData(ied);
            // Single() proves that exactly one system function was built.
            var system = typeData.FunctionBlockTypes.Values.Cast<IFunctionBlockType>().Single(f => f.IsSystemFunction);
            Assert.Equal("LD0.LEDGGIO1", system.InternalTypeName);
            // The system function has to be a first-version type, not FunctionBlockType_v2.
            Assert.IsNotType<DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS.FunctionBlockType_v2>(system);
        }

        [Fact]
        public void SmtCapabilityGivesTheGridsOfTheIedVersion()
        {
            var ied = NewIed("HBFAAAAANBE1BAN1XE");
            // Frame 2.8 is below 2.9, so the first grid must not offer composite function blocks.
            ied.Kernel.PCMFrameVersion = new Version(2, 8);
            var grids = ((IPCMSMTCapabilityBroker)ied.PCMObjectType).PCMCapability().GetSMTGridSettings(ied);
            // Grids come ordered 10 then 20, so index 1 is the GOOSE grid.
            Assert.Equal(new[] { 10, 20 }, grids.Select(g => g.GridOrder));
            Assert.Equal("GOOSE", grids[1].GridName);
            Assert.False(grids[1].BinaryGrid);
            Assert.Equal(new[] { typeof(IGooseReceiveLogicalDevice) }, grids[1].SourceModuleTypes);
            Assert.Equal(Quantity.Unlimited, grids[1].SourceQuantity);
            // The target quantity combines two flags, while the source is Unlimited only.
            Assert.Equal(Quantity.Many | Quantity.Unlimited, grids[1].TargetQuantity);
            // composite function blocks only from PCM frame 2.9
            Assert.Equal(new[] { typeof(IHardwareModule), typeof(IFunctionBlock) }, grids[0].SourceModuleTypes);
        }
    }
}
