/*
 * Reads event visibilities from an HMI file served by a local FTP device server and writes changed
 * visibilities back. The IED gets Edition 2, the server's address, a communication domain and a
 * communication manager before the device is attached. The same file is also copied as the
 * project's design file. The dispatcher then runs read, write and commit in that order, and the
 * device file is checked afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using DRAVEVIO.PCM.Communication.ICommunicationManager;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Device;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.XHMIEventFiltering;
using DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering;
using DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering.TypeData;
using PCMHost;
using Xunit;

namespace Tiger.Tests
{
    public class TigerXhmiTests
    {
        /// <summary>
        /// A test event that is its own type: SignalType returns itself, and Name and TypeId repeat
        /// InternalTypeName.
        /// </summary>
        class Event : IEvent, IEventType
        {
            public string Name { get { return InternalTypeName; } }
            public string InternalTypeName { get; set; }
            public string TypeId { get { return InternalTypeName; } }
            public IEventType SignalType { get { return this; } }
            public EventVisibility Visibility { get; set; }
        }

        class Container : IEventContainer
        {
            /// <summary>
            /// The container has no function block type, only signals.
            /// </summary>
            public IEventContainerType FunctionBlockType { get { return null; } }
            public IEnumerable<IEvent> Signals { get; set; }
        }

        [Fact]
        public void EventVisibilityReadFromIedAndWrittenBack()
        {
            string hmi = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "helpers", "hmi.xml");
            string temp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // Makes sure the "temp" environment variable exists, setting it to the system temp
            // path when it is missing.
            if (Environment.GetEnvironmentVariable("temp") == null) Environment.SetEnvironmentVariable("temp", Path.GetTempPath());
            // The server is rooted at a new temp folder with the given credentials and is disposed
            // at the end of the block.
            using (var ftp = FtpDeviceServer.Start(temp, "ADMINISTRATOR", "PASSWORD_PLACEHOLDER"))
            {
                // The HMI file is placed under the server's DriveC config folder and is asserted
                // after the commit.
                string deviceFile = Path.Combine(ftp.DriveC, "config", "hmi.xml");
                Directory.CreateDirectory(Path.GetDirectoryName(deviceFile));
                File.Copy(hmi, deviceFile);
                var ied = TigerProject.NewIed("HBFAAAAANBE1BAN1XE");
                ied.SetSclEdition(SclEdition.Scl61850Editions.Edition2);
                // The Edition is set both for the IED and for SclEdition.Of.IED.
                ied.SetSclEdition(SclEdition.Scl61850Editions.Edition2, SclEdition.Of.IED);
                ied.Dso.SetPropertyValue("IP", ftp.Address);
                ied.Dso.DataStructureTypeCollection.Add(DataStructureType.CommDomain);
                ied.Kernel.AddServiceTool("CommunicationManager", new CommunicationManager());
                IedDevice.Attach(ied);
                string project = ConPackUtilities.GetADFilePath(ied);
                Directory.CreateDirectory(Path.GetDirectoryName(project));
                // The same HMI file is copied over the project's design file, overwriting any file
                // already there.
                File.Copy(hmi, project, true);
                var events = new[] { new Event { InternalTypeName = "40120032" }, new Event { InternalTypeName = "40120033" } };
                var containers = new List<IEventContainer> { new Container { Signals = events } };

                using (var dispatcher = new XhmiEventFilteringDispatcher(ied))
                {
                    dispatcher.ReadFilterConfiguration(ied, containers, CancellationToken.None, OperationInvoker.SccTool);
                    // The read fills each event's visibility from the device file, matched by
                    // InternalTypeName.
                    Assert.Equal("Visible,Hidden", string.Join(",", events.Select(e => e.Visibility)));
                    events[0].Visibility = EventVisibility.Hidden;
                    // The write follows the change to the first event, and Commit follows the
                    // write.
                    dispatcher.WriteFilterConfiguration(ied, containers, CancellationToken.None, OperationInvoker.SccTool);
                    dispatcher.Commit(ied, CancellationToken.None, OperationInvoker.SccTool);
                }
                // Both map entries in the device file after the commit.
                Assert.Equal(new[] { "0,41,Physical_context,,,", "0,42,Physical_context,,," }, XDocument.Load(deviceFile).Descendants("map").Select(m => m.Value));
            }
            // Deletes the temp folder after the server has been disposed; an earlier exception
            // skips this step.
            Directory.Delete(temp, true);
        }
    }
}
