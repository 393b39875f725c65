// PCMHost commands for ParameterDispatcher: the Tiger parameter reader (menus and type data from the IED's SCL file) and the
// parameter dispatcher (read and write jobs against the IED).
using System;
using System.Linq;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using ParameterDispatcher.ParameterReader.Typedata;

namespace PCMHost
{
    public static partial class Program
    {
        const string TigerOrderCode = "HBFAAAAANBE1BAN1XE";

        [Command("tiger-parameter-menu", "<scl file> [order code]   ParameterReader: parameter menu and type data of each function, setting group type data")]
        static void TigerParameterMenu(string[] args)
        {
            var ied = TigerProject.NewIed(Arg(args, 0, "scl file"), args.Length > 1 ? args[1] : TigerOrderCode);
            foreach (var function in TigerProject.Functions(ied))
            {
                Console.WriteLine("Function " + function.Caption);
                IParameterMenu menu = ((IPCMParameterTypeDataBroker)ied.PCMObjectType).GetMenu(function);
                if (menu != null) PrintMenu(menu, "  ");
                foreach (ParameterTypeData t in ((IPCMParameterTypeDataBroker)ied.PCMObjectType).GetParameters(function) ?? new IParameterTypeData[0])
                {
                    Console.WriteLine("  " + t.NativeName + ": " + t.Caption + " (" + t.Type + ", " + t.Category + ") " + t.MinimumValue + ".." + t.MaximumValue
                        + " step " + t.Step + " " + t.Unit + " format " + t.Format + " default " + t.DefaultValue);
                    if (t.ValueChoice.Length > 0) Console.WriteLine("    choices " + string.Join(", ", t.ValueChoice.Select(c => c.Value + "=" + c.Name)));
                    Console.WriteLine("    access " + string.Join(", ", t.Access.Select(a => a.Category + ":" + a.Access + (a.Visible ? "" : " hidden"))));
                    foreach (var g in t.ConditionResolver.ControllingParametersByPriority)
                        foreach (var p in g) Console.WriteLine("    condition (" + g.Key + ") on " + p.Name);
                }
            }
            var sg = ((IPCMSettingGroupTypeData)ied.PCMObjectType).GetSettingGroupControlTypeDescriptor(ied);
            Console.WriteLine("Setting groups: active " + sg.ActiveSettingGroupParameter + ", number " + sg.NumberOfSettingGroupParameter);
        }
    
        [Command("tiger-parameter-session", "<device file> <scl file> [order code] [name=value ...]   ParameterDispatcher: session, read job of all parameters (_SG_n too), write job, read back, active setting group")]
        static void TigerParameterSession(string[] args)
        {
            int values = args.Length > 2 && !args[2].Contains("=") ? 3 : 2;   // the order code's 18th character gives the setting groups
            var ied = TigerProject.NewIed(Arg(args, 1, "scl file"), values == 3 ? args[2] : TigerOrderCode);
            TigerProject.AttachDevice(ied, Arg(args, 0, "device file"));
            var parameters = TigerProject.AddParameters(ied);
            var dispatcher = (IPCMParameterDispatcher_v13)((IPCMParameterDispatcherBrokerWithIedNso)ied.PCMObjectType).GetParameterDispatcher(ied);
            dispatcher.SilentMode = true;
            dispatcher.BeginSession(ied);
            PrintJob("read", dispatcher, false, parameters);
            var written = args.Skip(values).Select(a => a.Split(new[] { '=' }, 2)).Select(a => parameters.First(p => p.TypeData.NativeName == a[0]).WithValue(a[1])).ToList();
            if (written.Count > 0)
            {
                PrintJob("write", dispatcher, true, written);
                PrintJob("read back", dispatcher, false, parameters);
            }
            Console.WriteLine("active setting group " + dispatcher.GetActiveSettingGroup(ied) + ", setting groups in use " + dispatcher.SettingGroupsInUse());
            dispatcher.EndSession();
            dispatcher.Exit();
        }

        static void PrintJob(string job, IPCMParameterDispatcher_v13 dispatcher, bool write, System.Collections.Generic.List<IEditedParameter> parameters)
        {
            ParameterJobStatus status;
            var result = TigerProject.RunJob(dispatcher, write, parameters, out status);
            Console.WriteLine(job + ": " + status);
            foreach (var d in result ?? new PCMParameterDescription[0]) Console.WriteLine("  " + d.Name + " = " + d.Value);
        }
    }
}
