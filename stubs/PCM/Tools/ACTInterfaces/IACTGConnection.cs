// Stand-in for a connection on an ACT page (DRAVEVIO.PCM.Tools.ACTInterfaces).
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;

namespace DRAVEVIO.PCM.Tools.ACTInterfaces
{
    public interface IACTGConnection
    {
        IConnectableObject SourceObject { get; }
        IConnectableObject TargetObject { get; }
        Guid SourceChannelSymbolId { get; }
        Guid TargetChannelSymbolId { get; }
        IFunctionBlock InputVariable { get; }
        IFunctionBlock OutputVariable { get; }
    }
}
