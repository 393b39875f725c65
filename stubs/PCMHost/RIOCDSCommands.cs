// PCMHost commands for the RIO CDS type data and CDS dispatcher (029): the type system the host's configuration data
// server gets for a RIO600 IED (built from the package's ACT type files and the IED's AD file). The IED is a RIO600
// object of a project of its own.
using System;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.RIO.CDS;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

namespace PCMHost
{
    public static partial class Program
    {
        [Command("rio-cds-typedata", "<AD file> [ConPack revision]   029 CDSTypeDataDispatcherRIO_v6.InitializeTypeData: function block, hardware module and housing types of the IED")]
        static void RioCdsTypeData(string[] args)
        {
            var ied = NewRioProjectIed("RIO1", RioCode);
            string design = Path.Combine(ied.Kernel.PCMDataLocation, "FIConPackImportedCID", "RIO600", "Application Designs", "1.8", Path.GetFileName(Arg(args, 0, "AD file")));
            Directory.CreateDirectory(Path.GetDirectoryName(design));
            File.Copy(args[0], design);
            ied.SetPropertyValue("ConfigFileName", typeof(string), Path.GetFileName(design));
            ied.Kernel.AddToolDescriptorInstance("Localizer", new Localizer { Culture = System.Globalization.CultureInfo.GetCultureInfo("en-US") });
            ied.Dso.SetPropertyValue("ConPackRevision", args.Length > 1 ? args[1] : "1.8");
            var typeData = new CDSTypeDataDispatcherRIO_v6();
            Console.WriteLine("initialized: " + typeData.InitializeTypeData(ied));
            foreach (IFunctionBlockType fb in typeData.FunctionBlockTypes.Values.Cast<IFunctionBlockType>().OrderBy(f => f.InternalTypeName))
                Console.WriteLine("function " + fb.InternalTypeName + " (" + fb.Name + ", " + fb.CategoryName + "): in "
                    + string.Join(",", fb.GetSignalTypeDescriptors(Direction.Input).Select(s => s.Name)) + "; out "
                    + string.Join(",", fb.GetSignalTypeDescriptors(Direction.Output).Select(s => s.Name)));
            foreach (HardwareModule hw in typeData.HardwareModuleTypes.Values)
                Console.WriteLine("hardware module " + hw.Name + " (variant " + hw.VariantName + ", " + hw.FunctionType.InternalTypeName + "): channels "
                    + string.Join(",", hw.ChannelTypeDescriptors.Select(c => c.Name + (c.Direction == Direction.Input ? " in" : " out"))));
            Console.WriteLine("housings " + typeData.HousingTypes.Count + ", displays " + typeData.DisplayTypes.Count + ", device types " + string.Join(",", typeData.DeviceTypeEnums.Enums.Select(e => e.Value)));
        }
    }
}
