// Stand-in for the PCM host's event viewer capability interface (DRAVEVIO.PCM.PCMInterfaces.Tools.EVTCapabilityInterface); declarations only.
namespace DRAVEVIO.PCM.PCMInterfaces.Tools.EVTCapabilityInterface
{
    public enum CyclicEventReadingInterval { }

    public interface IPCMEVTGUISettings
    {
        bool? EnableCancelButton { get; set; }
        bool? EnableDeleteAllBeforeLastRead { get; set; }
        CyclicEventReadingInterval SetCyclicEventReadingInterval { get; set; }
        bool? IsUserIsAllowedToViewAuditLogEvents { get; }
    }
}
