// PCMHost commands for the Tiger CDS, SCL and SMT dispatchers, created through the Tiger IED's object type.
using System;
using System.IO;
using System.Linq;
using System.Xml;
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
        /// A Tiger IED (order code version XE) whose application design is the given file, installed where the package
        /// keeps an IED's imported design (FIConPackImportedCID\REF615R\Application Designs\4.0 of the data location).
        /// </summary>
        static NavigatorStructureObject NewTigerIedWithDesign(string adFile)
        {
            var ied = NewTigerIed("HBFAAAAANBE1BAN1XE", SclEdition.Scl61850Editions.Edition2);
            string target = Path.Combine(ied.Kernel.PCMDataLocation, "FIConPackImportedCID", "REF615R", "Application Designs", "4.0", Path.GetFileName(adFile));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(adFile, target, true);
            ied.SetPropertyValue("ConfigFileName", typeof(string), Path.GetFileName(adFile));
            return ied;
        }

        [Command("tiger-cds-typedata", "<AD file> [PCM frame version]   CDS type data: function block types with signals, hardware modules, display/housing/node types of the IED")]
        static void TigerCdsTypeData(string[] args)
        {
            var ied = NewTigerIedWithDesign(Arg(args, 0, "AD file"));
            if (args.Length > 1) ied.Kernel.PCMFrameVersion = new Version(args[1]);
            IPCMCDSTypeData typeData = ((IPCMCDSTypeDataBroker)ied.PCMObjectType).GetCDSTypeData(ied);
            typeData.InitializeTypeData(ied);
            foreach (IFunctionBlockType fb in typeData.FunctionBlockTypes.Values.Cast<IFunctionBlockType>().OrderBy(f => f.InternalTypeName))
                Console.WriteLine(fb.InternalTypeName + " (" + fb.GetType().Name + " " + fb.Name + ", " + fb.CategoryName + ", " + fb.LogicType + (fb.IsSystemFunction ? ", system" : "") + "): in "
                    + string.Join(",", fb.GetSignalTypeDescriptors(Direction.Input).Select(s => s.Name)) + "; out "
                    + string.Join(",", fb.GetSignalTypeDescriptors(Direction.Output).Select(s => s.Name)));
            Console.WriteLine("hardware modules " + typeData.HardwareModuleTypes.Count + ", displays " + typeData.DisplayTypes.Count
                + ", housings " + typeData.HousingTypes.Count + ", IED type " + typeData.DeviceTypeEnums.GetTextValue(0));
        }

        static string SclSummary(string file)
        {
            var d = new XmlDocument(); d.Load(file);
            Func<string, string> names = tag => string.Join(",", d.GetElementsByTagName(tag, "*").Cast<XmlElement>().Select(e => e.GetAttribute("name")));
            return "IED " + names("IED") + "; bays " + names("Bay") + "; LNode " + d.GetElementsByTagName("LNode", "*").Count
                + "; ClientLN " + string.Join(",", d.GetElementsByTagName("ClientLN", "*").Cast<XmlElement>().Select(e => e.GetAttribute("iedName") + "/" + e.GetAttribute("lnClass")))
                + "; tACT " + d.GetElementsByTagName("FB", "tACT.dravevio.com").Count + "; ctlModel DAI " + d.SelectNodes("//*[local-name()='DAI'][@name='ctlModel']").Count
                + "; IP " + string.Join(",", d.GetElementsByTagName("P", "*").Cast<XmlElement>().Select(e => e.GetAttribute("type") + "=" + e.InnerText))
                + "; Substation " + d.GetElementsByTagName("Substation", "*").Count + ", DataTypeTemplates " + d.GetElementsByTagName("DataTypeTemplates", "*").Count;
        }

        [Command("tiger-scl-read", "<SCL file>   SCLDispatcher.ReadIEDSCL (offline): the IED's configuration file as PCM gets it from the device")]
        static void TigerSclRead(string[] args)
        {
            var ied = NewTigerIedWithDesign(Arg(args, 0, "SCL file"));
            ISCLDispatcher dispatcher = ((ISCLDispatcherBroker)ied.PCMObjectType).GetDispatcher();
            dispatcher.OnSCLTransmissionProgress += (s, e) => Console.WriteLine(e.TransmissionType + " " + e.Percent + "%");
            FileInfo file = dispatcher.ReadIEDSCL(ied);
            Console.WriteLine(file == null ? "no file" : file.FullName + "\n" + SclSummary(file.FullName));
        }

        [Command("tiger-scl-write", "<SCL file>   SCLDispatcher.WriteIEDSCL (offline): the file PCM hands over, made into the device's file")]
        static void TigerSclWrite(string[] args)
        {
            var ied = NewTigerIedWithDesign(Arg(args, 0, "SCL file"));
            string given = Path.Combine(ied.Kernel.PCMDataLocation, "FIConPackSclTemp", Path.GetFileName(args[0]));
            Directory.CreateDirectory(Path.GetDirectoryName(given));
            File.Copy(args[0], given, true);
            ISCLDispatcher dispatcher = ((ISCLDispatcherBroker)ied.PCMObjectType).GetDispatcher();
            dispatcher.WriteIEDSCL(ied, new FileInfo(given));
            string written = Path.Combine(Path.GetDirectoryName(given), Path.GetFileNameWithoutExtension(given) + "_" + Path.GetExtension(given));
            Console.WriteLine(written + "\n" + SclSummary(written));
        }

        [Command("tiger-scl-dataset-lns", "<SCL file> <function, e.g. LD0.PHLPTOC1>   SCLTypeData.GetDataSetLNDefinitions: access points, LDs, LNs, data sets of the function")]
        static void TigerSclDataSetLns(string[] args)
        {
            var ied = NewTigerIedWithDesign(Arg(args, 0, "SCL file"));
            var function = new CdsPOU(null).AddFunctionBlock(Arg(args, 1, "function"), new CdsType(args[1], args[1]));
            foreach (var ap in ((ISCLTypeDataBroker)ied.PCMObjectType).GetSCLTypeData(ied).GetDataSetLNDefinitions(ied, function))
            {
                Console.WriteLine("AccessPoint " + ap.Name + " clock " + ap.IsClock + " router " + ap.IsRouter);
                foreach (var ld in ((IAccessPointServerDefinition)ap).LogicalDevices)
                    foreach (var ln in ld.LogicalNodes)
                        Console.WriteLine("  " + ld.Inst + " " + ln.Prefix + ln.TypeID + " " + ln.Instance + ": " + string.Join(", ", (ln.DataSets ?? new System.Collections.Generic.List<IDataSetDefinition>())
                            .Select(ds => ds.Name + "(" + string.Join(" ", ds.FCDAEntries.Select(f => f.DOName + "." + f.DAName + "[" + f.FC + "]")) + ")")));
            }
        }

        [Command("tiger-smt-grids", "<order code> [PCM frame version]   SMT capability: grids of the IED version (ACT/Tiger_IEDCapability.xml), SCL capability")]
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
