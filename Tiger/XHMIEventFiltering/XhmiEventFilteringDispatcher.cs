namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.XHMIEventFiltering
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Xml;
    using System.Xml.Linq;

    using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
    using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
    using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.XHMIEventFiltering.Utils;
    using DRAVEVIO.PCM.PCMInterfaces;
    using DRAVEVIO.PCM.PCMInterfaces.Communication;
    using DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering;
    using DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering.InstanceData;
    using DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering.TypeData;
    using DRAVEVIO.PCM.Utility.Exceptions;
    using DRAVEVIO.PCM.Utility.Logging;

    //It is class that does the WRITE, READ, COMMIT operation for XHMI Tool
    public class XhmiEventFilteringDispatcher : IXhmiEventFilteringDispatcher, IDisposable
    {
        #region Fields

        /// <summary>
        /// Represent the XHMI event configuration file location at remote device (IED) under the /config directory. within the device
        /// </summary>
        private const string RemoteConfigPath = @"C:\config\hmi.xml";

        /// <summary>
        /// Represent step count to be performed for a particular operation
        /// </summary>
        private int _totalStepsInOperation;

        /// <summary>
        /// Holds current progress
        /// </summary>
        private int _currentStep;

        /// <summary>
        /// Last operation performed by the dispatcher (read or write)
        /// </summary>
        private Operation _operation = Operation.None;

        /// <summary>
        /// Configuration file (xml type) path on the PC
        /// </summary>
        private string _configPath;

        /// <summary>
        /// Communication helper to perform various operations with IED (device)
        /// </summary>
        private readonly CommunicationHelper _communication;

        /// <summary>
        /// FTP user name for IED
        /// </summary>
        private string userName;

        /// <summary>
        /// FTP password for IED
        /// </summary>
        private string password;

        /// <summary>
        /// Data to monitor whether memory has been already disposed of
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Object to populate the progress of the tool for user to understand the actions. 
        /// (Used in GUI only - since it's an async operation)
        /// </summary>
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        #endregion Fields

        #region Constructor
        
        ///<summary>
        ///This is a Constructor which initializes XhmiEventFilteringDispatcher Class
        //</summary>
        //<param name="nso">It's a IED(Device) in COM600 PCM600 which take for the XHMI Changes</param>
        /// <returns>Instance of XhmiEventFilteringDispatcher</returns>
        public XhmiEventFilteringDispatcher(IPCMNavigatorStructureObject nso)
        {
            // This helper is owned by the dispatcher and disposed in Dispose.
            _communication = new CommunicationHelper(nso);
        }

        #endregion Constructor

        #region Helpers

        /// <summary>
        /// Returns the disctionary where key is - internal name of the HMI events 
        /// and the value is - visibility of the event
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, EventVisibility> CreateEventMappings()
        {
            var doc = XElement.Load(_configPath);
                       

            // A mappings element with no component attribute casts to null and is not matched.
            var mapElements = doc.Descendants("mappings").Where(e => (string) e.Attribute("component") == "HMI").Descendants("map");

            var eventMappings = new Dictionary<string, EventVisibility>();

            foreach (var item in mapElements)
            {
                // IsEmpty is true only for a self-closing map element. A map written with an empty
                // start and end tag goes to the else branch with an empty Value.
                if (item.IsEmpty)
                {
                    new PCMToolMessage("The event configuration file is faulty: the map element is empty.", Category.FatalError);
                }
                else
                {
                    var mapValue = item.Value; // which is SXModTrelSta
                    var itemName = item.Attribute("name");//which is 40120032
                    if (itemName == null)
                    {
                        new PCMToolMessage("The event configuration file is faulty: the name attribute doesn't exist.", Category.FatalError);
                    }
                    else
                    {
                        // Only the text before the first comma holds the visibility. An empty map
                        // value gives an empty string here, not null.
                        var mapVal = mapValue.Split(',').FirstOrDefault();
                        if (mapVal == null)
                        {
                            new PCMToolMessage("The event configuration file is faulty: no mappings available.", Category.FatalError);
                        }
                        else if (eventMappings.ContainsKey(itemName.Value))
                        {
                            new PCMToolMessage(string.Format("The event configuration file is faulty: dublicate item {0}.", itemName.Value), Category.FatalError);
                        }
                        else
                        {
                            var visiblity = Utilities.GetVisibility(mapVal);
                            eventMappings.Add(itemName.Value, visiblity);
                        }
                    }
                }
            }

            return eventMappings;
        }

        ///<summary>
        ///Downloading a copy of event filtering configuration file (hmi.xml) from IED
        //</summary>
        //<param name="nso">It's a IED(Device) in COM600 PCM600 which take for the XHMI Changes</param>
        /// <returns>String which returns the Path of Downloaded configuration file</returns>
        private string DownloadConfigrationFromIed(IPCMNavigatorStructureObject nso)
        {
            // The download goes to the same per-device temp path that WriteConfigToTemp uses.
            var configPath = GetTempFilePath(nso);

            using (var ftpClient = new FtpClient(nso))
            {
                ftpClient.DownloadFile(configPath, RemoteConfigPath);
            }

            return configPath;
        }

        ///<summary>
        ///Increments the current step count with respect to operation
        //</summary>
        //<param name="totalSteps">Total Steps in operation</param>
        //<param name="currentStep">Current Step in operation</param>
        /// <returns>Current Step after increment, if any</returns>
        private int ReportProgress(int totalSteps, int currentStep, OperationInvoker invoker)
        {
            // currentStep is passed by value, so callers must store the returned value to move
            // forward.
            currentStep++;// increment the steps after performing subtask (ex. reading default file)

            //calculate the percentage for the progress reporting
            var percenatge = CalculatePercentage(currentStep, totalSteps);
            OnProgressChanged(percenatge, null);
            if (invoker == OperationInvoker.GuiClick)
            {
                // The pause happens only for GUI calls, so each step stays visible. Scripts and
                // other invokers are not slowed down.
                Thread.Sleep(50); //it gives actually the progress as mentioned 1 task (ex. DownloadDefaultsXml - 1/20)
            }
            return currentStep;
        }

        ///<summary>
        ///Calculating the perctage - while reporting the progress
        //</summary>
        //<param name="currentStep">currentStep</param>
        //<param name="totalSteps">totalSteps</param>
        /// <returns>Returns the percentage</returns>
        private int CalculatePercentage(int currentStep, int totalSteps)
        {
            // The cast to double avoids integer division, and the final cast truncates. For
            // example, 3 of 7 gives 42.857, which becomes 42. The callers shown always pass
            // totalSteps of at least 1.
            var percentage = (((double)currentStep) / totalSteps) * 100;

            //convert to int and return
            return (int)percentage;
        }

        ///<summary>
        ///Uploads the configuration file to IED using Prerequisite nso (navigator structure object)
        //</summary>
        //<param name="configPath">Path of configuration file</param>
        //<param name="nso">Object of IED</param>
        private void UploadConfigToIed(string configPath, IPCMNavigatorStructureObject nso)
        {
            using (var ftpClient = new FtpClient(nso))
            {
                // upload file
                ftpClient.UploadFile(configPath, RemoteConfigPath);
                // These session credentials are kept for ReadParametersToRetain. Until an upload
                // has run, both fields are still null.
                userName = ftpClient.FTPSessionUserName;
                password = ftpClient.FTPSessionPassword;
            }
        }

        ///<summary>
        ///Delete temporary configuration file - used in IED FTP purpose
        //</summary>
        private void DeleteTemporaryConfigFile()
        {
            // Nothing to delete if no Read or Write has set a path.
            if (string.IsNullOrEmpty(_configPath))
            {
                return;
            }

            if (File.Exists(_configPath))
            {
                File.Delete(_configPath);
            }
        }

        /// <summary>
        /// Writes the hmi.xml event filtering configuration file to temp location 
        /// </summary>
        /// <param name="hmiEventDoc">HMI event filter document</param>
        /// <param name="nso">The pcm nso object</param>
        /// <returns>Path of configuration file</returns>
        private string WriteConfigToTemp(XElement hmiEventDoc,IPCMNavigatorStructureObject nso)
        {
            var path = GetTempFilePath(nso);
            hmiEventDoc.Save(path);
            return path;
        }

        ///<summary>
        ///Creates path of temp folder for temporary config file to updated in to HMI
        //</summary>
        //<param name="nso">IED Object</param>
        /// <returns>String in which configuration file is saved in PC</returns>
        private static string GetTempFilePath(IPCMNavigatorStructureObject nso)
        {
            // The file lives in the folder named by the "temp" environment variable. If that
            // variable is not set, the method throws.
            var path = Environment.GetEnvironmentVariable("temp");
            if (path == null)
            {
                throw new Exception("Could not find temp path!");
            }

            // The name is "xHmiConfig-" followed by the device GUID and ".xml". Read and write for
            // the same device share one file and overwrite it.
            var file = new StringBuilder("xHmiConfig-").Append(nso.GuidValue).Append(".xml");

            var tempPath = Path.Combine(path, file.ToString());

            return tempPath;
        }

        ///<summary>
        ///Updates visibility to the configuration file - based on the changes
        //</summary>
        //<param name="signalElement">XElement which consists all the Event in the Tool</param>
        //<param name="signal">Event object which is currently available in Tool</param>
        private void UpdateVisibility(XElement signalElement, IEvent signal)
        {
            // A self-closing element has no value to rewrite, so it is left unchanged.
            if (signalElement.IsEmpty)
            {
                new PCMToolMessage(string.Format("Failed to update signal visibility to the file. The signal was {0}", signal.SignalType.Name), Category.FatalError);
                return;
            }
            //1. Extract Values of matched signal's element
            var signalElementStringValue = signalElement.Value;

            //2. Split them based on comma (since value will be in custom format "SXSWI,41,Physical_context,,,")
            var signalValues = signalElementStringValue.Split(',');

            var stringBuilder = new StringBuilder();
            //3. Update visibility - [Only first value in HMI among the event values -  SXSWI] 
            for (var i = 0; i < signalValues.Length; i++)
            {
                if (i == 0) // for updating the first value (ex. SXSWI) - only first element
                {
                    var visibility = Utilities.GetVisibilityMapping(signal.Visibility);
                    stringBuilder.Append(visibility);
                }
                else
                {
                    stringBuilder.Append(signalValues[i]);
                }

                // A comma goes between fields but not after the last one, so the rebuilt value has
                // the same number of commas as the original.
                if (i < signalValues.Length - 1)
                {
                    stringBuilder.Append(',');
                }
            }

            //4. update values
            signalElement.SetValue(stringBuilder);
        }

        ///<summary>
        ///Reading parameters from PCM configured IED
        ///And convert the text values to its real values
        //</summary>
        //<param name="nso">Object of IED</param>
        //<param name="parametersToReWrite">List of parameters</param>
        //<param name="parameterValuesToReWrite">List of PCMParameterDescriptions of all the parameters for calculating the text values to actual values</param>
        private void ReadParametersToRetain(IPCMNavigatorStructureObject nso, out List<string> parametersToReWrite ,out List<PCMParameterDescription> parameterValuesToReWrite)
        {
            // The out lists are created first, so callers always get non-null lists. If the SCL
            // file does not load, both lists stay empty.
            parameterValuesToReWrite = new List<PCMParameterDescription>();
            parametersToReWrite = new List<string>();

            XmlDocument _sclFile = new XmlDocument();

            CommunicationHelper _communication = new CommunicationHelper(nso);

            //Method to fetch the AD File and save in the local path
            string _folderSavePath = ConPackUtilities.GetADFilePath(nso);


            string _sclFilePath = Path.Combine(Path.GetDirectoryName(_folderSavePath), "tempRE_615.xml");


            // The old copy is removed first so that a file from an earlier run is not loaded in
            // place of this read.
            if (File.Exists(_sclFilePath))
            {
                File.Delete(_sclFilePath);
            }
            bool _returnValue = _communication.ReadFileFromIED(nso, _sclFilePath, userName, password,false); // send false to avoid GUI FTP thread locking issue from AOP RF615 abstract GUI map tab because other GUI in PCM600 session treats (calls) it as weakly owned one
            if (!_returnValue)
            {
                throw new Exception("Reading the parameter file from the IED failed.");
            }

            if (ConPackUtilities.LoadSclFile(nso, _sclFilePath, out _sclFile))
            {
                ConPackUtilities.PrepareParametersToRewrite(nso, _sclFile, out parametersToReWrite);

                //calculate the text values to actual values and returns as list parameter
                ConPackUtilities.GetParameterValuesToRewrite(nso, _communication, ref parametersToReWrite, out parameterValuesToReWrite);
            }
        }

        ///<summary>
        ///Writing parameters to PCM configured IED
        //</summary>
        //<param name="nso">Object of IED</param>
        //<param name="parametersToReWrite">List of parameters to be rewritten</param>
        //<param name="parameterValuesToReWrite">List of PCMParameterDescriptions of all the parameters</param>
        private void WriteParametersToRetain(IPCMNavigatorStructureObject nso, List<string> parametersToReWrite, List<PCMParameterDescription> parameterValuesToReWrite)
        {
            CommunicationHelper _communication = new CommunicationHelper(nso);

            if (!ConPackUtilities.RewriteParameterValues(nso, _communication, ref parametersToReWrite, ref parameterValuesToReWrite))
            {
                new PCMToolMessage("Rewriting parameter text values failed.", Category.FatalError);
            }
        }

        #endregion Helpers

        #region Interface Implementation

        #region IXhmiEventFilteringDispatcher

        #region IDisposable

        /// <summary>
        /// Dispose XhmiEventFilteringDispatcher object
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposer
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Dispose may be called more than once. Only the first call disposes _communication.
            if (_disposed)
            {
                return;
            }

            if (disposing && _communication != null)
            {
                _communication.Dispose();
            }

            _disposed = true;
        }

        /// <summary>
        /// If memory already disposed - Throw exception 
        /// </summary>
        protected void ThrowIfDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("XhmiEventFilteringDispatcher");
            }
        }

        #endregion IDisposable

        #region Write Filter Configuration

        /// <summary>
        /// Write Filter Configuration
        /// </summary>
        /// <param name="nso">Navigator structure object</param>
        /// <param name="eventContainers">List of event containers</param>
        /// <param name="token">Cancellation token</param>
        /// <param name="invoker">Invoke method</param>
        public void WriteFilterConfiguration(IPCMNavigatorStructureObject nso, ICollection<IEventContainer> eventContainers, CancellationToken token, OperationInvoker invoker)
        {
            ThrowIfDisposed();
            // _operation is set before any check, so it stays Write even if this method throws.
            _operation = Operation.Write;

            try
            {
                // check if device is online and abort if not
                var isOnline = _communication.IsDeviceOnline(nso, CommunicationHelper.CommunicationProtocol.Ftp);
                // An unknown state (null) does not abort. Only a definite false does.
                if (isOnline.HasValue && isOnline.Value == false)
                {
                    throw new Exception("IED is offline");
                }

                //Assign the total step count based on extended data & signals
                _totalStepsInOperation = eventContainers.Count + 20;
                _currentStep = 0;

                if (!ConPackUtilities.IsCRWOngoing(nso))
                {
                    if (!SclEdition.SclEditionDifferenceCheck(nso, Resources.Edition_Diff_XHMI_Write_Message))
                    {
                        throw new Exception(Resources.Edition_Diff);
                    }
                }

                // A write starts from the project's configuration file, not from the copy
                // downloaded by ReadFilterConfiguration. A write therefore does not depend on an
                // earlier read.
                var fileManager = new ConfigurationFileManager(nso);
                var sclFilePath = fileManager.GetConfigurationFilePath(ConfigurationFile.CONFIGURATION_FILE);

                var xml = XElement.Load(sclFilePath);

                
                // Single throws unless exactly one mappings element has component "HMI".
                // ToDictionary throws on a duplicate name and on a map with no name attribute,
                // since that key would be null. So a write stops on file faults that
                // CreateEventMappings only reports and skips.
                var events = xml.Descendants("mappings").Single(e => (string)e.Attribute("component") == "HMI").Descendants("map").ToDictionary(e => (string)e.Attribute("name"), e => e);

                // update signal values
                foreach (var container in eventContainers)
                {
                    foreach (var signal in container.Signals)
                    {
                        var signalType = signal.SignalType;

                        // A signal with no matching map is skipped, and the remaining signals are
                        // still updated.
                        if (!events.ContainsKey(signalType.InternalTypeName))
                        {
                            new PCMToolMessage(string.Format("Failed to write signal \"{0}\" to the IED.",
                                                                signalType.Name), Category.FatalError);
                            continue;
                        }
                        var signalElement = events[signalType.InternalTypeName];


                        // The dictionary values are the same XElement nodes that sit inside xml,
                        // so this edits xml in place, and the edit is saved by WriteConfigToTemp.
                        UpdateVisibility(signalElement, signal);
                    }

                    //report progress
                    _currentStep = ReportProgress(_totalStepsInOperation, _currentStep, invoker);

                    // Cancellation is checked once per container, after that container's signals
                    // are all updated and reported.
                    token.ThrowIfCancellationRequested();
                }

                // The file is saved only after every container has been applied.
                _configPath = WriteConfigToTemp(xml,nso);

                ReportProgress(_totalStepsInOperation, _currentStep, invoker);
            }
            catch (Exception e )
            {
                // Any failure removes the temp file. If the token was cancelled,
                // OperationCanceledException replaces the original exception. Otherwise "throw;"
                // rethrows the original with its stack.
                DeleteTemporaryConfigFile();
                token.ThrowIfCancellationRequested();

                throw;
            }
        }

        #endregion Write Filter Configuration

        #region Update IED

        /// <summary>
        /// Update IED with New configuration file
        /// </summary>
        /// <param name="nso">Navigator structure object</param>
        /// <param name="token">Cancellation token</param>
        /// <param name="invoker">Invoke method</param>
        public void Commit(IPCMNavigatorStructureObject nso, CancellationToken token, OperationInvoker invoker)
        {
            ThrowIfDisposed();
            try
            {
                // update the IED - if, this was the write operation
                if (_operation == Operation.Write)
                {
                    switch (invoker)
                    {
                        case OperationInvoker.Script:
                        {
                            // Scripts do not update the IED here
                            break;
                        }

                        // The order here is fixed. The upload stores the FTP credentials that
                        // ReadParametersToRetain then uses, and the parameters are read before the
                        // reboot so their values can be written back after it.
                        case OperationInvoker.GuiClick:
                        {
                            // upload the configuration file first
                            UploadConfigToIed(_configPath, nso);
                            //report progress
                            ReportProgress(_totalStepsInOperation, _currentStep + 10, invoker);

                            // For GUI we will need to have the reboot as we need to inform as Changes will be applied to IED only after reboot

                            // read the rw615 parameters from the IED
                            List<string> parametersToReWrite;
                            List<PCMParameterDescription> parameterValuesToReWrite;
                            // This read must come before RebootDevice below, and after
                            // UploadConfigToIed, which fills userName and password.
                            ReadParametersToRetain(nso, out parametersToReWrite, out parameterValuesToReWrite);

                            // reboot the IED
                            _communication.RebootDevice(nso, 60);

                            // write the parameters back to IED from values read in the
                            // beginning.
                            WriteParametersToRetain(nso, parametersToReWrite, parameterValuesToReWrite);

                            //report progress
                            ReportProgress(_totalStepsInOperation, _currentStep + 10, invoker);

                            break;
                        }

                        case OperationInvoker.SccTool:
                        {
                            //This is MCT Functionality. It will just upload the new configuration file to IED without reboot and param rewrite
                            UploadConfigToIed(_configPath, nso);
                            break;
                        }

                        default:
                            // This is reached only after a Write. The temp file is still deleted
                            // by the finally block.
                            throw new ArgumentOutOfRangeException("invoker");
                    }
                }
            }
            finally
            {
                // The temp file is removed after every Commit, whether it succeeds or fails, so
                // each Commit needs a new Write before it.
                DeleteTemporaryConfigFile();
            }
        }

        #endregion Update IED

        #region Read Filter Configuration

        /// <summary>
        /// Reads event filtering configuration from the IED
        /// </summary>
        /// <param name="nso">Navigator structure object</param>
        /// <param name="eventContainers">Event Containers to be displayed on the Event Filtering Tool to display in conformation with the IED</param>
        /// <param name="token">Cancellation token</param>
        /// <param name="invoker">Invoke method</param>
        public void ReadFilterConfiguration(IPCMNavigatorStructureObject nso, ICollection<IEventContainer> eventContainers, CancellationToken token, OperationInvoker invoker)
        {

            try
            {
            // The disposed check is inside the try, so the catch also deletes any leftover temp
            // file before rethrowing.
            ThrowIfDisposed();
            _operation = Operation.Read;

            // Only containers are reported here. With 4 containers the last report is 4/5 = 80%.
            var totalSteps = eventContainers.Count + 1; // +1 for downloading default xml file from IED
            var currentStep = 0;

           
            // compare edition of PCM working copy and IED to determine whether there is mismatch in PCM and IED and stop the read operation
                //Reason: To avoid this issue where the 615 hidden protocols added to AF are overwriten by COM600 engineering

                // FSC_ET_INT_003_3
                // Added an option to ignore the SCL compatiblity check in case of an upgrade of a already commissioned project.

                if (!ConPackUtilities.IsCRWOngoing(nso))
                {
                    if (!SclEdition.SclEditionDifferenceCheck(nso, Resources.Edition_Diff_XHMI_Read_Message, true))
                    {
                        throw new Exception(Resources.Edition_Diff);
                    }
                }

                
                // After a successful read, _configPath stays set until Commit's finally or a later
                // failure deletes the file.
                _configPath = DownloadConfigrationFromIed(nso);


                // Read Event Mapping file. Find Event Descriptors and Update them in the Tool.
                var eventMappings = CreateEventMappings();


                // update signal visibilities
                foreach (var container in eventContainers)
                {
                    foreach (var signal in container.Signals)
                    {

                        // Tool events that are missing from the file keep the Visibility they
                        // already had.
                        if (!eventMappings.ContainsKey(signal.SignalType.InternalTypeName))
                        {
                            new PCMToolMessage(string.Format("Mismatch between the XhmiEventFilteringTool data and IED data. Tool has event \"{0}\" which is not available in IED data.", signal.SignalType.InternalTypeName), Category.FatalError);
                        }
                        else
                        {
                            var visibility = eventMappings[signal.SignalType.InternalTypeName];
                            signal.Visibility = visibility;
                        }
                    }

                    //Report progress
                    currentStep = ReportProgress(totalSteps, currentStep, invoker);

                    token.ThrowIfCancellationRequested();
                }
            }
            catch (Exception e)
            {
                DeleteTemporaryConfigFile(); // delete temp file configured
                token.ThrowIfCancellationRequested();
                throw;
            }
        }

        #endregion Read Filter Configuration

        #endregion IXhmiEventFilteringDispatcher

        #endregion Interface Implementation

        protected void OnProgressChanged(int percentage, object userState)
        {
            // The handler is copied to a local first, so a subscriber that leaves between the null
            // check and the call cannot cause a null call.
            EventHandler<ProgressChangedEventArgs> handler = ProgressChanged;

            if (handler != null)
            {
                handler(this, new ProgressChangedEventArgs(percentage, userState));
            }
        }

        /// <summary>
        /// Operations performed by the dispatcher
        /// </summary>
        private enum Operation
        {
            /// <summary>
            /// None is the starting value, so a Commit before any Read or Write uploads nothing.
            /// </summary>
            None = 0,
            Read = 1,
            Write = 2,
        }
    }
}
