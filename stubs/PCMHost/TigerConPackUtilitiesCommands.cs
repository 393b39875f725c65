// PCMHost commands for the Tiger utilities library (ConPackUtilities): SCL reader, function design merge, signature check,
// LHMI display copy, dialogs, parameter addresses, SCL cleanup and SCL validation.
using System;
using System.Collections;
using System.IO;
using System.Linq;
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
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace PCMHost
{
    public static partial class Program
    {
        /// <summary>A Tiger IED (REF615R object type, application design AD_STD.XML) in a project: Application → Unit → IED, with the CDS and SCL handler.</summary>
        static NavigatorStructureObject NewTigerIed(string orderCode, SclEdition.Scl61850Editions edition)
        {
            var kernel = new PCMKernel(Path.Combine(Path.GetTempPath(), "PCMData"));
            kernel.AddServiceTool("ConfigurationDataServer", new ConfigurationDataServer());
            kernel.AddToolDescriptorInstance("SCLHandler", new SCLHandler());
            var application = new NavigatorStructureObject(kernel, "Application", DataStructureObjectType.Application);
            var unit = new NavigatorStructureObject(kernel, "Unit", DataStructureObjectType.SubStationUnit, application);
            var ied = new NavigatorStructureObject(kernel, "REF1", DataStructureObjectType.IED, unit);
            ied.HostIed(new ObjectTypeTiger());
            ied.Dso.SetPropertyValue("IEDType", "REF615R");
            ied.Dso.SetPropertyValue("OrderCode", orderCode);
            ied.SetPropertyValue("ConfigFileName", typeof(string), "AD_STD.XML");
            ied.SetSclEdition(edition);
            return ied;
        }

        static int Count(XmlDocument d, string localName) { return d.GetElementsByTagName(localName, "*").Count; }

        [Command("tiger-scl-reader", "<scl file>   SclReader: logical devices, ACT blocks, commonSA functions and groups")]
        static void TigerSclReader(string[] args)
        {
            var reader = new SclReader(Arg(args, 0, "scl file"));
            Console.WriteLine("LDevice: " + string.Join(", ", reader.FindLogicalDevices().Select(d => d.DocumentElement.GetAttribute("inst"))));
            Console.WriteLine("tACT:FB: " + string.Join(", ", reader.FindFunctionBlocks().Select(d => d.DocumentElement.GetAttribute("FD"))));
            Console.WriteLine("Function: " + string.Join(", ", reader.FindCommonSaFunctions().Select(d => d.DocumentElement.FirstChild.InnerText)));
            Console.WriteLine("FunctionGroup: " + string.Join(", ", reader.FindCommonSaFunctionGroups().Select(d => d.DocumentElement.FirstChild.InnerText)));
        }

        [Command("tiger-merge-function-designs", "<scl file> <output file>   FunctionDesignUtils.MergeFunctionDesigns")]
        static void TigerMergeFunctionDesigns(string[] args)
        {
            FunctionDesignUtils.MergeFunctionDesigns(Arg(args, 0, "scl file"), Arg(args, 1, "output file"));
            if (!File.Exists(args[1])) return;   // the merge failed and saved nothing; its message is logged
            var reader = new SclReader(args[1]);
            foreach (var f in reader.FindCommonSaFunctions())
                Console.WriteLine(f.DocumentElement.FirstChild.InnerText + ": parameters " + Count(f, "Parameter") + ", menus " + Count(f, "Menu"));
        }

        [Command("tiger-signature", "<xml file>   FileSignature: signature present and valid")]
        static void TigerSignature(string[] args)
        {
            string file = Arg(args, 0, "xml file");
            Console.WriteLine("contains signature: " + FileSignature.ContainsSignature(file));
            Console.WriteLine("signature valid: " + FileSignature.IsSignatureValid(file));
        }

        [Command("tiger-display-copy", "<nodes>   Display.CopyIDisplayPages: copies a page with a chain of linked nodes")]
        static void TigerDisplayCopy(string[] args)
        {
            int nodes = int.Parse(Arg(args, 0, "nodes"));
            var display = new Display(new CdsDisplayType("LHMI", 3));
            var container = display.CreatePage(1).CreateContainer();
            var nodeType = new DisplayNodeType(null, Guid.NewGuid().ToString(), "Button", "", LHMINodeType.Button, true);
            IDisplayNode previous = null;
            for (int i = 0; i < nodes; i++)
            {
                var node = container.CreateNode(nodeType);
                node.TabOrder = nodes - i;
                if (previous != null) previous.CreateLink(node, 0, 0, 10, 10, 1);
                previous = node;
            }
            var copy = display.CopyIDisplayPages(display.Pages);
            Console.WriteLine("display type: " + display.DisplayType.Name + ", LEDs: " + display.LEDs.Length);
            foreach (var node in copy[0].Containers[0].Nodes)
                Console.WriteLine("node tab order " + node.TabOrder + ", links to copied node: " +
                    string.Join(", ", node.Links.Select(l => l.Destination.TabOrder + (container.Nodes.Contains(l.Destination) ? " (original!)" : ""))));
        }

        [Command("tiger-dialogs", "<title> <csv file>   DlgList and PasswordDialog shown (needs a display)")]
        static void TigerDialogs(string[] args)
        {
            var lines = File.ReadAllLines(Arg(args, 1, "csv file")).Where(l => l.Length > 0).Select(l => l.Split(';')).ToList();
            string[] headers = lines[0];
            var rows = new ArrayList(lines.Skip(1).ToList());
            using (var list = new DlgList(Arg(args, 0, "title"), ref headers, ref rows))
            using (var password = new PasswordDialog())
            {
                list.Show(); password.Show(); Application.DoEvents();
                Console.WriteLine(list.Text + ": " + list.Controls.OfType<ListView>().Single().Items.Count + " rows, visible " + list.Visible);
                Console.WriteLine(password.Text + ": user '" + password.GetUserName() + "', visible " + password.Visible);
            }
        }

        [Command("tiger-parameter-names", "<edition 1|2> <order code>   ParameterNamesFactory: parameter addresses of the IED")]
        static void TigerParameterNames(string[] args)
        {
            var edition = Arg(args, 0, "edition") == "2" ? SclEdition.Scl61850Editions.Edition2 : SclEdition.Scl61850Editions.Edition1;
            var ied = NewTigerIed(Arg(args, 1, "order code"), edition);
            var names = ParameterNamesFactory.GetParameterNamesInstance(ied, SclEdition.Of.PCM);
            Console.WriteLine(names.GetType().Name + ": DebugParam " + names.DebugParam);
            try { Console.WriteLine("OrderCode " + names.OrderCode + ", IPAddress " + names.IPAddress); }
            catch (MemberAccessException e) { Console.WriteLine(e.Message); }
        }

        [Command("tiger-scl-cleanup", "<scl file> <output file> <order code>   SclFileCleanupUtil.RemoveUnusedEntries")]
        static void TigerSclCleanup(string[] args)
        {
            string output = Arg(args, 1, "output file");
            File.Copy(Arg(args, 0, "scl file"), output, true);
            var ied = NewTigerIed(Arg(args, 2, "order code"), SclEdition.Scl61850Editions.Edition1);
            Console.WriteLine("application design: " + ConPackUtilities.GetADFilePath(ied));
            var before = new XmlDocument(); before.Load(output);
            SclFileCleanupUtil.RemoveUnusedEntries(ied, output);
            var after = new XmlDocument(); after.Load(output);
            foreach (var name in new[] { "FCDA", "DataSet", "ReportControl", "LNodeType" })
                Console.WriteLine(name + ": " + Count(before, name) + " -> " + Count(after, name));
        }

        [Command("tiger-scl-validate", "<cid file> <LN@FD~LN@FD...> <FB:FD>...   SclValidator.SclMissingLnInstances")]
        static void TigerSclValidate(string[] args)
        {
            var ied = NewTigerIed("HBFAAAAANBE1BAN1XE", SclEdition.Scl61850Editions.Edition1);
            ((SCLHandler)ied.Kernel.GetToolDescriptorInstance("SCLHandler")).ImportSCL(ied, Arg(args, 0, "cid file"));
            ied.Dso.SetPropertyValue("LDFDMappings", "TigerOrderOptions", Arg(args, 1, "LN@FD mappings"));
            ied.SetPropertyValue("ADModulesFileLocation", typeof(string), Path.Combine(ConPackUtilities.GetDescriptionFileDirectory(ied), "AD_modules.xml"));
            var pou = ((ConfigurationDataServer)ied.Kernel.GetServiceTool("ConfigurationDataServer")).GetIED(ied).AddApplication("Main").AddTask("Task").AddPOU("POU");
            foreach (var fb in args.Skip(2).Select(a => a.Split(':')))
                pou.AddFunctionBlock(fb[0], new CdsType(fb[0], fb[1]));
            string message;
            bool missing = new SclValidator(ied).SclMissingLnInstances(ied, out message);
            Console.WriteLine("missing: " + missing + (missing ? "\n" + message : ""));
        }

        [Command("tiger-load-check", "<package|host> <order code> <FD>...   CheckConfiguration.CalculateAET(_v2): CPU load of the IED's functions")]
        static void TigerLoadCheck(string[] args)
        {
            bool host = Arg(args, 0, "package|host") == "host";
            var ied = NewTigerIed(Arg(args, 1, "order code"), SclEdition.Scl61850Editions.Edition1);
            // "host": an object type that is not installed with the package, so the package data is not beside it.
            if (host) ied.PCMObjectType = new PCMObjectTypeInfo("REF615R", DataStructureObjectType.IED);
            var pou = ((ConfigurationDataServer)ied.Kernel.GetServiceTool("ConfigurationDataServer")).GetIED(ied).AddApplication("Main").AddTask("Task").AddPOU("POU");
            foreach (string fd in args.Skip(2))
                pou.AddFunctionBlock(fd, new CdsType(fd, fd));
            int logged = PCMToolMessage.Log.Count;
            EstimationResults results;
            Console.WriteLine("one core: overload " + CheckConfiguration.CalculateAET(ied, out results) + ", load " + results.percentage + " %");
            if (!host)
                Console.WriteLine("two cores: overload " + CheckConfiguration.CalculateAET_v2(ied, out results) + ", load " + results.percentage + " %");
            foreach (var m in PCMToolMessage.Log.Skip(logged).Where(m => m.Category != Category.Debug && m.Category != Category.WARNING))
                Console.WriteLine("[" + m.Category + "] " + m.Message);
        }
    }
}
