/*
 * Exposes read-only data for one signal: an integer position plus string address, name,
 * description and access.
 */
namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.ModbusReportingHelper
{
    public interface IMBSSignal
    {
        int Position { get; }

        string Address { get;}

        string SignalName { get; }

        string Description { get; }

        string Access { get; }
    }
}
