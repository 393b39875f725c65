// Stand-in for the host's collection of verbs (menu commands) of an object (DRAVEVIO.PCM.PCMInterfaces).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DRAVEVIO.PCM.PCMInterfaces
{
    public class PCMVerbCollection : List<string> { }
}
