// Stand-in for the host's project of a Tiger IED (with the host's user and localizer tools): the IED (object type ObjectTypeTiger; its output
// SCL kept in the project data) below a bay and a substation unit (SCL editions), a function group object
// and a function object per commonSA function of the IED's SCL file, and that file installed where the package looks
// for the IED's output SCL; the host's parameter data server holds the functions' parameters; the IED's device is
// filled from a device file; a parameter dispatcher job is started and waited for as the host's tool does.
// The CDS loaded with the IED's CDS type data for its display (GDEDispatcher).
// For the 640 wizard handler (WizardHandler_IEC_640): hardware module types and a module wired to a function in the CDS, and the
// handler's page view models made without its WPF views.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using DRAVEVIO.PCM.Device;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.ViewModel;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackGenUtilities.WPF;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.WizardHandlers;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;

namespace PCMHost
{
    public static class TigerProject
    {
        static readonly XNamespace CommonSA = "commonSA.dravevio.com";

        public static NavigatorStructureObject NewIed(string orderCode)
        {
            var kernel = new PCMKernel(Path.Combine(Path.GetTempPath(), "PCMData", Guid.NewGuid().ToString("N")));
            var station = new NavigatorStructureObject(kernel, "Station", DataStructureObjectType.SubStationUnit);
            var bay = new NavigatorStructureObject(kernel, "Bay", DataStructureObjectType.Bay, station);
            var ied = new NavigatorStructureObject(kernel, "TIGER1", DataStructureObjectType.IED, bay);
            ied.HostIed(new ObjectTypeTiger());
            ied.SetSclEdition(SclEdition.Scl61850Editions.Edition2, SclEdition.Of.PCM);
            ied.SetSclEdition(SclEdition.Scl61850Editions.Edition2, SclEdition.Of.IED);
            ied.Dso.SetPropertyValue("IEDType", "REF615R");
            ied.Dso.SetPropertyValue("OrderCode", orderCode);
            ied.Dso.SetPropertyValue("IP", "127.0.0.1");
            ied.Dso.SetPropertyValue("guidPairs", "");
            ied.Dso.SetPropertyValue("ADFileLocation", ConPackUtilities.TIGER_CONF, Path.Combine(kernel.PCMDataLocation, "4.0", ied.Caption + ".scd"));
            return ied;
        }

        public static NavigatorStructureObject NewIed(string sclFile, string orderCode)
        {
            var ied = NewIed(orderCode);
            var kernel = ied.Kernel;
            var objects = XDocument.Load(sclFile).Descendants(CommonSA + "Object").ToList();
            foreach (var function in objects.Where(o => (string)o.Attribute("type") == "Function"))
            {
                var node = function.Element(CommonSA + "Node");
                string group = objects.Where(o => (string)o.Attribute("type") == "FunctionGroup" && (string)o.Element(CommonSA + "Name") == (string)function.Element(CommonSA + "Name"))
                    .Select(o => (string)o.Element(CommonSA + "Node").Attribute("name")).First();
                var groupNso = ied.GetAllNodesOnObject().FirstOrDefault(o => o.Caption == group) as NavigatorStructureObject
                    ?? new NavigatorStructureObject(kernel, group, DataStructureObjectType.FUNCTION_GROUP, ied);
                var functionNso = new NavigatorStructureObject(kernel, (string)node.Attribute("name"), DataStructureObjectType.AG, groupNso);
                functionNso.Dso.SetPropertyValue("FunctionID", ((string)node.Attribute("guid")).ToLowerInvariant());
            }
            string outputScl = new ConfigurationFileManager(ied).GetConfigurationFilePath(ConfigurationFile.OutputSCL);
            Directory.CreateDirectory(Path.GetDirectoryName(outputScl));
            File.Copy(sclFile, outputScl, true);
            return ied;
        }

        public static IEnumerable<IPCMNavigatorStructureObject> Functions(IPCMNavigatorStructureObject ied)
        {
            return ied.GetAllNodesOnObject().SelectMany(g => g.GetAllNodesOnObject());
        }

        /// <summary>The IED's device, from lines "name=value" (a parameter) and "@status=Offline" (its status).</summary>
        public static IedDevice AttachDevice(IPCMNavigatorStructureObject ied, string deviceFile)
        {
            ied.Dso.DataStructureTypeCollection.Add(DataStructureType.CommDomain);
            var device = IedDevice.Attach(ied);
            foreach (var line in File.ReadAllLines(deviceFile).Where(l => l.Contains("=") && !l.StartsWith("#")))
            {
                string name = line.Substring(0, line.IndexOf('=')).Trim(), value = line.Substring(line.IndexOf('=') + 1).Trim();
                if (name == "@status") device.Status = (IEDStatus)Enum.Parse(typeof(IEDStatus), value);
                else device[name] = value;
            }
            return device;
        }

        /// <summary>The host's parameter data server with the parameters of the IED's functions at their defaults.</summary>
        public static List<IEditedParameter> AddParameters(IPCMNavigatorStructureObject ied)
        {
            var server = new ParameterDataServer();
            ((PCMKernel)ied.Kernel).AddServiceTool("ParameterDataServer", server);
            var parameters = new List<IEditedParameter>();
            foreach (var function in Functions(ied))
                foreach (var typeData in ((IPCMParameterTypeDataBroker)ied.PCMObjectType).GetParameters(function) ?? new IParameterTypeData[0])
                {
                    server.Add(function, typeData.NativeName, typeData.DefaultValue, typeData);
                    parameters.Add(server.GetEditedParameter(function, typeData.NativeName));
                }
            foreach (var parameter in parameters) parameter.TypeData.Parameter = parameter;
            return parameters;
        }

