// PCMHost command for the Tiger GDE dispatcher (GDEDispatcher): the single-line diagram of a device file read into the IED's LHMI
// display, as the ANSI wizard does it for a full-function catalog number (the host's CDS loaded with the IED's CDS type data).
using System.Collections.Generic;
using System.IO;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.GDEDispatcher;

namespace PCMHost
{
    public static partial class Program
    {
        [Command("tiger-display", "<device file>   GDEDispatcher: the file's single-line diagram into the Tiger IED's LHMI display (the file is the IED's design)")]
        static void TigerDisplay(string[] args)
        {
            var ied = NewTigerIedWithDesign(Arg(args, 0, "device file"));
            CdsIED model = TigerProject.AddDisplay(ied, (ConfigurationDataServer)ied.Kernel.GetServiceTool("ConfigurationDataServer"));
            new GDEDispatcher().ReadDisplayConfigurationFromFile(ied, null, model.LHMIDisplay, model, Path.GetFullPath(args[0]), false, new List<string>());
            PrintDisplay(model);
        }
    }
}
