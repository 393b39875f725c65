// PCMHost commands for the RIO object type (034 ObjectTypeRIO), the class the host creates first for a RIO600 IED: its
// descriptor and tools, verbs, structure hooks, parameter type data, localization and the dispatchers it hands out.
// The IED is a RIO600 of a project of its own whose object type is ObjectTypeRIO, created and initialised as the host
// does (run under xvfb-run -a: the type's import helper holds a file dialog).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.RIO;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Tools.CRW;
using DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability;
using DRAVEVIO.PCM.Tools.ACTInterfaces;
using DRAVEVIO.PCM.Tools.ICMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;

namespace PCMHost
{
    public static partial class Program
    {
        /// <summary>A RIO600 IED in a project of its own (with the host's user management and localizer, English), of the
        /// package's object type ObjectTypeRIO.</summary>
        public static NavigatorStructureObject NewRioTypedIed(string orderCode)
        {
            var ied = NewRioProjectIed("RIO1", orderCode);
            ied.Kernel.AddToolDescriptorInstance("UMS", new UserManagement { Culture = CultureInfo.GetCultureInfo("en-US") });
            ied.Kernel.AddToolDescriptorInstance("Localizer", new Localizer { Culture = CultureInfo.GetCultureInfo("en-US") });
            RIOObjectType.AssignPackageType(ied);
            return ied;
        }

        /// <summary>Installs an SCL design file as the IED's own copy in the project (where the package looks when it ships
        /// none of the IED's ConnPack version), named as the package names such copies (IED guid, order code hash), and
        /// names it the IED's configuration file.</summary>
        public static void InstallRioDesign(NavigatorStructureObject ied, string file)
        {
            string version = DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO.GetOrderCodeVersionInfo(ied).ConPack_Version;
            string folder = Path.Combine(ied.Kernel.PCMDataLocation, "FIConPackImportedCID", "RIO600", "Application Designs", version);
            string name = ied.GuidValue + "_" + ied.Dso.GetPropertyValue("OrderCode").ToString().GetHashCode() + "_" + Path.GetFileName(file);
            Directory.CreateDirectory(folder);
            File.Copy(file, Path.Combine(folder, name), true);
            ied.SetPropertyValue("ConfigFileName", typeof(string), name);
        }

        [Command("rio-object-type", "<order code>   034 J1 (xvfb-run -a): ObjectTypeRIO's descriptor and the tools it offers by IED version")]
        static void RioObjectType(string[] args)
        {
            var ied = NewRioTypedIed(Arg(args, 0, "order code"));
            InstallRioDesign(ied, Path.Combine(PackagesFolder, "RIO", "Application Designs", "1.8", "RIO01_AD.xml"));
            var type = (IPCMObjectType_v3)ied.PCMObjectType;
            var v2 = (IPCMObjectType_v2)type;
            Console.WriteLine(type.Name + " (" + type.Type + "): " + v2.Caption + ", " + type.Description + ", group " + v2.Group + ", icon " + v2.Icon.Width + "x" + v2.Icon.Height);
            foreach (var structure in new[] { DataStructureType.PlantStructure, DataStructureType.IEDParameterDataHierarchy })
                Console.WriteLine("parents in " + structure + ": " + string.Join(", ", v2.GetAcceptedParentsByType(structure)) + " / " + string.Join(", ", v2.GetAcceptedParentsByName(structure)));
            ied.Kernel.ActiveStructureType = DataStructureType.IEDParameterDataHierarchy;
            Console.WriteLine("IED version " + DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO.GetIEDVersion(ied) + ", tools: " + string.Join(", ", type.GetObjectTools(ied)));
        }

        [Command("rio-verbs", "<order code> [product family] [debug] [export]   034 J2 (xvfb-run -a): ObjectTypeRIO's verbs of the IED")]
        static void RioVerbs(string[] args)
        {
            var ied = NewRioTypedIed(Arg(args, 0, "order code"));
            ied.Kernel.ProductFamilyCode = args.Length > 1 ? args[1] : "PCM600";
            ied.Kernel.DebugModeEnabled = args.Contains("debug");
            if (args.Contains("export")) ied.SetPropertyValue("ExportConfigurationFilesChecked", typeof(bool), true);
            foreach (PCMVerb verb in ied.PCMObjectType.GetVerbs(ied))
                Console.WriteLine(verb.Text + (verb.Checked ? " (checked)" : ""));
        }

        [Command("rio-property-change", "<order code> <property> <old value> <new value>   034 J5 (xvfb-run -a): PropertyChange hook, the value stored")]
        static void RioPropertyChange(string[] args)
        {
            var ied = NewRioTypedIed(Arg(args, 0, "order code"));
            string property = Arg(args, 1, "property");
            ied.Dso.SetPropertyValue(property, Arg(args, 2, "old value"));
            ((IPCMStructureHooks)ied.PCMObjectType).PropertyChange("", property, args[2], Arg(args, 3, "new value"), ied);
            Console.WriteLine(property + ": " + ied.Dso.GetPropertyValue(property));
        }

