/*
 * Tests the RIO CDS type data, the configuration dispatcher and the CDS XML helper against a small
 * IED built in a temporary kernel folder. NewIedWithDesign builds the project, station, bay and
 * IED chain, sets the IED's type properties and copies an application design file into the kernel
 * data folder, and the type-data and dispatcher tests start from it. The dispatcher tests compare
 * an offline IED with one made online through a communication manager, Ready status and a local
 * FTP server holding the device configuration.
 */
using System;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.Communication.ICommunicationManager;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Device;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.RIO.CDS;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.Utility.Exceptions;
using Xunit;

namespace RIO.Tests
{
    /// <summary>The RIO CDS type data (CDSTypeDataDispatcherRIO) built from the package's ACT type files and the IED's AD file; the CDS dispatcher.</summary>
    public class CDSTypeDataRIOTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own folder named
        /// with a fresh GUID.
        /// </summary>
        readonly string temp = Path.Combine(Path.GetTempPath(), "RIOCds_" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The design's folder path repeats the IEDType and ConPackRevision values set below, and
        /// ConfigFileName gives the copied file's name.
        /// </summary>
        NavigatorStructureObject NewIedWithDesign()
        {
            var kernel = new PCMKernel(Path.Combine(temp, "PCMData"));
            // Fixes the culture, so messages such as the offline text asserted later are compared
            // in English.
            kernel.AddToolDescriptorInstance("Localizer", new Localizer { Culture = System.Globalization.CultureInfo.GetCultureInfo("en-US") });
            var project = new NavigatorStructureObject(kernel, "Substation1", DataStructureObjectType.ParentProject);
            var station = new NavigatorStructureObject(kernel, "Station1", DataStructureObjectType.Station, project);
            var ied = new NavigatorStructureObject(kernel, "RIO1", DataStructureObjectType.IED, new NavigatorStructureObject(kernel, "Bay", DataStructureObjectType.Bay, station));
            ied.Dso.SetPropertyValue("IEDType", "RIO600");
            ied.Dso.SetPropertyValue("OrderCode", "---AA-LAGBA-CA-------------------------");
            ied.Dso.SetPropertyValue("ConPackRevision", "1.8");
            ied.AssignObjectType(new DRAVEVIO.PCM.ObjectTypes.RIO.ObjectTypeRIO());
            string design = Path.Combine(kernel.PCMDataLocation, "FIConPackImportedCID", "RIO600", "Application Designs", "1.8", "rio_ad.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(design));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "CDS", "rio_ad.xml"), design);
            ied.SetPropertyValue("ConfigFileName", typeof(string), "rio_ad.xml");
            return ied;
        }

        [Fact]
        public void TypeDataHoldsTheFunctionBlocksAndHardwareModulesOfTheDesign()
        {
            var ied = NewIedWithDesign();
            // The broker hands back the dispatcher for this IED, and the assertion pins its
            // concrete type to the v6 class.
            var typeData = (CDSTypeDataDispatcherRIO)((IPCMCDSTypeDataBroker)ied.PCMObjectType).GetCDSTypeData(ied);
            Assert.IsType<CDSTypeDataDispatcherRIO_v6>(typeData);
            // The type collections read below are only checked after this call has returned true.
            Assert.True(typeData.InitializeTypeData(ied));
            // ToDictionary throws on a repeated InternalTypeName, so this line also asserts that
            // the names are unique.
            var blocks = typeData.FunctionBlockTypes.Values.Cast<IFunctionBlockType>().ToDictionary(f => f.InternalTypeName);
            // Keys are sorted because dictionary order is not part of the check.
            Assert.Equal(new[] { "AND gate", "LD0.BIOGGIO1" }, blocks.Keys.OrderBy(k => k));
            Assert.Equal(new[] { "B1", "B2" }, blocks["AND gate"].GetSignalTypeDescriptors(Direction.Input).Select(s => s.Name));
            Assert.Equal("Binary I/O module", blocks["LD0.BIOGGIO1"].CategoryName);
            // Single fails unless the design yields exactly one hardware module.
            HardwareModule module = typeData.HardwareModuleTypes.Values.Cast<HardwareModule>().Single();
            Assert.Equal("BIO", module.VariantName);
            Assert.Equal(new[] { "BI1", "BO1" }, module.ChannelTypeDescriptors.Select(c => c.Name));
            Assert.Equal(new[] { "RIO600" }, typeData.DeviceTypeEnums.Enums.Select(e => e.Value));
        }

        [Fact]
        public void AFrameBelow22GetsTheFirstFunctionBlockTypeVersion()
        {
            // frame 1.5: the version was compared part by part (1 <= 2 but 5 > 1), so it got the v2 types
            var ied = NewIedWithDesign();
            // System.Version compares Major before Minor, so 1.5 orders below any version with
            // major 2 or more, whatever its minor.
            ied.Kernel.PCMFrameVersion = new Version(1, 5);
            var typeData = new CDSTypeDataDispatcherRIO_v6();
            typeData.InitializeTypeData(ied);
            Assert.All(typeData.FunctionBlockTypes.Values.Cast<object>(), f => Assert.IsNotType<FunctionBlockType_v2>(f));
        }

        [Fact]
        public void ReadsFromAnIedThatIsOfflineGiveNothingOrTheOfflineMessage()
        {
            var ied = NewIedWithDesign();
            // The server is not registered on the kernel, and the IED has no protocol or Ready
            // status, so it counts as offline.
            var model = new ConfigurationDataServer().GetIED(ied);
            var dispatcher = ((IPCMCDSDispatcherBroker)ied.PCMObjectType).GetPCMConfigurationDispatcher(ied);
            // An offline application read returns false rather than throwing.
            Assert.False(dispatcher.ReadApplicationFromIED(ied, model.AddApplication("Application")));
            // The display read instead throws, and the check covers the exact message text.
            var e = Assert.Throws<PCMToolException>(() => dispatcher.ReadDisplayConfigurationFromIED(ied, null, model));
            Assert.Equal("The IED is offline.", e.Message);
        }

        [Fact]
        public void ApplicationReadFromAnIedOnlineTakesTheTactLogicOfTheDevicesConfiguration()
        {
            var ied = NewIedWithDesign();
            var cds = new ConfigurationDataServer();
            ied.Kernel.AddServiceTool("ConfigurationDataServer", cds);
            // The type system gets one housing type plus AND and OR function types, each with one
            // creation rule holding one instance, an input IN1 and an output OUT.
            cds.TypeSystem.AddHousingType(new CdsType("RIO600", "RIO600"));
            foreach (string name in new[] { "AND", "OR" })
            {
                // Enum.Parse maps the name to the LogicType member of the same name and would
                // throw if there were none.
                var type = new CdsType(name, name, false, (LogicType)Enum.Parse(typeof(LogicType), name));
                var rule = new CdsCreationRule(10, true);
                rule.Instances.Add(new PIDFnInstance(1, false));
                type.CreationRules.Add(rule);
                type.Signals.Add(new CdsType("IN1", "1") { Direction = Direction.Input });
                type.Signals.Add(new CdsType("OUT", "1") { Direction = Direction.Output });
                cds.TypeSystem.AddFunctionType(type);
            }
            // The protocol type, the communication manager and the Ready status together make this
            // IED count as online, unlike the offline test.
            ied.Dso.DataStructureTypeCollection.Add(DataStructureType.Protocol);
            ied.Kernel.AddServiceTool("CommunicationManager", new CommunicationManager());
            IedDevice.Attach(ied).Status = DRAVEVIO.PCM.PCMInterfaces.Communication.IEDStatus.Ready;
            // The server serves a folder under the temp path with the RIO FTP credentials and
            // stops when the using block ends.
            using (var ftp = FtpDeviceServer.Start(Path.Combine(temp, "device"), ConPackUtilitiesRIO.FTP_USER_NAME, ConPackUtilitiesRIO.FTP_PASSWORD))
            {
                // The device's configuration (C:\RioConf_Backup.xml) holds the tACT logic AND.1 -> OR.1.
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "ConPackUtilities", "logic.cid"), Path.Combine(ftp.Root, "RioConf_Backup.xml"));
                // Points the dispatcher's connection at the local server.
                ied.Dso.SetPropertyValue("IP", ftp.Address);
                CdsIED model = cds.GetIED(ied);
                var dispatcher = ((IPCMCDSDispatcherBroker)ied.PCMObjectType).GetPCMConfigurationDispatcher(ied);
                Assert.True(dispatcher.ReadApplicationFromIED(ied, model.AddApplication("Application")));
                // Functions from all applications are flattened as Name.InstanceNumber, and their
                // order is asserted.
                Assert.Equal(new[] { "AND.1", "OR.1" }, model.ApplicationList.SelectMany(a => model.GetFunctions(a)).Select(f => f.Name + "." + f.InstanceNumber));
            }
        }

