using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.GDEDispatcher;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using PCMHost;
using Xunit;

namespace Tiger.Tests
{
    public class TigerGdeTests
    {
        [Fact]
        public void DisplayConfigurationIsReadFromTheDeviceFile()
        {
            // The file is the IED's design: the host's CDS takes its display type and blocks from the CDS type data of the
            // IED's object type (the switch outputs carry the display node signal ids of the package's NodeTypeHash.xml).
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "gde", "display.cid");
            var ied = TigerDispatcherTests.NewIedWithDesign(file);
            var cds = new ConfigurationDataServer();
            ied.Kernel.AddServiceTool("ConfigurationDataServer", cds);
            CdsIED model = TigerProject.AddDisplay(ied, cds);

            new GDEDispatcher().ReadDisplayConfigurationFromFile(ied, null, model.LHMIDisplay, model, file, false, new List<string>());

            Assert.Equal("Large: CB QA1 60,40 LD0.CBCSWI1.Pos.stVal >CN1; Isolator QB1 60,100 LD0.DCXSWI1.Pos.stVal >CN1; Transparent CN1 60,70; Text  90,10",
                model.LHMIDisplay.GetTypeDescriptor().Name + ": " + string.Join("; ", model.LHMIDisplay.Pages.Single().Containers.Single().Nodes.Cast<CdsDisplayNode>().Select(n => n.GetTypeDescriptor().Type + " " + n.Name + " " + n.XPos + "," + n.YPos
                    + string.Concat(n.GetTargetObjects().Cast<ISignal>().Select(g => " " + g.GetTypeDescriptor().InternalTypeName)) + string.Concat(n.Links.Select(l => " >" + l.Destination.Name)))));
        }
    }
}
