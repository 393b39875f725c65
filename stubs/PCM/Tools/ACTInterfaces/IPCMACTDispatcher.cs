// Stand-in for the ACT tool's dispatcher interfaces (DRAVEVIO.PCM.Tools.ACTInterfaces): what the application
// configuration tool asks an IED's package for (graphical layout read/write, online signal monitoring, forcing).
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.Tools.ACTInterfaces
{
    public class SignalValuesChangedEventArgs : System.EventArgs
    {
        public SignalValuesChangedEventArgs(ArrayList signals) { Signals = signals; }
        public ArrayList Signals { get; }
    }

    public delegate void SignalValuesChangedEventHandler(object sender, SignalValuesChangedEventArgs e);

    public interface IPCMACTDispatcher
    {
        event SignalValuesChangedEventHandler SignalValueChangeEvent;
        bool ForceOff(IPCMNavigatorStructureObject nso, IACTSignal signal);
        bool ForceOffAll();
        bool ForceValue(IPCMNavigatorStructureObject nso, IACTSignal signal);
        bool CanHandleConstants(IPCMNavigatorStructureObject nso);
        bool IsOnlineMonitoringSupported(IPCMNavigatorStructureObject nso);
        bool MonitorSignalValues(IPCMNavigatorStructureObject nso, IACTBlock[] inActiveFunctionBlocks, IACTBlock[] activeFunctionBlocks);
        bool MonitorSignalValues(IPCMNavigatorStructureObject nso, IACTSignal[] inActiveSignals, IACTSignal[] activeSignals);
        bool StopMonitoring();
        bool ReadGraphicalData(IPCMNavigatorStructureObject nso, out XmlDocument xmlDocConfig);
        bool WriteGraphicalData(IPCMNavigatorStructureObject nso, XmlDocument xmlDocConfig);
    }

    public interface IPCMACTDispatcher_v4 : IPCMACTDispatcher_v2
    {
        bool IsEasyGOOOSESupported { get; }
        bool BeginForcingTransaction(IPCMNavigatorStructureObject nso);
        bool EndForcingTransaction(IPCMNavigatorStructureObject nso);
        bool ForceOff(IPCMNavigatorStructureObject nso, List<IACTSignal> signals);
        bool ForceValue(IPCMNavigatorStructureObject nso, List<IACTSignal> signals);
        bool IsForcingSupported(IPCMNavigatorStructureObject nso);
    }

    public interface IPCMACTDispatcherBroker
    {
        IPCMACTDispatcher GetPCMACTDispatcher(IPCMNavigatorStructureObject nso);
    }
}
