// Stand-in for the ACT graphical editor, version 3 (texts with fonts) (DRAVEVIO.PCM.Tools.ACTInterfaces).
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;

namespace DRAVEVIO.PCM.Tools.ACTInterfaces
{
    public interface IACTGraphicalConfigurationEditor_v3 : IACTGraphicalConfigurationEditor_v2
    {
        void CreateText(string text, double x, double y, int pageNumber, string workSheetName, string font, string alignment, string fontColor, string standardFontName);
    }
}
