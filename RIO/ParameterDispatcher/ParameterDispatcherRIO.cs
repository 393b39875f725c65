/*
 * Reads and writes an IED's I/O parameters by moving an XML parameter file over FTP with
 * CommunicationHelper and ConPackUtilitiesRIO. BeginSession checks that export is allowed, opens
 * an FTP connection to capture credentials and stores them. The start methods then run
 * ReadParameter or WriteParameter on a new thread. ReadParameter downloads the file, builds a
 * dictionary keyed by module, channel and parameter name, and fills the description array, falling
 * back to the hardware composition file. WriteParameter either patches a downloaded file or, while
 * CRW is ongoing, builds one from function block defaults, then applies the edits, validates them
 * and uploads. Shared fields such as xDoc, filePath, result, stopParameterJob and the IP fields
 * carry state between these steps, and progress is reported through ParameterJobStatusEvent and
 * ParameterJobReadyEvent.
 */
namespace DRAVEVIO.PCM.ObjectTypes.RIO.ParameterDispatcher
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Text;
    using System.Threading;
    using DRAVEVIO.PCM.Data.EnumTypes;
    using System.Windows.Forms;
    using DRAVEVIO.PCM.Utility.Exceptions;
    using System.Collections;
    using System.Collections.Generic;
    using DRAVEVIO.PCM.PCMInterfaces.Data;
    using System.Linq;
    using System.Xml.Linq;
    using DRAVEVIO.PCM.PCMInterfaces;
    using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
    using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
    using DRAVEVIO.PCM.PCMInterfaces.Communication;
    using DRAVEVIO.PCM.PCMInterfaces.Tools.CRW;
    using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
    using DRAVEVIO.PCM.Data;

    /// <summary>
    /// This class is used to Read/Write parameters of RIO600.
    /// </summary>
    public class ParameterDispatcherRIO : IPCMParameterDispatcher_v13
    {
        #region All Declarations

        /// <summary>
        /// Resolves every localized dialog text, caption and log message by key from the resource
        /// set embedded in the executing assembly, so keys such as "readOperationCancelled" must
        /// exist there or GetString returns null.
        /// </summary>
        static System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("DRAVEVIO.PCM.ObjectTypes.RIO.ParameterDispatcher.Dyn_ParameterDispatcher", System.Reflection.Assembly.GetExecutingAssembly());

        /// <summary>
        /// Navigator object of the IED, set by BeginSession. Both jobs take versions, properties,
        /// file paths and communication targets from it, and ReadParameter does nothing at all
        /// while it is null.
        /// </summary>
        private IPCMNavigatorStructureObject _NSO = null;
        private PCMReservationInfo resInfo;
        /// <summary>
        /// Holds the most recent job thread; each call to StartParameterReadJob or
        /// StartParameterWriteJob replaces the reference with a new thread.
        /// </summary>
        public Thread thread;

        /// <summary>
        /// Filled by ReadParameter from the downloaded file and cleared at the start of each read.
        /// Keys look like "DIM8GGIO2.BIOSCUPP" for a module parameter, "DIM8GGIO2.3.X" for a
        /// channel parameter and "General.X" for the General position; values are the P element
        /// texts.
        /// </summary>
        private Dictionary<String, String> paramDic = new Dictionary<String, String>();
        /// <summary>
        /// Working parameter document shared by WriteParameter, CreateXmlParameterFile,
        /// AppendMvgapcParamertesToXmlFile, UpdateParameterValue and ValidateParameters. It must be
        /// loaded before UpdateParameterValue runs, because that method selects nodes from it
        /// without a null check.
        /// </summary>
        private XmlDocument xDoc = null;
        private string _PrimSNTPServer = string.Empty;
        private string _SecSNTPServer = string.Empty;
        /// <summary>
        /// These three fields hold edited Ethernet values that UpdateParameterValue captures from
        /// the eIp, eIpSubNet and eIpGateWay parameters, or the IED's own values when the user
        /// keeps them in CheckCommunicationSettings. An empty value means no change, and
        /// WriteParameter copies only non-empty, differing values into the IED's Dso properties.
        /// </summary>
        private string _Gateway = string.Empty;
        private string _IPAddress = string.Empty;
        private string _SubnetMask = string.Empty;
        /// <summary>
        /// Created by the constructor that takes a navigator object and replaced at the start of
        /// every write. The default constructor leaves it null, and ReadParameter creates one when
        /// it is missing.
        /// </summary>
        private ConPackUtilities.CommunicationHelper comHelper = null;
        private bool _silentMode = false;
        /// <summary>
        /// Start from the defaults in ConPackUtilitiesRIO. BeginSession passes them by ref to
        /// OpenFTPConnection, which can replace them, and every later file transfer of this
        /// instance uses whatever they hold then.
        /// </summary>
        private string ftpUserName = ConPackUtilitiesRIO.FTP_USER_NAME;
        private string ftpPassword = ConPackUtilitiesRIO.FTP_PASSWORD;
        /// <summary>
        /// Local working copy of the parameter file in the directory from GetADFileDirectory.
        /// BeginSession and the patch path of WriteParameter set it, and jobs delete it when they
        /// finish, except while CRW is ongoing.
        /// </summary>
        private string filePath = string.Empty;
        /// <summary>
        /// Set only by CreateSpecialParamsFile. WriteParameter uploads the file at this path when
        /// it exists, then deletes it so the next write does not resend it.
        /// </summary>
        private string specialParamsFilePath = string.Empty;
        /// <summary>
        /// Helper used for credential storage in the database, hardware composition downloads,
        /// mismatch checks and MAC address lookup.
        /// </summary>
        private ConPackUtilitiesRIO connUtility = new ConPackUtilitiesRIO();
        /// <summary>
        /// Function block navigator objects that take part in building or validating the parameter
        /// file. Callers clear it before GetFBNsos. For firmware up to 1.2 GetFBNsos fills it
        /// directly; above 1.2 it only fills funcName, and CreateNSortFBNSOCollection then appends
        /// the blocks sorted by module position.
        /// </summary>
        private List<IPCMNavigatorStructureObject> fbNSOCollection = new List<IPCMNavigatorStructureObject>();
        /// <summary>
        /// Function blocks whose caption contains "mvgapc". CreateXmlParameterFile sets them aside
        /// instead of writing them, and AppendMvgapcParamertesToXmlFile later adds their parameters
        /// under Position id 0.
        /// </summary>
        List<IPCMNavigatorStructureObject> mvgapcFbNsoCollection = new List<IPCMNavigatorStructureObject>();
        /// <summary>
        /// Set by StartParameterWriteJob before the write thread starts. ReadParameter uses it to
        /// refuse reads and to suppress dialogs, and it is reset in ReadParameter's finally block
        /// and when a non-CRW write fails to create its file.
        /// </summary>
        private bool IsWriteParametersOngoing = false;
        /// <summary>
        /// Created on the progress bar thread by BeginProgressBar and set back to null by
        /// EndProgressBar once that thread has been joined.
        /// </summary>
        private ProgressDialog progressDialogForm = null;

        /// <summary>
        /// Shared success flag that is overwritten by many steps in turn: the FTP open, the
        /// composition download, the module check, file downloads, the IRF and GOOSE check and the
        /// post-write checks. Its meaning at any point depends on which step wrote it last,
        /// including steps of a different job on another thread.
        /// </summary>
        private bool result = false;

        /// <summary>
        /// Set by UpdateParameterValue when the only parameter of a write is a confirmed
        /// NewInstallation. WriteParameter then uploads only the special parameters file, skips the
        /// main file, and resets the flag afterwards.
        /// </summary>
        private bool wrtSplParmsFileOnly = false;

        /// <summary>
        /// Parameter array of the current write job. UpdateParameterValue iterates this field, not
        /// a parameter, so WriteParameter assigns it first.
        /// </summary>
        public PCMParameterDescription[] description;
        /// <summary>
        /// Element and attribute names of the parameter file: an IED root with a type attribute,
        /// Position elements with id and type, optional Channel elements with id, and P elements
        /// whose name attribute names the parameter and whose text holds its value.
        /// </summary>
        private const string IED_TAG_NAME = "IED";
        private const string POSITION_TAG_NAME = "Position";
        private const string CHANNEL_TAG_NAME = "Channel";
        private const string P_TAG_NAME = "P";
        private const string NAME_ATTRIBUTE_NAME = "name";
        private const string Type_ATTRIBUTE_NAME = "type";
        private const string ID_ATTRIBUTE_NAME = "id";
        private const string IED_Type_ATTRIBUTE_VALUE = "RIO600";
        /// <summary>
        /// Path on the IED from which both reads and the write's patch path download the parameter
        /// file. Uploads instead target the plain file name in IOParam_FILE_NAME.
        /// </summary>
        private const string REMOTE_FILE_PATH = @"C:\IOParams_Backup.xml";
        private const string IOParam_FILE_NAME = "IOParams.xml";
        private const string CONFIG_FILE_IN_IED = "RioConf.xml";
        private const string SPECIAL_PARAMS_FILE = "SplOper.xml";
        private const string strGGIO = "GGIO";
        private const string strZero = "0";
        private  const string strGeneral = "General";
        private const string HWCOMPOS = "HWCompos";
        /// <summary>
        /// Table and property names under which connUtility saves and removes the FTP credentials
        /// captured in BeginSession.
        /// </summary>
        private const string _tableName = "PD_IEDValue";
        private const string _userNameProp = "PSTUsername";
        private const string _passwdProp = "PSTPassword";

        /// <summary>
        /// Maps type names from GetTypeNameWithGuid to function block navigator objects for
        /// firmware above 1.2. GetFBNsos fills it and CreateNSortFBNSOCollection reads it; a name
        /// already present is not replaced, so entries from earlier calls remain.
        /// </summary>
        Dictionary<string, IPCMNavigatorStructureObject> funcName = new Dictionary<string, IPCMNavigatorStructureObject>();

        /// <summary>
        /// Non-null while a progress dialog thread exists; BeginProgressBar throws rather than
        /// start a second one.
        /// </summary>
        Thread progressBarThread;
        /// <summary>
        /// Cooperative stop request, set by StopParameterJob and by a failed FTP open in
        /// BeginSession. Jobs test it at fixed points, reset it once it has been honored, and clear
        /// it in their finally and cleanup steps.
        /// </summary>
        private bool stopParameterJob = false;
        #endregion

        /// <summary>
        /// Default Constructor
        /// </summary>
        public ParameterDispatcherRIO()
        {
        }

        /// <summary>
        /// Constructor to clear user and password stored in database.
        /// </summary>
        /// <param name="nso"></param>
        public ParameterDispatcherRIO(IPCMNavigatorStructureObject nso)
        {
            // The helper is created even for a null navigator object, while stored credentials are
            // removed only for a non-null one, so a new instance starts without the credentials of
            // an earlier session.
            comHelper = new ConPackUtilities.CommunicationHelper(nso);
            if (nso != null)
                connUtility.RemoveIedUserPassword(nso, _tableName, _userNameProp, _passwdProp);
        }

        /// <summary>
        /// This method is responsible to read configuration from IED
        /// </summary>
        /// <param name="nso"></param>
        public void BeginSession(IPCMNavigatorStructureObject nso)
        {
            // BeginSession opens the session: it checks that export is allowed, opens an FTP
            // connection to confirm and capture credentials, stores them, and closes the
            // connection again. Every failure leaves as BeginSessionCancelledException.
            _NSO = nso;

            resInfo = new PCMReservationInfo();
            resInfo.Status = ReservationStatus.AlwaysAvailable;

            // ReadParameter downloads into this path and deletes the file when it finishes.
            filePath = Path.Combine(ConPackUtilitiesRIO.GetADFileDirectory(nso), IOParam_FILE_NAME);

            try
            {
                if (_NSO == null)
                    throw new Exception("IPCMNavigatorStructureObject null");

                // If exporting the configuration is not permitted, the session is cancelled before
                // any connection is made.
                if (!ConPackUtilitiesRIO.ExportConfigurationIedOpeation(nso))
                {
                    throw new BeginSessionCancelledException();
                }

                // When the configuration goes to local disk and CRW is ongoing, the session
                // returns without opening FTP, so no credentials are captured or stored.
                if (ConPackUtilitiesRIO.AllowConfigurationWriteToLocalDisk(_NSO))
                {
                    if (ConPackUtilitiesRIO.IsCRWOngoing(_NSO))
                    {
                        return;
                    }
                }

                // OpenFTPConnection may replace the user name and password through the ref
                // arguments. The connection serves only to validate and capture them; it is closed
                // right after they are saved to the database.
                result = comHelper.OpenFTPConnection(_NSO, ref ftpUserName, ref ftpPassword, ConPackUtilitiesRIO.ConnPackDispatcher.Software, false);
                if (result)
                {
                    connUtility.SaveIedUserPassword(_NSO, _tableName, _userNameProp, _passwdProp, ftpUserName, ftpPassword);
                    if (comHelper != null)
                    {
                        comHelper.FTPClose();
                    }
                }
                else
                {
                    // Setting the stop flag makes the next ReadParameter or WriteParameter abort
                    // at its first check. The stored credentials are removed so none remain after
                    // the failed login.
                    stopParameterJob = true;
                    connUtility.RemoveIedUserPassword(_NSO, _tableName, _userNameProp, _passwdProp);
                    throw new BeginSessionCancelledException();
                }

            }
            catch (Exception)
            {
                // Every failure inside the try, including this method's own cancellation
                // exceptions, is logged as a read-cancelled warning and rethrown as one exception
                // type, so callers need to handle only BeginSessionCancelledException.
                new PCMToolMessage(resourceManager.GetString("readOperationCancelled"), DRAVEVIO.PCM.Utility.Logging.Category.Warning, "", nso.Caption);
                throw new BeginSessionCancelledException();
            }
        }


        /// <summary>
        /// This method end the session.
        /// </summary>
        public void EndSession()
        {
            // Ends the session by removing the credentials that BeginSession stored for this IED.
            if (_NSO != null)
                connUtility.RemoveIedUserPassword(_NSO, _tableName, _userNameProp, _passwdProp);
        }

        /// <summary>
        /// This method is used to exit/dispose all resources explicitly.
        /// </summary>
        public void Exit()
        {
            // Drops the reference to the working document.
            if (xDoc != null)
                xDoc = null;
        }

        /// <summary>
        /// Event raised when Read/Write job completed
        /// </summary>
        public event ParameterJobReadyEventHandler ParameterJobReadyEvent;

        /// <summary>
        /// Event raised on every change in the progress bar status of Read/Write operation
        /// </summary>
        public event ParameterJobStatusEventHandler ParameterJobStatusEvent;

        /// <summary>
        /// Retry the operation.
        /// </summary>
        public void RetryParameterJob()
        {
        }

        /// <summary>
        /// Stop the current operation without prompting for retry
        /// </summary>
        public void SkipParameterJob()
        {
        }

        /// <summary>
        /// Function to Start the parameter read job
        /// </summary>
        /// <param name="description">Parameter description</param>
        /// <param name="jobControl">job type</param>
        public void StartParameterReadJob(PCMParameterDescription[] description, ParameterJobControl jobControl)
        {
        }

        /// <summary>
        /// Function to download IO Parameter file from IED and Populates the Elements of PCMParameterDescription.
        /// </summary>
        /// <param name="descObject"></param>
        private  void ReadParameter(object descObject)
        {
            // Runs on the thread created by StartParameterReadJob, which passes the description
            // array as an object. The method checks the device and its module composition,
            // downloads the parameter file, maps every P element to a key, copies matching values
            // into the descriptions, then raises Success, or Stopped on any failure.
            xDoc = new System.Xml.XmlDocument();
            PCMParameterDescription[] descriptionList = (PCMParameterDescription[])descObject;
            bool isRead = false;
            string parameterKey = string.Empty;
            string strTag = string.Empty;
            string tmpStr = string.Empty;
            XmlNodeList allParameterNodes = null;
            string oderCode = string.Empty;
            int count = 0;
            XmlNode parentNode = null;
            Version iedVersion = null;
            // Both dictionaries are read from the IED's Dso only for firmware 1.5 and later; for
            // older firmware they stay empty. modulesInformation values are used as module
            // instance numbers and modulesPosInformation values as slot positions.
            Dictionary<string, int> modulesInformation = new Dictionary<string, int>();
            Dictionary<string, int> modulesPosInformation = new Dictionary<string, int>();
            string anyMissingNumber = string.Empty;
            string instanceNumber = string.Empty;
            bool isIrfAndGOOSEConnMatch = false;

            // With a null navigator object the method returns without raising any event.
            if (_NSO != null)
            {
                try
                {
                    // A read is refused while a write is flagged as ongoing and the last recorded
                    // result was a failure.
                    if (IsWriteParametersOngoing && !result)
                        throw new PCMToolException(resourceManager.GetString("ReadOperationAbort"), DRAVEVIO.PCM.Utility.Logging.Category.Error);


                    // Version.Parse throws on a version string it cannot read; that ends in the
                    // outer catch, which raises Stopped.
                    iedVersion = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(_NSO));
                    if (iedVersion >= new Version(1, 5))
                    {
                        if (_NSO.Dso.HasProperty("ModulesInformation"))
                            modulesInformation = (Dictionary<string, int>)_NSO.Dso.GetPropertyValue("ModulesInformation");
                        if (_NSO.Dso.HasProperty("ModulesPosInformation"))
                            modulesPosInformation = (Dictionary<string, int>)_NSO.Dso.GetPropertyValue("ModulesPosInformation");
                    }

                    // A pending stop, for example one left by a failed BeginSession, is consumed
                    // here: the flag is cleared and the read is aborted through the outer catch.
                    if (stopParameterJob)
                    {
                        stopParameterJob = false;
                        throw new PCMToolException(resourceManager.GetString("ReadOperationAbort"), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                    }

                    // Needed when the instance was built with the default constructor, which
                    // leaves the helper null.
                    if (comHelper == null)
                    {
                        comHelper = new ConPackUtilities.CommunicationHelper(_NSO);
                    }

                    // IsDeviceOnline returns a nullable bool, and reading Value throws when it has
                    // no value; both that and an offline device end in the outer catch.
                    if (!comHelper.IsDeviceOnline(_NSO).Value)
                    {

                        throw new CommonReadWriteException(resourceManager.GetString("timeout"), CommonReadWriteException.ExceptionSeverity.ReadWriteError);
                    }

                    // tmpStr receives the local path of the downloaded hardware composition file.
                    // It is used again for module-specific values and deleted in the finally
                    // block.
                    result = connUtility.DownloadHWComposFile(_NSO, out tmpStr);
                    if (result)
                    {
                        // IsModuleMismatch returning false is the go-ahead; true leads to the
                        // invalid-configuration branch further down.
                        result = connUtility.IsModuleMismatch(tmpStr);
                        if (!result)
                        {
                            // Two order code checks must both pass: first against the code read
                            // from the composition file, then the overload that takes only the
                            // navigator object.
                            oderCode = connUtility.GetOrderCodeFrmHWCompos(_NSO, tmpStr);                           
                            if (!connUtility.IsOrderCodeMismatch(_NSO, oderCode))
                            {
                                if (!connUtility.IsOrderCodeMismatch(_NSO))
                                {

                                    if (!comHelper.IsDeviceOnline(_NSO).Value)
                                    {

                                        throw new CommonReadWriteException(resourceManager.GetString("timeout"), CommonReadWriteException.ExceptionSeverity.ReadWriteError);
                                    }
                                    // Continues when the technical key matches, or when the tag
                                    // returned with a mismatch is empty; only a mismatch with a
                                    // non-empty tag reaches the technicalKeyMismatch dialog.
                                    if (!connUtility.IsTechnicalKeyMismatch(_NSO, out strTag) || (string.Compare(strTag, string.Empty, StringComparison.InvariantCultureIgnoreCase) == 0))
                                    {
                                        try
                                        {
                                            // Deleting the old local copy means a failed download
                                            // cannot leave an earlier job's file to be parsed
                                            // below.
                                            if (File.Exists(filePath))
                                            {
                                                File.Delete(filePath);
                                            }

                                            if (!comHelper.IsDeviceOnline(_NSO).Value)
                                            {

                                                throw new CommonReadWriteException(resourceManager.GetString("timeout"), CommonReadWriteException.ExceptionSeverity.ReadWriteError);
                                            }
                                            // Copies the file at REMOTE_FILE_PATH on the IED to
                                            // filePath using the session credentials.
                                            isRead = comHelper.ReadFileFromIED(_NSO, REMOTE_FILE_PATH, filePath, ftpUserName, ftpPassword, false);
                                            // On a failed download, a dialog appears only when no
                                            // write is flagged and the device still answers, and
                                            // the message depends on whether the firmware is older
                                            // than 1.2. Execution then goes on to Load, which
                                            // throws if no file was written; the inner catch logs
                                            // that and rethrows.
                                            if (!isRead)
                                            {
                                                if (!IsWriteParametersOngoing)
                                                {
                                                    if (comHelper.IsDeviceOnline(_NSO).Value)
                                                    {

                                                        if (iedVersion < new Version(1, 2))
                                                        {
                                                            MessageBox.Show(resourceManager.GetString("invaildParameterFile"), resourceManager.GetString("paramReading"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                        }
                                                        else
                                                        {
                                                            MessageBox.Show(resourceManager.GetString("iedNotHaveValidConfig"), resourceManager.GetString("paramReading"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                        }

                                                        new PCMToolMessage(resourceManager.GetString("invaildParameterFile"), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                                                    }
                                                }
                                            }

                                            xDoc.Load(filePath);
                                            // GetElementsByTagName gathers every P element at any
                                            // depth, so both Position-level and Channel-level
                                            // parameters are visited, in document order.
                                            allParameterNodes = xDoc.GetElementsByTagName(P_TAG_NAME);

                                            paramDic.Clear();

                                            // Each parameter's parent decides the key format: a
                                            // Position parent gives module-level keys, a Channel
                                            // parent adds the channel id between module and name.
                                            // P elements under any other parent reuse the previous
                                            // key, which is then skipped as a duplicate.
                                            foreach (XmlNode node in allParameterNodes)
                                            {
                                                parentNode = node.ParentNode;
                                                if (parentNode != null)
                                                {

                                                    // From firmware 1.5 the file's Position id is a
                                                    // relative slot. Adding the number of keys
                                                    // containing "PSM" plus one gives the absolute
                                                    // position stored in modulesPosInformation, whose
                                                    // key names the module. For example, with two PSM
                                                    // entries, Position id 1 matches the module whose
                                                    // position value is 4.
                                                    if (iedVersion >= new Version(1, 5))
                                                    {
                                                        if (parentNode.Name.Equals(POSITION_TAG_NAME, StringComparison.InvariantCultureIgnoreCase))
                                                        {
                                                            var keyValue = modulesPosInformation.FirstOrDefault(x => x.Value.Equals(int.Parse(parentNode.Attributes[ID_ATTRIBUTE_NAME].Value)
                                                                + modulesPosInformation.Count(c => c.Key.Contains("PSM")) + 1)).Key;
                                                            // Modules whose key contains "PWRRDIR" take their
                                                            // instance number from GetFbInstNo applied to the
                                                            // key; every other module uses modulesInformation
                                                            // under the same key.
                                                            if (keyValue.Contains("PWRRDIR"))
                                                            {
                                                                instanceNumber = ConPackUtilitiesRIO.GetFbInstNo(keyValue).ToString();
                                                            }
                                                            else
                                                            {
                                                                instanceNumber = Convert.ToString(modulesInformation[keyValue]);
                                                            }
                                                            // Non-General positions give "type + GGIO +
                                                            // instance.name", for example type DIM8, instance 2
                                                            // and name BIOSCUPP give "DIM8GGIO2.BIOSCUPP". The
                                                            // General position gives "General.name", without an
                                                            // instance number.
                                                            if (!parentNode.Attributes[Type_ATTRIBUTE_NAME].Value.Equals(strGeneral, StringComparison.InvariantCultureIgnoreCase))
                                                            {
                                                                parameterKey = parentNode.Attributes[Type_ATTRIBUTE_NAME].Value + strGGIO + instanceNumber +
                                                                         "." + node.Attributes[NAME_ATTRIBUTE_NAME].Value;
                                                            }
                                                            else
                                                            {
                                                                parameterKey = parentNode.Attributes[Type_ATTRIBUTE_NAME].Value + "." + node.Attributes[NAME_ATTRIBUTE_NAME].Value;
                                                            }
                                                        }
                                                        else if (parentNode.Name.Equals(CHANNEL_TAG_NAME, StringComparison.InvariantCultureIgnoreCase))
                                                        {
                                                            // For a channel, the module id and type come from
                                                            // the grandparent Position, and the key also carries
                                                            // the channel id: type DIM8, instance 2, channel 3
                                                            // and name X give "DIM8GGIO2.3.X".
                                                            var keyValue = modulesPosInformation.FirstOrDefault(x => x.Value.Equals(int.Parse(parentNode.ParentNode.Attributes[ID_ATTRIBUTE_NAME].Value)
                                                            + modulesPosInformation.Count(c => c.Key.Contains("PSM")) + 1)).Key;
                                                            if (keyValue.Contains("PWRRDIR"))
                                                            {
                                                                instanceNumber = ConPackUtilitiesRIO.GetFbInstNo(keyValue).ToString();
                                                            }
                                                            else
                                                            {
                                                                instanceNumber = Convert.ToString(modulesInformation[keyValue]);
                                                            }

                                                            parameterKey = parentNode.ParentNode.Attributes[Type_ATTRIBUTE_NAME].Value + strGGIO + instanceNumber +
                                                                     "." + parentNode.Attributes[ID_ATTRIBUTE_NAME].Value + "." + node.Attributes[NAME_ATTRIBUTE_NAME].Value;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Before firmware 1.5 the Position id is used
                                                        // directly as the instance number, with no slot
                                                        // translation; Position type DOM4 with id 3 and
                                                        // parameter X gives "DOM4GGIO3.X".
                                                        if (parentNode.Name.Equals(POSITION_TAG_NAME, StringComparison.InvariantCultureIgnoreCase))
                                                        {
                                                            if (!parentNode.Attributes[Type_ATTRIBUTE_NAME].Value.Equals(ParameterDispatcherRIO.strGeneral, StringComparison.InvariantCultureIgnoreCase))
                                                            {
                                                                parameterKey = parentNode.Attributes[Type_ATTRIBUTE_NAME].Value + strGGIO + parentNode.Attributes[ID_ATTRIBUTE_NAME].Value + "." + node.Attributes[NAME_ATTRIBUTE_NAME].Value;
                                                            }
                                                            else
                                                            {
                                                                parameterKey = parentNode.Attributes[Type_ATTRIBUTE_NAME].Value + "." + node.Attributes[NAME_ATTRIBUTE_NAME].Value;
                                                            }
                                                        }
                                                        else if (parentNode.Name.Equals(CHANNEL_TAG_NAME, StringComparison.InvariantCultureIgnoreCase))
                                                        {
                                                            parameterKey = parentNode.ParentNode.Attributes[Type_ATTRIBUTE_NAME].Value + strGGIO + parentNode.ParentNode.Attributes[ID_ATTRIBUTE_NAME].Value +
                                                                     "." + parentNode.Attributes[ID_ATTRIBUTE_NAME].Value + "." + node.Attributes[NAME_ATTRIBUTE_NAME].Value;
                                                        }
                                                    }
                                                    // The first occurrence of a key wins; later P
                                                    // elements that produce the same key are ignored.
                                                    if (!paramDic.ContainsKey(parameterKey))
                                                    {
                                                        // IRFMODNR holds a module slot. The same PSM offset
                                                        // turns it into a position, and when that position
                                                        // belongs to a module whose key contains SCMHGGIO or
                                                        // SCMLGGIO, a flag is set for the following
                                                        // IRFCHANR. For example, value 2 with one PSM entry
                                                        // gives position 4.
                                                        if (string.Equals(parameterKey.Split(new char[] { '.' })[1], "IRFMODNR", StringComparison.InvariantCultureIgnoreCase))
                                                        {
                                                            instanceNumber = Convert.ToString(Convert.ToInt32(node.InnerText) + (modulesPosInformation.Count(x => x.Key.Contains("PSM")) + 1));
                                                            if (modulesPosInformation.ContainsValue(Convert.ToInt32(instanceNumber)))
                                                            {
                                                                string returnKey = modulesPosInformation.FirstOrDefault(v => v.Value.Equals(Convert.ToInt32(instanceNumber))).Key;
                                                                if (returnKey != null)
                                                                {
                                                                    if (returnKey.Contains("SCMHGGIO") || returnKey.Contains("SCMLGGIO"))
                                                                    {
                                                                        isIrfAndGOOSEConnMatch = true;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        // When the flag is set, the channel number is stored
                                                        // reduced by 4, for example "6" becomes "2", and the
                                                        // flag is cleared. UpdateParameterValue adds the 4
                                                        // back on write. This relies on IRFCHANR following
                                                        // IRFMODNR in the file.
                                                        if ((parameterKey.Split(new char[] { '.' })[1].Equals("IRFCHANR")) && isIrfAndGOOSEConnMatch)
                                                        {
                                                            paramDic.Add(parameterKey, Convert.ToString(Convert.ToInt32(node.InnerText) - 4));
                                                            isIrfAndGOOSEConnMatch = false;
                                                        }
                                                        else
                                                        {
                                                            paramDic.Add(parameterKey, node.InnerText.ToString());
                                                        }
                                                    }
                                                }
                                            }

                                            // From firmware 1.7 the MAC address from the
                                            // composition data is stored in the Dso property
                                            // MacAddress, which is created when missing;
                                            // UpdateParameterValue reads it back when the device
                                            // cannot be asked.
                                            if (iedVersion >= new Version(1, 7))
                                            {
                                                string macAddr = connUtility.GetMacAddressFrmHWCompos(_NSO);
                                                if (!_NSO.Dso.HasProperty("MacAddress"))
                                                {
                                                    _NSO.Dso.CreatePropertySpec(new DRAVEVIO.PCM.Data.PropertySpec("MacAddress", typeof(System.String)));
                                                }
                                                _NSO.Dso.SetPropertyValue("MacAddress", macAddr);
                                            }

                                            // Every description is processed in array order, and
                                            // the running count drives the progress event as count
                                            // of total.
                                            foreach (PCMParameterDescription desc in descriptionList)
                                            {
                                                // NewInstallation is not read from the IED; the key
                                                // is injected with value "0" so the parameter is
                                                // always reported as not set.
                                                if (desc.Name.Contains("GENERAL.NewInstallation"))
                                                {
                                                    paramDic.Add(desc.Name, "0");
                                                }

                                                // A description found in the dictionary gets its
                                                // value and a Progress event. One that is not found
                                                // is resolved from the hardware composition file by
                                                // ReadModuleSpecificParameter. In both branches a
                                                // pending stop raises Aborted and ends the loop.
                                                if (paramDic.ContainsKey(desc.Name))
                                                {
                                                        if (!stopParameterJob)
                                                        {
                                                            desc.Value = Convert.ToString(paramDic[desc.Name]);                                                         
                                                            if (ParameterJobStatusEvent != null)
                                                                ParameterJobStatusEvent(ParameterJobStatus.Progress, descriptionList, ++count, descriptionList.Length);
                                                            desc.Status = ParameterJobStatus.Progress;
                                                        }
                                                        else
                                                        {
                                                            ParameterJobReadyEvent(ParameterJobStatus.Aborted, descriptionList);
                                                            desc.Status = ParameterJobStatus.Aborted;
                                                            break;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (!stopParameterJob)
                                                        {
                                                            if (!comHelper.IsDeviceOnline(_NSO).Value)
                                                            {

                                                                throw new CommonReadWriteException(resourceManager.GetString("timeout"), CommonReadWriteException.ExceptionSeverity.ReadWriteError);
                                                            }
                                                            // The composition file is downloaded again if the
                                                            // local copy has disappeared since the first
                                                            // download.
                                                            if (!File.Exists(tmpStr))
                                                            {
                                                                connUtility.DownloadHWComposFile(_NSO, out tmpStr);
                                                            }
                                                            ReadModuleSpecificParameter(ref count, descriptionList, desc, tmpStr);
                                                        }
                                                        else
                                                        {
                                                            ParameterJobReadyEvent(ParameterJobStatus.Aborted, descriptionList);
                                                            desc.Status = ParameterJobStatus.Aborted;
                                                            break;
                                                        }
                                                    
                                                }
                                            }
                                            // Success is raised only when the loop ran without a
                                            // stop. The information message is logged only outside
                                            // CRW, where the read is part of a larger process.
                                            if (!stopParameterJob)
                                            {
                                                ParameterJobReadyEvent(ParameterJobStatus.Success, descriptionList);
                                                if (!ConPackUtilitiesRIO.IsCRWOngoing(_NSO))
                                                {
                                                    new PCMToolMessage(resourceManager.GetString("successfulReadParameter"), DRAVEVIO.PCM.Utility.Logging.Category.Information, "", _NSO.Caption);
                                                }
                                            }
                                            // Clears the stop flag so the next job starts fresh.
                                            stopParameterJob = false;
                                        }
                                        catch
                                        {
                                            // Any failure while parsing or filling is logged and
                                            // rethrown to the outer catch, which raises Stopped.
                                            new PCMToolMessage(resourceManager.GetString("errorWhileReadingParameterFile"), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                                            throw;
                                        }
                                    }
                                    else
                                    {
                                        // A technical key mismatch with a non-empty tag is shown
                                        // to the user and then raised; the outer catch turns it
                                        // into Stopped.
                                        MessageBox.Show(resourceManager.GetString("technicalKeyMismatch"), resourceManager.GetString("paramReading"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        throw new PCMToolException(resourceManager.GetString("technicalKeyMismatch"),DRAVEVIO.PCM.Utility.Logging.Category.Error);
                                    }
                                }
                                else
                                    throw new PCMToolException(resourceManager.GetString("composCodeMismatch"), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                            }
                            else
                            {
                                // This mismatch against the composition file's order code shows a
                                // dialog; the check at the else above raises the same exception
                                // without a dialog.
                                MessageBox.Show(resourceManager.GetString("composCodeMismatch"), resourceManager.GetString("paramReading"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                throw new PCMToolException(resourceManager.GetString("composCodeMismatch"),DRAVEVIO.PCM.Utility.Logging.Category.Error);
                            }

                        }
                        else
                        {
                            // A reported module mismatch shows a dialog only outside writes and
                            // only while the device answers. The exception is thrown in every
                            // case.
                            if (!IsWriteParametersOngoing)
                            {

                                if (comHelper.IsDeviceOnline(_NSO).Value)
                                {

                                    if (iedVersion < new Version(1, 2))
                                    {
                                        MessageBox.Show(resourceManager.GetString("invalidConfiguration"), resourceManager.GetString("paramReading"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                    else
                                    {
                                        MessageBox.Show(resourceManager.GetString("iedNotHaveValidConfig"), resourceManager.GetString("paramReading"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                }

                            }
                            throw new PCMToolException(resourceManager.GetString("invalidConfiguration"), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                        }

                    }
                    else
                    {
                        // A failed composition download raises Stopped directly, without an
                        // exception.
                        new PCMToolMessage(resourceManager.GetString("errorWhileReadingParameterFile"), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                        ParameterJobReadyEvent(ParameterJobStatus.Stopped, descriptionList);
                        new PCMToolMessage(resourceManager.GetString("readOperationCancelled"), DRAVEVIO.PCM.Utility.Logging.Category.Warning, "", _NSO.Caption);
                    }
                }
                catch
                {
                    // Every exception thrown by the read ends here: the job is reported as Stopped
                    // and a cancellation warning is logged. Nothing propagates out of the worker
                    // thread.
                    ParameterJobReadyEvent(ParameterJobStatus.Stopped, descriptionList);
                    new PCMToolMessage(resourceManager.GetString("readOperationCancelled"), DRAVEVIO.PCM.Utility.Logging.Category.Warning, "", _NSO.Caption);
                }
                finally
                {
                    // Runs whenever a navigator object was set: credentials are removed, both job
                    // flags are reset, and both temporary files are deleted, so later jobs need a
                    // new BeginSession for stored credentials.
                    connUtility.RemoveIedUserPassword(_NSO, _tableName, _userNameProp, _passwdProp);
                    IsWriteParametersOngoing = false;
                    stopParameterJob = false;
                    if (File.Exists(tmpStr))
                    {
                        File.Delete(tmpStr);
                    }
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                }
            }
        }


        /// <summary>
        /// Function to read the HWCompos module specific parameter values.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="description"></param>
        /// <param name="parameter"></param>
        /// <param name="hwComposFile"></param>
        private void ReadModuleSpecificParameter(ref int index, PCMParameterDescription[] description, PCMParameterDescription parameter, string hwComposFile)
        {

            // Resolves a value that the parameter file lacks from the hardware composition file.
            // Only names of the form "Module.HWCompos.Attribute" are handled; others leave
            // parameterData empty and report nothing. The Position node's text must be exactly
            // five characters, and characters 2 to 4 supply the values: for text "12345", firmware
            // version is "3", revision "4" and hardware version "5".
            XmlDocument _xDocument = new XmlDocument();

            XmlNode node = null;
            String position = string.Empty;
            String moduleType = string.Empty;
            String parameterData = string.Empty;
            String attributeName = string.Empty;
            String nodeText = string.Empty;
            Dictionary<string, int> modulesInformation = new Dictionary<string, int>();
            Dictionary<string, int> modulesPosInformation = new Dictionary<string, int>();

            // Re-reads the version and module dictionaries on each call because this method is
            // called once per unresolved description.
            Version iedVer = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(_NSO));
            if (iedVer >= new Version(1, 5))
            {
                if (_NSO.Dso.HasProperty("ModulesInformation"))
                    modulesInformation = (Dictionary<string, int>)_NSO.Dso.GetPropertyValue("ModulesInformation");
                if (_NSO.Dso.HasProperty("ModulesPosInformation"))
                    modulesPosInformation = (Dictionary<string, int>)_NSO.Dso.GetPropertyValue("ModulesPosInformation");
            }
            try
            {
                // The middle part must equal "HWCompos" ignoring case, and the third part selects
                // which value to extract.
                string[] x = parameter.Name.Split(new char[] { '.' });
                if (x.Length == 3 && x[1].Equals(HWCOMPOS, StringComparison.InvariantCultureIgnoreCase))
                {
                    _xDocument.Load(hwComposFile);
                    // From firmware 1.5, the absolute position is turned back into a relative slot
                    // by subtracting the PSM count plus one, the reverse of the mapping in
                    // ReadParameter: position 5 with one PSM entry gives slot 3. A key that no
                    // entry contains yields position 0 and so a negative slot, which matches no
                    // node.
                    if (iedVer >= new Version(1, 5) && !parameter.Name.Split(new char[] { '.' })[0].Contains(strGeneral) && modulesPosInformation!=null)
                    {
                        // SIM8F and SIM4F modules are located through the entry whose key contains
                        // "PWRRDIR" followed by the parameter's instance number, not through the
                        // module name.
                        if (parameter.Name.Split(new char[] { '.' })[0].Contains("SIM8FGGIO") || parameter.Name.Split(new char[] { '.' })[0].Contains("SIM4FGGIO"))
                        {
                            position = Convert.ToString(modulesPosInformation.FirstOrDefault(x1 => x1.Key.Contains("PWRRDIR" + GetInstanceNumberFromParameter(parameter.Name))).Value - (modulesPosInformation.Count(x1 => x1.Key.Contains("PSM")) + 1));
                        }
                        else
                        {
                            position = Convert.ToString(modulesPosInformation.FirstOrDefault(x1 => x1.Key.Contains(parameter.Name.Split(new char[] { '.' })[0])).Value - (modulesPosInformation.Count(x1 => x1.Key.Contains("PSM")) + 1));
                        }
                    }
                    else
                    {
                        // Before firmware 1.5, and for General, the instance number from the name
                        // is used directly; General gives "0".
                        position = GetInstanceNumberFromParameter(parameter.Name);
                    }
                    moduleType = GetModuleTypeFromParameter(parameter.Name);

                    // Builds "/IED/HWComposition/Position[@id='n']" and selects the composition
                    // entry for that slot.
                    position = '/' + IED_TAG_NAME + "/HWComposition/" + POSITION_TAG_NAME + '[' + '@' + ID_ATTRIBUTE_NAME + '=' + "'" + position + "']";
                    node = _xDocument.SelectSingleNode(position);
                    if (node != null)
                    {
                        nodeText = node.InnerText;
                        attributeName = x[2].ToString();
                        // Texts of any other length leave parameterData empty, so nothing is
                        // reported for this description and the progress count does not advance.
                        if (nodeText.Length == 5)
                        {
                            switch (attributeName)
                            {
                                case "ModuleOrderCode":
                                    // The order code combines the module type from the name with
                                    // the character at index 2 through GetModuleOrderCode.
                                    parameterData = GetModuleOrderCode(moduleType, nodeText[2].ToString());
                                    break;
                                case "ModuleFirmwareVersion":
                                    parameterData = nodeText[2].ToString();
                                    break;
                                case "ModuleFirmwareRevision":
                                    parameterData = nodeText[3].ToString();
                                    break;
                                case "ModuleHardwareVersion":
                                    parameterData = nodeText[4].ToString();
                                    break;
                                default:
                                    parameterData = string.Empty;
                                    break;
                            }
                        }
                    }
                }

                // Only a non-empty value is reported. On a stop, Aborted is raised here, and the
                // caller's loop sees the same flag at its next description and stops.
                if (!parameterData.Equals(string.Empty, StringComparison.InvariantCultureIgnoreCase) && !stopParameterJob)
                {
                    parameter.Value = parameterData;
                    if (ParameterJobStatusEvent != null)
                        ParameterJobStatusEvent(ParameterJobStatus.Progress, description, ++index, description.Length);
                    parameter.Status = ParameterJobStatus.Progress;
                }
                else if (stopParameterJob)
                {
                    ParameterJobReadyEvent(ParameterJobStatus.Aborted, description);
                    parameter.Status = ParameterJobStatus.Aborted;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the description keeps its previous value
                // and the read goes on with the next one.
                new PCMToolMessage("ReadModuleSpecificParameter: " + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
            }
            finally
            {
                _xDocument = null;
            }

        }

        /// <summary>
        /// This method is used to get the module order codes.
        /// </summary>
        /// <param name="moduleType"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        private string GetModuleOrderCode(string moduleType, string version)
        {
            // Builds a module order code as a fixed prefix, then the version character, the module
            // type and a type-specific suffix. For example, DIM8 with version "2" ends in
            // "2DIM8H", DOM4 ends in "2DOM44R", RTD4 in "2RTD44", DIM8L in "2DIM8L". Types not
            // listed return an empty string, which the caller treats as no value.
            string orderCode = string.Empty;

            switch (moduleType)
            {
                // The General module is reported as LECM; GetLecmModuleType can replace both the
                // version character and the type suffix.
                case strGeneral:
                    string newVersion = version;
                    string type = GetLecmModuleType(_NSO, ref newVersion);
                    orderCode = string.Format("MOD600{0}LECM{1}", newVersion, type);
                    break;
                case "DIM8":
                case "DIM8H":
                    orderCode = string.Format("MOD600{0}{1}H", version, moduleType);
                    break;
                case "DIM8L":
                    orderCode = string.Format("MOD600{0}{1}", version, moduleType);
                    break;
                case "DOM":
                case "DOM4":
                    orderCode = string.Format("MOD600{0}{1}4R", version, moduleType);
                    break;
                case "RTD":
                case "RTD4":
                    orderCode = string.Format("MOD600{0}{1}4", version, moduleType);
                    break;
                case "AOM":
                case "AOM4":
                    orderCode = string.Format("MOD600{0}{1}4", version, moduleType);
                    break;
                case "SIM8F":
                case "SCM8H":
                case "SCMH":
                case "SCM8L":
                case "SCML":
                case "SCM8HP":
                case "SCMHP":
                case "SCM8LP":
                case "SCMLP":
                case "SCM8HD":
                case "SCMHD":
                case "SCM8LD":
                case "SCMLD":
                case "SCM8HE":
                case "SCMHE":
                case "SCM8LE":
                case "SCMLE":
                case "SCM8HC":
                case "SCMHC":
                case "SCM8LC":
                case "SCMLC":
                case "SIM4F":
                    orderCode = string.Format("MOD600{0}{1}", version, moduleType);
                    break;
                default:
                    orderCode = string.Empty;
                    break;
            }

            return orderCode;
        }


        /// <summary>
        /// This method is used to get the LECM module type.
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        private string GetLecmModuleType(IPCMNavigatorStructureObject nso, ref string version)
        {
            // Returns "IR" unless the firmware is 1.6 or later and the IED's order code has "LB"
            // at index 6. Then it returns "FO" and rewrites the version to "B" from firmware 1.7,
            // otherwise "A". Any failure, such as an order code shorter than nine characters, is
            // logged and leaves "IR" and the caller's version unchanged.
            string type = "IR";

            if (nso == null)
                return type;

            try
            {
                Version iedVersion = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(nso));

                if (iedVersion < new Version(1, 6))
                    return type;

                string orderCode = ConPackUtilitiesRIO.GetOrderCode(nso);

                if (string.IsNullOrEmpty(orderCode))
                    return type;

                // Takes the three characters starting at index 6 of the order code; only the first
                // two are compared with "LB".
                string subCode = orderCode.Substring(6, 3);

                if (string.IsNullOrEmpty(subCode) || !subCode.StartsWith("LB"))
                    return type;

                type = "FO";

                version = (iedVersion >= new Version(1, 7)) ? "B" : "A";

            }
            catch (Exception eX)
            {
                new PCMToolMessage("GetLECMModuleType Failed: " + eX, DRAVEVIO.PCM.Utility.Logging.Category.Error);
            }
            return type;
        }

        /// <summary>
        /// This method is responsible to start write operation
        /// </summary>
        /// <param name="description">Parameter description</param>
        /// <param name="jobControl">Job type</param>
        public void StartParameterWriteJob(PCMParameterDescription[] description, ParameterJobControl jobControl)
        {

        }

        /// <summary>
        /// This method will updates the parameter file as per parameter changes and save it in local folder.
        /// </summary>
        /// <param name="descObject"></param>
        private  void WriteParameter(object descObject)
        {
            // Runs on the thread from StartParameterWriteJob. Outside CRW it downloads the IED's
            // file, patches the edited values, validates, uploads and then checks that the device
            // took the change. While CRW is ongoing it builds a new file from defaults and leaves
            // it at filePath. Every failure is logged and converted to events; no exception leaves
            // the thread.
            bool isCreate = false;
            bool orderCodeMatched = true;
            string strTag = string.Empty;
            string remoteFile = string.Empty;
            string oderCodeInterface = string.Empty;
            string IPAddress = string.Empty;
            string subnetMask = string.Empty;
            string gateway = string.Empty;
            bool isIedIpSettingsChanged = false;
            int count = 0;
            // Cleared at the start because later branches test it after steps that may not run.
            result = false;
            bool recallRequired = false;
            Version iedVersion = null;

            // Second local copy of the file as downloaded from the IED, used to carry supervision
            // data counters into the written file. GetIEDCommunicationParameters downloads to the
            // same path.
            string pcmIOParamFile = Path.Combine(ConPackUtilitiesRIO.GetADFileDirectory(_NSO), "IedIOParams.xml");

            try
            {
                try
                {
                    // UpdateParameterValue reads the descriptions from this field.
                    this.description = (PCMParameterDescription[])descObject;
                    xDoc = new XmlDocument();

                    // Each write uses a new helper bound to the current navigator object.
                    comHelper = new ConPackUtilities.CommunicationHelper(_NSO);
                    System.Threading.Thread.Sleep(20);

                    if (_NSO != null)
                    {

                        try
                        {
                            // A pending stop is consumed and the write abandoned through the catch
                            // below, which leaves isCreate false and so reports Stopped.
                            if (stopParameterJob)
                            {
                                stopParameterJob = false;
                                throw new Exception();
                            }

                            // Writing is abandoned when exporting the configuration is not
                            // permitted for this IED.
                            if (!ConPackUtilitiesRIO.ExportConfigurationIedOpeation(_NSO))
                            {
                                throw new Exception();
                            }
                            // The composition file is checked only when not writing to local disk,
                            // when the device reports online and when CRW is not running.
                            // Otherwise orderCodeMatched stays true and the patch branch below is
                            // skipped.
                            bool? isDeviceOnline = comHelper.IsDeviceOnline(_NSO);
                            if (!ConPackUtilitiesRIO.AllowConfigurationWriteToLocalDisk(_NSO) && isDeviceOnline.HasValue && isDeviceOnline.Value && !ConPackUtilitiesRIO.IsCRWOngoing(_NSO))
                            {
                                connUtility.DownloadHWComposFile(_NSO, out remoteFile);
                                orderCodeMatched = connUtility.IsModuleMismatch(remoteFile);
                                oderCodeInterface = connUtility.GetOrderCodeFrmHWCompos(_NSO, remoteFile);
                            }
                            // Version.Parse throws on an unreadable version string, which is
                            // handled by the catch below.
                            iedVersion = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(_NSO));

                            // If Non-World Tool is used to configure IED. i.e using SaveConfiguration function.
                            if (!orderCodeMatched && !ConPackUtilitiesRIO.IsCRWOngoing(_NSO))
                            {
                                // Both order code checks and the technical key check from
                                // ReadParameter must pass before the file is downloaded and
                                // changed.
                                if (!connUtility.IsOrderCodeMismatch(_NSO, oderCodeInterface))
                                {
                                    if (!connUtility.IsOrderCodeMismatch(_NSO))
                                    {
                                        if (!connUtility.IsTechnicalKeyMismatch(_NSO, out strTag) || (string.Compare(strTag, string.Empty, StringComparison.InvariantCultureIgnoreCase) == 0))
                                        {
                                            try
                                            {
                                                // filePath is recomputed here and any old local copy
                                                // removed before the download.
                                                filePath = Path.Combine(ConPackUtilitiesRIO.GetADFileDirectory(_NSO), IOParam_FILE_NAME);
                                                if (File.Exists(filePath)) File.Delete(filePath);

                                                //Download IOParam file from IED
                                                result = comHelper.ReadFileFromIED(_NSO, REMOTE_FILE_PATH, filePath, ftpUserName, ftpPassword, false);
                                                // A good download is also kept as the IED copy when
                                                // not writing to local disk, then loaded as the
                                                // working document.
                                                if (result == true)
                                                {
                                                    if (!ConPackUtilitiesRIO.AllowConfigurationWriteToLocalDisk(_NSO))
                                                    {
                                                        File.Copy(filePath, pcmIOParamFile, true);
                                                    }
                                                    xDoc.Load(filePath);
                                                }
                                                else
                                                {
                                                    // A failed download shows a dialog only while the
                                                    // device answers, with a message chosen by firmware
                                                    // below 1.2, and then throws so the write stops
                                                    // before any change is uploaded.
                                                    if (comHelper.IsDeviceOnline(_NSO).Value)
                                                    {
                                                        if (iedVersion < new Version(1, 2))
                                                            MessageBox.Show(resourceManager.GetString("invaildParameterFile"), resourceManager.GetString("paramWriting"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                        else
                                                            MessageBox.Show(resourceManager.GetString("iedNotHaveValidConfig"), resourceManager.GetString("paramWriting"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    }

                                                    throw new PCMToolException(resourceManager.GetString("unableToCreateIOParamFile"), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                                                }
                                            }
                                            catch
                                            {
                                                throw;
                                            }

                                            //Update IOParam file with new values
                                            try
                                            {
                                                // Edits are applied to the document in memory; a
                                                // false validation result leaves the file unsaved
                                                // and nothing uploaded, so isCreate stays false.
                                                UpdateParameterValue();

                                                //Validate existing DOM's and SCM4 module
                                                if (ValidateParameters(ref xDoc))
                                                {
                                                    // Saved before the IRF and GOOSE check, which reads
                                                    // the file from filePath.
                                                    xDoc.Save(filePath);

                                                    // Read config file from IED to check IRF and GOOSE mapping
                                                    string configFilePath = "";
                                                    try
                                                    {
                                                        // RioConf.xml is expected beside the file returned
                                                        // by GetADFilePath.
                                                        configFilePath = ConPackUtilitiesRIO.GetADFilePath(_NSO);
                                                        configFilePath = Path.Combine(Path.GetDirectoryName(configFilePath), CONFIG_FILE_IN_IED);
                                                        result = false;

                                                        //No need of check from firmware version 1.6
                                                        if (iedVersion < new Version(1, 6))
                                                        {
                                                            // Only for firmware below 1.6: a true result means a
                                                            // conflict between the IRF setting and GOOSE
                                                            // connections, which is reported and blocks the
                                                            // upload. From 1.6 result stays false and the upload
                                                            // proceeds.
                                                            result = connUtility.IsIRFAndGOOSEConnMatch(_NSO, ref configFilePath, ref filePath, strTag);
                                                            if (result)
                                                            {
                                                                new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(resourceManager.GetString("IRFnGOOSEConflict"), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                                                                MessageBox.Show(resourceManager.GetString("IRFnGOOSEConflict"), resourceManager.GetString("paramWriting"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exception)
                                                    {
                                                        new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("Verifying the conflict between IRF module and channel settings with in GOOSE connections failed! " + exception.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
                                                        MessageBox.Show(resourceManager.GetString("checkingIRFGOOSEConflictFailed"), resourceManager.GetString("paramWriting"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                        // A failed check counts as a conflict, so nothing is
                                                        // uploaded when the check cannot run.
                                                        result = true;
                                                    }

                                                    // The special parameters file goes first and is then
                                                    // deleted. The main file is uploaded unless only the
                                                    // special file was requested, and in local-disk mode
                                                    // only after ConPackUtilitiesRIO has carried over
                                                    // the supervision counters. isCreate takes the
                                                    // result of the last upload.
                                                    if (!result && !stopParameterJob)
                                                    {
                                                        if (File.Exists(specialParamsFilePath))
                                                        {
                                                            isCreate = comHelper.WriteFileToIED(_NSO, SPECIAL_PARAMS_FILE, specialParamsFilePath, ftpUserName, ftpPassword, false);
                                                            System.Threading.Thread.Sleep(500);
                                                            File.Delete(specialParamsFilePath);
                                                        }
                                                        if (!wrtSplParmsFileOnly)
                                                        {
                                                            if (!ConPackUtilitiesRIO.AllowConfigurationWriteToLocalDisk(_NSO))
                                                            {
                                                                // Update Supervision data counters during PST write
                                                                ConPackUtilitiesRIO.UpdateSuperVisionDataCountersDuringPstWrite(_NSO, filePath, pcmIOParamFile);
                                                            }
                                                            isCreate = comHelper.WriteFileToIED(_NSO, IOParam_FILE_NAME, filePath, ftpUserName, ftpPassword, false);
                                                            new PCMToolMessage(resourceManager.GetString("wait") + resourceManager.GetString("iedReboot"), DRAVEVIO.PCM.Utility.Logging.Category.Information, "", _NSO.Caption);
                                                            System.Threading.Thread.Sleep(500);
                                                        }
                                                        // Marks that an upload was attempted; later it
                                                        // decides between Progress and Aborted for each
                                                        // description.
                                                        recallRequired = true;
                                                        wrtSplParmsFileOnly = false;
                                                    }
                                                    else if (stopParameterJob)
                                                    {
                                                        // On a stop request the stored credentials are
                                                        // removed and nothing is uploaded; isCreate stays
                                                        // false, so the job ends as Stopped.
                                                        if (_NSO != null)
                                                            connUtility.RemoveIedUserPassword(_NSO, _tableName, _userNameProp, _passwdProp);
                                                    }
                                                    // Clears the stop flag whether or not it was
                                                    // honored.
                                                    stopParameterJob = false;
                                                }
                                            }
                                            catch
                                            {
                                                // Any failure while updating, validating or
                                                // uploading is reported as
                                                // unableToUpdateParameterFile and ends in the catch
                                                // below.
                                                throw new PCMToolException(resourceManager.GetString("unableToUpdateParameterFile"), DRAVEVIO.PCM.Utility.Logging.Category.Warning);
                                            }
                                        }
                                        else
                                        {
                                            // The key mismatch dialog appears only for a non-empty
                                            // tag; in both cases nothing is written and isCreate
                                            // stays false.
                                            if (string.Compare(strTag, string.Empty, StringComparison.InvariantCultureIgnoreCase) != 0)
                                                MessageBox.Show(resourceManager.GetString("technicalKeyMismatch"), resourceManager.GetString("paramWriting"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        }
                                    }
                                }
                                else
                                    MessageBox.Show(resourceManager.GetString("composCodeMismatch"), resourceManager.GetString("paramWriting"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            // Process initiated from CRW
                            else if (ConPackUtilitiesRIO.IsCRWOngoing(_NSO))
                            {
                                // CRW path: CreateXmlParameterFile writes a new file with default
                                // values and loads it, MVGAPC parameters are appended, the edits
                                // applied, and the document is saved only when validation passes,
                                // which also sets isCreate. CheckCommunicationSettings then lets
                                // the user keep the IED's own Ethernet values in that file.
                                try
                                {
                                    // Create new XML to write IOParameter file
                                    CreateXmlParameterFile();

                                    //Append MVGAPC parameters (If any) to exiting IOParam file.
                                    AppendMvgapcParamertesToXmlFile();

                                    UpdateParameterValue();

                                    //Validate existing DOM's and SCM4 module
                                    if (ValidateParameters(ref xDoc))
                                    {
                                        xDoc.Save(filePath);
                                        isCreate = true;
                                    }
                                    else
                                        isCreate = false;

                                    // Check if communication related parameter changed in the edit session
                                    CheckCommunicationSettings(filePath);
                                }
                                catch
                                {
                                    isCreate = false;
                                    throw new PCMToolException(resourceManager.GetString("unableToCreateIOParamFile"), DRAVEVIO.PCM.Utility.Logging.Category.Warning);
                                }
                            }
                            else
                            {
                                // Reached outside CRW when the patch branch did not run: a module
                                // mismatch was reported, or the composition file was never
                                // checked. A dialog is shown only while the device answers, and
                                // isCreate stays false.
                                if (comHelper.IsDeviceOnline(_NSO).Value)
                                {
                                    if (iedVersion < new Version(1, 2))
                                        MessageBox.Show(resourceManager.GetString("invalidConfiguration"), resourceManager.GetString("paramWriting"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    else
                                        MessageBox.Show(resourceManager.GetString("iedNotHaveValidConfig"), resourceManager.GetString("paramWriting"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure in the steps above is logged and counted as a failed
                            // write.
                            isCreate = false;
                            new PCMToolMessage("WriteParameter: " + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
                        }

                        // Outside CRW a failed write raises Stopped, clears the write flag and
                        // throws, so the outer catch logs the cancellation.
                        if (!ConPackUtilitiesRIO.IsCRWOngoing(_NSO))
                        {
                            if (!isCreate)
                            {
                                ParameterJobReadyEvent(ParameterJobStatus.Stopped, description);
                                IsWriteParametersOngoing = false;
                                throw new PCMToolException(resourceManager.GetString("errorWhileWritingParameterFile"), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                            }

                            // Without an attempted upload, Aborted is raised once for every
                            // description and each is marked Aborted. Otherwise Progress is raised
                            // with a running count.
                            foreach (PCMParameterDescription desc in description)
                            {
                                if (!recallRequired)
                                {
                                    ParameterJobReadyEvent(ParameterJobStatus.Aborted, description);
                                    desc.Status = ParameterJobStatus.Aborted;
                                }
                                else
                                {
                                    if (ParameterJobStatusEvent != null)
                                        ParameterJobStatusEvent(ParameterJobStatus.Progress, description, ++count, description.Length);
                                    desc.Status = ParameterJobStatus.Progress;
                                }
                            }

                            try
                            {
                                // Each of IP, IP-SUBNET and IP-GATEWAY in the Dso is replaced by
                                // the edited value only when that value is non-empty and differs.
                                // The old value is kept in a local so the finally block can
                                // restore it if the write does not succeed.
                                try
                                {
                                    //Check if new IP entered.
                                    if (_NSO.Dso.HasProperty("IP"))
                                    {
                                        IPAddress = _NSO.Dso.GetPropertyValue("IP").ToString();
                                        if (string.Compare(_IPAddress, string.Empty, StringComparison.InvariantCultureIgnoreCase) != 0 && string.Compare(_IPAddress, IPAddress, StringComparison.InvariantCultureIgnoreCase) != 0)
                                        {
                                            _NSO.Dso.SetPropertyValue("IP", _IPAddress);
                                            isIedIpSettingsChanged = true;
                                        }
                                    }
                                    if (_NSO.Dso.HasProperty("IP-SUBNET"))
                                    {
                                        subnetMask = _NSO.Dso.GetPropertyValue("IP-SUBNET").ToString();
                                        if (string.Compare(_SubnetMask, string.Empty, StringComparison.InvariantCultureIgnoreCase) != 0 && string.Compare(_SubnetMask, subnetMask, StringComparison.InvariantCultureIgnoreCase) != 0)
                                        {
                                            _NSO.Dso.SetPropertyValue("IP-SUBNET", _SubnetMask);
                                            isIedIpSettingsChanged = true;
                                        }
                                    }
                                    if (_NSO.Dso.HasProperty("IP-GATEWAY"))
                                    {
                                        gateway = _NSO.Dso.GetPropertyValue("IP-GATEWAY").ToString();
                                        if (string.Compare(_Gateway, string.Empty, StringComparison.InvariantCultureIgnoreCase) != 0 && string.Compare(_Gateway, gateway, StringComparison.InvariantCultureIgnoreCase) != 0)
                                        {
                                            _NSO.Dso.SetPropertyValue("IP-GATEWAY", _Gateway);
                                            isIedIpSettingsChanged = true;
                                        }
                                    }
                                }
                                catch(Exception ex)
                                {
                                    // A failure while changing the properties is logged with the
                                    // attempted IP address and rethrown to the catch below, which
                                    // marks the write as failed.
                                    isIedIpSettingsChanged = false;
                                    new PCMToolMessage("WriteParameter: " + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error, "", _NSO.Caption);
                                    new PCMToolMessage(string.Format(resourceManager.GetString("UnableToChangeCommunicationParameter"), _IPAddress),
                                            DRAVEVIO.PCM.Utility.Logging.Category.Warning, "", _NSO.Caption);
                                    throw;
                                }

                                // Success needs two checks: the IED must be reachable again after
                                // the write, and after a short pause it must report that it
                                // accepted the configuration.
                                result = ConPackUtilitiesRIO.IsIEDConnectedAfterWrite(_NSO);
                                if (result)
                                {
                                    new PCMToolMessage(resourceManager.GetString("WaitForFeedback"), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                                    System.Threading.Thread.Sleep(500);
                                    System.Windows.Forms.Application.DoEvents();
                                    result = connUtility.IsConfigurationAcceptedByDevice(_NSO);
                                    if (result)
                                    {
                                        new PCMToolMessage(resourceManager.GetString("successfulWriteParameter"), DRAVEVIO.PCM.Utility.Logging.Category.Information, "", _NSO.Caption);
                                    }
                                    else
                                    {
                                        MessageBox.Show(resourceManager.GetString("ChangedValueNotReflect"), resourceManager.GetString("paramWriting"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        new PCMToolMessage(resourceManager.GetString("ChangedValueNotReflect"), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                                    }
                                }
                                else
                                {
                                    new PCMToolMessage(resourceManager.GetString("communicationFailedAfterWriteOperation"),
                                        DRAVEVIO.PCM.Utility.Logging.Category.Warning, "", _NSO.Caption);

                                }

                            }
                            catch
                            {
                                // Any exception in the post-write checks is treated as a
                                // configuration that did not take effect.
                                result = false;
                                new PCMToolMessage(resourceManager.GetString("ChangedValueNotReflect"), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                            }
                            finally
                            {
                                // On failure, Stopped is raised with the full count, and the
                                // Ethernet properties changed above are restored from the captured
                                // values so the tool does not keep settings the IED rejected.
                                if (result)
                                {
                                    ParameterJobReadyEvent(ParameterJobStatus.Success, description);
                                }
                                else
                                {
                                    if (ParameterJobStatusEvent != null)
                                        ParameterJobStatusEvent(ParameterJobStatus.Stopped, description, description.Length, description.Length);

                                    if (isIedIpSettingsChanged)
                                    {
                                        if (!string.Equals(IPAddress, string.Empty, StringComparison.InvariantCultureIgnoreCase) && _NSO.Dso.HasProperty("IP"))
                                            _NSO.Dso.SetPropertyValue("IP", IPAddress);
                                        if (!string.Equals(subnetMask, string.Empty, StringComparison.InvariantCultureIgnoreCase) && _NSO.Dso.HasProperty("IP-SUBNET"))
                                            _NSO.Dso.SetPropertyValue("IP-SUBNET", subnetMask);
                                        if (!string.Equals(gateway, string.Empty, StringComparison.InvariantCultureIgnoreCase) && _NSO.Dso.HasProperty("IP-GATEWAY"))
                                            _NSO.Dso.SetPropertyValue("IP-GATEWAY", gateway);
                                    }
                                    new PCMToolMessage(resourceManager.GetString("writeOperationCancelled"), DRAVEVIO.PCM.Utility.Logging.Category.Warning, "", _NSO.Caption);
                                }
                            }

                        }
                        //PROCESS INITIATED FROM CRW
                        else
                        {
                            if (!isCreate)
                            {
                                // While CRW runs, a failed file creation sets EndCRWProcess,
                                // raises Stopped and throws to the outer catch; otherwise Success
                                // is raised without any upload.
                                ConPackUtilitiesRIO.EndCRWProcess = true;
                                ParameterJobReadyEvent(ParameterJobStatus.Stopped, description);
                                throw new PCMToolException(resourceManager.GetString("errorWhileWritingParameterFile"), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                            }
                            ParameterJobReadyEvent(ParameterJobStatus.Success, description);
                        }
                    }
                }
                catch
                {
                    // Last stop for every exception of the job: stored credentials are removed and
                    // a warning is logged, chosen by whether the write targets local disk. The
                    // exception is not rethrown.
                    if (_NSO != null)
                        connUtility.RemoveIedUserPassword(_NSO, _tableName, _userNameProp, _passwdProp);
                    if (!ConPackUtilitiesRIO.AllowConfigurationWriteToLocalDisk(_NSO))
                    {
                        new PCMToolMessage(resourceManager.GetString("writeOperationCancelled"), DRAVEVIO.PCM.Utility.Logging.Category.Warning, "", _NSO.Caption);
                    }
                    else
                    {
                        new PCMToolMessage(resourceManager.GetString("ExportConfigFilesFailed"), DRAVEVIO.PCM.Utility.Logging.Category.Warning, "", _NSO.Caption);
                    }
                }
            }
            finally
            {
                // Outside CRW the local file is deleted; while CRW runs it stays at filePath as
                // the result of the write.
                if (!ConPackUtilitiesRIO.IsCRWOngoing(_NSO) && File.Exists(filePath))
                    File.Delete(filePath);
            }
        }

        /// <summary>
        /// This method will check whether IED configuration Ethernet changed during parameter write.
        /// And give an option to keep configuration Ethernet setting in tool or IED.
        /// </summary>
        /// <param name="pcmIOParamFile">New created/existing IED configurationentire file.</param>
        private void CheckCommunicationSettings(string pcmIOParamFile)
        {
            CommunicationParameters iedConfigEthernetParams = null;
            CommunicationParameters pcmIoParamConfigEthernetParams = null;
            string message = string.Empty;

            try
            {
                // Compares the IED's current Ethernet settings with those in the new file. A null
                // from either side, as in local-disk mode or after a failed download, skips the
                // check.
                iedConfigEthernetParams = GetIEDCommunicationParameters();
                pcmIoParamConfigEthernetParams = GetCommunicationParameters(pcmIOParamFile);

                // CompareTo returning anything other than 0 counts as a difference, and the user
                // is asked which settings to keep.
                if (pcmIoParamConfigEthernetParams != null &&
                    iedConfigEthernetParams != null &&
                    pcmIoParamConfigEthernetParams.CompareTo(iedConfigEthernetParams) != 0)
                {
                    message = string.Format(resourceManager.GetString("commSettingMismatch"),
                        iedConfigEthernetParams.IPAddress,
                        iedConfigEthernetParams.SubnetMask,
                        iedConfigEthernetParams.Gateway,
                        pcmIoParamConfigEthernetParams.IPAddress,
                        pcmIoParamConfigEthernetParams.SubnetMask,
                        pcmIoParamConfigEthernetParams.Gateway);
                    DialogResult result = MessageBox.Show(message, resourceManager.GetString("paramWriting"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result.Equals(DialogResult.No))
                    {
                        // Answering No writes the IED's IP address, subnet mask and gateway into
                        // the new file and into the matching fields. Answering Yes leaves the file
                        // as built.
                        XDocument ioParameterDoc = XDocument.Load(pcmIOParamFile);
                        var nodes = from node in ioParameterDoc.Root.Descendants(P_TAG_NAME)
                                    where node.Attribute(NAME_ATTRIBUTE_NAME).Value == "eIp" ||
                                    node.Attribute(NAME_ATTRIBUTE_NAME).Value == "eIpSubNet" ||
                                    (node.Attribute(NAME_ATTRIBUTE_NAME).Value == "eIpGateWay")
                                    select node;

                        // Each eIp, eIpSubNet or eIpGateWay element is matched ignoring case, and
                        // the assignment chain updates the element and the field together.
                        foreach (var node in nodes)
                        {
                            if (node.Attribute(NAME_ATTRIBUTE_NAME).Value.Equals("eIp", StringComparison.InvariantCultureIgnoreCase))
                            {
                                _IPAddress = node.Value = iedConfigEthernetParams.IPAddress;
                            }
                            if (node.Attribute(NAME_ATTRIBUTE_NAME).Value.Equals("eIpSubNet", StringComparison.InvariantCultureIgnoreCase))
                            {
                                _SubnetMask = node.Value = iedConfigEthernetParams.SubnetMask;
                            }
                            if (node.Attribute(NAME_ATTRIBUTE_NAME).Value.Equals("eIpGateWay", StringComparison.InvariantCultureIgnoreCase))
                            {
                                _Gateway = node.Value = iedConfigEthernetParams.Gateway;
                            }
                        }

                        ioParameterDoc.Save(pcmIOParamFile);
                    }

                }
            }
            catch (Exception ex)
            {
                // Failures are only logged; the write goes on with the file as it was.
                new PCMToolMessage("CheckCommunicationSettings:" + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
            }
        }

        /// <summary>
        /// This method will start ProgressBar thread.
        /// </summary>
        private void BeginProgressBar()
        {
            // Only one progress dialog thread can exist; a second call before EndProgressBar has
            // cleared the field throws.
            if (progressBarThread != null)
            {
                throw new ApplicationException(resourceManager.GetString("ThreadAlreadyStarted"));
            }
            // The dialog is created, shown and pumped on its own thread, with a caption built from
            // the IED's Dso "Caption" property, so it keeps redrawing while the calling thread is
            // busy.
            progressBarThread = new Thread(
                new ThreadStart(
                delegate()
                {
                    progressDialogForm = new ProgressDialog(
                        String.Format(resourceManager.GetString("iedRebootingCaption"), _NSO.Dso.GetPropertyValue("Caption").ToString()), 
                        resourceManager.GetString("iedReboot"));
                    progressDialogForm.StartPosition = FormStartPosition.CenterScreen;
                    // The FormClosed handler sets done, which ends the pump loop and lets the
                    // thread finish, so EndProgressBar's Join can return.
                    bool done = false;
                    progressDialogForm.FormClosed +=
                        delegate(object s, FormClosedEventArgs a)
                        {
                            done = true;
                        };
                    progressDialogForm.Show();

                    // We block this thread until the dialog form is closed for any reason.
                    while (!done)
                    {
                        Application.DoEvents();
                        Thread.Sleep(0);
                    }
                }));

            progressBarThread.Start();
        }


        /// <summary>
        /// This method will end progressbar.
        /// </summary>
        /// <param name="p_bAbort"></param>
        private void EndProgressBar(bool p_bAbort)
        {
            // An abort closes the dialog at once after ShowDone. Otherwise the method pumps
            // messages until the dialog is no longer visible. Both paths join the thread and clear
            // both fields so BeginProgressBar can run again.
            if (progressDialogForm != null)
            {
                if (p_bAbort)
                {
                    progressDialogForm.ShowDone();
                    Application.DoEvents();

                    progressDialogForm.Close();
                }
                else
                {
                    progressDialogForm.ShowDone();
                    while (progressDialogForm.Visible)
                    {
                        Application.DoEvents();
                    }
                }
                progressBarThread.Join();
                progressDialogForm = null;
                progressBarThread = null;
            }
        }

        /// <summary>
        /// This method is used to get the communication parameter of IED.
        /// </summary>
        /// <returns></returns>
        private CommunicationParameters GetIEDCommunicationParameters()
        {
            string pcmIOParamFile = string.Empty;
            CommunicationHelper _comHelper = null;
            CommunicationParameters iedConfigCommunicationParams = null;

            // In local-disk mode there is no device to ask, so null is returned and the caller
            // skips the comparison.
            if (ConPackUtilitiesRIO.AllowConfigurationWriteToLocalDisk(_NSO))
            {
                return null;
            }

            try
            {
                pcmIOParamFile = Path.Combine(ConPackUtilitiesRIO.GetADFileDirectory(_NSO), "IedIOParams.xml");

                // Removes any earlier copy, including the one WriteParameter may have made, before
                // downloading again.
                if (File.Exists(pcmIOParamFile)) File.Delete(pcmIOParamFile);

                // A separate helper keeps this download from touching the shared comHelper; it
                // still overwrites the shared result field.
                _comHelper = new ConPackUtilities.CommunicationHelper(_NSO);

                //Download IOParam file from IED
                result = _comHelper.ReadFileFromIED(_NSO, REMOTE_FILE_PATH, pcmIOParamFile, ftpUserName, ftpPassword, false);
                // A failed download is logged and null returned; exceptions are logged the same
                // way.
                if (result == true)
                {
                    iedConfigCommunicationParams = GetCommunicationParameters(pcmIOParamFile);
                }
                else
                {
                    new PCMToolMessage(resourceManager.GetString("unableToGetIOParamFile"), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("GetCommunicationParameters: " + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
                new PCMToolMessage("GetIEDCommunicationParameters: " + resourceManager.GetString("unableToGetComParams"), DRAVEVIO.PCM.Utility.Logging.Category.Error);
            }
            finally
            {
                _comHelper = null;
            }

            return iedConfigCommunicationParams;
        }

        /// <summary>
        /// This method will get the IP address, submask and gateway parameter from IED configuration file.
        /// </summary>
        /// <param name="ioParamLoc">File complete location.</param>
        /// <returns>Ethernet Communication parameters.</returns>
        private CommunicationParameters GetCommunicationParameters(string ioParamLoc)
        {
            CommunicationParameters iedCommParams = null;
            XDocument ioParamDoc = null;
            IEnumerable<XElement> nodes = null;
            try
            {
                // Selects every P element below the root named eIp, eIpSubNet or eIpGateWay; if a
                // name appears more than once, the last match wins.
                ioParamDoc = XDocument.Load(ioParamLoc);
                nodes = from node in ioParamDoc.Root.Descendants(P_TAG_NAME)
                        where node.Attribute(NAME_ATTRIBUTE_NAME).Value == "eIp" ||
                        node.Attribute(NAME_ATTRIBUTE_NAME).Value == "eIpSubNet" ||
                        node.Attribute(NAME_ATTRIBUTE_NAME).Value == "eIpGateWay"
                        select node;

                // Values not present in the file stay at the CommunicationParameters defaults. If
                // loading fails, null is returned; a failure later while reading nodes returns the
                // values read so far.
                iedCommParams = new CommunicationParameters();


                foreach (var node in nodes)
                {
                    if (node.Attribute(NAME_ATTRIBUTE_NAME).Value.Equals("eIp", StringComparison.InvariantCultureIgnoreCase))
                        iedCommParams.IPAddress = node.Value;
                    if (node.Attribute(NAME_ATTRIBUTE_NAME).Value.Equals("eIpSubNet", StringComparison.InvariantCultureIgnoreCase))
                        iedCommParams.SubnetMask = node.Value;
                    if (node.Attribute(NAME_ATTRIBUTE_NAME).Value.Equals("eIpGateWay", StringComparison.InvariantCultureIgnoreCase))
                        iedCommParams.Gateway = node.Value;
                }

            }
            catch (Exception ex)
            {
                new PCMToolMessage("GetCommunicationParameters: " + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
                new PCMToolMessage("GetCommunicationParameters: " + resourceManager.GetString("unableToGetComParams"), DRAVEVIO.PCM.Utility.Logging.Category.Error);
            }

            return iedCommParams;
        }

        /// <summary>
        /// This method is used to update the IOParam.xml with new user values.
        /// </summary>
        private void UpdateParameterValue()
        {
            String parameterXMLPath = string.Empty;
            XmlNode node = null;
            string instanceNumber = string.Empty;
            int count = 0;
            string[] tmpStr_1 = null;
            Dictionary<string, object> macDict = new Dictionary<string, object>();
            Dictionary<string, int> modulesInformation = new Dictionary<string, int>();
            Dictionary<string, int> modulesPosInformation = new Dictionary<string, int>();
            Version iedVer = new Version(1,0);
            bool isCase = false;

            try
            {
                // Writes each description's value into the working document. The Position id comes
                // from the name and firmware, the XPath from the number of dotted parts, and a
                // confirmed NewInstallation goes to the special parameters file instead. Any
                // failure is rethrown as a plain Exception carrying only the message.
                iedVer = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(_NSO));
                if (iedVer >= new Version(1, 5))
                {
                    if (_NSO.Dso.HasProperty("ModulesInformation"))
                        modulesInformation = (Dictionary<string, int>)_NSO.Dso.GetPropertyValue("ModulesInformation");
                    if (_NSO.Dso.HasProperty("ModulesPosInformation"))
                        modulesPosInformation = (Dictionary<string, int>)_NSO.Dso.GetPropertyValue("ModulesPosInformation");
                }

                // Iterates the description field set by WriteParameter, not the document, so every
                // description must have a matching node.
                foreach (
                PCMParameterDescription desc in description)
                {
                    node = xDoc.DocumentElement;
                    parameterXMLPath = string.Empty;

                    //Added for 600 FW 1.5 version support.
                    if (iedVer >= new Version(1, 5) && !desc.Name.Split(new char[] { '.' })[0].Contains(strGeneral))
                    {
                        // From firmware 1.5, non-General modules need the relative slot: SIM8F and
                        // SIM4F are found through their PWRRDIR entry, others by module name, and
                        // the PSM count plus one is subtracted; position 5 with one PSM entry
                        // gives slot "4"? No, slot "3". MVGAPC parameters always sit in Position
                        // 0.
                        if (desc.Name.Split(new char[] { '.' })[0].Contains("SIM8FGGIO") || desc.Name.Split(new char[] { '.' })[0].Contains("SIM4FGGIO"))
                        {
                            instanceNumber = Convert.ToString(modulesPosInformation.FirstOrDefault(x => x.Key.Contains("PWRRDIR" + GetInstanceNumberFromParameter(desc.Name))).Value - (modulesPosInformation.Count(x => x.Key.Contains("PSM")) + 1));
                        }
                        else if (desc.Name.Contains("MVGAPC"))
                        {
                            instanceNumber = "0";
                        }
                        else
                        {
                            instanceNumber = Convert.ToString(modulesPosInformation.FirstOrDefault(x => x.Key.Contains(desc.Name.Split(new char[] { '.' })[0])).Value - (modulesPosInformation.Count(x => x.Key.Contains("PSM")) + 1));
                        }

                    }
                    else
                    {
                        // Before 1.5, and for General names, the instance number from the name is
                        // used, "0" for General.
                        instanceNumber = GetInstanceNumberFromParameter(desc.Name);
                    }

                    // A three-part name "Module.Channel.Param" gives a path such as
                    // "/IED/Position[@id='2']/Channel[@id='3']/P[@name='BIOSCUPP']" when the
                    // instance number is 2. An MVGAPC name matches a P named with the whole
                    // description name. Any other name uses its second part as the P name under
                    // the Position.
                    tmpStr_1 = desc.Name.Split(new char[] { '.' });
                    if (tmpStr_1.Length == 3)
                    {
                        parameterXMLPath = "/" + IED_TAG_NAME + "/" + POSITION_TAG_NAME + '[' + '@' + ID_ATTRIBUTE_NAME + '=' + 
                                           "'" + instanceNumber + "'" + ']' + '/' + CHANNEL_TAG_NAME + '[' + '@' + ID_ATTRIBUTE_NAME + '=' + 
                                           "'" + tmpStr_1[1] + "'" + ']' + '/' + P_TAG_NAME + '[' + '@' + NAME_ATTRIBUTE_NAME + '=' + "'" + tmpStr_1[2] + "'" + ']';
                    }
                    else if (desc.Name.Contains("MVGAPC"))
                    {
                        parameterXMLPath = "/" + IED_TAG_NAME + "/" + POSITION_TAG_NAME + '[' + '@' + ID_ATTRIBUTE_NAME + '=' + "'" + instanceNumber + "'" + ']' + '/' + 
                            P_TAG_NAME + '[' + '@' + NAME_ATTRIBUTE_NAME + '=' + "'" + desc.Name + "'" + ']';
                    }
                    else
                    {
                        parameterXMLPath = "/" + IED_TAG_NAME + "/" + POSITION_TAG_NAME + '[' + '@' + ID_ATTRIBUTE_NAME + '=' + "'" + instanceNumber +
                                           "'" + ']' + '/' + P_TAG_NAME + '[' + '@' + NAME_ATTRIBUTE_NAME + '=' +
                                           "'" + tmpStr_1[1] + "'" + ']';
                    }

                    // Setting NewInstallation to "1" needs confirmation. Yes records it in the
                    // special parameters file; No raises Aborted for the progress bar and throws,
                    // which cancels the whole write.
                    if (desc.Name.Contains("GENERAL.NewInstallation") && Convert.ToString(desc.Value).Equals("1"))
                    {
                        if (MessageBox.Show("You have selected for new installation of SIM8F module, which will reset the energy meter counter and internal statistics information. \n\n Do you want to proceed ?", "Special Operation", MessageBoxButtons.YesNo, MessageBoxIcon.Warning).Equals(DialogResult.Yes))
                        {
                            SpecialParameters<string, string, string, string> _specialparameters = new SpecialParameters<string, string, string, string>();
                            _specialparameters.ModuleID = instanceNumber;
                            // The module type is the first five characters of the module part, for
                            // example "SIM8FGGIO1" gives "SIM8F", and the parameter name is the
                            // third part of the description name.
                            _specialparameters.ModuleType = tmpStr_1[0].Substring(0, 5);
                            _specialparameters.ParamName = tmpStr_1[2];
                            _specialparameters.ParamValue = Convert.ToString(desc.Value);
                            CreateSpecialParamsFile(_specialparameters);
                        }
                        else
                        {
                            if (ParameterJobStatusEvent != null)
                                ParameterJobStatusEvent(ParameterJobStatus.Aborted, description, ++count, description.Length);
                            throw new Exception(resourceManager.GetString("writeOperationCancelled"));
                        }

                        // When NewInstallation is the only description, only the special file is
                        // uploaded and the description's value is set back to 0.
                        if (description.Count() == 1)
                        {
                            wrtSplParmsFileOnly = true;
                            desc.Value = 0;
                            System.Windows.Forms.Application.DoEvents();
                        }
                    }
                    else
                    {
                        //To support channel module number and alias names.
                        XmlNode nn = xDoc.SelectSingleNode(parameterXMLPath);
                        // For IRFMODNR this branch only derives the flag, by the same slot mapping
                        // as ReadParameter; it assigns no text. A target module whose key contains
                        // SCMHGGIO or SCMLGGIO makes the following IRFCHANR get 4 added.
                        if (string.Equals(desc.Name.Split(new char[]{'.'})[1], "IRFMODNR", StringComparison.InvariantCultureIgnoreCase))
                        {
                            instanceNumber = Convert.ToString(Convert.ToInt32(desc.Value) + (modulesPosInformation.Count(x => x.Key.Contains("PSM")) + 1));
                            if (modulesPosInformation.ContainsValue(Convert.ToInt32(instanceNumber)))
                            {
                                string returnKey = modulesPosInformation.FirstOrDefault(v => v.Value.Equals(Convert.ToInt32(instanceNumber))).Key;
                                if (returnKey != null)
                                {
                                    if (returnKey.Contains("SCMHGGIO") || returnKey.Contains("SCMLGGIO"))
                                    {
                                        isCase = true;
                                    }
                                }
                            }
                        }
                        else if (string.Equals(desc.Name.Split(new char[] { '.' })[1], "LNNO", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // LNNO is written with the instance number from the parameter name,
                            // not with the edited value.
                            nn.InnerText = GetInstanceNumberFromParameter(desc.Name);
                        }
                        else if ((desc.Name.Split(new char[] { '.' })[1].Equals("IRFCHANR")) && isCase)
                        {
                            // Reverses the read-side adjustment: a displayed channel 2 is written
                            // as 6, and the flag is cleared for the next module.
                            nn.InnerText = Convert.ToString(Convert.ToInt32(desc.Value) + 4);
                            isCase = false;
                        }
                        else
                        {
                            nn.InnerText = desc.Value.ToString();
                        }
                    }

                    // Edited Ethernet values are kept in fields so WriteParameter can update the
                    // Dso after the upload.
                    if (tmpStr_1[1].Equals("eIp", StringComparison.InvariantCultureIgnoreCase))
                        _IPAddress = desc.Value.ToString();
                    if (tmpStr_1[1].Equals("eIpSubNet", StringComparison.InvariantCultureIgnoreCase))
                        _SubnetMask = desc.Value.ToString();
                    if (tmpStr_1[1].Equals("eIpGateWay", StringComparison.InvariantCultureIgnoreCase))
                        _Gateway = desc.Value.ToString();

                    // Progress counts one step per description.
                    if (ParameterJobStatusEvent != null)
                        ParameterJobStatusEvent(ParameterJobStatus.Progress, description, ++count, description.Length);
                }

                // In local-disk mode an eMac P element is inserted right after eIpGateWay in the
                // General Position with id 0. The MAC address comes from a fresh composition
                // download when the device answers and the firmware is 1.7 or later, otherwise
                // from the Dso MacAddress property, otherwise the fixed default below.
                if (ConPackUtilitiesRIO.AllowConfigurationWriteToLocalDisk(_NSO))
                {
                    string tmpStr = string.Empty;
                    object macAddr = "00-00-00-00-00-00";

                    if (comHelper.IsDeviceOnline(_NSO).Value && iedVer >= new Version(1, 7))
                    {
                        connUtility.DownloadHWComposFile(_NSO, out tmpStr);
                        macAddr = connUtility.GetMacAddressFrmHWCompos(_NSO, tmpStr);
                    }
                    else
                    {
                        if (_NSO.Dso.HasProperty("MacAddress"))
                        {
                            macAddr = _NSO.Dso.GetPropertyValue("MacAddress");
                            macAddr = macAddr.ToString();
                        }
                    }

                    if (macAddr != null)
                    {
                        XmlElement eMac = xDoc.CreateElement(P_TAG_NAME);
                        eMac.SetAttribute(NAME_ATTRIBUTE_NAME, "eMac");
                        eMac.InnerText = macAddr.ToString();
                        // When no eIpGateWay element exists, eNode is null and the insertion
                        // fails; that is only logged as a warning and the file is written without
                        // eMac.
                        XmlNode eNode = xDoc.DocumentElement.SelectSingleNode("/IED/Position[@id = '0' and @type = 'General']/P[@name = 'eIpGateWay']");
                        try
                        {
                            eNode.ParentNode.InsertAfter(eMac, eNode);
                        }
                        catch (Exception ex)
                        {
                            new PCMToolMessage("Error in inserting mac Address to file " + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Warning);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// This method is to append the MVGAPC module paramters to a existing IO Param file.
        /// </summary>
        private void AppendMvgapcParamertesToXmlFile()
        {
            IParameterDataServer paraDs = null;
            IParameter[] iParameter = null;
            string parameterName = string.Empty;

            try
            {
                // Takes the parameter data service from the kernel and looks up the General
                // Position with id 0, the target for MVGAPC parameters. Nothing is appended when
                // no MVGAPC blocks were collected or that Position is missing.
                paraDs = _NSO.Kernel.GetServiceTool("ParameterDataServer") as IParameterDataServer;

                XmlElement eleNode = (XmlElement)xDoc.SelectSingleNode("/IED/Position[@id='0']");
                if (mvgapcFbNsoCollection.Any() && eleNode != null)
                {
                    foreach (IPCMNavigatorStructureObject mvgapcFbNso in mvgapcFbNsoCollection)
                    {
                        // Each parameter of each MVGAPC block becomes an empty P element named
                        // with its IEC 61850 name; UpdateParameterValue fills those whose
                        // description names match.
                        iParameter = paraDs.GetParameters(mvgapcFbNso);

                        foreach (IParameter param in iParameter)
                        {
                            parameterName = param.TypeData.IEC61850Name.ToString();

                            XmlElement elemChild = xDoc.CreateElement("P");
                            elemChild.SetAttribute("name", parameterName);
                            eleNode.AppendChild(elemChild);
                        }
                    }
                    // Saves the changed document to filePath, which the CRW branch of
                    // WriteParameter keeps as its result.
                    xDoc.Save(filePath);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged as a warning, so the write goes on without the MVGAPC
                // parameters.
                new PCMToolMessage(string.Format("{0} ", resourceManager.GetString("ErrorInMvgapcParamsToIoParamsFile")) + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Warning);
            }
        }

        /// <summary>
        /// This method is used to create a new xml file with required parameters
        /// used in CRW module to create IO param file
        /// </summary>
        private void CreateXmlParameterFile()
        {
            XmlTextWriter writer = null;
            IParameterDataServer paraDs = null;
            IParameter[] iParameter = null;
            ArrayList moduleAndChannelList = new ArrayList();
            String instanceNumber = string.Empty;
            string tempstr = string.Empty;
            string parameterName = string.Empty;
            string moduleType = string.Empty;
            Version iedVer = new Version(1, 0);
            string[] paramDetails = null;
            Dictionary<string, int> modulesInformation = new Dictionary<string, int>();
            Dictionary<string, int> modulesPosInformation = new Dictionary<string, int>();
            try
            {
                // Writes a new parameter file to filePath from the default values of the IED's
                // function blocks, then loads it into xDoc. Blocks are visited in the order
                // prepared from GetFBNsos, with MVGAPC blocks set aside for
                // AppendMvgapcParamertesToXmlFile.
                paraDs = _NSO.Kernel.GetServiceTool("ParameterDataServer") as IParameterDataServer;
                if (fbNSOCollection.Count > 0)
                    fbNSOCollection.Clear();
                mvgapcFbNsoCollection.Clear();

                // GetFBNsos fills fbNSOCollection for firmware up to 1.2; for newer firmware it
                // fills funcName, and CreateNSortFBNSOCollection turns that into the list sorted
                // by module position.
                GetFBNsos(_NSO);
                iedVer = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(_NSO));
                if (iedVer >= new Version(1, 5))
                {
                    if (_NSO.Dso.HasProperty("ModulesInformation"))
                        modulesInformation = (Dictionary<string, int>)_NSO.Dso.GetPropertyValue("ModulesInformation");
                    if (_NSO.Dso.HasProperty("ModulesPosInformation"))
                        modulesPosInformation = (Dictionary<string, int>)_NSO.Dso.GetPropertyValue("ModulesPosInformation");
                }
                if (iedVer > new Version(1, 2))
                {
                    fbNSOCollection = CreateNSortFBNSOCollection(funcName, fbNSOCollection);
                }
                writer = new XmlTextWriter(filePath,
                Encoding.UTF8);
                writer.WriteStartDocument();
                writer.WriteStartElement(IED_TAG_NAME);
                writer.WriteAttributeString(Type_ATTRIBUTE_NAME, IED_Type_ATTRIBUTE_VALUE);
                // The version attribute on the root is written only for firmware 1.2 and older.
                if (iedVer <= new Version(1, 2))
                    writer.WriteAttributeString("version", iedVer.ToString());

                // moduleAndChannelList records each module part and each "Module.Channel" pair
                // already opened, so every Position and Channel element is started once. tempstr
                // holds the current channel id and is empty while only a Position is open.
                foreach (IPCMNavigatorStructureObject fbNSO in fbNSOCollection)
                {
                    if (fbNSO.Caption.ToLower().Contains("mvgapc"))
                    {
                        mvgapcFbNsoCollection.Add(fbNSO);
                    }
                    else
                    {
                        iParameter = paraDs.GetParameters(fbNSO);

                        // When a block's first parameter belongs to a module not yet seen, the
                        // open element is closed before the new Position starts.
                        if (iParameter.Count() > 0 && moduleAndChannelList.Count > 0)
                        {
                            if (!moduleAndChannelList.Contains(Convert.ToString(iParameter[0].TypeData.IEC61850Name).Split(new char[] { '.' })[0]))
                            {
                                writer.WriteEndElement();
                            }
                        }

                        foreach (IParameter param in iParameter)
                        {
                            parameterName = param.TypeData.IEC61850Name.ToString();

                            //Added for 600 FW 1.5 version support.
                            paramDetails = parameterName.Split(new char[] { '.' });
                            // Starting a new Position first closes an open Channel, when tempstr
                            // is non-empty, and then writes the id and type attributes, the id
                            // derived from firmware version and module name as in
                            // UpdateParameterValue.
                            if (!moduleAndChannelList.Contains(paramDetails[0]))
                            {
                                //Write the top mandatory element as 'Position' element only once.
                                if (!tempstr.Equals(string.Empty, StringComparison.InvariantCultureIgnoreCase))
                                    writer.WriteEndElement();

                                //Create a "Position" element
                                writer.WriteStartElement(POSITION_TAG_NAME);

                                //Added for 600 FW 1.5 version support.
                                if (iedVer >= new Version(1, 5) && !paramDetails[0].Contains(strGeneral))
                                {
                                    if (paramDetails[0].Contains("SIM8FGGIO") || paramDetails[0].Contains("SIM4FGGIO"))
                                    {
                                        instanceNumber = Convert.ToString(modulesPosInformation.FirstOrDefault(x => x.Key.Contains("PWRRDIR" + GetInstanceNumberFromParameter(parameterName))).Value - (modulesPosInformation.Count(x => x.Key.Contains("PSM")) + 1));
                                    }
                                    else
                                    {
                                        instanceNumber = Convert.ToString(modulesPosInformation.FirstOrDefault(x => x.Key.Contains(paramDetails[0])).Value - (modulesPosInformation.Count(x => x.Key.Contains("PSM")) + 1));
                                    }
                                    new PCMToolMessage(Convert.ToString(modulesPosInformation.Count(x => x.Key.Contains("PSM"))), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                                }
                                else
                                {
                                    instanceNumber = GetInstanceNumberFromParameter(parameterName);
                                }
                                moduleType = GetModuleTypeFromParameter(parameterName);


                                writer.WriteAttributeString(ID_ATTRIBUTE_NAME, instanceNumber);

                                //Setting TYPE attribute
                                writer.WriteAttributeString(Type_ATTRIBUTE_NAME, moduleType);

                                // Records the module so later parameters of the same module are
                                // written into this Position, and clears tempstr because no
                                // Channel is open yet.
                                moduleAndChannelList.Add(paramDetails[0]);
                                tempstr = string.Empty;
                            }


                            // A three-part name opens a Channel under the current Position,
                            // closing any previous Channel first. For example,
                            // "DIM8GGIO2.BIOSCUPP" followed by "DIM8GGIO2.3.X" gives a Position
                            // holding P BIOSCUPP and then Channel 3 holding P X.
                            if (paramDetails.Length == 3 && !moduleAndChannelList.Contains(paramDetails[0] + "." + paramDetails[1]))
                            {
                                if (!tempstr.Equals(string.Empty, StringComparison.InvariantCultureIgnoreCase))
                                    writer.WriteEndElement();

                                //Create a "Channel" element.
                                writer.WriteStartElement(CHANNEL_TAG_NAME);


                                //Setting channel number as a id attribute in Channel.
                                writer.WriteAttributeString(ID_ATTRIBUTE_NAME, paramDetails[1]);


                                moduleAndChannelList.Add(paramDetails[0] + "." + paramDetails[1]);
                                tempstr = paramDetails[1];
                            }

                            // NewInstallation is never written to the file; it reaches the IED
                            // only through the special parameters file.
                            if (!parameterName.Contains("GENERAL.NewInstallation"))
                            {
                                //Write the actual element and value
                                writer.WriteStartElement(P_TAG_NAME);
                                // The P name is the last part of the name: the third part for
                                // channel parameters, the second otherwise.
                                if (paramDetails.Length == 3)
                                {
                                    writer.WriteAttributeString(NAME_ATTRIBUTE_NAME, paramDetails[2]);
                                }
                                else
                                {
                                    writer.WriteAttributeString(NAME_ATTRIBUTE_NAME, paramDetails[1]);
                                }
                                // From firmware 1.5 LNNO gets the instance number from the name;
                                // every other P gets the parameter type's default value.
                                if (iedVer >= new Version(1, 5))
                                {
                                    if (string.Equals(paramDetails[1], "LNNO", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        writer.WriteString(GetInstanceNumberFromParameter(parameterName));
                                    }
                                    else
                                    {
                                        writer.WriteString(param.TypeData.DefaultValue.ToString());
                                    }
                                }
                                else
                                {
                                    writer.WriteString(param.TypeData.DefaultValue.ToString());
                                }
                                writer.WriteEndElement();
                            }
                        }
                    }
                }
                // Closes the innermost open element.
                writer.WriteFullEndElement();
            }
            catch (Exception ex)
            {
                new PCMToolMessage("CreateXmlParameterFileChannelWise: " + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
                throw;
            }
            finally
            {
                // Closing the writer in finally releases the file even when building fails.
                if (writer != null)
                    writer.Close();
            }
            try
            {
                // Reloads the written file into xDoc so the following steps edit what was just
                // written; a load failure is logged and rethrown.
                xDoc.Load(filePath);
            }
            catch (Exception ex)
            {
                new PCMToolMessage("CreateXmlParameterFileChannelWise: " + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
                throw;
            }
        }
        
        /// <summary>
        /// This method will create a new XML file which will contain special settings, 
        /// which are need to be written in IED unconditionally.
        /// </summary>
        /// <param name="specialparameters"></param>
        private void CreateSpecialParamsFile(SpecialParameters<string, string, string, string> specialparameters)
        {
            // Adds one Position with a single P to the special parameters file, creating the file
            // with an IED root when absent. Each call appends another Position. For example,
            // module "1", type SIM8F, name NewInstallation and value "1" give a Position with id 1
            // and type SIM8F holding a P named NewInstallation with text 1.
            XmlDocument _xDoc = new XmlDocument();
            XmlNode rootNode = null;
            // Remembered in the field so WriteParameter can find, upload and delete the file.
            specialParamsFilePath = Path.Combine(ConPackUtilitiesRIO.GetADFileDirectory(_NSO), SPECIAL_PARAMS_FILE);
            if (!File.Exists(specialParamsFilePath))
            {
                rootNode = _xDoc.AppendChild(_xDoc.CreateElement(IED_TAG_NAME));
            }
            else
            {
                _xDoc.Load(specialParamsFilePath);
                rootNode = _xDoc.SelectSingleNode("/" + IED_TAG_NAME);
            }
            XmlNode posNode = rootNode.AppendChild(_xDoc.CreateElement(POSITION_TAG_NAME));
            XmlAttribute idAttr = posNode.Attributes.Append(_xDoc.CreateAttribute(ID_ATTRIBUTE_NAME));
            idAttr.Value = specialparameters.ModuleID;
            XmlAttribute typeAttr = posNode.Attributes.Append(_xDoc.CreateAttribute(Type_ATTRIBUTE_NAME));
            typeAttr.Value = specialparameters.ModuleType;
            XmlNode parameterNode = posNode.AppendChild(_xDoc.CreateElement(P_TAG_NAME));
            XmlAttribute attribute = parameterNode.Attributes.Append(_xDoc.CreateAttribute(NAME_ATTRIBUTE_NAME));
            attribute.Value = specialparameters.ParamName;
            parameterNode.InnerText = specialparameters.ParamValue;
            _xDoc.Save(specialParamsFilePath);

        }

        /// <summary>
        /// This method is used to sort the list of IPCMNavigatorStructure objects as per dependency
        /// </summary>
        /// <param name="funcNames">Collection of Name of Function blocks with corresponding IPCMNavigatorStructureObject</param>
        /// <param name="fbNSOCollection">A collection of 'Function Block based IPCMNavigatorStructureObject's</param>
        /// <returns>sorted collection of IPCMNavigatorStructureObject</returns>
        private List<IPCMNavigatorStructureObject> CreateNSortFBNSOCollection(Dictionary<string, IPCMNavigatorStructureObject> funcNames, List<IPCMNavigatorStructureObject> fbNSOCollection)
        {
            try
            {
                // Appends the blocks in funcName to the given list, sorted by module position. For
                // each key, the part before '+' names the module. When it contains '_', its first
                // segment is used, or the second when the first is "LD0"; the value comes from the
                // first modulesPosInformation key containing that text, and 0 when none does.
                string tmpStr = string.Empty;
                int returnValue = 0;
                Version iedVer = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(_NSO));
                Dictionary<string, int> modulesInformation = new Dictionary<string, int>();
                Dictionary<string, int> modulesPosInformation = new Dictionary<string, int>();
                Dictionary<IPCMNavigatorStructureObject, int> dictWithoutInfoBlocks = new Dictionary<IPCMNavigatorStructureObject, int>();
                Dictionary<IPCMNavigatorStructureObject, int> dictInfoBlocks = new Dictionary<IPCMNavigatorStructureObject, int>();
                
                if (iedVer >= new Version(1, 5))
                {
                    if (_NSO.Dso.HasProperty("ModulesInformation"))
                        modulesInformation = (Dictionary<string, int>)_NSO.Dso.GetPropertyValue("ModulesInformation");
                    if (_NSO.Dso.HasProperty("ModulesPosInformation"))
                        modulesPosInformation = (Dictionary<string, int>)_NSO.Dso.GetPropertyValue("ModulesPosInformation");
                }

                if (funcName != null && funcName.Count > 0)
                {
                    foreach (KeyValuePair<string, IPCMNavigatorStructureObject> f in funcName)
                    {
                        // For example, a key "LD0_DOM4GGIO1+Settings" gives the module part
                        // "LD0_DOM4GGIO1", which is looked up as "DOM4GGIO1".
                        tmpStr = f.Key.Split(new char[]{'+'})[0];
                        if (tmpStr.Contains("_"))
                        {
                            if (!string.Equals((tmpStr.Split(new char[]{'_'})[0]), "LD0"))
                                returnValue = modulesPosInformation.FirstOrDefault(x => x.Key.Contains(tmpStr.Split(new char[] { '_' })[0])).Value;
                            else
                                returnValue = modulesPosInformation.FirstOrDefault(x => x.Key.Contains(tmpStr.Split(new char[] { '_' })[1])).Value;
                        }
                        else
                            returnValue = modulesPosInformation.FirstOrDefault(x => x.Key.Contains(tmpStr)).Value;
                        // Keys containing "Settings" or "Configuration1" go in one group and all
                        // others in a second group, which is added after the first.
                        if (f.Key.Contains("Settings") || f.Key.Contains("Configuration1"))
                            dictWithoutInfoBlocks.Add(f.Value, returnValue);
                        else
                            dictInfoBlocks.Add(f.Value, returnValue);
                    }
                }
                foreach (KeyValuePair<IPCMNavigatorStructureObject, int> kp in dictInfoBlocks)
                {
                    dictWithoutInfoBlocks.Add(kp.Key, kp.Value);
                }
                // Sorts ascending by module position, so blocks of lower slots come first in the
                // generated file.
                var temp = from pair in dictWithoutInfoBlocks
                           orderby pair.Value ascending
                           select pair;

                foreach (KeyValuePair<IPCMNavigatorStructureObject, int> kp in temp)
                {
                    fbNSOCollection.Add(kp.Key);
                }
            }
            catch (Exception ex)
            {
                new PCMToolException("Failed sorting the fbNSOCollection list \n\r" + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
            }

            // Errors end in the catch, and the list is returned with whatever had been appended so
            // far.
            return fbNSOCollection;

        }

        /// <summary>
        /// This method is used to ge the paramterset with IPCMNavigatorStructureObject.
        /// </summary>
        /// <param name="fbNSOCollection"></param>
        /// <param name="collectionIndex"></param>
        /// <returns></returns>
        private int GetPrevNoInFBNsoCollection(List<IPCMNavigatorStructureObject> fbNSOCollection, int collectionIndex)
        {
            // Reads an instance number from the caption of the block collectionIndex places from
            // the end of the list; 1 means the last block. The number after the first ':' is used
            // if present, otherwise the last two characters: "Block:12" gives 12 and "DIM8GGIO03"
            // gives 3. Any failure is logged and gives 0.
            int retValue = 0;
            string tmpHolder = string.Empty;
            try
            {
                if (fbNSOCollection[fbNSOCollection.Count - collectionIndex] != null)
                {
                    if (fbNSOCollection[fbNSOCollection.Count - collectionIndex].Caption.Contains(':'))
                    {
                        tmpHolder = fbNSOCollection[fbNSOCollection.Count - collectionIndex].Caption.Split(new char[] { ':' })[1];
                        retValue = Convert.ToInt32(tmpHolder);
                    }
                    else
                    {
                        tmpHolder = fbNSOCollection[fbNSOCollection.Count - collectionIndex].Caption;
                        tmpHolder = tmpHolder.Substring(tmpHolder.Length - 2, 2);
                        retValue = Convert.ToInt32(tmpHolder);
                    }
                }
                else
                {
                    retValue = 0;
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Error fetching the Instance number of previous function block in collection. \r\n" + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
                return (0);
            }
            return retValue;
        }

        /// <summary>
        /// This method is used to get the module instance number
        /// </summary>
        /// <param name="parameterName"></param>
        /// <returns></returns>
        private string GetInstanceNumberFromParameter(string parameterName)
        {
            // Names starting with "General", compared case-sensitively, give "0". Others give
            // GetFbInstNo of the first dotted part. Failures are logged and rethrown.
            string valueRet = string.Empty;
            try
            {
                
                if (parameterName.StartsWith(strGeneral))
                    valueRet = "0";
                else
                    valueRet = ConPackUtilitiesRIO.GetFbInstNo(parameterName.Split(new char[] { '.' })[0]).ToString();
            }
            catch (Exception ex)
            {
                new PCMToolMessage("GetInstanceNumberFromParameter: " + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
                throw;
            }
            return valueRet;
        }

        /// <summary>
        /// This method is used to get the module type.
        /// </summary>
        /// <param name="parameterName"></param>
        /// <returns></returns>
        private string GetModuleTypeFromParameter(string parameterName)
        {
            // General names give their first dotted part, names containing "MVGAPC" give
            // "General", and all others give GetPrefix of the first dotted part.
            string valueRet = string.Empty;
            try
            {
                if (parameterName.StartsWith(strGeneral))
                    valueRet = parameterName.Split(new char[] { '.' })[0];
                else if (parameterName.Contains("MVGAPC"))
                    valueRet = strGeneral;
                else
                    valueRet = ConPackUtilitiesRIO.GetPrefix(parameterName.Split(new char[] { '.' })[0]);
            }
            catch (Exception ex)
            {
                new PCMToolMessage("GetModuleTypeFromParameter: " + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
                throw;
            }
            return valueRet;

        }
        
        /// <summary>
        /// This method will validate existing DOM modules and SCM4 to avoid conflict between digital output and IIGOOSE connections.
        /// </summary>
        /// <param name="xDoc">XML document.</param>
        /// <returns>False, if digital output module and SCM4 conflict each other using configuration, else true.</returns>
        private bool ValidateParameters(ref XmlDocument xDoc)
        {
            // Checks the document before it is saved or uploaded; false means the write must not
            // go on, and a dialog and log entry have normally explained why. The IRF and ERF rules
            // apply only below firmware 1.6, the MAC format check applies to every version, and
            // the DIM8 or DIM8L thresholds are checked last. Any exception, such as a missing
            // node, returns false without a message.
            string xPath = string.Empty;
            XmlNode nn = null;
            XmlNodeList description = null;
            XmlNodeList moduleDefinedParams = null;
            ArrayList availableDom = new ArrayList();
            int dimLcupp = 0;
            int dimLcHys = 0;
            string moduleNrIRF = string.Empty;
            string channelNrIRF = string.Empty;
            string IRF = string.Empty;
            string ERF = string.Empty;
            Version iedVer = null;
            string tempMsg = string.Empty;
            string tempString = string.Empty;
            Dictionary<string, int> modulesPosInformation = new Dictionary<string, int>();

            try
            {
                // Refreshes the function block lists in the same way as CreateXmlParameterFile.
                if (fbNSOCollection.Count > 0)
                    fbNSOCollection.Clear();

                GetFBNsos(_NSO);
                iedVer = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(_NSO));
                if (iedVer > new Version(1, 2))
                {
                    fbNSOCollection = CreateNSortFBNSOCollection(funcName, fbNSOCollection);
                }

                tempMsg = string.Empty;
                tempString=string.Empty;
                if (iedVer >= new Version(1, 5))
                {
                    if (_NSO.Dso.HasProperty("ModulesPosInformation"))
                        modulesPosInformation = (Dictionary<string, int>)_NSO.Dso.GetPropertyValue("ModulesPosInformation");
                }

                // The valid IRF and ERF modules are the DOM modules: from firmware 1.5 their slots
                // come from modulesPosInformation, shifted back by the PSM count plus one, and
                // before that from GetAvailableDOMInstanceList.
                if (iedVer >= new Version(1, 5))
                {
                    foreach (KeyValuePair<string, int> kp in modulesPosInformation)
                    {
                        if (iedVer >= new Version(1, 5))
                        {
                            if (kp.Key.Contains("DOM"))
                            {
                                availableDom.Add(Convert.ToString(kp.Value - (modulesPosInformation.Count(x => x.Key.Contains("PSM")) + 1)));
                            }
                        }
                    }
                }
                else
                {
                    //Get Available DOM field instance lsit to avoid wrong linking of IRF.
                    availableDom = ConPackUtilitiesRIO.GetAvailableDOMInstanceList(_NSO);
                }

                // Before firmware 1.6 the General Position's parameters are scanned in document
                // order. IRFMODNR and ERFMODNR must each be "0" or the slot of an available DOM;
                // the matching CHANR value is appended to form a combined string, for example
                // module 2 and channel 3 give "23".
                if (iedVer < new Version(1, 6))
                {

                    xPath = "/" + IED_TAG_NAME + '/' + POSITION_TAG_NAME + '[' + '@' + Type_ATTRIBUTE_NAME + '=' + "'" + strGeneral + "'" + ']';
                    nn = xDoc.SelectSingleNode(xPath);
                    moduleDefinedParams = nn.ChildNodes;
                    // Get the net values for IRF
                    foreach (XmlNode mod in moduleDefinedParams)
                    {
                        if (mod.Attributes[NAME_ATTRIBUTE_NAME].Value.Contains("IRFMODNR"))
                        {
                            // IRF is reset for each IRFMODNR so only the latest module and channel
                            // pair is compared below.
                            IRF = string.Empty;

                            //If no module instance number is added in IOPram-IRFMODNR
                            if(string.Compare(mod.InnerText,"0", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                IRF = "0";
                            }
                            else
                            {
                                foreach (string currentModuleNr in availableDom)
                                {
                                    if (string.Compare(currentModuleNr, mod.InnerText, StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {
                                        IRF = currentModuleNr;
                                        break;
                                    }
                                }
                            }

                            // An empty IRF means the module number matched no DOM. The message
                            // names SCM4I4O as an option only for firmware above 1.5, and the
                            // dialog caption depends on whether CRW is running.
                            if (string.Compare(IRF, string.Empty, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                if (iedVer > new Version(1, 5))
                                {
                                    if (!ConPackUtilitiesRIO.IsCRWOngoing(_NSO))
                                        MessageBox.Show(resourceManager.GetString("paramCantBe") + mod.InnerText + resourceManager.GetString("linkToDigitalModOrSCM4I4O"), resourceManager.GetString("paramWriting"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    else
                                        MessageBox.Show(resourceManager.GetString("paramCantBe") + mod.InnerText + resourceManager.GetString("linkToDigitalModOrSCM4I4O"), resourceManager.GetString("iedWrite"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    new PCMToolMessage(resourceManager.GetString("paramCantBe") + mod.InnerText + resourceManager.GetString("linkToDigitalModOrSCM4I4O"), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                                }
                                else
                                {
                                    if (!ConPackUtilitiesRIO.IsCRWOngoing(_NSO))
                                        MessageBox.Show(resourceManager.GetString("paramCantBe") + mod.InnerText + resourceManager.GetString("linkToDigitalMod"), resourceManager.GetString("paramWriting"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    else
                                        MessageBox.Show(resourceManager.GetString("paramCantBe") + mod.InnerText + resourceManager.GetString("linkToDigitalMod"), resourceManager.GetString("iedWrite"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    new PCMToolMessage(resourceManager.GetString("paramCantBe") + mod.InnerText + resourceManager.GetString("linkToDigitalMod"), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                                }
                                return (false);
                            }
                        }

                        // Appends the channel to the module number, building the combined IRF
                        // value.
                        if (mod.Attributes[NAME_ATTRIBUTE_NAME].Value.Contains("IRFCHANR"))
                            IRF = IRF+mod.InnerText;

                        // Get the net values for ERF
                        if (mod.Attributes[NAME_ATTRIBUTE_NAME].Value.Contains("ERFMODNR"))
                        {
                            // ERF follows the same rules as IRF, but its message always names only
                            // digital modules.
                            ERF = string.Empty;

                            //If no module instance number is added in IOPram-RFMODNR
                            if (string.Compare(mod.InnerText, "0", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                ERF = "0";
                            }
                            else
                            {
                                foreach (string currentModuleNr in availableDom)
                                {
                                    if (string.Compare(currentModuleNr, mod.InnerText, StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {
                                        ERF = currentModuleNr;
                                        break;
                                    }
                                }
                            }

                            if (string.Compare(ERF, string.Empty, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                if (!ConPackUtilitiesRIO.IsCRWOngoing(_NSO))
                                    MessageBox.Show(resourceManager.GetString("paramCantBe") + mod.InnerText + resourceManager.GetString("linkToDigitalMod"), resourceManager.GetString("paramWriting"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                else
                                    MessageBox.Show(resourceManager.GetString("paramCantBe") + mod.InnerText + resourceManager.GetString("linkToDigitalMod"), resourceManager.GetString("iedWrite"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                new PCMToolMessage(resourceManager.GetString("paramCantBe") + mod.InnerText + resourceManager.GetString("linkToDigitalMod"), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                                return (false);
                            }
                        }
                        if (mod.Attributes[NAME_ATTRIBUTE_NAME].Value.Contains("ERFCHANR"))
                            ERF = ERF + mod.InnerText;

                    }
                    // IRF and ERF may not point at the same module and channel: if both start with
                    // a non-zero digit and the combined strings are equal, such as "23" and "23",
                    // the write is rejected.
                    if ((string.Compare(IRF[0].ToString(), "0", StringComparison.InvariantCultureIgnoreCase) != 0) && (string.Compare(ERF[0].ToString(), "0", StringComparison.InvariantCultureIgnoreCase) != 0) && (string.Compare(IRF, ERF, StringComparison.InvariantCultureIgnoreCase) == 0))
                    {
                        if (!ConPackUtilitiesRIO.IsCRWOngoing(_NSO))
                            MessageBox.Show(resourceManager.GetString("sameModuleNrAndChannelNr"), resourceManager.GetString("paramWriting"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        else
                            MessageBox.Show(resourceManager.GetString("sameModuleNrAndChannelNr"), resourceManager.GetString("iedWrite"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        new PCMToolMessage(resourceManager.GetString("sameModuleNrAndChannelNr"), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                        return (false);
                    }

                    //Module instance number and channel number both should be zero "0"
                    xPath = "/" + IED_TAG_NAME + '/' + POSITION_TAG_NAME + '[' + '@' + Type_ATTRIBUTE_NAME + '=' + "'" + strGeneral + "'" + ']' + '/' + P_TAG_NAME + '[' + '@' + NAME_ATTRIBUTE_NAME + '=' + "'" + "IRFMODNR" + "'" + ']';
                    // Reads the IRF module and channel numbers again to enforce that both are zero
                    // or both are non-zero; module 0 with channel 3, or module 2 with channel 0,
                    // is rejected.
                    nn = xDoc.SelectSingleNode(xPath);
                    moduleNrIRF = nn.InnerText;

                    xPath = "/" + IED_TAG_NAME + '/' + POSITION_TAG_NAME + '[' + '@' + Type_ATTRIBUTE_NAME + '=' + "'" + strGeneral + "'" + ']' + '/' + P_TAG_NAME + '[' + '@' + NAME_ATTRIBUTE_NAME + '=' + "'" + "IRFCHANR" + "'" + ']';
                    nn = xDoc.SelectSingleNode(xPath);
                    channelNrIRF = nn.InnerText;
                    // Module or Channel should be zero.
                    if ((channelNrIRF.Equals("0", StringComparison.InvariantCultureIgnoreCase)) && !(moduleNrIRF.Equals("0", StringComparison.InvariantCultureIgnoreCase))
                      || (moduleNrIRF.Equals("0", StringComparison.InvariantCultureIgnoreCase)) && !(channelNrIRF.Equals("0", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        if (!ConPackUtilitiesRIO.IsCRWOngoing(_NSO))
                            MessageBox.Show(resourceManager.GetString("modNrChanNrMustBeZero"), resourceManager.GetString("paramWriting"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        else
                            MessageBox.Show(resourceManager.GetString("modNrChanNrMustBeZero"), resourceManager.GetString("iedWrite"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        new PCMToolMessage(resourceManager.GetString("modNrChanNrMustBeZero"), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                        return (false);

                    }
                }
                
                //Validate pubMacAdd format
                if (!isValidMACAddress(ref xDoc))
                {
                    // pubMacAdd in the General Position must have the form that isValidMACAddress
                    // accepts; otherwise both parts of the message are shown and logged and the
                    // write is rejected.
                    if (!ConPackUtilitiesRIO.IsCRWOngoing(_NSO))
                        MessageBox.Show(resourceManager.GetString("invalidMACAddressFormat") + "\n" +
                            resourceManager.GetString("MACAddressFormat"), resourceManager.GetString("paramWriting"),
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    else
                        MessageBox.Show(resourceManager.GetString("invalidMACAddressFormat") + "\n" +
                            resourceManager.GetString("MACAddressFormat"), resourceManager.GetString("iedWrite"),
                            MessageBoxButtons.OK, MessageBoxIcon.Error);

                    new PCMToolMessage(resourceManager.GetString("invalidMACAddressFormat"),
                        DRAVEVIO.PCM.Utility.Logging.Category.Error);
                    new PCMToolMessage(resourceManager.GetString("MACAddressFormat"),
                        DRAVEVIO.PCM.Utility.Logging.Category.Error);
                    return (false);
                }

                //To verify SNTP Server Sync interval
                if (iedVer>=new Version(1,8))
                {
                    // From firmware 1.8 a non-standard SNTP interval only warns and does not
                    // affect the result.
                    SntpSyncIntervalWarning(ref xDoc);
                }

                /////////////////validation for BIOSCUPP < BIOSCHYS///////////////////////
                xPath = "/" + IED_TAG_NAME + '/' + POSITION_TAG_NAME + '[' + '@' + Type_ATTRIBUTE_NAME + '=' + "'" + "DIM8" + "'" + " or " +
                                                '@' + Type_ATTRIBUTE_NAME + '=' + "'" + "DIM8L" + "'" + ']';

                // Every DIM8 or DIM8L Position must have BIOSCUPP greater than BIOSCHYS; the names
                // are matched with Contains and parsed with int.Parse, so text that is not a
                // number rejects the write through the catch.
                description = xDoc.SelectNodes(xPath);

                foreach (XmlNode mod in description)
                {
                    moduleDefinedParams = mod.ChildNodes;
                    foreach (XmlNode moduleDefinedParam in moduleDefinedParams)
                    {
                        if (moduleDefinedParam.Attributes[NAME_ATTRIBUTE_NAME] != null)
                        {
                            if (moduleDefinedParam.Attributes[NAME_ATTRIBUTE_NAME].Value.Contains("BIOSCUPP"))
                                dimLcupp = int.Parse(moduleDefinedParam.InnerText);

                            if (moduleDefinedParam.Attributes[NAME_ATTRIBUTE_NAME].Value.Contains("BIOSCHYS"))
                                dimLcHys = int.Parse(moduleDefinedParam.InnerText);
                        }
                    }

                    //BIOSCUPP should be less than BIOSCHYS
                    if (dimLcHys >= dimLcupp)
                    {
                        // Equal values fail too: BIOSCUPP 10 with BIOSCHYS 10 is rejected, and the
                        // message names the module as type, GGIO and id.
                        if (!ConPackUtilitiesRIO.IsCRWOngoing(_NSO))
                            MessageBox.Show(mod.Attributes[Type_ATTRIBUTE_NAME].Value + strGGIO + mod.Attributes[ID_ATTRIBUTE_NAME].Value + resourceManager.GetString("moreThanBIOSCUPPValue"), resourceManager.GetString("paramWriting"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        else
                            MessageBox.Show(mod.Attributes[Type_ATTRIBUTE_NAME].Value + strGGIO + mod.Attributes[ID_ATTRIBUTE_NAME].Value + resourceManager.GetString("moreThanBIOSCUPPValue"), resourceManager.GetString("iedWrite"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        new PCMToolMessage(mod.Attributes[Type_ATTRIBUTE_NAME].Value + strGGIO + mod.Attributes[ID_ATTRIBUTE_NAME].Value + resourceManager.GetString("moreThanBIOSCUPPValue"), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                        return (false);
                    }
                }

            }
            catch
            {

                // Any exception, such as a missing General Position or IRF node, rejects the write
                // without a message.
                return false;
            }
            return (true);
        }


        /// <summary>
        /// This method will verify that IED ethernet SNTP server Sync interval parameter value does not equal to 15. 
        /// If so, user gets a warning message.
        /// </summary>
        /// <param name="xDoc">Reference to a xml file for RIO SPA configuration.</param>
        private void SntpSyncIntervalWarning(ref XmlDocument xDoc)
        {
            try
            {
                // Reads eIpSNTPSyncInt from the General Position. Text that is not an integer is
                // logged as a warning and skipped, any value other than 15 shows a warning dialog,
                // and a missing node ends in the catch as a logged warning. Nothing here stops the
                // write.
                string xPath = "/" + IED_TAG_NAME + '/' + POSITION_TAG_NAME + '[' + '@' + Type_ATTRIBUTE_NAME + '=' + "'" + ParameterDispatcherRIO.strGeneral +
                       "'" + ']' + '/' + P_TAG_NAME + '[' + '@' + NAME_ATTRIBUTE_NAME + '=' + "'" + "eIpSNTPSyncInt" + "'" + ']';
                XmlNode sntpSyncIntervalNode = xDoc.SelectSingleNode(xPath);

                int sntpSyncIntervalValue;
                bool isSucceeded = int.TryParse(sntpSyncIntervalNode.InnerText, out sntpSyncIntervalValue);
                if (!isSucceeded)
                {
                    new PCMToolMessage(string.Format("{0}", resourceManager.GetString("SNTPParseError")), DRAVEVIO.PCM.Utility.Logging.Category.Warning);
                    return;
                }

                if (sntpSyncIntervalValue != 15)
                {
                    MessageBox.Show(resourceManager.GetString("sntpSyncIntervalMsg"),
                        resourceManager.GetString("sntpSyncIntervalCaption"), 
                        MessageBoxButtons.OK, 
                        MessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage(string.Format("{0}. Exception : {1}", resourceManager.GetString("SNTPSyncIntervalException"), ex.Message), DRAVEVIO.PCM.Utility.Logging.Category.Warning);
            }

        }

        /// <summary>
        /// This method will validate mac address format.
        /// eg. 00-34-F3-52-32-E2 is valid mac address format.
        /// </summary>
        /// <param name="xDoc">XML Document.</param>
        /// <returns>True if mac address is of valid format else false</returns>
        private bool isValidMACAddress(ref XmlDocument xDoc)
        {
            XmlNode node = null;
            string xPath = string.Empty;
            // Hexadecimal digits in lowercase; the comparisons below ignore case, so "F3" and "f3"
            // are both accepted.
            string[] arr = new string[] {"0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "a", "b",
                                         "c", "d", "e", "f"};
            string macAddress = string.Empty;
            string[] words = null;
            bool first = false;
            bool second = false;

            try
            {

                // Looks up pubMacAdd in the General Position; a missing node throws when its text
                // is read, and the catch returns false.
                xPath = '/' + IED_TAG_NAME +
                        '/' + POSITION_TAG_NAME + '[' + '@' + Type_ATTRIBUTE_NAME + '=' + "'" + ParameterDispatcherRIO.strGeneral + "'" + ']' +
                        '/' + P_TAG_NAME + '[' + '@' + NAME_ATTRIBUTE_NAME + '=' + "'" + "pubMacAdd" + "'" + ']';
                node = xDoc.SelectSingleNode(xPath);

                macAddress = node.InnerText;

                // The address must split on '-' into exactly six groups of exactly two hexadecimal
                // characters: "0034-F3-52-32-E2" fails the group count, and "0G-34-F3-52-32-E2"
                // fails the digit test.
                words = macAddress.Split(new char[] { '-' });

                if (words.Length == 6)
                {
                    foreach (string s in words)
                    {
                        if (s.Length == 2)
                        {
                            first = second = false;
                            // The inner loop stops as soon as both characters of the group have
                            // matched some digit.
                            foreach (string x in arr)
                            {
                                if (x.Equals(s[0].ToString(), StringComparison.InvariantCultureIgnoreCase))
                                    first = true;
                                if (x.Equals(s[1].ToString(), StringComparison.InvariantCultureIgnoreCase))
                                    second = true;
                                if (first && second)
                                {
                                    break;
                                }
                            }
                            if (!(first && second))
                                return false;
                        }
                        else
                            return false;
                    }
                }
                else
                    return false;

                return true;
            }
            catch
            {
                return false;
            }

        }
        /// <summary>
        /// Walks the navigator tree below rootNso recursively and collects function blocks. For
        /// firmware up to 1.2, nodes with type code 1040 go into fbNSOCollection. For newer
        /// firmware, nodes with type code 1040 or 406 whose FunctionID contains '-' are parsed as a
        /// Guid, resolved to a type name with GetTypeNameWithGuid and added to funcName. Failures
        /// are rethrown as CommonReadWriteException while CRW runs and as PCMToolException
        /// otherwise.
        /// </summary>
        public void GetFBNsos(IPCMNavigatorStructureObject rootNso)
        {
            try
            {
                var parentNso = ConPackUtilitiesRIO.GetParentNso(rootNso, DataStructureObjectType.IED);
                
                // The version is taken from the IED that contains rootNso, so recursive calls on
                // child nodes use the same firmware rules.
                Version iedVer = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(parentNso));

                foreach (IPCMNavigatorStructureObject childNSO in rootNso.GetAllNodesOnObject())
                {
                    if (iedVer <= new Version(1, 2))
                    {
                        if ((int)childNSO.Dso.DataStructureObjectType == 1040)
                        {
                            fbNSOCollection.Add(childNSO);
                        }
                    }

                    //for fw version >=1.3
                    else
                    {
                        if ((int)childNSO.Dso.DataStructureObjectType == 1040 || ((int)childNSO.Dso.DataStructureObjectType == 406))
                        {
                            string functionID = string.Empty;
                            string functionRev = string.Empty;
                            string name = string.Empty;
                            if (childNSO.Dso.HasProperty("FunctionID"))
                            {
                                if (childNSO.Dso.HasProperty("FunctionID"))
                                    functionID = (string)childNSO.Dso.GetPropertyValue("FunctionID");
                                if (childNSO.Dso.HasProperty("FunctionRevision"))
                                    functionRev = (string)childNSO.Dso.GetPropertyValue("FunctionRevision");
                                if (functionID.Contains("-"))
                                {
                                    Guid guidFunc = new Guid(functionID);
                                    bool isPS = true;
                                    name = ConPackUtilitiesRIO.GetTypeNameWithGuid(guidFunc, ConPackUtilitiesRIO.GetParentNso(childNSO, DataStructureObjectType.IED), isPS, functionRev);
                                    functionID = name;
                                    // A name is added only when it is non-empty, does not contain
                                    // "Information" and is not already present, so the first block
                                    // with a given type name wins.
                                    if (!funcName.ContainsKey(name) && !name.Contains("Information") && !string.IsNullOrEmpty(name))
                                    {
                                        funcName.Add(name, childNSO);
                                    }
                                }
                            }
                        }
                    }
                    // Recurses into every child that has children of its own, so blocks at any
                    // depth are found.
                    if (childNSO.GetAllNodesOnObject().Length != 0)
                        GetFBNsos(childNSO);
                }
            }
            catch (Exception ex)
            {
                if(ConPackUtilitiesRIO.IsCRWOngoing(_NSO))
                    throw new CommonReadWriteException(ex.Message, CommonReadWriteException.ExceptionSeverity.Fatal);
                else
                    throw new PCMToolException(ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Warning);
            }

        }

        #region IPCMParameterDispatcher_v13 Members
        public bool SilentMode 
        {
            get
            {
                return _silentMode;
            }
            set
            {
                _silentMode = value;
            }
        }
        #endregion

        /// <summary>
        /// Function to stop the current parameter read/write operation
        /// </summary>
        public void StopParameterJob()
        {
            // Only sets the flag; a running job sees it at its next check and no thread is
            // interrupted.
            stopParameterJob = true;
        }

        /// <summary>
        /// IPCMParameterDispatcher_v11
        /// </summary>
        /// <returns></returns>
        public bool HasFunctionSpecificSettingGroups()
        {
            return false;
        }

        /// <summary>
        /// IPCMParameterDispatcher_v11
        /// Function to start parameter read job for RIO
        /// </summary>
        /// <param name="description">Parameter description</param>
        /// <param name="jobControl">Job Type</param>
        /// <param name="parameterList">Edited Parameter List</param>
        public void StartParameterReadJob(PCMParameterDescription[] description, ParameterJobControl jobControl, IEditedParameter[] parameterList)
        {
            try
            {
                // An offline device raises Stopped on the calling thread without starting a
                // thread. Exceptions here, including one from the online check, are only logged
                // and raise no event.
                if (!comHelper.IsDeviceOnline(_NSO).Value)
                {
                    ParameterJobReadyEvent(ParameterJobStatus.Stopped, description);
                }
                else
                {
                    // Each read runs on a new thread that receives the description array as its
                    // argument; ReadParameter reports the outcome through the job events.
                    thread = new Thread(new ParameterizedThreadStart(ReadParameter));
                    thread.Start(description);
                }
            }
            catch (Exception exception)
            {
                new PCMToolMessage("StartParameterReadJob: " + exception.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
            }
        }

        public event SettingGroupSelectionEventHandler SettingGroupChanged;

        /// <summary>
        /// IPCMParameterDispatcher_v11
        /// Function to start parameter write job for RIO
        /// </summary>
        /// <param name="description">Parameter description</param>
        /// <param name="jobControl">Job Type</param>
        /// <param name="parameterList">Edited Parameter List</param>
        public void StartParameterWriteJob(PCMParameterDescription[] description, ParameterJobControl jobControl, IEditedParameter[] parameterList)
        {
            try
            {
                // The write flag is set before the thread starts, so a read started meanwhile
                // already sees a write in progress.
                IsWriteParametersOngoing = true;
                thread = new Thread(new ParameterizedThreadStart(WriteParameter));
                thread.Name = "ParameterWriteThread";
                thread.Start(description);
            }
            catch (Exception exception)
            {
                new PCMToolMessage("StartParameterWriteJob: " + exception.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
            }
        }

        /// <summary>
        /// IPCMParameterDispatcher_v11
        /// Get the Verbs supported by the tool.
        /// </summary>
        /// <param name="nso"></param>
        /// <returns>PCMVerbCollection of verbs supported such as Read and Write</returns>
        public PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject nso)
        {
            //Not Applicable
            return null;
        }

        /// <summary>
        /// IPCMParameterDispatcher_v11
        /// Function to get the active setting group 
        /// </summary>
        /// <param name="nso"></param>
        /// <returns></returns>
        public int GetActiveSettingGroup(IPCMNavigatorStructureObject nso)
        {
            //Not Applicable
            return 1;
        }

        /// <summary>
        /// IPCMParameterDispatcher_v11
        /// Function to find out whether the IED has Setting groups.
        /// </summary>
        /// <param name="nso"></param>
        /// <returns></returns>
        public bool HasSettingGroups(IPCMNavigatorStructureObject nso)
        {
            //Not Applicable
            return false;
        }

        /// <summary>
        /// IPCMParameterDispatcher_v11
        /// Function to find out the number of setting groups
        /// </summary>
        /// <returns></returns>
        public int SettingGroupsInUse()
        {
            //Not Applicable
            return 0;
        }
    }
}
