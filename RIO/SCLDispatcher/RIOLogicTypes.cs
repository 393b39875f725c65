using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.SCLDispatcher
{
    /// <summary>
    /// Logic types of the RIO600 function block types. The CDS type data (CDSTypeDataDispatcherRIO) gives every function block type that is
    /// no logic gate or timer the logic type Unknown: these are the RIO600 template blocks.
    /// </summary>
    internal static class RIOLogicTypes
    {
        public const LogicType RIO600_TEMPLATE_BLOCK = LogicType.Unknown;
    }
}
