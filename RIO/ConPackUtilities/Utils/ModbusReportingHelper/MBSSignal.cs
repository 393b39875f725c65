/*
 * Settable data holder for one Modbus signal; the PDF report prints Position, Address, SignalName
 * and Description.
 */
namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.ModbusReportingHelper
{
    class MBSSignal : IMBSSignal
    {
        public int Position { get; set; }
        public string Address { get; set; }
        public string SignalName { get; set; }
        public string Description { get; set; }
        public string Access { get; set; }
    }
}
