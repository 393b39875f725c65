// Stand-in for the host's SCL handler and SCL import tools (interfaces) and the user management tool (DRAVEVIO.PCM.PCMInterfaces).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DRAVEVIO.PCM.PCMInterfaces
{
    public interface IPCMSCLHandler : IPCMTool
    {
        bool ImportSCL(IPCMNavigatorStructureObject nso, string fileName);
        bool ExportSCL(IPCMNavigatorStructureObject nso, string fileName);
    }
    public interface IPCMSCLHandler_v11 : IPCMSCLHandler
    {
        event EventHandler<DRAVEVIO.PCM.SCLHandlerCommon.SCLProgressEventArgs> SCLImportProgressEvent;
        bool ImportSCL(IPCMNavigatorStructureObject nso, string fileName, DRAVEVIO.PCM.SCLHandlerCommon.SCLImportOptions options);
    }
    public interface ISCLImport : IPCMTool
    {
        bool Import(string fileName, string iedName, IPCMNavigatorStructureObject nso);
        bool Import(string fileName, string iedName, IPCMNavigatorStructureObject nso, bool showDialog, string ldName);
    }
    public interface IPCMUserManagement : IPCMTool
    {
        CultureInfo GetCurrentCulture();
        /// <summary>The user's setting: open a package's wizard when an object is created.</summary>
        bool ShowWizards { get; }
    }
}
