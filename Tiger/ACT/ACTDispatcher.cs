using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Timers;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.Tools.ACTInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ACT
{
    /// <summary>
    /// ACT dispatcher of one Tiger device, after the RIO ACTDispatcher: it writes the graphical layout to the device
    /// and reads it back, and polls monitored signal values on a timer. Every forcing entry point throws.
    /// </summary>
    public class ACTDispatcher : IPCMACTDispatcher
    {
        /// <summary>
        /// The layout's file on the device. The Tiger code names none; the RIO twin's file name without its product prefix.
        /// </summary>
        private const string LayoutFileOnDevice = @"C:\ACTLayout.xml";

        protected static ResourceManager resourceManager =
            new ResourceManager("DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ACT.Dyn_FIObjectTypeCommon", Assembly.GetExecutingAssembly());

        /// <summary>
        /// Event fires when the current signal values are changed
        /// during online monitoring (Live View)
        /// </summary>
        public event SignalValuesChangedEventHandler SignalValueChangeEvent;

        private ConPackUtilities.CommunicationHelper _commHelper;
        private Dictionary<string, List<IACTSignal>> _monitoredSignals = new Dictionary<string, List<IACTSignal>>();
        private IPCMNavigatorStructureObject _nso = null;
        protected IPCMNavigatorStructureObject IEDNso = null;
        private ICDSTypeSystem ts = null;

        /// <summary>Elapsed runs on a thread-pool thread, so polling and the SignalValueChangeEvent callbacks happen off the UI thread.</summary>
        private Timer _monitoringTimer = new Timer();

        public ACTDispatcher(IPCMNavigatorStructureObject nso)
        {
            IEDNso = nso;
            _monitoringTimer.Elapsed += GetMonitoredValuesFromIED;
        }

        #region Forcing

        public bool ForceOff(IPCMNavigatorStructureObject nso, IACTSignal signal)
        {
            throw new Exception(resourceManager.GetString("OperationNotImplemented"));
        }

        public bool ForceOffAll()
        {
            throw new Exception(resourceManager.GetString("OperationNotImplemented"));
        }

        public bool ForceValue(IPCMNavigatorStructureObject nso, IACTSignal signal)
        {
            throw new Exception(resourceManager.GetString("OperationNotImplemented"));
        }

        public bool CanHandleConstants(IPCMNavigatorStructureObject nso)
        {
            return false;
        }

        #endregion

        #region Online Monitoring

        /// <summary>As in the RIO twin, whose check never runs: not supported.</summary>
        public bool IsOnlineMonitoringSupported(IPCMNavigatorStructureObject nso)
        {
            return false;
        }

        /// <summary>
        /// Monitoring of whole function blocks is not implemented.
        /// </summary>
        public bool MonitorSignalValues(IPCMNavigatorStructureObject nso, IACTBlock[] inActiveFunctionBlocks, IACTBlock[] activeFunctionBlocks)
        {
            throw new Exception(resourceManager.GetString("OperationNotImplemented"));
        }

        /// <summary>
        /// Rebuilds the monitored set from activeSignals (inActiveSignals is ignored), opens the device session once
        /// and polls every 6 seconds.
        /// </summary>
        public bool MonitorSignalValues(IPCMNavigatorStructureObject nso, IACTSignal[] inActiveSignals, IACTSignal[] activeSignals)
        {
            _nso = nso;
            try
            {
                _monitoringTimer.Stop();
                _monitoredSignals.Clear();
                foreach (IACTSignal signal in activeSignals)
                {
                    string address = GetSignalAddress(signal);
                    if (address.Length == 0)
                        continue;
                    if (!_monitoredSignals.ContainsKey(address))
                        _monitoredSignals.Add(address, new List<IACTSignal>());
                    _monitoredSignals[address].Add(signal);
                }

                if (_commHelper == null)
                {
                    ConPackUtilities.CommunicationHelper commHelper = new ConPackUtilities.CommunicationHelper(_nso);
                    commHelper.BeginSession(_nso);
                    _commHelper = commHelper;
                }
                _monitoringTimer.Interval = 6000;
                _monitoringTimer.Start();
                return true;
            }
            catch (Exception ex)
            {
                new PCMToolMessage(resourceManager.GetString("MonitoringDataError"), Category.Error);
                new PCMToolMessage(ex.StackTrace, Category.Debug);
            }
            return false;
        }

        /// <summary>
        /// Called when user exits online monitor mode
        /// </summary>
        public bool StopMonitoring()
        {
            ts = null;
            _monitoredSignals.Clear();
            _monitoringTimer.Stop();
            CleanUpAfterMonitoring();
            return true;
        }

        /// <summary>
        /// The device address of a monitored signal: a hardware channel's internal type name, or the dotted internal
        /// name of a function block's functional setting; empty when the signal is not insertable. The RIO twin's other
        /// logic signals go through a debug parameter it never sets and get no value, so they are not monitored here.
        /// </summary>
        private string GetSignalAddress(IACTSignal signal)
        {
            if (ts == null)
                ts = ((IPCMConfigurationDataServer)_nso.Kernel.GetServiceTool("ConfigurationDataServer")).GetCDSTypeSystem(_nso);

            ISignalType description = ts.LookupSignalTypeDescriptor(signal.TypeID);
            if (description != null && (description.Visibility & SignalTypeVisibility.InsertableSignal) != SignalTypeVisibility.InsertableSignal)
                return string.Empty;
            if (signal.ParentBlock.IsHWModule)
            {
                IChannelType channel = ts.LookupChannelTypeDescriptor(signal.TypeID);
                return channel != null ? channel.InternalTypeName : string.Empty;
            }
            if (description != null && description.InternalTypeName.Contains(".")
                && (description.Visibility & SignalTypeVisibility.FunctionalSetting) == SignalTypeVisibility.FunctionalSetting)
                return description.InternalTypeName;
            return string.Empty;
        }

        /// <summary>
        /// Reads the monitored addresses from the device in one batch and reports every monitored signal. A failed
        /// read stops the timer and ends the session; monitoring must be restarted through MonitorSignalValues.
        /// </summary>
        private void GetMonitoredValuesFromIED(object sender, ElapsedEventArgs e)
        {
            ArrayList signals = new ArrayList();
            try
            {
                lock (_commHelper)
                {
                    if (_monitoredSignals.Count > 0)
                        foreach (PCMParameterDescription value in _commHelper.ReadParameter(_nso, new List<string>(_monitoredSignals.Keys), 5))
                            if (_monitoredSignals.ContainsKey(value.Name))
                                foreach (IACTSignal signal in _monitoredSignals[value.Name])
                                    SetSignalValue(signal, value.Value.ToString());
                }
                foreach (List<IACTSignal> signalList in _monitoredSignals.Values)
                    signals.AddRange(signalList);
            }
            catch (Exception exc)
            {
                new PCMToolMessage(resourceManager.GetString("SignalValueReadError"), Category.Error);
                new PCMToolMessage(exc.ToString(), Category.Debug);
                _monitoringTimer.Stop();
                CleanUpAfterMonitoring();
                return;
            }

            try
            {
                if (SignalValueChangeEvent != null)
                    SignalValueChangeEvent(this, new SignalValuesChangedEventArgs(signals));
            }
            catch
            {
                _monitoringTimer.Stop();
            }
        }

        /// <summary>
        /// "True" and "False" give 1 and 0, then an integer, then a float; an empty value leaves the signal unchanged.
        /// </summary>
        private static void SetSignalValue(IACTSignal signal, string signalVal)
        {
            int intValue;
            float floatValue;
            if (bool.FalseString.Equals(signalVal, StringComparison.InvariantCultureIgnoreCase))
                signal.SignalValue = 0;
            else if (bool.TrueString.Equals(signalVal, StringComparison.InvariantCultureIgnoreCase))
                signal.SignalValue = 1;
            else if (int.TryParse(signalVal, out intValue))
                signal.SignalValue = intValue;
            else if (float.TryParse(signalVal, out floatValue))
                signal.SignalValue = floatValue;
        }

        /// <summary>
        /// Ends the device session opened for monitoring.
        /// </summary>
        private void CleanUpAfterMonitoring()
        {
            ConPackUtilities.CommunicationHelper commHelper = _commHelper;
            _commHelper = null;
            if (commHelper != null)
                lock (commHelper)
                    commHelper.EndSession();
        }

        #endregion

        #region Graphical layout

        /// <summary>
        /// Reads the layout from the device. Returns true on every path, so callers check whether xmlDocConfig is empty.
        /// </summary>
        public bool ReadGraphicalData(IPCMNavigatorStructureObject nso, out XmlDocument xmlDocConfig)
        {
            xmlDocConfig = new XmlDocument();
            try
            {
                using (ConPackUtilities.CommunicationHelper commHelper = new ConPackUtilities.CommunicationHelper(nso))
                {
                    string filePath = LocalLayoutFile(nso);
                    if (commHelper.ReadFileFromIED(nso, remoteFilePath: LayoutFileOnDevice, localFilePath: filePath, silentMode: true))
                        xmlDocConfig.Load(filePath);
                }
            }
            catch (Exception exc)
            {
                new PCMToolMessage("Error occured when reading ACT specific Graphical File" + exc.Message, Category.Debug);
            }
            return true;
        }

        /// <summary>
        /// Writes the layout to the device: false for an empty document or an offline device.
        /// </summary>
        public bool WriteGraphicalData(IPCMNavigatorStructureObject nso, XmlDocument xmlDocConfig)
        {
            if (xmlDocConfig == null || string.IsNullOrEmpty(xmlDocConfig.InnerXml))
            {
                new PCMToolMessage("Error in the passed Graphical file", Category.Error);
                return false;
            }
            try
            {
                using (ConPackUtilities.CommunicationHelper commHelper = new ConPackUtilities.CommunicationHelper(nso))
                {
                    if (commHelper.IsDeviceOnline(nso) == false)
                    {
                        new PCMToolMessage("IED is offline", Category.Error);
                        return false;
                    }
                    // A temporary copy is saved beside the AD file, written to the device, then deleted.
                    string filePath = LocalLayoutFile(nso);
                    xmlDocConfig.Save(filePath);
                    bool isSuccessful = commHelper.WriteFileToIED(nso, remoteFilePath: LayoutFileOnDevice, localFilePath: filePath, silentMode: true);
                    File.Delete(filePath);
                    return isSuccessful;
                }
            }
            catch (Exception exc)
            {
                new PCMToolMessage("Saving the ACT specific Graphical File failed!!! " + exc.Message, Category.Error);
            }
            return false;
        }

        /// <summary>The layout's local copy: ACT_conf_&lt;IED caption&gt;.xml beside the IED's AD file.</summary>
        private static string LocalLayoutFile(IPCMNavigatorStructureObject nso)
        {
            return Path.Combine(Path.GetDirectoryName(ConPackUtilities.ConPackUtilities.GetADFilePath(nso)), "ACT_conf_" + nso.Caption + ".xml");
        }

        #endregion
    }
}
