/*
 * Tests event-filtering storage, copying and restoring hardware channel wiring, and the
 * composition-code wizard. Event visibilities are saved on the IED and loaded back through
 * DataStorage, and legacy property-table entries stored under the tool name are taken into account
 * when loading. Wiring recorded with HWConnectionConfiguration.Copy is restored onto a new module
 * of the same type. The wizard handler is driven page by page with OnPageEnter and
 * OnNextPageSelection against view models that TigerProject wires to it.
 */
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.MVVM.Model;
using DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.MVVM.Model.ConnPack;
using DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.MVVM.Model.Utils;
using DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.Utilities;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.ViewModel;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.Controls;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.WizardHandlers;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.WPF.ViewModel;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.Utility;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering;
using DRAVEVIO.PCM.Utility.Exceptions;
using PCMHost;
using Xunit;

namespace Tiger.Tests
{
    public class TigerLutTests
    {
        /// <summary>
        /// A minimal event type whose Name, InternalTypeName and TypeId all return the id given to
        /// the constructor.
        /// </summary>
        class EventType : DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering.TypeData.IEventType
        {
            public EventType(string id) { TypeId = id; }
            public string Name { get { return TypeId; } }
            public string InternalTypeName { get { return TypeId; } }
            public string TypeId { get; }
        }

        [Fact]
        public void EventVisibilityStoredOnIedAndLoadedBack()
        {
            var ied = TigerProject.NewIed("HBFAAAAANBE1BAN1XE");
            var signals = new[] { new EventSignal(new EventType("40120032"), EventVisibility.Visible), new EventSignal(new EventType("40120033"), EventVisibility.Hidden) };
            // The wrapping container must keep the signals and their visibilities in their
            // original order.
            var container = new ConnPackEventContainer(new EventContainer(null, signals, new CategoryContainer[0], 0));
            Assert.Equal("Visible,Hidden", string.Join(",", container.Signals.Select(e => e.Visibility)));
            // The save and the load use separate DataStorage instances, so the loaded values come
            // from what was stored on the IED.
            new DataStorage(ied, DatabaseType.XmlToByte).SaveToDatabase(signals);
            var loaded = new DataStorage(ied, DatabaseType.XmlToByte).LoadFromDatabase();
            // Visible loads as IsVisible true and Hidden as false, and the events keep their
            // order.
            Assert.Equal("40120032=True,40120033=False", string.Join(",", loaded.Events.Select(e => e.Id + "=" + e.IsVisible)));
        }

        [Fact]
        public void TwoLegacyConfigurationsAreRefused()
        {
            var ied = TigerProject.NewIed("HBFAAAAANBE1BAN1XE");
            // Two legacy entries under the tool name, "a" and "b". With more than one, the load
            // gives no events and logs a message.
            ied.Dso.AddValueToPropertyTable(ToolConstants.ToolName, "a", new Dictionary<string, bool> { { "1", true } });
            ied.Dso.AddValueToPropertyTable(ToolConstants.ToolName, "b", new Dictionary<string, bool> { { "2", false } });
            Assert.Empty(new DataStorage(ied, DatabaseType.XmlToByte).LoadFromDatabase().Events);
            Assert.Contains(PCMToolMessage.Log, m => m.Message.StartsWith("More than one event filtering configuration"));
        }
    
        [Fact]
        public void StoredConfigurationIsNotOverriddenByLegacyData()
        {
            var ied = TigerProject.NewIed("HBFAAAAANBE1BAN1XE");
            // The saved configuration comes first, then a legacy entry with the opposite
            // visibility for the same id. The load keeps the saved Hidden value.
            new DataStorage(ied, DatabaseType.XmlToByte).SaveToDatabase(new[] { new EventSignal(new EventType("1"), EventVisibility.Hidden) });
            ied.Dso.AddValueToPropertyTable(ToolConstants.ToolName, "old", new Dictionary<string, bool> { { "1", true } });
            Assert.False(new DataStorage(ied, DatabaseType.XmlToByte).LoadFromDatabase().Events.Single().IsVisible);
            // With DatabaseType.None, LoadFromDatabase throws InvalidOperationException.
            Assert.Throws<System.InvalidOperationException>(() => new DataStorage(ied, DatabaseType.None).LoadFromDatabase());
        }