        [Fact]
        public void CdsXmlHandlerReadsRootAttributeAndElementTextAndGivesEmptyForNoMatch()
        {
            // The XPath "@type" is evaluated against the root element of the XML string.
            Assert.Equal("RIO600", DRAVEVIO.PCM.ObjectTypes.RIO.CDS.XMLHandler.GetAttributeValue("<IED type=\"RIO600\"><LD inst=\"LD0\"/></IED>", "@type"));
            Assert.Equal("Feeder 1", DRAVEVIO.PCM.ObjectTypes.RIO.CDS.XMLHandler.GetElementValue("<Bay><Name>Feeder 1</Name></Bay>", "Name"));
            string file = Path.Combine(temp, "ied.xml");
            Directory.CreateDirectory(temp);
            File.WriteAllText(file, "<IED type=\"RIO600\"/>");
            // The file has no name attribute, so the result is an empty string and not null.
            Assert.Equal("", DRAVEVIO.PCM.ObjectTypes.RIO.CDS.XMLHandler.GetFirstXPathValue(file, "/IED/@name"));
        }

        [Fact]
        public void CdsXmlHandlerLeavesTextParentAndSelfStepsUnprefixedUnderADefaultNamespace()
        {
            string file = Path.Combine(temp, "scl.xml");
            Directory.CreateDirectory(temp);
            // Under a default namespace, the test checks that the text(), parent and self steps
            // still resolve.
            File.WriteAllText(file, "<SCL xmlns=\"http://www.iec.ch/61850/2003/SCL\"><IED name=\"IED1\"><Text>Feeder 1</Text></IED></SCL>");
            Assert.Equal(new[] { "Feeder 1" }, DRAVEVIO.PCM.ObjectTypes.RIO.CDS.XMLHandler.GetXPathValues(file, "/SCL/IED/Text/text()"));
            Assert.Equal("IED1", DRAVEVIO.PCM.ObjectTypes.RIO.CDS.XMLHandler.GetXPathNodes(file, "/SCL/IED/Text/..")[0].Attributes["name"].Value);
            var doc = new System.Xml.XmlDocument();
            doc.Load(file);
            // The XmlDocument overload must give the same result as reading from the file path.
            Assert.Equal("IED1", DRAVEVIO.PCM.ObjectTypes.RIO.CDS.XMLHandler.GetXPathNodes(doc, "/SCL/IED/.")[0].Attributes["name"].Value);
        }
    }
}