        /// <summary>The parameter with its edited value set (a value to write).</summary>
        public static IEditedParameter WithValue(this IEditedParameter parameter, object value)
        {
            parameter.SetValue(value);
            return parameter;
        }

        /// <summary>Starts a read or write job with the parameters' names and values and waits until it is ready.</summary>
        public static PCMParameterDescription[] RunJob(DRAVEVIO.PCM.PCMInterfaces.Tools.PST.IPCMParameterDispatcher_v11 dispatcher, bool write, IEnumerable<IEditedParameter> parameters, out ParameterJobStatus status)
        {
            var list = parameters.ToArray();
            var descriptions = list.Select(p => new PCMParameterDescription(p.TypeData.NativeName, write ? p.GetValue() : null)).ToArray();
            var ready = new ManualResetEvent(false);
            PCMParameterDescription[] result = null;
            ParameterJobStatus jobStatus = ParameterJobStatus.Unspecified;
            ParameterJobReadyEventHandler onReady = (s, d) => { jobStatus = s; result = d; ready.Set(); };
            ParameterJobStatusEventHandler onStatus = (s, d, i, n) => { };
            dispatcher.ParameterJobReadyEvent += onReady;
            dispatcher.ParameterJobStatusEvent += onStatus;
            if (write) dispatcher.StartParameterWriteJob(descriptions, ParameterJobControl.ReportProgress, list);
            else dispatcher.StartParameterReadJob(descriptions, ParameterJobControl.ReportProgress, list);
            ready.WaitOne(TimeSpan.FromSeconds(60));
            dispatcher.ParameterJobReadyEvent -= onReady;
            dispatcher.ParameterJobStatusEvent -= onStatus;
            status = jobStatus;
            return result;
        }

        /// <summary>The CDS of a Tiger IED: hand-made module types, slot 3 holding AIM0001 with its channel wired to FB1.</summary>
        internal static ConfigurationDataServer LutProject(NavigatorStructureObject ied)
        {
            var cds = new ConfigurationDataServer();
            ((PCMKernel)ied.Kernel).AddServiceTool("ConfigurationDataServer", cds);
            var types = new[] { "AIM0001", "AIM0002", "BIO0001", "BIO0002" }.Select(n => new CdsType(n, n)).ToList();
            types.ForEach(t => { t.Signals.Add(new CdsType("CH1", "CH1") { Direction = Direction.Input }); cds.TypeSystem.AddHardwareModuleType(t); });
            var functionType = new CdsType("FB", "FB");
            functionType.Signals.Add(new CdsType("I_A", "I_A") { Direction = Direction.Input });
            var cdsIed = cds.GetIED(ied);
            var block = cdsIed.AddApplication("App").AddTask("Task").AddPOU("POU").AddFunctionBlock("FB1", functionType);
            cdsIed.AddHardwareModule("X3", 3, types[0]).GetChannels(Direction.Input)[0].Connect(block.GetSignals(Direction.Input)[0]);
            return cds;
        }

        /// <summary>
        /// The host's CDS for a Tiger IED as it loads the CDS type data the IED's object type hands out (CDSTypeDataDispatcher over the IED's
        /// design): the display type (the IED's LHMI display) and a block per function block type of the design, with its
        /// output signals; the display node types (symbols) are the host's own.
        /// </summary>
        public static CdsIED AddDisplay(NavigatorStructureObject ied, ConfigurationDataServer cds)
        {
            IPCMCDSTypeData typeData = ((IPCMCDSTypeDataBroker)ied.PCMObjectType).GetCDSTypeData(ied);
            typeData.InitializeTypeData(ied);
            foreach (LHMINodeType t in Enum.GetValues(typeof(LHMINodeType))) cds.TypeSystem.AddDisplayNodeType(new CdsDisplayNodeType(t));
            var display = typeData.DisplayTypes.Values.Cast<IDisplayType>().First();
            cds.TypeSystem.AddDisplayType(display);
            CdsIED model = cds.GetIED(ied);
            model.CreateDisplay(display);
            var pou = model.AddApplication("REF615R").AddTask("REF615R task").AddPOU("REF615R POU");
            foreach (IFunctionBlockType fb in typeData.FunctionBlockTypes.Values)
            {
                var type = new CdsType(fb.Name, fb.InternalTypeName);
                foreach (ISignalType s in fb.GetSignalTypeDescriptors(Direction.Output))
                    type.Signals.Add(new CdsType(s.Name, s.InternalTypeName) { Direction = Direction.Output, Visibility = s.Visibility, TypeObjectId = s.TypeObjectId });
                pou.AddFunctionBlock(fb.InternalTypeName, type);
            }
            return model;
        }

        /// <summary>The handler's page view models as GetPages makes them, without its WPF views (Mono has no WPF).</summary>
        internal static Dictionary<string, IViewModel> LutWizardModels(WizardHandler_IEC_640 handler, bool online)
        {
            var models = (Dictionary<string, IViewModel>)typeof(WizardHandler_IEC_640).GetField("_viewModels", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(handler);
            models.Add("OnlineOfflinePage", new OnlineOfflineSelectionViewModel { OfflineMode = !online });
            typeof(WizardHandler_IEC_640).GetMethod("CreateViewModels", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(handler, null);
            return models;
        }
    }
}
