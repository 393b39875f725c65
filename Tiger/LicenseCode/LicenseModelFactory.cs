using System.IO;
using System.Linq;
using System.Xml.Linq;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Model;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode
{
    /// <summary>
    /// The licence (order code) model of an IED type: one group per order-code digit of the package's product
    /// file (&lt;package root&gt;/&lt;product type&gt;.xml, OrderCodes/Digit), at its character position, with the
    /// digit's options. The product file holds no option validity or visibility rules, so the groups carry none.
    /// </summary>
    public static class LicenseModelFactory
    {
        public static ILicenseModel GetModel(IIEDProperties iedProperties)
        {
            var file = Path.Combine(iedProperties.ConnPackRootDirectory, iedProperties.IEDDescriptor.ProductTypes[0] + ".xml");
            int position = 0;
            var groups = XDocument.Load(file).Descendants("OrderCodes").Elements("Digit").Select(digit =>
            {
                var options = digit.Elements("Option").Select(o => (ILicenseOption)new LicenseOption((string)o.Attribute("Id"))).ToList();
                var group = new LicenseGroup((string)digit.Attribute("Name"), position, options);
                position += options.Count > 0 ? options[0].Id.Length : 1;
                return (ILicenseGroup)group;
            }).ToList();
            return new LicenseModel(groups);
        }
    }
}
