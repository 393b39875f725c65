using System;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// Members the CDS, SCL and SMT dispatchers (003, 021, 020) call, ported from ConPackUtilitiesRIO
    /// where it has them.
    /// </summary>
    public partial class ConPackUtilities
    {
        /// <summary>
        /// Composite function blocks need PCM frame version 2.9 or later. For example, 2.9 and 3.0
        /// pass, while 2.8 fails.
        /// </summary>
        public static bool IsCFBSupported(IPCMNavigatorStructureObject nso)
        {
            Version version = nso.Kernel.PCMFrameVersion;

            if (version.Major > 2 || (version.Major == 2 && version.Minor >= 9))
                return true;
            return false;
        }
    }
}
