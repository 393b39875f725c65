using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// The order code kept by the model (ported from the RIO OrderNumber: Get, Set, Init_OrderCodeData).
    /// The option lists per field that the RIO model also builds are not ported yet.
    /// </summary>
    public partial class OrderNumber
    {
        private string _OrderNumber = string.Empty;

        public string Get()
        {
            return _OrderNumber;
        }

        public void Set(string OrderNumber)
        {
            _OrderNumber = OrderNumber;
        }

        /// <summary>Takes the order code of the IED that nso belongs to.</summary>
        public void Init_OrderCodeData(IPCMNavigatorStructureObject nso)
        {
            nso = ConPackUtilities.GetParentNso(nso, DataStructureObjectType.IED);
            string sOrderCode = "";

            if (nso != null && nso.Dso.HasProperty("OrderCode"))
            {
                sOrderCode = ConPackUtilities.GetOrderCodePropertyValue(nso);
            }
            Set(sOrderCode);
        }
    }
}
