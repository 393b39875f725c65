/*
 * Enumerates four register kinds with explicit values 0 to 3 in declaration order.
 */
namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.ModbusReportingHelper
{
    public enum MBSRegisters
    {
        MBS0X = 0,
        MBS1X = 1,
        MBS3X = 2,
        MBS4X = 3
    }
}
