/*
 * Declares one method that saves a report for a navigator object, given output and type-data file
 * names.
 */
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.ModbusReportingHelper
{
    public interface IMBSReport
    {
         bool SaveReport(IPCMNavigatorStructureObject nso, string fileName, string typeDataFile);
    }
}
