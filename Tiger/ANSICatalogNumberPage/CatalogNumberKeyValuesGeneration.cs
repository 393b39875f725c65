using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.FI.ANSICatalogNumberPage
{
    /// <summary>
    /// The key values of an IED's catalog number that the configuration wizard generates from: the order code, the
    /// product type code and the IED type of the IED the object belongs to (as the catalog number pages store them).
    /// </summary>
    public class CatalogNumberKeyValuesGeneration
    {
        /// <summary>{ order code, product type code, IED type }; null when the IED has no order code.</summary>
        public string[] GetOrderCodeForNso(IPCMNavigatorStructureObject nso)
        {
            IPCMNavigatorStructureObject iedNso = ConPackUtilities.GetParentNso(nso, DataStructureObjectType.IED);
            if (iedNso == null)
                return null;
            string orderCode = ConPackUtilities.GetOrderCodePropertyValue(iedNso);
            if (string.IsNullOrEmpty(orderCode))
                return null;
            return new[] { orderCode, ValueOf(iedNso, "ProductTypeCode"), ValueOf(iedNso, "IEDType") };
        }

        private static string ValueOf(IPCMNavigatorStructureObject nso, string property)
        {
            return nso.Dso.HasProperty(property) && nso.Dso.GetPropertyValue(property) != null ? nso.Dso.GetPropertyValue(property).ToString() : string.Empty;
        }
    }
}
