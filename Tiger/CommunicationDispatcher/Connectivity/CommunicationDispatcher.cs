/*
 * Core of the dispatcher: one instance per navigator object, holding its own
 * PCMCommunicationWrapper and returning itself as ICMP and parameter client. Sessions are begun on
 * the wrapper under the name "ConnPack" at its selected address. IsOnline begins one and ends it
 * at once. StartNewSession hands back a handle whose Dispose ends the session, and ReadParameters
 * runs inside whichever session is open. Dispose disposes the wrapper.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using DRAVEVIO.PCM.Communication;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Interfaces;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Connectivity
{
    public static class CommunicationDispatcherExtensions
    {
        /// <summary>
        /// The communication dispatcher of the IED the object belongs to.
        /// </summary>
        public static ICommunicationDispatcher GetCommunicationDispatcher(this IPCMNavigatorStructureObject nso)
        {
            // Nothing is cached: each call gives a new dispatcher with its own wrapper, which the
            // caller owns and disposes.
            return new CommunicationDispatcher(nso);
        }
    }

    /// <summary>
    /// Talks to the IED through the host's communication wrapper: the IED answers when a session can
    /// be begun, and parameters are read in a session as one read job. File transfer: CommunicationDispatcher.FileTransfer.cs.
    /// </summary>
    public partial class CommunicationDispatcher : ICommunicationDispatcher, IICMPClient, IParameterClient
    {
        private readonly IPCMNavigatorStructureObject m_nso;
        private readonly PCMCommunicationWrapper m_wrapper = new PCMCommunicationWrapper();

        public CommunicationDispatcher(IPCMNavigatorStructureObject nso)
        {
            m_nso = nso;
        }

        public IICMPClient ICMPClient
        {
            get { return this; }
        }

        public IParameterClient ParameterClient
        {
            get { return this; }
        }

        public bool IsOnline()
        {
            // Only Offline counts as not answering; any other reservation status counts as online.
            // EndSession runs in both cases.
            bool online = m_wrapper.BeginSession(m_nso, m_wrapper.GetSelectedIPAddress(m_nso), "ConnPack", string.Empty).Status != ReservationStatus.Offline;
            m_wrapper.EndSession();
            return online;
        }

        public IPAddress IPAddress
        {
            // IPAddress.Parse throws FormatException when the selected address is not a valid
            // address string.
            get { return IPAddress.Parse(m_wrapper.GetSelectedIPAddress(m_nso)); }
        }

        public IParameterSession StartNewSession(string password)
        {
            if (m_wrapper.BeginSession(m_nso, m_wrapper.GetSelectedIPAddress(m_nso), "ConnPack", password).Status == ReservationStatus.Offline)
            {
                throw new InvalidOperationException("The IED " + m_nso.Caption + " does not answer");
            }
            return new ParameterSession(m_wrapper);
        }

        /// <summary>
        /// Reads the parameters in the open session; null when the job does not complete.
        /// </summary>
        public PCMParameterDescription[] ReadParameters(IPCMNavigatorStructureObject nso, List<string> parameterNames)
        {
            IEC61850ParameterDescription[] job = parameterNames.ConvertAll(name => new IEC61850ParameterDescription(name, string.Empty)).ToArray();
            PCMParameterDescription[] result = null;
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                // The handlers are assigned, not added, so each read replaces the previous one's.
                // Result is set only on Successful. Any status report also releases the wait, and
                // the method returns whatever result holds at that moment.
                m_wrapper.PCMParameterJobReadyEventHandler = (status, descriptions) => { if (status == ParameterJobStatus.Successful) result = descriptions; done.Set(); };
                m_wrapper.PCMParameterJobStatusEventHandler = (status, descriptions, count, total) => done.Set();
                m_wrapper.StartParameterReadJob(job, ParameterJobControl.None);
                // No timeout: this blocks until one of the two handlers fires.
                done.WaitOne();
            }
            return result;
        }

        public void Dispose()
        {
            m_wrapper.Dispose();
        }

        private class ParameterSession : IParameterSession
        {
            private readonly PCMCommunicationWrapper m_wrapper;
            public ParameterSession(PCMCommunicationWrapper wrapper) { m_wrapper = wrapper; }
            /// <summary>
            /// Ends the session only; the wrapper stays alive until the dispatcher is disposed.
            /// </summary>
            public void Dispose() { m_wrapper.EndSession(); }
        }
    }
}
