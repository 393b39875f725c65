// PCMHost commands for the RIO CDS type data and CDS dispatcher (CDSTypeDataDispatcherRIO, CDSDispatcherRIO): the type system the host's configuration data
// server gets for a RIO600 IED (built from the package's ACT type files and the IED's AD file), and the dispatcher's
// reads from the IED. The IED is a RIO600 object in a project of its own (Substation1 > Station1 > Bay1 > RIO1).
using System;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.RIO.CDS;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.Utility.Exceptions;

namespace PCMHost
{
    public static partial class Program
    {
        /// <summary>A RIO600 IED of ConPack 1.8 whose imported design is the given AD file.</summary>
        static NavigatorStructureObject NewRioIedWithDesign(string adFile)
        {
            var project = (NavigatorStructureObject)NewRioProjectIed("RIO0", RioCode).GetParent().GetParent();
            var kernel = (PCMKernel)project.Kernel;
            var station = new NavigatorStructureObject(kernel, "Station1", DataStructureObjectType.Station, project);
            var ied = new NavigatorStructureObject(kernel, "RIO1", DataStructureObjectType.IED, new NavigatorStructureObject(kernel, "Bay1", DataStructureObjectType.Bay, station));
            ied.Dso.SetPropertyValue("IEDType", "RIO600");
            ied.Dso.SetPropertyValue("OrderCode", RioCode);
            ied.HostIed(new DRAVEVIO.PCM.ObjectTypes.RIO.ObjectTypeRIO());
            string design = Path.Combine(kernel.PCMDataLocation, "FIConPackImportedCID", "RIO600", "Application Designs", "1.8", Path.GetFileName(adFile));
            Directory.CreateDirectory(Path.GetDirectoryName(design));
            File.Copy(adFile, design);
            ied.SetPropertyValue("ConfigFileName", typeof(string), Path.GetFileName(design));
            return ied;
        }

        [Command("rio-cds-typedata", "<AD file> [ConPack revision]   CDS type data from ObjectTypeRIO (CDSTypeDataDispatcherRIO_v6), InitializeTypeData: function block, hardware module and housing types of the IED")]
        static void RioCdsTypeData(string[] args)
        {
            var ied = NewRioIedWithDesign(Arg(args, 0, "AD file"));
            if (args.Length > 1) ied.Dso.SetPropertyValue("ConPackRevision", args[1]);
            var typeData = (CDSTypeDataDispatcherRIO)((IPCMCDSTypeDataBroker)ied.PCMObjectType).GetCDSTypeData(ied);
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

        [Command("rio-cds-read", "<AD file> [online <device file> <device's configuration file>]   CDSDispatcherRIO from ObjectTypeRIO: read the application and the display configuration of an IED that is offline, or online from the device")]
        static void RioCdsRead(string[] args)
        {
            var ied = NewRioIedWithDesign(Arg(args, 0, "AD file"));
            var cds = (ConfigurationDataServer)ied.Kernel.GetServiceTool("ConfigurationDataServer");
            CdsIED model = cds.GetIED(ied);
            bool online = args.Length > 1 && args[1] == "online";
            if (online) AddRioTypes(cds);
            using (var ftp = online ? AttachRioDevice(ied, Arg(args, 2, "device file")) : null)
            {
                // The device holds its configuration as C:\RioConf_Backup.xml, which the read fetches.
                if (online) File.Copy(Arg(args, 3, "device's configuration file"), Path.Combine(ftp.Root, "RioConf_Backup.xml"));
                // The host's IED user management holds the IED's user, which the display read's login falls back on.
                var users = new DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM.IEDUMServiceTool();
                users.StoreUser(ied.GuidValue, ConPackUtilitiesRIO.FTP_USER_NAME, ConPackUtilitiesRIO.FTP_PASSWORD);
                ied.Kernel.AddServiceTool(DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM.IEDUMToolIDs.IEDUMServicetoolID, users);
                var dispatcher = (CDSDispatcherRIO)((IPCMCDSDispatcherBroker)ied.PCMObjectType).GetPCMConfigurationDispatcher(ied);
                Console.WriteLine("application read: " + dispatcher.ReadApplicationFromIED(ied, model.AddApplication("Application")) + ", applications " + model.ApplicationList.Count
                    + ", blocks " + string.Join(" ", model.ApplicationList.SelectMany(a => model.GetFunctions(a)).Select(f => f.Name + "." + f.InstanceNumber)));
                try { Console.WriteLine("display read: " + dispatcher.ReadDisplayConfigurationFromIED(ied, null, model)); }
                catch (PCMToolException e) { Console.WriteLine("display read: " + e.Message); }
            }
        }
    }
}
