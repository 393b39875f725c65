/*
 * Picks the report writer from a filter string: the CSV writer when it contains CSV in any letter
 * case, and the PDF writer for anything else.
 */
namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.ModbusReportingHelper
{
    public class MBSReportFactory
    {
        public static IMBSReport GetMBSReportHelper(string filterInfo)
        {
            if (filterInfo.ToUpper().Contains("CSV"))
            {
                return new MBSReportCsv();
            }

            return new MBSReportPdf();
        }
    }
}
