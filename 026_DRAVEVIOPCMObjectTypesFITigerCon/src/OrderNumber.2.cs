using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// The order code kept by the model (ported from the RIO OrderNumber: Get, Set, Init_OrderCodeData).
    /// Set and Init_OrderCodeData also select and read the option lists per field (OrderNumber.Wizard.cs).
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
            SelectFields(OrderNumber);
        }

        /// <summary>Takes the order code of the IED that nso belongs to, after reading the option lists of its product type.</summary>
        public void Init_OrderCodeData(IPCMNavigatorStructureObject nso)
        {
            nso = ConPackUtilities.GetParentNso(nso, DataStructureObjectType.IED);
            string sOrderCode = "";

            if (nso != null && nso.Dso.HasProperty("OrderCode"))
            {
                sOrderCode = ConPackUtilities.GetOrderCodePropertyValue(nso);
            }
            InitOptions(nso);
            Set(sOrderCode);
        }
    }
}
