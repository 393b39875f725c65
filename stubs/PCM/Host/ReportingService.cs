// Stand-in for the host's "ReportingServiceTool": Show keeps each report it is given (the host opens it in its PDF
// viewer); the run reads the shown reports back.
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces;
using Reporting.Interfaces;

namespace DRAVEVIO.PCM.Host
{
    public class ReportingService : IReportingService3
    {
        public string Caption { get { return "ReportingServiceTool"; } }
        public string Name { get { return Caption; } }
        public PCMToolType Type { get { return PCMToolType.Service; } }
        public List<CPdfReport> Shown { get; } = new List<CPdfReport>();
        public void Show(CPdfReport report, IPCMNavigatorStructureObject nso, object owner) { Shown.Add(report); }
    }
}
