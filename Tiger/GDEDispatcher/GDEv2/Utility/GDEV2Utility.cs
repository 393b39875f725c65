using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.GDEDispatcher.GDEv2.Utility
{
    /// <summary>
    /// The touch-screen local HMI part of the graphical display.
    /// </summary>
    public static class GDEV2Utility
    {
        /// <summary>
        /// The configuration of the touch-screen display: the single-line diagram of the IED's pre-configuration (its
        /// device file), as GDEDispatcher reads it; an empty configuration has none.
        /// </summary>
        public static void LoadLHMIConfiguration(IPCMNavigatorStructureObject nso, bool isEmptyConfiguration)
        {
            if (!isEmptyConfiguration)
                new GDEDispatcher().ReadSldPreConfigurationIntoCDS(nso, false, new List<string>());
        }
    }
}
