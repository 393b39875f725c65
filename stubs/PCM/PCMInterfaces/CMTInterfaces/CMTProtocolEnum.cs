// Stand-in for the host's communication management tool (CMT) protocol list (DRAVEVIO.PCM.PCMInterfaces.CMTInterfaces).
namespace DRAVEVIO.PCM.PCMInterfaces.CMTInterfaces
{
    public enum CMTProtocolEnum
    {
        DNP30,
        IEC101_104,
        IEC103,
        MODBUS
    }
}
