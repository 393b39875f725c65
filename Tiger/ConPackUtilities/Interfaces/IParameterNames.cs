/*
 * Every member is get-only, so a caller reads the reference strings from whichever implementation
 * it holds and cannot change them. Most members give a single reference. The five array members
 * (DstParameters, LctMainHardwareInfoSource, DisturbanceRecordDescriptions, SPCDescriptions,
 * LEDDescriptions) each give several.
 */
namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Interfaces
{
    /// <summary>
    /// MMS references of the IED parameters the package reads and writes; one implementation per
    /// SCL edition (ParameterNamesEd1, ParameterNamesEd2).
    /// </summary>
    public interface IParameterNames
    {
        string DebugParam { get; }
        /// <summary>
        /// Network addresses of the IED itself, followed by the primary and secondary SNTP server
        /// addresses.
        /// </summary>
        string IPAddress { get; }
        string IPSubnet { get; }
        string IPGateway { get; }
        string SNTPPrimaryIPAddress { get; }
        string SNTPSecondaryIPAddress { get; }
        /// <summary>
        /// Order and identity references, including the order code, revisions, dates, serial number
        /// and configuration name, read as a group when the IED is identified.
        /// </summary>
        string OrderCode { get; }
        string IEDSoftwareRevision { get; }
        string OrderCategory { get; }
        string BayName { get; }
        string RedundancyMode { get; }
        string CompositionCounter { get; }
        string IEDHardwareRevision { get; }
        string IEDType { get; }
        string IEDProductionDate { get; }
        string IEDSerialNumber { get; }
        string IEDSoftwareDate { get; }
        string IEDConfigurationName { get; }
        string IEDSoftwareNumber { get; }
        string UnitModsetVal { get; }
        string LocalRemModeStatus { get; }
        string RemoteUpdateEnabled { get; }
        string CommitSettingGroups { get; }
        string SelectRecording { get; }
        string ProtectionFunction { get; }
        string FaultNumber { get; }
        string NumberOfFaultRecords { get; }
        string ResetFaultRecords { get; }
        string ResetLoadProfileRecords { get; }
        string RemainingDisturbanceRecords { get; }
        string TechnicalKey { get; }
        string DistrurbanceRecorderId { get; }
        string SampledValuePhsAVoltage { get; }
        string SampledValuePhsBVoltage { get; }
        string SampledValuePhsCVoltage { get; }
        string SampledValuePhsNVoltage { get; }
        string ResetDevice { get; }
        string Language { get; }
        string SLDSymbolFormat { get; }
        string CompositionChanged { get; }
        string ResetCompositionChanged { get; }
        string ClearIndicationsAndLEDs { get; }
        /// <summary>
        /// One password reference per role, from viewer up to administrator, plus UAMPassword.
        /// </summary>
        string ViewerPassword { get; }
        string OperatorPassword { get; }
        string EngineerPassword { get; }
        string AdministratorPassword { get; }
        string UAMPassword { get; }
        string FrontPort { get; }
        string RearPort { get; }
        string ProductVersion { get; }
        /// <summary>
        /// The interface fixes no length for the array members, so a caller must take each array's
        /// length from the implementation it holds.
        /// </summary>
        string[] DstParameters { get; }
        string[] LctMainHardwareInfoSource { get; }
        string ArticleNumber { get; }
        string FirmwareRevision { get; }
        string ManufacturingDate { get; }
        string HwRevision { get; }
        string SerialNumber { get; }
        string TestDate { get; }
        string TesterID { get; }
        string MacAddress { get; }
        string EventsClear { get; }
        string SecondaryBootloader { get; }
        /// <summary>
        /// Operate and slope settings come in a plain set and in RET and REM sets. The sets are not
        /// symmetric: REM has EndSec1REM, while RET has only EndSec2RET.
        /// </summary>
        string HighOperate { get; }
        string LowOperate { get; }
        string HighOperateRET { get; }
        string LowOperateRET { get; }
        string SlopeSec2RET { get; }
        string SlopeSec3RET { get; }
        string EndSec2RET { get; }
        string HighOperateREM { get; }
        string LowOperateREM { get; }
        string SlopeSec2REM { get; }
        string SlopeSec3REM { get; }
        string EndSec1REM { get; }
        string EndSec2REM { get; }
        /// <summary>
        /// Description arrays for disturbance records, SPCs and LEDs, one reference per entry.
        /// </summary>
        string[] DisturbanceRecordDescriptions { get; }
        string[] SPCDescriptions { get; }
        string[] LEDDescriptions { get; }
    }
}
