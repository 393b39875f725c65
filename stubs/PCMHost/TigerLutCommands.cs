// PCMHost commands for the Tiger XHMI event filtering tool's model (XhmiEventFilteringTool) and the Tiger LUT dispatcher (LUTDispatcherTiger).
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.MVVM.Model;
using DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.MVVM.Model.ConnPack;
using DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.MVVM.Model.Utils;
using DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.Utilities;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.ViewModel;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackGenUtilities.WPF;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.Controls;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.WizardHandlers;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.WPF.ViewModel;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.Utility;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering;

namespace PCMHost
{
    public static partial class Program
    {
        // Own class: lambdas over package types stay out of Program's closure class, which Main loads before the packages resolve.
        static class TigerLutCommands
        {
            [Command("tiger-eft-storage", "[<event>=<Visible|Hidden> ...] [legacy:<event>=<true|false>,... ...]   DataStorage/ConnPackEventContainer: visibility saved to the IED, loaded back")]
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

            [Command("tiger-lut-hw-restore", "<in|out>:<channel>[=<signal>] ...   HWConnectionConfiguration: a module's channel wiring copied, the module replaced, the wiring restored")]
            static void TigerLutHwRestore(string[] args)
            {
                var channels = args.Select(a => a.Split(':', '=')).ToList();
                if (channels.Count == 0) throw new ArgumentException("missing argument: channels");
                CdsType moduleType = new CdsType("Module", "MODULE"), functionType = new CdsType("FB", "FB");
                foreach (var c in channels)
                {
                    var direction = c[0] == "in" ? Direction.Input : Direction.Output;
                    moduleType.Signals.Add(new CdsType(c[1], c[1]) { Direction = direction });
                    if (c.Length > 2) functionType.Signals.Add(new CdsType(c[2], c[2]) { Direction = direction });
                }
                var ied = new CdsIED { Name = "IED" };
                var block = ied.AddApplication("App").AddTask("Task").AddPOU("POU").AddFunctionBlock("FB1", functionType);
                var module = ied.AddHardwareModule("X100", 1, moduleType);
                foreach (var c in channels.Where(c => c.Length > 2))
                {
                    IConnectableObject channel = module.GetChannels(Direction.Any).First(x => x.Name == c[1]), signal = block.GetSignals(Direction.Any).First(x => x.Name == c[2]);
                    if (c[0] == "in") channel.Connect(signal); else signal.Connect(channel);
                }
                var copy = HWConnectionConfiguration.Copy(module);
                foreach (var channel in module.GetChannels(Direction.Any)) channel.DisconnectAll();
                ied.Housing.RemoveHardwareModule(module);
                var replacement = ied.Housing.CreateHardwareModule(moduleType);
                copy.Restore(replacement);
                Console.WriteLine("copied from " + copy.HWModuleName + ": " + copy.SourceConnections.Count + " input, " + copy.TargetConnections.Count + " output channel(s) wired");
                foreach (var direction in new[] { Direction.Input, Direction.Output })
                    foreach (var channel in replacement.GetChannels(direction))
                        Console.WriteLine("  " + replacement.Name + "." + channel.Name + (direction == Direction.Input ? " -> " : " <- ") + string.Join(", ", channel.GetTargetObjects().Concat(channel.GetSourceObjects()).Select(o => "FB1." + ((ICDSObject)o).Name).DefaultIfEmpty("(none)")));
            }

            [Command("tiger-lut-wizard", "<offline|device file> [<main code> [<options code>]]   WizardHandler_IEC_640 (xvfb-run -a): composition code defaults, the code chosen, the hardware update on leaving the option page, the summary")]
            static void TigerLutWizard(string[] args)
            {
                var ied = TigerProject.NewIed(TigerOrderCode);
                var cds = TigerProject.LutProject(ied);
                bool online = Arg(args, 0, "offline|device file") != "offline";
                if (online) TigerProject.AttachDevice(ied, args[0]);
                ITigerWizardHandler handler = new WizardHandler_IEC_640(ied);
                var models = TigerProject.LutWizardModels((WizardHandler_IEC_640)handler, online);
                TigerWizardPage main = new TigerWizardPage("MainCodePage"), option = new TigerWizardPage("OptionCodePage"), summary = new TigerWizardPage("WizardSummaryPage");
                handler.OnPageEnter(main);
                var mainModel = (MainCodeSelectionViewModel)models["MainCodePage"];
                Console.WriteLine("main code page " + (main.IsEnabled ? "enabled" : "disabled") + ": " + mainModel.MainCode + " (" + string.Join(" ", mainModel.SelectionDigits.Select(d => d.Name + ":" + string.Join("/", d.Options))) + ")");
                if (!main.IsEnabled) return;
                if (args.Length > 1) mainModel.MainCode = args[1];
                handler.OnNextPageSelection(main);
                handler.OnPageEnter(option);
                var optionModel = (OptionCodeSelectionViewModel)models["OptionCodePage"];
                Console.WriteLine("option code page: " + optionModel.OptionsCode + " (main code " + optionModel.MainCode + ")");
                if (args.Length > 2) optionModel.OptionsCode = args[2];
                foreach (var category in optionModel.SelectionCategories)
                    Console.WriteLine("  " + category.Name + " slot " + category.Slot + ": " + category.SelectedOptionCode + (category.IsValidCategory ? "" : " (not valid)"));
                handler.OnNextPageSelection(option);
                foreach (var module in cds.GetIED(ied).Housing.HardwareModules.OrderBy(m => m.SlotIdentifier))
                    Console.WriteLine("slot " + module.SlotIdentifier + ": " + module.GetTypeDescriptor().InternalTypeName + string.Concat(module.GetChannels(Direction.Any).Select(c => " " + c.Name + "->" + string.Join(",", c.GetTargetObjects().Select(o => ((ICDSObject)o).Name)))));
                handler.OnPageEnter(summary);
                Console.WriteLine("summary: order number " + ((WizardSelectionSummaryViewModel)models["WizardSummaryPage"]).OrderNumber + ", IED CompositionCode " + ied.Dso.GetPropertyValue("CompositionCode"));
            }

        }
    }
}
