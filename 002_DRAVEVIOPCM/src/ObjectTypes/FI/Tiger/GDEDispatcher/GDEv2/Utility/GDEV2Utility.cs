using System;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.GDEDispatcher.GDEv2.Utility
{
    /// <summary>
    /// The touch-screen local HMI part of the graphical display. Like the display configuration of GDEDispatcher,
    /// the layout of its configuration is not in the code, so loading it is refused.
    /// </summary>
    public static class GDEV2Utility
    {
        public static void LoadLHMIConfiguration(IPCMNavigatorStructureObject nso, bool isEmptyConfiguration)
        {
            throw new NotSupportedException("Loading the local HMI configuration of " + nso.Caption + " is not available.");
        }
    }
}
