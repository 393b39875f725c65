// Stand-in for the ACT graphical editor, version 2 (composite function blocks) (DRAVEVIO.PCM.Tools.ACTInterfaces).
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;

namespace DRAVEVIO.PCM.Tools.ACTInterfaces
{
    public interface IACTGraphicalConfigurationEditor_v2 : IACTGraphicalConfigurationEditor
    {
        void CreateCompositeFunctionBlocks(double x, double y, Guid typeId, Guid uniqueId, List<IFunctionBlock> functions, int pageNumber, string workSheetName);
        void SetAllCompositeFunctionBlockTypes(Dictionary<string, string> types);
        Dictionary<string, string> GetAllCompositFunctionBlockTypes();
        List<IACTGCompositeFunctionBlock> GetCompositeFunctionBlocks(IACTGPage page);
    }
}
