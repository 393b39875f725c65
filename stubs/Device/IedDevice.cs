// Stand-in for the IED device itself: its parameter side (name -> value store that the run fills, and its
// status) is kept in memory per IED object; its FTP side is a real FTP server, see FtpDeviceServer. Setting groups as
// the setting group control block (LD0.LLN0.SGCB) has them: a name "X" the store does not hold addresses "X_SG_n" of
// the group selected for editing (EditSG), or else of the active group (ActSG); writes to the edited group wait in
// an edit buffer until a write of CnfEdit confirms (1) or drops (0) them, which ends the editing (EditSG 0); the store
// keeps the value written, a read of CnfEdit answers "False" (no confirmation running).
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
        readonly Dictionary<string, object> edits = new Dictionary<string, object>(StringComparer.Ordinal);
        const string Sgcb = "LD0.LLN0.SGCB.";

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
                    int editGroup = Group("EditSG");
                    string name = Resolve(d.Name, editGroup);
                    bool known = parameters.ContainsKey(name);
                    if (known && write)
                    {
                        if (d.Name == Sgcb + "CnfEdit")
                        {
                            if (Convert.ToInt32(d.Value) == 1) foreach (var e in edits) parameters[e.Key] = e.Value;
                            edits.Clear();
                            parameters[Sgcb + "EditSG"] = 0;
                            parameters[name] = d.Value;
                        }
                        else if (name != d.Name && editGroup > 0) edits[name] = d.Value;
                        else parameters[name] = d.Value;
                    }
                    if (!known) status = ParameterJobStatus.Failed;
                    object value = null;
                    if (known && !edits.TryGetValue(name, out value)) value = d.Name == Sgcb + "CnfEdit" ? "False" : parameters[name];
                    result[i] = new IEC61850ParameterDescription(d.Name, value,
                        known ? ParameterJobStatus.Successful : ParameterJobStatus.Failed, (d as IEC61850ParameterDescription)?.FunctionalConstrait);
                }
            return status;
        }

        int Group(string attribute)
        {
            object value;
            return parameters.TryGetValue(Sgcb + attribute, out value) ? Convert.ToInt32(value) : 0;
        }

        string Resolve(string name, int editGroup)
        {
            if (parameters.ContainsKey(name)) return name;
            string grouped = name + "_SG_" + (editGroup > 0 ? editGroup : Group("ActSG"));
            return parameters.ContainsKey(grouped) ? grouped : name;
        }
    }
}
