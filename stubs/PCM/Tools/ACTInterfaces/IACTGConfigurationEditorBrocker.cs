// Stand-in for the ACT tool's graphical configuration editor broker (DRAVEVIO.PCM.Tools.ACTInterfaces).
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;

namespace DRAVEVIO.PCM.Tools.ACTInterfaces
{
    public interface IACTGConfigurationEditorBrocker
    {
        IACTGraphicalConfigurationEditor GetGraphicalConfigurationEditor(IPCMNavigatorStructureObject nso);
    }
}
