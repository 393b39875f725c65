// PCMHost commands for the Tiger CDS, SCL and SMT dispatchers (003, 021, 020), created through the Tiger IED's object type.
using System;
using System.Linq;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability;

namespace PCMHost
{
    public static partial class Program
    {
        [Command("tiger-smt-grids", "<order code> [PCM frame version]   020 SMT capability: grids of the IED version (ACT/Tiger_IEDCapability.xml), SCL capability")]
        static void TigerSmtGrids(string[] args)
        {
            var ied = NewTigerIed(Arg(args, 0, "order code"), SclEdition.Scl61850Editions.Edition2);
            if (args.Length > 1) ied.Kernel.PCMFrameVersion = new Version(args[1]);
            foreach (var grid in ((IPCMSMTCapabilityBroker)ied.PCMObjectType).PCMCapability().GetSMTGridSettings(ied))
                Console.WriteLine(grid.GridOrder + " " + grid.GridName + " (" + grid.GridType + ", " + grid.DisplayMode + ", binary " + grid.BinaryGrid + "): "
                    + string.Join("+", grid.SourceModuleTypes.Select(t => t.Name)) + " [" + grid.SourceQuantity + "; " + string.Join("|", grid.SourceGooseDataTypes) + "] -> "
                    + string.Join("+", grid.TargetModuleTypes.Select(t => t.Name)) + " [" + grid.TargetQuantity + "]");
            var scl = (ISCLCapabilityTypeData_v3)((ISCLCapabilityTypeDataBroker)ied.PCMObjectType).GetSCLCapabiltyTypeData(ied);
            Console.WriteLine("SCL: smvID " + scl.GetMinSmvIdLength("S1") + ".." + scl.GetMaxSmvIdLength("S1") + ", report clients " + scl.GetMaxReportClients("S1")
                + ", GOOSE data set FCs " + string.Join(",", scl.GetDataSetFCsGse("S1")));
        }
    }
}
