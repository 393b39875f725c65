// Stand-in for the PCM host's logging categories (DRAVEVIO.PCM.Utility.Logging); every spelling the packages use.
namespace DRAVEVIO.PCM.Utility.Logging
{
    public enum Category
    {
        Error, ERROR, error, Warning, WARNING, Information, INFORMATION, information, Informational, Info, INFO,
        Debug, DEBUG, Trace, TRACE, Exception, exception, ExceptionError, Communication, Failure, Rise, Inspection,
        ErrorMessage, Critical, ControlledError, NORMAL, Normal, ADVANCED, Advanced, Basic, Expert, Diagnostic,
        ErrorRelatedToPCM, ICTTimeInfomation, Gen_Error, ALREADY_EXIST, CreateFBOnly, ErrorRelatedToFunctionality,
        Event, Default, User, log, OK, CFatal, Caching, ConPackUnit, Configuration, ConfigurationFileNotFound, Data,
        DevelopmentfInformation, ErrorHandling, ErrorMessagePCMTool, FAULT, FatalError, FatalException, General,
        INTERNAL_ERROR, Ignore, Message, MethodFailure, Monitor, NEW_PCM_ERROR, PCMToolError, PCMToolStatus,
        PCMToolWarning, Result, ShowInMessageBox, SystemInfo, ToolProgramming, UnHandledException, Utility, Verbose,
        Detailed, edit, event_warning, failure_warning, toolError
    }
}
