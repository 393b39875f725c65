/*
 * Drives a configuration read or write of one device as a transaction. BeginReadTransaction or
 * BeginWriteTransaction checks reachability, credentials, order code, technical key and SCL
 * edition, then returns the ConfigurationDataType jobs the caller should run; JobReady follows
 * each job, and Commit ends the transaction. State shared across these calls lives on the
 * instance: isRead picks the Commit branch, breaker aborts the next Commit, and jobCounter and
 * writeMoment decide on which JobReady call WriteConfigurationToIED runs. A read merges ExtRefs,
 * client references and GOOSE receive connections from the device files into the project; a write
 * builds the device file, checks it, and uploads it or, in local-disk mode, copies and zips it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Forms;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
using static DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.SclEdition;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.CRW;
using DRAVEVIO.PCM.Utility;
using Logging = DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.Utility.Exceptions;



namespace DRAVEVIO.PCM.ObjectTypes.RIO.TransactionDispatcher
{
    /// <summary>
    /// One instance serves successive transactions. Each Begin*Transaction resets the
    /// per-transaction flags it relies on, but the communication parameter fields are never reset
    /// and keep the last values read from IOParams.xml.
    /// </summary>
    public class TransactionDispatcherRIO : ITransactionDispatcher, IPCMCommonReadWriteEvents
    {
        #region Private Fields
        private const string DEFAULT_IP_ADDRESS = "192.168.2.10";
        /// <summary>
        /// Used both as the remote file name for the upload and as the local file name in the AD
        /// file's directory, so the fetched and the uploaded configuration share one name.
        /// </summary>
        private const string CONFIG_REMOTEFILE = "RioConf.xml";
        /// <summary>
        /// Parameter file looked up next to the AD file. Its General position supplies the
        /// communication parameters, and the same file is uploaded to the device after the
        /// configuration.
        /// </summary>
        private const string IOPARAM_FILE_NAME = "IOParams.xml";
        /// <summary>
        /// The credentials that passed OpenFTPConnection are saved on the Dso under this table with
        /// the two property names below. ReadConfigurationFromIED reads them back, and they are
        /// removed on login failure, on cancel and at the end of Commit.
        /// </summary>
        private const string _tableName = "PD_IEDValue";
        private const string _userNameProp = "CRWUsername";
        private const string _passwdProp = "CRWPassword";
        /// <summary>
        /// Upper bound on the distinct publisher keys counted by IsValidGooseSubscriptionAvailable:
        /// five keys pass and six fail.
        /// </summary>
        private const int Max_GOOSE_Messages = 5;
        /// <summary>
        /// Set true at the end of BeginReadTransaction and false in BeginWriteTransaction. Commit
        /// uses it to choose between the read and write branches, and JobReady only writes while it
        /// is false.
        /// </summary>
        private bool isRead = false;
        /// <summary>
        /// Abort flag shared across calls. Failed checks and CancelTransaction set it, and it makes
        /// Begin*Transaction throw. If it is still set when Commit runs, Commit clears it and
        /// returns false without touching the device.
        /// </summary>
        private bool breaker = false;
        /// <summary>
        /// Cleared when OpenFTPConnection rejects the login during the read checks, which makes
        /// BeginReadTransaction throw the AuthFailed error.
        /// </summary>
        private bool isAuthentic = true;
        /// <summary>
        /// Value of jobCounter at which JobReady performs the write. BeginWriteTransaction sets it
        /// to 2, 3 or 4 from the device version.
        /// </summary>
        private int writeMoment = 0;
        private bool writeDone = false;
        /// <summary>
        /// Set when the downloaded HW composition file reports a module mismatch.
        /// BeginReadTransaction then shows a version-dependent message and throws, but only after
        /// the connection has been closed.
        /// </summary>
        private bool isModuleMismatch = false;
        /// <summary>
        /// Counts JobReady calls. It starts at 0 for a read and 1 for a write and is incremented on
        /// every call, including the call that writes.
        /// </summary>
        private int jobCounter = 0;



        /// <summary>
        /// Message texts and captions are looked up by key in this resource set; the generated
        /// Dyn_TransactionDispatcher properties are used for the export messages.
        /// </summary>
        private static ResourceManager resourceManager = new ResourceManager("DRAVEVIO.PCM.ObjectTypes.RIO.TransactionDispatcher.Dyn_TransactionDispatcher", Assembly.GetExecutingAssembly());

        /// <summary>
        /// Communication parameter defaults. WriteConfigurationToIED overwrites them from
        /// IOParams.xml and passes them to CreateTargetFile. Commit later copies rearPortIP, subnet
        /// and gatewayAddress into the Dso IP properties.
        /// </summary>
        private string primSNTPServer = "10.58.125.165";
        private string secSNTPServer = "192.168.2.165";
        private string gatewayAddress = "192.168.2.1";
        private string rearPortIP = "192.168.2.10";
        private string subnet = "255.255.255.0";
        /// <summary>
        /// Tick stamps, in 100 ns units, used for the timing log lines. Dividing a tick difference
        /// by 10000 gives milliseconds, e.g. 25,000,000 ticks become 2500 ms.
        /// </summary>
        private long timerCounter = 0;
        private long wholeTimeCounter = 0;

        /// <summary>
        /// Instance helper used for credential storage, HW composition download and the order-code
        /// and technical-key checks. Static ConPackUtilitiesRIO members are also called directly
        /// throughout.
        /// </summary>
        private ConPackUtilitiesRIO conpackUtilities = null;
        /// <summary>
        /// Holds the navigator object of the latest Begin*Transaction call.
        /// </summary>
        private IPCMNavigatorStructureObject iedNso = null;
        /// <summary>
        /// Cached result of AllowConfigurationWriteToLocalDisk, refreshed at the start of each
        /// Begin*Transaction. When true, the configuration is copied and exported to disk instead
        /// of uploaded. Several places query the setting again rather than read this cache.
        /// </summary>
        private bool allowedToExportConfigFilesToDisc = false;
        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Only creates the helper; no connection is opened until a transaction begins.
        /// </summary>
        public TransactionDispatcherRIO()
        {
            conpackUtilities = new ConPackUtilitiesRIO();
            if (iedNso != null)
                conpackUtilities.RemoveIedUserPassword(iedNso, _tableName, _userNameProp, _passwdProp);
        }

        #endregion

        /// <summary>
        /// Runs the pre-read checks and returns the jobs for a read. Phase one runs only when the
        /// device answers online. It logs in and saves the working credentials, reads the device
        /// SCL edition and downloads the HW composition file. It then compares module, order code,
        /// technical key and SCM application types, and any mismatch sets breaker. Phase two reads
        /// the device file into a _chk copy and asks whether an initial read/write must come first.
        /// Every failure ends in an exception, so a returned array means the read may proceed.
        /// </summary>
        public ConfigurationDataType[] BeginReadTransaction(IPCMNavigatorStructureObject nso)
        {
            // Clear the state that an earlier transaction on this instance may have left behind.
            jobCounter = 0;
            breaker = false;
            isModuleMismatch = false;
            isAuthentic = true;
            // Holds the tri-state IsDeviceOnline result. When it is null, none of the online-only
            // steps run and no offline exception is thrown, so the list returned has no CDS entry.
            bool? orderNumbersMatcch = false;
            // Default credentials. They are passed by ref to OpenFTPConnection, so the values held
            // afterwards are the ones that get saved.
            string userName = ConPackUtilitiesRIO.FTP_USER_NAME;
            string passwd = ConPackUtilitiesRIO.FTP_PASSWORD;
            // First stamp; JobReady measures the first job's duration from here.
            timerCounter = DateTime.Now.Ticks;

            allowedToExportConfigFilesToDisc = AllowConfigurationWriteToLocalDisk(nso);

            new PCMToolMessage("TIME CONSUMPTION: Starting Read.", Logging.Category.Debug);
            List<ConfigurationDataType> datasToRead = new List<ConfigurationDataType>();

            CommunicationHelper communicator = new CommunicationHelper(nso);

            string orderCodePcm = string.Empty;
            string orderCodeIED = string.Empty;
            string technicalKey = string.Empty;
            string adFilePathUsedForStruct = string.Empty;
            bool getIed = false;
            string tempFile = string.Empty;

            // Version.Parse throws if GetIEDVersion returns unparsable or null text, and this
            // happens before any connection attempt.
            Version iedVersion = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(nso));
            iedNso = nso;
            ConPackUtilitiesRIO.ExportConfigurationIedOpeation(nso);

            orderNumbersMatcch = communicator.IsDeviceOnline(nso);
            // Offline: writeMoment becomes 1 for an M8 version and 0 otherwise; JobReady does not
            // write during a read anyway. Outside debug mode the read stops here. In debug mode it
            // continues, skipping all online checks.
            if (orderNumbersMatcch != null && orderNumbersMatcch == false && orderNumbersMatcch != null)
            {
                writeMoment = 0;
                if (Is_M8_pcm_ied_version(nso))
                {
                    writeMoment = 1;
                }
                if (!nso.Kernel.DebugModeEnabled)
                {
                    breaker = true;
                    throw new CommonReadWriteException(resourceManager.GetString("deviceOffline"), CommonReadWriteException.ExceptionSeverity.Transaction);
                }
            }
            else
                writeMoment = 0;
            try
            {
                // Online checks. Each failed comparison sets breaker instead of throwing, so the
                // finally block below can delete the temp file and close the connection before the
                // outcome is reported.
                if (orderNumbersMatcch != null && orderNumbersMatcch == true && orderNumbersMatcch != null)
                {
                    orderCodePcm = "";
                    orderCodeIED = "";
                    technicalKey = "";
                    tempFile = "";
                    getIed = false;
                    var sclVersion = Scl61850Editions.None;
                    adFilePathUsedForStruct = ConPackUtilitiesRIO.GetADFilePath(nso);
                    // The device configuration is fetched into RioConf.xml beside the AD file,
                    // e.g. an AD file at <dir>\ad.xml gives <dir>\RioConf.xml.
                    adFilePathUsedForStruct = Path.Combine(Path.GetDirectoryName(adFilePathUsedForStruct), CONFIG_REMOTEFILE);
                    var checkResult = DialogResult.No;
                    try
                    {
                        if (nso == null)
                            throw new Exception("IPCMNavigatorStructureObject null");

                        // A false result means the login failed. The else branch removes any saved
                        // credentials and marks the transaction unauthenticated.
                        getIed = communicator.OpenFTPConnection(nso, ref userName, ref passwd, ConPackUtilitiesRIO.ConnPackDispatcher.ConnectivityServer, false);
                        if (getIed)
                        {
                            // Saved so that ReadConfigurationFromIED, which runs later inside
                            // Commit, can log in again with the same credentials.
                            conpackUtilities.SaveIedUserPassword(nso, _tableName, _userNameProp, _passwdProp, userName, passwd);
                            ConPackUtilitiesRIO.SetCRWOngoing(nso, true);
                            // The device edition is recorded with Of.Device so the edition prompt
                            // after the checks can compare it with the project's.
                            SclEdition.ReadIedSclEdition(nso, out sclVersion);
                            nso.SetSclEdition(sclVersion, Of.Device);
                            // A failed download goes to the else branch, which reports an invalid
                            // configuration if the device is still online.
                            if (conpackUtilities.DownloadHWComposFile(nso, out tempFile))
                            {
                                // A module mismatch skips the order-code checks. It is reported
                                // only through isModuleMismatch, after the connection is closed.
                                if (!conpackUtilities.IsModuleMismatch(tempFile))
                                {
                                    orderCodePcm = conpackUtilities.GetOrderCodeFrmHWCompos(nso, tempFile);
                                    // An empty order code from the HW composition file skips every
                                    // remaining check and leaves breaker false.
                                    if (String.Compare(orderCodePcm, string.Empty, StringComparison.InvariantCultureIgnoreCase) != 0)
                                    {
                                        if (nso.Dso.HasProperty("OrderCode"))
                                            orderCodeIED = ConPackUtilitiesRIO.GetOrderCodePropertyValue(nso);

                                        // getIed is reused here to report whether the
                                        // configuration file was fetched.
                                        getIed = communicator.ReadFileFromIED(nso, adFilePathUsedForStruct, userName, passwd, false);
                                        // Fetch failed: any local copy is deleted and, if the
                                        // device is still online, the user is told no
                                        // configuration file was found. breaker stops the read.
                                        if (!getIed)
                                        {
                                            breaker = true;
                                            if (File.Exists(adFilePathUsedForStruct))
                                                File.Delete(adFilePathUsedForStruct);
                                            orderNumbersMatcch = communicator.IsDeviceOnline(nso);
                                            if (orderNumbersMatcch.Value)
                                                checkResult = MessageBox.Show(resourceManager.GetString("configFileNotFound"), resourceManager.GetString("iedRead"),
                                                    MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                                        }
                                        else
                                        {
                                            orderNumbersMatcch = communicator.IsDeviceOnline(nso);
                                            if (orderNumbersMatcch.Value)
                                            {
                                                // getIed is reused again, now true when the
                                                // technical keys differ.
                                                getIed = conpackUtilities.IsTechnicalKeyMismatch(nso, out technicalKey);
                                                if (conpackUtilities.IsOrderCodeMismatch(nso, orderCodePcm) | getIed)
                                                {
                                                    // The message depends on whether the stored order
                                                    // code (orderCodeIED) differs from the HW
                                                    // composition one; otherwise a technical-key
                                                    // mismatch is reported. breaker is set in every case
                                                    // that enters this block.
                                                    if (String.Compare(orderCodeIED, orderCodePcm, StringComparison.InvariantCultureIgnoreCase) != 0)
                                                    {
                                                        checkResult = MessageBox.Show(resourceManager.GetString("configurationMismatch"), resourceManager.GetString("iedRead"),
                                                            MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                                                    }
                                                    else if (getIed)
                                                    {
                                                        checkResult = MessageBox.Show(resourceManager.GetString("technicalKeyMismatch"), resourceManager.GetString("iedRead"),
                                                            MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                                                    }
                                                    breaker = true;
                                                }
                                                // Further checks run only while nothing has failed:
                                                // first the parameterless order-code check, then the
                                                // SCM application types. Only the SCM mismatch
                                                // writes an error log line.
                                                if (!breaker)
                                                {
                                                    if (conpackUtilities.IsOrderCodeMismatch(nso))
                                                        breaker = true;
                                                    if (!breaker)
                                                    {
                                                        breaker = conpackUtilities.IsSCMAppTypesMisMatch(nso);
                                                        if (breaker)
                                                            new PCMToolMessage(resourceManager.GetString("SCMInPCMAndIEDNotMatching"), Logging.Category.Error);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                    isModuleMismatch = true;
                            }
                            else
                            {
                                // HW composition download failed. If the device is still online
                                // the configuration counts as invalid, with the message chosen by
                                // version: below 1.2, or 1.2 and later.
                                orderNumbersMatcch = communicator.IsDeviceOnline(nso);
                                if (orderNumbersMatcch != null && orderNumbersMatcch == true && orderNumbersMatcch != null)
                                {
                                    breaker = true;
                                    iedVersion = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(nso));
                                    if (iedVersion < new Version(1, 2))
                                        MessageBox.Show(resourceManager.GetString("invalidConfiguration"), resourceManager.GetString("iedRead"),
                                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    else
                                        MessageBox.Show(resourceManager.GetString("iedNotHaveValidConfig"), resourceManager.GetString("iedRead"),
                                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    // This exception is caught by the catch just below, which only
                                    // logs it. breaker, already set, is what stops the read.
                                    throw new PCMToolException(resourceManager.GetString("invalidConfiguration"), Logging.Category.Debug);
                                }
                            }
                        }
                        else
                        {
                            conpackUtilities.RemoveIedUserPassword(nso, _tableName, _userNameProp, _passwdProp);
                            isAuthentic = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions inside the checks are only logged. Whether the read stops is
                        // decided afterwards by breaker, isModuleMismatch, isAuthentic and
                        // orderNumbersMatcch.
                        new PCMToolMessage("Matching order numbers failed. " + ex.Message, Logging.Category.Debug, string.Empty, nso.Caption, this);
                    }
                    finally
                    {
                        // Runs on every exit of the checks, so the HW composition file is removed
                        // and the connection closed even when a check threw.
                        if (File.Exists(tempFile))
                            File.Delete(tempFile);
                        if (communicator != null)
                        {
                            communicator.FTPClose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached for failures outside the inner try, such as in GetADFilePath or the Path
                // calls. These are shown as a communication-settings problem and stop the read
                // through breaker.
                new PCMToolMessage(ex.Message, Logging.Category.Warning, string.Empty, nso.Caption, this);
                MessageBox.Show(resourceManager.GetString("orderNumberReadFailed") + "\n" + resourceManager.GetString("checkCommSettings"), resourceManager.GetString("orderNumberReadFailed"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                breaker = true;
            }
            // Exits are tested in a fixed order: mismatch, module mismatch, offline,
            // authentication. Only the first one that applies throws.
            if (breaker)
                throw new CommonReadWriteException(resourceManager.GetString("confsDidNotMatch"), CommonReadWriteException.ExceptionSeverity.Transaction);
            if (isModuleMismatch)
            {
                if (iedVersion < new Version(1, 2))
                {
                    MessageBox.Show(resourceManager.GetString("invalidConfiguration"), resourceManager.GetString("paramReading"),
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(resourceManager.GetString("iedNotHaveValidConfig"), resourceManager.GetString("paramReading"),
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                throw new PCMToolException(resourceManager.GetString("invalidConfiguration"), Logging.Category.Critical);
            }
            // Reachable in debug mode after an offline result, or when one of the later
            // IsDeviceOnline calls above returned false.
            if (orderNumbersMatcch != null && orderNumbersMatcch == false && orderNumbersMatcch != null)
                throw new CommonReadWriteException(resourceManager.GetString("deviceOffline"), CommonReadWriteException.ExceptionSeverity.Transaction);
            if (!isAuthentic)
                throw new CommonReadWriteException(resourceManager.GetString("AuthFailed"), CommonReadWriteException.ExceptionSeverity.Transaction);
            // breaker is reused for phase two, where it means an initial read/write must come
            // first.
            breaker = false;
            string readFileName = ConPackUtilitiesRIO.GetDeviceFilePath(nso);
            readFileName = Path.Combine(Path.GetDirectoryName(readFileName), Path.GetFileNameWithoutExtension(readFileName) + "_chk.xml");
            try
            {
                if (orderNumbersMatcch != null && orderNumbersMatcch == true && orderNumbersMatcch != null)
                {
                    // Second login, using the credentials left by phase one.
                    getIed = communicator.OpenFTPConnection(nso, ref userName, ref passwd, ConPackUtilitiesRIO.ConnPackDispatcher.ConnectivityServer, false);
                    if (getIed)
                        getIed = communicator.ReadFileFromIED(nso, readFileName, userName, passwd, false);
                    if (getIed)
                    {
                        // A true answer stops the read with ExceptionSeverity.None rather than
                        // Transaction.
                        if (ConPackUtilitiesRIO.Is_InitialCrwReadWriteNeeded(nso, readFileName, resourceManager.GetString("continueCrwRead")))
                        {
                            breaker = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Checking device file initial status failed. " + ex.Message, Logging.Category.Debug, string.Empty, nso.Caption, this);
            }
            finally
            {
                if (communicator != null)
                {
                    communicator.FTPClose();
                }
                try
                {
                    // Deletes the _chk copy; the comparison keeps the device file itself from
                    // being deleted.
                    if (File.Exists(readFileName) && readFileName != ConPackUtilitiesRIO.GetDeviceFilePath(nso))
                        File.Delete(readFileName);
                }
                catch (Exception ex)
                {
                    new PCMToolMessage(string.Format("{0} : {1}", "BeginReadTransaction", ex.Message), Logging.Category.Debug);
                }
            }

            if (breaker)
                throw new CommonReadWriteException(resourceManager.GetString("initialWriteNeeded"), CommonReadWriteException.ExceptionSeverity.None);
            // getIed is true only if the _chk fetch succeeded, so the edition prompt appears only
            // after a successful online check.
            if (getIed)
            {
                Scl61850Editions devEd = nso.GetSclEdition(Of.Device);
                Scl61850Editions pcmEd = nso.GetSclEdition(Of.Pcmt);
                if (pcmEd != devEd)
                {
                    // A device edition of None is never prompted about. Cancel, which is the
                    // default button, aborts the read with operationCanceled.
                    if (devEd != Scl61850Editions.None)
                    {
                        var readResult = MessageBox.Show($"{resourceManager.GetString("sclEditionsDifferentRead")}\n\n{resourceManager.GetString("ied")}:\t{devEd.ToString()}\n{resourceManager.GetString("pcm")}:\t{pcmEd.ToString()}", resourceManager.GetString("DifferentSclEditionsRead"), MessageBoxButtons.OKCancel, MessageBoxIcon.Information, MessageBoxDefaultButton.Button2);
                        if (readResult == DialogResult.Cancel)
                        {
                            throw new CommonReadWriteException(resourceManager.GetString("operationCanceled"), CommonReadWriteException.ExceptionSeverity.Transaction);
                        }
                    }
                }
            }
            try
            {
                // Reference is requested only when an ACT tool descriptor exists, the version is
                // 1.6 or later, and ACTMain is among the object's tools. Any exception here just
                // leaves Reference out.
                if (nso.Kernel.GetToolDescriptorInstance("ACTGraphicalLayoutReadWrite") != null || nso.Kernel.GetToolDescriptorInstance("ACTMain") != null)
                {
                    if (iedVersion >= new Version(1, 6))
                    {
                        if (IsToolApplicable(GetObjectTools(nso), "ACTMain"))
                        {
                            datasToRead.Add(ConfigurationDataType.Reference);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("BeginReadTransaction : " + ex.Message, Logging.Category.Debug);
            }

            // Resulting order, e.g. for version 1.6 with ACTMain, online: Reference, Application,
            // SCL, CDS. For version 1.4, online: SCL, CDS.
            if (iedVersion >= new Version(1, 5))
                datasToRead.Add(ConfigurationDataType.Application);

            datasToRead.Add(ConfigurationDataType.SCL);

            // CDS is read only when the device answered online.
            if (orderNumbersMatcch != null && orderNumbersMatcch == true && orderNumbersMatcch != null)
            {
                datasToRead.Add(ConfigurationDataType.CDS);
            }
            isRead = true;
            return datasToRead.ToArray();
        }




        /// <summary>
        /// Runs the pre-write checks and returns the jobs for a write. In local-disk mode it
        /// resolves the export directory, asks before overwriting an existing zip, and then only
        /// validates the project configuration. Otherwise it requires the device online, no local
        /// tools running, a matching order code and technical key, and a valid configuration. It
        /// also sets writeMoment from the device version, which tells JobReady on which call to
        /// send the file.
        /// </summary>
        public ConfigurationDataType[] BeginWriteTransaction(IPCMNavigatorStructureObject nso)
        {
            // Write transactions count from 1. With writeMoment 2, 3 or 4, the write happens on
            // the second, third or fourth JobReady call.
            jobCounter = 1;
            breaker = false;
            bool? orderNumbersMatch = false;
            writeDone = false;
            string userName = ConPackUtilitiesRIO.FTP_USER_NAME;
            string passwd = ConPackUtilitiesRIO.FTP_PASSWORD;
            bool AllowErase = false;
            string leftToolName = string.Empty;
            string sourceFile = string.Empty;
            string hwComposFile = string.Empty;
            string technicalKey = string.Empty;
            string orderCodeIED = string.Empty;
            string orderCodePcm = string.Empty;

            allowedToExportConfigFilesToDisc = AllowConfigurationWriteToLocalDisk(nso);

            List<ConfigurationDataType> datasToWrite = new List<ConfigurationDataType>();

            CommunicationHelper communicator = new CommunicationHelper(nso);

            // verify Export config file path
            if (allowedToExportConfigFilesToDisc)
            {
                // Any failure in this block, including the user answering No, is logged and
                // rethrown as a new operationCanceled exception by the catch below.
                try
                {
                    object obj = null;
                    string exportConfigFileDirBeforeVerification = String.Empty;
                    if (PCMNavigatorStructureObjectExtensions.TryGetPropertyValue(nso, "ExportConfigurationDirectoryPath", ref obj))
                    {
                        exportConfigFileDirBeforeVerification= (string)obj;
                    }                    
                    var confLocation = exportConfigFileDirBeforeVerification;                    
                    var exportConfigFileDir = confLocation;
                    // The expected layout is <export dir>\<RSO caption>\<SCLTechnicalKey>_<IED
                    // caption>; the last one or two path sections decide how much of it is
                    // appended.
                    var rsoCaption = ConPackUtilitiesRIO.GetParentNso(nso, DataStructureObjectType.RSO).Caption;
                    var scdTK = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();
                    var iedCaption = nso.Caption;
                    var iedScdTK = scdTK + "_" + iedCaption;

                    // Spliting given path
                    var confLocationSplit = confLocation.Split(Path.DirectorySeparatorChar);
                    // Getting last path section
                    var lastSection = confLocationSplit[confLocationSplit.Length - 1];

                    // Boolean comparisons for path verification
                    if (lastSection.Equals(rsoCaption, StringComparison.InvariantCultureIgnoreCase)) {
                        // Path ends in the RSO caption R: K_C is appended, e.g. ...\R becomes
                        // ...\R\K_C, where K is the SCLTechnicalKey and C the IED caption.
                        exportConfigFileDir = Path.Combine(confLocation, iedScdTK);
                    }
                    else if (lastSection.Equals(iedScdTK, StringComparison.InvariantCultureIgnoreCase)) {
                        // Path ends in K_C: it is kept when the section before is R; otherwise
                        // R\K_C is appended, e.g. ...\X\K_C becomes ...\X\K_C\R\K_C.
                        if (confLocationSplit.Length >= 2)
                        {
                            var secondLastSection = confLocationSplit[confLocationSplit.Length - 2];
                            if (!secondLastSection.Equals(rsoCaption, StringComparison.InvariantCultureIgnoreCase))
                            {
                                exportConfigFileDir = Path.Combine(confLocation, rsoCaption, iedScdTK);
                            }
                        }
                        else {
                            // A path of a single section equal to K_C also gets R\K_C appended.
                            exportConfigFileDir = Path.Combine(confLocation, rsoCaption, iedScdTK);
                        }
                    }
                    else {
                        // Any other ending, e.g. ...\Exports, becomes ...\Exports\R\K_C.
                        exportConfigFileDir = Path.Combine(confLocation, rsoCaption, iedScdTK);
                    }

                    // The archive is named after the Dso IP property value, e.g. a value V gives
                    // <resolved dir>\V.zip.
                    var IPfinal = Path.Combine(exportConfigFileDir, string.Concat((string)nso.Dso.GetPropertyValue("IP"), ".zip"));

                    // this won't override, hence adding line to check for file existance
                    var existingFs = string.Empty;
                    if (File.Exists(IPfinal)) {
                        if (string.IsNullOrEmpty(existingFs)) {
                            existingFs += Path.GetFileName(IPfinal);
                        } else {
                            existingFs += "\n" + Path.GetFileName(IPfinal);
                        }
                    }

                    // Only an existing zip raises the overwrite question; answering No ends the
                    // transaction.
                    if (!string.IsNullOrEmpty(existingFs))
                    {
                        var confResult = MessageBox.Show(string.Format(Dyn_TransactionDispatcher.duplicateConfFiles, existingFs), "", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (confResult == DialogResult.No)
                        {
                            new PCMToolMessage(Dyn_TransactionDispatcher.ExportConfigFilesFailed + Dyn_TransactionDispatcher.operationCanceled, Logging.Category.Debug);
                            throw new CommonReadWriteException(resourceManager.GetString("operationCanceled"), CommonReadWriteException.ExceptionSeverity.Transaction);
                        }
                    }
                    // Writes back confLocation, the directory as read from the property.
                    PCMNavigatorStructureObjectExtensions.SetPropertyValue(nso, "ExportConfigurationDirectoryPath", typeof(string), confLocation);
                    new PCMToolMessage(string.Format(Dyn_TransactionDispatcher.ExportConfigDir, confLocation), Logging.Category.Debug);
                }
                catch (Exception ex)
                {
                    new PCMToolMessage(Dyn_TransactionDispatcher.ExportConfigFilesFailed + ex.Message, Logging.Category.Debug);
                    new PCMToolMessage(Dyn_TransactionDispatcher.ExportConfigFilesFailed + Dyn_TransactionDispatcher.operationCanceled, Logging.Category.Error);
                    throw new CommonReadWriteException(resourceManager.GetString("operationCanceled"), CommonReadWriteException.ExceptionSeverity.Transaction);
                }
            }

            // End of Export Conf setting

            Version iedVersion = null;
            iedNso = nso;
            // Any running LocalTool sets breaker. Their captions are joined with a comma and line
            // break for the warning.
            foreach (IPCMTool runningTool in nso.Kernel.GetRunningTools(nso))
            {
                if (runningTool.Type == PCMToolType.LocalTool)
                {
                    breaker = true;

                    if (String.Compare(leftToolName, string.Empty, StringComparison.InvariantCultureIgnoreCase) == 0)
                        leftToolName = runningTool.Caption;
                    else
                        leftToolName = leftToolName + ",\n" + runningTool.Caption;
                }
            }

            // When this check passes because of local-disk mode, breaker stays true until the
            // validation step below reassigns it.
            if (breaker && !ConPackUtilitiesRIO.AllowConfigurationWriteToLocalDisk(nso))
            {
                MessageBox.Show(resourceManager.GetString("openToolMsgOne") + " \"" + nso.Dso.GetPropertyValue("Caption").ToString() + "\" :\n\n\r" + leftToolName + ".\n\n" + resourceManager.GetString("openToolMsgTwo"),
                    resourceManager.GetString("iedWrite"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                throw new CommonReadWriteException(resourceManager.GetString("deviceOffline"), CommonReadWriteException.ExceptionSeverity.Transaction);
            }

            // Here null and false both count as offline, unlike in BeginReadTransaction. Offline
            // is allowed only in local-disk mode.
            orderNumbersMatch = communicator.IsDeviceOnline(nso);
            iedVersion = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(nso));
            if ((orderNumbersMatch == null || orderNumbersMatch == false))
            {
                if (!allowedToExportConfigFilesToDisc)
                {
                    breaker = true;
                    throw new CommonReadWriteException(resourceManager.GetString("deviceOffline"), CommonReadWriteException.ExceptionSeverity.Transaction);
                }

                // writeMoment by version: 1.6 or later gives 4, and exactly 1.5 gives 3. Anything
                // else gives 2, including 1.5.0 and 1.5.1, because Version equality also compares
                // the build part.
                if (iedVersion >= new Version(1, 6))
                    writeMoment = 4;
                else if (iedVersion == new Version(1, 5))
                    writeMoment = 3;
                else
                    writeMoment = 2;
            }
            else
            {
                if (iedVersion >= new Version(1, 6))
                    writeMoment = 4;
                else if (iedVersion == new Version(1, 5))
                    writeMoment = 3;
                else
                    writeMoment = 2;
            }




            try
            {
                // Marks the read/write as ongoing; Commit and CancelTransaction clear the mark.
                ConPackUtilitiesRIO.SetCRWOngoing(nso, true);
                if (allowedToExportConfigFilesToDisc)
                {
                    // Local-disk mode skips every device check and only validates the project
                    // configuration.
                    breaker = !ConPackUtilitiesRIO.IsValidConfiguration(nso);
                }
                else
                {
                    if (orderNumbersMatch != null && orderNumbersMatch == true && orderNumbersMatch != null)
                    {
                        orderCodePcm = "";
                        orderCodeIED = "";
                        technicalKey = "";
                        sourceFile = "";
                        var sclVersion = Scl61850Editions.None;
                        // A session is begun only on this online path.
                        communicator.BeginSession(nso);
                        sourceFile = ConPackUtilitiesRIO.GetADFilePath(nso);
                        sourceFile = Path.Combine(Path.GetDirectoryName(sourceFile), CONFIG_REMOTEFILE);
                        try
                        {
                            AllowErase = communicator.OpenFTPConnection(nso, ref userName, ref passwd, ConPackUtilitiesRIO.ConnPackDispatcher.ConnectivityServer, false);
                            // Login failure: the saved credentials are removed and the write stops
                            // through breaker.
                            if (!AllowErase)
                            {
                                conpackUtilities.RemoveIedUserPassword(nso, _tableName, _userNameProp, _passwdProp);
                                breaker = true;
                            }
                            else
                            {
                                conpackUtilities.SaveIedUserPassword(nso, _tableName, _userNameProp, _passwdProp, userName, passwd);
                                SclEdition.ReadIedSclEdition(nso, out sclVersion);
                                nso.SetSclEdition(sclVersion, Of.Device);
                                if (communicator != null)
                                {
                                    communicator.FTPClose();
                                }
                                conpackUtilities.DownloadHWComposFile(nso, out hwComposFile);
                                bool resultModuleMismatch = conpackUtilities.IsModuleMismatch(hwComposFile);
                                orderCodePcm = conpackUtilities.GetOrderCodeFrmHWCompos(nso, hwComposFile);
                                // An empty order code skips every check below, so breaker stays
                                // false and the write proceeds.
                                if (String.Compare(orderCodePcm, string.Empty, StringComparison.InvariantCultureIgnoreCase) != 0)
                                {
                                    if (nso.Dso.HasProperty("OrderCode"))
                                        orderCodeIED = ConPackUtilitiesRIO.GetOrderCodePropertyValue(nso);

                                    AllowErase = communicator.ReadFileFromIED(nso, sourceFile, userName, passwd, false);
                                    // No configuration file on the device: this is accepted only
                                    // when SCLTechnicalKey is RIO1, compared case-insensitively.
                                    // Otherwise the user is asked to set RIO1 and the write stops.
                                    if (!AllowErase)
                                    {
                                        if (nso.Dso.HasProperty("SCLTechnicalKey"))
                                        {
                                            if (String.Compare(nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString(), "RIO1", StringComparison.InvariantCultureIgnoreCase) != 0)
                                            {
                                                MessageBox.Show(string.Format(resourceManager.GetString("errorMsgNoConfigSetTK"), "RIO1"), resourceManager.GetString("iedWrite"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                                                new PCMToolMessage(string.Format(resourceManager.GetString("errorMsgNoConfigSetTK"), "RIO1"), Logging.Category.Debug);
                                                breaker = true;
                                                // Caught by the catch below, which only logs it.
                                                // breaker, already true, produces the
                                                // confsDidNotMatch exception afterwards.
                                                throw new CommonReadWriteException(string.Format(resourceManager.GetString("errorMsgNoConfigSetTK"), "RIO1"), CommonReadWriteException.ExceptionSeverity.None);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        iedVersion = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(nso));
                                        // Below 1.2, a module mismatch is accepted only with
                                        // technical key RIO1, compared case-sensitively here;
                                        // without a module mismatch the technical-key check
                                        // decides. From 1.2, a technical-key mismatch also sets
                                        // breaker directly.
                                        if (iedVersion < new Version(1, 2))
                                        {
                                            if (resultModuleMismatch)
                                            {
                                                if (nso.Dso.HasProperty("SCLTechnicalKey"))
                                                {
                                                    if (String.Compare(nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString(), "RIO1") != 0)
                                                    {
                                                        MessageBox.Show(string.Format(resourceManager.GetString("errorMsgInvalConfSetTK"), "RIO1"), resourceManager.GetString("iedWrite"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                                                        new PCMToolMessage(string.Format(resourceManager.GetString("errorMsgInvalConfSetTK"), "RIO1"), Logging.Category.Debug);
                                                        breaker = true;
                                                        throw new CommonReadWriteException(string.Format(resourceManager.GetString("errorMsgNoConfigSetTK"), "RIO1"), CommonReadWriteException.ExceptionSeverity.None);
                                                    }
                                                    // AllowErase is reused as the technical-key mismatch
                                                    // flag; clearing it lets the RIO1 case pass the next
                                                    // check.
                                                    AllowErase = false;
                                                }
                                            }
                                            else
                                            {
                                                AllowErase = conpackUtilities.IsTechnicalKeyMismatch(nso, out technicalKey);
                                            }
                                        }
                                        else
                                        {
                                            AllowErase = conpackUtilities.IsTechnicalKeyMismatch(nso, out technicalKey);
                                            if (AllowErase)
                                                breaker = true;
                                        }
                                    }
                                    // An order-code or technical-key mismatch shows one error,
                                    // with order code taking precedence, and stops the write.
                                    if (conpackUtilities.IsOrderCodeMismatch(nso, orderCodePcm) || AllowErase)
                                    {
                                        DialogResult checkResult = DialogResult.No;
                                        if (conpackUtilities.IsOrderCodeMismatch(nso, orderCodePcm))
                                        {
                                            checkResult = MessageBox.Show(resourceManager.GetString("configurationMismatch"), resourceManager.GetString("iedWrite"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                                        }
                                        else if (AllowErase)
                                        {
                                            checkResult = MessageBox.Show(resourceManager.GetString("technicalKeyMismatch"), resourceManager.GetString("iedWrite"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                                        }
                                        breaker = true;
                                    }
                                    // Remaining checks, in order: the parameterless order-code
                                    // check, then IsValidConfiguration.
                                    if (!breaker)
                                    {
                                        if (conpackUtilities.IsOrderCodeMismatch(nso))
                                            breaker = true;
                                        if (!breaker)
                                            breaker = !ConPackUtilitiesRIO.IsValidConfiguration(nso);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            new PCMToolMessage("Matching order numbers failed. " + ex.Message, Logging.Category.Debug, string.Empty, nso.Caption, this);
                        }
                        finally
                        {
                            // Deletes the downloaded HW composition file on every exit from the
                            // online checks.
                            if (File.Exists(hwComposFile))
                                File.Delete(hwComposFile);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures outside the inner try, such as path or session errors, are reported as
                // a communication problem and stop the write.
                new PCMToolMessage(ex.Message, Logging.Category.Warning, string.Empty, nso.Caption, this);
                MessageBox.Show(resourceManager.GetString("orderNumberReadFailed") + "\n" + resourceManager.GetString("checkCommSettings"), resourceManager.GetString("orderNumberReadFailed"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                breaker = true;
            }
            // In local-disk mode an export-failed line is logged before the common exception is
            // thrown.
            if (breaker)
            {
                if (allowedToExportConfigFilesToDisc)
                {
                    new PCMToolMessage(Dyn_TransactionDispatcher.ExportConfigFilesFailed + Dyn_TransactionDispatcher.operationCanceled, Logging.Category.Error);
                }
                throw new CommonReadWriteException(resourceManager.GetString("confsDidNotMatch"), CommonReadWriteException.ExceptionSeverity.Transaction);
            }

            // Job order for a write is SCL, then optional Reference and Application, then CDS.
            // E.g. version 1.5 gives SCL, Application, CDS with writeMoment 3, so the file is sent
            // on the third JobReady call.
            datasToWrite.Add(ConfigurationDataType.SCL);
            iedVersion = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(nso));
            try
            {
                if (nso.Kernel.GetToolDescriptorInstance("ACTGraphicalLayoutReadWrite") != null || nso.Kernel.GetToolDescriptorInstance("ACTMain") != null)
                {
                    if (iedVersion >= new Version(1, 6))
                    {
                        if (IsToolApplicable(GetObjectTools(nso), "ACTMain"))
                        {
                            datasToWrite.Add(ConfigurationDataType.Reference);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("BeginWriteTransaction : " + ex.Message, Logging.Category.Debug);
            }

            if (iedVersion >= new Version(1, 5))
                datasToWrite.Add(ConfigurationDataType.Application);

            datasToWrite.Add(ConfigurationDataType.CDS);

            this.isRead = false;

            // The edition prompt is skipped in local-disk mode, where this method reads no device
            // edition.
            if (!allowedToExportConfigFilesToDisc)
            {
                Scl61850Editions devEd = nso.GetSclEdition(Of.Device);
                Scl61850Editions pcmEd = nso.GetSclEdition(Of.Pcmt);
                if (pcmEd != devEd)
                {
                    if (devEd != Scl61850Editions.None)
                    {
                        // Cancel, the default button, aborts the write with writeCanceled.
                        var writeResult = MessageBox.Show($"{resourceManager.GetString("sclEditionsDifferentWrite")}\n\n{resourceManager.GetString("ied")}:\t{devEd.ToString()}\n{resourceManager.GetString("pcm")}:\t{pcmEd.ToString()}\n\n{resourceManager.GetString("wantToContinue")}", resourceManager.GetString("DifferentSclEditions"), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                        if (writeResult == DialogResult.Cancel)
                        {
                            throw new CommonReadWriteException(resourceManager.GetString("writeCanceled"), CommonReadWriteException.ExceptionSeverity.Transaction);
                        }
                    }
                }
            }
            return datasToWrite.ToArray();
        }


        /// <summary>
        /// Linear, case-sensitive search of the tool names. A null array or a null entry throws
        /// inside the try, which logs it and yields false.
        /// </summary>
        private bool IsToolApplicable(string[] ObjectTools, string strToolName)
        {
            bool isToolApplicable = false;
            try
            {

                for (int i = 0; i < ObjectTools.Length; i++)
                {
                    if (ObjectTools[i].Equals(strToolName))
                    {
                        isToolApplicable = true;
                        break;
                    }

                }
            }
            catch (Exception ex)
            {
                new Utility.Exceptions.PCMToolMessage("Failed to verify whether tool exist. " + ex.Message,
                    Logging.Category.Debug, "", "", this);
            }
            return isToolApplicable;
        }

        /// <summary>
        /// The as cast gives null for an object type that does not implement IPCMObjectType_v3, and
        /// the call then throws; both callers here catch that and leave Reference out.
        /// </summary>
        public string[] GetObjectTools(IPCMNavigatorStructureObject nso)
        {
            return (nso.PCMObjectType as IPCMObjectType_v3).GetObjectTools(nso);
        }

        /// <summary>
        /// True when the frame version is at least 2.8 and the device order-code version starts
        /// with 'A'. An empty order code is replaced by "XX", so order[0] cannot fail.
        /// </summary>
        private bool Is_M8_pcm_ied_version(IPCMNavigatorStructureObject nso)
        {
            Version pcmver;
            string order;
            try
            {
                pcmver = nso.Kernel.PCMFrameVersion;
                order = ConPackUtilitiesRIO.GetOrderCodeVersion(nso);
                if (order == "")
                    order = "XX";
                // E.g. frame 2.8 or 3.0 with an order version starting with A gives true; frame
                // 2.7, or an order version starting with another letter, gives false.
                if (((pcmver.Major == 2 && pcmver.Minor >= 8) || pcmver.Major > 2) && (order[0] == 'A'))
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                new PCMToolMessage(String.Format("Is_M8)pcm_ied_version : {0}", ex.Message), Logging.Category.Debug);
            }
            return false;
        }


        /// <summary>
        /// Leaves breaker set, so the next Commit returns false without reading or writing. It also
        /// clears the ongoing mark and, when nso is given, removes the saved credentials. It always
        /// returns true.
        /// </summary>
        public bool CancelTransaction(IPCMNavigatorStructureObject nso)
        {
            ConPackUtilitiesRIO.SetCRWOngoing(nso, false);
            breaker = true;
            if (nso != null) { conpackUtilities.RemoveIedUserPassword(nso, _tableName, _userNameProp, _passwdProp); }
            return true;
        }

        /// <summary>
        /// Ends the transaction begun by a Begin*Transaction call. A pending breaker cancels it,
        /// and a read runs ReadConfigurationFromIED. For a write, the file was already sent from
        /// JobReady; Commit copies the communication parameters into the Dso IP properties. It then
        /// checks that the device reconnected and accepted the configuration, restoring the old
        /// properties on failure. After a successful local-disk write it zips the export and
        /// reports its path.
        /// </summary>
        public bool Commit(IPCMNavigatorStructureObject nso)
        {
            Int64 wholeCommitCounter = DateTime.Now.Ticks;
            timerCounter = DateTime.Now.Ticks;
            wholeTimeCounter = DateTime.Now.Ticks;
            string file = String.Empty;
            string readFile = String.Empty;
            string password = String.Empty;
            string orderCodeIed = String.Empty;
            bool isSuccessful = false;
            bool fileEdited = false;
            string tempFilename = string.Empty;

            // Clearing the flag leaves the instance usable for the next transaction.
            if (breaker)
            {
                breaker = false;
                ConPackUtilitiesRIO.SetCRWOngoing(nso, false);
                return false;
            }
            new PCMToolMessage("TIME CONSUMPTION: Starting Commit.", Logging.Category.Debug);
            if (isRead)
            {
                isSuccessful = ReadConfigurationFromIED(nso);
                ConPackUtilitiesRIO.SetCRWOngoing(nso, false);
            }
            else
            {
                #region Write IP params to device file
                try
                {
                    #region IP, IP Sub, IP gateway
                    try
                    {
                        // Skipped in local-disk mode. Each property present on the Dso is
                        // overwritten only when its text differs case-insensitively from the
                        // field. readFile, password and orderCodeIed keep the previous IP,
                        // IP-SUBNET and IP-GATEWAY values for the restore in finally.
                        if (!allowedToExportConfigFilesToDisc)
                        {
                            if (nso.Dso.HasProperty("IP"))
                            {
                                readFile = nso.Dso.GetPropertyValue("IP").ToString();
                                if (String.Compare(readFile, this.rearPortIP, StringComparison.InvariantCultureIgnoreCase) != 0)
                                {
                                    nso.Dso.SetPropertyValue("IP", this.rearPortIP);
                                    fileEdited = true;
                                }
                            }

                            if (nso.Dso.HasProperty("IP-SUBNET"))
                            {
                                password = nso.Dso.GetPropertyValue("IP-SUBNET").ToString();
                                if (String.Compare(password, this.subnet, StringComparison.InvariantCultureIgnoreCase) != 0)
                                {
                                    nso.Dso.SetPropertyValue("IP-SUBNET", this.subnet);
                                    fileEdited = true;
                                }

                            }

                            if (nso.Dso.HasProperty("IP-GATEWAY"))
                            {
                                orderCodeIed = nso.Dso.GetPropertyValue("IP-GATEWAY").ToString();
                                if (String.Compare(orderCodeIed, this.gatewayAddress, StringComparison.InvariantCultureIgnoreCase) != 0)
                                {
                                    nso.Dso.SetPropertyValue("IP-GATEWAY", this.gatewayAddress);
                                    fileEdited = true;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure while setting the properties returns false at once. fileEdited
                        // is false, so the outer finally does not restore but still clears the
                        // ongoing mark.
                        fileEdited = false;
                        new PCMToolMessage("Commit: " + ex.Message, Logging.Category.Debug);
                        new PCMToolMessage(String.Format(resourceManager.GetString("UnableToChangeCommunicationParameter"), this.rearPortIP), Logging.Category.Error);
                        conpackUtilities.RemoveIedUserPassword(nso, _tableName, _userNameProp, _passwdProp);
                        return false;
                    }
                    #endregion

                    // Device mode: success needs the device reachable after the write and
                    // reporting the configuration as accepted. Only then is the project edition
                    // recorded as the device edition.
                    if (!ConPackUtilitiesRIO.AllowConfigurationWriteToLocalDisk(nso))
                    {
                        isSuccessful = ConPackUtilitiesRIO.IsIEDConnectedAfterWrite(nso);
                        if (isSuccessful)
                        {
                            isSuccessful = conpackUtilities.IsConfigurationAcceptedByDevice(nso);
                            if (isSuccessful)
                            {
                                nso.SetSclEdition(nso.GetSclEdition(Of.Pcmt), Of.Device);
                                isSuccessful = true;
                                new PCMToolMessage(resourceManager.GetString("IEDRebootSuccess"), Logging.Category.Information);
                            }
                            else
                            {
                                isSuccessful = false;
                                new PCMToolMessage(resourceManager.GetString("IEDRebootUnsuccess"), Logging.Category.Error);
                            }
                        }
                        else
                            new PCMToolMessage(resourceManager.GetString("communicationFailedAfterWriteOperation"), Logging.Category.Error);
                    }
                    else
                    {
                        // Local-disk mode counts as success and records the project edition as the
                        // device edition.
                        isSuccessful = true;
                        nso.SetSclEdition(nso.GetSclEdition(Of.Pcmt), Of.Device);
                    }
                }
                catch (Exception ex)
                {
                    isSuccessful = false;
                    if (!allowedToExportConfigFilesToDisc)
                    {
                        new PCMToolMessage(resourceManager.GetString("IEDRebootUnsuccess"), Logging.Category.Error);
                        new PCMToolMessage(ex.Message, Logging.Category.Debug);
                    }
                }
                finally
                {
                    // Undo the property changes when the write did not succeed, e.g. an IP changed
                    // from A to B is set back to A.
                    if (!isSuccessful && fileEdited)
                    {
                        if (nso.Dso.HasProperty("IP"))
                            nso.Dso.SetPropertyValue("IP", readFile);
                        if (nso.Dso.HasProperty("IP-SUBNET"))
                            nso.Dso.SetPropertyValue("IP-SUBNET", password);
                        if (nso.Dso.HasProperty("IP-GATEWAY"))
                            nso.Dso.SetPropertyValue("IP-GATEWAY", orderCodeIed);
                    }
                    ConPackUtilitiesRIO.SetCRWOngoing(nso, false);
                }
                #endregion
            }

            if (File.Exists(file))
                File.Delete(file);

            // Elapsed time of the whole Commit in ms, measured from wholeTimeCounter set on entry.
            wholeCommitCounter = DateTime.Now.Ticks;
            wholeCommitCounter -= wholeTimeCounter;
            wholeCommitCounter /= 10000;
            timerCounter = 0;
            wholeTimeCounter = 0;
            new PCMToolMessage("TIME CONSUMPTION: Commit ready. Took " + wholeCommitCounter + "ms.", Logging.Category.Debug);

            // Saved credentials are removed after every Commit that gets past the breaker check,
            // whether read or write.
            conpackUtilities.RemoveIedUserPassword(nso, _tableName, _userNameProp, _passwdProp);

            // Only a successful write in local-disk mode continues; reads, failures and device
            // writes return isSuccessful here.
            if (!(isSuccessful && allowedToExportConfigFilesToDisc) || isRead)
                return isSuccessful;

            var readFileLoc = ConPackUtilitiesRIO.GetExportConfigFilesDirectory(nso);
            CommunicationHelper communicator = new CommunicationHelper(nso);
            var bOnline = communicator.IsDeviceOnline(nso);
            // The HW composition file is downloaded only when IsDeviceOnline returns an explicit
            // true.
            if (bOnline == true)
            {
                conpackUtilities.DownloadHWComposFile(nso, out tempFilename);
            }
            // A false from ZipCompress returns true without the success message.
            if (!ConPackUtilitiesRIO.ZipCompress(nso))
                return true;

            //formating foldername
            var parentRSOCaption = ConPackUtilitiesRIO.GetParentNso(nso, DataStructureObjectType.RSO).Caption;
            // The reported archive path is <export dir>\<RSO caption>.zip.
            var zippedFile = Path.Combine(readFileLoc, parentRSOCaption + ".zip");
            new PCMToolMessage(string.Format(Dyn_TransactionDispatcher.ExportConfigFilesSuccess, zippedFile), Logging.Category.Information, String.Empty, nso.Caption);
            return true;
        }

        /// <summary>
        /// Called after each job the caller runs from the returned list. It logs the time since the
        /// previous stamp, with a label chosen by jobCounter values 0, 1 and 2. During a write,
        /// when jobCounter equals writeMoment, it runs WriteConfigurationToIED. Otherwise it only
        /// increments the counter.
        /// </summary>
        public void JobReady(IPCMNavigatorStructureObject nso)
        {
            Int64 tempTimer = DateTime.Now.Ticks;

            tempTimer = tempTimer - timerCounter;
            tempTimer = tempTimer / 10000;
            timerCounter = DateTime.Now.Ticks;

            bool isWritten = false;
            if ((jobCounter == 0))
                new PCMToolMessage("TIME CONSUMPTION: Application data job ready. Took " + tempTimer + "ms.", Logging.Category.Debug);

            if ((jobCounter == 1))
                new PCMToolMessage("TIME CONSUMPTION: SCL data job ready. Took " + tempTimer + "ms.", Logging.Category.Debug);

            if ((jobCounter == 2))
                new PCMToolMessage("TIME CONSUMPTION: Parameter data job ready. Took " + tempTimer + "ms.", Logging.Category.Debug);

            // The counter is incremented before the write, so it advances even if the write
            // throws. A false result aborts the transaction with writeCanceled.
            if (!this.isRead && jobCounter == writeMoment)
            {
                ConPackUtilitiesRIO commonRIO = new ConPackUtilitiesRIO();
                jobCounter++;
                isWritten = false;
                isWritten = WriteConfigurationToIED(nso);

                if (!isWritten)
                    throw new CommonReadWriteException(resourceManager.GetString("writeCanceled"), CommonReadWriteException.ExceptionSeverity.Transaction);
            }
            else
                jobCounter++;

        }

        /// <summary>
        /// Merges the device's configuration into the project during Commit of a read. It confirms
        /// the saved credentials still log in and copies the tACT element from the configuration
        /// file into the SCL document. It then rewrites ExtRefs and client references and, if
        /// ExtRefs were found, rebuilds every GOOSE receive connection. It returns false on a login
        /// failure or a GOOSE-step failure, and otherwise the result of AddClientReferencesToFile.
        /// </summary>
        private bool ReadConfigurationFromIED(IPCMNavigatorStructureObject nso)
        {
            bool writeLogic = true;
            XmlNode clonedNode = null;
            XmlAttribute attributeClone;
            List<ExtRefObject> links = new List<ExtRefObject>();
            List<ExtRefObject> extrefInfo = new List<ExtRefObject>();
            Int64 tempTimer = DateTime.Now.Ticks;

            timerCounter = DateTime.Now.Ticks;

            new PCMToolMessage("TIME CONSUMPTION: This was common read.", Logging.Category.Debug);

            ConPackUtilitiesRIO utils = new ConPackUtilitiesRIO();
            CommunicationHelper communicator = new CommunicationHelper(nso);
            string username = string.Empty;
            String passwd = String.Empty;

            // Credentials come from the table filled by SaveIedUserPassword in
            // BeginReadTransaction; missing properties leave them empty.
            if (nso.Dso.HasProperty(_userNameProp, _tableName))
                username = Convert.ToString(nso.Dso.GetPropertyValue(_userNameProp, _tableName));
            if (nso.Dso.HasProperty(_passwdProp, _tableName))
                passwd = Convert.ToString(nso.Dso.GetPropertyValue(_passwdProp, _tableName));

            // The connection only proves the device still accepts the login and is closed straight
            // away.
            bool connSuccess = communicator.OpenFTPConnection(nso, ref username, ref passwd, ConPackUtilitiesRIO.ConnPackDispatcher.ConnectivityServer, false);
            if (!connSuccess)
            {
                new PCMToolException(resourceManager.GetString("OfflineIedReRead"), Logging.Category.Error);
                return false;
            }
            else
            {
                if (communicator != null)
                {
                    communicator.FTPClose();
                }
            }



            string readFileName = "";
            readFileName = ConPackUtilitiesRIO.GetConfigurationFilePath(nso);

            string outputFileName = "";
            outputFileName = ConPackUtilitiesRIO.GetSCLFilePath(nso);

            // The project's SCL file is the document that gets modified; readFileName, the
            // configuration file, is only read.
            System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
            xmlDocument.Load(outputFileName);
            string adSavedFile = ConPackUtilitiesRIO.GetADFilePath(nso);
            string xPath = "";
            XmlNode tempNode = null;
            bool signalConnected = false;
            bool isSameFile = false;
            bool errorPathExist = false;

            xPath = "/SCL/IED/*[@type = 'tACT']";
            try
            {
                // Indexing [0] throws when the configuration file has no tACT element. The catch
                // logs this, and the read continues without the copy.
                tempNode = XMLHandler.GetXPathNodes(readFileName, xPath)[0];
                if (tempNode != null)
                {
                    // The copy is built in the target document. It keeps the same prefix and local
                    // name and takes the parent's namespace. Only the first attribute is copied,
                    // and the inner XML is copied with the last child emptied by RemoveAll,
                    // children and attributes alike.
                    clonedNode = xmlDocument.CreateElement(tempNode.Prefix, tempNode.LocalName, tempNode.ParentNode.NamespaceURI);
                    attributeClone = xmlDocument.CreateAttribute(tempNode.Attributes[0].Prefix, tempNode.Attributes[0].LocalName, tempNode.Attributes[0].NamespaceURI);
                    attributeClone.Value = tempNode.Attributes[0].Value;
                    clonedNode.InnerXml = tempNode.InnerXml;
                    clonedNode.LastChild.RemoveAll();
                    clonedNode.Attributes.Append(attributeClone);
                    // The copy is inserted after the document's first tACT element, then that
                    // first match is removed. The original still comes first in document order, so
                    // the copy takes its place.
                    XMLHandler.GetXPathNodes(xmlDocument, xPath)[0].ParentNode.InsertAfter(clonedNode, XMLHandler.GetXPathNodes(xmlDocument, xPath)[0]);
                    XMLHandler.GetXPathNodes(xmlDocument, xPath)[0].ParentNode.RemoveChild(XMLHandler.GetXPathNodes(xmlDocument, xPath)[0]);
                }
            }
            catch (Exception ex2)
            {
                new PCMToolMessage("Attaching tACT failed. " + ex2.Message, Logging.Category.Debug);
            }

            timerCounter = DateTime.Now.Ticks;
            new PCMToolMessage("TIME CONSUMPTION: Starting file modification.", Logging.Category.Debug);

            //Remove extrefs and building extref global list
            try
            {
                // extrefInfo receives the ExtRef descriptions used for GOOSE matching below. If
                // GetLinksFromExtRefs throws, it stays empty and the GOOSE step is skipped.
                links = utils.GetLinksFromExtRefs(readFileName, out extrefInfo);
                utils.WriteExtRefsToFile(nso, links, ref xmlDocument);
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Attaching Extrefs failed. " + ex.Message, Logging.Category.Debug);
                writeLogic = false;
            }

            try
            {
                // writeLogic is assigned outright here. This result, or false if the call throws,
                // is what the method returns unless the GOOSE step returns early.
                writeLogic = utils.AddClientReferencesToFile(ref xmlDocument, nso);
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Attaching Client references failed. " + ex.Message, Logging.Category.Debug);
                writeLogic = false;
            }

            new PCMToolMessage("Saved read file in " + ConPackUtilitiesRIO.GetDeviceFilePath(nso), Logging.Category.Debug);

            tempTimer = DateTime.Now.Ticks;
            tempTimer -= timerCounter;
            tempTimer /= 10000;
            timerCounter = DateTime.Now.Ticks;
            new PCMToolMessage("TIME CONSUMPTION: Time: ( " + timerCounter + " ) File modification ready. Took " + tempTimer + "ms.", Logging.Category.Debug);

            // Only when ExtRefs were found. Every GOOSE receive data attribute is disconnected
            // first, then reconnected for each ExtRef whose source IED name, LDInst, prefix plus
            // LNClass plus LNInst, DO and DA all match case-insensitively.
            if (extrefInfo.Count > 0)
            {
                signalConnected = false;
                errorPathExist = false;
                // Fetch conversion functions from AD file and add those to conversionFunctions List
                List<string> conversionFunctions = utils.GetConversionFunctions(ref xmlDocument);
                // A missing service shows up as an exception inside the try blocks below, which
                // return false.
                IPCMSCLDataServer sclDataServer = (IPCMSCLDataServer)nso.Kernel.GetServiceTool("SCLDataServer");
                IPCMConfigurationDataServer cds = (IPCMConfigurationDataServer)nso.Kernel.GetServiceTool("ConfigurationDataServer");
                List<IGooseReceiveIED> gooseIEDs = new List<IGooseReceiveIED>();
                IApplication cdsApp = null;
                try
                {
                    // The first application of the root IED object is the scope for every signal
                    // lookup.
                    cdsApp = cds.GetRootIEDObject(nso).Applications[0];
                }
                catch (Exception ex)
                {
                    new PCMToolMessage("Could not get application from CDS. " + ex.Message, Logging.Category.Debug);
                    return false;
                }
                // Keyed by a new GUID per connection and passed into each later
                // FindGooseLogicalSignal call.
                Dictionary<string, string[]> tempDictionary = new Dictionary<string, string[]>();
                // Fetch a tuple for each signal 
                // Each tuple has signal name , block name, block no as its members  
                string[] tempArray = null;
                try
                {
                    gooseIEDs = sclDataServer.GetGooseReceiveIEDs(nso.Dso, cdsApp);
                }
                catch (Exception ex)
                {
                    new PCMToolMessage("Could not get goose receive IEDs from SCLDS. " + ex.Message, Logging.Category.Debug);
                    return false;
                }

                foreach (IGooseReceiveIED intIED in gooseIEDs)
                {
                    foreach (IGooseReceiveLogicalDevice logicalD in intIED.LogicalDevices)
                    {
                        foreach (IGooseReceiveLogicalNode logicalN in logicalD.LogicalNodes)
                        {
                            foreach (IGooseReceiveDataObject logicalO in logicalN.DataObjects)
                            {
                                foreach (IGooseReceiveDataAttribute logicalA in logicalO.DataAttributes)
                                {
                                    //Disconnect all existing connections
                                    logicalA.DisconnectAll();

                                    foreach (ExtRefObject extref in extrefInfo)
                                    {
                                        // The LN test compares a concatenation, e.g. prefix P,
                                        // class GGIO and instance 1 must equal the LNName PGGIO1.
                                        if (String.Compare(extref.SourceSignal.IEDName, intIED.IEDName, StringComparison.InvariantCultureIgnoreCase) == 0 &&
                                            (String.Compare(extref.SourceSignal.LDInst, logicalD.LDInst, StringComparison.InvariantCultureIgnoreCase) == 0 &&
                                            String.Compare(extref.SourceSignal.Prefix + extref.SourceSignal.LNClass + extref.SourceSignal.LNInst, logicalN.LNName, StringComparison.InvariantCultureIgnoreCase) == 0)
                                            && (String.Compare(extref.SourceSignal.DOName, logicalO.DOIName, StringComparison.InvariantCultureIgnoreCase) == 0) &&
                                            (String.Compare(extref.SourceSignal.DAName, logicalA.DAIName, StringComparison.InvariantCultureIgnoreCase) == 0)
                                            )
                                        {
                                            if (!string.IsNullOrEmpty(extref.TargetSignal.IntAddr))
                                            {
                                                // intAddr must split into exactly eight
                                                // comma-separated fields (upper bound 7), e.g.
                                                // f0,f1,f2,B.S,f4,f5,C,f7. Field 3 is the signal and
                                                // must contain a dot, and field 6 is the logical
                                                // condition and must be non-empty. Any violation
                                                // returns false at once, keeping the connections
                                                // already made.
                                                string[] splitString = extref.TargetSignal.IntAddr.Split(',');

                                                if (splitString.GetUpperBound(0) != 7)
                                                {
                                                    new PCMToolMessage("Invalid intAddr parameter (" + extref.TargetSignal.IntAddr + ") in GRDA", Logging.Category.Debug);
                                                    return false;
                                                }
                                                string typeInformation = splitString[3];
                                                if (!typeInformation.Contains("."))
                                                {
                                                    new PCMToolMessage("Signal " + typeInformation + " in GRDA's intaddr parameter ambiguous", Logging.Category.Debug);
                                                    return false;
                                                }

                                                string logicalCondition = splitString[6];
                                                if (string.IsNullOrEmpty(logicalCondition))
                                                {
                                                    new PCMToolMessage("Could not find logical condition from intaddr.", Logging.Category.Debug);
                                                    return false;
                                                }
                                                isSameFile = false;
                                                ISignal nso3 = null;
                                                nso3 = utils.FindGooseLogicalSignal(cdsApp, typeInformation, logicalCondition, "", "", "", "", "", false, ref isSameFile, tempDictionary, null, conversionFunctions);
                                                // When the lookup sets isSameFile, the CDS is stored
                                                // after the loops.
                                                if (isSameFile)
                                                    errorPathExist = true;

                                                if (nso3 != null)
                                                {
                                                    try
                                                    {
                                                        // A failed connect is logged and skipped; it neither
                                                        // sets signalConnected nor records a tuple.
                                                        logicalA.Connect((IConnectableObject)nso3);
                                                        signalConnected = true;
                                                        tempArray = new string[3];
                                                        tempArray[0] = nso3.Name;
                                                        tempArray[1] = ((ICDSTypeDescriptor)nso3.FBlock.GetTypeDescriptor()).Name;
                                                        tempArray[2] = nso3.FBlock.InstanceNumber.ToString();
                                                        tempDictionary.Add(Guid.NewGuid().ToString(), tempArray);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        new PCMToolMessage("Connecting GRDA to ISignal failed! " + ex.Message, Logging.Category.Debug);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                try
                {
                    // The SCL data server is stored only if at least one connection was made.
                    if (signalConnected)
                        sclDataServer.Store(nso);
                    if (errorPathExist)
                        utils.StoreCDS(nso);
                }
                catch (Exception ex)
                {
                    new PCMToolMessage("SCLDS/CSD store failed! " + ex.Message, Logging.Category.Debug);
                    return false;
                }
            }
            utils.Unload_ad_docs(nso);
            tempTimer = DateTime.Now.Ticks;
            tempTimer -= timerCounter;
            tempTimer /= 10000;
            timerCounter = DateTime.Now.Ticks;

            new PCMToolMessage("TIME CONSUMPTION: Time: ( " + timerCounter + " )  SCL and CDS Load. Took " + tempTimer + "ms.", Logging.Category.Debug);
            return writeLogic;
        }

        /// <summary>
        /// Checks and adjusts the generated device file in place. The file must contain exactly
        /// three IED elements, e.g. two or four give ImproperFileStructure and false, plus at least
        /// one ConnectedAP whose iedName starts with SNTPServer. For each such SNTP server IED,
        /// access points other than the connected apName are removed and the file is saved. Any
        /// exception yields false, including a duplicate SNTP iedName rejected by Hashtable.Add.
        /// </summary>
        private bool IsValidConfigurationFile(ref string sclFileLocation)
        {
            System.Xml.XmlDocument xmlFile = new System.Xml.XmlDocument();
            string xpath = string.Empty;
            string xpathApName = string.Empty;
            Hashtable attachedSNTPServer = new Hashtable();
            XmlNodeList masterList = null;
            string iedName = string.Empty;
            try
            {
                xmlFile.Load(sclFileLocation);
                xpath = "/SCL/IED";
                masterList = XMLHandler.GetXPathNodes(xmlFile, xpath);
                if (masterList.Count == 3)
                {
                    //<ConnectedAP iedName='Contact_Input_10' apName='S1'>
                    xpathApName = "/SCL/Communication/SubNetwork/ConnectedAP";
                    masterList = XMLHandler.GetXPathNodes(xmlFile, xpathApName);
                    foreach (XmlNode item in masterList)
                    {
                        if (item.Attributes["iedName"].Value.StartsWith("SNTPServer", StringComparison.InvariantCultureIgnoreCase))
                            attachedSNTPServer.Add(item.Attributes["iedName"].Value, item.Attributes["apName"].Value);
                    }
                    if (attachedSNTPServer.Count != 0)
                    {
                        foreach (object item in attachedSNTPServer.Keys)
                        {
                            iedName = item.ToString();
                            xpath = "/SCL/IED[@name='" + iedName + "']/AccessPoint";
                            masterList = XMLHandler.GetXPathNodes(xmlFile, xpath);
                            // Deletes the access points of the SNTP servers that are not the connected one.
                            foreach (XmlNode member in masterList)
                            {
                                // Case-insensitive comparison with the connected apName, e.g. a
                                // connected S1 keeps access point S1 and removes S2.
                                if (!attachedSNTPServer[iedName].ToString().Equals(member.Attributes["name"].Value, StringComparison.InvariantCultureIgnoreCase))
                                    member.ParentNode.RemoveChild(member);
                            }
                            xmlFile.Save(sclFileLocation);
                            AddAccessPointToSNTPServer(ref xmlFile, item.ToString(), sclFileLocation);
                        }
                        return true;
                    }
                    else
                    {
                        new PCMToolMessage(resourceManager.GetString("NoConnectedAPNodes"), Logging.Category.Debug);
                        return false;
                    }
                }
                new PCMToolMessage(resourceManager.GetString("ImproperFileStructure"), Logging.Category.Debug);
                return false;
            }
            catch (Exception ex)
            {
                new PCMToolMessage(string.Format("{0}. Message : {1}", resourceManager.GetString("UnableToValidateConfFile"), ex.Message), Logging.Category.Debug);
                return false;
            }
        }

        /// <summary>
        /// Adds an AccessPoint only when the SNTP server IED element has no child nodes at all. The
        /// name comes from that IED's ConnectedAP apName, clock is set to true, and the file is
        /// saved. Errors are logged and rethrown, so IsValidConfigurationFile turns them into
        /// false.
        /// </summary>
        private void AddAccessPointToSNTPServer(ref XmlDocument targetXmlDoc, string strSNTP, string sclFileLocation)
        {
            string xPath = string.Empty;
            XmlNode node = null;
            XmlNode ap = null;
            XmlAttribute attribute = null;
            try
            {
                xPath = "/SCL/IED[@name='" + strSNTP + "']";
                node = XMLHandler.GetXPathNode(targetXmlDoc, xPath);
                if (node.ChildNodes.Count == 0)
                {
                    //Create Access Point node for SNTP Server IED
                    ap = targetXmlDoc.CreateNode(XmlNodeType.Element, "AccessPoint", null);
                    attribute = targetXmlDoc.CreateAttribute("name");
                    xPath = "/SCL/Communication/SubNetwork/ConnectedAP[@iedName='" + strSNTP + "']";
                    attribute.Value = XMLHandler.GetXPathNode(targetXmlDoc, xPath).Attributes["apName"].Value;
                    ap.Attributes.Append(attribute);
                    attribute = targetXmlDoc.CreateAttribute("clock");
                    attribute.Value = "true";
                    ap.Attributes.Append(attribute);
                    node.AppendChild(ap);
                    targetXmlDoc.Save(sclFileLocation);
                }
            }
            catch
            {
                new PCMToolMessage(resourceManager.GetString("UnableToAddAccessPoint"), Logging.Category.Debug);
                throw;
            }
        }



        /// <summary>
        /// Builds and sends the device file; JobReady calls it at writeMoment. It saves the SCL
        /// file as the device file and reads parameters from IOParams.xml. It then creates and
        /// validates the target file, waits, and fetches the device's current file so the user can
        /// review differences. Next come version-dependent GOOSE and IRF checks, then the MAC
        /// address is cleared in RioConf.xml and the configuration and IOParams.xml are uploaded,
        /// or copied in local-disk mode. Failures throw CommonReadWriteException.
        /// </summary>
        public bool WriteConfigurationToIED(IPCMNavigatorStructureObject nso)
        {
            bool sentOk = true;
            String username = ConPackUtilitiesRIO.FTP_USER_NAME;
            String passwd = ConPackUtilitiesRIO.FTP_PASSWORD;
            bool AllowErase = true;
            string orderCodePcm = string.Empty;
            List<ExtRefObject> links = new List<ExtRefObject>();
            List<ExtRefObject> extrefinfo = new List<ExtRefObject>();
            string message = string.Empty;
            string readFilePath = string.Empty;
            string sourceFile = string.Empty;
            string targetFile = string.Empty;
            bool tempOldDeviceFile = false;
            CommunicationHelper communicator = null;
            XmlDocument paramFile = null;
            FileInfo adFile = null;
            FileInfo paramsFileInfo = null;
            string testFile = string.Empty;
            string testFile2 = string.Empty;
            string xpath = "";
            bool readFromFTP = true;
            bool foundFile = false;
            XmlNode tempNode = null;
            Int64 tempTimer = DateTime.Now.Ticks;
            timerCounter = DateTime.Now.Ticks;

            Scl61850Editions sEd = nso.GetSclEdition(Of.Pcmt);
            Scl61850Editions dEd = nso.GetSclEdition(Of.Device);

            // A pending EndCRWProcess request is consumed here: the flag is reset and false is
            // returned, which JobReady turns into writeCanceled.
            if (ConPackUtilitiesRIO.EndCRWProcess)
            {
                ConPackUtilitiesRIO.EndCRWProcess = false;
                return sentOk = false;
            }
            new PCMToolMessage("TIME CONSUMPTION: This was common read.", Logging.Category.Debug);
            ConPackUtilitiesRIO utils = new ConPackUtilitiesRIO();
            readFilePath = ConPackUtilitiesRIO.GetConfigurationFilePath(nso);
            testFile = ConPackUtilitiesRIO.GetSCLFilePath(nso);
            paramFile = new XmlDocument();
            paramFile.Load(testFile);
            testFile2 = ConPackUtilitiesRIO.GetADFilePath(nso);
            new PCMToolMessage("TIME CONSUMPTION: This was common write.", Logging.Category.Debug);
            try
            {
                sentOk = utils.CheckIfCommunicationInSclFile(ref paramFile);
            }
            catch (Exception ex)
            {
                new PCMToolMessage(string.Concat("Attaching Extrefs failed. ", ex.Message), Logging.Category.Debug);
                sentOk = false;
                if (allowedToExportConfigFilesToDisc)
                {
                    new PCMToolMessage(Dyn_TransactionDispatcher.ExportConfigFilesFailed + Dyn_TransactionDispatcher.operationCanceled, Logging.Category.Error);
                }
                throw new CommonReadWriteException(resourceManager.GetString("commNotInitialized"), CommonReadWriteException.ExceptionSeverity.Transaction);
            }
            // A false check stops the write before anything is saved or sent.
            if (!sentOk)
            {
                paramFile = null;
                if (allowedToExportConfigFilesToDisc)
                {
                    new PCMToolMessage(Dyn_TransactionDispatcher.ExportConfigFilesFailed + Dyn_TransactionDispatcher.operationCanceled, Logging.Category.Error);
                }
                throw new CommonReadWriteException(resourceManager.GetString("commMissingFromConf"), CommonReadWriteException.ExceptionSeverity.Transaction);
            }
            // The project SCL document becomes the device file, which is the base for
            // CreateTargetFile.
            paramFile.Save(ConPackUtilitiesRIO.GetDeviceFilePath(nso));
            communicator = new CommunicationHelper(nso);
            XmlDocument paramCommandFile = new XmlDocument();

            try
            {
                adFile = new FileInfo(ConPackUtilitiesRIO.GetADFilePath(nso));
                paramsFileInfo = new FileInfo(Path.Combine(adFile.DirectoryName, IOPARAM_FILE_NAME));
                if (paramsFileInfo.Exists)
                {
                    paramCommandFile.PreserveWhitespace = false;
                    paramCommandFile.Load(paramsFileInfo.FullName);
                    // Children of the General position with id 0 are matched case-insensitively by
                    // name: eIp, eIpSubNet, eIpGateWay, eIpSNTPpri and eIpSNTPsec. Their text
                    // replaces the field values, which stay on the instance for Commit. An absent
                    // file or a read error keeps the current values.
                    xpath = "/IED/Position[@id = '0' and @type = 'General']";
                    // Set Communication Properties address related values                 
                    foreach (XmlNode node in XMLHandler.GetXPathNodes(paramCommandFile, xpath))
                    {
                        foreach (XmlNode item in node.ChildNodes)
                        {
                            if (String.Compare(item.Attributes["name"].Value,
                                    "eIp", StringComparison.InvariantCultureIgnoreCase) == 0)
                                this.rearPortIP = item.InnerText;
                            if (String.Compare(item.Attributes["name"].Value,
                                "eIpSubNet", StringComparison.InvariantCultureIgnoreCase) == 0)
                                this.subnet = item.InnerText;
                            if (String.Compare(item.Attributes["name"].Value,
                                "eIpGateWay", StringComparison.InvariantCultureIgnoreCase) == 0)
                                this.gatewayAddress = item.InnerText;
                            if (String.Compare(item.Attributes["name"].Value,
                                "eIpSNTPpri", StringComparison.InvariantCultureIgnoreCase) == 0)
                                primSNTPServer = item.InnerText;
                            if (String.Compare(item.Attributes["name"].Value,
                                "eIpSNTPsec", StringComparison.InvariantCultureIgnoreCase) == 0)
                                secSNTPServer = item.InnerText;
                        }
                    }
                }
                else
                {
                    new PCMToolException("IOParams.xml file does not exist !", Logging.Category.Debug);
                }
            }
            catch (Exception ex)
            {
                new PCMToolException("Error while reading IP parameters from IOParams.xml file !. Message : " + ex.Message, Logging.Category.Debug);
            }
            finally
            {
                paramCommandFile = null;
            }
            // Create target file for send envoirment
            try
            {
                targetFile = ConPackUtilitiesRIO.GetDeviceFilePath(nso);
                // Source and target are the same device file, so it is rewritten in place with the
                // communication parameters and then validated.
                sentOk = utils.CreateTargetFile(ConPackUtilitiesRIO.GetDeviceFilePath(nso), targetFile, nso, primSNTPServer, secSNTPServer, gatewayAddress, rearPortIP, subnet);
                if (sentOk)
                    sentOk = IsValidConfigurationFile(ref targetFile);
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Attaching Extrefs failed. " + ex.Message, Logging.Category.Debug);
                sentOk = false;
                if (allowedToExportConfigFilesToDisc)
                {
                    new PCMToolMessage(Dyn_TransactionDispatcher.ExportConfigFilesFailed + Dyn_TransactionDispatcher.operationCanceled, Logging.Category.Error);
                }
                throw new CommonReadWriteException(resourceManager.GetString("creatingDeviceFileFailed"), CommonReadWriteException.ExceptionSeverity.Transaction);
            }
            new PCMToolMessage("TIME CONSUMPTION: Target file is", Logging.Category.Debug);
            if (!sentOk)
            {
                if (allowedToExportConfigFilesToDisc)
                {
                    new PCMToolMessage(Dyn_TransactionDispatcher.ExportConfigFilesFailed + Dyn_TransactionDispatcher.operationCanceled, Logging.Category.Error);
                }
                throw new CommonReadWriteException(resourceManager.GetString("creatingDeviceFileFailed"), CommonReadWriteException.ExceptionSeverity.Transaction);
            }

            try
            {
                //removing datafrom comand file which will have empty tags.
                paramFile.Load(ConPackUtilitiesRIO.GetDeviceFilePath(nso));
                tempNode = null;
                // xpath still holds the IOParams query, or is empty when IOParams.xml was absent;
                // failures are only logged. A first match with empty content is given a single
                // space.
                tempNode = XMLHandler.GetXPathNodes(paramFile, xpath)[0];
                if (string.IsNullOrEmpty(tempNode.InnerXml))
                {
                    tempNode.InnerXml = " ";
                }
                paramFile.Save(ConPackUtilitiesRIO.GetDeviceFilePath(nso));
            }
            catch (Exception ex)
            {
                new PCMToolMessage(string.Format("WriteConfigurationToIED: {0}", ex.Message), Logging.Category.Debug);
            }

            readFromFTP = true;
            new PCMToolMessage("Saved write file in " + ConPackUtilitiesRIO.GetDeviceFilePath(nso), Logging.Category.Debug);

            // An explicit offline result drops the communicator. Every later use of it in this
            // method sits in a try whose catch handles the resulting exception.
            bool? devOnline = communicator.IsDeviceOnline(nso);
            if (devOnline != null && devOnline == false && devOnline != null)
            {
                new PCMToolMessage(resourceManager.GetString("deviceOffline"), Logging.Category.Debug);
                communicator = null;
            }

            // For M8 versions the GDE data is written into the device file. On false the SLD data
            // is restored and a bare exception jumps to the logging catch, so neither outcome
            // stops the write.
            if (sentOk && Is_M8_pcm_ied_version(nso))
            {
                try
                {
                    if (!utils.WriteGdeToSclFile(nso, ConPackUtilitiesRIO.GetDeviceFilePath(nso)))
                    {
                        utils.Xml_RestoreSldData(nso, communicator, username, passwd, ConPackUtilitiesRIO.GetDeviceFilePath(nso));
                        throw new Exception();
                    }
                }
                catch (Exception e)
                {
                    new PCMToolMessage("Could not restore SLD data from CDS to device file. " + e.Message, Logging.Category.Debug);
                }
            }

            tempTimer = DateTime.Now.Ticks;
            tempTimer -= timerCounter;
            tempTimer /= 10000;
            timerCounter = DateTime.Now.Ticks;
            new PCMToolMessage("TIME CONSUMPTION: Target file modification without Goose is ready. Took " + tempTimer + "ms.", Logging.Category.Debug);
            new PCMToolMessage("TIME CONSUMPTION: Starting File read to check Goose.", Logging.Category.Debug);
            // Fixed five-second pause before the device's file is fetched.
            System.Threading.Thread.Sleep(5000);


            // Change file name before reading
            testFile = Path.Combine(Path.GetDirectoryName(ConPackUtilitiesRIO.GetDeviceFilePath(nso)),
                    Path.GetFileNameWithoutExtension(ConPackUtilitiesRIO.GetDeviceFilePath(nso)) + "_temp" + Path.GetExtension(ConPackUtilitiesRIO.GetDeviceFilePath(nso)));


            try
            {
                if (!ConPackUtilitiesRIO.AllowConfigurationWriteToLocalDisk(nso))
                {
                    // The device's current configuration is fetched into a _temp copy beside the
                    // device file, e.g. dev.xml becomes dev_temp.xml. Local-disk mode fetches
                    // nothing.
                    readFromFTP = communicator.OpenFTPConnection(nso, ref username, ref passwd, ConPackUtilitiesRIO.ConnPackDispatcher.ConnectivityServer, false);
                    if (readFromFTP)
                    {
                        readFromFTP = communicator.ReadFileFromIED(nso, testFile, username, passwd, false);
                        if (communicator != null)
                        {
                            communicator.FTPClose();
                        }
                    }
                }
                else
                {
                    readFromFTP = false;
                }

                // Decides later which upload overload is used for the configuration.
                if (communicator.TempOldConfFileVersion)
                    tempOldDeviceFile = true;
            }
            catch (Exception ex)
            {
                readFromFTP = false;
                new PCMToolMessage("WriteConfigurationToIED : " + ex.Message, Logging.Category.Debug);
            }

            foundFile = false;
            tempTimer = DateTime.Now.Ticks;
            tempTimer -= timerCounter;
            tempTimer /= 10000;
            timerCounter = DateTime.Now.Ticks;
            new PCMToolMessage("TIME CONSUMPTION: File read done. Took " + tempTimer + "ms.", Logging.Category.Debug);

            // Setting foundFile suppresses the comparison dialog when nothing was fetched.
            if (!readFromFTP)
            {
                new PCMToolMessage("SCL read failed.", Logging.Category.Debug);
                foundFile = true;
            }
            try
            {
                // sourceFile is the IOParams.xml path uploaded at the end; message carries the
                // device file path into the subscription checks.
                sourceFile = paramsFileInfo.FullName;
                readFilePath = ConPackUtilitiesRIO.GetDeviceFilePath(nso);
                message = readFilePath;
                if (File.Exists(testFile) && !foundFile)
                {
                    // The dialog is shown only when differences exist, and Cancel stops the write.
                    // Other errors ask the user whether to continue.
                    ConfigurationMismatchDialog confDialog = new ConfigurationMismatchDialog(nso, ConPackUtilitiesRIO.GetDeviceFilePath(nso), testFile);
                    if (confDialog.HasDifferences)
                    {
                        confDialog.ShowDialog();
                        if (confDialog.DialogResult == DialogResult.Cancel)
                        {
                            throw new CommonReadWriteException(resourceManager.GetString("horizontalCommMismatch"), CommonReadWriteException.ExceptionSeverity.Transaction);
                        }
                    }
                }
            }
            catch (CommonReadWriteException)
            {
                throw;
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Verifying communication configuration settings from IED failed! " + ex.Message, Logging.Category.Debug);
                if (DialogResult.No == MessageBox.Show(resourceManager.GetString("checkingCommConfFailed") + System.Environment.NewLine + resourceManager.GetString("wantToContinue"),
                        resourceManager.GetString("iedWrite"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
                    throw new CommonReadWriteException(resourceManager.GetString("checkingHorizontalCommFailed"), CommonReadWriteException.ExceptionSeverity.Transaction);
            }

            // Below 1.6, the device file may subscribe to one publisher IED only. From 1.6, and
            // only when the project SCL is not edition 2, at most Max_GOOSE_Messages distinct
            // publisher keys are allowed.
            if (Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(nso)) < new Version(1, 6))
            {
                try
                {
                    if (IsSubscribedToMultiplePublishers(nso, ref message))
                    {
                        new PCMToolMessage(resourceManager.GetString("singlePublisherSubscriptionErrMsg"), Logging.Category.Information);
                        MessageBox.Show(resourceManager.GetString("singlePublisherSubscriptionErrMsg"), resourceManager.GetString("iedWrite"),
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        if (allowedToExportConfigFilesToDisc)
                        {
                            new PCMToolMessage(Dyn_TransactionDispatcher.ExportConfigFilesFailed + Dyn_TransactionDispatcher.operationCanceled, Logging.Category.Error);
                        }
                        throw new CommonReadWriteException(resourceManager.GetString("singlePublisherSubscriptionErrMsg"), CommonReadWriteException.ExceptionSeverity.Transaction);
                    }
                }
                catch (CommonReadWriteException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    new PCMToolMessage(resourceManager.GetString("singlePublisherSubscritionfailed") + " " + ex.Message, Logging.Category.Debug);
                    MessageBox.Show(resourceManager.GetString("singlePublisherSubscritionfailed"), resourceManager.GetString("iedWrite"),
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    communicator = null;
                    if (allowedToExportConfigFilesToDisc)
                    {
                        new PCMToolMessage(Dyn_TransactionDispatcher.ExportConfigFilesFailed + Dyn_TransactionDispatcher.operationCanceled, Logging.Category.Error);
                    }
                    throw new CommonReadWriteException(resourceManager.GetString("singlePublisherSubscritionfailed"), CommonReadWriteException.ExceptionSeverity.Transaction);
                }
            }
            else
            {
                if (!nso.IsSclEdition2(Of.Pcmt))
                {
                    try
                    {
                        if (nso.Dso.HasProperty("SCLTechnicalKey"))
                            orderCodePcm = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();

                        if (!this.IsValidGooseSubscriptionAvailable(nso, message))
                        {
                            new PCMToolMessage(string.Format(resourceManager.GetString("MoreGCBSubscriptionWarning"), orderCodePcm, Max_GOOSE_Messages.ToString()), Logging.Category.Information);
                            new PCMToolMessage(string.Format(resourceManager.GetString("MoreGCBSubscriptionErrMsg"), orderCodePcm, Max_GOOSE_Messages.ToString()), Logging.Category.Error);
                            if (allowedToExportConfigFilesToDisc)
                            {
                                new PCMToolMessage(Dyn_TransactionDispatcher.ExportConfigFilesFailed + Dyn_TransactionDispatcher.operationCanceled, Logging.Category.Error);
                            }
                            throw new CommonReadWriteException(string.Format(resourceManager.GetString("MoreGCBSubscriptionErrMsg"), orderCodePcm, Max_GOOSE_Messages.ToString()), CommonReadWriteException.ExceptionSeverity.Transaction);
                        }
                    }
                    catch (CommonReadWriteException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        new PCMToolMessage(resourceManager.GetString("MoreGCBSubscriptionfailed") + " " + ex.Message, Logging.Category.Debug);
                        communicator = null;
                        if (allowedToExportConfigFilesToDisc)
                        {
                            new PCMToolMessage(Dyn_TransactionDispatcher.ExportConfigFilesFailed + Dyn_TransactionDispatcher.operationCanceled, Logging.Category.Error);
                        }
                        throw new CommonReadWriteException(resourceManager.GetString("MoreGCBSubscriptionfailed"), CommonReadWriteException.ExceptionSeverity.Transaction);
                    }
                }
            }

            try
            {
                if (nso.Dso.HasProperty("SCLTechnicalKey"))
                    orderCodePcm = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();

                // Below 1.6, a true result from IsIRFAndGOOSEConnMatch means a conflict, which
                // stops the write.
                if (Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(nso)) < new Version(1, 6))
                {
                    AllowErase = conpackUtilities.IsIRFAndGOOSEConnMatch(nso, ref message, ref sourceFile, orderCodePcm);
                    if (AllowErase)
                    {
                        new PCMToolMessage(resourceManager.GetString("IRFnGOOSEConflict"), Logging.Category.Debug);
                        MessageBox.Show(resourceManager.GetString("IRFnGOOSEConflict"), resourceManager.GetString("iedWrite"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        if (allowedToExportConfigFilesToDisc)
                        {
                            new PCMToolMessage(Dyn_TransactionDispatcher.ExportConfigFilesFailed + Dyn_TransactionDispatcher.operationCanceled, Logging.Category.Error);
                        }
                        throw new CommonReadWriteException(resourceManager.GetString("IRFnGOOSEConflict"), CommonReadWriteException.ExceptionSeverity.Transaction);
                    }
                }
            }
            catch (CommonReadWriteException)
            {
                throw;
            }
            catch (Exception ex)
            {
                new PCMToolMessage(resourceManager.GetString("checkingIRFGOOSEConflictFailed") + " " + ex.Message, Logging.Category.Debug);
                MessageBox.Show(resourceManager.GetString("checkingIRFGOOSEConflictFailed"), resourceManager.GetString("iedWrite"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                communicator = null;
                if (allowedToExportConfigFilesToDisc)
                {
                    new PCMToolMessage(Dyn_TransactionDispatcher.ExportConfigFilesFailed + Dyn_TransactionDispatcher.operationCanceled, Logging.Category.Error);
                }
                throw new CommonReadWriteException(resourceManager.GetString("checkingIRFGOOSEConflictFailed"), CommonReadWriteException.ExceptionSeverity.Transaction);
            }

            // Clears the MAC-Address P element of this IED's ConnectedAP in RioConf.xml in the AD
            // directory; RemoveAll drops its text and attributes. Errors, including a missing file
            // at Load, are only logged.
            try
            {
                XmlDocument xmlFile = new XmlDocument();
                string xAttribute = "MAC-Address";
                string xName = string.Empty;
                if (nso.Dso.HasProperty("SCLTechnicalKey"))
                    orderCodePcm = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();
                string AdPath = ConPackUtilitiesRIO.GetADFileDirectory(nso);
                //Merge with the fixed name of the RIOconf.xml file
                string RIOconflPath = Path.Combine(AdPath, CONFIG_REMOTEFILE);
                xmlFile.Load(RIOconflPath);
                if (File.Exists(RIOconflPath))
                {
                    //create xpath for finding IED node
                    xpath = "/SCL/Communication/SubNetwork/ConnectedAP" +
                               "[@iedName='" + orderCodePcm + "']" + "/Address/P[@type='" + xAttribute + "']";
                    XmlNode iedNode = XMLHandler.GetXPathNode(xmlFile, xpath);
                    if (iedNode != null)
                    {
                        iedNode.RemoveAll();
                    }
                    xmlFile.Save(RIOconflPath);
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Error in Removing Mac Address from RIOconf file " + ex.Message, Logging.Category.Debug);
            }


            tempTimer = DateTime.Now.Ticks;
            tempTimer -= timerCounter;
            tempTimer /= 10000;
            timerCounter = DateTime.Now.Ticks;
            new PCMToolMessage("TIME CONSUMPTION: Creating Goose inputs ready. Took " + tempTimer + "ms.", Logging.Category.Debug);
            new PCMToolMessage("TIME CONSUMPTION: Starting Write to the device.", Logging.Category.Debug);
            targetFile = ConPackUtilitiesRIO.GetDeviceFilePath(nso);

            if (!ConPackUtilitiesRIO.AllowConfigurationWriteToLocalDisk(nso))
            {
                // Device mode only. It receives the device file, the fetched _temp copy and the
                // IOParams path.
                ConPackUtilitiesRIO.UpdateSuperVisionDataCountersDuringCrw(nso, targetFile, testFile, sourceFile);
            }

            timerCounter = DateTime.Now.Ticks;
            try
            {
                // Local-disk mode copies the device file over RioConf.xml in the AD directory. A
                // missing device file leaves readFromFTP false, which throws fileWriteFailed
                // below.
                if (ConPackUtilitiesRIO.AllowConfigurationWriteToLocalDisk(nso))
                {
                    string adFileDirectory = ConPackUtilitiesRIO.GetADFileDirectory(nso);
                    string copyTo = Path.Combine(adFileDirectory, CONFIG_REMOTEFILE);
                    if (File.Exists(targetFile))
                    {
                        File.Copy(targetFile, copyTo, true);
                        readFromFTP = true;
                    }
                }
                else
                {
                    // An older device file version is uploaded under the explicit remote name
                    // RioConf.xml; otherwise the overload without a remote name is used.
                    if (tempOldDeviceFile)
                    {
                        readFromFTP = communicator.WriteFileToIED(nso, CONFIG_REMOTEFILE, targetFile, username, passwd, false);
                    }
                    else
                    {
                        readFromFTP = communicator.WriteFileToIED(nso, targetFile, username, passwd, false);
                    }
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("SCL write failed.", Logging.Category.Debug);
                communicator = null;
                throw new CommonReadWriteException(string.Format("{0}. Message : {1}", resourceManager.GetString("fileWriteFailed"), ex.Message), CommonReadWriteException.ExceptionSeverity.Transaction);
            }

            tempTimer = DateTime.Now.Ticks;
            tempTimer -= timerCounter;
            tempTimer /= 10000;
            timerCounter = DateTime.Now.Ticks;
            new PCMToolMessage("TIME CONSUMPTION: Writing Configuration file. Took " + tempTimer + "ms.", Logging.Category.Debug);



            // A failed configuration upload throws before IOParams.xml is sent.
            if (!readFromFTP)
            {
                new PCMToolMessage("SCL write failed.", Logging.Category.Debug);
                communicator = null;
                if (allowedToExportConfigFilesToDisc)
                {
                    new PCMToolMessage(Dyn_TransactionDispatcher.ExportConfigFilesFailed + Dyn_TransactionDispatcher.operationCanceled, Logging.Category.Error);
                }
                throw new CommonReadWriteException(resourceManager.GetString("fileWriteFailed"), CommonReadWriteException.ExceptionSeverity.Transaction);
            }

            try
            {
                if (ConPackUtilitiesRIO.AllowConfigurationWriteToLocalDisk(nso))
                {
                    readFromFTP = true;
                }
                else
                {
                    // IOParams.xml is uploaded under its own name; exceptions here are logged
                    // only.
                    readFromFTP = communicator.WriteFileToIED(nso, IOPARAM_FILE_NAME, sourceFile, username, passwd, false);
                }
            }
            catch (Exception e)
            {
                if (allowedToExportConfigFilesToDisc)
                {
                    new PCMToolMessage(Dyn_TransactionDispatcher.ExportConfigFilesFailed + Dyn_TransactionDispatcher.operationCanceled, Logging.Category.Error);
                }
                new PCMToolMessage(string.Format("{0}. Message: {1}", resourceManager.GetString("errorWhileWritingParameterFile"), e.Message), Logging.Category.Error);
            }

            tempTimer = DateTime.Now.Ticks;
            tempTimer -= timerCounter;
            tempTimer /= 10000;
            timerCounter = DateTime.Now.Ticks;
            new PCMToolMessage("TIME CONSUMPTION: Writing Parameter file. Took " + tempTimer + "ms.", Logging.Category.Debug);

            // A false result logs the error, and the check after the timing line then throws
            // commitFailed. On success in device mode, the user is told to wait for the reboot.
            if (!readFromFTP)
            {
                if (allowedToExportConfigFilesToDisc)
                {
                    new PCMToolMessage(Dyn_TransactionDispatcher.ExportConfigFilesFailed + Dyn_TransactionDispatcher.operationCanceled, Logging.Category.Error);
                }
                new PCMToolMessage(resourceManager.GetString("errorWhileWritingParameterFile"), Logging.Category.Error);
            }
            else
            {
                if (!ConPackUtilitiesRIO.AllowConfigurationWriteToLocalDisk(nso))
                {
                    new PCMToolMessage(resourceManager.GetString("wait") + resourceManager.GetString("iedReboot"), Logging.Category.Information);
                }
            }

            tempTimer = DateTime.Now.Ticks;
            tempTimer -= timerCounter;
            tempTimer /= 10000;
            timerCounter = DateTime.Now.Ticks;
            new PCMToolMessage("TIME CONSUMPTION: Writing to the device is ready. Took " + tempTimer + "ms.", Logging.Category.Debug);

            if (!readFromFTP)
            {
                communicator = null;
                throw new CommonReadWriteException(resourceManager.GetString("commitFailed"), CommonReadWriteException.ExceptionSeverity.Transaction);
            }
            communicator = null;
            return sentOk;
        }

        /// <summary>
        /// Counts distinct publisher keys among this IED's ExtRefs whose iedName differs from its
        /// own SCLTechnicalKey. Each intAddr with at least two fields gives the key field0_field1,
        /// e.g. X,Y,... gives X_Y. More than Max_GOOSE_Messages keys returns false. Errors are
        /// logged and rethrown as a plain Exception, which the caller converts.
        /// </summary>
        private bool IsValidGooseSubscriptionAvailable(IPCMNavigatorStructureObject nso, string confFilePath)
        {
            XmlDocument xmlFile;
            string xPath = "";
            string tempData = "";
            string orderCodePcm = string.Empty;
            List<string> tempArray = new List<string>();
            try
            {
                if (nso.Dso.HasProperty("SCLTechnicalKey"))
                    orderCodePcm = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();

                xmlFile = new XmlDocument();
                xmlFile.Load(confFilePath);
                xmlFile.PreserveWhitespace = false;
                xPath = "/SCL/IED[@name = '" + orderCodePcm + "']/AccessPoint/Server/LDevice/*/Inputs/ExtRef[not(@iedName = '" + orderCodePcm + "')]";

                foreach (XmlNode node in XMLHandler.GetXPathNodes(xmlFile, xPath))
                {
                    if (node.Attributes["intAddr"] != null)
                    {
                        string nodeValue = node.Attributes["intAddr"].Value.ToString();
                        string[] tempNodeValue = nodeValue.Split(',');
                        if (tempNodeValue != null)
                        {
                            if (tempNodeValue.Length > 1)
                            {
                                string uniqueKey = tempNodeValue[0] + "_" + tempNodeValue[1];
                                if (!tempArray.Contains(uniqueKey))
                                {
                                    tempArray.Add(uniqueKey);
                                    new PCMToolMessage(" Mac Address, App ID Unique Key Added: " + uniqueKey, Logging.Category.Debug);
                                }
                            }
                        }
                    }
                }

                if (tempArray.Count > Max_GOOSE_Messages)
                    return false;
            }
            catch (Exception ex)
            {
                new PCMToolMessage(resourceManager.GetString("MoreGCBSubscriptionfailed"), Logging.Category.Error);
                throw new Exception(ex.Message);
            }
            finally
            {
                xmlFile = null;
            }
            return true;
        }

        /// <summary>
        /// Walks the same ExtRefs, those with an intAddr, and returns true at the first whose
        /// iedName differs case-sensitively from the first one recorded. E.g. A, A, B returns true
        /// at B, while A, A returns false. A selected ExtRef without iedName throws, and this is
        /// rethrown as a plain Exception.
        /// </summary>
        private bool IsSubscribedToMultiplePublishers(IPCMNavigatorStructureObject nso, ref string confFilePath)
        {
            XmlDocument xmlFile;
            string xPath = "";
            string tempData = "";
            string orderCodePcm = string.Empty;
            try
            {
                if (nso.Dso.HasProperty("SCLTechnicalKey"))
                    orderCodePcm = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();

                xmlFile = new XmlDocument();
                xmlFile.Load(confFilePath);
                xmlFile.PreserveWhitespace = false;
                xPath = "/SCL/IED[@name = '" + orderCodePcm + "']/AccessPoint/Server/LDevice/*/Inputs/ExtRef[not(@iedName = '" + orderCodePcm + "')]";

                foreach (XmlNode node in XMLHandler.GetXPathNodes(xmlFile, xPath))
                {
                    if (node.Attributes["intAddr"] != null)
                    {
                        if (string.Compare(tempData, string.Empty, StringComparison.InvariantCultureIgnoreCase) == 0)
                            tempData = node.Attributes["iedName"].Value;
                        else if (!string.Equals(tempData, node.Attributes["iedName"].Value))
                            return true;
                    }
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage(resourceManager.GetString("singlePublisherSubscritionfailed"), Logging.Category.Error);
                throw new Exception(ex.Message);
            }
            finally
            {
                xmlFile = null;
            }
            return false;
        }

        /// <summary>
        /// Thin wrapper whose value both Begin*Transaction methods cache in
        /// allowedToExportConfigFilesToDisc.
        /// </summary>
        private static bool AllowConfigurationWriteToLocalDisk(IPCMNavigatorStructureObject nso)
        {
            return ConPackUtilitiesRIO.AllowConfigurationWriteToLocalDisk(nso);
        }

        #region IPCMToolTransactionEvents Members

        #region IPCMCommonReadWriteEvents Members

        /// <summary>
        /// Declared to satisfy IPCMCommonReadWriteEvents.
        /// </summary>
        public event ProgressMessageHandler OnProgressMessage;

        public event ReportMessageHandler OnReportMessage;


        #endregion
        #endregion
    }
}
