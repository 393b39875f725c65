// Stand-in for the PCM host's parameter job types (DRAVEVIO.PCM.PCMInterfaces.Communication): parameter
// descriptions, job and reservation statuses, IED status; every spelling the packages use.
namespace DRAVEVIO.PCM.PCMInterfaces.Communication
{
    public class PCMParameterDescription
    {
        public PCMParameterDescription() { }
        public PCMParameterDescription(string name, object value) { Name = name; Value = value; }
        public string Name { get; set; }
        public object Value { get; set; }
        public ParameterJobStatus Status { get; set; }
        public string Description { get; set; }
        public override string ToString() { return Name + "=" + Value; }
    }

    /// <summary>A parameter of an IEC 61850 device with its functional constraint.</summary>
    public class IEC61850ParameterDescription : PCMParameterDescription
    {
        public IEC61850ParameterDescription() { }
        public IEC61850ParameterDescription(string name, string functionalConstraint) : base(name, null) { FunctionalConstrait = functionalConstraint; }
        public IEC61850ParameterDescription(string name, object value, ParameterJobStatus status, string functionalConstraint) : base(name, value)
        {
            Status = status; FunctionalConstrait = functionalConstraint;
        }
        public string FunctionalConstrait { get; set; }
    }

    public enum ParameterJobStatus
    {
        Unspecified, Pending, InProgress, Executing, Processing, Progress, Requested, WriteReady, Successful, Success,
        Normal, Failed, Aborted, Timeout, Stopped, Skipped, Disturb, CommunicationError, ErrorTransmission,
        LoadFailed, uploading,
        Completed = Successful, Ready = Successful
    }

    public delegate void ParameterJobReadyEventHandler(ParameterJobStatus status, PCMParameterDescription[] description);
    public delegate void ParameterJobStatusEventHandler(ParameterJobStatus status, PCMParameterDescription[] description, int index, int count);

    public enum ParameterJobControl { None, ReportProgress, SyncNoSubstitution }

    public enum ReservationStatus { AlwaysAvailable, Refused, Offline, TypeNotSupported }

    public class PCMReservationInfo
    {
        public PCMReservationInfo() { }
        public PCMReservationInfo(ReservationStatus status) { Status = status; }
        public ReservationStatus Status { get; set; }
    }

    /// <summary>Thrown by a dispatcher's BeginSession when the session cannot start.</summary>
    public class BeginSessionCancelledException : System.Exception { }

    public enum IEDStatus { Unknown, Offline, Starting, Online, Ready, Reserved, Download, Updating }
}
