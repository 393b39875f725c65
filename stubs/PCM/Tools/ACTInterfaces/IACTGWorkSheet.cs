// Stand-in for a worksheet in the ACT graphical editor (DRAVEVIO.PCM.Tools.ACTInterfaces).
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;

namespace DRAVEVIO.PCM.Tools.ACTInterfaces
{
    public interface IACTGWorkSheet
    {
        string Name { get; }
        bool Isdefault { get; }
    }
}
