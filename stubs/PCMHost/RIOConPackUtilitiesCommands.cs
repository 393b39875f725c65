// PCMHost commands for the RIO utilities library (ConPackUtilitiesRIO): file locations of a RIO IED, order code and versions, SCL
// file editing. The IED is a RIO600 object of the package's object type ObjectTypeRIO; its files live in the project folder
// (<PCMDataLocation>/FIConPackImportedCID/RIO600/...) unless the package ships them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.Utility.Exceptions;

namespace PCMHost
{
    public static partial class Program
    {
        /// <summary>A RIO600 IED with the given order code, created as the host creates one.</summary>
        public static NavigatorStructureObject NewRioIed(string caption, string orderCode)
        {
            var ied = NewIed(caption, "RIO600");
            ied.HostIed(new DRAVEVIO.PCM.ObjectTypes.RIO.ObjectTypeRIO());
            ied.Dso.SetPropertyValue("OrderCode", orderCode);
            return ied;
        }

        [Command("rio-file-locations", "<order code> [stored device file]   ConPackUtilitiesRIO: AD, device and configuration file of a RIO IED")]
        static void RioFileLocations(string[] args)
        {
            var ied = NewRioIed("RIO1", Arg(args, 0, "order code"));
            if (args.Length > 1) ConPackUtilitiesRIO.SetDeviceFilePath(ied, Path.GetFullPath(args[1]));
            Console.WriteLine("description files: " + ConPackUtilitiesRIO.GetDescriptionFileDirectory(ied));
            Console.WriteLine("AD file: " + ConPackUtilitiesRIO.GetADFilePath(ied, false));
            Console.WriteLine("AD file directory: " + ConPackUtilitiesRIO.GetADFileDirectory(ied));
            Console.WriteLine("device file: " + ConPackUtilitiesRIO.GetDeviceFilePath(ied));
            Console.WriteLine("configuration file: " + ConPackUtilitiesRIO.GetConfigurationFilePath(ied));
        }

        [Command("rio-ordercode", "<order code>   OrderNumber: order code fields, IED version and order code version of a RIO IED")]
        static void RioOrderCode(string[] args)
        {
            string code = Arg(args, 0, "order code");
            var ied = NewRioIed("RIO1", code);
            ConPackUtilitiesRIO.OrderNumber = new OrderNumber();
            ConPackUtilitiesRIO.OrderNumber.Init_OrderCodeData(ied);
            OrderNumber on = ConPackUtilitiesRIO.OrderNumber;
            Console.WriteLine("order code read: " + on.Get());
            Console.WriteLine("power supply: " + Option(on.asPowerSupply1, on.PowerSupply1) + ", communication module: " + Option(on.asCommunicationModule, on.CommunicationModule));
            var positions = new[] { on.Position1, on.Position2, on.Position3, on.Position4, on.Position5, on.Position6, on.Position7, on.Position8, on.Position9, on.Position10 };
            var lists = new[] { on.asPosition1, on.asPosition2, on.asPosition3, on.asPosition4, on.asPosition5, on.asPosition6, on.asPosition7, on.asPosition8, on.asPosition9, on.asPosition10 };
            Console.WriteLine("positions: " + string.Join(", ", positions.Select((p, i) => (i + 1) + " " + Option(lists[i], p))));
            if (code.Length == ConPackUtilitiesRIO.ORDER_CODE_LENGTH)
                Console.WriteLine("valid: " + on.CheckFieldValidity(on.splitOrderCode(ref code)));
            Console.WriteLine("IED version: " + ConPackUtilitiesRIO.GetIEDVersion(ied));
            OrderCodeVersionInfo info = ConPackUtilitiesRIO.GetOrderCodeVersionInfo(ied);
            Console.WriteLine("order code version: " + (info == null ? "none" : info.OrderCode_Version + " (IED " + info.IED_Version + ", ConnPack " + info.ConPack_Version + ")"));
        }

        static string Option(System.Collections.ArrayList list, int index)
        {
            return index >= 0 && index < list.Count ? ((OrderDisplayValuePair)list[index]).Name : "-";
        }

        [Command("rio-scl-edit", "<SCL file> <IED name> <new IED name> <new IP> [FD=block ...]   ConPackUtilitiesRIO: rename, set IP, split datasets, signals file")]
        static void RioSclEdit(string[] args)
        {
            string source = Arg(args, 0, "SCL file"), name = Arg(args, 1, "IED name"), newName = Arg(args, 2, "new IED name"), ip = Arg(args, 3, "new IP");
            var ied = NewRioIed(name, "---AA-LAG------------------------------");
            string file = InstallIedFile(ied, source);
            var utils = new ConPackUtilitiesRIO();
            Console.WriteLine("renamed: " + utils.ChangeSCLTechnicalKey(file, name, newName, "", "", ""));
            ied.Dso.SetPropertyValue("SCLTechnicalKey", newName);
            Console.WriteLine("IP set: " + utils.ChangeIPAddressInSCL(ied, file, ip));
            var blocks = args.Skip(4).Select(a => a.Split('=')).ToDictionary(a => a[0], a => a[1]);
            var splitter = new DataSetSplitter { CurrentIEDVersion = ConPackUtilitiesRIO.GetIEDVersion(ied) };
            splitter.SplitDataSets(ied, blocks, file, file, newName);
            new StructuredDSValidator().CreateSignalsFile(ied, file, newName);
            XNamespace scl = "http://www.iec.ch/61850/2003/SCL";
            XDocument doc = XDocument.Load(file);
            Console.WriteLine(file + ": IED " + string.Join(", ", doc.Descendants(scl + "IED").Select(e => (string)e.Attribute("name"))) + ", IP " + string.Join(", ", doc.Descendants(scl + "P").Where(e => (string)e.Attribute("type") == "IP").Select(e => e.Value)));
            foreach (XElement ds in doc.Descendants(scl + "DataSet"))
                Console.WriteLine("dataset " + (string)ds.Attribute("name") + ": " + string.Join(", ", ds.Elements().Select(f => (string)f.Attribute("prefix") + (string)f.Attribute("lnClass") + (string)f.Attribute("lnInst") + "." + (string)f.Attribute("doName"))));
            foreach (string signals in Directory.GetFiles(Path.GetDirectoryName(file), ied.GuidValue + "_*_Signals.xml"))
                Console.WriteLine("signals: " + string.Join(", ", XDocument.Load(signals).Root.Elements().Select(e => e.Value)));
        }

        /// <summary>
        /// Puts an SCL file into the project as the IED's device file (with DataSetRules.xml from the same folder,
        /// if there), where the import puts it.
        /// </summary>
        static string InstallIedFile(NavigatorStructureObject ied, string source)
        {
            string file = ConPackUtilitiesRIO.GetDeviceFilePath(ied);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.Copy(source, file, true);
            string rules = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(source)), "DataSetRules.xml");
            if (File.Exists(rules)) File.Copy(rules, Path.Combine(Path.GetDirectoryName(file), "DataSetRules.xml"), true);
            return file;
        }
    }
}
