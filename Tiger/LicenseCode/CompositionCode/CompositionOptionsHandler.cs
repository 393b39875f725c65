using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.CompositionCode.Model;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Interfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.CompositionCode
{
    /// <summary>
    /// The composition code data of an IED type, read from the CompositionCode section of its product
    /// type file (&lt;package root&gt;/&lt;product type&gt;.xml): the digits of the main code and the option
    /// categories of the options code. A composition code is "&lt;main code&gt;+&lt;options code&gt;", the options
    /// code being the chosen option codes joined by '+'. The first option listed is a digit's
    /// (single-choice category's) default; a category with multiple options has none chosen by default.
    /// </summary>
    public static class CompositionOptionsHandler
    {
        public static List<CodeDigit> FetchMainCodeOptions(IIEDProperties iedProperties)
        {
            return Section(iedProperties).Element("MainCode").Elements("Digit")
                .Select(d => new CodeDigit { Name = (string)d.Attribute("Name"), Options = d.Elements("Option").Select(o => (string)o.Attribute("Id")).ToList() })
                .ToList();
        }

        public static List<OptionCategory> FetchOptionCodeOptions(IIEDProperties iedProperties)
        {
            return Section(iedProperties).Element("OptionCode").Elements("Category")
                .Select(c => new OptionCategory
                {
                    Name = (string)c.Attribute("Name"),
                    Slot = (string)c.Attribute("Slot"),
                    HasMultipleOptions = (bool?)c.Attribute("Multiple") ?? false,
                    Options = c.Elements("Option").Select(o => (string)o.Attribute("Id")).ToList(),
                    HWModules = c.Elements("Option").Where(o => o.Attribute("HWModule") != null).ToDictionary(o => (string)o.Attribute("Id"), o => (string)o.Attribute("HWModule"))
                })
                .ToList();
        }

        public static string FetchDefaultCompositionCode(IIEDProperties iedProperties)
        {
            return string.Concat(FetchMainCodeOptions(iedProperties).Select(d => d.Options.FirstOrDefault()));
        }

        public static string FetchDefaultOptionsCode(IIEDProperties iedProperties)
        {
            return string.Join("+", FetchOptionCodeOptions(iedProperties).Where(c => !c.HasMultipleOptions && c.Options.Count > 0).Select(c => c.Options[0]));
        }

        /// <summary>
        /// The options code of order details: the part after the first '+' ("ABC+X1+Y2" gives "X1+Y2");
        /// empty when there is none.
        /// </summary>
        public static string GetOptionsCode(string orderDetails)
        {
            int plus = orderDetails == null ? -1 : orderDetails.IndexOf('+');
            return plus < 0 ? string.Empty : orderDetails.Substring(plus + 1);
        }

        private static XElement Section(IIEDProperties iedProperties)
        {
            string file = Path.Combine(iedProperties.ConnPackRootDirectory, iedProperties.IEDDescriptor.ProductTypes[0] + ".xml");
            return XDocument.Load(file).Root.Element("CompositionCode");
        }
    }
}
