// Stand-in for a signal of an ACT block (DRAVEVIO.PCM.Tools.ACTInterfaces).
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;

namespace DRAVEVIO.PCM.Tools.ACTInterfaces
{
    public interface IACTSignal
    {
        IACTBlock ParentBlock { get; }
        string Name { get; }
        Guid TypeID { get; }
        ValueType SignalValue { get; set; }
    }
}
