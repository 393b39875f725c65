// Stand-in for the PCM host's platform event log categories (DRAVEVIO.PCM.Utility.PlatformEventLogging).
namespace DRAVEVIO.PCM.Utility.PlatformEventLogging
{
    public enum Categories { PlatformTrace }
}
