/*
 * Manages one connection context to a device object in the navigator tree. It checks whether the
 * device is reachable by confirming the object sits in the Protocol structure, has an IP and
 * answers a ping. It opens communication sessions through PCMCommunicationWrapper and runs
 * parameter read and write jobs that block on a ManualResetEvent until a wrapper callback stores
 * the result. File transfers go through an FTP helper from FTPFactory, while login is negotiated
 * over a raw control socket. BeginSession must come before ReadParameter or WriteParameter, and
 * EndSession or Dispose releases the session. Progress is raised through OnUpdateEvent, and the
 * helper's own progress events are forwarded there as well.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using System.Net.Sockets;
using System.Net;
using DRAVEVIO.PCM.Communication;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.Data.EnumTypes;
using System.Threading;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM;
using System.Windows.Forms;
using DRAVEVIO.PCM.Tools.IEDUM.BusinessObjects;
using System.Linq;
using System.Net.NetworkInformation;
using System.IO;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    /// <summary>
    /// Uses two FTP paths. _ftpHelper performs connect, transfer, listing, delete, directory change
    /// and close. clientSocket and cSocket carry a control and data channel built by hand, which
    /// AuthenticateFTPSession uses for login and for the USER and PASS exchange. FTPClose only
    /// calls into _ftpHelper, while Cleanup only closes the two raw sockets.
    /// </summary>
    public class CommunicationHelper : IDisposable
    {
        /// <summary>
        /// The Resourcemanager
        /// </summary>
        System.Resources.ResourceManager resourceManager = null;
        /// <summary>
        /// Supplies the default IED username and password that AuthenticateFTPSession starts from
        /// before any stored credential pair overrides them.
        /// </summary>
        private ConPackUtilitiesRIO conpackUtilies = null;
        /// <summary>
        /// Several methods create this lazily, but BeginSession opens the session on it. EndSession
        /// and Dispose set it back to null, so ReadParameter and WriteParameter throw
        /// commNotInitialized until BeginSession runs again.
        /// </summary>
        private PCMCommunicationWrapper communicationWrapper;

        /// <summary>
        /// Created once in the constructor from the navigator object. Dispose closes it,
        /// unsubscribes from it and sets it to null.
        /// </summary>
        private DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.FTPHelper.IFtpHelper _ftpHelper = null;
        /// <summary>Event for reporting progress, error status etc.</summary>
        public event UpdateEventHandler OnUpdateEvent;
        /// <summary>
        /// Receives only the event args, with no sender. _ftpHelper_OnUpdateEvent adapts the
        /// helper's (sender, e) event to this shape.
        /// </summary>
        public delegate void UpdateEventHandler(UpdateEventEventArgs e);

        /// <summary>
        /// MRE for blocking until the response from the call ReadParameter has arrived
        /// </summary>
        private ManualResetEvent readMre;
        /// <summary>
        /// MRE for blocking until the response from the call WriteParameter has arrived
        /// </summary>
        private ManualResetEvent writeMre;
        /// <summary>
        /// The four job fields below are written by the wrapper's ready and status callbacks and
        /// read by ReadParameter or WriteParameter after the wait returns. They are volatile so the
        /// waiting thread reads the values stored just before Set.
        /// </summary>
        private volatile PCMParameterDescription[] readJobDesc;
        private volatile PCMParameterDescription[] writeJobDesc;
        private volatile ParameterJobStatus readJobStatus;
        private volatile ParameterJobStatus writeJobStatus;
        /// <summary>
        /// The file-name overloads of ReadFileFromIED and ReadHWComposFileFromIED reset this to
        /// false and set it to true only when their read succeeds.
        /// </summary>
        private bool tempOldConfFileVersion = false;

        /// <summary>
        /// The standard name of an IO params file
        /// </summary>
        private const string IOParam_FILE_NAME = "IOParams.xml";
        /// <summary>
        /// If a user logs in as ADMINISTRATOR, AuthenticateFTPSession sends FACTORY to the device
        /// instead. If the user logs in as FACTORY, it sends FACTORY1.
        /// </summary>
        private const string FTP_ADMIN_USER = "ADMINISTRATOR";
        private const string FTP_FACTORY_USER = "FACTORY";
        /// <summary>
        /// Standard FTP control port, used by ConnectToIED for the control connection.
        /// </summary>
        private int remotePort = 21;
        private int bytes;
        /// <summary>
        /// ReadFTPLine treats a Receive call that returns fewer than BLOCK_SIZE (512) bytes as the
        /// end of the server's reply.
        /// </summary>
        private static int BLOCK_SIZE = 512;
        private Byte[] buffer = new Byte[BLOCK_SIZE];
        /// <summary>
        /// clientSocket is the control connection opened by ConnectToIED. cSocket is the
        /// passive-mode data connection opened by CreateDataSocket.
        /// </summary>
        private Socket clientSocket, cSocket;
        /// <summary>
        /// retValue holds the three-digit code of the latest FTP reply and reply holds its full
        /// line. ReadFTPReply sets both after every SendFTPCommand, and callers check retValue
        /// right after each command.
        /// </summary>
        private int retValue;
        private string reply;
        /// <summary>
        /// When true, the raw FTP routines log connects, commands and every reply line. It is
        /// changed only through SetDebugMode.
        /// </summary>
        private bool debug = false;
        private Encoding ASCII = Encoding.ASCII;

        // To detect redundant calls
        private bool _disposed = false;

        /// <summary>Property to return an indication on if the temp file for version A was used or not</summary>
        /// <summary>Variable to indicate if the old temp file for version A tools was used during ReadFileFromIED</summary>
        public bool TempOldConfFileVersion
        {
            // Reflects only the most recent file-name-based read call on this instance.
            get { return tempOldConfFileVersion; }
        }

        /// <summary>
        /// The resource manager is created first because it is passed to FTPFactory.GetFtpHelper
        /// and used for every localized message later on.
        /// </summary>
        public CommunicationHelper(IPCMNavigatorStructureObject nso)
        {
            // Each instance creates its own resourceManager, and Dispose sets only this
            // instance's one to null.
            resourceManager = new System.Resources.ResourceManager(
                                        "DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Dyn_ConPackUtilities",
                                        System.Reflection.Assembly.GetExecutingAssembly());


            // Both events start unsignaled. ReadParameter and WriteParameter also Reset them
            // before each job.
            readMre = new ManualResetEvent(false);
            writeMre = new ManualResetEvent(false);

            // The field is null on a new instance, so this branch always creates the utilities
            // object.
            if (conpackUtilies == null)
                conpackUtilies = new ConPackUtilitiesRIO();

            // Subscribing here forwards the helper's progress to this class's OnUpdateEvent
            // subscribers. Dispose removes the subscription.
            _ftpHelper = DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.FTPHelper.FTPFactory.GetFtpHelper(nso, resourceManager);
            _ftpHelper.OnUpdateEvent += _ftpHelper_OnUpdateEvent;

        }

        #region // IsDeviceOnline() functions /////////////////////////////////////

        /// <summary>
        /// Check if a physical device is a real IED and if the device is physically online.
        /// </summary>
        /// <param name="nso"></param>
        public bool? IsDeviceOnline(IPCMNavigatorStructureObject nso)
        {
            // Both checks return plain bool, so this method only ever returns true or false.
            bool? ret = null;
            ret = IsObjectRDForCommunication(nso);

            if (ret == false) return false;

            // The ping only runs for objects that passed the structural check. This avoids up to
            // three 1.5-second pings for objects that are not devices.
            ret = IsDeviceConnected(nso);

            if (ret == false) return false;

            return true;
        }

        #endregion // IsDeviceOnline() functions /////////////////////////////////////

        /// <summary>
        ///Check that this object really is an IED, and is in protocol folder and with IP address
        /// </summary>
        /// <param name="iedNavigatorStructureObject"></param>
        /// <returns></returns>
        private bool IsObjectRDForCommunication(IPCMNavigatorStructureObject iedNavigatorStructureObject)
        {
            // get navigator structure for device
            IPCMNavigatorStructure[] navigatorStructures = iedNavigatorStructureObject.Kernel.Navigator.GetStructures();
            // If no Protocol structure exists, this stays null and the GetObject call below
            // throws. The catch block then treats the object as not being in the protocol folder.
            IPCMNavigatorStructure fiidNavigatorStructure = null;
            bool isProtocol = false;

            // loop until you find the protocol structure
            foreach (IPCMNavigatorStructure temp in navigatorStructures)
            {
                if (temp.StructureType.Equals(DataStructureType.Protocol))
                {
                    fiidNavigatorStructure = temp;
                    break;
                }
            }

            // check that the iednso is actually located in protocol folder
            try
            {
                // Casts the Dso to the concrete DataStructureObject and its type collection to
                // ArrayList. Any failed cast is caught and the object counts as not protocol.
                if (((System.Collections.ArrayList)((DRAVEVIO.PCM.Data.DataStructureObject)iedNavigatorStructureObject.Dso).DataStructureTypeCollection).Contains(DataStructureType.Protocol))
                {
                    // The object counts as a protocol device only if the Protocol structure
                    // actually holds an entry for this same Dso.
                    IPCMNavigatorStructureObject protocolNso = fiidNavigatorStructure.GetObject(iedNavigatorStructureObject.Dso);
                    if (protocolNso != null)
                        isProtocol = true;
                    else
                        isProtocol = false;
                }
                else
                {
                    isProtocol = false;
                }
            }
            catch
            {
                isProtocol = false;
            }

            // If this object is in the protocol folder, then it is probably an IED device  
            // if it also has IP property, the the physical device has connection attribute, and we want to ping it...
            if (isProtocol)
            {
                try
                {
                    // A present but empty IP property still yields false. Exceptions while reading
                    // the property are swallowed, and the method also returns false.
                    if (iedNavigatorStructureObject.Dso.HasProperty("IP"))
                    {
                        string ip = "";
                        ip = (string)iedNavigatorStructureObject.Dso.GetPropertyValue("IP");
                        if (!string.IsNullOrEmpty(ip)) return true;
                    }
                }
                catch
                {
                }
            }
            return false;
        }

        /// <summary>
        /// Looks up the address in two steps. The wrapper's selected IP address is tried first, and
        /// the Dso "IP" property is the fallback when that is empty or the lookup failed. The
        /// address is then pinged up to three times.
        /// </summary>
        private bool IsDeviceConnected(IPCMNavigatorStructureObject nso)
        {
            Ping pingSender = new Ping();
            PingOptions options = new PingOptions();
            string ip = "";
            // The same fixed ASCII payload is sent with every echo request.
            byte[] pingData = Encoding.ASCII.GetBytes("xthisispingdatafromfiiedconpackx");
            // Each ping waits 1500 ms, so three unanswered attempts take about 4.5 seconds before
            // the method gives up.
            int timeout = 1500;
            PingReply reply = null;

            try
            {
                try
                {
                    // A failure to create the wrapper is swallowed. The GetSelectedIPAddress call
                    // below then throws on the null wrapper, is caught, and the property fallback
                    // is used.
                    if (communicationWrapper == null)
                        communicationWrapper = new PCMCommunicationWrapper();
                }
                catch
                {
                }

                try
                {
                    ip = communicationWrapper.GetSelectedIPAddress(nso);
                }
                catch
                {
                    new PCMToolMessage("Getting active IP address from communication wrapper failed.", Category.Information);
                }

                // If the wrapper yields an empty address and the Dso has no IP property, the
                // method returns false without pinging.
                if (string.IsNullOrEmpty(ip))
                {
                    if (nso.Dso.HasProperty("IP"))
                        ip = (string)nso.Dso.GetPropertyValue("IP");
                    else
                    {
                        new PCMToolMessage("Can't find IEDs IP address.", Category.Information);
                        return false;
                    }
                }

            }
            catch
            {
                // The outer catch covers failures while reading the Dso property. Those also
                // return false.
                new PCMToolMessage("Getting IEDs IP address from projectdata server failed.", Category.Information);
                return false;
            }

            if (!string.IsNullOrEmpty(ip))
            {
                try
                {
                    //Sometimes it takes more times to ping something. e.g. if a unit is a PC laptop in the standby (sleep) modus,
                    //then the ping will fail the first time, but will suceed the second time. 
                    //Therefore we need to try more than once...
                    for (int i = 0; i < 3; i++)
                    {
                        new PCMToolMessage("Now pinging the IED in address:" + ip, Category.Information);
                        reply = pingSender.Send(ip, timeout, pingData, options);
                        // The first Success reply returns true. Other statuses move on to the next
                        // attempt, while an exception from Send aborts the loop and returns false.
                        if ((reply != null) && (reply.Status == IPStatus.Success))
                        {
                            new PCMToolMessage(ip + " replied", Category.Information);
                            return true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    new PCMToolMessage("Pinging the IED in address:" + ip + " failed. " + ex.Message, Category.Information);
                    return false;
                }
            }
            else
            {
                new PCMToolMessage("IEDs IP address was not valid.", Category.Information);
                return false;
            }

            // Reached only after three non-successful replies. The status of the last reply is
            // logged.
            new PCMToolMessage("Pinging the IED in address:" + ip + " failed.", Category.Information);
            if (reply != null)
                new PCMToolMessage("Ping status code was: " + reply.Status, Category.Information);

            return false;
        }

        /// <summary>
        /// Finds the same Protocol-structure entry as IsObjectRDForCommunication, then moves to its
        /// enclosing Protocol-type object and asks PCMCommManagementService to restart that OPC
        /// server. Every failure is logged and returns false.
        /// </summary>
        public bool RestartOPCServer(IPCMNavigatorStructureObject nso)
        {
            if (communicationWrapper == null)
            {
                communicationWrapper = new PCMCommunicationWrapper();
            }
            try
            {
                // If the service tool is missing, this cast yields null and the RestartOPCServer
                // call below throws. The outer catch then returns false.
                PCMCommManagementService _commManagementService = (PCMCommManagementService)nso.Kernel.GetServiceTool("PCMCommManagementService");

                IPCMNavigatorStructure[] navigatorStructures = nso.Kernel.Navigator.GetStructures();
                IPCMNavigatorStructure fiidNavigatorStructure = null;
                IPCMNavigatorStructureObject fiidNavigatorStructureObject = null;
                bool isProtocol = false;

                // loop until you find the protocol structure
                foreach (IPCMNavigatorStructure temp in navigatorStructures)
                {
                    if (temp.StructureType.Equals(DataStructureType.Protocol))
                    {
                        fiidNavigatorStructure = temp;
                        break;
                    }
                }

                // check that the iednso is actually located in protocol folder
                try
                {
                    if (((System.Collections.ArrayList)((DRAVEVIO.PCM.Data.DataStructureObject)nso.Dso).DataStructureTypeCollection).Contains(DataStructureType.Protocol))
                    {
                        // GetObject is called twice for the same Dso. The first call only tests
                        // for presence, and the second stores the entry.
                        if (fiidNavigatorStructure.GetObject(nso.Dso) != null)
                        {
                            isProtocol = true;
                            fiidNavigatorStructureObject = fiidNavigatorStructure.GetObject(nso.Dso);
                        }
                    }
                    else
                    {
                        isProtocol = false;
                    }
                }
                catch
                {
                    isProtocol = false;
                }

                if (isProtocol)
                {
                    // ConPackUtilitiesRIO.GetParentNso looks for the enclosing object of Protocol
                    // type. A null result ends the method with false.
                    fiidNavigatorStructureObject = ConPackUtilitiesRIO.GetParentNso(fiidNavigatorStructureObject, DataStructureObjectType.Protocol);
                    if (fiidNavigatorStructureObject == null)
                    {
                        new PCMToolMessage("Couldn't find OPC server!!!", Category.Information);
                        return false;
                    }
                    _commManagementService.RestartOPCServer(fiidNavigatorStructureObject);
                }
                else
                {
                    new PCMToolMessage("Couldn't find OPC server!!!", Category.Information);
                    return false;
                }
            }
            catch (Exception ex) 
            {
                new PCMToolMessage("Restarting OPC server failed! " + ex.Message, Category.Information);
                return false; 
            }
            return true;
        }

        #region // RebootDevice() function //////////////////////
        /// <summary>
        /// Request IED reboot
        /// Function will write the IOParams.xml by calling WriteFileToIED() 
        /// </summary>
        /// <param name="nso"></param>
        /// <returns>null if we didn't attept to reboot</returns> 
        /// <returns>If we did write IOParams file and reboot successfully, true is returned, otherwise false</returns> 
        /// Function tries to reconnect to the device within secondsToWait seconds, and should be set to a reasonably high value.
        public bool? RebootDevice(IPCMNavigatorStructureObject nso, int secondsToWait)
        {
            // Example: secondsToWait = 120 gives tryCount = 40. Because the loop stops only when
            // currentTry exceeds tryCount, that means 41 polls 3 seconds apart after the initial
            // 15-second sleep. secondsToWait = 1000 gives 333, which the cap below lowers to 100.
            bool? rettval = null;
            int secondsToWaitBetweenChecksToIed = 3;
            int tryCount = secondsToWait / secondsToWaitBetweenChecksToIed;
            int currentTry = 0;
            // These fixed credentials are passed straight to WriteFileToIED, which forwards them
            // to OpenFTPConnection.
            string FTPuser = ConPackUtilitiesRIO.FTP_USER_NAME;
            string FTPpass = ConPackUtilitiesRIO.FTP_PASSWORD;

            // Max time to wait should be 5 minutes
            if (tryCount * secondsToWaitBetweenChecksToIed > 300)
                tryCount = 300 / secondsToWaitBetweenChecksToIed;

            try
            {
                // BeginSession throws when nso is null, when the device status check fails or when
                // the reservation reports Offline. Any of these ends the reboot with false before
                // anything is written.
                BeginSession(nso);  
            }
            catch (Exception ex)
            {
                new PCMToolMessage(ex.Message, Category.Error, "", (nso != null) ? nso.Caption : "", "");
                return false;
            }

            new PCMToolMessage("REBOOT sequesnce: Writing setting resrvation", Category.Information);
            new PCMToolMessage("REBOOT sequesnce: Writing commit", Category.Information);

            string result = string.Empty;

            // The IOParams file is taken from the object's AD file directory. The bare name
            // IOParams.xml has no backslash, so WriteFileToIED uses it unchanged as the remote
            // name.
            string localFilePath = Path.Combine(ConPackUtilitiesRIO.GetADFileDirectory(nso), IOParam_FILE_NAME);
            try
            {
                FileInfo file = new FileInfo(localFilePath);
                // If the local file is missing, rettval stays null. Exceptions from the write are
                // swallowed and also leave rettval unchanged. In both cases the wait and polling
                // below still run.
                if (file.Exists)
                {
                    rettval = WriteFileToIED(nso, IOParam_FILE_NAME, file.FullName, FTPuser, FTPpass, false);
                }
                else
                {
                    new PCMToolMessage("", Category.Information);
                }

            }
            catch { }



            // Waits 15 seconds before the first poll. A device that has not yet gone down would
            // otherwise answer at once and be reported as back online.
            Thread.Sleep(15000);

            while (true)
            {
                Thread.Sleep(secondsToWaitBetweenChecksToIed * 1000);

                // Each poll runs the full IsDeviceOnline check, which can add up to about 4.5
                // seconds of pinging on top of the 3-second sleep.
                if (IsDeviceOnline(nso) == true)
                    return true;        // wohoo! the device is now back online

                currentTry++;

                if (currentTry > tryCount)
                    break;
            }
            // Reached only if the device never answered. The result is null if no file was
            // written, false if the write failed, or true if the write succeeded but the device
            // stayed unreachable.
            return rettval;
        }
        #endregion

        /// <summary>
        /// Uses the same two-step lookup as IsDeviceConnected: the wrapper's selected address
        /// first, then the Dso "IP" property. It returns an empty string instead of throwing when
        /// neither yields an address.
        /// </summary>
        public string GetIPAddress(IPCMNavigatorStructureObject iedNavigatorStructureObject)
        {
            string iedIP = "";
            try
            {
                try
                {
                    if (communicationWrapper == null)
                    {
                        communicationWrapper = new PCMCommunicationWrapper();
                    }
                }
                catch
                {
                }
                try
                {
                    iedIP = communicationWrapper.GetSelectedIPAddress(iedNavigatorStructureObject);
                }
                catch
                {
                    new PCMToolMessage("Getting active IP address from communication wrapper failed.", Category.Information);
                }

                if (string.IsNullOrEmpty(iedIP))
                {
                    if (iedNavigatorStructureObject.Dso.HasProperty("IP"))
                        iedIP = (string)iedNavigatorStructureObject.Dso.GetPropertyValue("IP");
                    else
                    {
                        new PCMToolMessage("Can't find IEDs IP address.", Category.Information);
                        return "";
                    }
                }
            }
            catch
            {
                new PCMToolMessage("Can't find IEDs IP address.", Category.Information);
                return string.Empty;
            }


            return iedIP;
        }

        /// <summary>
        /// Does authentificate and connect to I/O device
        /// </summary>
        /// <param name="iedNavigatorStructureObject"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public bool OpenFTPConnection(IPCMNavigatorStructureObject iedNavigatorStructureObject, ref string username, ref string password, ConPackUtilitiesRIO.ConnPackDispatcher dispatcher, bool silentMode)
        {
            // The credentials are passed by ref, so any values the helper assigns during connect
            // and login flow back to the caller. An empty address from GetIPAddress is passed on
            // to the helper as is, and any exception is logged and turns into false.
            ThrowIfDisposed();
            bool success = false;

            try
            {
                success = _ftpHelper.CreateAndConnect(iedNavigatorStructureObject, GetIPAddress(iedNavigatorStructureObject), ref username, ref password, dispatcher, silentMode);
            }
            catch (Exception exc)
            {
                new PCMToolMessage(exc.Message, DRAVEVIO.PCM.Utility.Logging.Category.Information);
                success = false;
            }
            return success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="iedNavigatorStructureObject"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="silentMode"></param>
        /// <returns></returns>
        public bool AuthenticateFTPSession(IPCMNavigatorStructureObject iedNavigatorStructureObject, out string username, out string password, bool silentMode)
        {
            string iedIP = "";
            // Later assignments override earlier ones. Defaults come first, then the CRW pair.
            // When no CRW operation is running, the CW, STK, PST and UMT pairs follow in that
            // order, each replacing the previous only if both its username and password are
            // non-empty. Example: with only CW and PST set, PST wins.
            username = conpackUtilies.IEDusername;
            password = conpackUtilies.IEDpasswd;

            // If no PD_IEDValue propertytable exist and we are not in CRW mode, 
            // this means that the user has connected to an user defined IED object.
            // No COM850 or DNP3 FTP username and password exist, so create them before we continue
            if (!iedNavigatorStructureObject.Dso.HasPropertyTable("PD_IEDValue"))
                iedNavigatorStructureObject.Dso.CreatePropertyTable("PD_IEDValue");

            // CRW takes precedence over dispatcher LogIn
            if (iedNavigatorStructureObject.Dso.HasProperty("CRWUsername", "PD_IEDValue") &&
                    String.Compare(iedNavigatorStructureObject.Dso.GetPropertyValue("CRWUsername", "PD_IEDValue").ToString(),
                                  string.Empty, StringComparison.InvariantCultureIgnoreCase) != 0 &&
                    iedNavigatorStructureObject.Dso.HasProperty("CRWPassword", "PD_IEDValue") &&
                    String.Compare(iedNavigatorStructureObject.Dso.GetPropertyValue("CRWPassword", "PD_IEDValue").ToString(),
                                  string.Empty, StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                username = iedNavigatorStructureObject.Dso.GetPropertyValue("CRWUsername", "PD_IEDValue").ToString();
                password = iedNavigatorStructureObject.Dso.GetPropertyValue("CRWPassword", "PD_IEDValue").ToString();
            }

            // The other Dispatchers are a lower priority.
            if (ConPackUtilitiesRIO.IsCRWOngoing(iedNavigatorStructureObject) == false)
            {
                if (iedNavigatorStructureObject.Dso.HasProperty("CWUsername", "PD_IEDValue") &&
                    String.Compare(iedNavigatorStructureObject.Dso.GetPropertyValue("CWUsername", "PD_IEDValue").ToString(),
                                  string.Empty, StringComparison.InvariantCultureIgnoreCase) != 0 &&
                    iedNavigatorStructureObject.Dso.HasProperty("CWPassword", "PD_IEDValue") &&
                    String.Compare(iedNavigatorStructureObject.Dso.GetPropertyValue("CWPassword", "PD_IEDValue").ToString(),
                                  string.Empty, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    username = iedNavigatorStructureObject.Dso.GetPropertyValue("CWUsername", "PD_IEDValue").ToString();
                    password = iedNavigatorStructureObject.Dso.GetPropertyValue("CWPassword", "PD_IEDValue").ToString();
                }

                if (iedNavigatorStructureObject.Dso.HasProperty("STKUsername", "PD_IEDValue") &&
                    String.Compare(iedNavigatorStructureObject.Dso.GetPropertyValue("STKUsername", "PD_IEDValue").ToString(),
                                  string.Empty, StringComparison.InvariantCultureIgnoreCase) != 0 &&
                    iedNavigatorStructureObject.Dso.HasProperty("STKPassword", "PD_IEDValue") &&
                    String.Compare(iedNavigatorStructureObject.Dso.GetPropertyValue("STKPassword", "PD_IEDValue").ToString(),
                                  string.Empty, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    username = iedNavigatorStructureObject.Dso.GetPropertyValue("STKUsername", "PD_IEDValue").ToString();
                    password = iedNavigatorStructureObject.Dso.GetPropertyValue("STKPassword", "PD_IEDValue").ToString();
                }

                if (iedNavigatorStructureObject.Dso.HasProperty("PSTUsername", "PD_IEDValue") &&
                    String.Compare(iedNavigatorStructureObject.Dso.GetPropertyValue("PSTUsername", "PD_IEDValue").ToString(),
                                  string.Empty, StringComparison.InvariantCultureIgnoreCase) != 0 &&
                    iedNavigatorStructureObject.Dso.HasProperty("PSTPassword", "PD_IEDValue") &&
                    String.Compare(iedNavigatorStructureObject.Dso.GetPropertyValue("PSTPassword", "PD_IEDValue").ToString(),
                                  string.Empty, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    username = iedNavigatorStructureObject.Dso.GetPropertyValue("PSTUsername", "PD_IEDValue").ToString();
                    password = iedNavigatorStructureObject.Dso.GetPropertyValue("PSTPassword", "PD_IEDValue").ToString();
                }

                if (iedNavigatorStructureObject.Dso.HasProperty("UMTUsername", "PD_IEDValue") &&
                    String.Compare(iedNavigatorStructureObject.Dso.GetPropertyValue("UMTUsername", "PD_IEDValue").ToString(),
                                  string.Empty, StringComparison.InvariantCultureIgnoreCase) != 0 &&
                    iedNavigatorStructureObject.Dso.HasProperty("UMTPassword", "PD_IEDValue") &&
                    String.Compare(iedNavigatorStructureObject.Dso.GetPropertyValue("UMTPassword", "PD_IEDValue").ToString(),
                                  string.Empty, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    username = iedNavigatorStructureObject.Dso.GetPropertyValue("UMTUsername", "PD_IEDValue").ToString();
                    password = iedNavigatorStructureObject.Dso.GetPropertyValue("UMTPassword", "PD_IEDValue").ToString();
                }
            }

            // In kernel debug mode the method returns true right after choosing credentials. No
            // connection or login is attempted, and the out parameters carry the chosen pair.
            if (iedNavigatorStructureObject.Kernel != null && iedNavigatorStructureObject.Kernel.DebugModeEnabled)
            {
                return true;
            }

            // While a CRW operation runs, the CRW pair is read again and used regardless of the
            // checks above.
            if (ConPackUtilitiesRIO.IsCRWOngoing(iedNavigatorStructureObject))
            {
                username = iedNavigatorStructureObject.Dso.GetPropertyValue("CRWUsername", "PD_IEDValue").ToString();
                password = iedNavigatorStructureObject.Dso.GetPropertyValue("CRWPassword", "PD_IEDValue").ToString();
            }

            if (iedNavigatorStructureObject.Kernel != null && iedNavigatorStructureObject.Kernel.DebugModeEnabled)
                SetDebugMode(true);

            iedIP = GetIPAddress(iedNavigatorStructureObject);

            // Without an address the method returns false before any socket is opened.
            if (String.IsNullOrEmpty(iedIP))
                return false;

            try
            {
                // Progress steps during login are 1 (connecting), 2 (connected) and 3
                // (authenticating). Every failure reports 100 with status Failed.
                if (OnUpdateEvent != null)
                    OnUpdateEvent(new UpdateEventEventArgs(1, UpdateEventEventArgs.UpdateStatus.OK, resourceManager.GetString("connectToIED")));

                new PCMToolMessage("Connectiong to: " + iedIP, Category.Information);
                // Opens the raw control connection on port 21. ConnectToIED throws unless the
                // server greets with code 220.
                ConnectToIED(iedIP);

                if (OnUpdateEvent != null)
                    OnUpdateEvent(new UpdateEventEventArgs(2, UpdateEventEventArgs.UpdateStatus.OK, resourceManager.GetString("connected")));
            }
            catch (Exception ex)
            {
                new PCMToolMessage("FTP Connection to IED failed." + ex.Message, Category.Information);
                if (OnUpdateEvent != null)
                    OnUpdateEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, resourceManager.GetString("connectionToIEDFailed")));
                Cleanup();
                return false;

            }

            try
            {
                if (OnUpdateEvent != null)
                    OnUpdateEvent(new UpdateEventEventArgs(3, UpdateEventEventArgs.UpdateStatus.OK, resourceManager.GetString("beginAuth")));

                // Sends USER and, if the server asks for it, PASS on the raw control connection.
                // Any rejection throws and leads to the retry logic below.
                FTPAuthentication(username, password);
            }
            catch (Exception e)
            {
                //If conpack is started in silent mode we need to fail here.
                if (silentMode)
                {
                    new PCMToolMessage("Login to IED failed.", Category.Information);
                    if (OnUpdateEvent != null)
                        OnUpdateEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, resourceManager.GetString("loginFailed")));
                    Cleanup();
                    return false;
                }

                // Each retry first closes both raw sockets, waits 2 seconds and opens a new
                // control connection. Every login attempt therefore goes out on a fresh session,
                // and a failed reconnect ends the method with false.
                bool try_again = true;
                bool failed_first_time = false;
                IEDUMDialogResult retval = IEDUMDialogResult.OK;
                // Workaround for getting the FTP session to work by authenticate the user twice.
                // User might have to authenticate twice when doing a new session. This is expected by our IED(s).
                IIEDUMServiceTool _IEDUMServiceTool = (IIEDUMServiceTool)iedNavigatorStructureObject.Kernel.GetServiceTool("IEDUMServiceTool");
                if (_IEDUMServiceTool != null)
                {
                    while (try_again)
                    {
                        IUser user;
                        try
                        {
                            Cleanup();
                            System.Threading.Thread.Sleep(2000);
                            new PCMToolMessage("Connecting to: " + iedIP, Category.Information);
                            ConnectToIED(iedIP);
                        }
                        catch (Exception ex5)
                        {
                            new PCMToolMessage("FTP Connection to IED failed." + ex5.Message, Category.Information);
                            if (OnUpdateEvent != null)
                                OnUpdateEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, resourceManager.GetString("connectionToIEDFailed")));
                            Cleanup();
                            return false;

                        }
                        try_again = false;
                        // The first pass asks the tool to look in memory first. After any failed
                        // attempt, failed_first_time switches later passes to
                        // LoginType.InteractiveLogin.
                        if (!failed_first_time)
                            retval = _IEDUMServiceTool.GetUser(iedNavigatorStructureObject.Dso.GuidValue.ToString(), LoginType.LookFirstInMemory, out user, false);
                        else
                            retval = _IEDUMServiceTool.GetUser(iedNavigatorStructureObject.Dso.GuidValue.ToString(), LoginType.InteractiveLogin, out user, false);
                        if (retval == IEDUMDialogResult.OK)
                        {
                            // A user with an empty name or password counts as a failed attempt,
                            // which forces the interactive path on the next pass.
                            if (!string.IsNullOrEmpty(user.Name) && !(string.IsNullOrEmpty(user.Password.PasswordValue)))
                            {
                                try
                                {
                                    // Example: a stored user ADMINISTRATOR is sent as FACTORY,
                                    // FACTORY is sent as FACTORY1 and any other name is sent
                                    // unchanged. The remapped name is also stored in the out
                                    // username.
                                    if (user.Name.Equals(FTP_ADMIN_USER))
                                    {
                                        user.Name = FTP_FACTORY_USER;
                                    }
                                    else if (user.Name.Equals(FTP_FACTORY_USER))
                                    {
                                        user.Name = "FACTORY1";
                                    }
                                    username = user.Name;
                                    password = user.Password.PasswordValue;
                                    FTPAuthentication(user.Name, user.Password.PasswordValue);
                                }
                                catch
                                {
                                    // The message shows e.Message from the first authentication
                                    // failure, caught by the outer handler, not the error from
                                    // this retry.
                                    System.Windows.Forms.MessageBox.Show(resourceManager.GetString("loginFailed") + "\n" + e.Message,
                                        resourceManager.GetString("ftpRead"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    try_again = true;
                                    failed_first_time = true;
                                }
                            }
                            else
                            {
                                System.Windows.Forms.MessageBox.Show(resourceManager.GetString("loginFailed") + "\n" + e.Message,
                                    resourceManager.GetString("ftpRead"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                try_again = true;
                                failed_first_time = true;
                            }
                        }
                        else
                        {
                            // Any result other than OK ends the login with false. Cancel also logs
                            // UserCancelledOperation as an error.
                            if (retval == IEDUMDialogResult.Cancel)
                            {
                                new PCMToolMessage(resourceManager.GetString("UserCancelledOperation"), Category.Error);
                            }
                            new PCMToolMessage("Login to IED failed.", Category.Information);
                            if (OnUpdateEvent != null)
                                OnUpdateEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, resourceManager.GetString("authCancelled")));
                            Cleanup();
                            return false;
                        }
                    }
                }
                else
                {
                    // One dialog instance is reused across retries, so fields the user already
                    // typed can persist between attempts. This loop repeats until a login succeeds
                    // or the dialog is not confirmed with OK.
                    PasswordDialog passDialog = new PasswordDialog();
                    passDialog.StartPosition = FormStartPosition.CenterParent;
                    while (try_again)
                    {
                        try
                        {
                            Cleanup();
                            System.Threading.Thread.Sleep(2000);
                            new PCMToolMessage("Connecting to: " + iedIP, Category.Information);
                            ConnectToIED(iedIP);
                        }
                        catch (Exception ex6)
                        {
                            new PCMToolMessage("FTP Connection to IED failed." + ex6.Message, Category.Information);
                            if (OnUpdateEvent != null)
                                OnUpdateEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, resourceManager.GetString("connectionToIEDFailed")));
                            Cleanup();
                            return false;

                        }
                        try_again = false;
                        passDialog.ShowDialog();
                        if (passDialog.DialogResult == DialogResult.OK)
                        {
                            try
                            {
                                // Applies the same ADMINISTRATOR to FACTORY and FACTORY to
                                // FACTORY1 remapping as the IEDUM path, reading the dialog's user
                                // name on each check.
                                if (passDialog.GetUserName().Equals(FTP_ADMIN_USER))
                                {
                                    username = FTP_FACTORY_USER;
                                }
                                else if (passDialog.GetUserName().Equals(FTP_FACTORY_USER))
                                {
                                    username = "FACTORY1";
                                }
                                else
                                {
                                    username = passDialog.GetUserName();
                                }
                                password = passDialog.GetPassword();
                                FTPAuthentication(username, passDialog.GetPassword());
                            }
                            catch
                            {
                                System.Windows.Forms.MessageBox.Show(passDialog, resourceManager.GetString("loginFailed") + "\n" + e.Message,
                                    resourceManager.GetString("ftpRead"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                try_again = true;
                            }
                        }
                        else
                        {
                            new PCMToolMessage("Login to IED failed.", Category.Information);
                            if (OnUpdateEvent != null)
                                OnUpdateEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, resourceManager.GetString("authCancelled")));
                            Cleanup();
                            return false;
                        }
                    }
                }

            }

            // Reached after the first login or a retry succeeds. The out parameters hold the
            // credentials that were accepted.
            FTPClose();
            return true;
        }

        /// <summary>
        /// Order matters here. The dial-up check and device status check run before the
        /// reservation, and the wrapper's retry and timeout settings are applied after it. A
        /// reservation reported Offline throws only after those settings are in place.
        /// </summary>
        public void BeginSession(IPCMNavigatorStructureObject nso)
        {
            if (communicationWrapper == null)
            {
                communicationWrapper = new PCMCommunicationWrapper();
            }

            bool isDeviceBehindVLDialup = false;
            try
            {
                // A null nso makes IsParentVLDialup fail internally, leaving false. The null case
                // is then rejected with invalidNso in the else branch below.
                isDeviceBehindVLDialup = IsParentVLDialup(nso);
            }
            catch { }


            if (nso != null)
            {
                System.Version pcmFrameVersion = null;
                //Under RIO POP2.0, CheckStatus is not supported
                pcmFrameVersion = nso.Kernel.PCMFrameVersion;
                // Example: framework version 2.0 skips CheckStatus, while 2.1 or 3.0 run it. A
                // null version also skips it.
                if (pcmFrameVersion != null && !(pcmFrameVersion.Major == 2 && pcmFrameVersion.Minor == 0))
                {
                    //CheckStatus must be called for the firt time from the root reservation job.
                    CheckStatus(nso);
                }

                PCMReservationInfo reservation = communicationWrapper.BeginSession(nso, "127.0.0.1", "ConPackUtilities", "xx");
                // Normal links get 3 retries, 500 ms between them and a 1-second timeout. Dial-up
                // links get 1 second between retries and a 6-second timeout.
                communicationWrapper.RetryCount = 3;
                communicationWrapper.RetryDelay = 500;
                communicationWrapper.Timeout = 1000;

                if (isDeviceBehindVLDialup)
                {
                    communicationWrapper.RetryCount = 3;
                    communicationWrapper.RetryDelay = 1000;
                    communicationWrapper.Timeout = 6000;
                }

                if (reservation.Status == PCMInterfaces.Communication.ReservationStatus.Offline)
                    throw new Exception(resourceManager.GetString("deviceOffline"));
            }
            else
                throw new Exception(resourceManager.GetString("invalidNso"));
        }
        /// <summary>
        /// Either returns true or throws, never false. It waits up to 180 × 500 ms = 90 seconds
        /// while the status is Download. An Offline status gets one extra 8-second wait, and any
        /// status other than Ready then throws with the device's status text appended.
        /// </summary>
        private bool CheckStatus(IPCMNavigatorStructureObject nso)
        {

            // Get the IEDStatus instance from the object
            PCM.Communication.PCMIEDStatus iedStatus = PCM.Communication.PCMCommunicationWrapper.GetIEDStatusInstance(nso);

            // Wait 90 seconds for a download operation to complete
            int trycount = 180; // (*500 ms)
            while (iedStatus.GetStatus() == IEDStatus.Download)
            {
                // Stop waiting when the counter reaches zero, in case the Download indication is stuck
                if (trycount < 1)
                {
                    break;
                }
                System.Threading.Thread.Sleep(500);
                trycount--;
            }

            if (iedStatus.GetStatus() == IEDStatus.Offline)
                System.Threading.Thread.Sleep(8000);

            // If the iedstatus is still offline, cancel and exit with a messagebox
            if (iedStatus.GetStatus() != IEDStatus.Ready)
            {
                throw new Exception(resourceManager.GetString("deviceOffline") + " " + iedStatus.StatusText);
            }
            return true;
        }
        /// <summary>
        /// Polls the wrapper's IsOnline flag every 500 ms, up to 60 times (about 30 seconds), and
        /// throws deviceOffline if it never turns true. The wrapper must already exist.
        /// </summary>
        private void CheckIEDStatus(IPCMNavigatorStructureObject nso)
        {
            int trycount = 60;
            while (!communicationWrapper.IsOnline)
            {
                if (trycount < 1)
                {
                    break;
                }
                System.Threading.Thread.Sleep(500);
                trycount--;
            }

            if (!communicationWrapper.IsOnline)
            {
                throw new Exception(resourceManager.GetString("deviceOffline"));
            }
        }
        /// <summary>
        /// Nulls the wrapper so later parameter jobs are refused until BeginSession runs again. A
        /// call with no active wrapper only logs a message.
        /// </summary>
        public void EndSession()
        {
            if (communicationWrapper != null)
            {
                communicationWrapper.EndSession();

                communicationWrapper = null;
            }
            else
            {
                new PCMToolMessage("EndSession called twice in CommunicationHelper!", Category.Information);
            }
        }
        /// <summary>
        /// Each name becomes an IEC61850 description with its read-side functional constraint. The
        /// job is started and the calling thread blocks until a callback signals readMre. It
        /// returns readJobDesc only when the final status is Ready and throws parameterReadFailed
        /// otherwise.
        /// </summary>
        public PCMParameterDescription[] ReadParameter(IPCMNavigatorStructureObject iedNavigatorStructureObject, List<string> parameterNames, int tryCount)
        {
            List<IEC61850ParameterDescription> parameters = new List<IEC61850ParameterDescription>();
            foreach (string name in parameterNames)
            {
                parameters.Add(new IEC61850ParameterDescription(name, ConPackUtilitiesRIO.GetFunctionalConstraint(name, false, iedNavigatorStructureObject)));
            }

            bool succesFlag = false;
            bool isDeviceBehindVLDialup = false;

            try
            {
                isDeviceBehindVLDialup = IsParentVLDialup(iedNavigatorStructureObject);
            }
            catch { }


            // The check comes after the descriptions are built. Calling without a prior
            // BeginSession, or after EndSession, throws here before any job starts.
            if (communicationWrapper == null)
                throw new Exception(resourceManager.GetString("commNotInitialized"));

            // The wrapper holds one ready handler and one status handler. Assigning them here
            // replaces whatever handlers the last WriteParameter installed.
            communicationWrapper.PCMParameterJobReadyEventHandler = new PCMParameterJobReadyEvent(ParameterReadReadyEvent);
            communicationWrapper.PCMParameterJobStatusEventHandler = new PCMParameterJobStatusEvent(ParameterReadStatusEvent);

            // Resetting before the job starts keeps a signal left over from an earlier read from
            // releasing the wait at once.
            readMre.Reset();

            // The caller's tryCount applies on normal links. On dial-up links it is replaced by a
            // fixed 3 retries with longer delays.
            communicationWrapper.RetryCount = tryCount;
            communicationWrapper.RetryDelay = 600;
            communicationWrapper.Timeout = 1000;

            if (isDeviceBehindVLDialup)
            {
                communicationWrapper.RetryCount = 3;
                communicationWrapper.RetryDelay = 1000;
                communicationWrapper.Timeout = 6000;
            }

            communicationWrapper.StartParameterReadJob(parameters.ToArray(), ParameterJobControl.None);

            // WaitOne without a timeout returns only after Set, so succesFlag is true whenever
            // execution continues. If no callback ever arrives, this call keeps blocking.
            succesFlag = readMre.WaitOne();

            if (succesFlag)
            {
                ParameterJobStatus status = readJobStatus;

                if (status == ParameterJobStatus.Ready)
                {
                    string name = iedNavigatorStructureObject.Caption;

                    new PCMToolMessage("Parameter reading succeeded.", Category.Information);
                    return readJobDesc;
                }
                else
                    throw new Exception(resourceManager.GetString("parameterReadFailed"));
            }
            else
                throw new Exception(resourceManager.GetString("parameterReadFailed"));

        }
        /// <summary>
        /// The status and description are stored before Set, so the woken reader sees this job's
        /// values.
        /// </summary>
        private void ParameterReadReadyEvent(ParameterJobStatus status, PCMParameterDescription[] description)
        {
            readJobStatus = status;
            readJobDesc = description;
            readMre.Set();
        }

        /// <summary>
        /// Pending, Unspecified and Ready are ignored here, since the ready callback reports
        /// completion. Any other status ends the wait early, and the reader then throws because the
        /// stored status is not Ready. Disturb also stops the running job first.
        /// </summary>
        private void ParameterReadStatusEvent(ParameterJobStatus status, PCMParameterDescription[] description, int count, int totalCount)
        {
            if ((status != ParameterJobStatus.Pending) &&
                (status != ParameterJobStatus.Unspecified) &&
                (status != ParameterJobStatus.Ready))
            {
                if (status == ParameterJobStatus.Disturb)
                    communicationWrapper.StopParameterJob();

                readJobStatus = status;
                readJobDesc = description;
                readMre.Set();
            }
        }

        /// <summary>
        /// Mirrors ReadParameter with write-side functional constraints and WriteReady
        /// descriptions. It returns true only when the final status is Ready and throws
        /// parameterWriteFailed otherwise, so it never returns false.
        /// </summary>
        public bool WriteParameter(IPCMNavigatorStructureObject iedNavigatorStructureObject, List<DRAVEVIO.PCM.PCMInterfaces.Communication.PCMParameterDescription> parameters, int tryCount)
        {
            List<IEC61850ParameterDescription> pcmparameters = new List<IEC61850ParameterDescription>();
            // ReadOnlyList is filled nowhere in this method.
            List<string> ReadOnlyList = new List<string>();
            foreach (DRAVEVIO.PCM.PCMInterfaces.Communication.PCMParameterDescription parameter in parameters)
            {
                pcmparameters.Add(new DRAVEVIO.PCM.PCMInterfaces.Communication.IEC61850ParameterDescription(parameter.Name, parameter.Value, ParameterJobStatus.WriteReady,
                                                                                                                    ConPackUtilitiesRIO.GetFunctionalConstraint(parameter.Name, true, iedNavigatorStructureObject)));
            }

            bool successFlag = false;
            bool isDeviceBehindVLDialup = false;

            try
            {
                isDeviceBehindVLDialup = IsParentVLDialup(iedNavigatorStructureObject);
            }
            catch { }


            if (communicationWrapper == null)
                throw new Exception(resourceManager.GetString("commNotInitialized"));

            communicationWrapper.PCMParameterJobReadyEventHandler = new PCMParameterJobReadyEvent(ParameterWriteReadyEvent);
            communicationWrapper.PCMParameterJobStatusEventHandler = new PCMParameterJobStatusEvent(ParameterWriteStatusEvent);

            // Resetting before the job starts keeps an earlier write's signal from releasing the
            // wait at once.
            writeMre.Reset();

            communicationWrapper.RetryCount = tryCount;
            communicationWrapper.RetryDelay = 600;
            communicationWrapper.Timeout = 1000;

            if (isDeviceBehindVLDialup)
            {
                communicationWrapper.RetryCount = 3;
                communicationWrapper.RetryDelay = 1000;
                communicationWrapper.Timeout = 6000;
            }

            communicationWrapper.StartParameterWriteJob(pcmparameters.ToArray(), ParameterJobControl.None);

            // As with reads, a wait without a timeout returns only once a callback has called Set.
            successFlag = writeMre.WaitOne();

            if (successFlag)
            {
                ParameterJobStatus status = writeJobStatus;

                if (status == ParameterJobStatus.Ready)
                {
                    new PCMToolMessage("Parameter writing succeeded.", Category.Information);
                    return true;
                }
                else
                    throw new Exception(resourceManager.GetString("parameterWriteFailed"));
            }
            else
                throw new Exception(resourceManager.GetString("parameterWriteFailed"));

        }
        /// <summary>
        /// Stores the result before Set so WriteParameter reads this job's status after waking.
        /// </summary>
        private void ParameterWriteReadyEvent(ParameterJobStatus status, PCMParameterDescription[] description)
        {
            writeJobStatus = status;
            writeJobDesc = description;
            writeMre.Set();
        }

        /// <summary>
        /// Uses the same filter as the read callback. Only statuses other than Pending, Unspecified
        /// and Ready end the wait, and Disturb also stops the job.
        /// </summary>
        private void ParameterWriteStatusEvent(ParameterJobStatus status, PCMParameterDescription[] description, int count, int totalCount)
        {
            if ((status != ParameterJobStatus.Pending) &&
                (status != ParameterJobStatus.Unspecified) &&
                (status != ParameterJobStatus.Ready))
            {
                if (status == ParameterJobStatus.Disturb)
                    communicationWrapper.StopParameterJob();

                writeJobStatus = status;
                writeJobDesc = description;
                writeMre.Set();
            }
        }

        /// <summary>
        /// Find out if device is behind to a VLDialup connection object
        /// </summary>
        /// <param name="selectedNso"></param>
        /// <returns></returns>
        private bool IsParentVLDialup(IPCMNavigatorStructureObject selectedNso)
        {
            // do this while isDevice is false
            IPCMNavigatorStructureObject _iedNavigatorStructureObject = selectedNso;
            // Any exception during the walk, such as a null Dso, clears the result so the method
            // returns false.
            try
            {
                // The selected object is tested first, so it can itself be the VLDialup object.
                // The walk stops with no match at a null parent or at ModelRoot.
                while (_iedNavigatorStructureObject.Dso.DataStructureObjectType != DataStructureObjectType.VLDialupCommunication)
                {
                    _iedNavigatorStructureObject = _iedNavigatorStructureObject.GetParent();

                    // abort if no parent could be found or we have reached highest in structure
                    if (_iedNavigatorStructureObject == null ||
                        _iedNavigatorStructureObject.Dso.DataStructureObjectType == DataStructureObjectType.ModelRoot)
                    {
                        _iedNavigatorStructureObject = null;
                        break;
                    }
                }
            }
            catch
            {
                _iedNavigatorStructureObject = null;
            }

            if (_iedNavigatorStructureObject != null &&
                _iedNavigatorStructureObject.Dso != null)
            {
                if (_iedNavigatorStructureObject.Dso.DataStructureObjectType == DataStructureObjectType.VLDialupCommunication)
                {
                    if (_iedNavigatorStructureObject.Dso.HasProperty("ConnectionType"))
                    {
                        // A VLDialup object whose ConnectionType is anything other than DialUp, or
                        // that lacks the property, yields false.
                        if ((DRAVEVIO.PCM.PCMInterfaces.Connection)_iedNavigatorStructureObject.Dso.GetPropertyValue("ConnectionType") == DRAVEVIO.PCM.PCMInterfaces.Connection.DialUp)
                            return true;
                        else
                            return false;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Reads the fixed backup file. It creates the local target directory if needed, then uses
        /// the six-argument overload. A successful read also sets the shared
        /// ConPackUtilitiesRIO.OrderCodeVersion to "A".
        /// </summary>
        public bool ReadFileFromIED(IPCMNavigatorStructureObject nso, string localFilePath, string username, string password, bool silentMode)
        {
            bool rettval = false;
            string remoteFilePath = "C:\\RioConf_Backup.xml";
            tempOldConfFileVersion = false;

            if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(localFilePath)))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(localFilePath));
                }
                catch (Exception ec)
                {
                    // If the directory cannot be created, the method logs the reason and returns
                    // false without connecting.
                    new PCMToolMessage("Can't create path " + System.IO.Path.GetDirectoryName(localFilePath) + ".  " + ec.Message, Category.Information);
                    return false;
                }
            }

            rettval = ReadFileFromIED(nso, remoteFilePath, localFilePath, username, password, silentMode);

            if (rettval)
            {
                ConPackUtilitiesRIO.OrderCodeVersion = "A";
                tempOldConfFileVersion = true;
            }
            return rettval;
        }

        /// <summary>
        /// Same flow as the backup-file read, with a different fixed remote file. A successful read
        /// likewise sets OrderCodeVersion to "A" and the temp flag.
        /// </summary>
        public bool ReadHWComposFileFromIED(IPCMNavigatorStructureObject nso, string localFilePath, string username, string password, bool silentMode)
        {
            bool rettval = false;
            string remoteFilePath = "C:\\HWCompos.xml";
            tempOldConfFileVersion = false;

            if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(localFilePath)))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(localFilePath));
                }
                catch (Exception ec)
                {
                    new PCMToolMessage("Can't create path " + System.IO.Path.GetDirectoryName(localFilePath) + ".  " + ec.Message, Category.Information);
                    return false;
                }
            }

            rettval = ReadFileFromIED(nso, remoteFilePath, localFilePath, username, password, silentMode);

            if (rettval)
            {
                ConPackUtilitiesRIO.OrderCodeVersion = "A";
                tempOldConfFileVersion = true;
            }
            return rettval;
        }

        /// <summary>
        /// Connects and logs in through OpenFTPConnection, then reads only the last
        /// backslash-separated part of remoteFilePath through the helper. Progress events are 4
        /// (authenticated), 5 (start), 96 (read done) and 100 Completed on success.
        /// </summary>
        public bool ReadFileFromIED(IPCMNavigatorStructureObject iedNavigatorStructureObject, string remoteFilePath, string localFilePath, string username, string password, bool silentMode)
        {
            if (!OpenFTPConnection(iedNavigatorStructureObject, ref username, ref password, ConPackUtilitiesRIO.ConnPackDispatcher.Any, silentMode))
                return false;

            if (OnUpdateEvent != null)
                OnUpdateEvent(new UpdateEventEventArgs(4, UpdateEventEventArgs.UpdateStatus.OK, resourceManager.GetString("authSucceeded")));

            bool error = false;
            try
            {
                // The path is split on the device's separator '\\', and the last part is used as the
                // remote file name.
                string[] files = remoteFilePath.Split('\\');

                if (OnUpdateEvent != null)
                    OnUpdateEvent(new UpdateEventEventArgs(5, UpdateEventEventArgs.UpdateStatus.OK, resourceManager.GetString("startRead")));

                bool rettval = false;
                // Example: "C:\\RioConf_Backup.xml" splits into "C:" and "RioConf_Backup.xml", and
                // only the latter is requested from the device.
                rettval = _ftpHelper.ReadFileFromIed(files[files.Length - 1], localFilePath);

                error = !rettval;
            }
            catch (Exception e)
            {
                new PCMToolMessage("Reading the file failed. " + e.Message, Category.Information);
                error = true;
            }

            // A failed read closes the helper connection and returns false. A Failed event with
            // 100 is raised only if that close itself throws.
            if (error)
            {
                try
                {
                    FTPClose();
                    return false;

                }
                catch (Exception ex)
                {
                    new PCMToolMessage("Reading the file failed. " + ex.Message, Category.Information);
                    if (OnUpdateEvent != null)
                        OnUpdateEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, resourceManager.GetString("fileReadFailed")));
                    Cleanup();
                    return false;
                }

            }
            else
            {
                if (OnUpdateEvent != null)
                    OnUpdateEvent(new UpdateEventEventArgs(96, UpdateEventEventArgs.UpdateStatus.OK, resourceManager.GetString("fileReadSucceeded")));

                try
                {
                    // Success is reported only after the connection closes. A failing close turns
                    // the result into false with connCloseFailed.
                    FTPClose();
                }
                catch (Exception ex)
                {
                    new PCMToolMessage("Reading the file failed. " + ex.Message, Category.Information);
                    if (OnUpdateEvent != null)
                        OnUpdateEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, resourceManager.GetString("connCloseFailed")));
                    Cleanup();
                    return false;
                }
                if (OnUpdateEvent != null)
                    OnUpdateEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Completed, resourceManager.GetString("fileReadSucceeded")));

                return true;
            }

        }

        /// <summary>
        /// Writes to the fixed remote name "RioConf.xml", the last part of "C:\\RioConf.xml",
        /// through the six-argument overload.
        /// </summary>
        public bool WriteFileToIED(IPCMNavigatorStructureObject nso, string localFilePath, string username, string password, bool silentMode)
        {
            bool rettval = false;
            string remoteFilePath = "C:\\RioConf.xml";
            rettval = WriteFileToIED(nso, remoteFilePath, localFilePath, username, password, silentMode);

            return rettval;
        }

        /// <summary>
        /// Connects and logs in through OpenFTPConnection, then uploads to the last
        /// backslash-separated part of remoteFilePath. Progress events are 5 (authenticated), 7
        /// (start), 95 (written) and 100 Completed on success.
        /// </summary>
        public bool WriteFileToIED(IPCMNavigatorStructureObject iedNavigatorStructureObject, string remoteFilePath, string localFilePath, string username, string password, bool silentMode)
        {
            ThrowIfDisposed();

            bool success = false, error = false;

            if (!OpenFTPConnection(iedNavigatorStructureObject, ref username, ref password, ConPackUtilitiesRIO.ConnPackDispatcher.Any, silentMode))
                return false;

            if (OnUpdateEvent != null)
                OnUpdateEvent(new UpdateEventEventArgs(5, UpdateEventEventArgs.UpdateStatus.OK, resourceManager.GetString("authSucceeded")));

            error = false;
            try
            {
                string[] files = remoteFilePath.Split('\\');

                if (OnUpdateEvent != null)
                    OnUpdateEvent(new UpdateEventEventArgs(7, UpdateEventEventArgs.UpdateStatus.OK, resourceManager.GetString("startWrite")));

                success = _ftpHelper.WriteFileToIed(files[files.Length - 1], localFilePath);

                error = !success;
            }
            catch (Exception e)
            {
                new PCMToolMessage("Writing the file failed. " + e.Message, Category.Information);

                if (OnUpdateEvent != null)
                    OnUpdateEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, resourceManager.GetString("fileWriteFailed")));

                // When the transfer throws, both raw sockets and the helper connection are closed
                // before returning false.
                Cleanup();

                FTPClose();
                return false;
            }

            if (error)
            {
                try
                {
                    FTPClose();
                    return false;
                }
                catch (Exception e)
                {
                    new PCMToolMessage("Writing the file failed. " + e.Message, Category.Information);
                    if (OnUpdateEvent != null)
                        OnUpdateEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, resourceManager.GetString("fileWriteFailed")));
                    Cleanup();
                    return false;
                }

            }
            else
            {
                if (OnUpdateEvent != null)
                    OnUpdateEvent(new UpdateEventEventArgs(95, UpdateEventEventArgs.UpdateStatus.OK, resourceManager.GetString("fileWriteSucceeded")));
                try
                {
                    FTPClose();
                }
                catch (Exception ex)
                {
                    new PCMToolMessage("FTP close connection failed. " + ex.Message, Category.Information);
                    if (OnUpdateEvent != null)
                        OnUpdateEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Failed, resourceManager.GetString("connCloseFailed")));
                    Cleanup();
                    return false;
                }
                if (OnUpdateEvent != null)
                    OnUpdateEvent(new UpdateEventEventArgs(100, UpdateEventEventArgs.UpdateStatus.Completed, resourceManager.GetString("fileWriteSucceeded")));
                return true;
            }

        }

        /// <summary>
        /// Drops the sender so helper events can be re-raised with this class's single-argument
        /// delegate.
        /// </summary>
        private void _ftpHelper_OnUpdateEvent(object sender, UpdateEventEventArgs e)
        {
            if (OnUpdateEvent != null)
                OnUpdateEvent.Invoke(e);

        }

        #region // FTP functions /////////////////////////////////////

        private void SetDebugMode(bool debugOn)
        {
            if (debugOn)
                debug = true;
            else
                debug = false;
        }

        /// <summary>
        /// Opens an IPv4 control connection to port 21 with 60-second send and receive timeouts.
        /// IPAddress.Parse runs outside the try block, so a malformed address string propagates as
        /// a FormatException. Any greeting code other than 220 closes the helper connection and
        /// throws with the server's reply text.
        /// </summary>
        public void ConnectToIED(string ip)
        {
            clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            clientSocket.ReceiveTimeout = 60000;
            clientSocket.SendTimeout = 60000;

            IPEndPoint server = new IPEndPoint(IPAddress.Parse(ip), remotePort);

            try
            {
                clientSocket.Connect(server);
            }
            catch (Exception)
            {
                throw new Exception(resourceManager.GetString("ftpClientError") + " " + resourceManager.GetString("couldNotConnect") + "\n" + resourceManager.GetString("checkCommunication"));
            }

            ReadFTPReply();
            if (retValue != 220)
            {
                FTPClose();
                throw new Exception(resourceManager.GetString("ftpClientError") + " " + reply.Substring(4) + "\n" + resourceManager.GetString("ftpReserved"));

            }

            if (debug)
                new PCMToolMessage("Connected to " + ip, Category.Information);
        }

        /// <summary>
        /// A 230 reply to USER means the login is complete without a password. A 331 reply requires
        /// PASS, which must answer 230 or 202. Example: USER → 331, then PASS → 230 succeeds, while
        /// USER → 530 throws with the server's text.
        /// </summary>
        public void FTPAuthentication(string username, string pass)
        {
            if (debug)
                new PCMToolMessage("USER " + username, Category.Information);

            SendFTPCommand("USER " + username);
            if (retValue != 331 && retValue != 230)
            {
                throw new Exception(resourceManager.GetString("ftpClientError") + " " + reply.Substring(4));
            }

            if (retValue != 230)
            {
                if (debug)
                    new PCMToolMessage("PASS xxx", Category.Information);

                SendFTPCommand("PASS " + pass);
                if (retValue != 230 && retValue != 202)
                {
                    throw new Exception(resourceManager.GetString("ftpClientError") + " " + reply.Substring(4));
                }
            }
        }

        private void SetBinaryMode(bool mode)
        {
            if (mode)
            {
                SendFTPCommand("TYPE I");
            }
            else
            {
                SendFTPCommand("TYPE A");
            }
            if (retValue != 200)
            {
                throw new Exception(resourceManager.GetString("ftpClientError") + " " + reply.Substring(4));
            }
        }

        /// <summary>
        /// Arguments go remote first, then local. Any exception from the helper is logged and
        /// returned as false.
        /// </summary>
        public bool FTPDownload(string remote, string local)
        {
            ThrowIfDisposed();

            bool success;

            try
            {
                success = _ftpHelper.ReadFileFromIed(remote, local);
            }
            catch (Exception)
            {
                new PCMToolMessage("Failed to read file from IED", Category.Information);
                success = false;
            }
            return success;


        }

        /// <summary>
        /// Any exception from the helper upload is logged and returned as false.
        /// </summary>
        public bool FTPUpload(string remote, string local)
        {
            ThrowIfDisposed();

            bool rettval;

            try
            {
                rettval = _ftpHelper.WriteFileToIed(remote, local);
            }
            catch (Exception)
            {
                new PCMToolMessage("Failed to Write file to IED", Category.Information);
                rettval = false;
            }
            return rettval;
        }

        /// <summary>
        /// Any exception while closing the helper connection is logged and returned as false.
        /// </summary>
        public bool FTPClose()
        {
            ThrowIfDisposed();

            bool rettval;

            try
            {
                rettval = _ftpHelper.Close();
            }
            catch (Exception)
            {
                new PCMToolMessage("Data socket closed", Category.Information);
                rettval = false;
            }

            return rettval;
        }

        /// <summary>
        /// The reply code is the first three characters. Int32.Parse throws if they are not digits.
        /// </summary>
        private void ReadFTPReply()
        {
            reply = ReadFTPLine();
            retValue = Int32.Parse(reply.Substring(0, 3));
        }

        /// <summary>
        /// Closes the data socket before the control socket and nulls both, so a repeated call does
        /// nothing. The helper connection is left alone.
        /// </summary>
        public void Cleanup()
        {

            if (cSocket != null)
            {
                cSocket.Close();
                cSocket = null;
            }
            if (clientSocket != null)
            {
                clientSocket.Close();
                clientSocket = null;
                if (debug)
                    new PCMToolMessage("Socket closed", Category.Information);
            }

        }


        /// <summary>
        /// Reads 512-byte chunks until one comes back short, then splits on '\n' and keeps the last
        /// complete line. Example: "230-Hi\r\n230 OK\r\n" gives "230-Hi\r", "230 OK\r" and an empty
        /// last element, so "230 OK\r" is kept. A fourth character other than a space marks a
        /// continuation line, and reading starts again.
        /// </summary>
        private string ReadFTPLine()
        {
            string buf = "";
            while (true)
            {
                bytes = clientSocket.Receive(buffer, buffer.Length, 0);
                buf += ASCII.GetString(buffer, 0, bytes);
                if (bytes < buffer.Length)
                {
                    break;
                }
            }
            // separate by \n
            char[] separator = new char[] { '\n' };
            string[] ft = buf.Split(separator);
            if (buf.Length > 2)
            {
                // The reply ends with "\r\n", so the element after the last '\n' is empty. The
                // line before it is the final complete reply line, trailing '\r' included.
                buf = ft[ft.Length - 2];
            }
            else
            {
                buf = ft[0];
            }

            if (!buf.Substring(3, 1).Equals(" "))
            {
                return ReadFTPLine();
            }
            else
            {

                if (debug)
                {
                    for (int i = 0; i < ft.Length - 1; i++)
                    {
                        new PCMToolMessage(ft[i], Category.Information);
                    }
                }
                return buf;
            }
        }

        /// <summary>
        /// Appends CRLF, sends the command as ASCII and reads the reply at once, so retValue and
        /// reply always describe this command afterwards.
        /// </summary>
        private void SendFTPCommand(string command)
        {
            Byte[] cmdBytes =
                Encoding.ASCII.GetBytes((command + "\r\n").ToCharArray());
            clientSocket.Send(cmdBytes, cmdBytes.Length, 0);
            ReadFTPReply();
        }

        /// <summary>
        /// Requests passive mode, requires reply 227 and parses the six comma-separated numbers
        /// between the parentheses. The first four form the dotted data address. The port is p5 ×
        /// 256 + p6; for example, 19 and 137 give 19 × 256 + 137 = 5001.
        /// </summary>
        private void CreateDataSocket()
        {
            SendFTPCommand("PASV");
            if (retValue != 227)
            {
                throw new Exception(resourceManager.GetString("ftpClientError") + " " + reply.Substring(4));
            }

            int index1 = reply.IndexOf('(');
            int index2 = reply.IndexOf(')');
            string ipData =
                reply.Substring(index1 + 1, index2 - index1 - 1);
            int[] parts = new int[6];

            int len = ipData.Length;
            int partCount = 0;
            string buf = "";
            for (int i = 0; i < len && partCount <= 6; i++)
            {
                // Any character other than a digit or a comma throws. Each comma, and the end of
                // the text, turns the digits collected so far into the next part.
                char ch = Char.Parse(ipData.Substring(i, 1));
                if (Char.IsDigit(ch))
                    buf += ch;
                else if (ch != ',')
                {
                    throw new Exception(resourceManager.GetString("ftpClientError") + " Malformed PASV reply: " + reply);
                }

                if (ch == ',' || i + 1 == len)
                {
                    try
                    {
                        parts[partCount++] = Int32.Parse(buf);
                        buf = "";
                    }
                    catch (Exception)
                    {
                        throw new Exception(resourceManager.GetString("ftpClientError") + " Malformed PASV reply: " + reply);
                    }
                }
            }

            string ipAddress = parts[0] + "." + parts[1] + "." + parts[2] + "." + parts[3];

            int port = (parts[4] << 8) + parts[5];

            cSocket = new Socket(AddressFamily.InterNetwork,
                            SocketType.Stream, ProtocolType.Tcp);
            cSocket.ReceiveTimeout = 60000;
            cSocket.SendTimeout = 60000;

            IPEndPoint ep = new IPEndPoint(IPAddress.Parse(ipAddress), port);
            try
            {
                cSocket.Connect(ep);
                if (debug)
                    new PCMToolMessage("Data Socket connected", Category.Information);
            }

            catch (Exception)
            {
                throw new Exception(resourceManager.GetString("ftpClientError") + " Can't connect to remote server");
            }
        }
        /// <summary>
        /// Any exception from the helper yields an empty list, so callers cannot tell a failure
        /// from a directory with no matching files.
        /// </summary>
        public List<string> GetFileList(string fileNameMask)
        {
            ThrowIfDisposed();


            List<string> files;

            try
            {
                files = _ftpHelper.GetFileList(fileNameMask);
            }
            catch (Exception)
            {
                files = new List<string>();
            }

            return files;
        }

       

        /// <summary>
        /// Sends SIZE on the raw control connection and expects 213. The text after the code is
        /// parsed as a 64-bit byte count.
        /// </summary>
        private long GetFileSize(string fileName)
        {
            SendFTPCommand("SIZE " + fileName);
            long size = 0;
            if (retValue == 213)
            {
                size = Int64.Parse(reply.Substring(4));
            }
            else
            {
                throw new Exception(resourceManager.GetString("ftpClientError") + " " + reply.Substring(4));
            }
            return size;

        }



        /// <summary>
        /// Unlike the transfer wrappers, exceptions from the helper propagate to the caller here.
        /// </summary>
        public bool DeleteRemoteFile(string fileName)
        {
            ThrowIfDisposed();

            return _ftpHelper.DeleteFile(fileName);
        }

        /// <summary>
        /// Exceptions from the helper propagate to the caller here as well.
        /// </summary>
        public bool ChangeFTPDir(string dirName)
        {
            ThrowIfDisposed();

            return _ftpHelper.ChangeDirectory(dirName);
        }

        /// <summary>
        /// A "." name is treated as the current directory and skipped. Otherwise MKD is sent over
        /// the raw control connection, and replies 257 or 250 count as success.
        /// </summary>
        public void CreateFTPDir(string dirName)
        {
            if (dirName.Equals("."))
            {
                return;
            }

            SendFTPCommand("MKD " + dirName);
            if (retValue != 257 && retValue != 250)
                throw new Exception(resourceManager.GetString("ftpClientError") + " " + reply.Substring(4));
        }


        #endregion // FTP functions /////////////////////////////////////

        /// <summary>
        /// Raise exception if already disposed.
        /// </summary>
        private void ThrowIfDisposed()
        {
            // Public FTP entry points call this first and throw ObjectDisposedException once
            // _disposed is true.
            if (_disposed)
            {
                throw new ObjectDisposedException("CommunicationHelper");
            }
        }

        /// <summary>
        /// End communication
        /// </summary>
        public void Dispose()
        {
            // Each resource is null-checked before release, so a second Dispose call only repeats
            // the null assignments. Errors from ending the session are swallowed.
            if (communicationWrapper != null)
            {
                try
                {
                    communicationWrapper.EndSession();
                }
                catch { }

                communicationWrapper = null;
            }

            if (_ftpHelper != null)
            {
                _ftpHelper.Close();
                // The handler is removed before the helper is disposed, so no forwarded event can
                // reach this instance while the helper is being released.
                _ftpHelper.OnUpdateEvent -= _ftpHelper_OnUpdateEvent;
                _ftpHelper.Dispose();
                _ftpHelper = null;
            }

            // clean up
            try
            {
                if (readMre != null)
                {
                    readMre.Close();
                    readMre = null;
                }
                if (writeMre != null)
                {
                    writeMre.Close();
                    writeMre = null;
                }
                resourceManager = null;
            }
            catch { }

        }
    }
}
