// Stand-in for the host's "SCLHandler" tool: keeps the SCL imported for each IED in memory and writes it back
// on export (the host's SCL data of the IED, as the run put it in), with or without the import/export options.
using System;
using System.Collections.Generic;
using System.IO;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.Host
{
    public class SCLHandler : IPCMSCLHandler
    {
        public string Caption { get { return "SCLHandler"; } }
        public string Name { get { return Caption; } }
        public DRAVEVIO.PCM.PCMInterfaces.PCMToolType Type { get { return DRAVEVIO.PCM.PCMInterfaces.PCMToolType.Service; } }
        readonly Dictionary<Guid, string> sclByIed = new Dictionary<Guid, string>();

        public bool ImportSCL(IPCMNavigatorStructureObject nso, string fileName)
        {
            sclByIed[nso.GuidValue] = File.ReadAllText(fileName);
            return true;
        }

        public bool ExportSCL(IPCMNavigatorStructureObject nso, string fileName)
        {
            string scl;
            if (!sclByIed.TryGetValue(nso.GuidValue, out scl))
                throw new InvalidOperationException("No SCL data for " + nso.Caption);
            File.WriteAllText(fileName, scl);
            return true;
        }

        public bool ImportSCL(IPCMNavigatorStructureObject nso, string fileName, DRAVEVIO.PCM.SCLHandlerCommon.SCLImportOptions options)
        {
            return ImportSCL(nso, fileName);
        }

        public bool ExportSCL(IPCMNavigatorStructureObject nso, string fileName, DRAVEVIO.PCM.SCLHandlerCommon.SCLExportOptions options)
        {
            return ExportSCL(nso, fileName);
        }
    }
}
