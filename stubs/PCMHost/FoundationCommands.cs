// PCMHost commands for the small foundation parts (TimeStamp, RIO property descriptor, PST,
// REF615R property descriptor, GDE tools, progress dialog).
using System;
using System.Globalization;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.ObjectTypes.RIO.PropertyDefinitions;
using DRCommDispatcherTiger;
using DRAVEVIO.FI.Tiger.AutoSynchronizerTool.Progress_dialog;
using DRAVEVIO.PCM.Tools.GDEv2;
using Tiger = DRAVEVIO.PCM.ObjectTypes.FI.Tiger;

namespace PCMHost
{
    public static partial class Program
    {
        [Command("timestamp-subtract", "<yyyy-MM-dd HH:mm:ss.ffffff> <seconds>   TimeStamp minus seconds")]
        static void TimeStampSubtract(string[] args)
        {
            DateTime d = DateTime.ParseExact(Arg(args, 0, "timestamp"), "yyyy-MM-dd HH:mm:ss.FFFFFF", CultureInfo.InvariantCulture);
            var t = new TimeStamp { Year = d.Year, Month = d.Month, Day = d.Day, Hour = d.Hour, Minutes = d.Minute, Seconds = d.Second + d.Ticks % TimeSpan.TicksPerSecond / (decimal)TimeSpan.TicksPerSecond };
            t.subtract(decimal.Parse(Arg(args, 1, "seconds"), CultureInfo.InvariantCulture));
            Console.Write(t.ToString());
        }

        [Command("rio-versions", "<revision> [data version]   RIO IED/ConnPack versions of a revision")]
        static void RioVersions(string[] args)
        {
            IPropertyDescriptor d = new PropertyDescriptorsRIO();
            string revision = Arg(args, 0, "revision");
            Console.WriteLine("IED version: " + d.GetIedVersion(revision));
            Console.WriteLine("ConnPack version: " + d.GetConnPackVersion(revision));
            Console.WriteLine("Order code version: " + d.GetOrderCodeVersion(revision));
            Console.WriteLine("Current version: " + d.CurrentVersion + " (" + string.Join(", ", d.ProductTypes) + ")");
            if (args.Length > 1) Console.WriteLine("Data version of " + args[1] + ": " + d.GetDataVersion(args[1]));
        }
    

        [Command("pst-menu", "<commonSA xml>   PST: parameter menu of the function the file describes")]
        static void PstMenu(string[] args)
        {
            var doc = new XmlDocument();
            doc.Load(Arg(args, 0, "commonSA xml"));
            PrintMenu(new PST.MenuBuilder().GetMenu(doc, null), "");
        }

        static void PrintMenu(IParameterMenu menu, string indent)
        {
            Console.WriteLine(indent + menu.Caption + " [" + menu.Name + "]" + (menu.LinkedParameter != null ? " -> " + menu.LinkedParameter : ""));
            foreach (IParameterMenu m in menu.Menus) PrintMenu(m, indent + "  ");
        }

        [Command("pst-parameters", "<commonSA xml> [name=value ...]   PST: type data of each commonSA:Parameter, cases resolved on the values")]
        static void PstParameters(string[] args)
        {
            var doc = new XmlDocument();
            doc.Load(Arg(args, 0, "commonSA xml"));
            var ied = NewIed("IED1", "RIO600");
            var function = new NavigatorStructureObject(ied.Kernel, "Function", DataStructureObjectType.Function, ied);
            var server = new ParameterDataServer();
            foreach (string a in args.Skip(1)) server.Add(function, a.Substring(0, a.IndexOf('=')), a.Substring(a.IndexOf('=') + 1));
            foreach (XmlElement p in doc.GetElementsByTagName("commonSA:Parameter"))
                try
                {
                    var d = new PST.ParameterData(p.GetAttribute("cases"), p.OuterXml, null, function, server);
                    Console.WriteLine(d.NativeName + ": " + d.Caption + ", " + d.Type + " " + d.MinimumValue + ".." + d.MaximumValue + " step " + d.Step + " " + d.Format + " " + d.Unit
                        + ", " + d.Category + ", default " + d.DefaultValue + ", access " + string.Join(" ", d.Access.Select(x => x.Category + ":" + x.Access + (x.Visible ? "" : "(hidden)")))
                        + string.Concat(d.ValueChoice.Select(c => ", " + c.Value + "=" + c.Name)));
                }
                catch (Exception e) { Console.WriteLine(p.GetAttribute("name") + ": error: " + e.Message); }
        }

