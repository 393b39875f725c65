// Stand-in for a composite function block on an ACT page (DRAVEVIO.PCM.Tools.ACTInterfaces).
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;

namespace DRAVEVIO.PCM.Tools.ACTInterfaces
{
    public interface IACTGCompositeFunctionBlock
    {
        IFunctionBlock CdsCompositeFunctionBlock { get; }
        Guid TypeId { get; }
        Guid UniqueId { get; }
        double X { get; }
        double Y { get; }
    }
}
