// PCMHost commands for 024: the Tiger parameter reader (menus and type data from the IED's SCL file) and the
// parameter dispatcher (read and write jobs against the IED).
using System;
using System.Linq;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using ParameterDispatcher.ParameterReader.ParameterFactory;
using ParameterDispatcher.ParameterReader.Typedata;

namespace PCMHost
{
    public static partial class Program
    {
        const string TigerOrderCode = "HBFHACAANNA1BE1NNC";

        [Command("tiger-parameter-menu", "<scl file> [order code]   024: parameter menu and type data of each function, setting group type data")]
        static void TigerParameterMenu(string[] args)
        {
            var ied = TigerProject.NewIed(Arg(args, 0, "scl file"), args.Length > 1 ? args[1] : TigerOrderCode);
            foreach (var function in TigerProject.Functions(ied))
            {
                Console.WriteLine("Function " + function.Caption);
                IParameterMenu menu = PcmFactory.CreateParameterMenu(function);
                if (menu != null) PrintMenu(menu, "  ");
                foreach (ParameterTypeData t in PcmFactory.CreateParameterTypeData(function) ?? new IParameterTypeData[0])
                {
                    Console.WriteLine("  " + t.NativeName + ": " + t.Caption + " (" + t.Type + ", " + t.Category + ") " + t.MinimumValue + ".." + t.MaximumValue
                        + " step " + t.Step + " " + t.Unit + " format " + t.Format + " default " + t.DefaultValue);
                    if (t.ValueChoice.Length > 0) Console.WriteLine("    choices " + string.Join(", ", t.ValueChoice.Select(c => c.Value + "=" + c.Name)));
                    Console.WriteLine("    access " + string.Join(", ", t.Access.Select(a => a.Category + ":" + a.Access + (a.Visible ? "" : " hidden"))));
                    foreach (var g in t.ConditionResolver.ControllingParametersByPriority)
                        foreach (var p in g) Console.WriteLine("    condition (" + g.Key + ") on " + p.Name);
                }
            }
            var sg = PcmFactory.CreateSettingGroupTypeData(ied).GetSettingGroupControlTypeDescriptor(ied);
            Console.WriteLine("Setting groups: active " + sg.ActiveSettingGroupParameter + ", number " + sg.NumberOfSettingGroupParameter);
        }
    }
}
