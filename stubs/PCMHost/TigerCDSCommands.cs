// PCMHost commands for the Tiger CDS, SCL and SMT dispatchers (003, 021, 020), created through the Tiger IED's object type.
using System;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability;

namespace PCMHost
{
    public static partial class Program
    {
        /// <summary>
        /// A Tiger IED (order code version E) whose application design is the given file, installed where the package
        /// keeps an IED's imported design (FIConPackImportedCID\REF615R\Application Designs\4.0 of the data location).
        /// </summary>
        static NavigatorStructureObject NewTigerIedWithDesign(string adFile)
        {
            var ied = NewTigerIed("E", SclEdition.Scl61850Editions.Edition2);
            string target = Path.Combine(ied.Kernel.PCMDataLocation, "FIConPackImportedCID", "REF615R", "Application Designs", "4.0", Path.GetFileName(adFile));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(adFile, target, true);
            ied.SetPropertyValue("ConfigFileName", typeof(string), Path.GetFileName(adFile));
            return ied;
        }

        [Command("tiger-cds-typedata", "<AD file>   003 CDS type data: function block types with signals, hardware modules, display/housing/node types of the IED")]
        static void TigerCdsTypeData(string[] args)
        {
            var ied = NewTigerIedWithDesign(Arg(args, 0, "AD file"));
            IPCMCDSTypeData typeData = ((IPCMCDSTypeDataBroker)ied.PCMObjectType).GetCDSTypeData(ied);
            typeData.InitializeTypeData(ied);
            foreach (IFunctionBlockType fb in typeData.FunctionBlockTypes.Values.Cast<IFunctionBlockType>().OrderBy(f => f.InternalTypeName))
                Console.WriteLine(fb.InternalTypeName + " (" + fb.Name + ", " + fb.CategoryName + ", " + fb.LogicType + "): in "
                    + string.Join(",", fb.GetSignalTypeDescriptors(Direction.Input).Select(s => s.Name)) + "; out "
                    + string.Join(",", fb.GetSignalTypeDescriptors(Direction.Output).Select(s => s.Name)));
            Console.WriteLine("hardware modules " + typeData.HardwareModuleTypes.Count + ", displays " + typeData.DisplayTypes.Count
                + ", housings " + typeData.HousingTypes.Count + ", IED type " + typeData.DeviceTypeEnums.GetTextValue(0));
        }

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
