/*
 * Attaches a simulated device to an IED with a communication domain, loads the order-code data
 * into the shared OrderNumber, and checks the package version. It then opens a communication
 * session and checks which values setting nominal mode writes to the device.
 */
using System;
using System.IO;
using DRAVEVIO.PCM.Communication.ICommunicationManager;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Device;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using Xunit;

namespace Tiger.Tests
{
    public class TigerVersionTests
    {
        [Fact]
        public void OrderCodeVersionFromThePackageLetsTheUnitModeBeWrittenNominal()
        {
            var kernel = new PCMKernel(Path.Combine(Path.GetTempPath(), "TigerVersion-" + Guid.NewGuid().ToString("N")));
            kernel.AddServiceTool("CommunicationManager", new CommunicationManager());
            // The unit has no application parent.
            var ied = new NavigatorStructureObject(kernel, "IED1", DataStructureObjectType.IED, new NavigatorStructureObject(kernel, "Unit", DataStructureObjectType.SubStationUnit));
            ied.AssignObjectType(new ObjectTypeTiger());
            ied.Dso.SetPropertyValue("IP", "127.0.0.1");
            ied.Dso.SetPropertyValue("OrderCode", "HBFHAEAGNBA1BNN1XE");
            ied.Dso.DataStructureTypeCollection.Add(DataStructureType.CommDomain);
            // The attached device exposes data points by reference; the two initial values are set
            // below.
            var device = IedDevice.Attach(ied);
            device["LD0.MMSGGIO1.UnitMod.setVal"] = "1";
            device["LD0.MMSGGIO1.SGConfMod.Oper.ctlVal"] = "0";
            // A new OrderNumber replaces the shared static one, and Init_OrderCodeData loads the
            // IED's order code into it before GetOrderCodeVersionInfo reads it.
            ConPackUtilities.OrderNumber = new OrderNumber();
            ConPackUtilities.OrderNumber.Init_OrderCodeData(ied);

            Assert.Equal("4.0", ConPackUtilities.GetOrderCodeVersionInfo(ied).ConPack_Version);
            using (var comm = new CommunicationHelper(ied))
            {
                comm.BeginSession(ied);
                // The call runs between BeginSession and EndSession, and the using block disposes
                // the helper.
                Assert.True(comm.SetIedInNominalMode(ied));
                comm.EndSession();
            }
            // UnitMod goes from 1 to 2 and SGConfMod goes from 0 to 1.
            Assert.Equal("2", Convert.ToString(device["LD0.MMSGGIO1.UnitMod.setVal"]));
            Assert.Equal("1", Convert.ToString(device["LD0.MMSGGIO1.SGConfMod.Oper.ctlVal"]));
        }
    }
}
