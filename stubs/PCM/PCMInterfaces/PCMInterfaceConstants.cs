// Stand-in for the PCM host's interface constants (DRAVEVIO.PCM.PCMInterfaces.PCMInterfaceConstants): the names the
// kernel's service tools are registered under.
namespace DRAVEVIO.PCM.PCMInterfaces
{
    public static class PCMInterfaceConstants
    {
        public const string UMSID = "UMS";
    }
}
