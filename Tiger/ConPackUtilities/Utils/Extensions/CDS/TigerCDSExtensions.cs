using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions.CDS
{
    /// <summary>
    /// Names by which Tiger code matches hardware modules and channels across a module replacement.
    /// </summary>
    public static class TigerCDSExtensions
    {
        public static string TigerHWModuleName(this IHardwareModule hwModule)
        {
            return hwModule.Name;
        }

        public static string TigerChannelName(this IChannel channel)
        {
            return channel.Name;
        }
    }
}
