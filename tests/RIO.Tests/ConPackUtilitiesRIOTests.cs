/*
 * Exercises the RIO ConPack utilities against a throwaway data folder: each test builds an IED
 * under a Bay with its own kernel, then checks where its design, configuration and device files
 * are looked for, how its order code is parsed into fields and versions, and how a sample SCL file
 * copied into the project is edited in place. The ninth character of the order code is its version
 * letter, and the tests rely on G giving ConnPack 1.8 and F giving 1.7. OrderNumber is a static of
 * ConPackUtilitiesRIO, so each test that reads it first replaces it and then calls
 * Init_OrderCodeData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.Utility.Exceptions;
using Xunit;

namespace RIO.Tests
{
    /// <summary>ConPackUtilitiesRIO jobs: file locations, order code and versions, SCL file editing.</summary>
    public class ConPackUtilitiesRIOTests
    {
        /// <summary>
        /// Index 8 of this code is the version letter G, which the tests expect to resolve to
        /// ConnPack 1.8.
        /// </summary>
        const string Code = "---AA-LAGBA-CA-------------------------";
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own folder and the
        /// File.Copy calls in InstallSample never find a file already there.
        /// </summary>
        readonly string dataLocation = Path.Combine(Path.GetTempPath(), "RIOTests_" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Every call makes a new kernel on the same data folder, so IEDs made in one test share
        /// its project files but not its kernel state.
        /// </summary>
        NavigatorStructureObject NewRioIed(string name, string orderCode)
        {
            var kernel = new PCMKernel(dataLocation);
            var ied = new NavigatorStructureObject(kernel, name, DataStructureObjectType.IED, new NavigatorStructureObject(kernel, "Bay", DataStructureObjectType.Bay));
            ied.Dso.SetPropertyValue("IEDType", "RIO600");
            ied.Dso.SetPropertyValue("SCLTechnicalKey", name);
            ied.Dso.SetPropertyValue("OrderCode", orderCode);
            ied.AssignObjectType(new DRAVEVIO.PCM.ObjectTypes.RIO.ObjectTypeRIO());
            return ied;
        }

        static string ProjectFolder(string dataLocation, string version)
        {
            // Project-side layout the utilities are expected to use:
            // <data>/FIConPackImportedCID/RIO600/Application Designs/<ConnPack version>.
            return Path.Combine(dataLocation, "FIConPackImportedCID", "RIO600", "Application Designs", version);
        }

        [Fact]
        public void FilesOfAnIedAreFoundByTheConnPackVersionOfItsOrderCode()
        {
            var ied = NewRioIed("RIO1", Code);
            // The shipped design files are expected two levels above the test binaries' base
            // directory.
            string designs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "Application Designs"));
            Assert.Equal(designs, ConPackUtilitiesRIO.GetDescriptionFileDirectory(ied));
            Assert.Equal(Path.Combine(designs, "1.8", "RIO01_complete.xml"), ConPackUtilitiesRIO.GetADFilePath(ied, false));
            // The configuration path is only computed here; nothing exists in the 1.8 project
            // folder yet.
            Assert.Equal(Path.Combine(ProjectFolder(dataLocation, "1.8"), "RIO01_complete.xml"), ConPackUtilitiesRIO.GetConfigurationFilePath(ied));

            // A stored device file is kept while its folder is the ConnPack version of the order code (G: 1.8).
            string stored = Path.Combine(dataLocation, "1.8", "RIO1.cid");
            Directory.CreateDirectory(Path.GetDirectoryName(stored));
            File.WriteAllText(stored, "<SCL/>");
            // Accepted because the file exists and its parent folder name, 1.8, equals the
            // ConnPack version of letter G.
            Assert.True(ConPackUtilitiesRIO.SetDeviceFilePath(ied, stored));
            Assert.Equal(stored, ConPackUtilitiesRIO.GetDeviceFilePath(ied));
            // Order code version F is ConnPack 1.7: the stored file is looked for in the 1.7 folders.
            ied.Dso.SetPropertyValue("OrderCode", Code.Substring(0, 8) + "F" + Code.Substring(9));
            // The stored path is dropped because its folder 1.8 no longer matches version F (1.7);
            // the project folder of 1.7 is given instead, whether or not the file is there.
            Assert.Equal(Path.Combine(ProjectFolder(dataLocation, "1.7"), "RIO1.cid"), ConPackUtilitiesRIO.GetDeviceFilePath(ied));
        }

        [Fact]
        public void OrderNumberReadsTheFieldsOfAnOrderCodeAndItsVersions()
        {
            var ied = NewRioIed("RIO1", Code);
            // A fresh instance keeps parsed state from other tests out of the static.
            ConPackUtilitiesRIO.OrderNumber = new OrderNumber();
            ConPackUtilitiesRIO.OrderNumber.Init_OrderCodeData(ied);
            OrderNumber on = ConPackUtilitiesRIO.OrderNumber;
            Assert.Equal(Code, on.Get());
            // Position2 is an index into asPosition2, whose entries are OrderDisplayValuePair
            // values; for this code it selects C.
            Assert.Equal("C", ((OrderDisplayValuePair)on.asPosition2[on.Position2]).Value);
            Assert.Equal("-", ((OrderDisplayValuePair)on.asPosition3[on.Position3]).Value);
            string code = Code;
            // splitOrderCode takes the code by ref, so a copy is passed rather than the constant.
            Assert.True(on.CheckFieldValidity(on.splitOrderCode(ref code)));
            // A gap in the positions makes the code invalid.
            string gap = "---AA-LAGBA----CA----------------------";
            // Here the CA slice sits two places later than in Code, leaving a run of dashes before
            // it.
            Assert.False(on.CheckFieldValidity(on.splitOrderCode(ref gap)));
            // Nine characters, up to and including the version letter, are enough for
            // GetIEDVersion: F gives 1.7.
            Assert.Equal("1.7", ConPackUtilitiesRIO.GetIEDVersion("---AA-LAF"));
            OrderCodeVersionInfo info = ConPackUtilitiesRIO.GetOrderCodeVersionInfo(ied);
            Assert.Equal("G", info.OrderCode_Version);
            Assert.Equal("1.8", info.ConPack_Version);
        }

        [Fact]
        public void ProductWithOnlyOneSliceOfTheOrderCodeMatchingGivesItsLogicalNodesAsNotMatching()
        {
            var ied = NewRioIed("RIO1", Code);
            ConPackUtilitiesRIO.OrderNumber = new OrderNumber();
            ConPackUtilitiesRIO.OrderNumber.Init_OrderCodeData(ied);
            OrderNumber on = ConPackUtilitiesRIO.OrderNumber;
            string products = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "Application Designs", "1.8", "RIO01_products.xml");
            List<Dictionary<string, string>> dos, das;
            List<string> negative, fds;
            Dictionary<string, string> mapping;
            // Only the two functions whose products match the order code are returned; the out
            // parameters carry the other lists, among them the non-matching LNs checked next.
            Assert.Equal(new List<string> { "LD0.BIO1", "LD0.AIM1" }, on.GetFunctionListFromModulesFile(products, ref on, out dos, out das, out negative, out fds, out mapping));
            // ---AA-LA#CA-BA---...: the second slice matches the code, the first does not.
            Assert.Contains("LD0.PSMGGIO1", negative);
            // ---AA-LAGGA-CA-GA-...: neither slice matches.
            Assert.Contains("LD0.SCMCV1", negative);
        }

        [Fact]
        public void ShortOrderCodeGivesTheDefaultCodeAndTheCodesMessage()
        {
            // Nine characters whose version letter X is not a known version.
            var ied = NewRioIed("RIO1", "---AA-LAX");
            ConPackUtilitiesRIO.OrderNumber = new OrderNumber();
            ConPackUtilitiesRIO.OrderNumber.Init_OrderCodeData(ied);
            // The fallback keeps the prefix, sets version G and fills every later position with
            // dashes.
            Assert.Equal("---AA-LAG------------------------------", ConPackUtilitiesRIO.OrderNumber.Get());
            // PCMToolMessage.Log is shared, so it is locked while Assert.Contains walks it.
            lock (PCMToolMessage.Log)
                Assert.Contains(PCMToolMessage.Log, m => m.Message == "Init_OrderCodeData default: RIO600");
        }

        /// <summary>The sample SCL file as the IED's device file in the project, with the dataset rules beside it.</summary>
        static string InstallSample(NavigatorStructureObject ied)
        {
            // The device file path comes from the IED's order code version, so the sample lands in
            // the 1.8 project folder for Code.
            string file = ConPackUtilitiesRIO.GetDeviceFilePath(ied);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "RIO1.cid"), file);
            // DataSetRules.xml must be beside the device file for the dataset splitting below to
            // find its rules.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "DataSetRules.xml"), Path.Combine(Path.GetDirectoryName(file), "DataSetRules.xml"));
            return file;
        }

        [Fact]
        public void SclFileIsRenamedGivenTheIpAndItsDatasetsSplitByModule()
        {
            var ied = NewRioIed("RIO1", Code);
            string file = InstallSample(ied);
            // Once the device file exists, the configuration path resolves to it.
            Assert.Equal(file, ConPackUtilitiesRIO.GetConfigurationFilePath(ied));
            var utils = new ConPackUtilitiesRIO();
            // Renames RIO1 to RIO7 inside the SCL file; the three empty strings leave the other
            // optional values unset.
            Assert.True(utils.ChangeSCLTechnicalKey(file, "RIO1", "RIO7", "", "", ""));
            // The property is updated to match, because ChangeIPAddressInSCL looks the IED up in
            // the file by its key, and fails when the name is missing as the RIO9 test shows.
            ied.Dso.SetPropertyValue("SCLTechnicalKey", "RIO7");
            Assert.True(utils.ChangeIPAddressInSCL(ied, file, "192.000.002.017"));
            // Maps LD0.DIGGIO1 to the module LD0.BIO1 and reads and writes the same file.
            new DataSetSplitter { CurrentIEDVersion = "1.8" }.SplitDataSets(ied, new Dictionary<string, string> { { "LD0.DIGGIO1", "LD0.BIO1" } }, file, file, "RIO7");
            // Writes a *_Signals.xml file beside the SCL file, which the last assertion finds.
            new StructuredDSValidator().CreateSignalsFile(ied, file, "RIO7");

            XDocument doc = XDocument.Load(file);
            XNamespace scl = "http://www.iec.ch/61850/2003/SCL";
            Assert.Equal("RIO7", (string)doc.Root.Element(scl + "IED").Attribute("name"));
            Assert.Equal("192.0.2.17", doc.Descendants(scl + "P").First(p => (string)p.Attribute("type") == "IP").Value);
            XElement ds = doc.Descendants(scl + "DataSet").Single();
            Assert.Equal("BinaryDs_1", (string)ds.Attribute("name"));
            // Each member is named prefix+lnClass+lnInst, so LPHD1 has no prefix and DIGGIO1 has
            // prefix DI.
            Assert.Equal(new[] { "LPHD1", "DIGGIO1" }, ds.Elements().Select(f => (string)f.Attribute("prefix") + (string)f.Attribute("lnClass") + (string)f.Attribute("lnInst")));
            // The split also records the dataset names on the IED's GOOSEDataSets property.
            Assert.Equal(new List<string> { "BinaryDs_1" }, ied.Dso.GetPropertyValue("GOOSEDataSets"));
            string signals = Directory.GetFiles(Path.GetDirectoryName(file), "*_Signals.xml").Single();
            Assert.Contains("LD0.DIGGIO.Ind1.stVal", XDocument.Load(signals).Root.Elements().Select(e => e.Value));
        }

        [Fact]
        public void IpOfAnIedMissingFromTheFileIsNotSet()
        {
            // RIO9 is not an IED of the sample file, which only has RIO1.
            var ied = NewRioIed("RIO9", Code);
            string file = InstallSample(ied);
            string before = File.ReadAllText(file);
            Assert.False(new ConPackUtilitiesRIO().ChangeIPAddressInSCL(ied, file, "192.0.2.17"));
            // A failed IP change leaves the file exactly as it was, byte for byte.
            Assert.Equal(before, File.ReadAllText(file));
        }

        [Fact]
        public void ProgressBarIsShownOnItsParentAndStepped()
        {
            var form = new System.Windows.Forms.Form();
            var bar = new ProgressBarHelper();
            // Initialize places one ProgressBar among the form's controls; a single MakeStep moves
            // it from 0 to 1.
            bar.Initialize(form);
            bar.MakeStep();
            Assert.Equal(1, form.Controls.OfType<System.Windows.Forms.ProgressBar>().Single().Value);
        }

        [Fact]
        public void XmlHandlerReadsRootAttributeAndElementTextAndGivesEmptyForNoMatch()
        {
            // The XPath @type is read relative to the root element.
            Assert.Equal("RIO600", XMLHandler.GetAttributeValue("<IED type=\"RIO600\"><LD inst=\"LD0\"/></IED>", "@type"));
            Assert.Equal("Feeder 1", XMLHandler.GetElementValue("<Bay><Name>Feeder 1</Name></Bay>", "Name"));
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            File.WriteAllText(file, "<IED type=\"RIO600\"/>");
            // The file has no name attribute, so the result is an empty string rather than null.
            Assert.Equal("", XMLHandler.GetFirstXPathValue(file, "/IED/@name"));
        }
    }
}