        [Command("tiger-versions", "<revision> [data version]   Tiger descriptor (the Tiger object type's, found by its [PropertyDescriptor] mark): versions of a revision")]
        static void TigerVersions(string[] args)
        {
            var d = NewIed("IED1", "REF615R").HostIed(new Tiger.ObjectTypeTiger()).GetDescriptor();
            string revision = Arg(args, 0, "revision");
            Console.WriteLine(d.IedTypeName + (d.IsAnsi() ? " (ANSI)" : "") + ", default order code '" + d.DefaultOrderCode + "', revision " + d.GetDefaultRevision());
            Console.WriteLine("IED version: " + d.GetIedVersion(revision) + ", ConnPack version: " + d.GetConnPackVersion(revision) + ", order code version: " + d.GetOrderCodeVersion(revision));
            Console.WriteLine("Current version: " + d.CurrentVersion + " (" + string.Join(", ", d.ProductTypes) + ")");
            if (args.Length > 1) Console.WriteLine("Data version of " + args[1] + ": " + d.GetDataVersion(args[1]));
        }

        [Command("gde-property-types", "<type name> ...   GDEv2Tools: widget property type of each name")]
        static void GdePropertyTypes(string[] args)
        {
            Arg(args, 0, "type name");
            foreach (string name in args) Console.WriteLine(name + " -> " + GDEv2Tools.StringToPropertyType(name));
        }

        [Command("progress", "<status text> <percentage> ...   ProgressViewModel: dialog state while an operation reports these values")]
        static void Progress(string[] args)
        {
            var closeRequested = new ManualResetEventSlim();
            var vm = new ProgressViewModel(new StepsOperation(Arg(args, 0, "status text"), args.Skip(1).Select(int.Parse).ToArray()));
            vm.PropertyChanged += (s, e) => Console.WriteLine(e.PropertyName + ": " + typeof(ProgressViewModel).GetProperty(e.PropertyName).GetValue(vm));
            vm.RequestClose += (s, e) => { Console.WriteLine("close requested, close allowed: " + vm.CloseCommand.CanExecute(null)); closeRequested.Set(); };
            Console.WriteLine("StatusInformation: " + vm.StatusInformation + ", IsIndeterminate: " + vm.IsIndeterminate + ", CanCancel: " + vm.CanCancel);
            vm.StartOperation();
            closeRequested.Wait();
            vm.CloseCommand.Execute(null);
        }

        /// <summary>The caller's long-running job that the progress dialog tracks: reports the given percentages, then completes.</summary>
        class StepsOperation : IProgressOperation
        {
            readonly int[] steps;
            public StepsOperation(string status, int[] steps) { StatusInformation = status; this.steps = steps; }
            public event PropertyChangedEventHandler PropertyChanged;
            public event EventHandler Completed;
            public string StatusInformation { get; }
            public bool CanCancel { get { return false; } }
            public int ProgressPercentage { get; private set; }
            public void StartAsync()
            {
                Task.Run(() =>
                {
                    foreach (int p in steps) { ProgressPercentage = p; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ProgressPercentage")); }
                    Completed?.Invoke(this, EventArgs.Empty);
                });
            }
            public void Cancel() { }
            public void Dispose() { Console.WriteLine("operation disposed"); }
        }
    }
}
