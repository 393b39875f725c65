/*
 * Exercises the ConPack utilities of the Tiger object type against data files in
 * Data/ConPackUtilities beside the test assembly: reading and merging SCL, file signatures,
 * copying display pages, choosing parameter names, SCL cleanup and validation, dialogs, load
 * estimation, XPath helpers and condition tracking through logic gates. Tests that change a file
 * first copy it with Copy to a new temp path, so the shipped data stays as it is. NewIed builds
 * the kernel, host tools and IED that several tests need. Count then reads a written file back to
 * check how many elements of a name are left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using Xunit;

namespace Tiger.Tests
{
    public class ConPackUtilitiesTests
    {
        /// <summary>
        /// Paths resolve from the app domain's base directory, so the data files must be copied
        /// next to the test assembly.
        /// </summary>
        static string Data(string name) { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "ConPackUtilities", name); }

        static string Copy(string name)
        {
            // A new GUID name per call gives each test its own file; the original extension is
            // kept.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + Path.GetExtension(name));
            File.Copy(Data(name), path);
            return path;
        }

        static int Count(string file, string localName)
        {
            var d = new XmlDocument(); d.Load(file);
            // The "*" namespace matches the local name in any namespace, so SCL elements under a
            // default namespace are counted too.
            return d.GetElementsByTagName(localName, "*").Count;
        }

        static NavigatorStructureObject NewIed(string orderCode, SclEdition.Scl61850Editions edition)
        {
            // Each call makes a new kernel, but every one uses the system temp folder as its data
            // location, and the IED below sits under an application and a unit.
            var kernel = new PCMKernel(Path.GetTempPath());
            kernel.AddServiceTool("ConfigurationDataServer", new ConfigurationDataServer());
            kernel.AddToolDescriptorInstance("SCLHandler", new SCLHandler());
            var application = new NavigatorStructureObject(kernel, "Application", DataStructureObjectType.Application);
            var unit = new NavigatorStructureObject(kernel, "Unit", DataStructureObjectType.SubStationUnit, application);
            var ied = new NavigatorStructureObject(kernel, "REF1", DataStructureObjectType.IED, unit);
            ied.AssignObjectType(new ObjectTypeTiger());
            ied.Dso.SetPropertyValue("IEDType", "REF615R");
            ied.Dso.SetPropertyValue("OrderCode", orderCode);
            ied.SetPropertyValue("ConfigFileName", typeof(string), "AD_STD.XML");
            ied.SetSclEdition(edition);
            return ied;
        }

        [Fact]
        public void SclReaderStreamsDevicesBlocksAndCommonSaObjects()
        {
            // Each Find method yields small XmlDocuments whose root is one found element, so the
            // test reads attributes straight from DocumentElement; blocks are expected in file
            // order.
            var reader = new SclReader(Data("station.cid"));
            Assert.Equal(new[] { "LD0" }, reader.FindLogicalDevices().Select(d => d.DocumentElement.GetAttribute("inst")));
            Assert.Equal(new[] { "LD0.PHLPTOC1", "LD0.PHHPTOC1" }, reader.FindFunctionBlocks().Select(d => d.DocumentElement.GetAttribute("FD")));
            Assert.Equal(2, reader.FindCommonSaFunctions().Count());
            Assert.Equal(2, reader.FindCommonSaFunctionGroups().Count());
        }

        [Fact]
        public void MergeJoinsNumberedFunctionDesignIntoFirst()
        {
            string output = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cid");
            // The merge writes to a new output file, and the source data file is left as it is.
            FunctionDesignUtils.MergeFunctionDesigns(Data("station.cid"), output);
            // Single() fails unless exactly one of the two common SA functions counted above
            // survives, named after the first and holding both parameters and all three menus.
            var function = new SclReader(output).FindCommonSaFunctions().Single();
            Assert.Equal("PHLPTOC1", function.DocumentElement.FirstChild.InnerText);
            Assert.Equal(2, function.GetElementsByTagName("Parameter", "*").Count);
            Assert.Equal(new[] { "M1", "M2", "M3" }, function.GetElementsByTagName("Menu", "*").Cast<XmlElement>().Select(m => m.GetAttribute("id")));
            Assert.Equal(1, Count(output, "Component"));
        }

        [Fact]
        public void SignatureIsNotTrustedWithoutPackageCertificate()
        {
            // The shipped signed file already fails to validate, as no package certificate is set
            // up here.
            Assert.False(FileSignature.IsSignatureValid(Data("signed.xml")));
            string changed = Copy("signed.xml");
            // Changing one id attribute alters the signed content while leaving the signature
            // element in place, so ContainsSignature stays true and validation still fails.
            File.WriteAllText(changed, File.ReadAllText(changed).Replace("id=\"1\"", "id=\"2\""));
            Assert.True(FileSignature.ContainsSignature(changed));
            Assert.False(FileSignature.IsSignatureValid(changed));
            // A file with no signature throws instead of returning false, with this exact message.
            var e = Assert.Throws<CryptographicException>(() => FileSignature.IsSignatureValid(Data("station.cid")));
            Assert.Equal("The file contains no signature.", e.Message);
        }

        [Fact]
        public void DisplayCopyRepointsLinksToCopiedNodesInTabOrder()
        {
            var display = new Display(new CdsDisplayType("LHMI", 2));
            Assert.Equal("LHMI", display.DisplayType.Name);
            var container = display.CreatePage(1).CreateContainer();
            var nodeType = new DisplayNodeType(null, Guid.NewGuid().ToString(), "Button", "", LHMINodeType.Button, true);
            var first = container.CreateNode(nodeType);
            var second = container.CreateNode(nodeType);
            // Tab orders run opposite to creation order, so a copy that sorts by tab order puts
            // the second node first.
            first.TabOrder = 2; second.TabOrder = 1;
            first.CreateLink(second, 0, 0, 5, 5, 1);

            // After copying, nodes[0] (tab 1) is the copy of second and nodes[1] is the copy of
            // first, whose one link must point at nodes[0] and not at the original second node.
            var nodes = display.CopyIDisplayPages(display.Pages)[0].Containers[0].Nodes;
            Assert.Equal(new[] { 1, 2 }, nodes.Select(n => n.TabOrder));
            Assert.Same(nodes[0], nodes[1].Links.Single().Destination);
            Assert.NotSame(second, nodes[0]);
        }

        [Fact]
        public void ParameterNamesFollowEditionAndIedVersion()
        {
            // Edition 2 gives the ParameterNamesEd2 type, while edition 1 gives names with the IP
            // address under LD0.LLN0.NamPlt.
            Assert.IsType<ParameterNamesEd2>(ParameterNamesFactory.GetParameterNamesInstance(NewIed("HBFAAAAANBE1BAN1XE", SclEdition.Scl61850Editions.Edition2), SclEdition.Of.PCM));
            var ed1 = ParameterNamesFactory.GetParameterNamesInstance(NewIed("HBFAAAAANBE1BAN1XE", SclEdition.Scl61850Editions.Edition1), SclEdition.Of.PCM);
            Assert.Equal("LD0.LLN0.NamPlt.eIp", ed1.IPAddress);
            var unknown = ParameterNamesFactory.GetParameterNamesInstance(NewIed("HBFAAAAANBE1BAN1XA", SclEdition.Scl61850Editions.Edition1), SclEdition.Of.PCM);   // XA: no version of the type
            // With the XA order code an instance is still returned, and the error comes only when
            // a name is read.
            Assert.Throws<MemberAccessException>(() => unknown.IPAddress);
        }

        [Fact]
        public void CleanupRemovesUnusedFcdasEmptiedDataSetsTheirReportsAndTemplates()
        {
            string file = Copy("station.cid");
            // The cleanup edits the copied file in place, and the test then counts what is left of
            // each element kind.
            SclFileCleanupUtil.RemoveUnusedEntries(NewIed("HBFAAAAANBE1BAN1XA", SclEdition.Scl61850Editions.Edition1), file);
            Assert.Equal(1, Count(file, "FCDA"));
            Assert.Equal(1, Count(file, "DataSet"));
            Assert.Equal(1, Count(file, "ReportControl"));
            Assert.Equal(0, Count(file, "LNodeType"));   // status A (18th character): templates emptied
        }

        [Fact]
        public void CleanupRemovesFcdasOfDesignLnsTheConfigurationLeavesOut()
        {
            // The IED's node list configures LLN0 only, so PHLPTOC1 of the design is unused: its FCDAs go, and so
            // does the data set they emptied.
            var ied = NewIed("HBFAAAAANBE1BAN1XE", SclEdition.Scl61850Editions.Edition1);
            // The cleanup reads the node list from this folder under the kernel's data location,
            // keyed by object type name and IED GUID; the file name starts with the same order
            // code given to NewIed.
            string folder = Path.Combine(ied.Kernel.PCMDataLocation, "FIConPackImportedCID", ied.PCMObjectType.Name, "Application Designs", ied.GuidValue + "_Application");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "HBFAAAAANBE1BAN1XE_NodeList.txt"), "LD0.LLN0");
            string file = Copy("station.cid");
            SclFileCleanupUtil.RemoveUnusedEntries(ied, file);
            Assert.Equal(0, Count(file, "FCDA"));
            Assert.Equal(0, Count(file, "DataSet"));
        }

        [Fact]
        public void ValidatorReportsFunctionWhoseLnIsMissingFromCid()
        {
            var ied = NewIed("HBFAAAAANBE1BAN1XE", SclEdition.Scl61850Editions.Edition1);
            ((SCLHandler)ied.Kernel.GetToolDescriptorInstance("SCLHandler")).ImportSCL(ied, Data("station.cid"));
            // The mapping string lists instance@type pairs separated by '~', among them PHHPTOC2
            // and PTRC1.
            ied.Dso.SetPropertyValue("LDFDMappings", "TigerOrderOptions", "LD0.PHLPTOC1@LD0.PHLPTOC~LD0.PHHPTOC2@LD0.PHHPTOC~LD0.PTRC1@LD0.PTRC");
            // The modules file is taken from the IED's description file directory.
            ied.SetPropertyValue("ADModulesFileLocation", typeof(string), Path.Combine(ConPackUtilities.GetDescriptionFileDirectory(ied), "AD_modules.xml"));
            // The configuration data server is built down to one POU so that function blocks can
            // be added to it.
            var pou = ((ConfigurationDataServer)ied.Kernel.GetServiceTool("ConfigurationDataServer")).GetIED(ied).AddApplication("Main").AddTask("T").AddPOU("P");
            pou.AddFunctionBlock("PHLPTOC1", new CdsType("PHLPTOC", "LD0.PHLPTOC"));
            pou.AddFunctionBlock("PHHPTOC1", new CdsType("PHHPTOC", "LD0.PHHPTOC"));
            pou.AddFunctionBlock("PTRC1", new CdsType("PTRC", "LD0.PTRC"));

            string message;
            // True means LN instances are missing, and their names come back in message after a
            // blank line.
            Assert.True(new SclValidator(ied).SclMissingLnInstances(ied, out message));
            // PHHPTOC2 is an edition 2 (2007) node in AD_modules.xml, so an edition 1 project does not miss it.
            Assert.EndsWith("\n\nPTRC1", message);
        }

        [Fact]
        public void DialogsOpen()
        {
            // DlgList takes headers and rows by ref, so they must be variables; each rows entry is
            // one string array per list item.
            string[] headers = { "Function", "Instance" };
            var rows = new ArrayList { new[] { "PHLPTOC", "1" } };
            using (var list = new DlgList("Functions", ref headers, ref rows))
            using (var password = new PasswordDialog())
            {
                // Both dialogs are shown without a message loop, and the using block disposes them
                // afterwards.
                list.Show(); password.Show();
                Assert.True(list.Visible && password.Visible);
                Assert.Single(list.Controls.OfType<ListView>().Single().Items);
            }
        }

        [Fact]
        public void LoadCheckSumsFunctionTimesAgainstHardwareLimit()
        {
            var ied = NewIed("HBFAAAAANBE1BAN1XE", SclEdition.Scl61850Editions.Edition1);
            var pou = ((ConfigurationDataServer)ied.Kernel.GetServiceTool("ConfigurationDataServer")).GetIED(ied).AddApplication("Main").AddTask("T").AddPOU("P");
            pou.AddFunctionBlock("PHLPTOC1", new CdsType("PHLPTOC", "LD0.PHLPTOC1"));
            pou.AddFunctionBlock("PHHPTOC1", new CdsType("PHHPTOC", "LD0.PHHPTOC1"));
            EstimationResults results;
            // One core: (120 + 60) + (150 + 70) of 1000; two cores: the busier core (B2: 150) + 200 + 50 + 30.
            Assert.False(CheckConfiguration.CalculateAET(ied, out results));
            // 120 + 60 + 150 + 70 = 400 of 1000 gives 40, and the call is still expected to return
            // false.
            Assert.Equal(40, results.percentage);
            Assert.False(CheckConfiguration.CalculateAET_v2(ied, out results));
            // 150 + 200 + 50 + 30 = 430 of 1000 gives 43.
            Assert.Equal(43, results.percentage);
        }

        [Fact]
        public void XmlHandlerReadsRootAttributeAndElementTextAndGivesEmptyForNoMatch()
        {
            // The XPath runs against the root element of the given XML string, so "@type" reads
            // the IED's attribute.
            Assert.Equal("REF615", XMLHandler.GetAttributeValue("<IED type=\"REF615\"><LD inst=\"LD0\"/></IED>", "@type"));
            Assert.Equal("Feeder 1", XMLHandler.GetElementValue("<Bay><Name>Feeder 1</Name></Bay>", "Name"));
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            File.WriteAllText(file, "<IED type=\"REF615\"/>");
            // A query on a file that matches nothing gives an empty string, not null.
            Assert.Equal("", XMLHandler.GetFirstXPathValue(file, "/IED/@name"));
        }

        [Fact]
        public void XmlHandlerLeavesTextParentAndSelfStepsUnprefixedUnderADefaultNamespace()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            File.WriteAllText(file, "<SCL xmlns=\"http://www.iec.ch/61850/2003/SCL\"><IED name=\"IED1\"><Text>Feeder 1</Text></IED></SCL>");
            // Plain name steps must resolve under the default SCL namespace for these to match,
            // while the text(), parent and self steps keep working unprefixed.
            Assert.Equal(new[] { "Feeder 1" }, XMLHandler.GetXPathValues(file, "/SCL/IED/Text/text()"));
            Assert.Equal("IED1", XMLHandler.GetXPathNodes(file, "/SCL/IED/Text/..")[0].Attributes["name"].Value);
            var doc = new XmlDocument();
            doc.Load(file);
            // The same lookup through the overload that takes a loaded XmlDocument instead of a
            // path.
            Assert.Equal("IED1", XMLHandler.GetXPathNodes(doc, "/SCL/IED/.")[0].Attributes["name"].Value);
        }

        [Fact]
        public void EachBranchBehindAGateKeepsItsOwnCondition()
        {
            // Each block's type has one input IN and one output OUT, with the given logic type.
            Func<string, LogicType, CdsFunctionBlock> block = (name, logic) =>
            {
                var type = new CdsType(name, name, false, logic);
                type.Signals.Add(new CdsType("IN", "IN") { Direction = Direction.Input });
                type.Signals.Add(new CdsType("OUT", "OUT") { Direction = Direction.Output });
                return new CdsFunctionBlock(type);
            };
            CdsFunctionBlock and = block("AND", LogicType.AND), not = block("NOT", LogicType.NOT), first = block("T1", LogicType.Default), second = block("T2", LogicType.Default);
            // The AND output feeds both the NOT input and T2; the NOT output feeds T1.
            and.GetSignals(Direction.Output)[0].Connect(not.GetSignals(Direction.Input)[0]);
            and.GetSignals(Direction.Output)[0].Connect(second.GetSignals(Direction.Input)[0]);
            not.GetSignals(Direction.Output)[0].Connect(first.GetSignals(Direction.Input)[0]);
            var targets = new List<IConnectableObject>();
            var conditions = new Dictionary<IConnectableObject, List<string>>();
            var path = new List<ISignal>();
            var conversions = new List<string>();
            string cond = "AND";
            bool negation = false;
            // The lists and dictionary passed by ref collect the reached targets and their
            // conditions, starting from condition "AND" without negation.
            new ConPackUtilities().ResolveTargetSignal(and.GetSignals(Direction.Input)[0], ref targets, ref cond, ref negation, ref conditions, ref path, ref conversions);
            // T1, reached through the NOT, gets the negated condition, while T2 on the direct
            // branch keeps it unchanged, so a negation on one branch does not leak into the other.
            Assert.Equal(new[] { "!AND" }, conditions[first.GetSignals(Direction.Input)[0]]);
            Assert.Equal(new[] { "AND" }, conditions[second.GetSignals(Direction.Input)[0]]);
        }
    }
}
