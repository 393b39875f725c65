// Stand-in for a glue logic block on an ACT page (DRAVEVIO.PCM.Tools.ACTInterfaces).
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;

namespace DRAVEVIO.PCM.Tools.ACTInterfaces
{
    public interface IACTGGluelogicblock
    {
        List<IFunctionBlock> GluelogicFb { get; }
        double X { get; }
        double Y { get; }
    }
}
