// Stand-in for a function block on an ACT page (DRAVEVIO.PCM.Tools.ACTInterfaces).
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;

namespace DRAVEVIO.PCM.Tools.ACTInterfaces
{
    public interface IACTGFunctionblock
    {
        IFunctionBlock CdsFunctionBlock { get; }
        double X { get; }
        double Y { get; }
    }
}
