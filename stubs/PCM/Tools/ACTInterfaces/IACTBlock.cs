// Stand-in for a block of the host's application configuration tool (ACT) (DRAVEVIO.PCM.Tools.ACTInterfaces).
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;

namespace DRAVEVIO.PCM.Tools.ACTInterfaces
{
    public interface IACTBlock
    {
        UserAction Action { get; set; }
        double CycleTime { get; set; }
        int ExecutionOrder { get; set; }
        IACTSignal[] GetInputSignals();
        IACTSignal[] GetOutPutSignals();
        Guid ID { get; }
        string InstanceName { get; }
        int InstanceNumber { get; }
        bool IsHWModule { get; }
        Guid TypeID { get; }
        string TypeName { get; }
    }
}
