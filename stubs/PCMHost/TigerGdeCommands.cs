// PCMHost command for the Tiger GDE dispatcher (002): the single-line diagram of a device file read into the IED's LHMI
// display, as the ANSI wizard does it for a full-function catalog number.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.GDEDispatcher;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

namespace PCMHost
{
    public static partial class Program
    {
        /// <summary>
        /// The host's display type data for a Tiger IED: a display node type per symbol, the Large display of the package's
        /// ACT/DisplayTypesHash.xml (the IED's LHMI display), and the display signals of ACT/NodeTypeHash.xml as output
        /// signals of one block each.
        /// </summary>
        public static CdsIED AddTigerDisplay(NavigatorStructureObject ied, ConfigurationDataServer cds)
        {
            foreach (LHMINodeType t in Enum.GetValues(typeof(LHMINodeType))) cds.TypeSystem.AddDisplayNodeType(new CdsDisplayNodeType(t));
            string act = Path.Combine(ied.ConnPackRootDirectory(), "ACT");
            var d = XDocument.Load(Path.Combine(act, "DisplayTypesHash.xml")).Descendants("DisplayType").First();
            Func<string, int> n = a => (int)d.Attribute(a);
            var large = new CdsDisplayType((string)d.Attribute("Name"), 0) { DisplayWidth = n("DisplayWidth"), DisplayHeight = n("DisplayHeight"), SymbolSize = n("SymbolSize"), CharacterWidth = n("CharacterWidth"), CharacterHeight = n("CharacterHeight") };
            cds.TypeSystem.AddDisplayType(large);
            CdsIED model = cds.GetIED(ied);
            model.CreateDisplay(large);
            var pou = model.AddApplication("REF615R").AddTask("REF615R task").AddPOU("REF615R POU");
            foreach (var signal in XDocument.Load(Path.Combine(act, "NodeTypeHash.xml")).Descendants("Signal"))
            {
                string name = signal.Attribute("Name").Value;
                var type = new CdsType(name, name);
                type.Signals.Add(new CdsType(name, name) { Direction = Direction.Output, Visibility = SignalVisibility.DisplayNode, TypeObjectId = new Guid(signal.Attribute("TypeId").Value) });
                pou.AddFunctionBlock(name, type);
            }
            return model;
        }

        [Command("tiger-display", "<device file>   002 GDEDispatcher: the file's single-line diagram into the Tiger IED's LHMI display")]
        static void TigerDisplay(string[] args)
        {
            var ied = NewTigerIed("HBFAAAAANBE1BAN1XE", SclEdition.Scl61850Editions.Edition2);
            CdsIED model = AddTigerDisplay(ied, (ConfigurationDataServer)ied.Kernel.GetServiceTool("ConfigurationDataServer"));
            new GDEDispatcher().ReadDisplayConfigurationFromFile(ied, null, model.LHMIDisplay, model, Path.GetFullPath(Arg(args, 0, "device file")), false, new List<string>());
            PrintDisplay(model);
        }
    }
}
