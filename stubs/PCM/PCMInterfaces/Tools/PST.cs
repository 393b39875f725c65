// Stand-in for the PCM host's parameter setting tool interfaces (DRAVEVIO.PCM.PCMInterfaces.Tools.PST): what a
// package's parameter dispatcher offers the host (sessions, read/write jobs, setting groups).
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.PST
{
    public delegate void SettingGroupSelectionEventHandler();

    public interface IPCMParameterDispatcher
    {
        void BeginSession(IPCMNavigatorStructureObject nso);
        void EndSession();
        void StartParameterReadJob(PCMParameterDescription[] description, ParameterJobControl jobControl);
        void StartParameterWriteJob(PCMParameterDescription[] description, ParameterJobControl jobControl);
        void StopParameterJob();
        void SkipParameterJob();
        void RetryParameterJob();
        PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject nso);
        event ParameterJobReadyEventHandler ParameterJobReadyEvent;
        event ParameterJobStatusEventHandler ParameterJobStatusEvent;
    }

    public interface IPCMParameterDispatcher_v11 : IPCMParameterDispatcher
    {
        void Exit();
        bool SilentMode { get; set; }
        void StartParameterReadJob(PCMParameterDescription[] description, ParameterJobControl jobControl, IEditedParameter[] parameterList);
        void StartParameterWriteJob(PCMParameterDescription[] description, ParameterJobControl jobControl, IEditedParameter[] parameterList);
    }

    public interface IPCMParameterDispatcher_v12 : IPCMParameterDispatcher_v11
    {
        int GetActiveSettingGroup(IPCMNavigatorStructureObject nso);
        bool HasSettingGroups(IPCMNavigatorStructureObject nso);
        int SettingGroupsInUse();
        event SettingGroupSelectionEventHandler SettingGroupChanged;
    }

    public interface IPCMParameterDispatcher_v13 : IPCMParameterDispatcher_v12
    {
        bool HasFunctionSpecificSettingGroups();
    }

    /// <summary>The object type hands out the parameter dispatcher of an IED.</summary>
    public interface IPCMParameterDispatcherBrokerWithIedNso
    {
        IPCMParameterDispatcher GetParameterDispatcher(IPCMNavigatorStructureObject nso);
    }

    public enum IPCMParameterDispatcherInterfaceVersion { ETERLOGIC }

    public interface IPCMParameterDispatcherInterfaceVersionBroker
    {
        IPCMParameterDispatcherInterfaceVersion GetSelectedIPCMParameterDispatcherInterfaceVersion();
    }

    /// <summary>The object type hands out the parameter type data and menu of a function object.</summary>
    public interface IPCMParameterTypeDataBroker
    {
        IParameterTypeData[] GetParameters(IPCMNavigatorStructureObject nso);
        IParameterMenu GetMenu(IPCMNavigatorStructureObject nso);
    }

    public enum ParameterTypeDataInterfaceVersion { ETERLOGIC }

    public interface IPCMParameterTypeDataInterfaceVersionBroker
    {
        ParameterTypeDataInterfaceVersion GetSelectedInterfaceVersion(IPCMNavigatorStructureObject nso);
    }
}