        [Command("rio-parameter-types", "<AD file> <function>   034 J7 (xvfb-run -a): parameter type data and menu of a function of the IED's design")]
        static void RioParameterTypes(string[] args)
        {
            var ied = NewRioTypedIed(RioCode);
            InstallRioDesign(ied, Arg(args, 0, "AD file"));
            var function = new NavigatorStructureObject(ied.Kernel, Arg(args, 1, "function"), DataStructureObjectType.Function, ied);
            function.Dso.SetPropertyValue("FunctionID", args[1] + "+Settings");
            function.Dso.SetPropertyValue("FunctionRevision", "");
            var broker = (IPCMParameterTypeDataBroker)ied.PCMObjectType;
            IParameterTypeData[] parameters = broker.GetParameters(function);
            if (parameters == null) { Console.WriteLine("no parameters: " + PCMToolMessage.Log.Last().Message); return; }
            foreach (IParameterTypeData p in parameters)
                Console.WriteLine(p.NativeName + " (" + ((IParameterTypeData_v11)p).Category + "): " + p.Caption);
            IParameterMenu menu = broker.GetMenu(function);
            if (menu == null) Console.WriteLine("no menu");
            else PrintMenu(menu, "");
        }

        [Command("rio-localization", "<culture> <IEC|ANSI|IEC61850> <name> ...   034 J8 (xvfb-run -a): cultures, texts and event descriptions of the package")]
        static void RioLocalization(string[] args)
        {
            var ied = NewRioTypedIed(RioCode);
            var culture = CultureInfo.GetCultureInfo(Arg(args, 0, "culture"));
            var terminology = (Terminology)Enum.Parse(typeof(Terminology), Arg(args, 1, "standard"));
            var localization = (IPCMLocalization_v3)ied.PCMObjectType;
            Console.WriteLine("cultures: " + string.Join(", ", localization.GetSupportedCultures(ied).Select(c => c.Culture.Name + "/" + c.Terminology)));
            foreach (string name in args.Skip(2))
                Console.WriteLine(name + ": " + localization.GetString(name, culture, terminology, ied));
            var descriptions = ((IPCMLanguageMappingBroker)localization).GetCommunicationEventDescriptions(culture, args[1]);
            Console.WriteLine("event descriptions: " + string.Join(", ", descriptions.Keys.Cast<string>().OrderBy(k => k)));
        }

        [Command("rio-brokers", "<order code> [PCM frame version]   034 J13 (xvfb-run -a): the dispatchers ObjectTypeRIO hands out for the IED")]
        static void RioBrokers(string[] args)
        {
            var ied = NewRioTypedIed(Arg(args, 0, "order code"));
            if (args.Length > 1) ied.Kernel.PCMFrameVersion = Version.Parse(args[1]);
            object type = ied.PCMObjectType;
            Action<string, Func<object>> show = (what, get) =>
            {
                object result;
                try { result = get(); } catch (Exception e) { result = "error: " + e.Message; }
                Console.WriteLine(what + ": " + (result == null ? "none" : result is string ? result : result.GetType().FullName));
            };
            show("parameter dispatcher", () => ((IPCMParameterDispatcherBrokerWithIedNso)type).GetParameterDispatcher(ied));
            show("CDS type data", () => ((IPCMCDSTypeDataBroker)type).GetCDSTypeData(ied));
            show("CDS dispatcher", () => ((IPCMCDSDispatcherBroker)type).GetPCMConfigurationDispatcher(ied));
            show("SCL dispatcher", () => ((ISCLDispatcherBroker)type).GetDispatcher());
            show("SCL type data", () => ((ISCLTypeDataBroker)type).GetSCLTypeData(ied));
            show("transaction dispatcher", () => ((IPCMTransactionDispatcherBroker)type).GetTransactionDispatcher(ied));
            show("IEDUM dispatcher", () => ((IIEDUMDispatcherBroker)type).GetIEDUMDispatcher());
            show("IEDUM type data", () => ((IIEDUMDispatcherBroker)type).GetIEDUMTypeDataBroker());
            show("SMT capability", () => ((IPCMSMTCapabilityBroker)type).PCMCapability());
            show("SCL capability", () => ((ISCLCapabilityTypeDataBroker)type).GetSCLCapabiltyTypeData(ied));
            show("ICM", () => ((ICMBroker)type).GetIEDConfigurationMigration());
            show("ACT dispatcher", () => ((IPCMACTDispatcherBroker)type).GetPCMACTDispatcher(ied));
            show("property descriptor", () => ((DRAVEVIO.PCM.ObjectTypes.RIO.PropertyDefinitions.IPropertyDescriptorBroker)type).GetDescriptor());
            show("configuration wizard", () => ((IPCMConfigurationWizardBroker)type).GetConfigurationWizard());
        }
    }
}
