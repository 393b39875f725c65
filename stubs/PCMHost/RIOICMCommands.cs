// PCMHost command for the RIO ICM dispatcher: the host's IED configuration migration run on a RIO600 IED of the
// in-memory project, handed out by ObjectTypeRIO's ICM broker, one IIEDConfigurationMigration member after the other.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.ObjectTypes.RIO;
using DRAVEVIO.PCM.Tools.ICMInterfaces;

namespace PCMHost
{
    public static partial class Program
    {
        [Command("rio-icm", "<order code> <SCL file of the IED> [module order code ...]   ICM: IED versions offered, the IED migrated to the first, module order codes after it")]
        static void RioIcm(string[] args)
        {
            var kernel = new PCMKernel(Path.Combine(Path.GetTempPath(), "PCMData_" + Guid.NewGuid().ToString("N")));
            var cds = new ConfigurationDataServer();
            kernel.AddServiceTool("ConfigurationDataServer", cds);
            var system = new NavigatorStructureObject(kernel, "Substation1", DataStructureObjectType.System, new NavigatorStructureObject(kernel, "Project1", DataStructureObjectType.ParentProject));
            var ied = new NavigatorStructureObject(kernel, "RIO1", DataStructureObjectType.IED, new NavigatorStructureObject(kernel, "Bay1", DataStructureObjectType.BAY, system));
            ied.Dso.SetPropertyValue("IEDType", "RIO600");
            ied.Dso.SetPropertyValue("SCLTechnicalKey", "RIO1");
            ied.Dso.SetPropertyValue("OrderCode", Arg(args, 0, "order code"));
            ied.HostIed(new ObjectTypeRIO());
            AddRioTypes(cds);
            // The host's CDS type data of the IED type: a module type per module LN of the package's 1.8 modules file.
            foreach (string ln in System.Xml.Linq.XDocument.Load(Path.Combine(ConPackUtilitiesRIO.GetDescriptionFileDirectory(ied), "1.8", "RIO01_products.xml")).Descendants("LN").Select(l => (string)l.Attribute("name")).Distinct())
                cds.TypeSystem.AddHardwareModuleType(new CdsType(ln, ln) { VariantName = ln.Substring(4).TrimEnd("0123456789".ToCharArray()) });
            var sds = new SCLDataServer();
            ied.Kernel.AddServiceTool("SCLDataServer", sds);
            sds.Load(ied, Path.GetFullPath(Arg(args, 1, "SCL file of the IED")), "RIO1");
            CdsIED model = cds.GetIED(ied);
            model.AddApplication("Application");
            model.AddHardwareModule("DIM", 2, (CdsType)cds.TypeSystem.LookupHwModTypeDescriptor("LD0.DIM1")).ModuleIdentifier = "LD0.DIM1";
            model.AddHardwareModule("BIO", 1, (CdsType)cds.TypeSystem.LookupHwModTypeDescriptor("LD0.BIO1")).ModuleIdentifier = "LD0.BIO1";
            ied.SetPropertyValue("moduleOrderCodes", typeof(Dictionary<int, string>), args.Skip(2).Select((c, i) => new { c, i }).ToDictionary(x => x.i + 1, x => x.c));
            // The host asks the IED's object type (its ICM broker) for the migration.
            var icm = (IIEDConfigurationMigration_V4)((ICMBroker)ied.PCMObjectType).GetIEDConfigurationMigration();
            Console.WriteLine("current IED version: " + icm.GetCurrentIEDVersion(ied));
            string[] versions = icm.GetSupportedIEDVersions(ied);
            Console.WriteLine("versions offered: " + string.Join(", ", versions));
            if (versions.Length == 0) return;
            Console.WriteLine("prepared: " + icm.PrepareForMigration(ied));
            Console.WriteLine("version set: " + icm.SetCurrentIEDVersion(ied, versions[0]) + ", order code " + ied.Dso.GetPropertyValue("OrderCode") + ", ICM in progress " + ConPackUtilitiesRIO.ICMInProgress);
            Console.WriteLine("configuration updated: " + icm.CompleteConfigurationUpdate(ied) + ", ICM performed " + ied.Dso.GetPropertyValue("IsICMPerformed"));
            var sclIed = sds.GetSCL(ied).Descendants().First(e => e.Name.LocalName == "IED");
            Console.WriteLine("SCL of the IED: configVersion " + (string)sclIed.Attribute("configVersion") + ", services " + string.Join(" ", sclIed.Elements().First(e => e.Name.LocalName == "Services").Elements().Select(e => e.ToString(System.Xml.Linq.SaveOptions.DisableFormatting))));
            Console.WriteLine("hardware modules: " + string.Join(", ", model.Housing.HardwareModules.Select(m => m.Name + " in slot " + m.SlotIdentifier)));
            Console.WriteLine("completed: " + icm.IEDConfigurationMigrationCompleted(ied, true) + ", IED version " + icm.GetCurrentIEDVersion(ied) + ", ICM in progress " + ConPackUtilitiesRIO.ICMInProgress);
            object codes = null;
            ied.TryGetPropertyValue("moduleOrderCodes", ref codes);
            Console.WriteLine("module order codes: " + string.Join(", ", ((Dictionary<int, string>)codes).Select(p => p.Key + "=" + p.Value)));
        }
    }
}
