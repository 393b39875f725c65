// PCMHost commands for the Tiger signal monitoring helper (XMLHandling): the module/channel/signal tree the
// signal monitoring tool gets for an IED, from its application design and the monitoring filter file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.FI.SignalMonitoringDispatcher;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces;

namespace PCMHost
{
    public static partial class Program
    {
        [Command("tiger-signal-monitoring", "<AD file> <filter file> <function names, comma separated>   XMLHandling: monitored IO data and GOOSE inputs")]
        static void TigerSignalMonitoring(string[] args)
        {
            var ied = TigerProject.NewIed(TigerOrderCode);
            InstallAdFile(ied, Arg(args, 0, "AD file"));
            var handling = new XMLHandling(ConPackUtilities.GetADFilePath(ied));
            handling.XmlFiltering(Arg(args, 1, "filter file"));
            var names = Arg(args, 2, "function names").Split(',').ToList();
            var forceHash = new Hashtable();
            var types = new Dictionary<string, ChannelType>();
            var modules = handling.GetModules("REF615R", names, ref forceHash, out int count, types, ied).Concat(handling.GetGOOSEModules("REF615R", names, ref forceHash, out int gooseCount, types, ied));
            foreach (var m in modules) foreach (var c in m.Channels) foreach (var s in c.Signals)
                Console.WriteLine(m.Name + " / " + c.Name + " (" + c.Type + "): " + s.Name + " " + s.Unit + " digits " + s.NumberOfDigits + "." + s.NumberOfDigitsAfterComma + (s.IsForcingPossible ? " forceable" : "")
                    + string.Concat((s.SignalPredefinedStates ?? new SignalState[0]).Select(st => " [" + st.ID + " " + st.Description + (st.HasPredefinedColor ? " " + st.StateColor.Name : "") + (st.BlinkingLED ? " blink" : "") + "]")));
        }
    }
}
