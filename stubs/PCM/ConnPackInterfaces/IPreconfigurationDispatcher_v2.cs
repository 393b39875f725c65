// Stand-in for the PCM host's pre-configuration dispatcher interface, version 2
// (DRAVEVIO.PCM.ConnPackInterfaces.Services.v2): the host asks it for the replacement of a hardware type id.
using System;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ConnPackInterfaces.Services.v2
{
    public interface IPreconfigurationDispatcher_v2
    {
        Guid GetReplacementId(IPCMNavigatorStructureObject newIEDNso, Guid id, string orderCode);
    }
}
