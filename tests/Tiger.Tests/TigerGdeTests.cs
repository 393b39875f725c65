using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.GDEDispatcher;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using Xunit;

namespace Tiger.Tests
{
    public class TigerGdeTests
    {
        [Fact]
        public void DisplayConfigurationIsReadFromTheDeviceFile()
        {
            var kernel = new PCMKernel(Path.GetTempPath());
            var cds = new ConfigurationDataServer();
            kernel.AddServiceTool("ConfigurationDataServer", cds);
            var unit = new NavigatorStructureObject(kernel, "Unit", DataStructureObjectType.SubStationUnit);
            var ied = new NavigatorStructureObject(kernel, "REF1", DataStructureObjectType.IED, unit);
            ied.AssignObjectType(new ObjectTypeTiger());
            ied.Dso.SetPropertyValue("IEDType", "REF615R");
            ied.Dso.SetPropertyValue("OrderCode", "HBFAAAAANBE1BAN1XE");
            foreach (LHMINodeType t in Enum.GetValues(typeof(LHMINodeType))) cds.TypeSystem.AddDisplayNodeType(new CdsDisplayNodeType(t));
            CdsIED model = cds.GetIED(ied);
            model.CreateDisplay(new CdsDisplayType("Large", 0) { DisplayWidth = 160, DisplayHeight = 128, SymbolSize = 16, CharacterWidth = 8, CharacterHeight = 14 });
            var pou = model.AddApplication("A").AddTask("T").AddPOU("P");
            foreach (var s in new[] { "LD0.CBCSWI1.Pos.stVal:e4", "LD0.DCXSWI1.Pos.stVal:e6" }.Select(s => s.Split(':')))
            {
                var type = new CdsType(s[0], s[0]);
                type.Signals.Add(new CdsType(s[0], s[0]) { Direction = Direction.Output, Visibility = SignalVisibility.DisplayNode, TypeObjectId = new Guid("71600000-0000-0000-0000-0000000000" + s[1]) });
                pou.AddFunctionBlock(s[0], type);
            }

            new GDEDispatcher().ReadDisplayConfigurationFromFile(ied, null, model.LHMIDisplay, model,
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "gde", "display.cid"), false, new List<string>());

            Assert.Equal("CB QA1 60,40 LD0.CBCSWI1.Pos.stVal >CN1; Isolator QB1 60,100 LD0.DCXSWI1.Pos.stVal >CN1; Transparent CN1 60,70; Text  90,10",
                string.Join("; ", model.LHMIDisplay.Pages.Single().Containers.Single().Nodes.Cast<CdsDisplayNode>().Select(n => n.GetTypeDescriptor().Type + " " + n.Name + " " + n.XPos + "," + n.YPos
                    + string.Concat(n.GetTargetObjects().Cast<ISignal>().Select(g => " " + g.Name)) + string.Concat(n.Links.Select(l => " >" + l.Destination.Name)))));
        }
    }
}
