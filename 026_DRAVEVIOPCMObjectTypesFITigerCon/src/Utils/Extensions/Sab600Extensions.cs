using System;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions
{
    public static class Sab600Extensions
    {
        /// <summary>
        /// The object is engineered in SAB600 (the COM600 station tool) rather than in PCM600: the host's product
        /// identity code names COM600.
        /// </summary>
        public static bool IsSAB600(this IPCMNavigatorStructureObject nso)
        {
            string product = nso.Kernel.ProductIdentityCode;
            return product != null && product.StartsWith("COM600", StringComparison.OrdinalIgnoreCase);
        }
    }
}
