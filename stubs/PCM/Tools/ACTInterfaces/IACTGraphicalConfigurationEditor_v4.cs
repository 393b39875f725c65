// Stand-in for the ACT graphical editor, version 4 (channel reallocation) (DRAVEVIO.PCM.Tools.ACTInterfaces).
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;

namespace DRAVEVIO.PCM.Tools.ACTInterfaces
{
    public interface IACTGraphicalConfigurationEditor_v4 : IACTGraphicalConfigurationEditor_v3
    {
        void ReAllocateChannel(string symbolId, Guid hardwareObject, Guid oldChannel, IChannel newChannel);
    }
}
