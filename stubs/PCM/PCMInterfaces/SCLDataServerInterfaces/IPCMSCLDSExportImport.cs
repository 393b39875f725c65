// Stand-in for the SCL data server's export/import interface (DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces): an IED's
// SCL written to a file and read back with the given options; declarations only.
using DRAVEVIO.PCM.SCLHandlerCommon;

namespace DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces
{
    public interface IPCMSCLDSExportImport
    {
        void ExportSCL(IPCMNavigatorStructureObject nso, string fileName, SCLExportOptions options);
        void ImportSCL(IPCMNavigatorStructureObject nso, string fileName, SCLImportOptions options);
    }
}
