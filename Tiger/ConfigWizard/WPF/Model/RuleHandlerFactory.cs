/*
 * Builds the order-code rule handlers for a navigator object by loading the XML file named after
 * its first product type from its connection-pack root directory. Each child element of
 * ValidOrderCodes becomes one RuleHandler whose valid options are the texts of its Rule nodes, and
 * the element name picks the wizard groups whose selections the rule joins.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.Model
{
    internal class RuleHandlerFactory
    {
        public static IRuleHandler[] FetchRuleHandlers(IPCMNavigatorStructureObject iedNso)
        {
            //Get GDE_Path
            var gdePath = iedNso.ConnPackRootDirectory();

            var propertyDescriptorBroker = (IPropertyDescriptorBroker)iedNso.PCMObjectType;
            var propertyDescriptor = propertyDescriptorBroker.GetDescriptor();
            var productType = propertyDescriptor.ProductTypes[0];

            // Throws if the file for the product type is absent or is not well-formed XML.
            var xe = XDocument.Load(Path.Combine(gdePath, productType + ".xml"));

            // Descendants gathers the children of every ValidOrderCodes element in the document,
            // not only the first one.
            var lstGtc = xe.Descendants("ValidOrderCodes").Elements();

            var rules = new List<IRuleHandler>();

            foreach (var ruleGroup in lstGtc)
            {
                var groupName         = ruleGroup.Name.ToString();
                //gather all options
                var ruleOptions       = ruleGroup.DescendantsAndSelf("Rule").Select(ruleNode => ruleNode.Value).ToList();
                var ruleHandler       = new RuleHandler { ValidOptions = ruleOptions };

                switch (groupName)
                {
                    case "FunctionalApplication":
                        ruleHandler.GroupIds = new List<string>() {"FunctionalApps", "Aios", "Bios", "FrontPanels", "Options_2"};
                        break;

                    case "Communication":
                        ruleHandler.GroupIds = new List<string>() { "Mountings", "CommSerials", "CommEthernets", "CommProtocols" };
                        break;

                    case "Software":
                        ruleHandler.GroupIds = new List<string>() { "Mountings", "CommSerials", "CommEthernets", "Options_1" };
                        break;

                    case "HMI":
                        ruleHandler.GroupIds = new List<string>() { "FrontPanels", "Languages" };
                        break;
                }

                // Elements whose names are not in the switch leave GroupIds null and are dropped,
                // so an unknown rule group is ignored instead of failing later in Check.
                if (ruleHandler.GroupIds != null)
                    rules.Add(ruleHandler);
            }

            var xmlRuleHandlers = rules.ToArray();
            return xmlRuleHandlers;
        }
    }
}
