// Stand-in for the PCM host's setting group type data interfaces (DRAVEVIO.PCM.PCMInterfaces): which parameters
// hold the active setting group and the number of setting groups.
namespace DRAVEVIO.PCM.PCMInterfaces
{
    public interface IPCMSettingGroupTypeData
    {
        IPCMSettingGroupControlTypeDescriptor GetSettingGroupControlTypeDescriptor(IPCMNavigatorStructureObject nso);
        bool HasFunctionSpecificSettingGroup { get; }
    }

    public interface IPCMSettingGroupControlTypeDescriptor
    {
        string ActiveSettingGroupParameter { get; }
        string NumberOfSettingGroupParameter { get; }
    }
}
