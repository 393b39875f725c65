// Stand-in for a text note with font settings (DRAVEVIO.PCM.Tools.ACTInterfaces).
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;

namespace DRAVEVIO.PCM.Tools.ACTInterfaces
{
    public interface IACTGText_v2 : IACTGText
    {
        string Font { get; }
        string Alignment { get; }
        string FontColor { get; }
        string StandardFontName { get; }
    }
}
