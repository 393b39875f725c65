/*
 * Carries out every parameter read and write between the engineering tool and an IEC 61850 device
 * through one communication wrapper, and manages the device's setting groups around those jobs. A
 * caller first opens a session with BeginSession, which reserves edit group 1 and may force the
 * unit mode, and then starts a read or write job. Normal parameters go to the wrapper as one
 * batch. Names ending in _SG_ plus a group digit are held back and handled one at a time in
 * ExternalJobReadyEvent, which switches the edit group as needed. Each single-item job hands its
 * result to the waiting thread through shared status fields and a ManualResetEvent, so these jobs
 * must run one after another. Results are remapped to the caller's order and converted, the edit
 * is then committed or released by writing the commit attribute, and Exit settles any edits still
 * pending.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;
using System.Diagnostics;

using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using System.Net.NetworkInformation;
using System.Text;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.ObjectTypes;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.Data.EnumTypes;
using ConPackUtilities = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;

namespace ParameterDispatcher
{
	/// <summary>
	/// Implements every listed dispatcher interface version in one class, so all versions share the
	/// session, the flags, the order map and the job state declared below; the newer parameter-list
	/// overloads and Exit work on the same fields as the base members.
	/// </summary>
	public class ParameterDispatcher : IPCMParameterDispatcher_v13, IPCMParameterDispatcher_v12,
        IPCMParameterDispatcher_v11, IPCMParameterDispatcher
	{
        #region fields
        public const string APPLICATION_DESIGNS_PATH = "Application Designs";

        /// <summary>
        /// Signalled by SGSettingReadyEvent and SGSettingEditGroupStatusEvent. Each setting-group
        /// control helper (edit group, active group, group count, commit) resets it before starting
        /// its job and blocks on it until one of those two handlers reports the end.
        /// </summary>
        private ManualResetEvent mre;
        private ManualResetEvent beginMre;
        /// <summary>
        /// Wakes ReadParameter once the single-parameter read job has stored its status and results
        /// through the SG read handlers.
        /// </summary>
        private ManualResetEvent readMre;
        /// <summary>
        /// Plays the same role for WriteParameter and is signalled by either the internal or the SG
        /// write handlers, depending on which pair the write attached.
        /// </summary>
        private ManualResetEvent writeMre;

        /// <summary>
        /// Created lazily by BeginSession or GetActiveSettingGroup and kept until Dispose. Every
        /// job method dereferences it, so BeginSession must run before any Start...Job call. Its
        /// two handler properties are reassigned by each job to route the wrapper's callbacks to
        /// the matching handlers below.
        /// </summary>
        private DRAVEVIO.PCM.Communication.PCMCommunicationWrapper communicationWrapper;
        /// <summary>
        /// The IED node every job talks to. BeginSession stores the node it is given as is, while
        /// the node constructor and GetActiveSettingGroup first walk up to the IED ancestor.
        /// </summary>
        private IPCMNavigatorStructureObject iedNavigatorStructureObject;

        /// <summary>
        /// Static, so all dispatcher instances share it. ExternalJobReadyEvent refills it by
        /// reference from the IED's DST settings on every finished job and passes it to the time
        /// conversion of .t attributes.
        /// </summary>
        public static PCMParameterDescription[] _dstParameters;

        /// <summary>
        /// Result of the latest setting-group control job. These fields are volatile because the
        /// callback threads write them while the calling thread waits on an event and reads them
        /// after it is signalled.
        /// </summary>
        private volatile PCMParameterDescription[] jobDesc;
        /// <summary>
        /// Result slots for the single-parameter read (woken through readMre); the write slots
        /// below are woken through writeMre. Each pair is written by the handlers and read once the
        /// event is set.
        /// </summary>
        private volatile PCMParameterDescription[] readJobDesc;
        private volatile PCMParameterDescription[] writeJobDesc;
        private volatile ParameterJobStatus jobStatus;
        private volatile ParameterJobStatus readJobStatus;
        private volatile ParameterJobStatus writeJobStatus;

        private IParameterDataServer iParameterDataServer;
        private IPCMKernel kernel;

        /// <summary>
        /// Full names of the requested items whose names end in _SG_ plus a digit. Null when the
        /// request held none, which ExternalJobReadyEvent reads as meaning no setting-group pass is
        /// needed.
        /// </summary>
        private List<string> readSGParameters;
        /// <summary>
        /// Every requested item, in the order in which ReadSGParameters matches results. Its Count
        /// is reported as the total in status events. The unit-mode writes briefly replace it with
        /// a one-item list.
        /// </summary>
        private List<IEC61850ParameterDescription> readAllParameters;

        /// <summary>
        /// Set when a write job starts and cleared by CommitSettingGroup. It selects the commit
        /// path in ExternalJobReadyEvent and, together with paramWritten, the store prompt in Exit.
        /// </summary>
        private bool sendFlag;
        /// <summary>
        /// Set when SetEditSettingGroup completes, meaning the edit rights are held. Exit uses it
        /// to release those rights when nothing was written.
        /// </summary>
        private bool readFlag;
        /// <summary>
        /// Set by every completed WriteParameter. Exit asks whether to store changes only when both
        /// this flag and sendFlag are set.
        /// </summary>
        private bool paramWritten;

        /// <summary>
        /// Starts true. BeginSession stores the edit-group reservation result here, and
        /// GetActiveSettingGroup sets it from whether a live device read succeeded. While it is
        /// false, GetActiveSettingGroup skips the ping and the device read.
        /// </summary>
        private bool isOnline = true;
        /// <summary>
        /// Maps the position of an item in the communication order (normal items first, then
        /// setting-group items) to its index in the caller's description array, so that status
        /// events report the caller's index.
        /// </summary>
        private Dictionary<int, int> readWriteOrderDic = new Dictionary<int, int>();

        /// <summary>
        /// Raised once per job, carrying the final status and the converted, merged results.
        /// </summary>
        public event ParameterJobReadyEventHandler ParameterJobReadyEvent;
        /// <summary>
        /// Raised for each status callback. The count argument is either the running counter or,
        /// for error statuses, the caller's index taken from readWriteOrderDic.
        /// </summary>
        public event ParameterJobStatusEventHandler ParameterJobStatusEvent;
        #endregion //fields

        #region constructor
        /// <summary>
        /// Leaves the IED node null; BeginSession or GetActiveSettingGroup fills it in later.
        /// </summary>
        public ParameterDispatcher()
		{
            // All four events start unsignalled, and each job helper also resets its own event
            // before use.
            this.mre = new ManualResetEvent(false);
            this.beginMre = new ManualResetEvent(false);
            this.readMre = new ManualResetEvent(false);
            this.writeMre = new ManualResetEvent(false);
		}
        #endregion //constructor

        #region constructor with nso
        /// <summary>
        /// Resolves the IED ancestor of the given node once, so that members which read the field
        /// before BeginSession already see the IED. The field stays null when no IED ancestor is
        /// found.
        /// </summary>
        public ParameterDispatcher(IPCMNavigatorStructureObject nso)
        {
            this.iedNavigatorStructureObject = GetParentIEDNso(nso);

            this.mre = new ManualResetEvent(false);
            this.beginMre = new ManualResetEvent(false);
            this.readMre = new ManualResetEvent(false);
            this.writeMre = new ManualResetEvent(false);
        }
        #endregion //constructor with nso

        #region IPCMParameterDispatcher Members
        
        #region BeginSession
		/// <summary>
		/// Opens a reserved session with the device and prepares it for parameter work. The steps
		/// run in this order: optional status wait, reservation, retry tuning, online check,
		/// reservation of edit group 1, unit mode, SCL edition check. Failures after the
		/// reservation end the session before throwing BeginSessionCancelledException. The offline
		/// check is the exception: it throws a plain Exception with the localized timeout text and
		/// leaves the session open.
		/// </summary>
		public void BeginSession(IPCMNavigatorStructureObject nso)
		{
            // Determine IED online status
            Boolean? isOnline = false;
            // Stored before anything else so that IsParentVLDialup and the later helpers act on
            // this node. The local nullable isOnline above shadows the field of the same name;
            // only this.isOnline persists after the call.
            this.iedNavigatorStructureObject = nso;
            // Determine connection type
            Boolean isDialup = false;
            // A failing lookup leaves isDialup false, so the default timing is used.
            try
            {
                isDialup = this.IsParentVLDialup(this.iedNavigatorStructureObject);
            }
            catch
            {
            }

            // The wrapper is kept across sessions; EndSession does not clear it, and only Dispose
            // drops it.
            if (this.communicationWrapper == null)
            {
                this.communicationWrapper = new DRAVEVIO.PCM.Communication.PCMCommunicationWrapper();
            }
            
            // Begin the communication session
			if(nso != null)
			{
                    // The status wait is skipped when the frame reports version 2.0 or no version
                    // at all.
                    if (nso.Kernel.PCMFrameVersion != null)
                    {
                        if (nso.Kernel.PCMFrameVersion.Major != 2 || nso.Kernel.PCMFrameVersion.Minor != 0)
                        {
                            // Try to check the status, but if IED swithes to program from setting mode
                            // it needs to be reset and it might not respond to status check requests
                            try
                            {
                                // Can block for about 98 seconds: up to 90 while the device
                                // reports Updating, plus 8 more when it then reports Unknown.
                                this.CheckStatus(nso);
                            }
                            catch (Exception exc)
                            {
                                // The warning carries the device caption. No reservation has been
                                // made yet, so there is nothing to end before cancelling.
                                new PCMToolMessage(exc.Message, Category.Warning, "", nso.Caption, this);
                                throw new BeginSessionCancelledException();
                            }
                        }
                    }
                    // Reserves the device for this client. A Refused status cancels the call
                    // before any setting is touched.
                    DRAVEVIO.PCM.PCMInterfaces.Communication.PCMReservationInfo reservationInfo = this.communicationWrapper.BeginSession(nso, "127.0.0.1", "ParameterDispatcher", "xx");
                    if (reservationInfo.Status == ReservationStatus.Refused)
                        throw new BeginSessionCancelledException();
			}
			else
			{
                throw new BeginSessionCancelledException();
			}

            // Set retry logic based on dialup usage
            this.communicationWrapper.RetryCount = 3;
            // Default timing is 3 retries, 500 ms apart, with 1000 ms per request. Dial-up lines
            // get 1000 ms between retries and 6000 ms per request. Every job method below repeats
            // this block, so the timing always follows the current node's line type.
            this.communicationWrapper.RetryDelay = 500;
            this.communicationWrapper.Timeout = 1000;
            if (isDialup)
            {
                this.communicationWrapper.RetryCount = 3;
                this.communicationWrapper.RetryDelay = 1000;
                this.communicationWrapper.Timeout = 6000;
            }

            // Check connection state
            CommunicationHelper comm = new CommunicationHelper(nso);
            // The result is nullable, and both false and null (unknown) count as offline below.
            isOnline = comm.IsDeviceOnline(nso, CommunicationHelper.CommunicationProtocol.IEC61850);

            if (isOnline != true)
            {
                // No need to go any further so return
                string inBuildLoad = resourceManager.GetString("timeout");
                // Unlike the other failures this is a plain Exception, so a caller that catches
                // only BeginSessionCancelledException sees it directly.
                throw new Exception(inBuildLoad);
            }

            // This SG checking will be done slight differently if we come
            // from query. In query the checking must be done as quickly as possible so
            // the form TigerForm - ActiveSGQuery() will handle checking the SG by itself.
            if (!activeSGQueryOnGoing)
            {
                // Get current edit SG and active SG
                try
                {
                    // Reserving edit group 1 also records the outcome in the field isOnline. A
                    // false result is handled further down; an exception here ends the session at
                    // once.
                    this.isOnline = this.SetEditSettingGroup(1);
                }
                catch
                {
                    new PCMToolMessage("Could not reserve setting rights when committing.", Category.Trace);
                    new PCMToolMessage(resourceManager.GetString("editSGReserved"), Category.Error,
                        "", nso.Caption);
                    // Ends the session before cancelling, so the reservation taken above is not
                    // left open.
                    this.communicationWrapper.EndSession();
                    throw new BeginSessionCancelledException();
                }

            }

            // Debug
            StackFrame stackFrame = new StackFrame(1, true);
            if(!stackFrame.GetMethod().Name.Equals("SendParameters") )
            {
                new PCMToolMessage("Yes PST BeginSession was called from SendParameters..", Category.Trace);
            }
            
            // False here means the edit group could not be reserved, so the session is ended and
            // the call is cancelled.
            if(this.isOnline == false)
			{
                new PCMToolMessage(resourceManager.GetString("editSGReserved"), Category.Error,
                    "", nso.Caption);
                this.communicationWrapper.EndSession();
				throw new BeginSessionCancelledException();
			}

            try
            {
                // Forces the unit mode and commits it. Any exception from those writes ends the
                // session and cancels.
                this.setIEDUnitModeAsNominal(nso);
            }
            catch (Exception exc)
            {
                new PCMToolMessage("Setting nominal mode failed! " + exc.Message, Category.Trace);
                new PCMToolMessage(resourceManager.GetString("editSGReserved"), Category.Error,
                    "", nso.Caption);
                this.communicationWrapper.EndSession();
                throw new BeginSessionCancelledException();
            }

            // Fire IED dialog for ALL params to inform other tool users, TIF/NIF included
            // No need if CRW ongoing and D-SCT resending parameters
            if (!ConPackUtilities.ConPackUtilities.IsCRWOngoing(this.iedNavigatorStructureObject))
            {
                string caption = resourceManager.GetString("sclEditionsDifferentPST");
                // Runs the SCL edition difference check for the whole IED node under the localized
                // caption. It is skipped when IsCRWOngoing returns true.
                DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.SclEdition.SclEditionDifferenceCheck(
                    this.iedNavigatorStructureObject, caption, null, false, false, true);
            }
        }

        /// <summary>
        /// Reads one attribute through a separate CommunicationHelper session rather than the
        /// wrapper and returns the first result parsed as an int. int.Parse throws FormatException
        /// for a non-numeric value, and the list index throws when nothing came back.
        /// </summary>
        private int readUnitMode(string UnitMod_setVal)
        {
            CommunicationHelper comm = new CommunicationHelper(this.iedNavigatorStructureObject);

            Boolean? isOnline;
            List<PCMParameterDescription> readResponse = new List<PCMParameterDescription>();
            List<string> readParameter = new List<string>();
            readParameter.Add(UnitMod_setVal);

            try
            {
                 // The helper opens its own session here and ends it in finally, around the single
                 // read.
                 comm.BeginSession(this.iedNavigatorStructureObject);

                 isOnline = comm.IsDeviceOnline(this.iedNavigatorStructureObject, CommunicationHelper.CommunicationProtocol.IEC61850);

                readResponse.AddRange(comm.ReadParameter(this.iedNavigatorStructureObject, readParameter, 5));

            }
            catch
            {
                comm = null;
                throw;
            }
            finally
            {
                comm.EndSession();
            }

            return int.Parse(readResponse[0].Value.ToString());
        }

        /// <summary>
        /// Puts the device in unit mode 2 and then writes the commit command. When the order code
        /// matches one of the listed combinations, only a trace is written instead. Both writes go
        /// through WriteParameter with the internal handlers. paramWritten is restored afterwards,
        /// so these writes do not trigger the store prompt in Exit.
        /// </summary>
        private void setIEDUnitModeAsNominal(IPCMNavigatorStructureObject nso)
        {
            // Replaced with a fresh list so the status handlers see a total of one item during
            // these writes.
            readAllParameters = new List<IEC61850ParameterDescription>();
            new PCMToolMessage("Setting IED unit mode as nominal for this session.", Category.Trace);

            // The attribute names depend on the SCL edition of the IED node.
            DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Interfaces.IParameterNames paramNames =
                  DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.ParameterNamesFactory.GetParameterNamesInstance(nso,
                    DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.SclEdition.Of.IEDNso);

            // Takes the 18th and the 3rd character of the order code. Substring throws if the code
            // is shorter than 18 characters; BeginSession turns that into a cancelled session.
            string OrderCodeVersion = ((string)this.iedNavigatorStructureObject.Dso.GetPropertyValue("OrderCode")).Substring(17, 1);
            string ClassCode = ((string)this.iedNavigatorStructureObject.Dso.GetPropertyValue("OrderCode")).Substring(2,1);

            // For example, class F with version A or B, or class D with version A, skips both
            // writes.
            if ((ClassCode.Equals("F") && (OrderCodeVersion.Equals("A") || OrderCodeVersion.Equals("B"))) ||
                (ClassCode.Equals("D") && (OrderCodeVersion.Equals("A"))))
            {
                    new PCMToolMessage("IED Version:" + OrderCodeVersion + " Using nominal values by default.", Category.Trace);           
            }
            else

          {
                  // Saved here and restored in finally, whatever the writes do to it.
                  bool parameterWrittenState = this.paramWritten;

             try

             {
                          // Create desc list for parameters
                          IEC61850ParameterDescription UnitModsetVal =
                           new IEC61850ParameterDescription(paramNames.UnitModsetVal
                            , "SP");

                          // Read on its own session before any write, so the decision rests on the
                          // device's current mode.
                          int unitMode = readUnitMode(paramNames.UnitModsetVal);
                          new PCMToolMessage("IED unit mode: " + unitMode, Category.Trace);

                          // Only modes 1 and 2 are rewritten as 2; any other mode is left as read.
                          // The commit below is written in every case.
                          if (unitMode == 1 || unitMode == 2)
                          {
                              new PCMToolMessage("IED unit mode: 2 ", Category.Trace);

                              UnitModsetVal.Value = 2;

                              // WriteParameter reports against readAllParameters, so the list
                              // holds exactly the item being written.
                              this.readAllParameters.Clear();
                              this.readAllParameters.Add(UnitModsetVal);
                              // Write SG parameter using normal procedure
                              bool ok = this.WriteParameter(UnitModsetVal, true);
                          }

                          // The CO constraint marks a command write, unlike the SP setting written
                          // above.
                          IEC61850ParameterDescription commitSettingGroup =
                          new IEC61850ParameterDescription(paramNames.CommitSettingGroups
                           , "CO");

                          // The value 1 triggers the commit. A failure throws out of
                          // WriteParameter and, through the rethrow below, into BeginSession's
                          // catch.
                          commitSettingGroup.Value = 1;

                          this.readAllParameters.Clear();
                          this.readAllParameters.Add(commitSettingGroup);
                          // Write SG parameter using normal procedure
                          bool ok2 = this.WriteParameter(commitSettingGroup, true);

              }
            catch
            {

                   throw;
            }
           finally
            {
                 this.paramWritten = parameterWrittenState;
            }
        
            }
        }
        #endregion //BeginSession

        #region CheckStatus
        /// <summary>
        /// Polls the IED status object every 500 ms while it reports Updating, for at most 180
        /// polls (90 seconds). It then waits 8 more seconds if the status is Unknown. Returns true
        /// only when the status is Online; otherwise it throws with the localized offline text
        /// followed by the status text.
        /// </summary>
        private bool CheckStatus(IPCMNavigatorStructureObject nso)
        {
            DRAVEVIO.PCM.Communication.PCMIEDStatus ied = DRAVEVIO.PCM.Communication.PCMCommunicationWrapper.GetIEDStatusInstance(nso);

            // Timeout 90 seconds
            int timeoutCounter = 180;
            while (ied.GetStatus() == IEDStatus.Updating)
            {
                if (timeoutCounter < 1)
                {
                    break;
                }
                System.Threading.Thread.Sleep(500);
                timeoutCounter--;
            }

            // Give the IED some time to start up after program shutdown
            if (ied.GetStatus() == IEDStatus.Unknown)
                System.Threading.Thread.Sleep(8000);

            if (ied.GetStatus() != IEDStatus.Online)
            {
                throw new Exception(resourceManager.GetString("deviceOffline") + " " + ied.StatusText);
            }
            return true;
        }

		/// <summary>
		/// Polls the wrapper's IsOnline flag every 500 ms for at most 60 polls (30 seconds). Throws
		/// with the localized offline text if the flag is still false after that.
		/// </summary>
		private void CheckIEDStatus(IPCMNavigatorStructureObject nso)
		{
            // Timeout 30 seconds
            int timeoutCounter = 60;
            while (this.communicationWrapper.IsOnline == false)
            {
                if (timeoutCounter < 1)
                {
                    break;
                }
                System.Threading.Thread.Sleep(500);
                timeoutCounter--;
            }

            if(this.communicationWrapper.IsOnline == false)
            {
                throw new Exception(resourceManager.GetString("deviceOffline"));
            }
        }
        #endregion //CheckStatus

        #region EndSession
        /// <summary>
        /// Ends the wrapper session and swallows any error. The wrapper itself is kept, so a second
        /// call reaches the wrapper again. The trace branch runs only when no wrapper was ever
        /// created or after Dispose.
        /// </summary>
        public void EndSession()
        {
            if (this.communicationWrapper != null)
            {
                try
                {
                    this.communicationWrapper.EndSession();
                }
                catch
                {
                }
            }
            else
            {
                new PCMToolMessage("EndSession called twice in ParameterDispatcher!", Category.Trace, "", this.iedNavigatorStructureObject.Caption);
            }
        }
        #endregion //EndSession

        #region StartParameterWriteJob
        /// <summary>
        /// Backing field of SilentMode. When true, the commit and exit logic logs messages or uses
        /// default answers instead of showing dialogs.
        /// </summary>
        private bool _silentMode = false;

        /// <summary>
        /// Starts an asynchronous write of the caller's items. Normal items go to the wrapper in
        /// one job. Items whose names end in _SG_ plus a digit are kept back and written one by one
        /// in ExternalJobReadyEvent after the wrapper job ends. Each item keeps the caller's value,
        /// and that is what makes ReadSGParameters write rather than read them.
        /// </summary>
        public void StartParameterWriteJob(DRAVEVIO.PCM.PCMInterfaces.Communication.PCMParameterDescription[] description, DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobControl jobControl)
        {
            List<IEC61850ParameterDescription> IEC61850desc = new List<IEC61850ParameterDescription>();
            readSGParameters = new List<string>();
            readAllParameters = new List<IEC61850ParameterDescription>();
            // readPerDic, paramCountDic and paramCountDic2 exist only to build readWriteOrderDic;
            // the loops below show how.
            Dictionary<string, int> readPerDic = new Dictionary<string, int>();
            Dictionary<string, int> paramCountDic = new Dictionary<string, int>();
            Dictionary<string, int> paramCountDic2 = new Dictionary<string, int>();
            // Cleared in place here, whereas the read overloads replace it with a new dictionary.
            this.readWriteOrderDic.Clear();
            Boolean isDialup = false;
            try
            {
                isDialup = this.IsParentVLDialup(this.iedNavigatorStructureObject);
            } catch {}
            this.communicationWrapper.RetryCount = 3;
            this.communicationWrapper.RetryDelay = 500;
            this.communicationWrapper.Timeout = 1000;
            if (isDialup)
            {
                this.communicationWrapper.RetryCount = 3;
                this.communicationWrapper.RetryDelay = 1000;
                this.communicationWrapper.Timeout = 6000;
            }
            // Reset so that the first status callback of this job maps to position 0 in
            // readWriteOrderDic.
            this.readParametersCounter = 0;
            for (int i = 0; i < description.Length; i++)
            {
                IEC61850ParameterDescription descToAdd = new IEC61850ParameterDescription();
                // Create one new here because can't cast up.
                IEC61850ParameterDescription descItem = new IEC61850ParameterDescription();

                // Name in format: "LD0.MMXU1.TotVA.mag.f"
                descItem.Name = description[i].Name;
                // The true flag asks for the write-side functional constraint; the read overloads
                // pass false.
                descItem.FunctionalConstrait = ConPackUtilities.ConPackUtilities.GetFunctionalConstraint(description[i].Name, true, iedNavigatorStructureObject);
                descItem.Value = description[i].Value;

                // In format "LD0.NSAPTMPGGIO1.SetVal.mag.f.SG_[1-6]" for SG mms object
                if (description[i].Name.Length > 5 && String.Compare(description[i].Name.Substring(description[i].Name.Length - 5, 4), "_SG_", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    // Reached when the last five characters are _SG_ followed by one more
                    // character, as in LD0.A.B_SG_3. Names of five characters or fewer never
                    // qualify. The full name, suffix included, is kept.
                    readSGParameters.Add(description[i].Name);
                }
                else
                {
                    // Add to normal parameter list
                    IEC61850desc.Add(descItem);
                }
                // Every item, normal or setting-group, is recorded in caller order;
                // ReadSGParameters later walks this list to merge the results.
                this.readAllParameters.Add(descItem);

                // The first occurrence of a name is stored under the plain name with its index.
                // Later duplicates are stored as name_1, name_2 and so on, and paramCountDic2
                // counts the extras per name. For example, A, B_SG_2, A gives A to 0, B_SG_2 to 1,
                // A_1 to 2, and paramCountDic2 holds A with 1.
                if (!paramCountDic.ContainsKey(description[i].Name))
                    paramCountDic.Add(description[i].Name, i);
                else
                {
                    if (paramCountDic2.ContainsKey(description[i].Name))
                    {
                        paramCountDic2[description[i].Name] += 1;
                        paramCountDic.Add(description[i].Name + "_" + paramCountDic2[description[i].Name], i);
                    }
                    else
                    {
                        paramCountDic2.Add(description[i].Name, 1);
                        paramCountDic.Add(description[i].Name + "_1", i);
                    }
                }

            }

            // Populate readPerDic (param count dictionary) 
                   foreach (string paramName in paramCountDic2.Keys)
            {
                // Only names that occur more than once get a counter, starting at 0.
                readPerDic.Add(paramName, 0);
            }


            // Populate readWriteOrderDic.
            int readOrder = 0;
            // Normal items come first, then setting-group names, matching the order in which the
            // results and status callbacks arrive. For A, B_SG_2, A: position 0 is the first A
            // (index 0, counter set to 1), position 1 uses key A_1 (index 2), and position 2 is
            // B_SG_2 (index 1). The map is 0 to 0, 1 to 2, 2 to 1.
            foreach (IEC61850ParameterDescription desc in IEC61850desc)
            {
                if (readPerDic.ContainsKey(desc.Name))
                {
                    if (readPerDic[desc.Name] > 0)
                    {
                        // A counter of n selects the n-th duplicate key, name_n, and then
                        // advances.
                        readWriteOrderDic.Add(readOrder, paramCountDic[desc.Name + "_" + readPerDic[desc.Name]]);
                        readPerDic[desc.Name] += 1;
                    }
                    else
                    {
                        // The first use of a duplicated name maps to the plain key.
                        readPerDic[desc.Name] = 1;
                        readWriteOrderDic.Add(readOrder, paramCountDic[desc.Name]);
                    }
                }
                else
                    readWriteOrderDic.Add(readOrder, paramCountDic[desc.Name]);
                readOrder++;
            }
            // Setting-group names continue the numbering after all normal items.
            foreach (string name in this.readSGParameters)
            {
                if (readPerDic.ContainsKey(name))
                {
                    if (readPerDic[name] > 0)
                    {
                        readWriteOrderDic.Add(readOrder, paramCountDic[name + "_" + readPerDic[name]]);
                        readPerDic[name] += 1;
                    }
                    else
                    {
                        readPerDic[name] = 1;
                        readWriteOrderDic.Add(readOrder, paramCountDic[name]);
                    }
                }
                else
                    readWriteOrderDic.Add(readOrder, paramCountDic[name]);
                readOrder++;
            }


            try
            {
                // An empty list becomes null, so ExternalJobReadyEvent skips the setting-group
                // pass.
                if (this.readSGParameters.Count == 0)
                    this.readSGParameters = null;
            }
            catch { }

			// Create array out of the list
            DRAVEVIO.PCM.PCMInterfaces.Communication.IEC61850ParameterDescription[] descriptions = IEC61850desc.ToArray();

            // Marks the job as a write, so the ready handler commits when any item reached
            // Completed.
            this.sendFlag = true;

            // if there are no parameters read other than Setting Group parameters...
            if (descriptions == null || descriptions.Length == 0)
            {
                // With only setting-group items there is no wrapper job. A new thread calls the
                // ready handler with an empty Completed result, and the setting-group pass then
                // does all the work.
                this.StartReading();
            }
            else
            {
                // Each normal item must carry a non-null value here, since its ToString() is
                // traced.
                new PCMToolMessage("Passing following parameters to communicationWrapper:", Category.Trace);
                foreach (IEC61850ParameterDescription desc in descriptions)
                {
                    new PCMToolMessage("Name: " + desc.Name + ", Desc: " + desc.Description + ", Value:" + desc.Value.ToString(), Category.Trace);
                    new PCMToolMessage("Setting Group parameters were not included in listing.", Category.Trace);
                }
                // Plain assignment, so the wrapper reports to these two handlers only.
                // ExternalJobReadyEvent detaches them when the job ends.
                this.communicationWrapper.PCMParameterJobReadyEventHandler =
                    new DRAVEVIO.PCM.Communication.PCMParameterJobReadyEvent(ExternalJobReadyEvent);
                this.communicationWrapper.PCMParameterJobStatusEventHandler =
                    new DRAVEVIO.PCM.Communication.PCMParameterJobStatusEvent(ExternalStatusEvent);

                // Start parameter job
                this.communicationWrapper.StartParameterWriteJob(descriptions, jobControl);

            }

		}
		#endregion //StartParameterWriteJob

        #region StartParameterReadJob
		/// <summary>
		/// Starts an asynchronous read with the same split and order map as the write job. Every
		/// item's value is cleared, so ReadSGParameters reads the setting-group items instead of
		/// writing them.
		/// </summary>
		public void StartParameterReadJob(DRAVEVIO.PCM.PCMInterfaces.Communication.PCMParameterDescription[] description,
            DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobControl jobControl)
		{
            // A tick is 100 ns, so 50,000,000 ticks are 5 seconds. readBack becomes true when this
            // read starts within 5 seconds of the last commit after a write.
            long lastWrote = DateTime.Now.Ticks - this.lastWriteMoment;
            if (lastWrote < 50000000)
                this.readBack = true;
            else
                this.readBack = false;

            List<IEC61850ParameterDescription> IEC61850desc = new List<IEC61850ParameterDescription>();
            this.readSGParameters = new List<string>();
            this.readAllParameters = new List<IEC61850ParameterDescription>();
            Dictionary<string, int> paramPerDic = new Dictionary<string, int>();
            Dictionary<string, int> paramCountDic = new Dictionary<string, int>();
            Dictionary<string, int> paramCountDic2 = new Dictionary<string, int>();
            // A new dictionary rather than Clear; either way the previous job's map is gone.
            this.readWriteOrderDic = new Dictionary<int,int>();
            Boolean isDialup = false;
            try
            {
                isDialup = this.IsParentVLDialup(this.iedNavigatorStructureObject);
            }
            catch { }
            this.communicationWrapper.RetryCount = 3;
            this.communicationWrapper.RetryDelay = 500;
            this.communicationWrapper.Timeout = 1000;
            if (isDialup)
            {
                this.communicationWrapper.RetryCount = 3;
                this.communicationWrapper.RetryDelay = 1000;
                this.communicationWrapper.Timeout = 6000;
            }
            this.readParametersCounter = 0;
            for (int i = 0; i < description.Length; i++)
            {
                IEC61850ParameterDescription descToAdd = new IEC61850ParameterDescription();
                // Create one new here because can't cast up.
                IEC61850ParameterDescription descItem = new IEC61850ParameterDescription();

                // Name in format: "LD0.MMXU1.TotVA.mag.f"
                descItem.Name = description[i].Name;
                // false selects the read-side functional constraint.
                descItem.FunctionalConstrait = ConPackUtilities.ConPackUtilities.GetFunctionalConstraint(description[i].Name, false, iedNavigatorStructureObject);
                // Value is set to null because client accesses communicationWrapper as writer (wrong direction).
                descItem.Value = null;

                // In format "LD0.NSAPTMPGGIO1.SetVal.mag.f.SG_[1-6]" for SG mms object
                if (description[i].Name.Length > 5 && String.Compare(description[i].Name.Substring(description[i].Name.Length - 5, 4), "_SG_", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    readSGParameters.Add(description[i].Name);
                }
                else
                {
                    // Add to normal parameter list
                    IEC61850desc.Add(descItem);
                }
                this.readAllParameters.Add(descItem);

                // Uses the same duplicate numbering as StartParameterWriteJob: the plain name
                // first, then name_1, name_2 and so on.
                if (!paramCountDic.ContainsKey(description[i].Name))
                    paramCountDic.Add(description[i].Name, i);
                else
                {
                    if (paramCountDic2.ContainsKey(description[i].Name))
                    {
                        paramCountDic2[description[i].Name] += 1;
                        paramCountDic.Add(description[i].Name + "_" + paramCountDic2[description[i].Name], i);
                    }
                    else
                    {
                        paramCountDic2.Add(description[i].Name, 1);
                        paramCountDic.Add(description[i].Name + "_1", i);
                    }
                }
            }

            // Populate readPerDic (param count dictionary) 
            foreach (string paramName in paramCountDic2.Keys)
            {
                paramPerDic.Add(paramName, 0);
            }


            // Populate readWriteOrderDic.
            int readOrder = 0;
            // Builds the same position-to-index map as the write job: normal items first, then
            // setting-group names.
            foreach (IEC61850ParameterDescription desc in IEC61850desc)
            {
                if (paramPerDic.ContainsKey(desc.Name))
                {
                    if (paramPerDic[desc.Name] > 0)
                    {
                        readWriteOrderDic.Add(readOrder, paramCountDic[desc.Name + "_" + paramPerDic[desc.Name]]);
                        paramPerDic[desc.Name] += 1;
                    }
                    else
                    {
                        paramPerDic[desc.Name] = 1;
                        readWriteOrderDic.Add(readOrder, paramCountDic[desc.Name]);
                    }
                }
                else
                    readWriteOrderDic.Add(readOrder, paramCountDic[desc.Name]);
                readOrder++;
            }
            foreach (string name in this.readSGParameters)
            {
                if (paramPerDic.ContainsKey(name))
                {
                    if (paramPerDic[name] > 0)
                    {
                        readWriteOrderDic.Add(readOrder, paramCountDic[name + "_" + paramPerDic[name]]);
                        paramPerDic[name] += 1;
                    }
                    else
                    {
                        paramPerDic[name] = 1;
                        readWriteOrderDic.Add(readOrder, paramCountDic[name]);
                    }
                }
                else
                    readWriteOrderDic.Add(readOrder, paramCountDic[name]);
                readOrder++;
            }


            // Create array out of the list
            DRAVEVIO.PCM.PCMInterfaces.Communication.IEC61850ParameterDescription[] descriptions = IEC61850desc.ToArray();

            try
            {
                if (this.readSGParameters.Count == 0)
                    this.readSGParameters = null;
            }
            catch { }

            // if there are no parameters read other than Setting Group parameters...
            if (descriptions == null || descriptions.Length == 0)
            {
                // Only setting-group items: the Reader thread reports an empty Completed result,
                // and ReadSGParameters then reads each item on that thread.
                this.StartReading();
            }
            else
            {
                // Job callbacks go to the external handlers, which forward each status and finally
                // the merged result.
                this.communicationWrapper.PCMParameterJobReadyEventHandler =
                    new DRAVEVIO.PCM.Communication.PCMParameterJobReadyEvent(ExternalJobReadyEvent);
                this.communicationWrapper.PCMParameterJobStatusEventHandler =
                    new DRAVEVIO.PCM.Communication.PCMParameterJobStatusEvent(ExternalStatusEvent);

                // Start parameter job
                this.communicationWrapper.StartParameterReadJob(descriptions, jobControl);
            }
		}

        /// <summary>
        /// Runs Reader on a new thread, so the start method returns at once and the setting-group
        /// pass, with its blocking waits, runs on that thread.
        /// </summary>
        private void StartReading()
        {
            ReaderThread = new Thread(new ThreadStart(Reader));
            ReaderThread.Start();
        }

        /// <summary>
        /// The thread last started by StartReading; each call replaces it.
        /// </summary>
        public Thread ReaderThread;
        /// <summary>
        /// Feeds ExternalJobReadyEvent an empty Completed result. Any exception from the whole
        /// ready path is swallowed on this thread.
        /// </summary>
        private void Reader()
        {
            try
            {
                ExternalJobReadyEvent(ParameterJobStatus.Completed, new DRAVEVIO.PCM.PCMInterfaces.Communication.IEC61850ParameterDescription[0]);
            }
            catch { }
        }
        #endregion  //StartParameterReadJob

        #region StopParameterJob
        public void StopParameterJob()
		{
			this.communicationWrapper.StopParameterJob();
        }
        #endregion StopParameterJob

        #region SkipParameterJob
        public void SkipParameterJob()
		{
			this.communicationWrapper.SkipParameterJob();
        }
        #endregion SkipParameterJob

        #region RetryParameterJob
        public void RetryParameterJob()
		{
			this.communicationWrapper.RetryParameterJob();
			// The counter is moved back one because the retried item's status callback advances it
			// again, so that item keeps its position in readWriteOrderDic.
			this.readParametersCounter--;
		}
        #endregion //RetryParameterJob

        /// <summary>
        /// Ready handler for ReadParameter: stores the final status and results, then wakes the
        /// thread blocked on readMre.
        /// </summary>
        void SGParameterReadReadyEvent(DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobStatus status, DRAVEVIO.PCM.PCMInterfaces.Communication.PCMParameterDescription[] description)
		{
			this.readJobStatus = status;
			this.readJobDesc = description;
			this.readMre.Set();
		}

		/// <summary>
		/// Status handler for ReadParameter. Progress statuses (Requested, Executing, Completed)
		/// are only forwarded. Any other status is forwarded with the caller's index and recorded,
		/// and unless it is Skipped it stops the job and wakes ReadParameter. With no subscriber
		/// the status becomes CommunicationError and the waiting thread is woken even for Skipped.
		/// </summary>
		void SGParameterReadStatusEvent(DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobStatus status, DRAVEVIO.PCM.PCMInterfaces.Communication.PCMParameterDescription[] description, int count, int totalCount)
		{
            // fire the event that was delegated earlier to us, but only in certain special cases
            if (status != ParameterJobStatus.Requested && status != ParameterJobStatus.Executing && status != ParameterJobStatus.Completed)
            {
                if (this.ParameterJobStatusEvent != null)
                {
                    // Falls back to the last index of the reported array when the counter has no
                    // entry in the map.
                    if (this.readWriteOrderDic.ContainsKey(this.readParametersCounter))
                        this.ParameterJobStatusEvent(status, description, this.readWriteOrderDic[this.readParametersCounter], readAllParameters.Count);
                    else
                        this.ParameterJobStatusEvent(status, description, description.Length-1, readAllParameters.Count);
                }

				// Recorded after the event is raised, so ReadParameter sees the failure status
				// when it wakes.
				this.readJobStatus = status;
				this.readJobDesc = description;

                // if the external party didn't ask for any events, we need to decide here on our own whether
                // to continue the job
                if (this.ParameterJobStatusEvent == null)
                {
                    this.readJobStatus = ParameterJobStatus.CommunicationError;
                    this.communicationWrapper.StopParameterJob();
                    this.readMre.Set();
                }

                // stop the job unless it is only skipping
                if (status != ParameterJobStatus.Skipped)
                {
                    // A Skipped item leaves the job running; the waiting thread is then woken by
                    // the ready handler instead.
                    this.communicationWrapper.StopParameterJob();
                    this.readMre.Set();
                }
			}
            else
            {
                // Just fire the event to the external party. This is needed when TIF tool wants to light the
                // gray progress bar.
                if (this.ParameterJobStatusEvent != null)
                    this.ParameterJobStatusEvent(status, description, this.readParametersCounter, this.readAllParameters.Count);
            }
        }

        void InternalParameterReadStatusEvent(DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobStatus status, DRAVEVIO.PCM.PCMInterfaces.Communication.PCMParameterDescription[] description, int count, int totalCount)
		{
            // fire the event that was delegated earlier to us, but only in certain special cases
            if (status != ParameterJobStatus.Requested && status != ParameterJobStatus.Executing && status != ParameterJobStatus.Completed)
            {                
				this.readJobStatus = status;
				this.readJobDesc = description;

                // if the external party didn't ask for any events, we need to decide here on our own whether
                // to continue the job
                if (this.ParameterJobStatusEvent == null)
                {
                    this.readJobStatus = ParameterJobStatus.CommunicationError;
                    this.communicationWrapper.StopParameterJob();
                    this.readMre.Set();
                }

                // stop the job unless it is only skipping
                if (status != ParameterJobStatus.Skipped)
                {
                    this.communicationWrapper.StopParameterJob();
                    this.readMre.Set();
                }
			}
		}

		/// <summary>
		/// Ready handler for a WriteParameter call made with the SG pair: stores status and results
		/// and wakes the thread on writeMre.
		/// </summary>
		void SGParameterWriteReadyEvent(DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobStatus status, DRAVEVIO.PCM.PCMInterfaces.Communication.PCMParameterDescription[] description)
		{
			this.writeJobStatus = status;
			this.writeJobDesc = description;
			this.writeMre.Set();
        }

        /// <summary>
        /// Ready handler for internal writes. It has the same effect and is paired with a status
        /// handler that forwards nothing.
        /// </summary>
        void InternalParameterWriteReadyEvent(DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobStatus status, DRAVEVIO.PCM.PCMInterfaces.Communication.PCMParameterDescription[] description)
        {
            this.writeJobStatus = status;
            this.writeJobDesc = description;
            this.writeMre.Set();
        }

		/// <summary>
		/// Status handler for setting-group writes. Non-progress statuses are forwarded with the
		/// caller's index and recorded. Unless the status is Skipped, the job is stopped and
		/// WriteParameter is woken. With no subscriber the status is turned into
		/// CommunicationError, but the thread is still woken only for statuses other than Skipped.
		/// </summary>
		void SGParameterWriteStatusEvent(DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobStatus status, DRAVEVIO.PCM.PCMInterfaces.Communication.PCMParameterDescription[] description, int count, int totalCount)
		{
            // fire the event that was delegated earlier to us, but only in certain special cases
            if (status != ParameterJobStatus.Requested && status != ParameterJobStatus.Executing && status != ParameterJobStatus.Completed)
            {
                if (this.ParameterJobStatusEvent != null)
                {
                    if (this.readWriteOrderDic.ContainsKey(this.readParametersCounter))
                        this.ParameterJobStatusEvent(status, description, this.readWriteOrderDic[this.readParametersCounter], readAllParameters.Count);
                    else
                        this.ParameterJobStatusEvent(status, description, description.Length - 1, readAllParameters.Count);
                }

                this.writeJobStatus = status;
				this.writeJobDesc = description;

                // if the external party didn't ask for any events, we need to decide here on our own whether
                // to continue the job
                if (this.ParameterJobStatusEvent == null)
                {
                    this.writeJobStatus = ParameterJobStatus.CommunicationError;
                }

                // stop the job unless it is only skipping
                if (status != ParameterJobStatus.Skipped)
                {
                    this.communicationWrapper.StopParameterJob();
                    this.writeMre.Set();
                }
			}
            else
            {
                // Just fire the event to the external party. This is needed when TIF tool wants to light the
                // gray progress bar.
                if (this.ParameterJobStatusEvent != null)
                    this.ParameterJobStatusEvent(status, description, this.readParametersCounter, this.readAllParameters.Count);
            }
        }

        /// <summary>
        /// Status handler for internal writes such as the unit mode and the commit command. Nothing
        /// is forwarded, so subscribers never see these items. With no subscriber the status
        /// becomes CommunicationError and the waiting thread is woken at once. Otherwise a
        /// non-Skipped failure stops the job and wakes the thread.
        /// </summary>
        void InternalParameterWriteStatusEvent(DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobStatus status, DRAVEVIO.PCM.PCMInterfaces.Communication.PCMParameterDescription[] description, int count, int totalCount)
        {
            // fire the event that was delegated earlier to us, but only in certain special cases
            if (status != ParameterJobStatus.Requested && status != ParameterJobStatus.Executing && status != ParameterJobStatus.Completed)
            {
                this.writeJobStatus = status;
                this.writeJobDesc = description;

                // if the external party didn't ask for any events, we need to decide here on our own whether
                // to continue the job
                if (this.ParameterJobStatusEvent == null)
                {
                    this.writeJobStatus = ParameterJobStatus.CommunicationError;
                    this.writeMre.Set();
                }

                // stop the job unless it is only skipping
                if (status != ParameterJobStatus.Skipped)
                {
                    this.communicationWrapper.StopParameterJob();
                    this.writeMre.Set();
                }
            }
        }

		/// <summary>
		/// Ready handler shared by the setting-group control helpers: stores the result in
		/// jobStatus and jobDesc and wakes the thread on mre.
		/// </summary>
		void SGSettingReadyEvent(DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobStatus status, DRAVEVIO.PCM.PCMInterfaces.Communication.PCMParameterDescription[] description)
		{
			this.jobStatus = status;
			this.jobDesc = description;
			this.mre.Set();
		}

		/// <summary>
		/// Wakes the control helper early on any non-progress status. The stored status is then
		/// something other than Completed, which every helper treats as failure.
		/// </summary>
		void SGSettingEditGroupStatusEvent(DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobStatus status, DRAVEVIO.PCM.PCMInterfaces.Communication.PCMParameterDescription[] description, int count, int totalCount)
		{
            // fire the event that was delegated earlier to us, but only in certain special cases
            if (status != ParameterJobStatus.Requested && status != ParameterJobStatus.Executing && status != ParameterJobStatus.Completed)
            {
				this.jobStatus = status;
				this.jobDesc = description;
				this.mre.Set();
			}
		}
        #endregion //IPCMParameterDispatcher Members

        #region ExternalJobReadyEvent
        /// <summary>
        /// Finishes a read or write job. It detaches itself from the wrapper, merges in the
        /// setting-group items, converts values to the caller's forms and stores a read active
        /// group. It then commits (a write with at least one Completed item) or releases the edit
        /// rights, and finally raises ParameterJobReadyEvent with the original status. A failing
        /// status or a failing setting-group pass instead rejects the changes silently and reports
        /// Failed with the requested items.
        /// </summary>
        private void ExternalJobReadyEvent(DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobStatus status,
            DRAVEVIO.PCM.PCMInterfaces.Communication.PCMParameterDescription[] readydescriptions)
        {
            bool commitNeeded = false;
            DRAVEVIO.PCM.PCMInterfaces.Communication.PCMParameterDescription[] description = readydescriptions;
            // Removes this handler from the wrapper; a job method has to assign it again before it
            // is called for the next job.
            this.communicationWrapper.PCMParameterJobReadyEventHandler -=
                new DRAVEVIO.PCM.Communication.PCMParameterJobReadyEvent(ExternalJobReadyEvent);
            this.communicationWrapper.PCMParameterJobStatusEventHandler -=
                new DRAVEVIO.PCM.Communication.PCMParameterJobStatusEvent(ExternalStatusEvent);

            // Get version properties
            OrderCodeVersionInfo orderCodeVersionInfo =
                 DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo(iedNavigatorStructureObject);
            CultureInfo en_GB = new CultureInfo("en-GB");

            // Get IED DST information
            DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.GetDstSettings(
                this.iedNavigatorStructureObject, ref _dstParameters);

            try
            {
                // Failure statuses are turned into exceptions, so they share the catch block's
                // failure path with a failing setting-group pass.
                switch (status)
                {
                    case ParameterJobStatus.Aborted:
                        throw new Exception(resourceManager.GetString("AbortedByUser"));
                    case ParameterJobStatus.CommunicationError:
                        throw new Exception(resourceManager.GetString("CommunicationError"));
                    case ParameterJobStatus.LoadFailed:
                        throw new Exception(resourceManager.GetString("CommunicationError"));
                    default:
                        // Runs only when setting-group items were requested. ReadSGParameters
                        // returns every requested item in request order, with the wrapper's
                        // results slotted in.
                        if (this.readSGParameters != null)
                        {
                            description = this.ReadSGParameters(readydescriptions).ToArray();
                        }
                        break;
                }
            }
            catch (Exception exc)
            {
                new PCMToolMessage("Getting of SG parameters failed in External eventhandler. " + exc.Message, Category.Trace);
                // The user message depends on which flow was active; with neither flag set, only
                // the trace above is written.
                if (sendFlag)
                {
                    new PCMToolMessage(resourceManager.GetString("writeIEDFailed") + exc.Message, Category.Error);
                }
                else if (readFlag)
                {
                    new PCMToolMessage(resourceManager.GetString("readIEDFailed") + exc.Message, Category.Error);
                }
                // Falls back to the requested items, which carry the values that were sent, or
                // null for reads, because the merged result is not available.
                description = readAllParameters.ToArray();
                PCMParameterDescription[] descsToReturnF = new PCMParameterDescription[description.Length];
                // Two-choice items are reported as 1 or 0 instead of True or False, the same rule
                // as on the success path below.
                if (this.possibleBooleanParameterList != null && this.possibleBooleanParameterList.Count > 0)
                {
                    for (int i = 0; i < description.Length; i++)
                    {
                        descsToReturnF[i] = description[i];
                        try
                        {
                            if (this.possibleBooleanParameterList.Contains(description[i].Name))
                            {
                                if (description[i].Value != null)
                                {
                                    if (String.Compare(description[i].Value.ToString(), "True", StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {
                                        descsToReturnF[i].Value = "1";
                                    }
                                    else if (String.Compare(description[i].Value.ToString(), "False", StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {
                                        descsToReturnF[i].Value = "0";
                                    }
                                }
                            }
                        }
                        catch
                        { }
                    }
                    // Cleared so that the next job starts without boolean names.
                    this.possibleBooleanParameterList.Clear();
                }
                else
                    descsToReturnF = description;

                try
                {
                    // SilentMode is forced on so the rejecting commit asks no questions, then
                    // restored to the caller's setting.
                    bool toggledSilent = this.SilentMode;
                    this.SilentMode = true;
                    // true rejects the pending edits and reverts the device to its active
                    // settings. A false result still shows the commitFailed box, regardless of
                    // SilentMode.
                    if (!this.CommitSettingGroup(true))
                    {
                        MessageBox.Show(resourceManager.GetString("commitFailed"), caption, MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                    }
                    this.SilentMode = toggledSilent;
                }
                catch { }
                try
                {
                    // Reported as Failed, whatever the original status was.
                    if (this.ParameterJobReadyEvent != null)
                        this.ParameterJobReadyEvent(DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobStatus.Failed, descsToReturnF);
                }
                catch { }
                // The finally block below still runs after this return.
                return;
            }
            finally
            {
                // A commit is needed when at least one returned item reached Completed; the loop
                // stops at the first such item.
                if (sendFlag)
                {
                    for (int i = 0; i < description.Length; i++)
                        if (description[i].Status == ParameterJobStatus.Completed)
                        {
                            commitNeeded = true;
                            break;
                        }
                }
            }

            // Boolean and IP address conversions.
            PCMParameterDescription[] descsToReturn = new PCMParameterDescription[description.Length];
            // The conversions run only when a parameter-list overload registered boolean or IP
            // names; otherwise the results pass through unchanged.
            if ((this.possibleBooleanParameterList != null && this.possibleBooleanParameterList.Count > 0) ||
                (this.ipParameterList != null && this.ipParameterList.Count > 0))
            {
                for (int i = 0; i < description.Length; i++)
                {
                    descsToReturn[i] = description[i];
                    try
                    {
                        // Boolean settings to 0/1 values
                        if (this.possibleBooleanParameterList != null &&
                            this.possibleBooleanParameterList.Contains(description[i].Name))
                        {
                            if (description[i].Value != null)
                            {
                                // The comparison ignores case, so True, TRUE and true all become
                                // 1; any other text is kept as it is.
                                if (String.Compare(description[i].Value.ToString(), "True", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    descsToReturn[i].Value = "1";
                                }
                                else if (String.Compare(description[i].Value.ToString(), "False", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    descsToReturn[i].Value = "0";
                                }
                            }
                        }

                        // IP to remove leading zeros from octet triplets
                        if (this.ipParameterList != null && this.ipParameterList.Contains(description[i].Name))
                        {
                            // A null value throws here, the empty catch swallows the exception,
                            // and the item is left as returned.
                            descsToReturn[i].Value = ConPackUtilities.ConPackUtilities.CleanIPAddressLeadingZeros(
                                description[i].Value.ToString());
                        }
                    }
                    catch
                    { }
                }
                // The boolean list is cleared for the next job; ipParameterList keeps its names
                // across jobs.
                this.possibleBooleanParameterList.Clear();
            }
            else
                descsToReturn = description;

            // The request state is dropped now that the results are built; the next job method
            // creates new lists.
            this.readAllParameters = null;
            this.readSGParameters = null;
            description = null;

            try
            {
                bool sgChanged = false;
                foreach (PCMParameterDescription desc in descsToReturn)
                {
                    // Matches the active-group attribute by name, ignoring case, and only when the
                    // item carries a value and did not fail.
                    if (String.Compare(desc.Name, this.GetActiveSGSelectionAttributeName(), StringComparison.InvariantCultureIgnoreCase) == 0 &&
                        desc.Status != ParameterJobStatus.Failed && desc.Value != null)
                    {
                        bool sgChangedLocal = false;
                        // Compared before the property below is overwritten, so the stored group
                        // still holds the previous value.
                        sgChangedLocal = this.IsSettingGroupChanged(desc.Name, desc.Value.ToString());

                        // A new session is opened before writing to the node's properties. Any
                        // exception here, including a cancelled session, skips the rest of the
                        // loop and is logged as activeSGReadFailed.
                        this.BeginSession(this.iedNavigatorStructureObject);
                        // The table and the property are created on first use, so later reads by
                        // GetActiveSettingGroup find them.
                        string propertyTableName = "PD_IEDValue";
                        // Check and create property table
                        if (!this.iedNavigatorStructureObject.Dso.HasPropertyTable(propertyTableName))
                            this.iedNavigatorStructureObject.Dso.CreatePropertyTable(propertyTableName);
                        // Check and create property
                        if (!this.iedNavigatorStructureObject.Dso.HasProperty("IEDSelectedSG", propertyTableName))
                            this.iedNavigatorStructureObject.Dso.CreatePropertySpec(new DRAVEVIO.PCM.Data.PropertySpec("IEDSelectedSG", typeof(string)), propertyTableName);

                        // Write to property
                        this.iedNavigatorStructureObject.Dso.SetPropertyValue("IEDSelectedSG", propertyTableName, desc.Value.ToString());

                        if (sgChangedLocal)
                            sgChanged = true;
                    }
                    // Timestamp attributes ending in .t are converted to IED time using the DST
                    // settings fetched above and the given day.month.year format.
                    if (desc.Name.EndsWith(".t") && desc.Status != ParameterJobStatus.Failed && desc.Value != null)
                    {
                        desc.Value = ConPackUtilities.ConPackUtilities.ConvertToIEDTime(
                           this.iedNavigatorStructureObject, _dstParameters, desc.Value.ToString(),
                            ("d.M.yyyy HH:mm:ss.fff"));
                    }
                }
                // SettingGroupChanged fires once, even if several items changed the group.
                if (sgChanged)
                {
                    this.OnSettingGroupChanged(EventArgs.Empty);
                }
            }
            catch (Exception exc)
            {
                new PCMToolMessage(resourceManager.GetString("activeSGReadFailed") + " " + exc.Message, Category.Error);
            }


            // SEND Flow: if commit to needed....
            if (this.sendFlag == true && commitNeeded == true)
            {
                // Write flow with at least one completed item: commit with value 1 and record the
                // moment, which the next read uses to set readBack.
                try
                {
                    if (!this.CommitSettingGroup(false))
                    {
                        MessageBox.Show(resourceManager.GetString("commitFailed"), caption, MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                    }
                    this.lastWriteMoment = DateTime.Now.Ticks;
                }
                catch { }
            }
            // Read flow: if reserve must be released
            else
            {
                // Read flow, or a write where nothing completed: reject with value 0, which also
                // releases the edit rights. A failure is only traced.
                try
                {
                    if (!this.CommitSettingGroup(true))
                    {
                        new PCMToolMessage(resourceManager.GetString("releaseFailed") + ". Might be read back?", Category.Trace);
                    }
                }
                catch { }
            }

            // Subscribers receive the original status together with the converted, merged results.
            if (this.ParameterJobReadyEvent != null)
                this.ParameterJobReadyEvent(status, descsToReturn);
        }
        #endregion //ExternalJobReadyEvent

        #region ExternalStatusEvent
        /// <summary>
        /// Forwards each wrapper status callback to subscribers and advances readParametersCounter,
        /// whether or not anyone subscribed. Error-like statuses report the caller's index from
        /// readWriteOrderDic; progress statuses report the raw counter.
        /// </summary>
        private void ExternalStatusEvent(DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobStatus status,
            DRAVEVIO.PCM.PCMInterfaces.Communication.PCMParameterDescription[] description, int count, int totalCount)
        {
            // The second if is the body of this one; the increment at the end runs for every
            // callback.
            if (this.ParameterJobStatusEvent != null)
            if (status != ParameterJobStatus.Requested && status != ParameterJobStatus.Executing && status != ParameterJobStatus.Completed)
            {
                if (this.readWriteOrderDic.ContainsKey(this.readParametersCounter))
                    this.ParameterJobStatusEvent(status, description, this.readWriteOrderDic[this.readParametersCounter], this.readAllParameters.Count);
                else
                    this.ParameterJobStatusEvent(status, description, description.Length-1, this.readAllParameters.Count);
            }
            else
            {
                // Just fire the event to the external party. This is needed when TIF tool wants to light the
                // gray progress bar.
                this.ParameterJobStatusEvent(status, description, this.readParametersCounter, this.readAllParameters.Count);
            }
            this.readParametersCounter++;

        }
        #endregion //ExternalStatusEvent

        #region Read of SG parameters

        /// <summary>
        /// Merges the wrapper results with the setting-group items, walking readAllParameters in
        /// request order. Names the wrapper returned are taken from descs in sequence.
        /// Setting-group names are handled one at a time: the edit group is switched when the
        /// number changes, and the item is read when its stored value is null and written
        /// otherwise. Any failure throws, and ExternalJobReadyEvent turns that into a Failed
        /// report.
        /// </summary>
        private List<IEC61850ParameterDescription> ReadSGParameters(
            DRAVEVIO.PCM.PCMInterfaces.Communication.PCMParameterDescription[] descs)
        {
            List<IEC61850ParameterDescription> descsToReturn = new List<IEC61850ParameterDescription>();
            List<string> nameList = new List<string>();
            int actualDescCounter = 0;
            // currentSettingGroup
            int currentSettingGroup = -1;
            int settingGroup = -1;

            try
            {
                // GetEditSettingGroup returns -1 on a failed job rather than throwing. In that
                // case the first setting-group item always causes a switch.
                currentSettingGroup = this.GetEditSettingGroup();
            }
            catch
            {
                currentSettingGroup = -1;
                throw new PCMToolException("Getting of Edit SG failed. Most propably editing is reserved!", Category.Error);
            }

            foreach (PCMParameterDescription desc in descs)
            {
                nameList.Add(desc.Name);
            }

            // Compare names from read list to descs list from received from IED to determinate
            // the SG parameters.
            foreach (IEC61850ParameterDescription item in this.readAllParameters)
            {
                // descs is consumed by position, so the wrapper's results must follow the order in
                // which the normal items were requested.
                if (nameList.Contains(item.Name))
                {
                    // Starting read was "Hot", e.g. no SG parameters in read list
                    descsToReturn.Add((IEC61850ParameterDescription)descs[actualDescCounter]);
                    actualDescCounter++;

                }
                else if (readSGParameters.Contains(item.Name))
                {
                    // Starting read was "Cold", e.g. SG parameters in read list.
                    // Read SG parameters, which is actually done by writing SGS
                    IEC61850ParameterDescription descToAdd = new IEC61850ParameterDescription();
                    // The group number is the last character only, so _SG_3 gives 3.
                    // Convert.ToInt32 throws for a non-digit.
                    settingGroup = Convert.ToInt32(item.Name.Substring(item.Name.Length - 1));
                    // Example: items for groups 2, 2 and 1, starting with edit group 1, switch to
                    // 2 once, stay there for the second item, then switch back to 1.
                    if (settingGroup != currentSettingGroup)
                    {
                        // Set new SG
                        if (!this.SetEditSettingGroup(settingGroup))
                        {
                            throw new PCMToolException(resourceManager.GetString("sgSettingFailed"), Category.Error);
                        }
                        else
                        {
                            currentSettingGroup = settingGroup;
                        }
                    }

                    // Read from IED
                    descToAdd.Name = item.Name.Substring(0, item.Name.Length - 5);
                    // The device is addressed without the five-character _SG_n suffix; the full
                    // name is restored before the item is returned.
                    try
                    {
                        // Read jobs cleared every value and write jobs kept them; this null test
                        // alone decides between reading and writing.
                        if (item.Value == null)
                        {
                            // Read parameter from IED
                            descToAdd.FunctionalConstrait = ConPackUtilities.ConPackUtilities.GetFunctionalConstraint(item.Name, false, iedNavigatorStructureObject);
                            descToAdd.Value = this.ReadParameter(descToAdd);
                            // The status comes from the read handlers' shared field, which was set
                            // before ReadParameter returned.
                            descToAdd.Status = this.readJobStatus;
                        }
                        else
                        {
                            // Write parameter to IED 
                            descToAdd.FunctionalConstrait = ConPackUtilities.ConPackUtilities.GetFunctionalConstraint(item.Name, true, iedNavigatorStructureObject);
                            descToAdd.Value = item.Value;
                            // Written through the SG handlers, so subscribers get status events
                            // for this item.
                            this.WriteParameter(descToAdd, false);
                            descToAdd.Status = this.writeJobStatus;

                        }
                        // Advances the same counter that the status handlers map, keeping later
                        // events aligned with the caller's indexes.
                        this.readParametersCounter++;
                    }
                    catch (Exception exc)
                    {
                        new PCMToolMessage("Reading/Writing of SG parameter " + descToAdd.Name + " failed. " + exc.Message, Category.Trace);
                        throw;
                    }
                    descToAdd.Name = item.Name;
                    descsToReturn.Add(descToAdd);
                }
                else
                {
                    // A requested name that was neither returned nor is a setting-group item
                    // aborts the merge.
                    throw new PCMToolException("Reading of SG parameters caused an error. Couldn't find wanted parameter from read array.", Category.Error);
                }
            }
            return descsToReturn;
        }

        #region SetEditSettingGroup

        /// <summary>
        /// Writes the group number to the edit-group attribute and blocks until the control job
        /// ends. A Completed status returns true and sets readFlag, because edit rights are now
        /// held; any other status returns false.
        /// </summary>
        private bool SetEditSettingGroup(int numberOfSG)
        {
            DRAVEVIO.PCM.PCMInterfaces.Communication.IEC61850ParameterDescription[] descriptions =
                new DRAVEVIO.PCM.PCMInterfaces.Communication.IEC61850ParameterDescription[1];

            bool success = false;
            Boolean isDialup = false;
            try
            {
                isDialup = this.IsParentVLDialup(this.iedNavigatorStructureObject);
            }
            catch { }
            descriptions[0] = new DRAVEVIO.PCM.PCMInterfaces.Communication.IEC61850ParameterDescription();
            descriptions[0].Name = GetSGSelectionAttributeName();
            descriptions[0].Value = numberOfSG;
            descriptions[0].FunctionalConstrait = ConPackUtilities.ConPackUtilities.GetFunctionalConstraint(GetSGSelectionAttributeName(), iedNavigatorStructureObject);

            // The control helpers share mre and the SGSetting handlers, so only one of them can
            // run at a time.
            this.communicationWrapper.PCMParameterJobReadyEventHandler =
                new DRAVEVIO.PCM.Communication.PCMParameterJobReadyEvent(this.SGSettingReadyEvent);
            this.communicationWrapper.PCMParameterJobStatusEventHandler =
                new DRAVEVIO.PCM.Communication.PCMParameterJobStatusEvent(this.SGSettingEditGroupStatusEvent);
            // Reset before starting, so a signal left over from an earlier job cannot release the
            // wait early.
            this.mre.Reset();
            this.communicationWrapper.RetryCount = 3;
            this.communicationWrapper.RetryDelay = 500;
            this.communicationWrapper.Timeout = 1000;
            if (isDialup)
            {
                this.communicationWrapper.RetryCount = 3;
                this.communicationWrapper.RetryDelay = 1000;
                this.communicationWrapper.Timeout = 6000;
            }
            this.communicationWrapper.StartParameterWriteJob(descriptions, DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobControl.ReportProgress);

            // WaitOne without a timeout blocks until one of the two handlers signals.
            success = this.mre.WaitOne();

            if (success)
            {
                if (this.jobStatus == DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobStatus.Completed)
                {
                    // SG reserved
                    string deviceName = this.iedNavigatorStructureObject.Caption;
                    string text = resourceManager.GetString("settingGroupChanged") + "\n" +
                        resourceManager.GetString("recommendReRead") + " [" + deviceName + "].";
                    new PCMToolMessage(resourceManager.GetString("settingGroupChanged") + ": " +
                        numberOfSG, Category.Trace);
                    readFlag = true;
                    
                }
                else
                {
                    string caption = resourceManager.GetString("SGSelectFailed");
                    return false;
                }
            }
            else
            {
                // Timeout in job
                string caption = resourceManager.GetString("SGSelectFailed");
                return false;
            }
            return true;

        }
        #endregion

        #region WriteActiveSettingGroup

        /// <summary>
        /// Writes the group number to the active-group attribute. It follows the same wait and
        /// result rules as SetEditSettingGroup but does not touch readFlag.
        /// </summary>
        private bool WriteActiveSettingGroup(int numberOfSG)
        {
            DRAVEVIO.PCM.PCMInterfaces.Communication.IEC61850ParameterDescription[] descriptions =
                new DRAVEVIO.PCM.PCMInterfaces.Communication.IEC61850ParameterDescription[1];

            bool success = false;
            Boolean isDialup = false;
            try
            {
                isDialup = this.IsParentVLDialup(this.iedNavigatorStructureObject);
            }
            catch { }
            descriptions[0] = new DRAVEVIO.PCM.PCMInterfaces.Communication.IEC61850ParameterDescription();
            descriptions[0].Name = GetActiveSGSelectionAttributeName();
            descriptions[0].Value = numberOfSG;
            descriptions[0].FunctionalConstrait = ConPackUtilities.ConPackUtilities.GetFunctionalConstraint(GetActiveSGSelectionAttributeName(), iedNavigatorStructureObject);

            this.communicationWrapper.PCMParameterJobReadyEventHandler =
                new DRAVEVIO.PCM.Communication.PCMParameterJobReadyEvent(this.SGSettingReadyEvent);
            this.communicationWrapper.PCMParameterJobStatusEventHandler =
                new DRAVEVIO.PCM.Communication.PCMParameterJobStatusEvent(this.SGSettingEditGroupStatusEvent);
            this.mre.Reset();
            this.communicationWrapper.RetryCount = 3;
            this.communicationWrapper.RetryDelay = 500;
            this.communicationWrapper.Timeout = 1000;
            if (isDialup)
            {
                this.communicationWrapper.RetryCount = 3;
                this.communicationWrapper.RetryDelay = 1000;
                this.communicationWrapper.Timeout = 6000;
            }
            this.communicationWrapper.StartParameterWriteJob(descriptions, DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobControl.ReportProgress);

            success = this.mre.WaitOne();

            if (success)
            {
                if (this.jobStatus == DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobStatus.Completed)
                {
                    string deviceName = this.iedNavigatorStructureObject.Caption;
                    string text = resourceManager.GetString("settingGroupChanged") + "\n" +
                        resourceManager.GetString("recommendReRead") + " [" + deviceName + "].";
                    new PCMToolMessage(resourceManager.GetString("settingGroupChanged") + ": " +
                        numberOfSG, Category.Trace);

                }
                else
                {
                    string caption = resourceManager.GetString("SGSelectFailed");
                    return false;
                }
            }
            else
            {
                // Timeout in job
                string caption = resourceManager.GetString("SGSelectFailed");
                return false;
            }
            return true;

        }
        #endregion

        #region CommitSettingGroup

        // If user wants to cancel all changes
        private bool CommitSettingGroup(bool rejectChanges)
        {
            // First polls the commit attribute until the device reports no commit in progress,
            // then writes it: 0 rejects the pending edits, 1 stores them. While a commit is
            // ongoing the attribute is re-read every 2 seconds, up to 15 times, before the user is
            // asked Abort, Retry or Ignore; an unreadable value leads to the question at once. In
            // SilentMode both cases go ahead as if no commit were ongoing. Every outcome of the
            // final write clears sendFlag, readFlag and paramWritten.
            DRAVEVIO.PCM.PCMInterfaces.Communication.IEC61850ParameterDescription[] descriptions =
                new DRAVEVIO.PCM.PCMInterfaces.Communication.IEC61850ParameterDescription[1];

            bool success = false;
            // Starts true so the loop reads the attribute at least once.
            bool? isOngoing = true;
            // Counts the 2-second waits in the current round; reset whenever the user is asked.
            int debugHelper = 0;
            Boolean isDialup = false;
            try
            {
                isDialup = this.IsParentVLDialup(this.iedNavigatorStructureObject);
            }
            catch { }
            // Check if commit is already ongoing
            while (isOngoing == true || isOngoing == null)
            {
                descriptions[0] = new DRAVEVIO.PCM.PCMInterfaces.Communication.IEC61850ParameterDescription();
                descriptions[0].Name = GetCommitSGAttributeName();
                descriptions[0].FunctionalConstrait = ConPackUtilities.ConPackUtilities.GetFunctionalConstraint(GetCommitSGAttributeName(), false, iedNavigatorStructureObject);

                this.communicationWrapper.PCMParameterJobReadyEventHandler =
                    new DRAVEVIO.PCM.Communication.PCMParameterJobReadyEvent(this.SGSettingReadyEvent);
                this.communicationWrapper.PCMParameterJobStatusEventHandler =
                    new DRAVEVIO.PCM.Communication.PCMParameterJobStatusEvent(this.SGSettingEditGroupStatusEvent);
                this.mre.Reset();
                this.communicationWrapper.RetryCount = 3;
                this.communicationWrapper.RetryDelay = 500;
                this.communicationWrapper.Timeout = 1000;
                if (isDialup)
                {
                    this.communicationWrapper.RetryCount = 3;
                    this.communicationWrapper.RetryDelay = 1000;
                    this.communicationWrapper.Timeout = 6000;
                }
                // A read job: the attribute's current value tells whether a commit is already in
                // progress.
                this.communicationWrapper.StartParameterReadJob(descriptions, DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobControl.ReportProgress);

                success = this.mre.WaitOne();

                try
                {
                    if (success)
                    {
                        if (this.jobStatus == DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobStatus.Completed)
                        {
                            string deviceName = this.iedNavigatorStructureObject.Caption;
                            string text = resourceManager.GetString("settingGroupChanged") + "\n" +
                                resourceManager.GetString("recommendReRead") + " [" + deviceName + "].";
                            bool commitOngoing = true;
                            // Boolean.TryParse accepts True or False in any case, so false means
                            // not ongoing. Empty or any other text makes the state unknown (null).
                            if (String.IsNullOrEmpty(this.jobDesc[0].Value.ToString()) ||
                                !Boolean.TryParse(this.jobDesc[0].Value.ToString(), out commitOngoing))
                            {
                                new PCMToolMessage("Could not read valid value for commit parameter.", Category.Trace);
                                isOngoing = null;
                            }
                            else
                            {
                                if (commitOngoing == false)
                                {
                                    new PCMToolMessage("Commit was not ongoing.", Category.Trace);
                                    isOngoing = false;
                                }
                                else if (commitOngoing == true)
                                {
                                    new PCMToolMessage("Commit was ongoing.", Category.Trace);
                                    isOngoing = true;
                                }
                                else
                                {
                                    new PCMToolMessage("Could not read valid value for commit parameter.", Category.Trace);
                                    isOngoing = null;
                                }
                            }
                        }
                        else
                        {
                            new PCMToolMessage("Could not read valid value for commit parameter.", Category.Trace);
                            isOngoing = null;
                        }
                    }
                    else
                    {
                        new PCMToolMessage("Could not read valid value for commit parameter.", Category.Trace);
                        isOngoing = null;
                    }
                }
                finally
                {
                    // The handlers are detached after every poll, whatever the result was.
                    this.communicationWrapper.PCMParameterJobReadyEventHandler -=
                        new DRAVEVIO.PCM.Communication.PCMParameterJobReadyEvent(this.SGSettingReadyEvent);
                    this.communicationWrapper.PCMParameterJobStatusEventHandler -=
                        new DRAVEVIO.PCM.Communication.PCMParameterJobStatusEvent(this.SGSettingEditGroupStatusEvent);
                }

                // Example: for a device that stays busy, the attribute is read 16 times over 30
                // seconds; after the 15th wait the user is asked, and Retry starts another round
                // of 15.
                if (isOngoing == true && debugHelper < 15)
                {
                    debugHelper++;
                    System.Threading.Thread.Sleep(2000);
                }
                else
                {
                    debugHelper = 0;
                    // Ask user
                    if (isOngoing == true)
                    {
                        if (!SilentMode)
                        {
                            DialogResult result;

                            result = MessageBox.Show(resourceManager.GetString("commitWasOngoing"),
                                resourceManager.GetString("storeToMem"),
                                MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Warning);

                            // Abort returns false before the write and leaves the flags untouched.
                            // Retry leaves isOngoing true and loops.
                            if (result == DialogResult.Abort)
                                return false;
                            if (result == DialogResult.Ignore)
                            {
                                // nothing to do
                                isOngoing = false;
                                break;
                            }
                        }
                        else
                        {
                            // In silent mode the warning is logged and the commit goes ahead.
                            new PCMToolMessage(resourceManager.GetString("commitWasOngoing") + " " +
                                resourceManager.GetString("committed"), Category.Warning);
                            isOngoing = false;
                        }
                    }
                    else if (isOngoing == null)
                    {
                        // Couldn't read commit value from IED
                        if (!SilentMode)
                        {
                            DialogResult result;

                            // Unknown state: the user is asked at once, without the 2-second
                            // retries.
                            result = MessageBox.Show(resourceManager.GetString("couldNotVerifyCommitState"),
                                resourceManager.GetString("storeToMem"),
                                MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Warning);

                            if (result == DialogResult.Abort)
                                return false;
                            if (result == DialogResult.Ignore)
                            {
                                isOngoing = false;
                                // nothing to do
                                break;
                            }
                        }
                        else
                        {
                            new PCMToolMessage(resourceManager.GetString("couldNotVerifyCommitState") + " " +
                                resourceManager.GetString("storeToMem"), Category.Warning);
                            isOngoing = false;
                        }
                    }
                }
            }

            // The final write of the commit attribute, made once no commit is known to be in
            // progress.
            descriptions[0] = new DRAVEVIO.PCM.PCMInterfaces.Communication.IEC61850ParameterDescription();
            descriptions[0].Name = GetCommitSGAttributeName();
            // true = cancel changes (revert to active settings)
            if (rejectChanges)
                descriptions[0].Value = 0;
            else
                descriptions[0].Value = 1;
            descriptions[0].FunctionalConstrait = ConPackUtilities.ConPackUtilities.GetFunctionalConstraint(GetCommitSGAttributeName(), iedNavigatorStructureObject);

            this.communicationWrapper.PCMParameterJobReadyEventHandler =
                new DRAVEVIO.PCM.Communication.PCMParameterJobReadyEvent(this.SGSettingReadyEvent);
            this.communicationWrapper.PCMParameterJobStatusEventHandler =
                new DRAVEVIO.PCM.Communication.PCMParameterJobStatusEvent(this.SGSettingEditGroupStatusEvent);
            this.mre.Reset();
            this.communicationWrapper.RetryCount = 3;
            this.communicationWrapper.RetryDelay = 500;
            // The commit write allows 5000 ms per request instead of the usual 1000.
            this.communicationWrapper.Timeout = 5000;
            if (isDialup)
            {
                this.communicationWrapper.RetryCount = 3;
                this.communicationWrapper.RetryDelay = 1000;
                this.communicationWrapper.Timeout = 6000;
            }
            this.communicationWrapper.StartParameterWriteJob(descriptions, DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobControl.ReportProgress);

            success = this.mre.WaitOne();

            try
            {
                if (success)
                {
                    if (this.jobStatus == DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobStatus.Completed)
                    {
                        string deviceName = this.iedNavigatorStructureObject.Caption;
                        string text = resourceManager.GetString("settingGroupChanged") + "\n" +
                            resourceManager.GetString("recommendReRead") + " [" + deviceName + "].";

                        new PCMToolMessage("Committed parameters", Category.Trace);
                        if (rejectChanges)
                            new PCMToolMessage("Released setting rights", Category.Trace);
                        else
                            new PCMToolMessage(resourceManager.GetString("committed"), Category.Info);
                    }
                    else
                    {
                        // A non-Completed status still clears all three flags, so Exit will not
                        // try to commit or release again.
                        string caption = resourceManager.GetString("SGSelectFailed");
                        this.sendFlag = false;
                        this.readFlag = false;
                        this.paramWritten = false;
                        return false;
                    }
                }
                else
                {
                    // Timeout in job
                    string caption = resourceManager.GetString("SGSelectFailed");
                    this.sendFlag = false;
                    this.readFlag = false;
                    this.paramWritten = false;
                    return false;
                }
            }
            finally
            {
                this.communicationWrapper.PCMParameterJobReadyEventHandler -=
                    new DRAVEVIO.PCM.Communication.PCMParameterJobReadyEvent(this.SGSettingReadyEvent);
                this.communicationWrapper.PCMParameterJobStatusEventHandler -=
                    new DRAVEVIO.PCM.Communication.PCMParameterJobStatusEvent(this.SGSettingEditGroupStatusEvent);
            }

            this.sendFlag = false;
            this.readFlag = false;
            this.paramWritten = false;
            return true;

        }
        #endregion //CommitSettingGroup

        #region IsCommitOngoing
        /// <summary>
        /// Reads the commit attribute like the first phase of CommitSettingGroup, but asks the user
        /// after every read that shows an ongoing or unknown state. Abort returns null, Ignore
        /// returns false, and Retry reads again.
        /// </summary>
        private bool? IsCommitOngoing() 
        {
            DRAVEVIO.PCM.PCMInterfaces.Communication.IEC61850ParameterDescription[] descriptions =
                new DRAVEVIO.PCM.PCMInterfaces.Communication.IEC61850ParameterDescription[1];

            bool success = false;
            bool? isOngoing = true;
            Boolean isDialup = false;
            try
            {
                isDialup = this.IsParentVLDialup(this.iedNavigatorStructureObject);
            }
            catch { }
            // Check if commit is already ongoing
            while (isOngoing == true || isOngoing == null)
            {
                descriptions[0] = new DRAVEVIO.PCM.PCMInterfaces.Communication.IEC61850ParameterDescription();
                descriptions[0].Name = GetCommitSGAttributeName();
                descriptions[0].FunctionalConstrait = ConPackUtilities.ConPackUtilities.GetFunctionalConstraint(GetCommitSGAttributeName(), iedNavigatorStructureObject);

                this.communicationWrapper.PCMParameterJobReadyEventHandler =
                    new DRAVEVIO.PCM.Communication.PCMParameterJobReadyEvent(this.SGSettingReadyEvent);
                this.communicationWrapper.PCMParameterJobStatusEventHandler =
                    new DRAVEVIO.PCM.Communication.PCMParameterJobStatusEvent(this.SGSettingEditGroupStatusEvent);
                this.mre.Reset();
                this.communicationWrapper.RetryCount = 3;
                this.communicationWrapper.RetryDelay = 500;
                this.communicationWrapper.Timeout = 1000;
                if (isDialup)
                {
                    this.communicationWrapper.RetryCount = 3;
                    this.communicationWrapper.RetryDelay = 1000;
                    this.communicationWrapper.Timeout = 6000;
                }
                this.communicationWrapper.StartParameterReadJob(descriptions, DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobControl.ReportProgress);

                success = this.mre.WaitOne();

                try
                {
                    if (success)
                    {
                        if (this.jobStatus == DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobStatus.Completed)
                        {
                            string deviceName = this.iedNavigatorStructureObject.Caption;
                            string text = resourceManager.GetString("settingGroupChanged") + "\n" +
                                resourceManager.GetString("recommendReRead") + " [" + deviceName + "].";
                            bool commitOngoing = true;
                            if (String.IsNullOrEmpty(this.jobDesc[0].Value.ToString()) ||
                                !Boolean.TryParse(this.jobDesc[0].Value.ToString(), out commitOngoing))
                            {
                                new PCMToolMessage("Could not read valid value for commit parameter.", Category.Trace);
                                isOngoing = null;
                            }
                            else
                            {
                                if (commitOngoing == false)
                                {
                                    new PCMToolMessage("Commit was not ongoing.", Category.Trace);
                                    isOngoing = false;
                                }
                                else if (commitOngoing == true)
                                {
                                    new PCMToolMessage("Commit was ongoing.", Category.Trace);
                                    isOngoing = true;
                                }
                                else
                                {
                                    new PCMToolMessage("Could not read valid value for commit parameter.", Category.Trace);
                                    isOngoing = null;
                                }
                            }
                        }
                        else
                        {
                            new PCMToolMessage("Could not read valid value for commit parameter.", Category.Trace);
                            isOngoing = null;
                        }
                    }
                    else
                    {
                        new PCMToolMessage("Could not read valid value for commit parameter.", Category.Trace);
                        isOngoing = null;
                    }
                }
                finally
                {
                    this.communicationWrapper.PCMParameterJobReadyEventHandler -=
                        new DRAVEVIO.PCM.Communication.PCMParameterJobReadyEvent(this.SGSettingReadyEvent);
                    this.communicationWrapper.PCMParameterJobStatusEventHandler -=
                        new DRAVEVIO.PCM.Communication.PCMParameterJobStatusEvent(this.SGSettingEditGroupStatusEvent);
                }

                if (isOngoing == true)
                {
                    // Ask user
                    if (!SilentMode)
                    {
                        DialogResult result;

                        result = MessageBox.Show(resourceManager.GetString("commitWasOngoing"),
                            resourceManager.GetString("commitParameters"),
                            MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Warning);

                        if (result == DialogResult.Abort)
                            return null;
                        if (result == DialogResult.Ignore)
                        {
                            // nothing to do
                            isOngoing = false;
                            break;
                        }
                    }
                    else
                        isOngoing = true;
                }
                else if (isOngoing == null)
                {
                    // Couldn't read commit value from IED
                    if (!SilentMode)
                    {
                        DialogResult result;

                        result = MessageBox.Show(resourceManager.GetString("couldNotVerifyCommitState"),
                            resourceManager.GetString("commitParameters"),
                            MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Warning);

                        if (result == DialogResult.Abort)
                            return null;
                        if (result == DialogResult.Ignore)
                        {
                            // nothing to do
                            isOngoing = false;
                            break;
                        }
                    }
                    else
                        isOngoing = null;
                }
            }

            return isOngoing;
        }
        #endregion //IsCommitOngoing

        #region GetEditSettingGroup
        /// <summary>
        /// Reads the edit-group attribute and returns it through Convert.ToInt32, or -1 when the
        /// job did not complete; a non-numeric value throws.
        /// </summary>
        private int GetEditSettingGroup()
        {
            DRAVEVIO.PCM.PCMInterfaces.Communication.IEC61850ParameterDescription[] descriptions =
                new DRAVEVIO.PCM.PCMInterfaces.Communication.IEC61850ParameterDescription[1];

            bool success = false;
            Boolean isDialup = false;
            try
            {
                isDialup = this.IsParentVLDialup(this.iedNavigatorStructureObject);
            }
            catch { }
            descriptions[0] = new DRAVEVIO.PCM.PCMInterfaces.Communication.IEC61850ParameterDescription();
            descriptions[0].Name = GetSGSelectionAttributeName();
            descriptions[0].FunctionalConstrait = ConPackUtilities.ConPackUtilities.GetFunctionalConstraint(GetSGSelectionAttributeName(), iedNavigatorStructureObject);

            this.communicationWrapper.PCMParameterJobReadyEventHandler =
                new DRAVEVIO.PCM.Communication.PCMParameterJobReadyEvent(this.SGSettingReadyEvent);
            this.communicationWrapper.PCMParameterJobStatusEventHandler =
                new DRAVEVIO.PCM.Communication.PCMParameterJobStatusEvent(this.SGSettingEditGroupStatusEvent);
            this.mre.Reset();
            this.communicationWrapper.RetryCount = 3;
            this.communicationWrapper.RetryDelay = 500;
            this.communicationWrapper.Timeout = 1000;
            if (isDialup)
            {
                this.communicationWrapper.RetryCount = 3;
                this.communicationWrapper.RetryDelay = 1000;
                this.communicationWrapper.Timeout = 6000;
            }
            this.communicationWrapper.StartParameterReadJob(descriptions, DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobControl.ReportProgress);

            success = this.mre.WaitOne();

            try
            {
                if (success)
                {
                    if (this.jobStatus == DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobStatus.Completed)
                    {
                        string deviceName = this.iedNavigatorStructureObject.Caption;
                        string text = resourceManager.GetString("settingGroupChanged") + "\n" +
                            resourceManager.GetString("recommendReRead") + " [" + deviceName + "].";

                        new PCMToolMessage("Read the current edit SG. It was " +
                            this.jobDesc[0].Value.ToString(), Category.Trace);
                        return Convert.ToInt32(this.jobDesc[0].Value);
                    }
                    else
                    {
                        string caption = resourceManager.GetString("SGSelectFailed");
                        return -1;
                    }
                }
                else
                {
                    // Timeout in job
                    string caption = resourceManager.GetString("SGSelectFailed");
                    return -1;
                }
            }
            finally
            {
                this.communicationWrapper.PCMParameterJobReadyEventHandler -=
                    new DRAVEVIO.PCM.Communication.PCMParameterJobReadyEvent(this.SGSettingReadyEvent);
                this.communicationWrapper.PCMParameterJobStatusEventHandler -=
                    new DRAVEVIO.PCM.Communication.PCMParameterJobStatusEvent(this.SGSettingEditGroupStatusEvent);
            }
        }
        #endregion //GetEditSettingGroup

        #region ReadActiveSettingGroup
        /// <summary>
        /// Reads the active-group attribute. Returns -1 both when the job fails and when the value
        /// is not an integer, so callers cannot tell the two cases apart.
        /// </summary>
        private int ReadActiveSettingGroup()
        {
            DRAVEVIO.PCM.PCMInterfaces.Communication.IEC61850ParameterDescription[] descriptions =
                new DRAVEVIO.PCM.PCMInterfaces.Communication.IEC61850ParameterDescription[1];

            bool success = false;
            Boolean isDialup = false;
            try
            {
                isDialup = this.IsParentVLDialup(this.iedNavigatorStructureObject);
            }
            catch { }
            descriptions[0] = new DRAVEVIO.PCM.PCMInterfaces.Communication.IEC61850ParameterDescription();
            descriptions[0].Name = GetActiveSGSelectionAttributeName();
            descriptions[0].FunctionalConstrait = ConPackUtilities.ConPackUtilities.GetFunctionalConstraint(GetActiveSGSelectionAttributeName(), iedNavigatorStructureObject);

            this.communicationWrapper.PCMParameterJobReadyEventHandler =
                new DRAVEVIO.PCM.Communication.PCMParameterJobReadyEvent(this.SGSettingReadyEvent);
            this.communicationWrapper.PCMParameterJobStatusEventHandler =
                new DRAVEVIO.PCM.Communication.PCMParameterJobStatusEvent(this.SGSettingEditGroupStatusEvent);
            this.mre.Reset();
            this.communicationWrapper.RetryCount = 3;
            this.communicationWrapper.RetryDelay = 500;
            this.communicationWrapper.Timeout = 1000;
            if (isDialup)
            {
                this.communicationWrapper.RetryCount = 3;
                this.communicationWrapper.RetryDelay = 1000;
                this.communicationWrapper.Timeout = 6000;
            }
            this.communicationWrapper.StartParameterReadJob(descriptions, DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobControl.ReportProgress);

            success = this.mre.WaitOne();

            try
            {
                if (success)
                {
                    if (this.jobStatus == DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobStatus.Completed)
                    {
                        string deviceName = this.iedNavigatorStructureObject.Caption;
                        string text = resourceManager.GetString("settingGroupChanged") + "\n" +
                            resourceManager.GetString("recommendReRead") + " [" + deviceName + "].";

                        new PCMToolMessage("Read the current active SG. It was " +
                            this.jobDesc[0].Value.ToString(), Category.Trace);
                        int parsedInt = -1;
                        if (int.TryParse(this.jobDesc[0].Value.ToString(), out parsedInt))
                            return parsedInt;
                        else
                        {
                            string failedString = "Reading active SG failed.";
                            new PCMToolMessage(failedString + " Got something else that int from IED.", Category.Trace);
                            return -1;
                        }
                    }
                    else
                    {
                        string caption = resourceManager.GetString("SGSelectFailed");
                        return -1;
                    }
                }
                else
                {
                    // Timeout in job
                    string caption = resourceManager.GetString("SGSelectFailed");
                    return -1;
                }
            }
            finally
            {
                this.communicationWrapper.PCMParameterJobReadyEventHandler -=
                    new DRAVEVIO.PCM.Communication.PCMParameterJobReadyEvent(this.SGSettingReadyEvent);
                this.communicationWrapper.PCMParameterJobStatusEventHandler -=
                    new DRAVEVIO.PCM.Communication.PCMParameterJobStatusEvent(this.SGSettingEditGroupStatusEvent);
            }
        }
        #endregion //ReadSettingGroup

        #region ReadNumberOfSettingGroups
        /// <summary>
        /// Reads the number-of-groups attribute with the same -1 rules as ReadActiveSettingGroup.
        /// </summary>
        private int ReadNumberOfSettingGroups()
        {
            DRAVEVIO.PCM.PCMInterfaces.Communication.IEC61850ParameterDescription[] descriptions =
                new DRAVEVIO.PCM.PCMInterfaces.Communication.IEC61850ParameterDescription[1];

            bool success = false;
            Boolean isDialup = false;
            try
            {
                isDialup = this.IsParentVLDialup(this.iedNavigatorStructureObject);
            }
            catch { }
            descriptions[0] = new DRAVEVIO.PCM.PCMInterfaces.Communication.IEC61850ParameterDescription();
            descriptions[0].Name = GetNumberOfSGAttributeName();
            descriptions[0].FunctionalConstrait = ConPackUtilities.ConPackUtilities.GetFunctionalConstraint(GetNumberOfSGAttributeName(), iedNavigatorStructureObject);

            this.communicationWrapper.PCMParameterJobReadyEventHandler =
                new DRAVEVIO.PCM.Communication.PCMParameterJobReadyEvent(this.SGSettingReadyEvent);
            this.communicationWrapper.PCMParameterJobStatusEventHandler =
                new DRAVEVIO.PCM.Communication.PCMParameterJobStatusEvent(this.SGSettingEditGroupStatusEvent);
            this.mre.Reset();
            this.communicationWrapper.RetryCount = 3;
            this.communicationWrapper.RetryDelay = 500;
            this.communicationWrapper.Timeout = 1000;
            if (isDialup)
            {
                this.communicationWrapper.RetryCount = 3;
                this.communicationWrapper.RetryDelay = 1000;
                this.communicationWrapper.Timeout = 6000;
            }
            this.communicationWrapper.StartParameterReadJob(descriptions, DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobControl.ReportProgress);

            success = this.mre.WaitOne();

            try
            {
                if (success)
                {
                    if (this.jobStatus == DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobStatus.Completed)
                    {
                        string deviceName = this.iedNavigatorStructureObject.Caption;
                        string text = resourceManager.GetString("settingGroupChanged") + "\n" +
                            resourceManager.GetString("recommendReRead") + " [" + deviceName + "].";

                        new PCMToolMessage("Read the current active SG. It was " +
                            this.jobDesc[0].Value.ToString(), Category.Trace);
                        int parsedInt = -1;
                        if (int.TryParse(this.jobDesc[0].Value.ToString(), out parsedInt))
                            return parsedInt;
                        else
                        {
                            string failedString = resourceManager.GetString("SGSelectFailed");
                            new PCMToolMessage(failedString + " Got something else that int from IED.", Category.Trace);
                            return -1;
                        }
                    }
                    else
                    {
                        string caption = resourceManager.GetString("SGSelectFailed");
                        return -1;
                    }
                }
                else
                {
                    // Timeout in job
                    string caption = resourceManager.GetString("SGSelectFailed");
                    return -1;
                }
            }
            finally
            {
                this.communicationWrapper.PCMParameterJobReadyEventHandler -=
                    new DRAVEVIO.PCM.Communication.PCMParameterJobReadyEvent(this.SGSettingReadyEvent);
                this.communicationWrapper.PCMParameterJobStatusEventHandler -=
                    new DRAVEVIO.PCM.Communication.PCMParameterJobStatusEvent(this.SGSettingEditGroupStatusEvent);
            }
        }
        #endregion //ReadNumberOfSettingGroups
        #endregion //Read of SG parameters

        #region write and read of a single parameter

        #region WriteParameter
        /// <summary>
        /// Writes one item and blocks on writeMre until its job ends. internalWrite picks the
        /// handler pair: the internal handlers keep the item hidden from subscribers, while the SG
        /// handlers forward its failures. Completed logs the write and sets paramWritten; any other
        /// status throws with a localized message.
        /// </summary>
        private bool WriteParameter(
            DRAVEVIO.PCM.PCMInterfaces.Communication.IEC61850ParameterDescription desc, bool internalWrite)
        {
            // Define new array for Desc
            IEC61850ParameterDescription[] descriptions = new IEC61850ParameterDescription[] { desc }; 
            
            bool success = false;
            Boolean isDialup = false;
            try
            {
                isDialup = this.IsParentVLDialup(this.iedNavigatorStructureObject);
            }
            catch { }
            
            if (internalWrite)
            {
                this.communicationWrapper.PCMParameterJobReadyEventHandler =
                    new DRAVEVIO.PCM.Communication.PCMParameterJobReadyEvent(this.InternalParameterWriteReadyEvent);
                this.communicationWrapper.PCMParameterJobStatusEventHandler =
                    new DRAVEVIO.PCM.Communication.PCMParameterJobStatusEvent(this.InternalParameterWriteStatusEvent);
            }
            else
            {
                this.communicationWrapper.PCMParameterJobReadyEventHandler =
                    new DRAVEVIO.PCM.Communication.PCMParameterJobReadyEvent(this.SGParameterWriteReadyEvent);
                this.communicationWrapper.PCMParameterJobStatusEventHandler =
                    new DRAVEVIO.PCM.Communication.PCMParameterJobStatusEvent(this.SGParameterWriteStatusEvent);
            }
            
            this.writeMre.Reset();
            this.communicationWrapper.RetryCount = 3;
            this.communicationWrapper.RetryDelay = 500;
            this.communicationWrapper.Timeout = 1000;
            if (isDialup)
            {
                this.communicationWrapper.RetryCount = 3;
                this.communicationWrapper.RetryDelay = 1000;
                this.communicationWrapper.Timeout = 6000;
            }
            // Uses None as job control, unlike the control helpers, which ask for ReportProgress.
            this.communicationWrapper.StartParameterWriteJob(
                descriptions, DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobControl.None);

            success = this.writeMre.WaitOne();

            try
            {
                if (success)
                {
                    switch (this.writeJobStatus)
                    {
                        case DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobStatus.Completed:
                            string deviceName = this.iedNavigatorStructureObject.Caption;
                            string text = resourceManager.GetString("settingGroupChanged") + "\n" +
                                resourceManager.GetString("recommendReRead") + " [" + deviceName + "].";

                            new PCMToolMessage("Parameter " + desc.Name + 
                                " with value: " + desc.Value + " was written to " + 
                                deviceName, Category.Trace);
                            break;
                        case ParameterJobStatus.CommunicationError:
                            throw new Exception(resourceManager.GetString("CommunicationError"));
                        case ParameterJobStatus.Aborted:
                            throw new Exception(resourceManager.GetString("AbortedByUser"));
                        default:
                            throw new Exception(resourceManager.GetString("CommunicationError"));
                    }
                }
                else
                {
                    // Timeout in job
                    string caption = resourceManager.GetString("SGSelectFailed");
                    return false;
                }
            }
            finally
            {
                // The pair detached here matches the pair attached above.
                if (internalWrite)
                {
                    this.communicationWrapper.PCMParameterJobReadyEventHandler -=
                        new DRAVEVIO.PCM.Communication.PCMParameterJobReadyEvent(this.InternalParameterWriteReadyEvent);
                    this.communicationWrapper.PCMParameterJobStatusEventHandler -=
                        new DRAVEVIO.PCM.Communication.PCMParameterJobStatusEvent(this.InternalParameterWriteStatusEvent);
                }
                else
                {
                    this.communicationWrapper.PCMParameterJobReadyEventHandler -=
                        new DRAVEVIO.PCM.Communication.PCMParameterJobReadyEvent(this.SGParameterWriteReadyEvent);
                    this.communicationWrapper.PCMParameterJobStatusEventHandler -=
                        new DRAVEVIO.PCM.Communication.PCMParameterJobStatusEvent(this.SGParameterWriteStatusEvent);
                }
            }
            // Only a completed write gets here.
            this.paramWritten = true;

            return true;
        }
        #endregion //WriteParameter

        #region ReadParameter
        /// <summary>
        /// Reads one item through the SG read handlers and returns the first returned value on
        /// Completed; any other status throws with a localized message.
        /// </summary>
        private object ReadParameter(DRAVEVIO.PCM.PCMInterfaces.Communication.IEC61850ParameterDescription desc)
        {
            // Define new array for Desc
            IEC61850ParameterDescription[] descriptions = new IEC61850ParameterDescription[] { desc };

            bool success = false;
            Boolean isDialup = false;
            try
            {
                isDialup = this.IsParentVLDialup(this.iedNavigatorStructureObject);
            }
            catch { }
            this.communicationWrapper.PCMParameterJobReadyEventHandler =
                new DRAVEVIO.PCM.Communication.PCMParameterJobReadyEvent(this.SGParameterReadReadyEvent);
            this.communicationWrapper.PCMParameterJobStatusEventHandler =
                new DRAVEVIO.PCM.Communication.PCMParameterJobStatusEvent(this.SGParameterReadStatusEvent);
            this.readMre.Reset();
            this.communicationWrapper.RetryCount = 3;
            this.communicationWrapper.RetryDelay = 500;
            this.communicationWrapper.Timeout = 1000;
            if (isDialup)
            {
                this.communicationWrapper.RetryCount = 3;
                this.communicationWrapper.RetryDelay = 1000;
                this.communicationWrapper.Timeout = 6000;
            }
            this.communicationWrapper.StartParameterReadJob(
                descriptions, DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobControl.None);

            success = this.readMre.WaitOne();

            try
            {
                if (success)
                {
                    switch (this.readJobStatus)
                    {
                        case DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobStatus.Completed:
                            return this.readJobDesc[0].Value;
                        case ParameterJobStatus.CommunicationError:
                            throw new Exception(resourceManager.GetString("CommunicationError"));
                        case ParameterJobStatus.Aborted:
                            throw new Exception(resourceManager.GetString("AbortedByUser"));
                        default:
                            throw new Exception(resourceManager.GetString("CommunicationError"));
                    }
                }
            }
            finally
            {
                this.communicationWrapper.PCMParameterJobReadyEventHandler -=
                    new DRAVEVIO.PCM.Communication.PCMParameterJobReadyEvent(this.SGParameterReadReadyEvent);
                this.communicationWrapper.PCMParameterJobStatusEventHandler -=
                    new DRAVEVIO.PCM.Communication.PCMParameterJobStatusEvent(this.SGParameterReadStatusEvent);
            }
            return null;
        }
        #endregion //ReadParameter

        #endregion //write and read of a single parameter
        
        /// <summary>
        /// Offers no verbs; callers get null.
        /// </summary>
        public DRAVEVIO.PCM.PCMInterfaces.PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject nso)
		{
			return null;
        }

        #region Setting Group changes

        /// <summary>
        /// The setting-group control block attributes in logical device LD0: edit group, active
        /// group, number of groups and confirm edit, as IEC 61850 names them.
        /// </summary>
        private string GetSGSelectionAttributeName()
        {
            return "LD0.LLN0.SGCB.EditSG";
        }

        private string GetActiveSGSelectionAttributeName()
        {
            return "LD0.LLN0.SGCB.ActSG";
        }

        private string GetNumberOfSGAttributeName()
        {
            return "LD0.LLN0.SGCB.NumOfSG";
        }
        private string GetCommitSGAttributeName()
        {
            return "LD0.LLN0.SGCB.CnfEdit";
        }

        /// <summary>
        /// Changes the device's active setting group after the user answers Yes. Offline, it only
        /// stores the chosen number in the cached parameter. Online, it reads the active group. If
        /// that differs, it reserves edit group 1, writes the active group and re-reads it to
        /// verify. It then updates the cache and the IEDSelectedSG property with the group actually
        /// found and commits only on success. Every online path ends the session except a failed
        /// BeginSession.
        /// </summary>
        private void SettingGroupVerb_Click(object selectedSg, DRAVEVIO.PCM.PCMInterfaces.PCMVerbEventArgs e)
        {
            bool iedIsOnline = false;
            bool localSuccess = false;

            // The sender is the clicked verb; its text carries the group number.
            DRAVEVIO.PCM.PCMInterfaces.PCMVerb newSGverb = (DRAVEVIO.PCM.PCMInterfaces.PCMVerb)selectedSg;

            string parameter = null;

            // Current editSG
            parameter = this.GetActiveSGSelectionAttributeName();
            string question = resourceManager.GetString("changeSettingGroup");

            string message;

            string paramValue = "";

            DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IEditedParameter param = null;

            object selectedSGNumber = null;

            // Get current edit SG
            DRAVEVIO.PCM.PCMInterfaces.Communication.IEC61850ParameterDescription[] descriptions =
                new DRAVEVIO.PCM.PCMInterfaces.Communication.IEC61850ParameterDescription[1];

            // Ask user if change really is wanted
            DialogResult questionResult = MessageBox.Show(question,
                caption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

            // if user wants to change select appropriate SG
            if (questionResult == DialogResult.Yes)
            {
                // The cached active-group parameter. Without it the device counts as not
                // configured and nothing changes.
                param = this.iParameterDataServer.GetEditedParameter(e.Nso, parameter, true);
                if (param == null)
                {
                    message = resourceManager.GetString("deviceNotConfigured");
                    DialogResult result = MessageBox.Show(message,
                        caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                // Get version number from name
                string settingGroupName = "";
                // Example: 'Setting group 3 [x]' is trimmed to 'Setting group 3', and its last
                // character gives 3. Only single-digit groups can be read this way.
                if (newSGverb.Text.IndexOf("[") > -1)
                {
                    settingGroupName = newSGverb.Text.Substring(0, newSGverb.Text.IndexOf("[")).Trim();
                }
                else
                    settingGroupName = newSGverb.Text;

                selectedSGNumber = settingGroupName.Substring(settingGroupName.Length - 1);

                // Check first that we have IED communication
                try
                {
                    CommunicationHelper comm = new CommunicationHelper(e.Nso);
                    Boolean? isOnline = comm.IsDeviceOnline(
                        e.Nso, CommunicationHelper.CommunicationProtocol.IEC61850);
                    // iedIsOnline ends up true when the device is not confirmed online or the
                    // check throws, and that true value leads into the offline branch below.
                    if (isOnline == true)
                        iedIsOnline = false;
                    else
                        iedIsOnline = true;

                }
                catch
                {
                    iedIsOnline = true;
                }

                if (iedIsOnline)
                {
                    message = resourceManager.GetString("deviceWasOfflineContinue");
                    DialogResult result = MessageBox.Show(message,
                        caption, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                    if (result == DialogResult.No)
                        return;

                    string deviceName = this.iedNavigatorStructureObject.Caption;
                    message = resourceManager.GetString("settingGroupChanged") + "\n" +
                        resourceManager.GetString("recommendReRead") + " [" + deviceName + "].";

                    MessageBox.Show(message,
                        caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    // Just write into memory
                    param.SetValue(selectedSGNumber.ToString());
                    // Offline change: only the cached value is saved and the change event raised;
                    // the device is not touched.
                    param.Save();
                    this.OnSettingGroupChanged(EventArgs.Empty);
                }
                else
                {
                    // Begin session
                    try
                    {
                        // A failed session returns without a message.
                        this.BeginSession(iedNavigatorStructureObject);
                    }
                    catch
                    {
                        return;
                    }

                    // Get current Active SG
                    paramValue = this.ReadActiveSettingGroup().ToString();

                    // Check if setting group needs changing
                    if (paramValue == selectedSGNumber.ToString())
                    {
                        // Already active: the cache and, when present, the IEDSelectedSG property
                        // are brought in line without writing to the device.
                        string deviceName = this.iedNavigatorStructureObject.Caption;
                        string text = resourceManager.GetString("selectedSGAlreadyInIED") + " [" + deviceName + "].";

                        param.SetValue(paramValue);
                        param.Save();
                        this.OnSettingGroupChanged(EventArgs.Empty);

                        string propertyTableName2 = "PD_IEDValue";
                        // Check and create property table
                        if (e.Nso.Dso.HasPropertyTable(propertyTableName2))
                        {
                            if (e.Nso.Dso.HasProperty("IEDSelectedSG", propertyTableName2))
                                e.Nso.Dso.SetPropertyValue("IEDSelectedSG", propertyTableName2, selectedSGNumber.ToString());
                        }
                        MessageBox.Show(text,
                            caption, MessageBoxButtons.OK, MessageBoxIcon.Information);

                        // End session
                        try
                        {
                            EndSession();
                        }
                        catch
                        {
                        }
                        return;
                    }

                    // We need to change setting group...
                    // set edit SG and reserve it
                    try
                    {
                        // Edit group 1 is reserved before the active group is written.
                        if(this.SetEditSettingGroup(1))
                        {
                            new PCMToolMessage("Setting the editSG succeeded when changing active group.", Category.Trace);
                        }
                        else
                        {
                            localSuccess = false;
                            new PCMToolMessage(resourceManager.GetString("sgSettingFailed"), Category.Error);
                            string deviceName = this.iedNavigatorStructureObject.Caption;
                            message = resourceManager.GetString("sgChangeFailed") + "\n" +
                                resourceManager.GetString("editSGReserved") + " [" + deviceName + "].";

                            MessageBox.Show(message,
                                caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                            // End session
                            try
                            {
                                EndSession();
                            }
                            catch
                            {
                            }
                            return;
                        }

                        // Exceptions from either write are swallowed; the re-read below decides
                        // the outcome.
                        if(this.WriteActiveSettingGroup(Convert.ToInt32(selectedSGNumber.ToString())))
                        {
                            localSuccess = true;
                        }
                        else
                        {
                            localSuccess = false;
                            new PCMToolMessage(resourceManager.GetString("SGSelectFailed"), Category.Error);
                        }
                        
                    }
                    catch
                    {
                    }

                    // Get current Active SG and see if it was changed
                    int settingGroup = this.ReadActiveSettingGroup();

                    // if change was success.
                    if (settingGroup == Convert.ToInt32(selectedSGNumber.ToString()))
                    {
                        // Verified: the new group was read back, so the cache, the property and
                        // the event all use the selected number.
                        string deviceName = GetParentIEDNso(e.Nso).Caption;
                        message = resourceManager.GetString("settingGroupChanged") + "\n" +
                        resourceManager.GetString("recommendReRead") + " [" + deviceName + "].";

                        MessageBox.Show(message,
                        caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        // Just write into memory
                        param.SetValue(selectedSGNumber.ToString());
                        param.Save();

                        // Important to update Irf tool etc. that use publishpropertyvalue
                        string propertyTableName = "PD_IEDValue";
                        // Check and create property table
                        if (e.Nso.Dso.HasPropertyTable(propertyTableName))
                        {
                            if (e.Nso.Dso.HasProperty("IEDSelectedSG", propertyTableName))
                                e.Nso.Dso.SetPropertyValue("IEDSelectedSG", propertyTableName, selectedSGNumber.ToString());
                        }

                        this.OnSettingGroupChanged(EventArgs.Empty);
                        localSuccess = true;
                    }
                    else
                    {
                        // Mismatch: the cache and the property take the group actually read, which
                        // is -1 when that read failed.
                        new PCMToolMessage(resourceManager.GetString("sgChangeFailed"), Category.Error);
                        localSuccess = false;
                        // Just write into memory
                        param.SetValue(settingGroup.ToString());
                        param.Save();

                        // Important for published property.
                        string propertyTableName = "PD_IEDValue";
                        // Check and create property table
                        if (e.Nso.Dso.HasPropertyTable(propertyTableName))
                        {
                            if (e.Nso.Dso.HasProperty("IEDSelectedSG", propertyTableName))
                                e.Nso.Dso.SetPropertyValue("IEDSelectedSG", propertyTableName, settingGroup.ToString());
                        }
                    }
                    // Commit
                    if (localSuccess)
                    {
                        // Commit value 1 stores the change; this step is skipped when verification
                        // failed.
                        if (CommitSettingGroup(false))
                        {
                            new PCMToolMessage("Committing succeeded when changing active group.", Category.Trace);
                        }
                        else
                        {
                            new PCMToolMessage(resourceManager.GetString("commitFailedInSGChange"), Category.Error);
                        }
                    }

                    // End session
                    try
                    {
                        EndSession();
                    }
                    catch
                    {
                    }
                }
            }
        }
         
        #region RootVerb_Popup
        /// <summary>
        /// Ticks the menu verb whose text equals the localized settingGroup text, a space and the
        /// cached active group, and unticks the rest. When the IED is not ready for communication,
        /// every verb is unticked.
        /// </summary>
        private void RootVerb_Popup(object sender, DRAVEVIO.PCM.PCMInterfaces.PCMVerbEventArgs e)
        {
            string parameter = null;
            if (this.IsObjectRDForCommunication() == false)
            {
                // object can't communicate with an IED
                foreach (Object verb in ((DRAVEVIO.PCM.PCMInterfaces.PCMVerb)sender).PCMVerbs)
                {
                    DRAVEVIO.PCM.PCMInterfaces.PCMVerb sgverb = (DRAVEVIO.PCM.PCMInterfaces.PCMVerb)verb;
                    sgverb.Checked = false;
                }
                return;
            }
            

            // Do we have a cached value available for the active setting group?
            // Current edit SG
            parameter = this.GetActiveSGSelectionAttributeName();
    
            DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IEditedParameter param = null;
            param = this.iParameterDataServer.GetEditedParameter(
                this.iedNavigatorStructureObject, parameter, true);

            object selectedSGNumber = null;
            // Reads the cached value only; opening the menu causes no device traffic.
            selectedSGNumber = param.GetValue();
            
            // Check only the setting group whose number matches the active setting group cache
            string selectedSGString = resourceManager.GetString("settingGroup") + " " + selectedSGNumber.ToString();
            foreach(Object verb in ((DRAVEVIO.PCM.PCMInterfaces.PCMVerb)sender).PCMVerbs)
            {
                DRAVEVIO.PCM.PCMInterfaces.PCMVerb sgverb = (DRAVEVIO.PCM.PCMInterfaces.PCMVerb)verb;
                if(sgverb.Text.Equals(selectedSGString))
                    sgverb.Checked = true;
                else
                    sgverb.Checked = false;
            }
        }
        #endregion //RootVerb_Popup

        /// <summary>
        /// Returns true when the given value differs from the group GetActiveSettingGroup returns.
        /// That call may reach the device when no cached property exists, and a non-numeric value
        /// throws.
        /// </summary>
        private Boolean IsSettingGroupChanged(string paramName, string paramValue)
        {
            if (GetActiveSettingGroup(null) == Convert.ToInt32(paramValue))
                return false;
            else
                return true;

        }
        #endregion //Setting Group changes
        #region IPCMParameterDispatcher_v11-v12-v13 Members

        #region Exit
        /// <summary>
        /// Settles the dispatcher's work with the device. After a write that changed parameters, it
        /// asks whether to store them (Yes in SilentMode), opens a session, reserves edit group 1,
        /// and commits or rejects. After reads only, it opens a session and rejects, which releases
        /// the edit rights. It then releases the cached parameter metadata and rethrows a
        /// silent-mode store failure, if one was recorded.
        /// </summary>
        public void Exit()
        {
            string question = resourceManager.GetString("storeToMem");
            bool exitFailed = false;
            Exception storeFailure = null;
            // The store prompt appears only when a write job ran and at least one WriteParameter
            // completed.
            if (this.sendFlag && this.paramWritten)
            {
                // Save changes or reject?
                try
                {
                    DialogResult result;
                    if (!SilentMode)
                        result = MessageBox.Show(question,
                        caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    else
                        result = DialogResult.Yes;

                    try
                    {
                        this.BeginSession(this.iedNavigatorStructureObject);
                    }
                    catch
                    {
                        // exitFailed skips the commit step, but EndSession and the flag reset
                        // below still run.
                        exitFailed = true;
                        string msg = resourceManager.GetString("storeFailed");
                        if (!SilentMode)
                        {
                            MessageBox.Show(msg,
                            caption, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        }
                        else
                        {
                            storeFailure = new Exception(msg);
                            // The throw is caught by the outer empty catch. storeFailure stays
                            // set, though, and is rethrown at the end after the metadata cache is
                            // released.
                            throw storeFailure;
                        }
                    }

                    if (!exitFailed)
                    {
                        if (result == DialogResult.Yes)
                        {
                            // Reserve edit setting group
                            try
                            {
                                // A failed reservation is only logged; the commit is attempted
                                // anyway.
                                this.SetEditSettingGroup(1);
                            }
                            catch
                            {
                                new PCMToolMessage("Could not reserve setting rights when committing.", Category.Trace);
                                new PCMToolMessage(resourceManager.GetString("editSGReserved"), Category.Info,
                                    "", this.iedNavigatorStructureObject.Caption);
                            }
                            // Save
                            if(!CommitSettingGroup(false))
                            {
                                string msg = resourceManager.GetString("storeFailed");
                                if (!SilentMode)
                                {
                                    MessageBox.Show(msg,
                                    caption, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                }
                                else
                                {
                                    storeFailure = new Exception(msg);
                                    throw storeFailure;
                                }
                            }
                        }
                        else
                        {
                            // Reserve edit setting group
                            try
                            {
                                this.SetEditSettingGroup(1);
                            }
                            catch
                            {
                                new PCMToolMessage("Could not reserve setting rights when rejecting changes.", Category.Trace);
                                new PCMToolMessage(resourceManager.GetString("editSGReserved"), Category.Info,
                                    "", this.iedNavigatorStructureObject.Caption);
                            }

                            // Cancel
                            if (!CommitSettingGroup(true))
                            {
                                string msg = resourceManager.GetString("storeFailed");
                                if (!SilentMode)
                                {
                                    MessageBox.Show(msg,
                                    caption, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                }
                                else
                                {
                                    try
                                    {
                                        // The session is ended before the throw, which the outer
                                        // catch then absorbs.
                                        this.EndSession();
                                    }
                                    catch
                                    { }
                                    storeFailure = new Exception(msg);
                                    throw storeFailure;
                                }
                            }
                        }

                    }
                    
                    try
                    {
                        this.EndSession();
                    }
                    catch
                    {
                    }

                }
                catch
                {
                }
                
                // The flags are reset whatever happened, so a second Exit does not prompt again.
                this.sendFlag = false;
                this.readFlag = false;
                this.paramWritten = false;            
            }
            else if (this.readFlag)
            {
                exitFailed = false;
                // Release rights
                try
                {
                    // Read-only flow: a session is needed to release the edit rights.
                    this.BeginSession(this.iedNavigatorStructureObject);
                }
                catch
                {
                    exitFailed = true;
                    string msg = resourceManager.GetString("releaseFailed");
                    if (!SilentMode)
                    {
                        MessageBox.Show(msg,
                        caption, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    }
                    else
                    {
                        // In silent mode this exception leaves Exit directly, before the metadata
                        // release at the end.
                        throw new Exception(msg);
                    }
                }

                try
                {
                    if (!exitFailed)
                    {
                        // Reserve edit setting group
                        try
                        {
                            this.SetEditSettingGroup(1);
                        }
                        catch
                        {
                            // Cleared so that a failed release below is not reported as a release
                            // failure.
                            this.readFlag = false;
                            new PCMToolMessage("Could not reserve setting rights when rejecting changes.", Category.Trace);
                            new PCMToolMessage(resourceManager.GetString("editSGReserved"), Category.Info,
                                "", this.iedNavigatorStructureObject.Caption);
                        }
                        // Cancel
                        if (!CommitSettingGroup(true))
                        {
                            // CommitSettingGroup clears readFlag on its own failure paths, except
                            // after a user Abort, so this message mainly follows an Abort.
                            if (readFlag)
                            {
                                string msg = resourceManager.GetString("releaseFailed");
                                if (!SilentMode)
                                {
                                    MessageBox.Show(msg,
                                    caption, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                }
                                else
                                {
                                    try
                                    {
                                        this.EndSession();
                                    }
                                    catch { }
                                    throw new Exception(msg);
                                }
                            }

                        }
                    }
                }
                catch
                {
                }
   
                try
                {
                    this.EndSession();
                }
                catch
                {
                }
                this.readFlag = false;
            }
            
            //we have all the data cached inside each IPCMPaDS_v2Object and we need to export these caches now,
            //since the object is about to go down
            ReleaseParameterMetadataCache();

            if (storeFailure != null)
                throw storeFailure;
        }

        /// <summary>
        /// Asks the IED node's object type, if it supports memory handling, to release its type
        /// data references for this node.
        /// </summary>
        private void ReleaseParameterMetadataCache()
        {
            IPCMPaDSMemoryHandling paDSmemoryHandling = this.iedNavigatorStructureObject.PCMObjectType as IPCMPaDSMemoryHandling;

            if (paDSmemoryHandling != null)
            {
                paDSmemoryHandling.ReleaseTypedataReferences(this.iedNavigatorStructureObject);
            }
        }
        #endregion //Exit

        #region GetActiveSettingGroup
        /// <summary>
        /// Returns the active setting group from three sources, tried in order: the IEDSelectedSG
        /// property of the PD_IEDValue table, a live read of the active-group attribute, and the
        /// cached edited parameter from the parameter data server. The live read happens only when
        /// the IED is ready for communication, this.isOnline is true and a ping succeeds; its
        /// result also sets this.isOnline. A source that is missing or not an integer falls
        /// through, and -1 means none worked.
        /// </summary>
        public int GetActiveSettingGroup(IPCMNavigatorStructureObject nso)
        {
            string activeSGString = "";
            string propertyTableName = "PD_IEDValue";
            // Check and create property table
            if (this.iedNavigatorStructureObject == null)
                this.iedNavigatorStructureObject = GetParentIEDNso(nso);
            // The nso argument is used only when no IED node is known yet; its IED ancestor is
            // then taken.
            if (iedNavigatorStructureObject.Dso.HasPropertyTable(propertyTableName))
            {
                if (iedNavigatorStructureObject.Dso.HasProperty("IEDSelectedSG", propertyTableName))
                {
                    activeSGString = iedNavigatorStructureObject.Dso.
                                GetPropertyValue("IEDSelectedSG", propertyTableName).ToString();
                }
            }

            if (!String.IsNullOrEmpty(activeSGString))
            {
                // A non-numeric stored value is ignored and the next source is tried.
                try
                {
                    int activeSG = Convert.ToInt32(activeSGString);
                    return activeSG;
                }
                catch
                {
                }
            }

            string param = null;
            try
            {
                param = this.GetActiveSGSelectionAttributeName();
            }
            catch{}

            string value = "";

            if (this.IsObjectRDForCommunication())
            {
                // Check first that we have IED communication
                bool success = false;
                // Once a previous call found the device offline, the ping and live read are
                // skipped until BeginSession sets the field again.
                if (this.isOnline)
                {
                    try
                    {
                        System.Net.NetworkInformation.Ping sender = new System.Net.NetworkInformation.Ping();
                        // A 32-byte ASCII payload for the ping.
                        string data = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
                        byte[] buffer = Encoding.ASCII.GetBytes(data);
                        string ipAddress = "";
                        try
                        {
                            if (this.communicationWrapper == null)
                            {
                                this.communicationWrapper = new DRAVEVIO.PCM.Communication.PCMCommunicationWrapper();
                            }
                        }
                        catch { }
                        try
                        {
                            // The wrapper's selected address is preferred; the node's IP property
                            // is the fallback.
                            ipAddress = this.communicationWrapper.GetSelectedIPAddress(this.iedNavigatorStructureObject);
                        }
                        catch
                        {
                            new PCMToolMessage("Getting active IP address from communication wrapper failed.", Category.Trace);
                        }
                        if (String.IsNullOrEmpty(ipAddress))
                        {
                            if (this.iedNavigatorStructureObject.Dso.HasProperty("IP"))
                                ipAddress = (string)this.iedNavigatorStructureObject.Dso.GetPropertyValue("IP");
                        }
                        if (!String.IsNullOrEmpty(ipAddress))
                        {
                            // Two attempts with a 1500 ms timeout each, so an unreachable device
                            // costs about 3 seconds.
                            for (int repeats = 0; repeats < 2; repeats++)
                            {
                                PingReply pingReply = sender.Send(ipAddress, 1500, buffer);
                                if (pingReply.Status == IPStatus.Success)
                                {
                                    success = true;
                                    break;
                                }
                            }
                            if (!success)
                                new PCMToolMessage("No physical connection or wrong address.", Category.Trace);
                        }
                        else
                        {
                            new PCMToolMessage("Can't find IP address.", Category.Trace);
                            success = false;
                        }

                    }
                    catch (Exception exc)
                    {
                        new PCMToolMessage("Pinging the device failed. " + exc.Message, Category.Trace);
                        success = false;
                    }
                }
                try
                {
                    if (success)
                    {
                        // Makes BeginSession skip reserving edit group 1, which keeps this query
                        // short. The flag is cleared again below on every path.
                        this.activeSGQueryOnGoing = true;
                        this.BeginSession(iedNavigatorStructureObject);
                        if (this.isOnline)
                        {
                            success = true;
                        }
                        else
                        {
                            if (this.communicationWrapper != null)
                                this.communicationWrapper.EndSession();

                            success = false;
                            new PCMToolMessage("BeginSession failed when getting active setting group. " +
                                "Most propably wrong IED name.", Category.Trace);
                                
                        }
                    }
                }
                catch(Exception exc)
                {
                    if (this.communicationWrapper != null)
                        this.communicationWrapper.EndSession();
                    new PCMToolMessage("BeginSession failed when getting active setting group. " + exc.Message, Category.Trace);
                    success = false;
                }
                
                this.activeSGQueryOnGoing = false;

                if (success)
                {
                    // A failed read returns -1, which becomes the string -1 and is treated as
                    // offline below.
                    value = this.ReadActiveSettingGroup().ToString();
                    if (this.communicationWrapper != null)
                        this.communicationWrapper.EndSession();
                }
            }

            // Set online flag for this IED
            try
            {
                // Example: a read of 2 sets isOnline and returns 2. An empty value or -1 marks the
                // device offline and falls through to the data server.
                if(!String.IsNullOrEmpty(value) && value != "-1")
                {
                    // Success, IED was online
                    this.isOnline = true;
                    return Convert.ToInt32(value);
                }
                else
                {
                    // Fail, IED was not online.
                    this.isOnline = false;
                }
            }
            catch
            {
            }

            // Because of restrictions of API interfaces this intances ParametersDispatcher is re-created
            // every time value is read including the instances iParameterDataServer... Reason can be e.g.
            // NES and nso not in sync and iParameterDataServer fails..

            this.kernel = this.iedNavigatorStructureObject.Kernel;
            object service = null;
            try
            {
                // The data server is looked up again on each fallback. A missing service is
                // logged, and the server stored earlier, if any, is used.
                service = this.kernel.GetServiceTool("ParameterDataServer");
            }
            catch { }
            if (service != null)
                this.iParameterDataServer = (IParameterDataServer)service;
            else
            {
                string debugHelper = resourceManager.GetString("dataServerLoadfailure");
                new PCMToolMessage(debugHelper, Category.Error);
            }

            IEditedParameter editedParameter = null;
            try
            {
                // Any exception here leaves editedParameter null, and the next check returns -1.
                editedParameter = this.iParameterDataServer.GetEditedParameter(
                   this.iedNavigatorStructureObject, param, true);
            } catch {}

            try
            {
                if (editedParameter == null)
                    return -1;
            } catch {}
            try
            {
                if (editedParameter.GetValue() == null)
                    return -1;
            }
            catch{}

            int debugValue = -1;
            try
            {
                // A cached value that is not an integer returns -1.
                debugValue = Convert.ToInt32(editedParameter.GetValue());
            }
            catch
            {
                return -1;
            }
            return debugValue;
        }
        #endregion //GetActiveSettingGroup

        #region HasSettingGroups
        /// <summary>
        /// Always throws NotImplementedException, whose message points to another interface for
        /// setting-group data.
        /// </summary>
        public bool HasSettingGroups(IPCMNavigatorStructureObject nso)
        {
            throw new NotImplementedException("ConnPack implements the IPCMSettingGroupTypeData interface which makes this method obsolete.");
        }
        #endregion //HasSettingGroups

        #region SettingGroupChanged event
        /// <summary>
        /// Declaration of the event.
        /// </summary>
        public event DRAVEVIO.PCM.PCMInterfaces.Tools.PST.SettingGroupSelectionEventHandler SettingGroupChanged;

        /// <summary>
        /// Run the eventhandler that is registered to this event.
        /// </summary>
        /// <param name="e">Eventdescriptor</param>
        protected virtual void OnSettingGroupChanged(EventArgs e)
        {
            // The delegate takes no arguments, so e is not passed on.
            if (SettingGroupChanged != null)
            {
                SettingGroupChanged();
            }
        }
        #endregion //SettingGroupChanged event

        #region SettingGroupsInUse
        /// <summary>
        /// Gives the number of setting groups from the order code: 4 by default, 6 when the 18th
        /// character compares at or after D. For example, C gives 4, and D or E gives 6. A missing
        /// IED node, a missing property or a short order code keeps 4.
        /// </summary>
        public int SettingGroupsInUse()
        {
            int settingGrp = 4;
            try
            {
                if (this.iedNavigatorStructureObject != null)
                {
                    if (this.iedNavigatorStructureObject.Dso.HasProperty("OrderCode"))
                    {
                        string version = ((string)this.iedNavigatorStructureObject.Dso.GetPropertyValue("OrderCode")).Substring(17, 1);
                        if (version.CompareTo("D") >= 0)
                            settingGrp = 6;
                    }
                }
            }
            catch { }

            return settingGrp;
        }
        #endregion //SettingGroupsInUse

        #region GetParentIEDNso
        /// <summary>
        /// Walks up from the given node until it reaches an IED or ProIED node and returns it; a
        /// node that already is one is returned as is. Reaching the top, a Communication node or
        /// any exception returns null.
        /// </summary>
        private static DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject GetParentIEDNso(IPCMNavigatorStructureObject selectedNso)
        {

            DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject iedNso = selectedNso;
            try
            {
                while (!(iedNso.Dso.DataStructureObjectType == DataStructureObjectType.IED) &&
                    !(iedNso.Dso.DataStructureObjectType == DataStructureObjectType.ProIED))
                {
                    iedNso = iedNso.GetParent();
                    if (iedNso == null || iedNso.Dso.DataStructureObjectType == DataStructureObjectType.Communication)
                    {
                        iedNso = null;
                        break;
                    }
                    
                }
            }
            catch
            {
                iedNso = null;
            }
            return iedNso;
        }
        #endregion //GetParentIEDNso

        #region IsParentVLDialup
        /// <summary>
        /// Walks up to the nearest VoltageLevel node and returns true only when its ConnectionType
        /// property is Dialup. No voltage level, a Communication node on the way, a missing
        /// property or any exception during the walk gives false.
        /// </summary>
        private Boolean IsParentVLDialup(IPCMNavigatorStructureObject selectedNso)
        {

            DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject vlNso = selectedNso;
            try
            {
                while (!(vlNso.Dso.DataStructureObjectType == DataStructureObjectType.VoltageLevel))
                {
                    vlNso = vlNso.GetParent();
                    if (vlNso == null || vlNso.Dso.DataStructureObjectType == DataStructureObjectType.Communication)
                    {
                        vlNso = null;
                        break;
                    }

                }
            }
            catch
            {
                vlNso = null;
            }
            if (vlNso != null)
            {
                if (vlNso.Dso != null)
                if (vlNso.Dso.DataStructureObjectType == DataStructureObjectType.VoltageLevel)
                {
                    if (vlNso.Dso.HasProperty("ConnectionType"))
                        if ((Connection)vlNso.Dso.GetPropertyValue("ConnectionType") == Connection.Dialup)
                            return true;
                        else
                            return false;
                }
            }
            return false;
        }
        #endregion //IsParentVLDialup

        #region IsObjectRDForCommunication
        /// <summary>
        /// Determines first that the IED (parent Nso) has IP and has BRCBs and/or URCBs for the
        /// client connection, e.g. in structure Control and Process.
        /// </summary>
        /// <returns></returns>
        private Boolean IsObjectRDForCommunication()
        {
            // Get the RD objects dso
            DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructure[] structures = this.iedNavigatorStructureObject.Kernel.Navigator.GetStructures();
            // The node counts as ready when two conditions hold: it belongs to the data-item-list
            // structure and that structure holds an object for it, and it has a non-empty IP
            // property. Anything missing or throwing gives false.
            DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructure dataItemListStructure = null;
            foreach (IPCMNavigatorStructure structure in structures)
            {
                if (structure.StructureType.Equals(DataStructureType.DataItemList))
                {
                    dataItemListStructure = structure;
                    break;
                }
            }

            bool rdObjectAvailable = false;
            // Check if BRCB/URCB exists
            try
            {
                if (((DRAVEVIO.PCM.Data.DataStructureObject)this.iedNavigatorStructureObject.Dso).DataStructureTypeCollection.Contains(DataStructureType.DataItemList))
                {
                    if (dataItemListStructure.GetObject(this.iedNavigatorStructureObject.Dso) != null)
                        rdObjectAvailable = true;
                }
                else
                    rdObjectAvailable = false;
            }
            catch
            {
                rdObjectAvailable = false;
            }

            if (rdObjectAvailable)
            {
                // Try also to get data from IED, just in case
                try
                {
                    if (this.iedNavigatorStructureObject.Dso.HasProperty("IP"))
                    {
                        string ip = "";
                        ip = (string)this.iedNavigatorStructureObject.Dso.GetPropertyValue("IP");
                        if (!String.IsNullOrEmpty(ip))
                            return true;
                    }
                }
                catch{}
            }

            return false;

        }
        #endregion //IsObjectRDForCommunication

        /// <summary>
        /// Ends any open session, swallowing errors, and drops the references to the wrapper, node,
        /// data server and kernel. A later BeginSession creates a new wrapper.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (this.communicationWrapper != null)
                    this.communicationWrapper.EndSession();
            }
            catch { }

            this.communicationWrapper = null;
            this.iedNavigatorStructureObject = null;
            this.iParameterDataServer = null;
            this.kernel = null;
        }


        /// <summary>
        /// When true, CommitSettingGroup and Exit replace their dialogs with log messages or
        /// default answers, and Exit throws store failures instead of showing them.
        /// </summary>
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

        #region StartParameterReadJob with parameter list
        /// <summary>
        /// The two-argument read job plus type information. parameterList[i] describes
        /// description[i], so parameterList must be at least as long as description. Two-choice
        /// enumeration or boolean items are registered for the True/False to 1/0 conversion, and
        /// IP-formatted items for the leading-zero cleanup in ExternalJobReadyEvent. Unlike the
        /// two-argument overload, it does not update readBack.
        /// </summary>
        public void StartParameterReadJob(DRAVEVIO.PCM.PCMInterfaces.Communication.PCMParameterDescription[] description,
            DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobControl jobControl, IEditedParameter[] parameterList)
        {
            List<IEC61850ParameterDescription> IEC61850desc = new List<IEC61850ParameterDescription>();
            this.readSGParameters = new List<string>();
            this.readAllParameters = new List<IEC61850ParameterDescription>();
            Dictionary<string, int> paramPerDic = new Dictionary<string, int>();
            Dictionary<string, int> paramCountDic2 = new Dictionary<string, int>();
            Dictionary<string, int> paramCountDic = new Dictionary<string, int>();
            this.readWriteOrderDic = new Dictionary<int, int>();
            Boolean isDialup = false;
            try
            {
                isDialup = this.IsParentVLDialup(this.iedNavigatorStructureObject);
            }
            catch { }
            this.communicationWrapper.RetryCount = 3;
            this.communicationWrapper.RetryDelay = 500;
            this.communicationWrapper.Timeout = 1000;
            if (isDialup)
            {
                this.communicationWrapper.RetryCount = 3;
                this.communicationWrapper.RetryDelay = 1000;
                this.communicationWrapper.Timeout = 6000;
            }
            this.readParametersCounter = 0;
            // The boolean list is rebuilt for each job; ipParameterList only grows, and duplicate
            // names are skipped.
            this.possibleBooleanParameterList.Clear();
            for (int i = 0; i < description.Length; i++)
            {
                IEC61850ParameterDescription descToAdd = new IEC61850ParameterDescription();
                // Create one new here because can't cast up.
                IEC61850ParameterDescription descItem = new IEC61850ParameterDescription();

                descItem.Name = description[i].Name;
                descItem.FunctionalConstrait = ConPackUtilities.ConPackUtilities.GetFunctionalConstraint(description[i].Name, false, iedNavigatorStructureObject);
                descItem.Value = null;

                // In format "LD0.NSAPTMPGGIO1.SetVal.mag.f.SG_[1-6]" for SG mms object
                if (description[i].Name.Length > 5 && String.Compare(description[i].Name.Substring(description[i].Name.Length - 5, 4), "_SG_", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    readSGParameters.Add(description[i].Name);
                }
                else
                {
                    // Add to normal parameter list
                    IEC61850desc.Add(descItem);
                }
                this.readAllParameters.Add(descItem);

                if (!paramCountDic.ContainsKey(description[i].Name))
                    paramCountDic.Add(description[i].Name, i);
                else
                {
                    if (paramCountDic2.ContainsKey(description[i].Name))
                    {
                        paramCountDic2[description[i].Name] += 1;
                        paramCountDic.Add(description[i].Name + "_" + paramCountDic2[description[i].Name], i);
                    }
                    else
                    {
                        paramCountDic2.Add(description[i].Name, 1);
                        paramCountDic.Add(description[i].Name + "_1", i);
                    }
                }

                // Two-choice parameters may come back as boolean values
                if (parameterList[i].TypeData.Type == ParameterType.Enumeration ||
                    parameterList[i].TypeData.Type == ParameterType.Boolean)
                {
                    // Exactly two value choices make an item a boolean candidate.
                    if (parameterList[i].TypeData.ValueChoice.Length == 2)
                        this.possibleBooleanParameterList.Add(description[i].Name);
                }

                // IP address parameters
                if (!String.IsNullOrEmpty(parameterList[i].TypeData.Format) &&
                    String.Compare(parameterList[i].TypeData.Format, "##0.##0.##0.##0", StringComparison.InvariantCulture) == 0)
                {
                    if (!this.ipParameterList.Contains(description[i].Name))
                        this.ipParameterList.Add(description[i].Name);
                }
            }

            // Populate readPerDic (param count dictionary) 
            foreach (string paramName in paramCountDic2.Keys)
            {
                paramPerDic.Add(paramName, 0);
            }

            // Populate readWriteOrderDic.
            int readOrder = 0;
            foreach (IEC61850ParameterDescription desc in IEC61850desc)
            {
                if (paramPerDic.ContainsKey(desc.Name))
                {
                    if (paramPerDic[desc.Name] > 0)
                    {
                        readWriteOrderDic.Add(readOrder, paramCountDic[desc.Name + "_" + paramPerDic[desc.Name]]);
                        paramPerDic[desc.Name] += 1;
                    }
                    else
                    {
                        paramPerDic[desc.Name] = 1;
                        readWriteOrderDic.Add(readOrder, paramCountDic[desc.Name]);
                    }
                }
                else
                    readWriteOrderDic.Add(readOrder, paramCountDic[desc.Name]);
                readOrder++;
            }
            foreach (string name in this.readSGParameters)
            {
                if (paramPerDic.ContainsKey(name))
                {
                    if (paramPerDic[name] > 0)
                    {
                        readWriteOrderDic.Add(readOrder, paramCountDic[name + "_" + paramPerDic[name]]);
                        paramPerDic[name] += 1;
                    }
                    else
                    {
                        paramPerDic[name] = 1;
                        readWriteOrderDic.Add(readOrder, paramCountDic[name]);
                    }
                }
                else
                    readWriteOrderDic.Add(readOrder, paramCountDic[name]);
                readOrder++;
            }

            // Create array out of the list
            DRAVEVIO.PCM.PCMInterfaces.Communication.IEC61850ParameterDescription[] descriptions = IEC61850desc.ToArray();

            try
            {
                if (this.readSGParameters.Count == 0)
                    this.readSGParameters = null;
            }
            catch { }

            // if there are no parameters read other than Setting Group parameters...
            if (descriptions == null || descriptions.Length == 0)
            {
                this.StartReading();
            }
            else
            {
                this.communicationWrapper.PCMParameterJobReadyEventHandler =
                    new DRAVEVIO.PCM.Communication.PCMParameterJobReadyEvent(ExternalJobReadyEvent);
                this.communicationWrapper.PCMParameterJobStatusEventHandler =
                    new DRAVEVIO.PCM.Communication.PCMParameterJobStatusEvent(ExternalStatusEvent);

                // Start parameter job
                this.communicationWrapper.StartParameterReadJob(descriptions, jobControl);
            }
        }
        #endregion //StartParameterReadJob with parameter list

        #region StartParameterWriteJob with parameter list
        /// <summary>
        /// The write job with type information. IP-formatted values are cleaned before sending.
        /// Setting-group items are sorted by group number, 1 to 6, after the normal items, so
        /// ReadSGParameters switches the edit group at most once per group. paramWritten is reset
        /// so that only writes completed from here on trigger the store prompt.
        /// </summary>
        public void StartParameterWriteJob(DRAVEVIO.PCM.PCMInterfaces.Communication.PCMParameterDescription[] description,
            DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobControl jobControl, IEditedParameter[] parameterList)
        {
            // Setting group parameters are written group by group
            List<IEC61850ParameterDescription> sg1Parameters = new List<IEC61850ParameterDescription>();
            List<IEC61850ParameterDescription> sg2Parameters = new List<IEC61850ParameterDescription>();
            List<IEC61850ParameterDescription> sg3Parameters = new List<IEC61850ParameterDescription>();
            List<IEC61850ParameterDescription> sg4Parameters = new List<IEC61850ParameterDescription>();
            List<IEC61850ParameterDescription> sg5Parameters = new List<IEC61850ParameterDescription>();
            List<IEC61850ParameterDescription> sg6Parameters = new List<IEC61850ParameterDescription>();
            List<IEC61850ParameterDescription> IEC61850desc = new List<IEC61850ParameterDescription>();
            readSGParameters = new List<string>();
            readAllParameters = new List<IEC61850ParameterDescription>();
            Dictionary<string, int> readPerDic = new Dictionary<string, int>();
            Dictionary<string, int> paramCountDic2 = new Dictionary<string, int>();
            Dictionary<string, int> paramCountDic = new Dictionary<string, int>();
            this.readWriteOrderDic.Clear();
            Boolean isDialup = false;
            try
            {
                isDialup = this.IsParentVLDialup(this.iedNavigatorStructureObject);
            }
            catch { }
            this.communicationWrapper.RetryCount = 3;
            this.communicationWrapper.RetryDelay = 500;
            this.communicationWrapper.Timeout = 1000;
            if (isDialup)
            {
                this.communicationWrapper.RetryCount = 3;
                this.communicationWrapper.RetryDelay = 1000;
                this.communicationWrapper.Timeout = 6000;
            }
            this.readParametersCounter = 0;
            this.possibleBooleanParameterList.Clear();
            for (int i = 0; i < description.Length; i++)
            {
                int settingGroup = 0;
                IEC61850ParameterDescription descToAdd = new IEC61850ParameterDescription();
                // Create one new here because can't cast up.
                IEC61850ParameterDescription descItem = new IEC61850ParameterDescription();

                descItem.Name = description[i].Name;
                descItem.FunctionalConstrait = ConPackUtilities.ConPackUtilities.GetFunctionalConstraint(description[i].Name, true, iedNavigatorStructureObject);
                descItem.Value = description[i].Value;

                // IP address parameters are written without leading zeros
                if (!String.IsNullOrEmpty(parameterList[i].TypeData.Format) &&
                    String.Compare(parameterList[i].TypeData.Format, "##0.##0.##0.##0", StringComparison.InvariantCulture) == 0)
                {
                    // Cleaned before sending; IP-formatted items need a non-null value for this
                    // ToString().
                    descItem.Value = ConPackUtilities.ConPackUtilities.CleanIPAddressLeadingZeros(description[i].Value.ToString());
                    if (!this.ipParameterList.Contains(description[i].Name))
                        this.ipParameterList.Add(description[i].Name);
                }

                // In format "LD0.NSAPTMPGGIO1.SetVal.mag.f.SG_[1-6]" for SG mms object
                if (description[i].Name.Length > 5 && String.Compare(description[i].Name.Substring(description[i].Name.Length - 5, 4), "_SG_", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    readSGParameters.Add(description[i].Name);
                    // The group comes from the last character, so _SG_4 goes to sg4Parameters. A
                    // number outside 1 to 6 goes to none of the lists.
                    settingGroup = Convert.ToInt32(descItem.Name.Substring(descItem.Name.Length - 1));
                    if (settingGroup == 1)
                        sg1Parameters.Add(descItem);
                    else if (settingGroup == 2)
                        sg2Parameters.Add(descItem);
                    else if (settingGroup == 3)
                        sg3Parameters.Add(descItem);
                    else if (settingGroup == 4)
                        sg4Parameters.Add(descItem);
                    else if (settingGroup == 5)
                        sg5Parameters.Add(descItem);
                    else if (settingGroup == 6)
                        sg6Parameters.Add(descItem);
                }
                else
                {
                    // Add to normal parameter list
                    IEC61850desc.Add(descItem);
                    // Unlike the other job methods, only normal items go into readAllParameters
                    // here; the grouped setting-group items are appended after the loop.
                    this.readAllParameters.Add(descItem);
                }

                if (!paramCountDic.ContainsKey(description[i].Name))
                    paramCountDic.Add(description[i].Name, i);
                else
                {
                    if (paramCountDic2.ContainsKey(description[i].Name))
                    {
                        paramCountDic2[description[i].Name] += 1;
                        paramCountDic.Add(description[i].Name + "_" + paramCountDic2[description[i].Name], i);
                    }
                    else
                    {
                        paramCountDic2.Add(description[i].Name, 1);
                        paramCountDic.Add(description[i].Name + "_1", i);
                    }
                }

                // Two-choice parameters may come back as boolean values
                if (parameterList[i].TypeData.Type == ParameterType.Enumeration ||
                    parameterList[i].TypeData.Type == ParameterType.Boolean)
                {
                    if (parameterList[i].TypeData.ValueChoice.Length == 2)
                        this.possibleBooleanParameterList.Add(description[i].Name);
                }
            }

            // Setting group parameters after the normal ones, ordered by setting group
            this.readAllParameters.AddRange(sg1Parameters);
            this.readAllParameters.AddRange(sg2Parameters);
            this.readAllParameters.AddRange(sg3Parameters);
            this.readAllParameters.AddRange(sg4Parameters);
            this.readAllParameters.AddRange(sg5Parameters);
            this.readAllParameters.AddRange(sg6Parameters);
            // Rebuilt from the sorted tail of readAllParameters, so the setting-group names and
            // their positions in readWriteOrderDic follow group order. Example: a request of
            // A_SG_2, B, C_SG_1 becomes B, C_SG_1, A_SG_2, mapping positions 0, 1 and 2 to caller
            // indexes 1, 2 and 0. An item whose group was outside 1 to 6 drops out here.
            this.readSGParameters = this.readAllParameters.GetRange(IEC61850desc.Count, this.readAllParameters.Count - IEC61850desc.Count).ConvertAll(d => d.Name);

            // Populate readPerDic (param count dictionary) 
            foreach (string paramName in paramCountDic2.Keys)
            {
                readPerDic.Add(paramName, 0);
            }

            // Populate readWriteOrderDic.
            int readOrder = 0;
            foreach (IEC61850ParameterDescription desc in IEC61850desc)
            {
                if (readPerDic.ContainsKey(desc.Name))
                {
                    if (readPerDic[desc.Name] > 0)
                    {
                        readWriteOrderDic.Add(readOrder, paramCountDic[desc.Name + "_" + readPerDic[desc.Name]]);
                        readPerDic[desc.Name] += 1;
                    }
                    else
                    {
                        readPerDic[desc.Name] = 1;
                        readWriteOrderDic.Add(readOrder, paramCountDic[desc.Name]);
                    }
                }
                else
                    readWriteOrderDic.Add(readOrder, paramCountDic[desc.Name]);
                readOrder++;
            }
            foreach (string name in this.readSGParameters)
            {
                if (readPerDic.ContainsKey(name))
                {
                    if (readPerDic[name] > 0)
                    {
                        readWriteOrderDic.Add(readOrder, paramCountDic[name + "_" + readPerDic[name]]);
                        readPerDic[name] += 1;
                    }
                    else
                    {
                        readPerDic[name] = 1;
                        readWriteOrderDic.Add(readOrder, paramCountDic[name]);
                    }
                }
                else
                    readWriteOrderDic.Add(readOrder, paramCountDic[name]);
                readOrder++;
            }

            try
            {
                if (this.readSGParameters.Count == 0)
                    this.readSGParameters = null;
            }
            catch { }

            // Create array out of the list
            DRAVEVIO.PCM.PCMInterfaces.Communication.IEC61850ParameterDescription[] descriptions = IEC61850desc.ToArray();

            this.sendFlag = true;
            this.paramWritten = false;

            // if there are no parameters written other than Setting Group parameters...
            if (descriptions == null || descriptions.Length == 0)
            {
                // Only setting-group items: the Reader thread starts the grouped writes through
                // ExternalJobReadyEvent.
                this.StartReading();
            }
            else
            {
                new PCMToolMessage("Passing following parameters to communicationWrapper:", Category.Trace);
                foreach (IEC61850ParameterDescription desc in descriptions)
                {
                    new PCMToolMessage("Name: " + desc.Name + ", Desc: " + desc.Description + ", Value:" + desc.Value.ToString(), Category.Trace);
                    new PCMToolMessage("Setting Group parameters were not included in listing.", Category.Trace);
                }
                this.communicationWrapper.PCMParameterJobReadyEventHandler =
                    new DRAVEVIO.PCM.Communication.PCMParameterJobReadyEvent(ExternalJobReadyEvent);
                this.communicationWrapper.PCMParameterJobStatusEventHandler =
                    new DRAVEVIO.PCM.Communication.PCMParameterJobStatusEvent(ExternalStatusEvent);

                // Start parameter job
                this.communicationWrapper.StartParameterWriteJob(descriptions, jobControl);
            }
        }
        #endregion //StartParameterWriteJob with parameter list
        #endregion //IPCMParameterDispatcher_v11 Members

        #region FI Specific internal helper values
        /// <summary>
        /// Always false: this dispatcher reports no function-specific setting groups.
        /// </summary>
        public bool HasFunctionSpecificSettingGroups()
        {
            return false;
        }

        /// <summary>
        /// Used to map possible Boolean param names to values which were gotten from 
        /// IEC61850ParameterDescription's value -field without type info.
        /// </summary>
        private List<string> possibleBooleanParameterList = new List<string>();

        /// <summary>
        /// Names of IP-formatted items collected by the parameter-list overloads.
        /// ExternalJobReadyEvent cleans leading zeros from their returned values, and the list is
        /// never cleared.
        /// </summary>
        private List<string> ipParameterList = new List<string>();

        /// <summary>
        /// True only while GetActiveSettingGroup calls BeginSession, which then skips reserving
        /// edit group 1.
        /// </summary>
        private bool activeSGQueryOnGoing = false;

        /// <summary>
        /// To ease translations.
        /// </summary>
        private static ResourceManager resourceManager = new ResourceManager("ParameterDispatcher.Dyn_ParameterDispatcher",
            System.Reflection.Assembly.GetExecutingAssembly());

        /// <summary>
        /// Caption string.
        /// </summary>
        private string caption = "Settings";

        /// <summary>
        /// Position of the next status callback. ExternalStatusEvent and ReadSGParameters advance
        /// it, RetryParameterJob moves it back, and each job method resets it.
        /// </summary>
        private int readParametersCounter = 0;
        /// <summary>
        /// DateTime ticks of the last commit after a write. It is 0 until then, which makes any
        /// first read count as not a read-back.
        /// </summary>
        private long lastWriteMoment = 0;
        /// <summary>
        /// True when a read job starts within 5 seconds of that commit.
        /// </summary>
        private bool readBack = false;
    #endregion //FI Specific internal helper values
    }
}
