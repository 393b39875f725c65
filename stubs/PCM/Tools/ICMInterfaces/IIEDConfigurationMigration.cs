// Stand-in for the host's IED configuration migration (ICM) interfaces (DRAVEVIO.PCM.Tools.ICMInterfaces): what the
// migration tool asks an IED's package when the IED is moved to another IED version.
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.Tools.ICMInterfaces
{
    public interface IIEDConfigurationMigration
    {
        string GetCurrentIEDVersion(IPCMNavigatorStructureObject nso);
        string[] GetSupportedIEDVersions(IPCMNavigatorStructureObject nso);
        bool SetCurrentIEDVersion(IPCMNavigatorStructureObject nso, string iedVersion);
    }

    public interface IIEDConfigurationMigration_V2 : IIEDConfigurationMigration
    {
        bool CompleteConfigurationUpdate(IPCMNavigatorStructureObject nso);
    }

    public interface IIEDConfigurationMigration_V3 : IIEDConfigurationMigration_V2
    {
        bool PrepareForMigration(IPCMNavigatorStructureObject iedNso);
    }

    public interface IIEDConfigurationMigration_V4 : IIEDConfigurationMigration_V3
    {
        bool IEDConfigurationMigrationCompleted(IPCMNavigatorStructureObject nso, bool isSuccess);
    }

    public interface ICMBroker
    {
        IIEDConfigurationMigration GetIEDConfigurationMigration();
    }
}
