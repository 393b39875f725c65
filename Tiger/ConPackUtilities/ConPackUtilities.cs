using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.FTPHelper;
using DRAVEVIO.PCM.PCMInterfaces;
using System.Runtime.Serialization;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// this struct holds information about the used configuration
    /// </summary>
    [DataContractAttribute]
    public struct EstimationResults
    {
        /// <summary>
        /// The mean execution time of the over all desired executions.
        /// </summary>
        [DataMember]
        public int meanET; //[Exec]

        /// <summary>
        /// The maximum execution time ot one task.
        /// </summary>
        [DataMember]
        public int maxET; //[s]

        /// <summary>
        /// The total execution time, the sume of all executions.
        /// </summary>
        [DataMember]
        public int totalET; //[s]

        /// <summary>
        /// The calculated margin of all tasks. total execution time * margin is the maximum load.
        /// </summary>
        [DataMember]
        public int margin; //[Exec]

        /// <summary>
        /// The maximum recommended load for the device.
        /// </summary>
        [DataMember]
        public int maxLoad; //[s]

        /// <summary>
        /// The percentage of the utility values relative to the hardware limits.
        /// </summary>
        [DataMember]
        public int hwLimit; //[Exec]

        /// <summary>
        /// The maximum validation time out of all tasks. Using the pessemist approach.
        /// </summary>
        [DataMember]
        public int validation;
        
        /// <summary>
        /// The percentage load of CPU
        /// </summary>
        [DataMember]
        public double percentage;
    }

    #region Support definitions and implementations

    /// <summary>
    /// <para><c>IProgressReportingDispatcher</c> simply calls for an event based 
    /// progress update signaling system.</para>
    /// </summary>
    public interface IProgressReportingDispatcher
    {
        /// <summary>
        /// <para>Event is to be raised by report dispatcher (typically  
        /// worker thread) in order to report progress state to any 
        /// registered event receivers.</para>
        /// </summary>
        event EventHandler<ReportProgressEventArgs> ReportProgressEvent;
    }

    /// <summary>
    /// <para><c>IProgressPresenter</c> calls for a show progress event based
    /// receiving and user reporting system.</para>
    /// </summary>
    public interface IProgressPresenter
    {
        /// <summary>
        /// <para>Event is to be raised by a UI (or similar) in order to present
        /// progress state to the end user.</para>
        /// </summary>
        event EventHandler<ShowProgressEventArgs> ShowProgressEvent;
    }

    #endregion Support definitions and implementations

    /// <summary>
    /// constainter class for static member variables and functions.
    /// </summary>
    public static class KnownParameters
    {
        /// <summary>
        /// Reference to ordering number.
        /// </summary>
        public const string OrderingNumber = @"LD0.LPHD1.PhyNam.eOrdNum";

        /// <summary>
        /// Reference to ordering number in IEC61850-edition 2.
        /// </summary>
        public const string OrderingNumber_ed2 = @"LD0.LPHD1.OrdNum.stVal";

        /// <summary>
        /// Reference to the software revision.
        /// </summary>
        public const string SoftwareRevision = @"LD0.LPHD1.PhyNam.swRev";
    }
}

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils
{
    /// <summary>
    /// <para><c>NoValueBehavior</c> states the behavior a certain parameter
    /// will have if the query for the associated value fails.</para>
    /// </summary>
    public enum NoValueBehavior
    {
        /// <summary>
        /// <para>Throw an exception.</para>
        /// </summary>
        Throw,
        /// <summary>
        /// <para>Return a null reference (void).</para>
        /// </summary>
        ReturnNull,
        /// <summary>
        /// <para>Return a default value (0 or similar).</para>
        /// </summary>
        ReturnDefault
    }
}

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.FTPHelper
{
    /// <summary>
    /// The FtpHelper interface, building the parts needed in the IREC software tools
    /// </summary>
    public interface IFtpHelper : IDisposable
    {
        /// <summary>
        /// Update information event for progression of drop/read processes.
        /// </summary>
        event EventHandler<UpdateEventEventArgs> OnUpdateEvent;

        /// <summary>
        /// Creates and connects to the specified host. User name and password will be retrived from PCM system if not supplied (empty)
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="host"></param>
        /// <param name="userName"></param>
        /// <param name="passWord"></param>
        /// <param name="dispatcher"></param>
        /// <param name="silentMode"></param>
        /// <returns></returns>
        bool CreateAndConnect(IPCMNavigatorStructureObject nso, string host, ref string userName, ref string passWord, ConPackUtilities.ConnPackDispatcher dispatcher, bool silentMode);

        /// <summary>
        /// Reads a specific file (full path)
        /// </summary>
        /// <param name="remote"></param>
        /// <param name="local"></param>
        /// <returns></returns>
        bool ReadFileFromIed(string remote, string local);

        /// <summary>
        /// Writes a specific file (full path)
        /// </summary>
        /// <param name="remote"></param>
        /// <param name="local"></param>
        /// <returns></returns>
        bool WriteFileToIed(string remote, string local);

        /// <summary>
        /// Changes the "current" active directory to specified dirName
        /// </summary>
        /// <param name="dirName"></param>
        /// <returns></returns>
        bool ChangeDirectory(string dirName);

        /// <summary>
        /// Creates the directory specified by dirName in the "current" active directory
        /// </summary>
        /// <param name="dirName"></param>
        /// <returns></returns>
        bool CreateDirectory(string dirName);

        /// <summary>
        /// Deletes the specified file
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        bool DeleteFile(string fileName);

        /// <summary>
        /// Retrives the list of files in the current active directory. 
        /// </summary>
        /// <param name="fileNameMask"></param>
        /// <returns></returns>
        List<string> GetFileList(string fileNameMask);

        /// <summary>
        /// Closes the current connection
        /// </summary>
        /// <returns></returns>
        bool Close();
    }
}
