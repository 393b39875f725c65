// Stand-in for what the user did to an ACT block, and other ACT enums (DRAVEVIO.PCM.Tools.ACTInterfaces).
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;

namespace DRAVEVIO.PCM.Tools.ACTInterfaces
{
    public enum UserAction { None, Add, Delete, Modify }
    public enum EnumACTLogicFunctions { OR4, AND4, NOT }
    public enum VisibilityState { stVisible }
}
