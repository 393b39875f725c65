using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackGenUtilities.Order
{
    /// <summary>
    /// Properties of the IED taken from the configuration created for its order.
    /// </summary>
    public static class OrderConfiguration
    {
        private const string ConfexTable = "TIGER_CONFEX";

        /// <summary>
        /// The configuration type the configuration was created as goes to the IED's ConfType (TIGER_CONFEX).
        /// </summary>
        public static void SetProperties(IPCMNavigatorStructureObject nso, ConfigResult configResult)
        {
            string confType = configResult.ConfigInfomation != null ? configResult.ConfigInfomation.ConfType : null;
            if (!string.IsNullOrEmpty(confType))
                nso.Dso.SetPropertyValue("ConfType", ConfexTable, confType);
        }
    }
}
