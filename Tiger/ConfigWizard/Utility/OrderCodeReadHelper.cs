/*
 * Connects to a device, makes sure its IED name matches the technical key stored in the PCM
 * object, then reads the order code and checks it against the license rules before storing it.
 * ReadOrderCode starts a background worker and shows a progress bar while the worker runs. The
 * worker first calls SetTechnicalKey, which downloads the device's SCL file, checks the SCL
 * edition and either renames and reboots the device or only records its name. The worker then
 * reads the order code parameters, using names that depend on the SCL edition. It validates and
 * stores the result in the Dso and the OrderCode property. InitializeReader must run first,
 * because progress reporting throws until the step total is set.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Connectivity;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using static DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.SclEdition;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Connectivity.FTP;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Order;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Model;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackGenUtilities.Progress;
using DRAVEVIO.FI.ConfigurationWizardTiger;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.Utility
{
    using ConPackUtilities = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities;
    using Utils = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
    /// <summary>
    /// Raises ReportProgressEvent once per finished step so the ProgressBarController subscribed in
    /// InitializeReader can advance the bar; one instance serves one read, since the step counter
    /// is never reset outside InitializeReader.
    /// </summary>
    internal class OrderCodeReadHelper : IProgressReportingDispatcher
    {
        #region Fields 
        // Progress reporting fields
        private int totalStepsInOperation;
        private int currentStepInOperation;
        /// <summary>
        /// Created in InitializeReader; shown by the caller thread and closed both by the worker
        /// and by ReadOrderCode's finally block.
        /// </summary>
        private ProgressBarController progressBarController;

        private IPCMNavigatorStructureObject nso;
        private const string DefaultIEDNameTiger = "TIGER";
        private const string DefaultIEDNameBAY1 = "BAY1";
        /// <summary>
        /// Written by the worker thread and returned by ReadOrderCode on the caller thread after
        /// the progress bar returns.
        /// </summary>
        bool sharedResult = false;
        /// <summary>
        /// IED type text copied from the Dso in InitializeReader; stays empty when the Dso has no
        /// IEDType property, and is used in dialog captions and to pick which read value gets the
        /// special-length check.
        /// </summary>
        string iedType = string.Empty;
        private const string IEDSeries611 = "611";
        /// <summary>
        /// Set from the downloaded SCL file by CheckForInitialCrwWriteNeeded during
        /// SetTechnicalKey.
        /// </summary>
        bool isFactoryIED = false;
        string orderCodeVersion = "XA";
        /// <summary>
        /// Normal order code length. Characters 16 and 17 are taken as the product code when
        /// parsing, and codes are cut or padded to this length for error messages.
        /// </summary>
        private const int OrderCodeLength = 18;
        /// <summary>
        /// Length of an order code with a two-character suffix; see IsSplOrderCodeLength.
        /// </summary>
        private const int OrderCodeLengthSpl = 20;
        private IPropertyDescriptorBroker descriptorBroker;
        #endregion
        #region Properties
        public string OrderCode
        {
            get;
            set;
        }
        #endregion
        #region Events
        public event EventHandler<ReportProgressEventArgs> ReportProgressEvent;
        /// <summary>
        /// Increments the step before raising, so the first report carries step 1; with the total
        /// of 18 from InitializeReader, the fifth report carries 5 of 18. The handler is copied to
        /// a local so a subscriber removed on another thread between the null check and the call
        /// does not cause a null call.
        /// </summary>
        public void OnReportProgressEvent()
        {
            if (totalStepsInOperation == 0)
            {
                throw new InvalidOperationException("TotalStepsInOperation field must be set before reporting any progress.");
            }
            currentStepInOperation++;
            var handler = ReportProgressEvent;

            if (handler != null)
            {
                handler(this, new ReportProgressEventArgs(currentStepInOperation, totalStepsInOperation));
            }
        }
        #endregion
        /// <summary>
        /// Must be called before ReadOrderCode. It binds the navigator object, resets the step
        /// counter and OrderCode, and subscribes the progress bar to this reporter.
        /// </summary>
        public void InitializeReader(IPCMNavigatorStructureObject nso)
        {
            this.nso = nso;
            if (this.nso.Dso.HasProperty("IEDType"))
            {
                iedType = nso.Dso.GetPropertyValue("IEDType").ToString();

            }
            progressBarController = new ProgressBarController(true, 1);
            // The progress total reuses the order code length constant, so the bar is sized for 18
            // steps.
            totalStepsInOperation = OrderCodeReadHelper.OrderCodeLength;
            currentStepInOperation = 0;
            // The object type is cast directly, so an object type that is not a descriptor broker
            // throws here rather than later in InitOrderCodeVersion.
            descriptorBroker = (IPropertyDescriptorBroker)nso.PCMObjectType;
            this.OrderCode = string.Empty;
            progressBarController.SubscribeReporter(this);
        }
        /// <summary>
        /// Runs the whole read on a background thread while this thread shows the progress bar, and
        /// returns what the worker left in sharedResult; exceptions raised while starting the
        /// worker are only logged, and the result then stays false.
        /// </summary>
        public bool ReadOrderCode()
        {
            sharedResult = false;
            try
            {
                Thread workerThread = new Thread(ReadOrdercodeWorker);
                // The user management service supplies the culture for the worker. If the service
                // is missing, the cast yields null and the culture assignment throws into the
                // catch below.
                IPCMUserManagement ums = nso.Kernel.GetServiceTool("UMS") as IPCMUserManagement;
                workerThread.Name = "Configuration Wizard Worker";
                // A background thread does not keep the process alive if the application exits
                // while a device read is still pending.
                workerThread.IsBackground = true;
                // The worker shows dialogs and formats texts, so it is given the user's UI culture
                // rather than the default one.
                workerThread.CurrentUICulture = ums.GetCurrentCulture();
                workerThread.Start();
                // Started only after the worker is running, so the worker's steps can report
                // progress into the shown bar.
                this.progressBarController.ShowProgressBar();
            }
            catch (Exception ex)
            {
                Utils.Log.Debug(nso, "Could not read order code in worker thread" + ex.StackTrace);
            }
            finally
            {
                this.progressBarController.CloseProgressBar();
            }
            return sharedResult;
        }

        /// <summary>
        /// Worker body. It sets the technical key, reads the order code, normalizes which read
        /// value is the order code, and stores it. Any exception is swallowed, and the progress bar
        /// is closed on every exit path.
        /// </summary>
        private void ReadOrdercodeWorker()
        {
            sharedResult = false;
            try
            {
                // Once this is true, later early returns do not reset sharedResult, so the caller
                // sees true whenever the technical key step succeeded, even if the order code step
                // stops afterwards.
                sharedResult = SetTechnicalKey();
                if (!sharedResult)
                {
                    return;
                }
                OnReportProgressEvent();
                string readOrderCode = string.Empty;
                string readProductTypeCode = string.Empty;
                string readIEDVersion = string.Empty;
                string readProductVersion = string.Empty;

                if (!ReadOrderCode(out readOrderCode, out readProductTypeCode, out readIEDVersion, out readProductVersion))
                {
                    return;
                }
                // Clears both AD file paths before the order code is checked, whatever the outcome
                // of the check.
                ConPackUtilities.SetADFilePath(this.nso, string.Empty);
                ConPackUtilities.SetADModulesFilePath(this.nso, string.Empty);
                // The device may report the licensed code in the product type parameter instead;
                // when that value validates, the two values are swapped so readOrderCode always
                // holds the valid code from here on.
                if (IsValidOrderNumber(this.nso, readProductTypeCode))
                {

                    string tempProductTypeCode = readOrderCode;
                    readOrderCode = readProductTypeCode;
                    readProductTypeCode = tempProductTypeCode;
                }
                else if (IsValidOrderNumber(this.nso, readOrderCode))
                {

                }
                else
                {
                    // Chooses which value to quote in the log: the order code if it reached 18
                    // characters, otherwise the product type code.
                    string errosOrderCode = readOrderCode.Length >= OrderCodeLength ? readOrderCode : readProductTypeCode;
                    Utils.Log.Error(nso, Dyn_WizardUITexts.scanInvalidOrderCode, errosOrderCode, this.iedType);
                    // The code shown in the dialog is forced to exactly 18 characters. A
                    // 20-character value is cut to its first 18, and "ABC" is padded with 15
                    // spaces.
                    if (readOrderCode.Length >= OrderCodeLength)
                    {
                        readOrderCode = readOrderCode.Substring(0, OrderCodeLength);
                    }
                    readOrderCode = readOrderCode.PadRight(OrderCodeLength, ' ');
                    // A rejected code also clears any order code already stored in the Dso.
                    if (this.nso.Dso.HasProperty("OrderCode"))
                        this.nso.Dso.SetPropertyValue("OrderCode", string.Empty);
                    MessageBox.Show(string.Format(Dyn_WizardUITexts.scanInvalidOrderCode, readOrderCode, this.iedType), string.Format(Dyn_WizardUITexts.readingOrderCodeCaption, this.iedType), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                OnReportProgressEvent();
                // The validated code is written to the Dso first and then exposed through the
                // OrderCode property.
                if (this.nso.Dso.HasProperty("OrderCode"))
                    this.nso.Dso.SetPropertyValue("OrderCode", readOrderCode);
                OnReportProgressEvent();
                OrderCode = readOrderCode;
            }

            catch { }
            finally
            {
                this.progressBarController.CloseProgressBar();
            }
        }
        /// <summary>
        /// Downloads the device's SCL file to a temporary file and uses it to check the SCL edition
        /// and read the IED name. It then either renames the device to the technical key, which
        /// includes a reboot, or records the read name in the PCM. Both branches advance progress
        /// by five steps so the bar stays in step.
        /// </summary>
        private bool SetTechnicalKey()
        {
            string filePath = string.Empty;
            // GetTempFileName creates an empty file right away, so the failure path below deletes
            // it if it exists.
            string serversFilePath = Path.GetTempFileName();
            bool result = false;
            bool IsOldConfFile = false;
            using (ICommunicationDispatcher communicationDispatcher = nso.GetCommunicationDispatcher())
            {
                try
                {
                    // Subscribed for the duration of the download and removed on both the failure
                    // path and the normal cleanup below.
                    communicationDispatcher.FileTransferClient.FileReadProgressChanged += commHelper_OnUpdateEvent;
                    OnReportProgressEvent();
                    // Success is judged only by the absence of an exception in the returned
                    // result; IsOldConfFile records which kind of configuration file the device
                    // supplied and later selects the write-back overload.
                    result = communicationDispatcher.ReadFileFromIED(this.nso, serversFilePath, out IsOldConfFile).Exception == null;
                    OnReportProgressEvent();
                }
                catch (Exception ex)
                {
                    Utils.Log.Debug(nso, "FTP read failed. " + ex.Message);
                    result = false;
                }
                // On a failed download the method logs the failure and an instruction to establish
                // communication, then stops before any file parsing.
                if (!result)
                {
                    communicationDispatcher.FileTransferClient.FileReadProgressChanged -= commHelper_OnUpdateEvent;
                    if (File.Exists(serversFilePath))
                        File.Delete(serversFilePath);
                    DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Log.Error(this.nso, Dyn_WizardUITexts.setIEDNameFailure);
                    DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Log.Information(this.nso, Dyn_WizardUITexts.establishCommunication);
                    return false;
                }


                // Computed from the downloaded file before it is deleted at the end of this
                // method.
                isFactoryIED = ConPackUtilities.CheckForInitialCrwWriteNeeded(serversFilePath);
                OnReportProgressEvent();
                // GetSCLEdition also stores the edition as the ICD edition on nso, or returns
                // Undetermined if the file cannot be parsed.
                var iedSclEdition = GetSCLEdition(serversFilePath);
                OnReportProgressEvent();
                var pcmSclEdition = this.nso.GetSclEdition();
                // A mismatch between the device and PCM editions stops the read here unless the
                // file allows choosing the edition.
                if (!IsSelectedEditionSupported(iedSclEdition, pcmSclEdition, serversFilePath))
                { return false; }
                OnReportProgressEvent();
                // The IED name is taken from the first ConnectedAP element. If the element or
                // attribute is missing, the exception is logged and filePath stays empty, which
                // leads to the else branch with an empty name.
                try
                {
                    //Get iedName from icd file
                    filePath = XMLHandler.GetXPathNodes(serversFilePath, "/SCL/Communication/SubNetwork/ConnectedAP")[0].Attributes["iedName"].Value;
                }
                catch (Exception fileReadException)
                {
                    DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Log.Debug(nso, "Could not get Technical Key from " + nso.Caption + ".xml. " + fileReadException.StackTrace);
                }
                OnReportProgressEvent();
                // Must run while the temporary SCL file still exists, since it inspects that file.
                InitOrderCodeVersion(serversFilePath);

                // Only the default names TIGER and BAY1, in any letter case, trigger the
                // rename-and-reboot path, and only when the Dso carries an SCLTechnicalKey; a
                // device already named differently just has that name recorded in the PCM.
                if ((String.Compare(filePath, OrderCodeReadHelper.DefaultIEDNameTiger, StringComparison.InvariantCultureIgnoreCase) == 0 ||
                    String.Compare(filePath, OrderCodeReadHelper.DefaultIEDNameBAY1, StringComparison.InvariantCultureIgnoreCase) == 0) && this.nso.Dso.HasProperty("SCLTechnicalKey")
                    )
                {
                    #region Tiger/BAY1 to TECHNICAL_KEY section
                    //To change the IED name in the IED design.xml and update the ACL service end
                    try
                    {
                        result = SetTechnicalKeyInIED(communicationDispatcher, filePath, serversFilePath, IsOldConfFile, iedSclEdition, pcmSclEdition);
                    }
                    catch (Exception ex)
                    {
                        // Errors while renaming or rebooting are shown to the user and turn the
                        // result false, but the temporary file is still cleaned up below.
                        MessageBox.Show(ex.Message, string.Format(Dyn_WizardUITexts.setIEDNameForCommunicationCaption, iedType), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        result = false;
                    }
                    #endregion
                }
                else
                {
                    // Five reports match the five that SetTechnicalKeyInIED makes on its
                    // successful path, keeping the step count the same for both branches.
                    result = communicationDispatcher.SetTechnicalKeyInPCM(filePath);
                    OnReportProgressEvent();
                    OnReportProgressEvent();
                    OnReportProgressEvent();
                    OnReportProgressEvent();
                    OnReportProgressEvent();
                }
                try
                {
                    // Cleanup runs for both branches; DoEvents in finally lets the UI message
                    // queue drain even if the delete throws.
                    if (File.Exists(serversFilePath))
                        File.Delete(serversFilePath);
                    communicationDispatcher.FileTransferClient.FileReadProgressChanged -= commHelper_OnUpdateEvent;
                }
                finally
                {
                    Application.DoEvents();
                }
            }
            return result;
        }
        /// <summary>
        /// Checks that the device answers ping, builds the edition-specific parameter list, reads
        /// it in one parameter session, then parses it into the four out values. It returns false
        /// only for an offline device or an exception. A failed parameter read shows an error but
        /// still returns true with empty values, which the worker then rejects as an invalid order
        /// code.
        /// </summary>
        private bool ReadOrderCode(out string readOrderCode, out string readProductTypeCode, out string readIEDVersion, out string readProductVersion)
        {
            readOrderCode = string.Empty;
            readProductTypeCode = string.Empty;
            readIEDVersion = string.Empty;
            readProductVersion = string.Empty;
            using (var communicationDispatcher = nso.GetCommunicationDispatcher())
            {
                try
                {
                    // Compared with true explicitly, so a false result and any non-true result
                    // both count as offline.
                    if (communicationDispatcher.ICMPClient.IsOnline() != true)
                    {
                        MessageBox.Show(Dyn_WizardUITexts.CommunicationError, Dyn_WizardUITexts.commError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }
                catch
                {
                    return false;
                }

                try
                {
                    // Read (order code, IED version)
                    using (var IEDConnector = communicationDispatcher.ParameterClient.StartNewSession(""))
                    {
                        List<PCMParameterDescription> readParameters = new List<PCMParameterDescription>();
                        Scl61850Editions iedSclEdition, pcmSclEdition;
                        // May temporarily switch nso to the device's SCL edition; every path after
                        // this call restores the PCM edition through ResetTypeDataAndSclEdition.
                        List<string> parameterNames = GetParametersToReadOrderInfo(communicationDispatcher, out iedSclEdition, out pcmSclEdition);
                        if (parameterNames == null)
                        {
                            return false;
                        }
                        bool readSuccessful = ReadOrderCodeParameters(communicationDispatcher, parameterNames, readParameters);
                        if (readSuccessful && readParameters.Count > 0)
                        {
                            // The PCM edition is restored before parsing, so
                            // ParseOrderCodeParameters and its version lookups run against the PCM
                            // edition.
                            ResetTypeDataAndSclEdition(iedSclEdition, pcmSclEdition);
                            ParseOrderCodeParameters(readParameters, ref readOrderCode, ref readIEDVersion, ref readProductTypeCode, ref readProductVersion);
                        }
                        else
                        {
                            MessageBox.Show(Dyn_WizardUITexts.readingOrderCodeFailed, string.Format(Dyn_WizardUITexts.readingOrderCodeCaption, iedType), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            ResetTypeDataAndSclEdition(iedSclEdition, pcmSclEdition);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, string.Format(Dyn_WizardUITexts.readingOrderCodeCaption, iedType), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                OnReportProgressEvent();
            }
            return true;
        }
        /// <summary>
        /// Appends whatever the parameter client returns to the caller's list and reports success
        /// only if no exception occurred; callers check the list count separately, since an empty
        /// result still counts as a successful read.
        /// </summary>
        private bool ReadOrderCodeParameters(ICommunicationDispatcher communicationDispatcher, List<string> parameterNames, List<PCMParameterDescription> parameters)
        {
            bool readSuccessful = false;
            try
            {
                parameters.AddRange(communicationDispatcher.ParameterClient.ReadParameters(nso, parameterNames));
                readSuccessful = true;
            }
            catch (Exception ex)
            {
                Utils.Log.Debug(nso, ex, "ReadOrderCode: ");
            }
            return readSuccessful;
        }
        /// <summary>
        /// Renames the device: after the user agrees to a reboot, it records the name in the PCM,
        /// gathers the device's SNTP and network settings, rewrites the SCL file with the technical
        /// key, uploads it and reboots. Answering No or a failed upload returns false before any
        /// reboot.
        /// </summary>
        private bool SetTechnicalKeyInIED(ICommunicationDispatcher communicationDispatcher, string iedName, string iedFileLocation, bool oldConfFile, Scl61850Editions iedSclEdition, Scl61850Editions pcmSclEdition)
        {
            var reply = MessageBox.Show(string.Format(Dyn_WizardUITexts.questionRebootIED, DefaultIEDNameBAY1, nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString()), Dyn_WizardUITexts.Reboot, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (reply == DialogResult.No)
            {
                communicationDispatcher.FileTransferClient.FileWriteProgressChanged -= commHelper_OnUpdateEvent;
                return false;
            }

            bool retVal;
            // The new name comes from the Dso's SCLTechnicalKey; the question above formats it
            // with the BAY1 default name, regardless of which default name the device had.
            string technicalKey = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();
            string IP = communicationDispatcher.IPAddress;
            string primarySNTP = "";
            string gatewayAddress = "";
            string rearPortIP = "192.168.2.10";
            string secondarySNTP = "";
            string subnet = "";
            // Change SCLTechnicalKey in server icd
            retVal = communicationDispatcher.SetTechnicalKeyInPCM(iedName);
            OnReportProgressEvent();
            // ReadSNTPInfo runs inside its own parameter session. Settings it fails to read keep
            // the initial values declared above.
            using (var IEDConnector = communicationDispatcher.ParameterClient.StartNewSession(""))
            {
                ReadSNTPInfo(communicationDispatcher, iedSclEdition, pcmSclEdition, iedFileLocation, ref primarySNTP, ref secondarySNTP, ref gatewayAddress, ref rearPortIP, ref subnet);
            }
            OnReportProgressEvent();
            ConPackUtilities conPackUtilities = new ConPackUtilities();
            // Rewrites the downloaded file in place with the technical key and the network
            // settings read above, so the upload sends the renamed configuration.
            conPackUtilities.ChangeSCLTechnicalKey(iedFileLocation, iedName, technicalKey, IP, primarySNTP, secondarySNTP, gatewayAddress, rearPortIP, subnet);

            OnReportProgressEvent();
            try
            {
                //if the oldConfFile is set to true, then we need to wite the new configuration file to the IED
                // i.e., it was read from the REF615.xml config file
                if (oldConfFile)
                {
                    // Files that came from the older configuration source are written back to the
                    // fixed remote path. Otherwise the default target of WriteFileToIED is used.
                    retVal = communicationDispatcher.WriteFileToIED(nso, "C:\\REF615.xml", iedFileLocation);
                }
                else
                    retVal = communicationDispatcher.WriteFileToIED(nso, iedFileLocation);
            }
            catch (Exception ex)
            {
                Utils.Log.Debug(nso, "FTP read failed. " + ex.StackTrace);
                retVal = false;
            }
            if (!retVal)
            {
                Utils.Log.Error(this.nso, Dyn_WizardUITexts.setIEDNameFailure);
                return false;
            }
            // Same check as InitOrderCodeVersion: a file with the older IED type parameters resets
            // the predefined order version after the upload.
            if (IsOldIedTypeParametersUsed(iedFileLocation))
            {
                PreDefinedOrderVersion.Set(this.nso, ConPackUtilities.GetPreEd2IEDVersion(this.nso, "1G"));
            }
            OnReportProgressEvent();
            // The reboot is requested only after a successful write, and its result is returned.
            retVal = RebootIED(communicationDispatcher, technicalKey);
            OnReportProgressEvent();
            return retVal;
        }
        /// <summary>
        /// Returns the parameter names to read for the order code, or null if even the order code
        /// cannot be read. As a side effect it fixes the device's ICD edition, reading it from the
        /// device once and falling back to Edition 1. It then switches nso to that edition so the
        /// names factory returns edition-specific names.
        /// </summary>
        private List<string> GetParametersToReadOrderInfo(ICommunicationDispatcher communicationDispatcher, out Scl61850Editions iedSclEdition, out Scl61850Editions pcmSclEdition)
        {
            pcmSclEdition = this.nso.GetSclEdition();
            iedSclEdition = this.nso.GetSclEdition(SclEdition.Of.ICD);
            // The ICD edition is cached on nso, so the device is queried only the first time; a
            // query failure is cached as Edition 1.
            if (iedSclEdition == Scl61850Editions.Undetermined) // ICD SCL Edition was not determined earlier.
            {
                if (!communicationDispatcher.ReadIedSclEdition(nso, out iedSclEdition))
                {
                    iedSclEdition = Scl61850Editions.Edition1;
                }
                this.nso.SetSclEdition(iedSclEdition, SclEdition.Of.ICD);
            }
            List<string> parameterNames = new List<string>();
            List<PCMParameterDescription> readParameters = new List<PCMParameterDescription>();
            // Switches nso to the device edition and clears AD paths and type templates; callers
            // restore the PCM edition afterwards.
            ResetEdition(iedSclEdition);
            #region Read parameters of order code
            IParameterNames IEDParameterNames = ParameterNamesFactory.GetParameterNamesInstance(nso, SclEdition.Of.ICD);
            parameterNames.Add(IEDParameterNames.OrderCode);
            OnReportProgressEvent();
            // Edition 2 devices get a fixed list of order code, software revision and product
            // version. Edition 1 devices first need their order code read to find the IED type,
            // because the rest of the list depends on its platform version.
            if (iedSclEdition == Scl61850Editions.Edition2)
            {
                parameterNames.Add(IEDParameterNames.IEDSoftwareRevision);
                parameterNames.Add(IEDParameterNames.ProductVersion);
            }
            else
            {
                //Read Order code
                if (!TryReadingOrderCode(communicationDispatcher, ref parameterNames, ref readParameters))
                {
                    ResetTypeDataAndSclEdition(iedSclEdition, pcmSclEdition);
                    return null;
                }
                OnReportProgressEvent();
                // parameters may come from the fallback name set by TryReadingOrderCode; either
                // way the first value is the order code.
                string readOrderCode = readParameters[0].Value.ToString().Trim();
                string readIedType = string.Empty;
                // The IED type is taken only from an order code of exactly 18 characters. A
                // shorter or longer code leaves it empty, and the version lookup below then
                // decides whether the optional names are added.
                if (readOrderCode.Length == OrderCodeLength)
                {
                    readIedType = readOrderCode.Substring(ConPackUtilities.VER_INFO_LOC, 2);
                }
                if(this.nso.Dso.HasProperty("OrderCode"))
                    this.nso.Dso.SetPropertyValue("OrderCode", readOrderCode);
                // The names instance is fetched again after the OrderCode property is stored.
                IEDParameterNames = ParameterNamesFactory.GetParameterNamesInstance(nso, SclEdition.Of.ICD);

                IVersionInfo versionInfo;
                VersionInfo.TryGet(nso, readIedType, out versionInfo);
                parameterNames.Add(IEDParameterNames.IEDSoftwareRevision);

                // When no version info is found, only the order code and software revision are
                // read. Below platform 2.0 the order category is added at position 2, which
                // ParseOrderCodeParameters treats as the product type code.
                if (!(versionInfo == null))
                {
                    if (versionInfo.PlatformVersion < new Version(2, 0))
                    {
                        parameterNames.Add(IEDParameterNames.OrderCategory);
                    }
                    if (!string.IsNullOrEmpty(IEDParameterNames.ProductVersion))
                    {
                        parameterNames.Add(IEDParameterNames.ProductVersion);
                    }
                }
            }
            #endregion
            return parameterNames;
        }
        /// <summary>
        /// Reads the order code with the current names; if that fails or returns nothing, it
        /// replaces the caller's name list through the ref parameter with a single fixed order code
        /// name and retries once. The replaced list is what GetParametersToReadOrderInfo later
        /// extends and returns.
        /// </summary>
        private bool TryReadingOrderCode(ICommunicationDispatcher communicationDispatcher, ref List<string> parameterNames, ref List<PCMParameterDescription> parameters)
        {
            if (!ReadOrderCodeParameters(communicationDispatcher, parameterNames, parameters) || parameters.Count < 1)
            {
                parameterNames = new List<string> { "LD0.LPHD1.PhyNam.eOrdNum" };
                if (!ReadOrderCodeParameters(communicationDispatcher, parameterNames, parameters) || parameters.Count < 1)
                {
                    MessageBox.Show(Dyn_WizardUITexts.readingOrderCodeFailed, string.Format(Dyn_WizardUITexts.readingOrderCodeCaption, iedType), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Differing editions are acceptable only when the file allows choosing the edition; if
        /// either side is Undetermined, no check is made. For example, an IED on Edition 1 and PCM
        /// on Edition 2 with the RsDev control node present in the file show the dialog and return
        /// false.
        /// </summary>
        private bool IsSelectedEditionSupported(Scl61850Editions iedSclEdition, Scl61850Editions pcmSclEdition, string iedFileLocation)
        {
            if (pcmSclEdition != Scl61850Editions.Undetermined && iedSclEdition != Scl61850Editions.Undetermined && iedSclEdition != pcmSclEdition)
            {
                if (!IsEditionSelectionPossible(iedFileLocation))
                {
                    string iedEdition = iedSclEdition.Equals(Scl61850Editions.Edition1) ? Dyn_WizardUITexts.Edition_1 : Dyn_WizardUITexts.Edition_2;
                    string pcmEdition = pcmSclEdition.Equals(Scl61850Editions.Edition1) ? Dyn_WizardUITexts.Edition_1 : Dyn_WizardUITexts.Edition_2;
                    MessageBox.Show(Dyn_WizardUITexts.SclEditionsDifferentTechnicalKeyText_2 + "\n\n" + Dyn_WizardUITexts.SclEditionsDifferentTechnicalKeyDlgIed + " " + iedEdition + "\n" +
                        Dyn_WizardUITexts.SclEditionsDifferentTechnicalKeyDlgPcm + " " + pcmEdition, Dyn_WizardUITexts.SclEditionsDifferentTechnicalKeyDlgHeader, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Reads five settings in the order they are added and assigns them by position. So the IP
        /// address parameter fills rearPortIP, and a reply shorter than five values throws and is
        /// only logged. When the editions differ, the device edition is switched in for the read
        /// and the PCM edition is restored in finally.
        /// </summary>
        private void ReadSNTPInfo(ICommunicationDispatcher communicationDispatcher, Scl61850Editions iedSclEdition, Scl61850Editions pcmSclEdition, string iedFileLocation, ref string primSNTPServer, ref string secSNTPServer, ref string gatewayAddress, ref string rearPortIP, ref string subnet)
        {
            List<string> parameterNames = new List<string>();
            List<PCMParameterDescription> readParameters = new List<PCMParameterDescription>();

            if (!(iedSclEdition == pcmSclEdition))
            { ResetEdition(iedSclEdition); }
            IParameterNames IEDParameterNames = ParameterNamesFactory.GetParameterNamesInstance(nso, SclEdition.Of.ICD);
            parameterNames.Add(IEDParameterNames.SNTPPrimaryIPAddress);
            parameterNames.Add(IEDParameterNames.SNTPSecondaryIPAddress);
            parameterNames.Add(IEDParameterNames.IPGateway);
            parameterNames.Add(IEDParameterNames.IPAddress);
            parameterNames.Add(IEDParameterNames.IPSubnet);
            try
            {
                readParameters.AddRange(communicationDispatcher.ParameterClient.ReadParameters(nso, parameterNames));
                if (readParameters.Count > 0)
                {
                    primSNTPServer = readParameters[0].Value.ToString();
                    secSNTPServer = readParameters[1].Value.ToString();
                    gatewayAddress = readParameters[2].Value.ToString();
                    rearPortIP = readParameters[3].Value.ToString();
                    subnet = readParameters[4].Value.ToString();
                }
            }
            catch (Exception ex)
            {
                Utils.Log.Debug(nso, "Could not read SNTP parameter values. " + ex.Message);
            }
            finally
            {
                if (!(iedSclEdition == pcmSclEdition))
                { ResetEdition(pcmSclEdition); }
            }
        }
        /// <summary>
        /// Sets the predefined order version from the SCL file: files with the older IED type
        /// parameters always get the pre-Edition 2 version. Otherwise a version is filled from the
        /// descriptor's default revision only when none is stored yet, so an existing value is
        /// kept.
        /// </summary>
        private void InitOrderCodeVersion(string iedFileLocation)
        {
            if (IsOldIedTypeParametersUsed(iedFileLocation))
            {
                PreDefinedOrderVersion.Set(this.nso, ConPackUtilities.GetPreEd2IEDVersion(this.nso, "1G"));
            }
            else if (String.IsNullOrEmpty(PreDefinedOrderVersion.Get(this.nso)))
            {
                IPropertyDescriptor descriptor = this.descriptorBroker.GetDescriptor();
                Object defaultRevision = descriptor.GetDefaultRevision();
                PreDefinedOrderVersion.Set(this.nso, descriptor.GetOrderCodeVersion(defaultRevision));
            }
        }
        private static void commHelper_OnUpdateEvent(object sender, FileTransferProgressEventArgs e)
        {
            if (e.Status == FileTransferStatus.Stopped)
            {
                // stop button is clicked
            }
            if (e.Status == FileTransferStatus.Error)
            {
                //io error
                return;
            }
        }
        /// <summary>
        /// Detects the older IED type parameters by the presence of the LD0 LPHD1 RsDev Oper ctlVal
        /// attribute anywhere in the SCL file.
        /// </summary>
        private bool IsOldIedTypeParametersUsed(string sclFilePath)
        {
            string prodTypeNode = "//LDevice[@inst='LD0']/LN[concat(@prefix, @lnClass, @inst)='LPHD1']/DOI[@name='RsDev']/SDI[@name='Oper']/DAI[@name='ctlVal']";
            XmlNodeList xnl = XMLHandler.GetXPathNodes(sclFilePath, prodTypeNode);
            return xnl.Count > 0 ? true : false;
        }
        private bool IsEditionSelectionPossible(string sclFilePath)
        {
            return !IsOldIedTypeParametersUsed(sclFilePath);
        }
        /// <summary>
        /// Switches nso to the given edition; the AD paths and cached data type templates are
        /// cleared first because they belong to the edition being left.
        /// </summary>
        private void ResetEdition(Scl61850Editions sclEdition)
        {
            ConPackUtilities.SetADFilePath(this.nso, "");
            ConPackUtilities.SetADModulesFilePath(this.nso, "");
            ConPackUtilities.DataTypeTemplates.UnloadCache(this.nso);
            nso.SetSclEdition(sclEdition);
        }
        /// <summary>
        /// Reboots only a device that answers ping, waiting up to three minutes with the technical
        /// key. A failed reboot shows two error dialogs in turn, and an exception outside the
        /// reboot call returns false straight away without DoEvents.
        /// </summary>
        private bool RebootIED(ICommunicationDispatcher communicationDispatcher, string technicalKey)
        {
            Utils.Log.Debug(this.nso, "REBOOT sequence: Calling Beginsession");
            bool retValue;

            try
            {
                if (communicationDispatcher.ICMPClient.IsOnline() == true)
                {
                    try
                    {
                        communicationDispatcher.Reboot(TimeSpan.FromMinutes(3), technicalKey);
                        retValue = true;
                    }
                    catch (Exception ex)
                    {
                        retValue = false;
                        Utils.Log.Debug(this.nso, "Rebooting device failed: " + ex.StackTrace);
                        MessageBox.Show(Dyn_WizardUITexts.rebootFailed, Dyn_WizardUITexts.btn_Scan_Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    if (retValue == false)
                    {
                        MessageBox.Show(Dyn_WizardUITexts.iedDidNotReboot, Dyn_WizardUITexts.btn_Scan_Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    retValue = false;
                    MessageBox.Show(Dyn_WizardUITexts.CommunicationError, Dyn_WizardUITexts.commError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                retValue = false;
                MessageBox.Show(ex.Message, Dyn_WizardUITexts.CommunicationError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return retValue;
            }

            Application.DoEvents();

            if (retValue == true)
            {
                Utils.Log.Debug(this.nso, "REBOOT sequence: IED rebooted succesfully");
                return true;
            }
            else
            {
                Utils.Log.Debug(this.nso, "REBOOT sequence: IED reboot failed.");
                return false;
            }
        }
        /// <summary>
        /// Undoes ResetEdition after an edition switch, doing nothing when the device and PCM
        /// editions are equal.
        /// </summary>
        private void ResetTypeDataAndSclEdition(Scl61850Editions iedSclEdition, Scl61850Editions pcmSclEdition)
        {
            if (!(iedSclEdition == pcmSclEdition))
            {
                ConPackUtilities.SetADFilePath(this.nso, string.Empty);
                ConPackUtilities.SetADModulesFilePath(this.nso, string.Empty);
                ConPackUtilities.DataTypeTemplates.UnloadCache(this.nso);
                this.nso.SetSclEdition(pcmSclEdition);
            }
        }
        /// <summary>
        /// Maps the read values by position: 0 is the order code, 1 the IED version, and 2 depends
        /// on the platform found from characters 16 and 17 of the order code. From 6.1 up it is the
        /// product version, below 2.0 the product type code, and in between it is ignored. Any
        /// failure, such as fewer than two values or an order code shorter than 18 characters, is
        /// caught and reported through the return value; ref values set before the failure keep
        /// those values.
        /// </summary>
        private bool ParseOrderCodeParameters(List<PCMParameterDescription> parameters, ref string readOrderCode, ref string readIEDVersion, ref string readProductTypeCode, ref string readProductVersion)
        {
            bool parseSuccssul = true;
            try
            {
                readProductTypeCode = string.Empty;
                readOrderCode = parameters[0].Value.ToString().Trim();
                readIEDVersion = parameters[1].Value.ToString().Trim();
                string productCode = readOrderCode.Substring(16, 2);
                Version platformVersion = VersionInfo.Get(this.nso, productCode).PlatformVersion;
                if (parameters.Count > 2)
                {
                    if (platformVersion >= new Version(6, 1))
                    {
                        readProductVersion = parameters[2].Value.ToString().Trim();
                    }
                    else if (platformVersion < new Version(2, 0))
                    {
                        readProductTypeCode = parameters[2].Value.ToString().Trim();
                    }
                }
                // For the single IED type compared literally here and for types containing 611,
                // the suffix check applies to the order code; for all others, it applies to the
                // product type code.
                if ((iedType == "RED615") || iedType.Contains(OrderCodeReadHelper.IEDSeries611))
                {
                    if (IsSplOrderCodeLength(readOrderCode))
                    {
                        readOrderCode = readOrderCode.Substring(0, OrderCodeLength);
                        MessageBox.Show(Dyn_WizardUITexts.rdTool_generatedOrderCode, string.Format(Dyn_WizardUITexts.readingOrderCodeCaption, iedType), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                else
                {
                    if (IsSplOrderCodeLength(readProductTypeCode))
                    {
                        readProductTypeCode = readProductTypeCode.Substring(0, OrderCodeLength);
                        MessageBox.Show(Dyn_WizardUITexts.rdTool_generatedOrderCode, string.Format(Dyn_WizardUITexts.readingOrderCodeCaption, iedType), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                // Runs only after parsing succeeds, so the cached AD file is discarded only once a
                // device code has been read.
                ResetADFilePath();
            }
            catch
            {
                parseSuccssul = false;
            }
            return parseSuccssul;
        }
        private void ResetADFilePath()
        {
            //Get the AlphaDoc filename from the device path stored in the PCM.
            string fullPath = ConPackUtilities.GetADFilePath(nso);
            // Clearing the stored location together with the file makes later steps fetch the
            // document again instead of pointing at a deleted file.
            if (File.Exists(fullPath))
            {
                // we need to refresh the doc file from the IED
                File.Delete(fullPath);
                if (this.nso.Dso.HasPropertyTable("TIGER_CONF"))
                {
                    this.nso.Dso.SetPropertyValue("ADFileLocation", "TIGER_CONF", null);
                }
            }
        }
        /// <summary>
        /// Validates the code against IED properties built from this helper's own nso.
        /// </summary>
        internal bool IsValidOrderNumber(IPCMNavigatorStructureObject iedNso, string prodTypeCode)
        {
            return LicenseValidator.IsValid(IEDPropertiesFactory.CreateIEDProperty(nso), prodTypeCode);
        }
        /// <summary>
        /// True only for a 20-character code whose last two characters are the ampersand-R suffix;
        /// for example, an 18-character code followed by that suffix is cut back to its first 18
        /// characters by the caller.
        /// </summary>
        private bool IsSplOrderCodeLength(string orderCode)
        {
            return ((orderCode.Length == OrderCodeLengthSpl) && orderCode.Substring(OrderCodeLength, 2) == "&R") ? true : false;
        }
        /// <summary>
        /// Reads the SCL root version attribute: "2007" means Edition 2, any other value or no
        /// attribute means Edition 1, and the result is stored as the ICD edition. An unreadable
        /// file returns Undetermined and stores nothing, which IsSelectedEditionSupported then
        /// treats as a pass.
        /// </summary>
        private Scl61850Editions GetSCLEdition(string filePath)
        {
            Scl61850Editions sclEdition = Scl61850Editions.Edition1;
            try
            {

                XmlNodeList sclVersionNode = XMLHandler.GetXPathNodes(filePath, "/SCL");
                if (sclVersionNode[0].Attributes["version"] != null)
                {
                    string sclVersion = sclVersionNode[0].Attributes["version"].Value;
                    if (sclVersion == "2007")
                    {
                        sclEdition = Scl61850Editions.Edition2;
                    }

                }
                this.nso.SetSclEdition(sclEdition, Of.ICD);
            }
            catch(Exception ex)
            {
                sclEdition = Scl61850Editions.Undetermined;
                Utils.Log.Debug(nso, "Could get set scl edition: "+ex.StackTrace);
            }
            return sclEdition;
        }

        private static bool IsOnline(ICommunicationDispatcher communicationDispatcher, bool checkParameterCommunication = false)
        {
            bool retVal = false;
            try
            {
                // With checkParameterCommunication set, an offline result from the parameter check
                // throws at once. Otherwise the ping result decides and is what retVal holds. For
                // example, with the check set and both checks passing, retVal ends true from the
                // ping call.
                if (checkParameterCommunication && !(retVal = communicationDispatcher.IsOnline()) || !(retVal = communicationDispatcher.ICMPClient.IsOnline()))
                {
                    throw new Exception(Dyn_WizardUITexts.CommunicationError);
                }
            }
            catch (Exception ex)
            {
                // Offline devices and check errors both end here, show a dialog, and return the
                // last value assigned to retVal.
                MessageBox.Show(ex.Message, Dyn_WizardUITexts.commError, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return retVal;
        }
    }
}
