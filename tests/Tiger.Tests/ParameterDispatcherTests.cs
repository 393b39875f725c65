/*
 * Drives the parameter dispatcher of an IED built from an SCL file and an order code, against a
 * device whose values come from a text file. One session reads values, writes a setting-group
 * value and an address, and commits them. A write holding only one setting-group parameter is
 * confirmed through the setting group control block, and an offline device cancels BeginSession
 * with a logged message. Each test gets the dispatcher by casting the IED's object type to the
 * broker interface and the result to the v13 dispatcher. It sets SilentMode and opens the session
 * before running any job.
 */
using System.Linq;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using DRAVEVIO.PCM.Utility.Exceptions;
using PCMHost;
using Xunit;

namespace Tiger.Tests
{
    public class ParameterDispatcherTests
    {
        /// <summary>
        /// Every test uses this order code; the IED's functions and parameters are built from it
        /// together with the SCL file.
        /// </summary>
        const string OrderCode = "HBFAAAAANBE1BAN1XE";

        [Fact]
        public void SessionReadsWritesAndCommitsSettingGroups()
        {
            var ied = TigerProject.NewIed("Data/TigerParameters.scd", OrderCode);
            var device = TigerProject.AttachDevice(ied, "Data/TigerDevice.txt");
            var parameters = TigerProject.AddParameters(ied);
            var dispatcher = (IPCMParameterDispatcher_v13)((IPCMParameterDispatcherBrokerWithIedNso)ied.PCMObjectType).GetParameterDispatcher(ied);
            dispatcher.SilentMode = true;
            dispatcher.BeginSession(ied);
            ParameterJobStatus status;

            // RunJob with false reads the given parameters; the results are keyed by native name
            // so single values can be looked up.
            var read = TigerProject.RunJob(dispatcher, false, parameters, out status).ToDictionary(d => d.Name, d => d.Value);
            Assert.Equal(ParameterJobStatus.Completed, status);
            Assert.Equal("2.00", read["LD0.PHLPTOC1.StrVal_SG_2"]);
            Assert.Equal("1", read["LD0.PHLPTOC1.Op"]);
            Assert.Equal("192.168.2.10", read["LD0.LPHD1.IPAddr.setVal"]);
            Assert.Equal("1.6.2026 11:30:00.000", read["LD0.LPHD1.PhyHealth.t"]);   // UTC +2 h, +1 h daylight saving

            // Picks parameter objects by native name in the order of the array, so write[0] is the
            // setting-group value and write[1] the address.
            var write = new[] { "LD0.PHLPTOC1.StrVal_SG_3", "LD0.LPHD1.IPAddr.setVal" }.Select(n => parameters.First(p => p.TypeData.NativeName == n)).ToList();
            write[0].SetValue("3.25");
            // The address is given with zero-padded octets; the assertion below expects the device
            // to receive it without the leading zeros.
            write[1].SetValue("010.000.001.002");
            TigerProject.RunJob(dispatcher, true, write, out status);
            Assert.Equal(ParameterJobStatus.Completed, status);
            Assert.Equal("3.25", device["LD0.PHLPTOC1.StrVal_SG_3"]);
            Assert.Equal("10.0.1.2", device["LD0.LPHD1.IPAddr.setVal"]);
            // EditSG reads 0 on the device once the write job has completed.
            Assert.Equal(0, System.Convert.ToInt32(device["LD0.LLN0.SGCB.EditSG"]));

            // Group 1 is active while six setting groups are in use.
            Assert.Equal(1, dispatcher.GetActiveSettingGroup(ied));
            Assert.Equal(6, dispatcher.SettingGroupsInUse());
            dispatcher.EndSession();
        }

        [Fact]
        public void SettingGroupOnlyWriteIsCommitted()
        {
            var ied = TigerProject.NewIed("Data/TigerParameters.scd", OrderCode);
            var device = TigerProject.AttachDevice(ied, "Data/TigerDevice.txt");
            var parameters = TigerProject.AddParameters(ied);
            var dispatcher = (IPCMParameterDispatcher_v13)((IPCMParameterDispatcherBrokerWithIedNso)ied.PCMObjectType).GetParameterDispatcher(ied);
            dispatcher.SilentMode = true;
            dispatcher.BeginSession(ied);
            ParameterJobStatus status;
            // The job holds only this one setting-group parameter, so the read and the write below
            // go through the group-only path.
            var group = parameters.Where(p => p.TypeData.NativeName == "LD0.PHLPTOC1.StrVal_SG_4").ToList();
            TigerProject.RunJob(dispatcher, false, group, out status);
            Assert.Equal(0, System.Convert.ToInt32(device["LD0.LLN0.SGCB.CnfEdit"]));   // a read releases (CnfEdit 0)

            group[0].SetValue("7.50");
            TigerProject.RunJob(dispatcher, true, group, out status);
            Assert.Equal(ParameterJobStatus.Completed, status);
            Assert.Equal("7.50", device["LD0.PHLPTOC1.StrVal_SG_4"]);
            // CnfEdit is 1 after the write, against the 0 the read left, so the write was
            // confirmed on the device.
            Assert.Equal(1, System.Convert.ToInt32(device["LD0.LLN0.SGCB.CnfEdit"]));
            dispatcher.EndSession();
        }

        [Fact]
        public void OfflineDeviceCancelsTheSession()
        {
            var ied = TigerProject.NewIed("Data/TigerParameters.scd", OrderCode);
            // With the offline device file, BeginSession fails before any job, so no parameters
            // are added.
            TigerProject.AttachDevice(ied, "Data/TigerDeviceOffline.txt");
            var dispatcher = (IPCMParameterDispatcher_v13)((IPCMParameterDispatcherBrokerWithIedNso)ied.PCMObjectType).GetParameterDispatcher(ied);
            dispatcher.SilentMode = true;
            Assert.Throws<BeginSessionCancelledException>(() => dispatcher.BeginSession(ied));
            // The shared log is locked while it is searched, the same object other writers lock
            // on.
            lock (PCMToolMessage.Log)
                Assert.Contains(PCMToolMessage.Log, m => m.Message == "The IED is offline. (Offline)");
        }
    }
}
