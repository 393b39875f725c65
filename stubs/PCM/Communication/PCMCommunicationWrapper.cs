// Stand-in for the PCM host's communication wrapper (DRAVEVIO.PCM.Communication): sessions and parameter
// read/write jobs against the IED, answered by the device stand-in (DRAVEVIO.PCM.Device.IedDevice) on a
// worker thread, with the host's retry/timeout settings; the IED status; the OPC server restart service.
using System;
using System.Collections.Generic;
using System.Threading;
using DRAVEVIO.PCM.Device;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;

namespace DRAVEVIO.PCM.Communication
{
    public delegate void PCMParameterJobReadyEvent(ParameterJobStatus status, PCMParameterDescription[] descriptions);
    public delegate void PCMParameterJobStatusEvent(ParameterJobStatus status, PCMParameterDescription[] descriptions, int count, int totalCount);

    public class PCMCommunicationWrapper : IDisposable
    {
        IedDevice device;
        Action lastJob;
        volatile bool stopped;

        public PCMParameterJobReadyEvent PCMParameterJobReadyEventHandler;
        public PCMParameterJobStatusEvent PCMParameterJobStatusEventHandler;
        public int RetryCount { get; set; }
        public int RetryDelay { get; set; }
        public int Timeout { get; set; } = 1000;
        public bool IsOnline { get { return device != null && device.Answers; } }

        public PCMReservationInfo BeginSession(IPCMNavigatorStructureObject nso, string hostAddress, string application, string password)
        {
            var d = IedDevice.Of(nso);
            if (d == null || !d.Answers) return new PCMReservationInfo(ReservationStatus.Offline);
            device = d;
            return new PCMReservationInfo(ReservationStatus.AlwaysAvailable);
        }

        public void EndSession() { device = null; }

        public string GetSelectedIPAddress(IPCMNavigatorStructureObject nso)
        {
            for (var o = nso; o != null; o = o.GetParent())
                if (o.Dso.HasProperty("IP")) return (string)o.Dso.GetPropertyValue("IP");
            return string.Empty;
        }

        public static PCMIEDStatus GetIEDStatusInstance(IPCMNavigatorStructureObject nso) { return new PCMIEDStatus(nso); }

        public void StartParameterReadJob(IEC61850ParameterDescription[] parameters, ParameterJobControl control) { Start(parameters, false); }
        public void StartParameterWriteJob(IEC61850ParameterDescription[] parameters, ParameterJobControl control) { Start(parameters, true); }

        void Start(IEC61850ParameterDescription[] parameters, bool write)
        {
            var ready = PCMParameterJobReadyEventHandler;
            var status = PCMParameterJobStatusEventHandler;
            var d = device;
            int tries = Math.Max(1, RetryCount), timeout = Timeout, delay = RetryDelay;
            lastJob = () => Start(parameters, write);
            stopped = false;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                for (int i = 0; i < tries && !stopped; i++)
                {
                    if (d != null && d.Answers)
                    {
                        PCMParameterDescription[] result;
                        var s = d.Execute(parameters, write, out result);
                        ready?.Invoke(s, result);
                        return;
                    }
                    Thread.Sleep(timeout + (i + 1 < tries ? delay : 0));
                }
                if (!stopped) status?.Invoke(ParameterJobStatus.Timeout, parameters, 0, parameters.Length);
            });
        }

        public void StopParameterJob() { stopped = true; }
        public void SkipParameterJob() { stopped = true; }
        public void RetryParameterJob() { lastJob?.Invoke(); }

        public void Dispose() { EndSession(); }
    }

    /// <summary>The host's view of an IED's status, as its device reports it.</summary>
    public class PCMIEDStatus
    {
        readonly IPCMNavigatorStructureObject nso;
        public PCMIEDStatus(IPCMNavigatorStructureObject nso) { this.nso = nso; }
        public IEDStatus GetStatus() { return IedDevice.Of(nso)?.Status ?? IEDStatus.Unknown; }
        public string StatusText { get { return "(" + GetStatus() + ")"; } }
    }

    /// <summary>The host's communication management service; records the OPC servers it restarted.</summary>
    public class PCMCommManagementService : IPCMTool
    {
        public string Caption { get { return "PCMCommManagementService"; } }
        public string Name { get { return Caption; } }
        public DRAVEVIO.PCM.PCMInterfaces.PCMToolType Type { get { return DRAVEVIO.PCM.PCMInterfaces.PCMToolType.Service; } }
        public List<IPCMNavigatorStructureObject> Restarted { get; } = new List<IPCMNavigatorStructureObject>();
        public void RestartOPCServer(IPCMNavigatorStructureObject opcServer) { Restarted.Add(opcServer); }
    }
}
