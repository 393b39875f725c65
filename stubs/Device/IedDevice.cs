// Stand-in for the IED device itself: its parameter side (name -> value store that the run fills, and its
// status) is kept in memory per IED object; its FTP side is a real FTP server, see FtpDeviceServer.
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;

namespace DRAVEVIO.PCM.Device
{
    public class IedDevice
    {
        static readonly Dictionary<Guid, IedDevice> devices = new Dictionary<Guid, IedDevice>();
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>(StringComparer.Ordinal);

        /// <summary>Connects a new device to the given IED object (replacing an earlier one).</summary>
        public static IedDevice Attach(IPCMNavigatorStructureObject ied)
        {
            var device = new IedDevice();
            lock (devices) devices[ied.GuidValue] = device;
            return device;
        }

        /// <summary>The device connected to the object or to its nearest ancestor; null if none.</summary>
        public static IedDevice Of(IPCMNavigatorStructureObject nso)
        {
            lock (devices)
                for (var o = nso; o != null; o = o.GetParent())
                {
                    IedDevice device;
                    if (devices.TryGetValue(o.GuidValue, out device)) return device;
                }
            return null;
        }

        public IEDStatus Status { get; set; } = IEDStatus.Online;
        public bool Answers { get { return Status == IEDStatus.Online || Status == IEDStatus.Ready; } }

        public object this[string name]
        {
            get { lock (parameters) return parameters[name]; }
            set { lock (parameters) parameters[name] = value; }
        }

        public bool Has(string name) { lock (parameters) return parameters.ContainsKey(name); }

        /// <summary>Reads (write = false) or writes the parameters; a name the device does not have fails the job.</summary>
        public ParameterJobStatus Execute(PCMParameterDescription[] job, bool write, out PCMParameterDescription[] result)
        {
            var status = ParameterJobStatus.Successful;
            result = new PCMParameterDescription[job.Length];
            lock (parameters)
                for (int i = 0; i < job.Length; i++)
                {
                    var d = job[i];
                    bool known = parameters.ContainsKey(d.Name);
                    if (known && write) parameters[d.Name] = d.Value;
                    if (!known) status = ParameterJobStatus.Failed;
                    result[i] = new IEC61850ParameterDescription(d.Name, known ? parameters[d.Name] : null,
                        known ? ParameterJobStatus.Successful : ParameterJobStatus.Failed, (d as IEC61850ParameterDescription)?.FunctionalConstrait);
                }
            return status;
        }
    }
}
