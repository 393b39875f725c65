// PCMHost command for the RIO utilities display job (ConPackUtilitiesRIO): the single-line diagram of an SCL file (Substation +
// esld: elements) into the IED's LHMI display in the configuration data, written back to a copy of the file and read again.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

namespace PCMHost
{
    public static partial class Program
    {
        /// <summary>
        /// The host's display type data for a RIO IED: a display node type per symbol, the Large display (the IED's LHMI
        /// display), and the display signals of the package's ACT/NodeTypeHash.xml as output signals of one block each
        /// (type ids from the file, as the CDS type data takes them).
        /// </summary>
        public static CdsIED AddRioDisplay(NavigatorStructureObject ied, ConfigurationDataServer cds)
        {
            foreach (LHMINodeType t in Enum.GetValues(typeof(LHMINodeType))) cds.TypeSystem.AddDisplayNodeType(new CdsDisplayNodeType(t));
            var large = new CdsDisplayType("Large", 0) { DisplayWidth = 320, DisplayHeight = 240, SymbolSize = 20, CharacterWidth = 8, CharacterHeight = 14 };
            cds.TypeSystem.AddDisplayType(large);
            CdsIED model = cds.GetIED(ied);
            model.CreateDisplay(large);
            var pou = model.AddApplication("RIO600").AddTask("RIO600 task").AddPOU("RIO600 POU");
            string hash = Path.Combine(Directory.GetParent(ConPackUtilitiesRIO.GetDescriptionFileDirectory(ied)).FullName, "ACT", "NodeTypeHash.xml");
            foreach (var signal in XDocument.Load(hash).Descendants("Signal"))
            {
                string name = signal.Attribute("Name").Value, block = name.Substring(0, name.IndexOf('.', name.IndexOf('.') + 1));
                var type = new CdsType(block, block);
                type.Signals.Add(new CdsType(name, name) { Direction = Direction.Output, Visibility = SignalVisibility.DisplayNode, TypeObjectId = new Guid(signal.Attribute("TypeId").Value) });
                pou.AddFunctionBlock(block, type);
            }
            return model;
        }

        static void PrintDisplay(CdsIED model)
        {
            foreach (var node in model.LHMIDisplay.Pages.SelectMany(p => p.Containers).SelectMany(c => c.Nodes).Cast<CdsDisplayNode>())
                Console.WriteLine("  " + node.GetTypeDescriptor().Type + " " + node.Name + " (" + node.Description + ") at " + node.XPos + "," + node.YPos + " '" + node.Caption.Text + "'"
                    + string.Concat(node.GetTargetObjects().OfType<DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.ISignal>().Select(s => " shows " + s.Name))
                    + string.Concat(node.Links.Select(l => " -> " + l.Destination.Name)));
        }

        [Command("rio-display", "<SCL file> <written file>   ConPackUtilitiesRIO: the file's single-line diagram into the IED's display, written back to a copy (CRW) and read again")]
        static void RioDisplay(string[] args)
        {
            var ied = NewRioProjectIed("RIO1", RioCode);
            var cds = (ConfigurationDataServer)ied.Kernel.GetServiceTool("ConfigurationDataServer");
            CdsIED model = AddRioDisplay(ied, cds);
            ConPackUtilitiesRIO.SetCRWOngoing(ied, true);
            var utils = new ConPackUtilitiesRIO();
            string file = Path.GetFullPath(Arg(args, 0, "SCL file")), written = Path.GetFullPath(Arg(args, 1, "written file"));
            Console.WriteLine("read: " + utils.ReadDisplayConfigurationFromFile(ied, model.LHMIDisplay, model, file));
            PrintDisplay(model);
            File.Copy(file, written, true);
            Console.WriteLine("written: " + utils.WriteGdeToSclFile(ied, written) + ", stored " + (cds.StoreCount.ContainsKey(ied.GuidValue) ? cds.StoreCount[ied.GuidValue] : 0) + " time(s)");
            foreach (var e in XDocument.Load(written).Root.Elements().Where(e => e.Name.LocalName == "Substation").Descendants())
                Console.WriteLine(new string(' ', 2 * e.Ancestors().Count()) + e.Name.LocalName + " " + string.Join(" ", e.Attributes().Where(a => !a.IsNamespaceDeclaration).Select(a => a.Name.LocalName + "=" + a.Value)));
            Console.WriteLine("read back: " + utils.ReadDisplayConfigurationFromFile(ied, model.LHMIDisplay, model, written));
            PrintDisplay(model);
        }
    }
}
