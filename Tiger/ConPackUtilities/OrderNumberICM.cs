/*
 * Stores an ICM order code per IED in a static dictionary, written by SetICMOrderCode and read
 * back by TryGetICMOrderCode.
 */
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// The ICM order code given per IED instance (ported from the RIO OrderNumber).
    /// </summary>
    public partial class OrderNumber
    {
        private static Dictionary<string, string> icmOrderCodeList = new Dictionary<string, string>();

        public static void SetICMOrderCode(IPCMNavigatorStructureObject iedNso, string orderCode)
        {
            // The key joins the navigator object's GUID with its data object's GUID; a later call
            // for the same IED overwrites the code.
            icmOrderCodeList[string.Concat(iedNso.GuidValue, iedNso.Dso.GuidValue)] = orderCode;
        }

        public static bool TryGetICMOrderCode(IPCMNavigatorStructureObject iedNso, out string orderCode)
        {
            if (icmOrderCodeList.TryGetValue(string.Concat(iedNso.GuidValue, iedNso.Dso.GuidValue), out orderCode))
                return true;
            // A miss returns an empty string rather than null.
            orderCode = string.Empty;
            return false;
        }
    }
}
