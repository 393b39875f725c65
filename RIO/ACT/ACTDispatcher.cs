/*
 * Serves a logic-engineering tool for one device node. It reads and writes a graphical layout XML,
 * either by file transfer with the device or through local disk and a file picker in special
 * modes, and it monitors chosen signals live; forcing calls throw or report no support.
 * MonitorSignalValues resolves each signal to an address with GetSignalDetails and groups signals
 * by address in _monitoredSignals. It then opens a communication session once through
 * PrepareForMonitoring and starts a repeating 6-second timer. Each tick runs
 * GetMonitoredValuesFromIED, which calls ReadSignalValues to read values under a lock on the
 * shared _commHelper, stores them in the signals through SetSignalValue and raises
 * SignalValueChangeEvent. StopMonitoring, or a failed read, stops the timer and calls
 * CleanUpAfterMonitoring, which ends the session and resets state so the next MonitorSignalValues
 * call opens a fresh one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.Tools.ACTInterfaces;
using DRAVEVIO.PCM.Utility;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ACT
{
    /// <summary>
    /// The node given to the constructor is kept in IEDNso, while the monitoring methods work on
    /// the node passed to MonitorSignalValues, held in _nso; the two can differ.
    /// </summary>
    public class ACTDispatcher : IPCMACTDispatcher
    {
        #region PCM Message Service Configuration

        /// <summary>
        /// Parameter name sent in the monitoring-enable description and in each per-signal logic
        /// read request.
        /// </summary>
        private readonly string debugParam;

        /// <summary>
        /// Static, so every instance and subclass shares it; messages, exception texts and dialog
        /// strings are looked up by key in the executing assembly's resources.
        /// </summary>
        protected static System.Resources.ResourceManager resourceManager = new
            ResourceManager("DRAVEVIO.PCM.ObjectTypes.RIO.ACT.Dyn_FIObjectTypeCommon", Assembly.GetExecutingAssembly());

        #endregion

        #region Public Event Declarations

        public event ConnPackEventHandler ConnPackEvent;

        /// <summary>
        /// Event fires when the current signal values are changed
        /// during online monitoring (Live View)
        /// </summary>
        public event SignalValuesChangedEventHandler SignalValueChangeEvent;
        #endregion

        #region Dispatcher Private Variables

        private ConPackUtilities.CommunicationHelper _commHelper;
        /// <summary>
        /// Keyed by the address string from GetSignalDetails; each list holds every active signal
        /// that resolved to that address, so one value read from the device updates all of them.
        /// The map is cleared and rebuilt on each MonitorSignalValues call.
        /// </summary>
        private Dictionary<string, List<IACTSignal>> _monitoredSignals = new Dictionary<string, List<IACTSignal>>();
        private IPCMNavigatorStructureObject _nso = null;
        /// <summary>
        /// Set once by the public constructor; the V2 subclass passes it to the
        /// composite-function-block check.
        /// </summary>
        protected IPCMNavigatorStructureObject IEDNso = null;
        /// <summary>
        /// Subset of the _monitoredSignals keys that ReadSignalValues reads one by one through the
        /// debug parameter instead of in the batch read.
        /// </summary>
        private List<string> _logicSignals = new List<string>();
        /// <summary>
        /// Addresses typed FLOAT32; for these SetSignalValue skips number parsing, so only a
        /// true/false text changes the signal value.
        /// </summary>
        private List<string> _floatLogicSignals = new List<string>();
        /// <summary>
        /// Set by PrepareForMonitoring once a session is open and cleared by
        /// CleanUpAfterMonitoring, so later MonitorSignalValues calls reuse the session until
        /// cleanup runs.
        /// </summary>
        private bool _isMonInitialized = false;
        /// <summary>
        /// Type system fetched lazily by GetSignalDetails and cleared by StopMonitoring, so each
        /// new monitoring run fetches it again from the configuration data server.
        /// </summary>
        private ICDSTypeSystem ts = null;
        #endregion

        /// <summary>
        /// Timer for setting monitoring interval. This timer fires in
        /// the time interval given in miliseconds
        /// Example. monitoringTimer.Interval = 60000 (this sets the interval to 60 seconds)
        /// </summary>
        private System.Timers.Timer _monitoringTimer = null;

        /// <summary>
        /// Reachable only through the public constructor's this() chain, which guarantees every
        /// instance has its timer created and wired before use; the timer is not started here.
        /// </summary>
        private ACTDispatcher()
        {
            _monitoringTimer = new System.Timers.Timer();
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the read and the
            // SignalValueChangeEvent it raises run off the UI thread.
            _monitoringTimer.Elapsed += new ElapsedEventHandler(GetMonitoredValuesFromIED);
        }

        public ACTDispatcher(IPCMNavigatorStructureObject nso) : this()
        {
            IEDNso = nso;
        }

        #region Interface Implementation

        /// <summary>
        /// Forcing is not offered: ForceOff, ForceOffAll and ForceValue throw a plain Exception
        /// carrying the localized not-implemented text, and CanHandleConstants answers false.
        /// </summary>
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
		#endregion

		#region Helper Methods for Forcing started from Interface methods

		//Forcing specific Methods
		public bool CanHandleConstants(IPCMNavigatorStructureObject nso)
		{
			return false;
		}

		#endregion

		#region Helper Methods

		/// <summary>
		/// Supports Online Monitoring
		/// </summary>
		/// <returns>True if supported</returns>
		public bool IsOnlineMonitoringSupported(IPCMNavigatorStructureObject nso)
		{
            try
            {
            }
            catch
            {
                PCMToolMessage message = new PCMToolMessage("Could not get IED Version based on order code", Category.Debug);
            }
            // Reports no online-monitoring support for any node passed in.
            return false;
        }

        /// <summary>
        /// Monitoring of whole function blocks is not implemented.
        /// </summary>
        /// <param name="nso">current IED object</param>
        /// <param name="inActiveFunctionBlocks">array of IACTBlock</param>
        /// <param name="activeFunctionBlocks">array of IACTBlock</param>
        /// <returns></returns>
        public bool MonitorSignalValues(
            IPCMNavigatorStructureObject nso,
            IACTBlock[] inActiveFunctionBlocks,
            IACTBlock[] activeFunctionBlocks)
        {
            // Block-level monitoring is rejected; signals have to be monitored through the
            // overload that takes IACTSignal arrays.
            throw new Exception(resourceManager.GetString("OperationNotImplemented"));
        }

        /// <summary>
        /// Replaces the whole monitored set with activeSignals; inActiveSignals is not read,
        /// because signals left out of activeSignals simply drop out of the cleared maps. Returns
        /// true once the timer is running, or false after logging when address lookup or session
        /// setup throws, with the timer left stopped.
        /// </summary>
        public bool MonitorSignalValues(IPCMNavigatorStructureObject nso, IACTSignal[] inActiveSignals, IACTSignal[] activeSignals)
        {
            // Stored first because GetSignalDetails and PrepareForMonitoring both read _nso.
            _nso = nso;
            bool isFloatSignal;
            bool isLogicSignal;
            try
            {
                // Stopping before the maps are cleared keeps new ticks from reading them while
                // they are rebuilt.
                _monitoringTimer.Stop();
                _monitoredSignals.Clear();
                _logicSignals.Clear();
                _floatLogicSignals.Clear();

                #region _monitoredsignal - multiple signals of 1 fb
                foreach (IACTSignal mon_signal in activeSignals)
                {
                    string sigAddr = GetSignalDetails(mon_signal, out isFloatSignal, out isLogicSignal);
                    // An empty address means the signal is not insertable or no name could be
                    // resolved; such signals are not monitored at all.
                    if (sigAddr.Equals(string.Empty))
					{
                        continue;
					}

                    // A float address is also a logic address, since GetSignalDetails sets
                    // isFloatSignal only in a branch that also sets isLogicSignal; it ends up in
                    // both lists.
                    if (isFloatSignal)
                        _floatLogicSignals.Add(sigAddr);
                    if (isLogicSignal)
                        _logicSignals.Add(sigAddr);
                    // Signals sharing an address share one key; two signals that both resolve to
                    // "FB.1.IOut" give one entry with a two-element list, read once per tick.
                    if (!_monitoredSignals.ContainsKey(sigAddr))
                        _monitoredSignals.Add(sigAddr, new List<IACTSignal>());
                    _monitoredSignals[sigAddr].Add(mon_signal);
                }
                #endregion

                #region Start monitoring
                // The session is opened only on the first call after cleanup; later calls reuse
                // _commHelper and only rebuild the maps.
                if (!_isMonInitialized)
                    PrepareForMonitoring();

                // 6000 ms gives one read every 6 seconds; AutoReset defaults to true, so ticks
                // repeat until Stop.
                _monitoringTimer.Interval = 6000;
                _monitoringTimer.Start();
                return true;
                #endregion
            }
            catch (Exception ex)
            {
                PCMToolMessage message = new PCMToolMessage(
                    resourceManager.GetString("MonitoringDataError"),
                    Category.Error);
                PCMToolMessage message2 = new PCMToolMessage(ex.StackTrace, Category.Debug);
            }
            // Reached only through the catch above.
            return false;
        }

        /// <summary>
        /// Called when user exits online monitor mode
        /// </summary>
        /// <returns>True if successul</returns>
        public bool StopMonitoring()
        {
            // Clearing the cached type system makes GetSignalDetails fetch it again for the next
            // monitoring run.
            ts = null;
            _monitoredSignals.Clear();
            _monitoringTimer.Stop();
            // When a session exists, CleanUpAfterMonitoring waits about one second before ending
            // it, so this call blocks its caller for that long.
            CleanUpAfterMonitoring();
            // Returns true whenever cleanup does not throw; an exception from ending the session
            // propagates to the caller.
            return true;
        }

        /// <summary>
        /// Read Xml Graphical File
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="xmlDocConfig"></param>
        /// <returns></returns>
        public bool ReadGraphicalData(IPCMNavigatorStructureObject nso, out XmlDocument xmlDocConfig)
        {
            // Only the offline debug branch shows this picker.
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            // The out document starts empty, so on failure or cancel the caller still gets an
            // empty XmlDocument while the method returns true.
            xmlDocConfig = new XmlDocument();

            // A helper separate from the monitoring _commHelper, created per call and disposed in
            // the finally block below.
            ConPackUtilities.CommunicationHelper commHelper = 
                new ConPackUtilities.CommunicationHelper(nso);

            try
            {
                try
                {
                    //If the IED is offline in debug mode, the file is picked from disk; otherwise it is read from the IED
                    if ((commHelper.IsDeviceOnline(nso) == false)
                        && (nso.Kernel.DebugModeEnabled == true))
                    {
                        // Tells the user that the file will be picked from disk before the open
                        // dialog appears.
                        MessageBox.Show(resourceManager.GetString("ACTXmlFileFetchMsg"),
                            resourceManager.GetString("ReadGraphicFile"),
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        
                        openFileDialog1.CheckFileExists = true;
                        openFileDialog1.CheckPathExists = true;
                        openFileDialog1.Title = resourceManager.GetString("ReadACTXml");
                        openFileDialog1.Filter = resourceManager.GetString("ACTFileInfo") + " (*.xml)|*.xml";
                        openFileDialog1.ShowHelp = true;

                        // A cancelled dialog falls through to the final return true with the
                        // document still empty.
                        if (openFileDialog1.ShowDialog() == DialogResult.OK)
                        {
                            xmlDocConfig.Load(openFileDialog1.FileName);

                            return true;
                        }
                    }
                    else
                    {
                        try
                        {
                            // Local target path: the directory of the AD file path plus a name
                            // built from the caption, so a caption "Bay1" gives
                            // "ACT_conf_Bay1.xml" in that folder; the downloaded file is loaded
                            // from here.
                            string filePath =
                                Path.Combine(
                                Path.GetDirectoryName(ConPackUtilities.ConPackUtilitiesRIO.GetADFilePath(nso)),
                                "ACT_conf_" + nso.Caption + ".xml");

                            string savedFileName = string.Empty;
                            bool isSuccessful = false;

                            // Transfer credentials come from ConPackUtilitiesRIO constants, not
                            // from the user.
                            string userName = ConPackUtilities.ConPackUtilitiesRIO.FTP_USER_NAME;
                            string password = ConPackUtilities.ConPackUtilitiesRIO.FTP_PASSWORD;
                            //getting file from IED
                            isSuccessful = commHelper.ReadFileFromIED(nso, 
                                                @"C:\RIO_ACTLayout.xml",
                                                filePath,
                                                userName,
                                                password,
                                                true);
                            
                            // The document is loaded only when the transfer reports success;
                            // otherwise it stays empty.
                            if(isSuccessful == true)
                                xmlDocConfig.Load(filePath);
                        }
                        catch(Exception exc)
                        {
                            // Download or load failures are logged at Debug level and do not
                            // change the return value.
                            PCMToolMessage messageErr =
                            new PCMToolMessage("Saving the ACT specific Graphical File failed!!! " + exc.Message,
                            Category.Debug);
                        }
                    }
                }
                catch (Exception exc)
                {
                    PCMToolMessage messageErr = 
                        new PCMToolMessage("Error occured when reading ACT specific Graphical File" + exc.Message, 
                        Category.Debug);
                }
            }
            finally
            {
                commHelper.Dispose();
            }

			// Every completing path returns true, including cancel and failed download; callers
			// have to check whether xmlDocConfig has content.
			return true;
        }

        /// <summary>
        /// Write Xml Graphical File
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="xmlDocConfig"></param>
        /// <returns></returns>
        public bool WriteGraphicalData(IPCMNavigatorStructureObject nso, XmlDocument xmlDocConfig)
        {
            // The dialog is never shown; only its FileName goes into the error text below.
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            ConPackUtilities.CommunicationHelper commHelper = 
                new ConPackUtilities.CommunicationHelper(nso);

            try
            {
                // A null or empty document is rejected before any disk or device access.
                if (xmlDocConfig == null || string.IsNullOrEmpty(xmlDocConfig.InnerXml))
                {
                    PCMToolMessage message =
                    new PCMToolMessage("Error in the passed Graphical file" + saveFileDialog.FileName,
                    Category.Error);
                    return false;
                }

                // In local-disk mode the layout is saved as RIO_ACTLayout.xml in the AD file
                // directory and true is returned without contacting the device, even when that
                // directory does not exist and nothing was written.
                if (ConPackUtilitiesRIO.AllowConfigurationWriteToLocalDisk(nso))
                {
                    string workingDirectoryPath = ConPackUtilitiesRIO.GetADFileDirectory(nso);

                    if (Directory.Exists(workingDirectoryPath))
                    {
                        string filePath = System.IO.Path.Combine(workingDirectoryPath,
                            "RIO_ACTLayout.xml");

                        //Save file to given path
                        xmlDocConfig.Save(filePath);
                    }
                    return true;
                }

                //If the IED is offline, then throw odd message and return
                if (commHelper.IsDeviceOnline(nso) == false)
                {
                    // The device has to be online for the upload path; otherwise the method stops
                    // with false.
                    PCMToolMessage message =
                    new PCMToolMessage("IED is offline",
                    Category.Error);
                    return false;
                }

                try
                {
                    // Same local path scheme as ReadGraphicalData, used here as a temporary file
                    // because WriteFileToIED transfers from a local path.
                    string filePath =
                        Path.Combine(
                        Path.GetDirectoryName(ConPackUtilities.ConPackUtilitiesRIO.GetADFilePath(nso)),
                        "ACT_conf_" + nso.Caption + ".xml");

                    xmlDocConfig.Save(filePath);

                    PCMToolMessage message =
                    new PCMToolMessage("Saved ACT specific Graphical File in " + filePath,
                    Category.Error);

                    string savedFileName = string.Empty;
                    // isSuccessful starts false, so the connection is always attempted;
                    // savedFileName is passed for both ref arguments, so both outputs land in one
                    // variable, which is not read afterwards.
                    bool isSuccessful = false;

                    //Opening the connection with IED in order to save ACT Graphical file
                    if (isSuccessful == false)
                        isSuccessful =
                            commHelper.OpenFTPConnection(
                                nso,
                                ref savedFileName, //returns user name if saved else empty
                                ref savedFileName, //returns password if saved else empty
                                ConPackUtilities.ConPackUtilitiesRIO.ConnPackDispatcher.FunctionLogicEngineering,
                                true);

                    if (isSuccessful == true)
                    {
                        string userName = ConPackUtilities.ConPackUtilitiesRIO.FTP_USER_NAME;
                        string password = ConPackUtilities.ConPackUtilitiesRIO.FTP_PASSWORD;

                        // The upload runs only after the connection opened, sending the temporary
                        // file to the device as RIO_ACTLayout.xml with the constant credentials.
                        isSuccessful = commHelper.WriteFileToIED(
                                                nso, 
                                                "RIO_ACTLayout.xml",
                                                filePath, //save file path
                                                userName,
                                                password,
                                                true);
                    }

                    // The temporary file is removed whether or not the upload succeeded, and the
                    // upload result becomes the return value.
                    System.IO.File.Delete(filePath);
                    return isSuccessful;
                }
                catch (Exception exc)
                {
                    PCMToolMessage messageErr =
                        new
                        PCMToolMessage("Saving the ACT specific Graphical File failed!!! " + exc.Message,
                        Category.Error);
                }
                finally
                {
                    // Runs on every exit from the inner try: the transfer connection is closed and
                    // the helper disposed.
                    if (commHelper != null)
                        commHelper.FTPClose();
                    commHelper.Dispose();
                }
            }
            catch (Exception exc)
            {
                PCMToolMessage messageErr =
                    new PCMToolMessage
                    ("Error occured when writing ACT specific Graphical File" + exc.Message,
                    Category.Error);
            }
            // Reached when either catch handled an exception.
            return false;
        }

        #endregion

        #region Online Monitoring

        /// <summary>
        /// Prepare the IED for Reading signal values using 
        /// IEC61850 Protocol
        /// </summary>
		private void PrepareForMonitoring()
		{
			List<PCMParameterDescription> setParameters = new List<PCMParameterDescription>();
			// This helper becomes the dispatcher's session and lock object, shared with
			// ReadSignalValues and CleanUpAfterMonitoring, until cleanup ends the session and
			// nulls the field.
			_commHelper = new CommunicationHelper(_nso);

			try
            {
				lock (_commHelper)
				{
					// Opens the session on _nso that every later monitoring read goes through.
					_commHelper.BeginSession(_nso);

                    setParameters.Add(
                        new PCMParameterDescription(debugParam, "ONLINE.MONITORING=1"));
                    // Set only after BeginSession succeeds; if it throws, the flag stays false and
                    // the next MonitorSignalValues call tries again.
                    _isMonInitialized = true;
                }
            }
            catch
            {
                PCMToolMessage message = new PCMToolMessage("Error occured while preparing for monitoring",
                    Category.Debug);
                // Rethrown so that MonitorSignalValues logs the error and returns false without
                // starting the timer.
                throw;
            }
        }

        /// <summary>
        /// Helper method to construct the IEC61850 adress for the IED board
        /// </summary>
        /// <param name="monitoredSignal"></param>
        /// <returns></returns>
        private string GetSignalDetails(IACTSignal monitoredSignal, out bool isFloatSignal, out bool isLogicSignal)
        {
            IChannelType chanDesc;
            ISignalType signalDescription;
            IFunctionBlockType fbDescriptor;

            // Result is the key used in _monitoredSignals, or an empty string when the signal is
            // not insertable or no name resolves.
            string sigName = string.Empty;
            isFloatSignal = isLogicSignal = false;

            // The type system is fetched once per monitoring run and reused for every signal.
            if (ts == null)
            {
                IPCMConfigurationDataServer cdsServ =
                    (IPCMConfigurationDataServer)_nso.Kernel.GetServiceTool("ConfigurationDataServer");
                ts = cdsServ.GetCDSTypeSystem(_nso);
            }

            // Hardware-module channels use the channel type's internal name as their address; they
            // are never flagged logic or float, so they go into the batch read.
            if (monitoredSignal.ParentBlock.IsHWModule)
            {
                chanDesc = ts.LookupChannelTypeDescriptor(monitoredSignal.TypeID);
                signalDescription = ts.LookupSignalTypeDescriptor(monitoredSignal.TypeID);
                // The signal's Visibility flags have to include InsertableSignal; otherwise it is
                // skipped.
                if (signalDescription != null && ((signalDescription.Visibility & SignalTypeVisibility.InsertableSignal) != SignalTypeVisibility.InsertableSignal))
                    return string.Empty;
                // With no channel descriptor the name stays empty and the signal is not monitored.
                if (chanDesc != null)
                    sigName = chanDesc.InternalTypeName;
            }
            else
            {
                fbDescriptor = ts.LookupFBTypeDescriptor(monitoredSignal.ParentBlock.TypeID);
                signalDescription = ts.LookupSignalTypeDescriptor(monitoredSignal.TypeID);
                if (signalDescription != null)
				{
					if ((signalDescription.Visibility & SignalTypeVisibility.InsertableSignal) != SignalTypeVisibility.InsertableSignal)
						return string.Empty;

					// An internal name that already contains a dot is taken as the full address;
					// it is read as a logic signal unless the FunctionalSetting flag is set, in
					// which case it goes into the batch read.
					if(signalDescription.InternalTypeName.Contains("."))
					{
						sigName = signalDescription.InternalTypeName;

						if(((signalDescription.Visibility & SignalTypeVisibility.FunctionalSetting) != SignalTypeVisibility.FunctionalSetting))
						{
							isLogicSignal = true;
						}
					}
					else
					{
						// Otherwise the address is composed as block internal name, instance
						// number in invariant culture, then ".I" for Out signals or ".O" for the
						// rest, then the signal name; block "ABC", instance 2 and output "Op" give
						// "ABC.2.IOp".
						if (signalDescription.Direction == Direction.Out)
						{
							sigName = fbDescriptor.InternalTypeName + "." +
                                 monitoredSignal.ParentBlock.InstanceNumber.ToString(CultureInfo.InvariantCulture)
                                 + ".I" + signalDescription.InternalTypeName;
						}
						else
						{
							sigName = fbDescriptor.InternalTypeName +
								   "." + monitoredSignal.ParentBlock.InstanceNumber.ToString(CultureInfo.InvariantCulture)
								+ ".O" + signalDescription.InternalTypeName;
						}

						//To convert RF600 LS_ENUM_FLOAT32 32 bit float to Signed Int when reading values from IED
						//Use case: Operation Counter
						string typeName = signalDescription.TypeData.DataTypeEnums.GetTextValue(signalDescription.DataType);
						// Type texts "FLOAT32" or starting "FLOAT32-" mark a float signal; the
						// comparison is ordinal and case-sensitive.
						if (typeName.Equals("FLOAT32") || typeName.StartsWith("FLOAT32-"))
						{
							isFloatSignal = true;
						}
						// Every composed address is read as a logic signal.
						isLogicSignal = true;
					}
				}
            }
            return sigName;
        }

        /// <summary>
        /// Retrive live values from the board.
        /// </summary>
        /// <param name="sender">Timer object</param>
        /// <param name="e">The elapsed event args</param>
        private void GetMonitoredValuesFromIED(Object sender, ElapsedEventArgs e)
        {
            bool valueSet;
            SignalValuesChangedEventArgs eventargs;
            ArrayList activeSignalList = new ArrayList();

            // Any exception, including one thrown by an event handler, stops the timer; the
            // session stays open unless ReadSignalValues already cleaned up.
            try
            {
                if (_monitoredSignals != null)
                {
                    valueSet = ReadSignalValues(ref activeSignalList);

                    //Make sure anybody is listening
                    if (SignalValueChangeEvent != null && valueSet)
                    {
                        // Raised only when the read succeeded and a handler is attached; the
                        // arguments carry every monitored signal, changed or not.
                        eventargs = new SignalValuesChangedEventArgs(activeSignalList);
                        // Handlers run on the timer's thread-pool thread, so UI handlers have to
                        // marshal to their own thread.
                        SignalValueChangeEvent(this, eventargs);
                    }
                }
            }
            catch
            {
                //stop the monitoring activity...
                _monitoringTimer.Stop();
            }
        }

        /// <summary>
        /// Reads the values of signals
        /// </summary>
        /// <returns></returns>
        private bool ReadSignalValues(ref ArrayList monitoredSignals)
        {
            List<PCMParameterDescription> result = new List<PCMParameterDescription>();
            List<string> otherPArams = new List<string>();
            List<string> logicSignals = new List<string>();
            List<PCMParameterDescription> getParams = new List<PCMParameterDescription>();
            Dictionary<string, object> resultLogic = new Dictionary<string, object>();

            string functionalConstraint = string.Empty;

            try
            {
                //Arrange the data for reading the values in an optimized manner
                foreach (string key in _monitoredSignals.Keys)
                {
                    // Splits the current keys: logic addresses go to per-signal requests, all
                    // others to one batch read.
                    if (!_logicSignals.Contains(key))
                        otherPArams.Add(key);
                    else
                        logicSignals.Add(key);
                }

                //Read values for other params
                lock (_commHelper)
                {
                    // These reads run under the _commHelper lock that CleanUpAfterMonitoring also
                    // takes, so the session cannot end mid-read; if _commHelper is already null,
                    // lock throws and the outer catch reports failure.
                    if (otherPArams.Count > 0)
                        result.AddRange(this._commHelper.ReadParameter(this._nso, otherPArams, 5));

                    if(logicSignals.Count > 0)
                    {
                        //Reseting object
                        getParams.Clear();
                        getParams.Add(new IEC61850ParameterDescription(debugParam, functionalConstraint));

                        otherPArams.Clear();
                        otherPArams.Add(debugParam);

                        //reading each logic signal value
                        foreach (string logSig in logicSignals)
                        {
                            // Each logic address gets a fresh single-element request whose value
                            // is that address, with an empty functional constraint.
                            getParams.Clear();
                            getParams.Add(new IEC61850ParameterDescription(debugParam, functionalConstraint));
                            getParams[0].Value = logSig;
                            PCMParameterDescription[] valuesArr = null;

                            if (valuesArr != null)
                                resultLogic.Add(logSig, valuesArr[0].Value);
                            getParams.Clear();
                        }
                    }
                }

                //Set the value in the signal .
                foreach (PCMParameterDescription parameterDescription in result)
                {
                    // Results whose name is not a monitored key are ignored; a matched value is
                    // written to every signal sharing that address, with number parsing enabled.
                    if (this._monitoredSignals.ContainsKey(parameterDescription.Name))
                    {
                        List<IACTSignal> monitoredSignalCollection = this._monitoredSignals[parameterDescription.Name];
                        foreach (IACTSignal monitoredSignal in monitoredSignalCollection)
                        {
                            SetSignalValue(monitoredSignal, parameterDescription.Value.ToString(), false);
                        }
                    }
                }

                string sigVal;
                //set logic and float signal values
                foreach (string logSigName in resultLogic.Keys)
                {
                    if (this._monitoredSignals.ContainsKey(logSigName))
                    {
                        List<IACTSignal> monitoredSignalCollection = this._monitoredSignals[logSigName];
                        foreach (IACTSignal monitoredSignal in monitoredSignalCollection)
                        {
                            try
                            {
                                sigVal = resultLogic[logSigName].ToString();
                                // Logic values are expected as "name=value" text and the part
                                // after the first '=' is used, so "x=1" gives "1"; text without
                                // '=' gives null, which SetSignalValue ignores.
                                sigVal = sigVal.Contains('='.ToString(CultureInfo.InvariantCulture)) ? sigVal.Split('=')[1] : null;
                                // Float addresses pass true, so only a true/false text changes
                                // their value.
                                SetSignalValue(monitoredSignal, sigVal, this._floatLogicSignals.Contains(logSigName));
                            }
                            catch (Exception exc)
                            {
                                // A failure on one signal is logged and skipped so the remaining
                                // signals still update.
                                PCMToolMessage message = new PCMToolMessage(exc.Message, Category.Error); //need logsignalValue
                                PCMToolMessage logsiglname = new PCMToolMessage(logSigName, Category.Error); //need logsignalname
                            }
                        }
                    }
                }

                // Fills the caller's list with every monitored signal; a signal passed twice to
                // MonitorSignalValues appears twice.
                foreach (List<IACTSignal> signalList in _monitoredSignals.Values)
                {
                    foreach (IACTSignal singleSignal in signalList)
                    {
                        monitoredSignals.Add(singleSignal);
                    }
                }
            }
            catch (Exception exc)
            {
                PCMToolMessage message = new PCMToolMessage(
                    resourceManager.GetString("SignalValueReadError"),
                    Category.Error);
                PCMToolMessage message2 = new PCMToolMessage(exc.ToString(), Category.Debug);
                // A failed read stops the timer and ends the session; monitoring stays off until
                // MonitorSignalValues runs again and reopens it, since _isMonInitialized is then
                // false.
                _monitoringTimer.Stop();
                CleanUpAfterMonitoring();
                return false;
            }           
            return true;
        }

        /// <summary>
        /// Sets the string value read from the IED and sets to the signal
        /// </summary>
        /// <param name="actSignal">Signal whose value has to be set</param>
        /// <param name="signalVal">initial string value</param>
        private void SetSignalValue(IACTSignal actSignal, string signalVal, bool isLogicFloatSig)
        {
            // Null or empty text leaves the signal value unchanged.
            if (string.IsNullOrEmpty(signalVal))
                return;

            try
            {
                int intValue;
                float floatValue;

                // A case-insensitive "true" or "false" becomes 1 or 0, for float signals as well.
                if (bool.FalseString.Equals(signalVal, StringComparison.InvariantCultureIgnoreCase))
                {
                    actSignal.SignalValue = 0;
                }
                else if (bool.TrueString.Equals(signalVal, StringComparison.InvariantCultureIgnoreCase))
                {
                    actSignal.SignalValue = 1;
                }

                // For other signals the text is tried as an integer, then as a float, both with
                // the current culture: "12" gives int 12, and "12.5" gives 12.5 where the decimal
                // separator is a dot; "True" parses as neither, so it stays 1.
                if (!isLogicFloatSig)
                {
                    if (int.TryParse(signalVal, out intValue))
                    {
                        actSignal.SignalValue = intValue;
                    }
                    else if (float.TryParse(signalVal, out floatValue))
                    {
                        actSignal.SignalValue = floatValue;
                    }
                }
            }
            catch
            {
                PCMToolMessage message = new PCMToolMessage(
                    "Error occured while setting signal value for signal - " + actSignal.Name,
                    Category.Debug);
                // Rethrown to the per-signal catch in ReadSignalValues, which logs it and moves
                // on.
                throw;
            }
        }

        /// <summary>
        /// Release all the settings back to the IED, that are 
        /// set for monitoring
        /// </summary>
        private void CleanUpAfterMonitoring()
        {
            try
            {
                // A local copy keeps the lock and the comparison below on one object even if the
                // field changes meanwhile.
                ConPackUtilities.CommunicationHelper commHelper = this._commHelper;
                if (commHelper != null)
                {
                    // The event is never signalled, so the wait below is a fixed one-second delay
                    // on the calling thread.
                    ManualResetEvent reset_event = new ManualResetEvent(false);

                    //If RIO ACT dispatcher is allowed to send many iec61850 requests at the same time,
                    //it will cause the RIO to reboot when we're stopping monitoring. The wait here 
                    //gives the RIO time to finish its current requests before new sessions are closed.
                    reset_event.WaitOne(1000, false);

                    lock (commHelper)
                    {
                        // Only a caller that still finds this helper in the field ends the
                        // session, so a timer-thread cleanup and StopMonitoring together end it
                        // once.
                        if (this._commHelper == commHelper)
                        {
                            PCMToolMessage message = new PCMToolMessage("Releasing Settings", Category.Debug);
                            commHelper.EndSession();
                            this._commHelper = null;
                        }
                    }
                }
            }
            finally
            {
                // Runs even if EndSession throws, so the next MonitorSignalValues call opens a new
                // session; the exception still reaches the caller.
                _commHelper = null;
                _isMonInitialized = false;
            }
        }
        #endregion

    }
}