        [Fact]
        public void ChannelWiringRestoredOnReplacementModule()
        {
            // The module type has one input channel and one output channel, and the function type
            // has one input signal and one output signal, so index 0 picks each of them.
            var moduleType = new CdsType("AIM", "AIM");
            moduleType.Signals.Add(new CdsType("AI1", "AI1") { Direction = Direction.Input });
            moduleType.Signals.Add(new CdsType("BO1", "BO1") { Direction = Direction.Output });
            var functionType = new CdsType("FB", "FB");
            functionType.Signals.Add(new CdsType("I_A", "I_A") { Direction = Direction.Input });
            functionType.Signals.Add(new CdsType("OPERATE", "OPERATE") { Direction = Direction.Output });
            var ied = new CdsIED();
            var block = ied.AddApplication("A").AddTask("T").AddPOU("P").AddFunctionBlock("FB1", functionType);
            var module = ied.AddHardwareModule("X100", 1, moduleType);
            // Module input channel to block input, then block output to module output channel, so
            // the connections run in opposite directions.
            module.GetChannels(Direction.Input)[0].Connect(block.GetSignals(Direction.Input)[0]);
            block.GetSignals(Direction.Output)[0].Connect(module.GetChannels(Direction.Output)[0]);

            // The connections are recorded before the module is removed, because the removal drops
            // them.
            var copy = HWConnectionConfiguration.Copy(module);
            ied.Housing.RemoveHardwareModule(module);
            // The replacement is created from the same type, so the channel indexes line up when
            // the wiring is restored.
            var replacement = ied.Housing.CreateHardwareModule(moduleType);
            copy.Restore(replacement);

            // The input channel's target and the output channel's source are the original function
            // signals.
            Assert.Equal("I_A", ((ICDSObject)replacement.GetChannels(Direction.Input)[0].GetTargetObjects()[0]).Name);
            Assert.Equal("OPERATE", ((ICDSObject)replacement.GetChannels(Direction.Output)[0].GetSourceObjects()[0]).Name);
        }

        [Fact]
        public void CompositionCodeChosenOfflineUpdatesTheHardware()
        {
            var ied = TigerProject.NewIed("HBFAAAAANBE1BAN1XE");
            var cds = TigerProject.LutProject(ied);
            ITigerWizardHandler handler = new WizardHandler_IEC_640(ied);
            // The last argument is false here and true in the online test below.
            var models = TigerProject.LutWizardModels((WizardHandler_IEC_640)handler, false);
            TigerWizardPage main = new TigerWizardPage("MainCodePage"), option = new TigerWizardPage("OptionCodePage");
            // Entering the main page fills MainCode from the IED, here "FC".
            handler.OnPageEnter(main);
            Assert.Equal("FC", ((MainCodeSelectionViewModel)models["MainCodePage"]).MainCode);
            ((MainCodeSelectionViewModel)models["MainCodePage"]).MainCode = "TC";
            // Entering the option page after the main code has changed gives the current options
            // "AIM1+BIO1".
            handler.OnPageEnter(option);
            var options = (OptionCodeSelectionViewModel)models["OptionCodePage"];
            Assert.Equal("AIM1+BIO1", options.OptionsCode);
            options.OptionsCode = "AIM2+BIO1+SW2";
            // Leaving the option page applies the chosen options to the IED's hardware modules.
            handler.OnNextPageSelection(option);

            var modules = cds.GetIED(ied).Housing.HardwareModules.OrderBy(m => m.SlotIdentifier).ToList();
            // After the change, slot 3 holds AIM0002 for the chosen AIM2 and slot 4 holds BIO0001.
            Assert.Equal("3:AIM0002,4:BIO0001", string.Join(",", modules.Select(m => m.SlotIdentifier + ":" + m.GetTypeDescriptor().InternalTypeName)));
            // The function wiring carried over to the new analog module.
            Assert.Equal("I_A", ((ICDSObject)modules[0].GetChannels(Direction.Input)[0].GetTargetObjects().Single()).Name);
            // Entering the summary page stores the main code and options joined by "+": "TC" + "+"
            // + "AIM2+BIO1+SW2".
            handler.OnPageEnter(new TigerWizardPage("WizardSummaryPage"));
            Assert.Equal("TC+AIM2+BIO1+SW2", ied.Dso.GetPropertyValue("CompositionCode"));
        }

        [Fact]
        public void CompositionCodeReadOnlineIsRefusedWithoutLicence()
        {
            var ied = TigerProject.NewIed("HBFAAAAANBE1BAN1XE");
            TigerProject.LutProject(ied);
            // Attaches a device whose order data comes from the given file, then builds the view
            // models in online mode.
            TigerProject.AttachDevice(ied, "Data/device-order.txt");
            ITigerWizardHandler handler = new WizardHandler_IEC_640(ied);
            TigerProject.LutWizardModels((WizardHandler_IEC_640)handler, true);
            var main = new TigerWizardPage("MainCodePage");
            handler.OnPageEnter(main);
            // The main page is disabled and the log names the device's composition code.
            Assert.False(main.IsEnabled);
            Assert.Contains(PCMToolMessage.Log, m => m.Message == "The composition code HBFHAEAGNBA1BNN11G of TIGER1 is not valid.");
        }
    }
}
