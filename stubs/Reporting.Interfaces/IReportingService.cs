// Stand-in for the host's reporting service and its PDF report (Reporting.Interfaces).
using System.Collections.Generic;
using System.Data;
using DRAVEVIO.PCM.PCMInterfaces;

namespace Reporting.Interfaces
{
    public interface IReportingService : IPCMTool { }
    public interface IReportingService3 : IReportingService
    {
        void Show(CPdfReport report, IPCMNavigatorStructureObject nso, object owner);
    }
    public class CPdfReport
    {
        public string Name { get; set; }
        public readonly List<object> Content = new List<object>();
        public void AppendData(DataTable table) { Content.Add(table.Copy()); }
        public void AppendData(DataTable table, DataColumn keyColumn) { Content.Add(table.Copy()); }
        public void AppendPageBreak() { Content.Add(null); }
    }
}
