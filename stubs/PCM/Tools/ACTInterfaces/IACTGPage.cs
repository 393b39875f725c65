// Stand-in for a page of an ACT worksheet (DRAVEVIO.PCM.Tools.ACTInterfaces).
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;

namespace DRAVEVIO.PCM.Tools.ACTInterfaces
{
    public interface IACTGPage
    {
        int PageNumber { get; }
        IACTGWorkSheet WorkSheet { get; }
    }
}
