// PCMHost commands for the Tiger XHMI event filtering tool's model (015) and the Tiger LUT dispatcher (010).
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.MVVM.Model;
using DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.MVVM.Model.ConnPack;
using DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.MVVM.Model.Utils;
using DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.Utilities;
using DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering;

namespace PCMHost
{
    public static partial class Program
    {
        // Own class: lambdas over package types stay out of Program's closure class, which Main loads before the packages resolve.
        static class TigerLutCommands
        {
            [Command("tiger-eft-storage", "[<event>=<Visible|Hidden> ...] [legacy:<event>=<true|false>,... ...]   015 DataStorage/ConnPackEventContainer: visibility saved to the IED, loaded back")]
            static void TigerEftStorage(string[] args)
            {
                var ied = TigerProject.NewIed(TigerOrderCode);
                var legacy = args.Where(a => a.StartsWith("legacy:")).ToList();
                for (int i = 0; i < legacy.Count; i++)
                    ied.Dso.AddValueToPropertyTable(ToolConstants.ToolName, "legacy" + i, legacy[i].Substring(7).Split(',').Select(e => e.Split('=')).ToDictionary(e => e[0], e => bool.Parse(e[1])));
                var signals = args.Except(legacy).Select(a => a.Split('=')).Select(e => new EventSignal(new XhmiEvent(e[0]), (EventVisibility)Enum.Parse(typeof(EventVisibility), e[1]))).ToList();
                var container = new ConnPackEventContainer(new EventContainer(null, signals, new CategoryContainer[0], 0));
                Console.WriteLine("events for the dispatcher: " + string.Join(", ", container.Signals.Select(e => e.SignalType.TypeId + "=" + e.Visibility)));
                if (signals.Count > 0) new DataStorage(ied, DatabaseType.XmlToByte).SaveToDatabase(signals);
                var loaded = new DataStorage(ied, DatabaseType.XmlToByte).LoadFromDatabase();
                Console.WriteLine("loaded: " + string.Join(", ", loaded.Events.Select(e => e.Id + "=" + (e.IsVisible ? "Visible" : "Hidden"))));
            }
        }
    }
}
