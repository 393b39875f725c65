using System.Collections.Generic;
using System.Xml;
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
            // As in RIO: the version list is read before the current order-code version is set.
            Xml_ReadOrderCode_Versions(nso);
            ConPackUtilities.OrderCodeVersion = ConPackUtilities.GetOrderCodeVersion(nso);
            Set(sOrderCode);
        }

        /// <summary>
        /// Rebuilds the shared OrderCodeVersions list from the product type file (ported from RIO). Missing attributes
        /// are stored as "", so every child element produces an entry; ANSI as the IED type's descriptor says.
        /// </summary>
        public void Xml_ReadOrderCode_Versions(IPCMNavigatorStructureObject nso)
        {
            ConPackUtilities.OrderCodeVersions = new List<OrderCodeVersionInfo>();
            string sXPath = "//ProductTypeCode/OrderCodeVersions/*";
            XmlNodeList oXMLNodeNameList = xDoc_ProductTypeCodePage.SelectNodes(sXPath);

            foreach (XmlNode xmlNode in oXMLNodeNameList)
            {
                string sId = "";
                string sIEDVersion = "";
                string sConpackVersion = "";

                if (xmlNode.Attributes["Id"] != null)              sId = xmlNode.Attributes["Id"].Value.ToString();
                if (xmlNode.Attributes["IED_version"] != null)     sIEDVersion = xmlNode.Attributes["IED_version"].Value.ToString();
                if (xmlNode.Attributes["Conpack_version"] != null) sConpackVersion = xmlNode.Attributes["Conpack_version"].Value.ToString();

                // The file was loaded through the IED type's descriptor (Xml_LoadProductTypeCodesDoc), so it is there.
                bool isAnsi = ((IPropertyDescriptorBroker)ConPackUtilities.GetParentNso(nso, DataStructureObjectType.IED).PCMObjectType).GetDescriptor().IsAnsi();
                ConPackUtilities.OrderCodeVersions.Add(new OrderCodeVersionInfo(sId, sIEDVersion, sConpackVersion, null, isAnsi));
            }
        }
    }
}
