using System;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability;
using Xunit;

namespace Tiger.Tests
{
    /// <summary>The CDS, SCL and SMT dispatchers (003, 021, 020) as the Tiger IED's object type hands them out.</summary>
    public class TigerDispatcherTests
    {
        static NavigatorStructureObject NewIed(string orderCode)
        {
            var kernel = new PCMKernel(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
            var application = new NavigatorStructureObject(kernel, "Application", DataStructureObjectType.Application);
            var unit = new NavigatorStructureObject(kernel, "Unit", DataStructureObjectType.SubStationUnit, application);
            var ied = new NavigatorStructureObject(kernel, "REF1", DataStructureObjectType.IED, unit);
            ied.PCMObjectType = new TigerObjectType("REF615R", new PropertyDescriptorsREF615RA());
            ied.Dso.SetPropertyValue("IEDType", "REF615R");
            ied.Dso.SetPropertyValue("OrderCode", orderCode);
            ied.SetSclEdition(SclEdition.Scl61850Editions.Edition2);
            return ied;
        }

        [Fact]
        public void SmtCapabilityGivesTheGridsOfTheIedVersion()
        {
            var ied = NewIed("E");
            ied.Kernel.PCMFrameVersion = new Version(2, 8);
            var grids = ((IPCMSMTCapabilityBroker)ied.PCMObjectType).PCMCapability().GetSMTGridSettings(ied);
            Assert.Equal(new[] { 10, 20 }, grids.Select(g => g.GridOrder));
            Assert.Equal("GOOSE", grids[1].GridName);
            Assert.False(grids[1].BinaryGrid);
            Assert.Equal(new[] { typeof(IGooseReceiveLogicalDevice) }, grids[1].SourceModuleTypes);
            Assert.Equal(Quantity.Unlimited, grids[1].SourceQuantity);
            Assert.Equal(Quantity.Many | Quantity.Unlimited, grids[1].TargetQuantity);
            // composite function blocks only from PCM frame 2.9
            Assert.Equal(new[] { typeof(IHardwareModule), typeof(IFunctionBlock) }, grids[0].SourceModuleTypes);
        }
    }
}
