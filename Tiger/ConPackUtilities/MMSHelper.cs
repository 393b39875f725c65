/*
 * Drives parameter exchange with a device in the navigation tree through a
 * PCMCommunicationWrapper. It opens and closes a session, reserves, commits or releases setting
 * rights, switches unit mode, reboots the device and restarts an OPC server. Every read and write
 * runs as an asynchronous wrapper job: its callbacks store the outcome in shared fields and signal
 * a ManualResetEvent that the calling thread blocks on, so each call is synchronous for the
 * caller. BeginSession must first reach its reservation step, because that creates the two events
 * that ReadParameter and WriteParameter reset and wait on. Most higher-level operations resolve
 * the selected node to its IED or logical-device ancestor, end in WriteParameter, and turn
 * exceptions into false plus a PCMToolMessage. After Dispose, every public method except Dispose
 * throws ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Resources;
using System.Net.NetworkInformation;
using System.Text;
using DRAVEVIO.PCM.Communication;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// mms helper
    /// </summary>
    internal class MMSHelper : IDisposable
    {
        #region private data members

        /// <summary>
        /// Created when first needed by BeginSession, GetIPAddress, IsDeviceConnected or
        /// RestartOPCServer. One instance carries every job, and its single handler properties are
        /// reassigned before each read or write, so only one job can run at a time.
        /// </summary>
        private PCMCommunicationWrapper _communicationWrapper;
        /// <summary>
        /// Created in BeginSession, reset before each read job and set by either read callback; the
        /// calling thread waits on it with no timeout.
        /// </summary>
        private ManualResetEvent _mmsReadMre;
        /// <summary>
        /// Outcome of the last read job, written on the callback and read only after _mmsReadMre is
        /// signalled.
        /// </summary>
        private ParameterJobStatus _mmsReadStatus;

        /// <summary>
        /// Write counterpart of _mmsReadMre, also created in BeginSession.
        /// </summary>
        private ManualResetEvent _mmsWriteMre;
        /// <summary>
        /// Outcome of the last write job; only Successful makes WriteParameter return true.
        /// </summary>
        private ParameterJobStatus _mmsWriteStatus;
        private readonly ResourceManager _resourceManager;

        /// <summary>
        /// Values delivered by the last read callback; ReadParameter returns this array itself, and
        /// Dispose clears it.
        /// </summary>
        private PCMParameterDescription[] _mmsReadJobDesc;
        /// <summary>
        /// Supplies the attribute names UnitModsetVal and CommitSettingGroups for the node given to
        /// the constructor.
        /// </summary>
        private IParameterNames _parameterNames;
        /// <summary>
        /// Set once by Dispose(bool) and checked by ThrowIfDisposed.
        /// </summary>
        private bool _disposed;

        #endregion//private data members end

        #region constructors

        /// <summary>
        /// Only stores the resource manager and resolves parameter names; no wrapper or event
        /// exists until a session is begun.
        /// </summary>
        public MMSHelper(IPCMNavigatorStructureObject nso, ResourceManager resManager)
        {
            _resourceManager = resManager;
            _parameterNames = ParameterNamesFactory.GetParameterNamesInstance(nso, SclEdition.Of.IED);
        }
        #endregion//constructors end

        #region public members
        /// <summary>
        /// Create the PCMCreateCommunicationWrapper service tool object
        /// and call the begingsession for the IED in the navigation tree
        /// </summary>
        /// <param name="nso"></param>
        public bool BeginSession(IPCMNavigatorStructureObject nso)
        {
            ThrowIfDisposed();

            // Stays true when no IED or logical-device ancestor is found, so in that case the
            // method reports success without opening a session or creating the events.
            bool beginSessionStatus = true;

            // The session is always opened on the IED or logical-device ancestor, whatever node
            // was selected.
            IPCMNavigatorStructureObject parentNso = GetParentIEDNso(nso);

            if (_communicationWrapper == null)
            {
                _communicationWrapper = new PCMCommunicationWrapper();
            }

            if (parentNso != null)
            {
                System.Version pcmFrameVersion = parentNso.Kernel.PCMFrameVersion;
                // For any known frame version other than 2.0 the device must be online first.
                // CheckStatus throws instead of returning false, so BeginSession can throw here. A
                // null version skips the check.
                if (null != pcmFrameVersion && (pcmFrameVersion.Major != 2 || pcmFrameVersion.Minor != 0))
                {
                    beginSessionStatus = CheckStatus(parentNso);
                }
                if (beginSessionStatus)
                {
                    // The address, name and last argument are fixed values passed to the wrapper
                    // as they stand.
                    PCMReservationInfo reservetionInfo = _communicationWrapper.BeginSession(parentNso, "127.0.0.1", "ParameterDispatcher", "xx");
                    // Only TypeNotSupported counts as failure; any other reservation status is
                    // treated as success.
                    if (reservetionInfo.Status == ReservationStatus.TypeNotSupported)
                    {
                        beginSessionStatus = false;
                    }
                    else
                    {
                        // The events are created only after a reservation that is not
                        // TypeNotSupported, and each later successful call replaces them with new
                        // instances.
                        _mmsReadMre = new ManualResetEvent(false);
                        _mmsWriteMre = new ManualResetEvent(false);
                    }
                }
            }
            return beginSessionStatus;
        }

        /// <summary>
        /// reserving setting rights
        /// </summary>
        /// <param name="nso"> IED navigator structure object</param>
        /// <returns></returns>
        public bool ReserveSettingRights(IPCMNavigatorStructureObject nso)
        {
            ThrowIfDisposed();
            // Reserving setting rights is the same write as editing setting group 1 through the
            // EditSG attribute.
            return SetEditSettingGroup(nso, 1);
        }

        /// <summary>
        /// commit or release setting rights
        /// </summary>
        /// <param name="nso">IED navigator structure object</param>
        /// <param name="commit">commit or release</param>
        /// <returns></returns>
        public bool CommitOrReleaseSettingRights(IPCMNavigatorStructureObject nso, bool commit)
        {
            ThrowIfDisposed();
            // Every failure path leaves this false, and the finally block reports the outcome
            // either way.
            bool commitOrReleaseSettingRight = false;

            // The CnfEdit attribute receives 1 to commit the edited values or 0 to release the
            // rights without committing.
            PCMParameterDescription commitOrRelease = commit ? new PCMParameterDescription(GetCommitSGAttributeName(), 1) : new PCMParameterDescription(GetCommitSGAttributeName(), 0);

            IPCMNavigatorStructureObject iedNavigatorStructureObject = GetParentIEDNso(nso);
            List<PCMParameterDescription> commitOrReleaseParameters = new List<PCMParameterDescription> { commitOrRelease };

            // Only consulted when committing; a release is written at once.
            bool isAnyStoringOngoing = true;
            int tryCount = 0;
            try
            {
                tryCount = 0;
                if (commit)
                {

                    // Before committing, waits for the IED to finish storing, with up to eight
                    // retries two seconds apart. Example: if every check reports storing, tryCount
                    // reaches 8 after about 16 seconds of sleep, the ninth check falls into the
                    // else branch, and the commit is written anyway. A failed read counts as
                    // storing, because IsStoringOnIEDOngoing returns true on error.
                    while (isAnyStoringOngoing)
                    {
                        isAnyStoringOngoing = IsStoringOnIEDOngoing(iedNavigatorStructureObject);

                        if ((isAnyStoringOngoing) && (tryCount < 8))
                        {
                            tryCount++;
                            Thread.Sleep(2000);
                        }
                        else
                        {
                            tryCount = 0;
                            isAnyStoringOngoing = false;
                        }
                    }
                }
                // Five tries for the write job. WriteParameter throws on any result other than
                // success, and the catch turns that into false.
                commitOrReleaseSettingRight = WriteParameter(iedNavigatorStructureObject, commitOrReleaseParameters, 5);
            }
            catch (Exception)
            {
                commitOrReleaseSettingRight = false;
            }
            finally
            {
                // The message depends on both the result and whether this was a commit or a
                // release.
                if (commitOrReleaseSettingRight)
                {
                    if (commit)
                    {
                        new PCMToolMessage("Committed new values to the IED.", Category.Information);
                    }
                    else
                    {
                        new PCMToolMessage("Released Setting rights.", Category.Information);
                    }
                }
                else
                {
                    if (commit)
                    {
                        new PCMToolMessage("Failed to commit the values to the IED.", Category.Information);
                    }
                    else
                    {
                        new PCMToolMessage("Failed to release Setting rights.", Category.Information);
                    }
                }
            }
            return commitOrReleaseSettingRight;
        }

        /// <summary>
        /// reserve IED Setting Rights before writing the parameters
        /// </summary>
        /// <param name="nso">selected navigator structure object</param>
        /// <param name="numberOfSG">number of SG to reserve</param>
        public bool SetEditSettingGroup(IPCMNavigatorStructureObject nso, int numberOfSG)
        {
            ThrowIfDisposed();
            // Holds whether the EditSG write succeeded.
            bool rebootInitiated;

            IPCMNavigatorStructureObject iedNavigatorStructureObject = GetParentIEDNso(nso);
            // numberOfSG is written as the EditSG value; ReserveSettingRights passes 1.
            PCMParameterDescription rebootApplicationParameter = new PCMParameterDescription(GetSGSelectionAttributeName(), numberOfSG);
            List<PCMParameterDescription> rebootApplicationParameters = new List<PCMParameterDescription> { rebootApplicationParameter };
            try
            {
                // WriteParameter throws instead of returning false, so the catch below is the only
                // failure path.
                rebootInitiated = WriteParameter(iedNavigatorStructureObject, rebootApplicationParameters, 5);
            }
            catch (Exception)
            {
                // Only the wording of the message depends on numberOfSG.
                if (numberOfSG == 1)
                {
                    new PCMToolMessage("Reserving the setting rights failed.", Category.Information);
                }
                else
                {
                    new PCMToolMessage("Editing the setting groups failed.", Category.Information);
                }
                rebootInitiated = false;
            }
            return rebootInitiated;
        }

        /// <summary>
        /// Puts the IED in nominal unit mode and commits it. For devices whose order code marks
        /// them as using nominal values already, it returns true without any write. Every failure
        /// becomes false with a message.
        /// </summary>
        public bool SetIEDUnitModeAsNominal(IPCMNavigatorStructureObject nso)
        {
            ThrowIfDisposed();
            bool setNominalStatus = false;
            new PCMToolMessage("Setting IED unit mode as nominal for this session.", Category.Information);
            IPCMNavigatorStructureObject nsoParentIed = GetParentIEDNso(nso);
            try
            {
                // Takes the single characters at index 17 and index 2 of the order code. An order
                // code shorter than 18 characters makes Substring throw, which the outer catch
                // reports as failure.
                string iedModel = ((string)nsoParentIed.Dso.GetPropertyValue("OrderCode")).Substring(17, 1);
                string iedVariant = ((string)nsoParentIed.Dso.GetPropertyValue("OrderCode")).Substring(2, 1);
                // Variant F with model A or B, and variant D with model A, need no write at all.
                if ((iedVariant.Equals("F") && (iedModel.Equals("A") || iedModel.Equals("B"))) || (iedVariant.Equals("D") && iedModel.Equals("A")))
                {
                    new PCMToolMessage("IED Version:" + iedModel + " Using nominal values by default.", Category.Information);
                    setNominalStatus = true;
                }
                else{
                    try
                    {
                        // Read unit mode
                        int unitModeValue = ReadUnitMode(nsoParentIed);
                        // Reports the raw value read from the unit-mode attribute before deciding
                        // what to write.
                        new PCMToolMessage("IED unit mode: " + unitModeValue, Category.Information);
                        // Values 1 and 2 both lead to writing 2 and then committing; any other
                        // value is only committed.
                        if (unitModeValue == 1 || unitModeValue == 2)
                        {
                            // Write nominal mode
                            new PCMToolMessage("IED unit mode: 2 ", Category.Information);
                            // WriteUnitMode catches its own write failure and returns false, and
                            // in that case the commit below is skipped.
                            setNominalStatus = WriteUnitMode(nsoParentIed, 2);

                            if (setNominalStatus)
                            {
                                // Commit setting
                                setNominalStatus = CommitUnitMode(nsoParentIed, 1);
                            }
                        }
                        else
                        {
                            // unit already in nominal mode, just commit 
                            setNominalStatus = CommitUnitMode(nsoParentIed, 1);
                        }
                    }
                    catch (Exception)
                    {
                        // Reached mainly when ReadUnitMode rethrows a read failure or its integer
                        // parse fails.
                        new PCMToolMessage("Failed to Set the IED in nominal mode", Category.Information);
                        setNominalStatus = false;
                    }
                }
            }
            catch (Exception)
            {
                new PCMToolMessage("Failed to Set the IED in nominal mode", Category.Information);
                setNominalStatus = false;
            }
           
            return setNominalStatus;
        }
        /// <summary>
        /// ending the MMS session
        /// </summary>
        public void EndSession()
        {
            // Ends the wrapper session if a wrapper was ever created; the wrapper object itself is
            // kept.
            ThrowIfDisposed();
            if (_communicationWrapper != null)
            {
                _communicationWrapper.EndSession();
            }
        }

        /// <summary>
        /// retry parameter job if parameter job timedout
        /// </summary>
        public void RetryParameterJob()
        {
            ThrowIfDisposed();
            // Does nothing while no wrapper exists; SkipParameterJob and StopParameterJob below
            // use the same null check.
            if (_communicationWrapper != null)
            {
                _communicationWrapper.RetryParameterJob();
            }
        }

        /// <summary>
        /// Skip the Parameter Job
        /// </summary>
        public void SkipParameterJob()
        {
            ThrowIfDisposed();
            if (_communicationWrapper != null)
            {
                _communicationWrapper.SkipParameterJob();
            }
        }

        /// <summary>
        /// Stop the Paramreter Job
        /// </summary>
        public void StopParameterJob()
        {
            ThrowIfDisposed();
            if (_communicationWrapper != null)
            {
                _communicationWrapper.StopParameterJob();
            }
        }

        /// <summary>
        /// Reboot the selected IED
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="secondsToWait"></param>
        /// <returns></returns>
        public bool? RebootDevice(IPCMNavigatorStructureObject nso, int secondsToWait)
        {
            ThrowIfDisposed();
            List<PCMParameterDescription> rebootApplicationParameters = new List<PCMParameterDescription>();
            // Online checks run every three seconds, so the wait is turned into a poll count.
            // Example: secondsToWait 90 gives 30, and the loop below polls 31 times, since it runs
            // while tryCount is at most 30.
            int listenSeconds = secondsToWait / 3;
            int tryCount = 0;
            string orderCode = string.Empty;

            // Long waits are capped. Example: 600 gives 200, and 200 × 3 is more than 300, so 100
            // polls are used, about five minutes after the first pause.
            if (listenSeconds * 3 > 300)
            {
                listenSeconds = 100;
            }
           

            try
            {
                // BeginSession throws when CheckStatus finds the device offline; that case is
                // reported and the reboot is abandoned. Its boolean result is not checked.
                BeginSession(nso);
            }
            catch (Exception ex)
            {
                new PCMToolMessage(ex.Message, Category.Error, string.Empty, nso.Caption);
                return false;
            }

            try
            {
                if (nso != null)
                {
                    if (nso.Dso.HasProperty("OrderCode"))
                    {
                        // Only the character at index 17 of the order code chooses the reboot
                        // parameter. A missing property leaves orderCode empty and a short order
                        // code throws; both lead to the reset-device branch.
                        orderCode = ((string)nso.Dso.GetPropertyValue("OrderCode")).Substring(17, 1);
                    }
                }
            }
            catch (Exception)
            {
                new PCMToolMessage("Order code not found for the nso", Category.Information);
            }
            
            //Logic to write Commit setting groups seting  in the specific nso
            if (string.Compare(orderCode, "A", StringComparison.InvariantCultureIgnoreCase) == 0 || string.Compare(orderCode, "B", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                // Models A and B are rebooted by writing 1 to the setting-group commit attribute.
                rebootApplicationParameters.Add(new PCMParameterDescription("LD0.LLN0.SGCB.CnfEdit", 1));
                new PCMToolMessage("REBOOT sequesnce: Writing commit", Category.Information);
            }
            else
            {
                // Other models use the ResetDevice name resolved for this node, not the names
                // resolved in the constructor.
                IParameterNames _parameterNames1 = ParameterNamesFactory.GetParameterNamesInstance(nso, SclEdition.Of.IED);
                rebootApplicationParameters.Add(new PCMParameterDescription(_parameterNames1.ResetDevice, 1));
            }
            // Fifteen tries. A failed write job makes WriteParameter throw, and since this call is
            // outside any try block, the exception leaves RebootDevice.
            bool? rebootInitiated = WriteParameter(nso, rebootApplicationParameters, 15);

            // Fixed 15-second pause, so the first online check comes no earlier than 15 seconds
            // after the reboot write.
            Thread.Sleep(15000);

            // Returns true as soon as one poll finds the device online; the session is not ended
            // on that path.
            do
            {
                Thread.Sleep(3000);
                bool? isOnline = IsDeviceOnline(nso);
                if (isOnline == true)
                {
                    return true;
                }
                tryCount++;
            }
            while (tryCount <= listenSeconds);
            // Reached only when every poll failed. The result is then the write result, which is
            // true here because a failed write would already have thrown.
            EndSession();
            return rebootInitiated;
        }

        /// <summary>
        /// Gets the IP address
        /// </summary>
        /// <param name="iedNavigatorStructureObject">Navigator structure object</param>
        /// <returns>IP Address</returns>
        public string GetIPAddress(IPCMNavigatorStructureObject iedNavigatorStructureObject)
        {
            ThrowIfDisposed();
            // Prefers the address the wrapper reports as selected, falls back to the node's IP
            // property, and returns an empty string when neither is found or an error occurs.
            string ipAddress = string.Empty;
            try
            {
                try
                {
                    // A failure to create the wrapper is swallowed; the null check below then
                    // skips the wrapper lookup.
                    if (_communicationWrapper == null)
                    {
                        _communicationWrapper = new PCMCommunicationWrapper();
                    }
                }
                catch
                {
                }


                try
                {
                    if (_communicationWrapper != null)
                        ipAddress = _communicationWrapper.GetSelectedIPAddress(iedNavigatorStructureObject);
                }
                catch
                {
                    new PCMToolMessage("Getting active IP address from communication wrapper failed.", Category.Information);
                }

                if(String.IsNullOrEmpty(ipAddress))
                {
                    // Fallback used when the wrapper gives no address; the node must carry an IP
                    // property.
                    if (iedNavigatorStructureObject.Dso.HasProperty("IP"))
                        ipAddress = (string)iedNavigatorStructureObject.Dso.GetPropertyValue("IP");
                    else
                    {
                        new PCMToolMessage("Can't find IEDs IP address.", Category.Information);
                        return string.Empty;
                    }
                }

            }
            catch
            {
                new PCMToolMessage("Can't find IEDs IP address.", Category.Information);
                return string.Empty;
            }
            return ipAddress;
        }

        /// <summary>
        /// Reads the named attributes in one wrapper job and blocks until a callback reports the
        /// outcome. On Successful it returns the callback's array; otherwise it throws. It needs
        /// the read event created by BeginSession.
        /// </summary>
        public PCMParameterDescription[] ReadParameter(IPCMNavigatorStructureObject iedNavigatorStructureObject, List<string> parameterNames, int tryCount)
        {
            ThrowIfDisposed();
            List<IEC61850ParameterDescription> readParameters = new List<IEC61850ParameterDescription>();

            foreach (string readParameter in parameterNames)
            {
                // Each name gets the functional constraint that
                // ConPackUtilities.GetFunctionalConstraint returns for a read (false).
                readParameters.Add(new IEC61850ParameterDescription(readParameter, ConPackUtilities.GetFunctionalConstraint(readParameter,false,iedNavigatorStructureObject)));
            }
            bool isParentViaVLDialup = false;
            try
            {
                // A failed dial-up check is reported and then treated as a direct connection.
                isParentViaVLDialup = IsParentVLDialup(iedNavigatorStructureObject);
            }
            catch (Exception)
            {
                new PCMToolMessage("Failed to check for DialUp Connection.", Category.Information);
            }

            // Only the wrapper is checked here; _mmsReadMre stays null until BeginSession reaches
            // its reservation step.
            if (_communicationWrapper == null) throw new Exception(_resourceManager.GetString("commNotInitialized"));
            // Plain assignment replaces whatever handlers an earlier job left, so only the read
            // callbacks receive this job's events.
            _communicationWrapper.PCMParameterJobReadyEventHandler = ParameterReadReadyEvent;
            _communicationWrapper.PCMParameterJobStatusEventHandler = ParameterReadStatusEvent;
            // Reset before starting, so a signal left over from an earlier job cannot release this
            // wait.
            _mmsReadMre.Reset();
            // Default settings: the caller's try count, a delay of 600 and a timeout of 1000, in
            // the wrapper's units.
            _communicationWrapper.RetryCount = tryCount;
            _communicationWrapper.RetryDelay = 600;
            _communicationWrapper.Timeout = 1000;
            // A dial-up connection overrides the caller's try count with 3 and uses a longer delay
            // and timeout.
            if (isParentViaVLDialup)
            {
                _communicationWrapper.RetryCount = 3;
                _communicationWrapper.RetryDelay = 1000;
                _communicationWrapper.Timeout = 6000;
            }
            _communicationWrapper.StartParameterReadJob(readParameters.ToArray(), ParameterJobControl.None);
            // Blocks without a timeout until ParameterReadReadyEvent or ParameterReadStatusEvent
            // sets the event.
            bool receivedSignal = _mmsReadMre.WaitOne();
            if (receivedSignal)
            {
                _communicationWrapper.PCMParameterJobReadyEventHandler -= ParameterReadReadyEvent;
                _communicationWrapper.PCMParameterJobStatusEventHandler -= ParameterReadStatusEvent;
                // Any status other than Successful, including a Timeout passed on by the status
                // callback, becomes an exception with the localized read-failed text.
                if (_mmsReadStatus == ParameterJobStatus.Successful)
                {
                    new PCMToolMessage("Parameter reading succeeded.", Category.Information);
                    return _mmsReadJobDesc;
                }
                throw new Exception(_resourceManager.GetString("parameterReadFailed"));
            }
            throw new Exception(_resourceManager.GetString("parameterReadFailed"));
        }

        /// <summary>
        /// Parameter Read Ready Event
        /// </summary>
        /// <param name="status">status</param>
        /// <param name="description">description</param>
        private void ParameterReadReadyEvent(ParameterJobStatus status, PCMParameterDescription[] description)
        {
            // Both fields are stored before the event is set, so they are in place when the
            // waiting thread resumes.
            _mmsReadStatus = status;
            _mmsReadJobDesc = description;

            _mmsReadMre.Set();
        }

        /// <summary>
        /// Parameter Read Status Event
        /// </summary>
        /// <param name="status">status</param>
        /// <param name="description">description</param>
        /// <param name="count">count</param>
        /// <param name="totalCount">totalCount</param>
        private void ParameterReadStatusEvent(ParameterJobStatus status, PCMParameterDescription[] description, int count, int totalCount)
        {
            // Successful, Aborted and Failed are left to the ready callback; this callback ignores
            // them.
            if (status == ParameterJobStatus.Successful || status == ParameterJobStatus.Aborted || status == ParameterJobStatus.Failed)
                return;

            // A Timeout stops the running job before the waiter is released.
            if (status == ParameterJobStatus.Timeout) _communicationWrapper.StopParameterJob();

            // Any other status, Timeout included, ends the wait with that status, and
            // ReadParameter then throws.
            _mmsReadStatus = status;
            _mmsReadJobDesc = description;
            _mmsReadMre.Set();
        }

       
        /// <summary>
        /// Writes the given values in one wrapper job and blocks until a callback reports. It
        /// returns true only on Successful and throws otherwise, so it never returns false. The
        /// setting-rights, unit-mode and reboot methods all end here.
        /// </summary>
        public bool WriteParameter(IPCMNavigatorStructureObject iedNavigatorStructureObject, List<PCMParameterDescription> parameters, int tryCount)
        {
            ThrowIfDisposed();
            List<IEC61850ParameterDescription> writeParameters = new List<IEC61850ParameterDescription>();

            foreach (PCMParameterDescription writeParameter in parameters)
            {
                // Each value is sent with status InProgress and the functional constraint looked
                // up for a write (true).
                writeParameters.Add(new IEC61850ParameterDescription(writeParameter.Name, writeParameter.Value, ParameterJobStatus.InProgress, ConPackUtilities.GetFunctionalConstraint(writeParameter.Name, true, iedNavigatorStructureObject)));
            }
            bool isParentViaVLDialup = false;
            try
            {
                // Unlike ReadParameter, a failed dial-up check is treated as a direct connection
                // without any message.
                isParentViaVLDialup = IsParentVLDialup(iedNavigatorStructureObject);
            }
            catch { }
            if (_communicationWrapper == null) throw new Exception(_resourceManager.GetString("commNotInitialized"));
            // Replaces the handlers, so this job's callbacks go to the write pair.
            _communicationWrapper.PCMParameterJobReadyEventHandler = ParameterWriteReadyEvent;
            _communicationWrapper.PCMParameterJobStatusEventHandler = ParameterWriteStatusEvent;
            _mmsWriteMre.Reset();
            _communicationWrapper.RetryCount = tryCount;
            _communicationWrapper.RetryDelay = 600;
            _communicationWrapper.Timeout = 1000;
            if (isParentViaVLDialup)
            {
                _communicationWrapper.RetryCount = 3;
                _communicationWrapper.RetryDelay = 1000;
                _communicationWrapper.Timeout = 6000;
            }
            _communicationWrapper.StartParameterWriteJob(writeParameters.ToArray(), ParameterJobControl.None);
            // Blocks without a timeout until one of the write callbacks sets the event.
            bool receivedSignal = _mmsWriteMre.WaitOne();
            if (receivedSignal)
            {
                if (_mmsWriteStatus == ParameterJobStatus.Successful)
                {
                    new PCMToolMessage("Parameter writing succeeded.", Category.Information);
                    return true;
                }
                throw new Exception(_resourceManager.GetString("parameterWriteFailed"));
            }
            throw new Exception(_resourceManager.GetString("parameterWriteFailed"));
        }

        private void ParameterWriteReadyEvent(ParameterJobStatus status, PCMParameterDescription[] description)
        {
            // Only the status is kept; the descriptions passed with a write result are not stored.
            _mmsWriteStatus = status;
            _mmsWriteMre.Set();
        }
        private void ParameterWriteStatusEvent(ParameterJobStatus status, PCMParameterDescription[] description, int count, int totalCount)
        {
            // Filters like ParameterReadStatusEvent: final statuses are left to the ready
            // callback, Timeout stops the job, and any other status ends the wait as a failure.
            if (status == ParameterJobStatus.Successful || status == ParameterJobStatus.Aborted || status == ParameterJobStatus.Failed)
                return;

            if (status == ParameterJobStatus.Timeout) _communicationWrapper.StopParameterJob();

            _mmsWriteStatus = status;
            _mmsWriteMre.Set();
        }



        /// <summary>
        /// Writes, then reads, while holding a named mutex, so the sequence never overlaps with
        /// another holder of that name, in this or another process. Returns the read values, or
        /// null when no read names are given.
        /// </summary>
        public PCMParameterDescription[] WriteReadeFDParameter(IPCMNavigatorStructureObject iedNavigatorStructureObject, List<PCMParameterDescription> writeParameters, List<string> readParameters, int tryCount)
        {
            ThrowIfDisposed();
            // A named Mutex is shared by every process that opens the same name.
            Mutex mutex = new Mutex(false, "Tiger.eFDParameter");
            // WaitOne without a timeout blocks until the mutex is free.
            if (mutex.WaitOne())
            {
                try
                {
                    // A failed write throws here; the finally still releases the mutex, and the
                    // exception reaches the caller.
                    WriteParameter(iedNavigatorStructureObject, writeParameters, tryCount);
                    // writeParameters must hold at least one entry, because the first value goes
                    // into the message.
                    new PCMToolMessage("Writing and reading parameter " + writeParameters[0].Value, Category.Information);
                    if ((readParameters != null) && (readParameters.Count != 0))
                    {
                        return ReadParameter(iedNavigatorStructureObject, readParameters, tryCount);
                    }
                }
                finally
                {
                    // Runs on every way out of the try, including the return from the read.
                    mutex.ReleaseMutex();
                }
            }
            else
            {
                new PCMToolMessage("Unable to get access to Write and then read the eFD parameter", Category.Warning);
            }

            return null;
        }

        #region Reboot Methods

        /// <summary>
        /// Read the IED unit mode
        /// </summary>
        private int ReadUnitMode(IPCMNavigatorStructureObject nso)
        {
            List<PCMParameterDescription> readParameter = new List<PCMParameterDescription>();
            List<string> parameterList = new List<string>();
            // Only one attribute is read, so the value is taken from the first result.
            parameterList.Add(_parameterNames.UnitModsetVal);
            try
            {
                readParameter.AddRange(ReadParameter(nso, parameterList, 5));
            }
            catch (Exception)
            {
                new PCMToolMessage("Failed to read unit mode parameter from IED.", Category.Information);
                throw;//rethrow the error message to the caller
            }
            // The value's text is parsed as an integer; a non-numeric value throws FormatException
            // to the caller.
            return Int32.Parse((readParameter[0].Value).ToString());
        }

        /// <summary>
        /// Set the IED in unit mode
        /// </summary>
        private bool WriteUnitMode(IPCMNavigatorStructureObject nso, int unitModeValue)
        {
            bool setNominalStatus;  
            // Writes one value to the unit-mode attribute; SetIEDUnitModeAsNominal passes 2.
            PCMParameterDescription unitModeParameter = new PCMParameterDescription(_parameterNames.UnitModsetVal, unitModeValue);
            List<PCMParameterDescription> unitModeParameters = new List<PCMParameterDescription> { unitModeParameter };
            try
            {
                setNominalStatus = WriteParameter(nso, unitModeParameters, 5);
            }
            catch (Exception)
            {
                setNominalStatus = false;
                new PCMToolMessage("Failed to Set the IED in nominal Mode.", Category.Information);
            }
            return setNominalStatus;
        }


        /// <summary>
        /// Commit the IED unit mode
        /// </summary>
        private bool CommitUnitMode(IPCMNavigatorStructureObject nso, int commit)
        {
            bool commitStatus;
            // commit is written as the value of the CommitSettingGroups attribute for the
            // constructor's node; callers pass 1.
            PCMParameterDescription commitOrRelease = new PCMParameterDescription(_parameterNames.CommitSettingGroups, commit);
            List<PCMParameterDescription> commitSettingGroups = new List<PCMParameterDescription> { commitOrRelease };
            try
            {
                commitStatus = WriteParameter(nso, commitSettingGroups, 5);
            }
            catch (Exception)
            {
                commitStatus = false;
                new PCMToolMessage("Failed to commit the IED to nominal Mode.", Category.Information);
            }
            return commitStatus;
        }

        /// <summary>
        /// Checks if storing on the IED is ongoing?
        /// </summary>
        /// <param name="nso">Navigator structure object</param>
        /// <returns></returns>
        public bool IsStoringOnIEDOngoing(IPCMNavigatorStructureObject nso)
        {
            ThrowIfDisposed();
            List<string> isStoringOnIEDOngoingParameters = new List<string>();
            List<PCMParameterDescription> readParameters = new List<PCMParameterDescription>();

            try
            {
                // Reads the same CnfEdit attribute that a commit writes.
                isStoringOnIEDOngoingParameters.Add(GetCommitSGAttributeName());

                readParameters.AddRange(ReadParameter(nso, isStoringOnIEDOngoingParameters, 10));

                // The text "0" or "false", in any case, means no storing; any other value counts
                // as ongoing. Example: a value of 1 returns true.
                if (string.Compare(readParameters[0].Value.ToString(), "0", StringComparison.CurrentCultureIgnoreCase) == 0 || string.Compare(readParameters[0].Value.ToString(), "false", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage(ex.Message, Category.Error, string.Empty, nso.Caption);
                // Errors are reported and treated as ongoing, which makes the commit loop wait
                // again.
                return true;
            }


        }

        /// <summary>
        ///  Returns the PCMview Attribute name for setting SG Reservation
        /// </summary>
        private static string GetSGSelectionAttributeName()
        {
            // Fixed attribute written by SetEditSettingGroup and ReserveSettingRights.
            return "LD0.LLN0.SGCB.EditSG";
        }

        /// <summary>
        ///  Returns the PCMview Attribute name for setting commiting setting groups
        /// </summary>
        private static string GetCommitSGAttributeName()
        {
            // Fixed attribute used both to commit or release and to check whether storing is
            // ongoing.
            return "LD0.LLN0.SGCB.CnfEdit";
        }

        /// <summary>
        /// Fetches the information about VL and PVC from DSO as per the selected TreeViewItem
        /// </summary>
        /// <param name="selectedNso">NSO being selected in the navigation tree</param>
        /// <returns>Is Parent VL with Dialup Communication</returns>
        private static bool IsParentVLDialup(IPCMNavigatorStructureObject selectedNso)
        {
            // Walks up from the node itself until it reaches a VLine. Reaching the Navigator
            // level, or a node with no parent, ends the search with no result.
            IPCMNavigatorStructureObject parentNso = selectedNso;
            try
            {
                while (parentNso.Dso.DataStructureObjectType != DataStructureObjectType.VLine)
                {
                    parentNso = parentNso.GetParent();
                    if (null == parentNso || parentNso.Dso.DataStructureObjectType == DataStructureObjectType.Navigator)
                    {
                        parentNso = null;
                        break;
                    }
                }
            }
            catch
            {
                // Any error during the walk, such as a null Dso, also means no VLine was found.
                parentNso = null;
            }
            if ((null != parentNso) && (null != parentNso.Dso))
            {
                if (parentNso.Dso.DataStructureObjectType == DataStructureObjectType.VLine)
                {
                    if (parentNso.Dso.HasProperty("ConnectionType") == true)
                    {
                        // Only a ConnectionType property equal to Connection.DialUp gives true.
                        // The cast runs outside the try, so a value of another type throws to the
                        // caller, and both callers catch it.
                        if (Connection.DialUp == (Connection)parentNso.Dso.GetPropertyValue("ConnectionType"))
                            return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Returns the Parent IED PCM View Navigator Structure, irrespective of the Selected NSO in the Navigation Tree 
        /// </summary>
        /// <param name="selectedNso">PCM View Navigator Structure Selected in the Navigation Tree</param>
        /// <returns>IED PCM View Navigator Structure</returns>
        private static IPCMNavigatorStructureObject GetParentIEDNso(IPCMNavigatorStructureObject selectedNso)
        {
            // The walk stops at the first IED or LogicalDevice. A node that is already one of
            // these is returned unchanged, and a logical device is returned rather than its IED.
            IPCMNavigatorStructureObject parentIEDNso = selectedNso;
            try
            {
                while ( (parentIEDNso.Dso.DataStructureObjectType != DataStructureObjectType.IED) && (parentIEDNso.Dso.DataStructureObjectType != DataStructureObjectType.LogicalDevice) )
                {
                    parentIEDNso = parentIEDNso.GetParent();
                    // Reaching the Navigator or a node with no parent returns null, as does any
                    // exception, including one from a null selectedNso.
                    if (null == parentIEDNso || parentIEDNso.Dso.DataStructureObjectType == DataStructureObjectType.Navigator)
                    {
                        parentIEDNso = null;
                        break;
                    }
                }
            }
            catch
            {
                parentIEDNso = null;
            }
            return parentIEDNso;
        }
        /// <summary>
        /// checks if the IED is online, throws an exception if it is not
        /// </summary>
        /// <param name="nso">nso</param>
        /// <returns>true if online</returns>
        public bool CheckStatus(IPCMNavigatorStructureObject nso)
        {
            ThrowIfDisposed();
            PCMIEDStatus iedStatus = PCMCommunicationWrapper.GetIEDStatusInstance(nso);
            // 180 polls, 500 ms apart: waits up to about 90 seconds while the IED is Reserved,
            // then goes on with whatever status it has.
            int tryCount = 180;
            while (iedStatus.GetStatus() == IEDStatus.Reserved)
            {
                if (tryCount < 1)
                {
                    break;
                }

                Thread.Sleep(500);
                tryCount--;
            }

            // Only without the newer PCM features does a Starting device get a fixed 8-second wait
            // before the final check.
            if (!ConPackUtilities.IsNewPCMFeaturesSupported(nso))
            {
                if (iedStatus.GetStatus() == IEDStatus.Starting)
                {
                    Thread.Sleep(8000);
                }
            }
            // Any status but Online throws with the localized offline text plus the status text,
            // so the method never returns false.
            if (iedStatus.GetStatus() != IEDStatus.Online)
            {
                throw new Exception(_resourceManager.GetString("deviceOffline") + " " + iedStatus.StatusText);
            }
            return true;
        }

        /// <summary>
        /// Checks if the IED is online or not, does not throw exception, unless the PCMCommunicationWrapper creation fails
        /// </summary>
        /// <param name="nso">NavigatorStructureObject</param>
        /// <returns>device online status</returns>
        public bool? IsDeviceOnline(IPCMNavigatorStructureObject nso)
        {
            ThrowIfDisposed();
            // A node that is not a communication-domain object with a non-empty IP counts as
            // offline without any ping.
            bool? objectIsRed = IsObjectRDForCommunication(nso);
            if (objectIsRed == false)
                return false;
            bool? objectResolved;
            try
            {
                // Exceptions from the ping check count as offline.
                objectResolved = IsDeviceConnected(nso);
            }
            catch (Exception)
            {
                objectResolved = false;
            }
            // IsDeviceConnected returns a plain bool, so the result is true exactly when it saw a
            // successful ping reply.
            return objectResolved == true || objectResolved == null;
        }

        /// <summary>
        /// Checks if the object in the nso is RD for communicaiton
        /// </summary>
        /// <param name="iedNavigatorStructureObject">selected nso</param>
        /// <returns>is the given nso service object</returns>
        private bool IsObjectRDForCommunication(IPCMNavigatorStructureObject iedNavigatorStructureObject)
        {
            IPCMNavigatorStructure[] navigatorStructures = iedNavigatorStructureObject.Kernel.Navigator.GetStructures();
            bool serviceObject = false;
            // The first structure of type CommDomain, or null if the navigator has none.
            IPCMNavigatorStructure commDomainStructure = navigatorStructures.FirstOrDefault(structure => structure.StructureType.Equals(DataStructureType.CommDomain));
            try
            {
                // True only if the node's data object lists the CommDomain type and that structure
                // holds an object for it; lookup errors give false.
                if (iedNavigatorStructureObject.Dso.DataStructureTypeCollection.Contains(DataStructureType.CommDomain))
                {
                    if (commDomainStructure != null && commDomainStructure.GetObject(iedNavigatorStructureObject.Dso) != null)
                        serviceObject = true;
                }
            }
            catch
            {
                serviceObject = false;
            }

            if (serviceObject)
            {
                try
                {
                    // A registered object also needs a non-empty IP property to count.
                    if (iedNavigatorStructureObject.Dso.HasProperty("IP"))
                    {
                        string ip = (string)iedNavigatorStructureObject.Dso.GetPropertyValue("IP");
                        if (!String.IsNullOrEmpty(ip))
                            return true;
                    }
                }
                catch(Exception) { }
                    
            }
            return false;
        }

        /// <summary>
        /// Checks if the IED is online, by fetching the IED's IP Address from the IED Object
        /// </summary>
        /// <param name="nso">NavigatorStructureObject</param>
        /// <returns>none</returns>
        private bool IsDeviceConnected(IPCMNavigatorStructureObject nso)
        {
            bool ping = false;

            Ping px = new Ping();
            PingOptions options = new PingOptions();
            string ipAddress = string.Empty;
            // Fixed ASCII payload sent with every echo request.
            byte[] data = Encoding.ASCII.GetBytes("xthisispingdatafromfiiedconpackx");
            // Creates the wrapper when needed, so this check also works before BeginSession.
            if (_communicationWrapper == null)
            {
                _communicationWrapper = new PCMCommunicationWrapper();
            }
            try
            {
                if (_communicationWrapper != null)
                {
                    // The address is chosen in the same order as in GetIPAddress: the wrapper's
                    // selected address first, then the node's IP property.
                    ipAddress = _communicationWrapper.GetSelectedIPAddress(nso);
                }
            }
            catch
            {
                new PCMToolMessage("Getting active IP address from communication wrapper failed.", Category.Information);
            }

            if (String.IsNullOrEmpty(ipAddress) )
            { 
                if (nso.Dso.HasProperty("IP"))
                {
                    ipAddress = (string)nso.Dso.GetPropertyValue("IP");
                }
            }
            // Without an address, the method returns false without pinging.
            if (!String.IsNullOrEmpty(ipAddress))
            {
                try
                {
                    // Always sends three echo requests with a 1500 ms timeout each. One successful
                    // reply is enough, and later failed replies do not clear it.
                    for (int i = 0; i < 3; i++)
                    {
                        new PCMToolMessage("Now pinging the IED in address:" + ipAddress, Category.Information);
                        PingReply pr = px.Send(ipAddress, 1500, data, options);
                        if (pr != null && pr.Status == IPStatus.Success)
                        {
                            new PCMToolMessage(ipAddress + " replied", Category.Information);
                            ping = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception, for example for an invalid address, sets false even if an
                    // earlier request had succeeded.
                    ping = false;
                    new PCMToolMessage("Pinging the IED in address:" + ipAddress + " failed. " + ex.Message, Category.Information);
                }
            }
            return ping;
        }

        #endregion

        #region RestartOPCServer


        /// <summary>
        /// Retarts the OPC server for the system operator scenario when the IED is not able to communicate
        /// </summary>
        /// <param name="nso">pre-selected NSO</param>
        /// <returns></returns>
        public bool RestartOPCServer(IPCMNavigatorStructureObject nso)
        {
            ThrowIfDisposed();
            // Without the newer PCM features nothing is restarted, and the method returns true.
            if (ConPackUtilities.IsNewPCMFeaturesSupported(nso))
            {
                if (_communicationWrapper == null)
                {
                    _communicationWrapper = new PCMCommunicationWrapper();
                }
                try
                {
                    PCMCommManagementService pcmCommMngmtService;
                    // The service is fetched by name from the kernel and cast; a failed lookup or
                    // cast lands in the outer catch.
                    pcmCommMngmtService = (PCMCommManagementService)nso.Kernel.GetServiceTool("PCMCommManagementService");

                    IPCMNavigatorStructure[] navigatorStructures = nso.Kernel.Navigator.GetStructures();
                    IPCMNavigatorStructureObject npcmSerNso = null;
                    bool serviceObject = false;
                    IPCMNavigatorStructure commDomainStructure = navigatorStructures.FirstOrDefault(structure => structure.StructureType.Equals(DataStructureType.CommDomain));
                    try
                    {
                        // The node's object in the communication domain is the starting point for
                        // finding the server.
                        if (nso.Dso.DataStructureTypeCollection.Contains(DataStructureType.CommDomain))
                        {
                            if (commDomainStructure != null && commDomainStructure.GetObject(nso.Dso) != null)
                            {
                                serviceObject = true;
                                npcmSerNso = commDomainStructure.GetObject(nso.Dso);
                            }
                        }
                        else
                            serviceObject = false;
                    }
                    catch
                    {
                        serviceObject = false;
                    }

                    if (serviceObject)
                    {
                        // Walks up from that object to its DisPolicy ancestor, which is passed to
                        // the restart call.
                        npcmSerNso = ConPackUtilities.GetParentNso(npcmSerNso, DataStructureObjectType.DisPolicy);
                        if (npcmSerNso == null)
                        {
                            new PCMToolMessage("Couldn't find OPC server!!!", Category.Information);
                            return false;
                        }
                        // Restart errors throw into the catch below and give false.
                        pcmCommMngmtService.RestartOPCServer(npcmSerNso);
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
            else return true;
        }
        #endregion

        #endregion//public members end

        #region private helpers

        private void ThrowIfDisposed()
        {
            // Every public method except Dispose calls this first.
            if (_disposed)
            {
                throw new ObjectDisposedException("MMSHelper");
            }
        }

        /// <summary>
        /// Calling it again does nothing, because Dispose(bool) checks _disposed.
        /// </summary>
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);

        }

        /// <summary>
        /// Managed resources are released only when disposing is true; the flag is set in either
        /// case.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing)
                {
                    // Dispose managed objects
                    if (this._mmsReadMre != null)
                    {
                        this._mmsReadMre.Dispose();
                    }

                    if (this._mmsWriteMre != null)
                    {
                        this._mmsWriteMre.Dispose();
                    }

                    if (_communicationWrapper != null)
                    {
                        // The session is ended before the wrapper is disposed.
                        this._communicationWrapper.EndSession();
                        this._communicationWrapper.Dispose();
                    }
                    // Drops the reference to the last read result.
                    this._mmsReadJobDesc = null;
                }
                this._disposed = true;
            }

        }
        #endregion
    }
}
