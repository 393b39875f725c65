/*
 * Copies a test application design to the IED's design path and reads monitored signals from it
 * with XMLHandling. XmlFiltering applies the monitoring definition first. GetModules and
 * GetGOOSEModules then build modules, channels and signals for the requested function names,
 * sharing a force table that is passed by ref.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRAVEVIO.FI.SignalMonitoringDispatcher;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces;
using PCMHost;
using Xunit;

namespace Tiger.Tests
{
    public class TigerMonitoringTests
    {
        static string Data(string name) { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "helpers", name); }

        [Fact]
        public void MonitoredSignalsFromApplicationDesignFilterAndGooseInputs()
        {
            var ied = TigerProject.NewIed("HBFAAAAANBE1BAN1XE");
            // GetADFilePath gives where the IED's application design lives. The folder is created,
            // and the copy overwrites any file already there.
            string ad = ConPackUtilities.GetADFilePath(ied);
            Directory.CreateDirectory(Path.GetDirectoryName(ad));
            File.Copy(Data("AD.xml"), ad, true);
            var handling = new XMLHandling(ad);
            // Filtering has to run before modules are requested from this handling.
            handling.XmlFiltering(Data("monitoring.xml"));
            var forceHash = new Hashtable();
            var names = new List<string> { "XGGIO" };

            // forceHash is passed by ref and count comes out. Single() checks that one module
            // matches "XGGIO".
            Module module = handling.GetModules("REF615R", names, ref forceHash, out int count, new Dictionary<string, ChannelType>(), ied).Single();
            Assert.Equal("XGGIO130", module.Name);
            Signal binary = module.Channels[0].Signals[0], analog = module.Channels[1].Signals[0];
            Assert.Equal(new object[] { "Binary input 1", ChannelType.Digital, true }, new object[] { binary.Name, module.Channels[0].Type, binary.IsForcingPossible });
            // Each predefined state is shown as ID, description and blinking-LED flag.
            Assert.Equal(new[] { "0 False False", "1 True True" }, binary.SignalPredefinedStates.Select(s => s.ID + " " + s.Description + " " + s.BlinkingLED));
            Assert.Equal(new object[] { "mA", 7, 2, ChannelType.Analog }, new object[] { analog.Unit, analog.NumberOfDigits, analog.NumberOfDigitsAfterComma, module.Channels[1].Type });

            // A function named exactly as a valid name with one "_" is not skipped.
            var exact = new XMLHandling(ad);
            exact.XmlFiltering(Data("monitoring.xml"));
            // A fresh handling is filtered again and reuses the same force table.
            Assert.Single(exact.GetModules("REF615R", new List<string> { "XGGIO_Monitoring" }, ref forceHash, out count, new Dictionary<string, ChannelType>(), ied));

            // GOOSE modules come from the first handling, with the same names.
            Module goose = handling.GetGOOSEModules("REF615R", names, ref forceHash, out int gooseCount, new Dictionary<string, ChannelType>(), ied).Single();
            Assert.Equal("TIGER2.gcbPositions: LD0.GOOSERCV_DP1.IN String", goose.Name + ": " + goose.Channels[0].Signals[0].ConfigReference + " " + goose.Channels[0].Signals[0].Type);
        }
    }
}
