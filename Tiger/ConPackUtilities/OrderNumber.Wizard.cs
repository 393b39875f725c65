using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using System.Xml;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// The order code model of the configuration wizard (ConfigurationWizardTiger), ported from the RIO
    /// OrderNumber: option and description lists per field read from the product type's order code file,
    /// the selected option per field, field and rule checks, dependent options and the configuration of an order
    /// code. The Tiger code has the 615 layout: Mounting, Standard, MainApp, FunctionalApp, AIO (2), BIO (2),
    /// CommSerial, CommEthernet, CommProtocol, Language, FrontPanel, Option_1, Option_2, PowerSupply, Version (2).
    /// </summary>
    public partial class OrderNumber
    {
        /// <summary>The fields of the code in order, with the group name of their options in the order code file.</summary>
        private static readonly string[] Groups = { "Mountings", "Standards", "MainApps", "FunctionalApps", "Aios", "Bios",
            "CommSerials", "CommEthernets", "CommProtocols", "Languages", "FrontPanels", "Options_1", "Options_2",
            "PowerSupplies", "Versions" };
        private static readonly int[] Widths = { 1, 1, 1, 1, 2, 2, 1, 1, 1, 1, 1, 1, 1, 1, 2 };
        private const int NoOfFields = 15;

        public ArrayList asMountings = new ArrayList(), asStandards = new ArrayList(), asMainApps = new ArrayList(),
            asFunctionalApps = new ArrayList(), asAios = new ArrayList(), asBios = new ArrayList(), asCommSerials = new ArrayList(),
            asCommEthernets = new ArrayList(), asCommProtocols = new ArrayList(), asLanguages = new ArrayList(),
            asFrontPanels = new ArrayList(), asOptions_1 = new ArrayList(), asOptions_2 = new ArrayList(),
            asPowerSupplies = new ArrayList(), asVersions = new ArrayList();
        public ArrayList asMountingDescriptions = new ArrayList(), asStandardDescriptions = new ArrayList(),
            asMainAppDescriptions = new ArrayList(), asFunctionalAppDescriptions = new ArrayList(), asAioDescriptions = new ArrayList(),
            asBioDescriptions = new ArrayList(), asCommSerialDescriptions = new ArrayList(), asCommEthernetDescriptions = new ArrayList(),
            asCommProtocolDescriptions = new ArrayList(), asLanguageDescriptions = new ArrayList(), asFrontPanelDescriptions = new ArrayList(),
            asOption_1_Descriptions = new ArrayList(), asOption_2_Descriptions = new ArrayList(),
            asPowerSupplyDescriptions = new ArrayList(), asVersionDescriptions = new ArrayList();

        /// <summary>Options whose validity depends on other fields (factor fields, and the joined factor values they allow).</summary>
        public List<OrderCodeOptions> aiosOptions = new List<OrderCodeOptions>(), biosOptions = new List<OrderCodeOptions>(),
            commSerialOptions = new List<OrderCodeOptions>(), commEthernetOptions = new List<OrderCodeOptions>(),
            commProtocolOptions = new List<OrderCodeOptions>(), opt1Options = new List<OrderCodeOptions>(),
            opt2Options = new List<OrderCodeOptions>();

        /// <summary>Descriptions of the Ethernet option of order code version 1G, keyed by serial + Ethernet option.</summary>
        public Dictionary<string, string> oldCommEthernetDescriptions = new Dictionary<string, string>();

        public string[] v_ProductTypes = { "Uninitialized" };
        public List<ProductTypeCodeData> l_ProductTypeCodes = null;
        private XmlDocument xDoc_ProductTypeCodePage = null;
        private Hashtable resources_ProductTypeCodePage = null;

        private readonly int[] _selected = Enumerable.Repeat(-1, NoOfFields).ToArray();

        #region Lists and selections per field
        private ArrayList OptionsOf(int field)
        {
            switch (field)
            {
                case 0: return asMountings; case 1: return asStandards; case 2: return asMainApps; case 3: return asFunctionalApps;
                case 4: return asAios; case 5: return asBios; case 6: return asCommSerials; case 7: return asCommEthernets;
                case 8: return asCommProtocols; case 9: return asLanguages; case 10: return asFrontPanels; case 11: return asOptions_1;
                case 12: return asOptions_2; case 13: return asPowerSupplies; case 14: return asVersions;
            }
            return null;
        }

        private void SetOptions(int field, ArrayList options, ArrayList descriptions)
        {
            switch (field)
            {
                case 0: asMountings = options; asMountingDescriptions = descriptions; break;
                case 1: asStandards = options; asStandardDescriptions = descriptions; break;
                case 2: asMainApps = options; asMainAppDescriptions = descriptions; break;
                case 3: asFunctionalApps = options; asFunctionalAppDescriptions = descriptions; break;
                case 4: asAios = options; asAioDescriptions = descriptions; break;
                case 5: asBios = options; asBioDescriptions = descriptions; break;
                case 6: asCommSerials = options; asCommSerialDescriptions = descriptions; break;
                case 7: asCommEthernets = options; asCommEthernetDescriptions = descriptions; break;
                case 8: asCommProtocols = options; asCommProtocolDescriptions = descriptions; break;
                case 9: asLanguages = options; asLanguageDescriptions = descriptions; break;
                case 10: asFrontPanels = options; asFrontPanelDescriptions = descriptions; break;
                case 11: asOptions_1 = options; asOption_1_Descriptions = descriptions; break;
                case 12: asOptions_2 = options; asOption_2_Descriptions = descriptions; break;
                case 13: asPowerSupplies = options; asPowerSupplyDescriptions = descriptions; break;
                case 14: asVersions = options; asVersionDescriptions = descriptions; break;
            }
        }

        private int GetSelected(FieldType field) { return _selected[(int)field]; }

        /// <summary>As in RIO: the index is stored without a range check and the code rebuilt ("-" for no selection).</summary>
        private void SetSelected(FieldType field, int index)
        {
            _selected[(int)field] = index;
            _OrderNumber = parse();
        }

        private string GetSelectedOption(int field)
        {
            ArrayList options = OptionsOf(field);
            int index = _selected[field];
            return (options != null && index >= 0 && index < options.Count) ? options[index].ToString() : string.Empty;
        }

        /// <summary>The code of the selected options; a field without a selection gives "-" per digit.</summary>
        private string parse()
        {
            string code = string.Empty;
            for (int field = 0; field < NoOfFields; field++)
            {
                string option = GetSelectedOption(field);
                code += option.Length == Widths[field] ? option : new string('-', Widths[field]);
            }
            return code;
        }

        /// <summary>Selects per field the option the 18-digit code holds (-1 where it holds none of the options).</summary>
        private void SelectFields(string orderNumber)
        {
            if (orderNumber == null || orderNumber.Length != Widths.Sum())
                return;
            int position = 0;
            for (int field = 0; field < NoOfFields; field++)
            {
                ArrayList options = OptionsOf(field);
                _selected[field] = options.IndexOf(orderNumber.Substring(position, Widths[field]));
                position += Widths[field];
            }
        }

        public int Mounting { get { return GetSelected(FieldType.Mounting); } set { SetSelected(FieldType.Mounting, value); } }
        public int Standard { get { return GetSelected(FieldType.Standard); } set { SetSelected(FieldType.Standard, value); } }
        public int MainApp { get { return GetSelected(FieldType.MainApp); } set { SetSelected(FieldType.MainApp, value); } }
        public int FunctionalApp { get { return GetSelected(FieldType.FunctionalApp); } set { SetSelected(FieldType.FunctionalApp, value); } }
        public int AIO { get { return GetSelected(FieldType.AIO); } set { SetSelected(FieldType.AIO, value); } }
        public int BIO { get { return GetSelected(FieldType.BIO); } set { SetSelected(FieldType.BIO, value); } }
        public int CommSerial { get { return GetSelected(FieldType.CommSerial); } set { SetSelected(FieldType.CommSerial, value); } }
        public int CommEthernet { get { return GetSelected(FieldType.CommEthernet); } set { SetSelected(FieldType.CommEthernet, value); } }
        public int CommProtocol { get { return GetSelected(FieldType.CommProtocol); } set { SetSelected(FieldType.CommProtocol, value); } }
        public int Language { get { return GetSelected(FieldType.Language); } set { SetSelected(FieldType.Language, value); } }
        public int FrontPanel { get { return GetSelected(FieldType.FrontPanel); } set { SetSelected(FieldType.FrontPanel, value); } }
        public int Option_1 { get { return GetSelected(FieldType.Option_1); } set { SetSelected(FieldType.Option_1, value); } }
        public int Option_2 { get { return GetSelected(FieldType.Option_2); } set { SetSelected(FieldType.Option_2, value); } }
        public int PowerSupply { get { return GetSelected(FieldType.PowerSupply); } set { SetSelected(FieldType.PowerSupply, value); } }
        public int Version { get { return GetSelected(FieldType.Version); } set { SetSelected(FieldType.Version, value); } }

        public string GetMounting() { return GetSelectedOption(0); }
        public string GetStandard() { return GetSelectedOption(1); }
        public string GetMainApp() { return GetSelectedOption(2); }
        public string GetFunctionalApp() { return GetSelectedOption(3); }
        public string GetAio() { return GetSelectedOption(4); }
        public string GetBio() { return GetSelectedOption(5); }
        public string GetCommSerial() { return GetSelectedOption(6); }
        public string GetCommEthernet() { return GetSelectedOption(7); }
        public string GetCommProtocol() { return GetSelectedOption(8); }
        public string GetLanguage() { return GetSelectedOption(9); }
        public string GetFrontPanel() { return GetSelectedOption(10); }
        public string GetOption_1() { return GetSelectedOption(11); }
        public string GetOption_2() { return GetSelectedOption(12); }
        public string GetPowerSupply() { return GetSelectedOption(13); }
        public string GetVersion() { return GetSelectedOption(14); }
        #endregion

        #region Checks
        /// <summary>True when the text is not one of the field's options (the wizard marks the field invalid then).</summary>
        public bool CheckFieldValidity(FieldType type, string s)
        {
            ArrayList options = (int)type < NoOfFields ? OptionsOf((int)type) : null;
            return options == null || !options.Contains(s);
        }

        public bool IsValidFunctionalApp(string s) { return IsValidRule("FunctionalApplication", s); }
        public bool IsValidCommunication(string s) { return IsValidRule("Communication", s); }
        public bool IsValidSoftware(string s) { return IsValidRule("Software", s); }
        public bool IsValidLanguage(string s) { return IsValidRule("Language", s); }

        /// <summary>
        /// Every rule group holds for the code: FunctionalApp+AIO+BIO+Option_1+Option_2, Mounting+CommSerial+
        /// CommEthernet+CommProtocol, FunctionalApp+CommSerial+CommEthernet+Option_1 and Standard+Language, joined as
        /// the wizard joins its fields.
        /// </summary>
        public bool IsValidRules(string orderCode)
        {
            if (orderCode == null || orderCode.Length != Widths.Sum())
                return false;
            Func<int, int, string> d = (start, length) => orderCode.Substring(start, length);
            return IsValidFunctionalApp(d(3, 1) + d(4, 2) + d(6, 2) + d(13, 1) + d(14, 1)) &&
                   IsValidCommunication(d(0, 1) + d(8, 1) + d(9, 1) + d(10, 1)) &&
                   IsValidSoftware(d(3, 1) + d(8, 1) + d(9, 1) + d(13, 1)) &&
                   IsValidLanguage(d(1, 1) + d(11, 1));
        }

        /// <summary>A rule of the group equals the text, or matches it as a mask ('#': any one character or none).</summary>
        private bool IsValidRule(string group, string s)
        {
            foreach (string rule in Xml_ReadOrderCode_Rules(group))
            {
                if (rule == s || (rule.Contains("#") && Regex.IsMatch(s, "^" + Regex.Escape(rule).Replace("\\#", ".?") + "$")))
                    return true;
            }
            return false;
        }

        public string GetClosestValidFunctionalAppRule(int def_File, int no_fields, string s) { return GetClosestValidRule("FunctionalApplication", def_File, no_fields, s); }
        public string GetClosestValidCommRule(int def_File, int no_fields, string s) { return GetClosestValidRule("Communication", def_File, no_fields, s); }
        public string GetClosestValidSoftwareRule(int def_File, int no_fields, string s) { return GetClosestValidRule("Software", def_File, no_fields, s); }
        public string GetClosestValidLanguageRule(int def_File, int no_fields, string s) { return GetClosestValidRule("Language", def_File, no_fields, s); }

        /// <summary>
        /// The rule of the group that keeps the field the user changed (the def_File-th of the no_fields digits
        /// of s, counted from 1) and differs from s in the fewest digits; "" when no rule keeps it.
        /// </summary>
        private string GetClosestValidRule(string group, int def_File, int no_fields, string s)
        {
            string closest = string.Empty;
            int fewest = int.MaxValue;
            foreach (string rule in Xml_ReadOrderCode_Rules(group))
            {
                if (rule.Contains("#") || rule.Length != s.Length)
                    continue;
                int fieldWidth = no_fields > 0 ? s.Length / no_fields : 1;
                int start = (def_File - 1) * fieldWidth;
                if (start >= 0 && start + fieldWidth <= s.Length && rule.Substring(start, fieldWidth) != s.Substring(start, fieldWidth))
                    continue;
                int differences = rule.Where((c, i) => c != s[i]).Count();
                if (differences < fewest)
                {
                    fewest = differences;
                    closest = rule;
                }
            }
            return closest;
        }

        /// <summary>The options of the list allowed for the joined values of their factor fields (all when they name none).</summary>
        public ArrayList GetValidDependentOptions(List<OrderCodeOptions> options, FieldType type, string dependency)
        {
            ArrayList valid = new ArrayList();
            foreach (OrderCodeOptions option in options)
            {
                if (option.GetOptions().Length == 0 || option.GetOptions().Contains(dependency))
                    valid.Add(option.ID);
            }
            return valid;
        }
        #endregion

        #region Order code file
        /// <summary>
        /// Loads the product type's order code file (&lt;package root&gt;\&lt;product type&gt;.xml, the product type the
        /// IED type's descriptor names first) and its texts (&lt;product type&gt;_&lt;language&gt;.resources, else _EN).
        /// </summary>
        public void Xml_LoadProductTypeCodesDoc(IPCMNavigatorStructureObject nso)
        {
            xDoc_ProductTypeCodePage = new XmlDocument();
            try
            {
                IPCMNavigatorStructureObject iedNso = ConPackUtilities.GetParentNso(nso, DataStructureObjectType.IED);
                v_ProductTypes = ((IPropertyDescriptorBroker)iedNso.PCMObjectType).GetDescriptor().ProductTypes;
                string root = iedNso.ConnPackRootDirectory();
                string resourcesPath = Path.Combine(root, v_ProductTypes[0] + "_" + ConPackUtilities.GetLanguage(nso) + ".resources");
                if (!File.Exists(resourcesPath)) resourcesPath = Path.Combine(root, v_ProductTypes[0] + "_EN.resources");

                xDoc_ProductTypeCodePage.Load(Path.Combine(root, v_ProductTypes[0] + ".xml"));
                resources_ProductTypeCodePage = ReadResources(resourcesPath);
            }
            catch (Exception e)
            {
                new PCMToolMessage("Xml_LoadProductTypeCodesDoc: " + e.Message, Category.Exception);
            }
        }

        public Hashtable ReadResources(string path)
        {
            Hashtable table = new Hashtable();
            try
            {
                using (ResourceReader reader = new ResourceReader(path))
                {
                    IDictionaryEnumerator entry = reader.GetEnumerator();
                    while (entry.MoveNext())
                        table[entry.Key] = entry.Value;
                }
            }
            catch (Exception e)
            {
                new PCMToolMessage(string.Format("ReadResources : {0}", e.Message), Category.Exception);
            }
            return table;
        }

        private XmlNodeList OptionNodes(string id, IPCMNavigatorStructureObject nso)
        {
            if (xDoc_ProductTypeCodePage == null)
                Xml_LoadProductTypeCodesDoc(nso);
            return xDoc_ProductTypeCodePage.SelectNodes("//ProductTypeCode/OrderCodes/Digit[@Group='" + id + "']/Option");
        }

        /// <summary>The option ids of the group.</summary>
        public ArrayList Xml_ReadOrderCode_Options(string id, IPCMNavigatorStructureObject nso)
        {
            ArrayList options = new ArrayList();
            foreach (XmlNode node in OptionNodes(id, nso))
                if (node.Attributes["Id"] != null) options.Add(node.Attributes["Id"].Value);
            return options;
        }

        /// <summary>The texts of the group's options (their Description keys in the texts; keys without a text are skipped, as in RIO).</summary>
        public ArrayList Xml_ReadOrderCode_Descriptions(string id, IPCMNavigatorStructureObject nso)
        {
            ArrayList descriptions = new ArrayList();
            foreach (XmlNode node in OptionNodes(id, nso))
            {
                if (node.Attributes["Description"] != null && resources_ProductTypeCodePage != null &&
                    resources_ProductTypeCodePage[node.Attributes["Description"].Value] != null)
                    descriptions.Add(resources_ProductTypeCodePage[node.Attributes["Description"].Value].ToString());
            }
            return descriptions;
        }

        public ArrayList Xml_ReadOrderCode_Rules(string id)
        {
            ArrayList rules = new ArrayList();
            if (xDoc_ProductTypeCodePage == null)
                return rules;
            foreach (XmlNode node in xDoc_ProductTypeCodePage.SelectNodes("//ProductTypeCode/ValidOrderCodes/" + id + "/Rule"))
                rules.Add(node.InnerText);
            return rules;
        }

        /// <summary>
        /// The dependent options of a group: each option's Factor attribute names the groups it depends on
        /// (FunctionalApps, AIM, CommSerial, CommEthernet), its Valid attribute the joined values it is allowed for.
        /// </summary>
        private List<OrderCodeOptions> Xml_ReadOrderCode_DependentOptions(string id, IPCMNavigatorStructureObject nso)
        {
            List<OrderCodeOptions> list = new List<OrderCodeOptions>();
            foreach (XmlNode node in OptionNodes(id, nso))
            {
                OrderCodeOptions option = new OrderCodeOptions();
                option.ID = node.Attributes["Id"] != null ? node.Attributes["Id"].Value : string.Empty;
                option.Description = node.Attributes["Description"] != null ? node.Attributes["Description"].Value : string.Empty;
                if (node.Attributes["Factor"] != null)
                    foreach (string factor in node.Attributes["Factor"].Value.Split(' '))
                        option.AddFactor(factor);
                if (node.Attributes["Valid"] != null)
                    foreach (string valid in node.Attributes["Valid"].Value.Split(' '))
                        option.AddOptions(valid);
                list.Add(option);
            }
            return list;
        }

        /// <summary>Reads the option lists of every field and the dependent options, then selects the fields of the stored code.</summary>
        private void InitOptions(IPCMNavigatorStructureObject nso)
        {
            Xml_LoadProductTypeCodesDoc(nso);
            for (int field = 0; field < NoOfFields; field++)
                SetOptions(field, Xml_ReadOrderCode_Options(Groups[field], nso), Xml_ReadOrderCode_Descriptions(Groups[field], nso));
            aiosOptions = Xml_ReadOrderCode_DependentOptions("Aios", nso);
            biosOptions = Xml_ReadOrderCode_DependentOptions("Bios", nso);
            commSerialOptions = Xml_ReadOrderCode_DependentOptions("CommSerials", nso);
            commEthernetOptions = Xml_ReadOrderCode_DependentOptions("CommEthernets", nso);
            commProtocolOptions = Xml_ReadOrderCode_DependentOptions("CommProtocols", nso);
            opt1Options = Xml_ReadOrderCode_DependentOptions("Options_1", nso);
            opt2Options = Xml_ReadOrderCode_DependentOptions("Options_2", nso);
            oldCommEthernetDescriptions = new Dictionary<string, string>();
            foreach (XmlNode node in xDoc_ProductTypeCodePage.SelectNodes("//ProductTypeCode/OldCommEthernetDescriptions/Description"))
            {
                string key = node.Attributes["Key"] != null ? node.Attributes["Key"].Value : string.Empty;
                if (resources_ProductTypeCodePage != null && resources_ProductTypeCodePage[node.InnerText] != null)
                    oldCommEthernetDescriptions[key] = resources_ProductTypeCodePage[node.InnerText].ToString();
            }
        }
        #endregion

        #region Configuration of the order code
        /// <summary>As in RIO: the product type code of the order code (empty: the Tiger codes carry none).</summary>
        public string FormProductTypeCode()
        {
            string sNewProductTypeCode = string.Empty;
            return sNewProductTypeCode;
        }

        public string GetProductType(string t_BasicUnitCode)
        {
            foreach (ProductTypeCodeData data in l_ProductTypeCodes)
                foreach (BasicUnitData bu in data.BasicUnits)
                    if (bu.BasicUnitCode == t_BasicUnitCode)
                        return data.ProductType;
            return string.Empty;
        }

        /// <summary>
        /// Ported from RIO: the first valid option set of the product type whose basic unit is listed and whose
        /// option code groups each hold one of the codes ("basic unit + option + ..."); null when none does.
        /// </summary>
        public OptionSetConfiguration GetValidOptionsConfiguration(string t_ProductTypeCode)
        {
            List<string> codes = t_ProductTypeCode.Split('+').Select(c => c.Trim()).ToList();
            string basicUnit = codes.Count > 0 ? codes[0] : string.Empty;
            string productType = GetProductType(basicUnit);
            foreach (ProductTypeCodeData data in l_ProductTypeCodes.Where(d => d.ProductType == productType))
            {
                List<string> chosen = new List<string>();
                int i = 0;
                foreach (OptionCodeGroup group in data.OptionCodeGroups)
                {
                    OptionCode found = group.OptionCodes.FirstOrDefault(oc => codes.Contains(oc.OptionCodeName));
                    chosen.Add(found != null ? found.OptionCodeName : "None_" + i);
                    i++;
                }
                foreach (ValidOptionSet set in data.ValidOptionSets)
                {
                    if (set.Configuration.Version != ConPackUtilities.OrderCodeVersion || !set.BasicUnits.Contains(basicUnit))
                        continue;
                    bool valid = true;
                    i = 0;
                    foreach (OptionCodeGroup group in set.OptionCodeGroups)
                    {
                        int index = i;
                        valid = group.OptionCodes.Any(oc => chosen.Contains(oc.OptionCodeName == "None" ? "None_" + index : oc.OptionCodeName));
                        if (!valid) break;
                        i++;
                    }
                    if (valid)
                        return set.Configuration;
                }
            }
            return null;
        }

        /// <summary>
        /// Ported from RIO: the configuration (files of the functions) of the order code: the first OrderCode
        /// pattern of //ProductTypeCode/Configurations/Configuration that matches the code ('#': any one character
        /// or none), then the first configuration with that pattern for the project's SCL edition ("ED2" only for
        /// edition 2). Null when no pattern matches.
        /// </summary>
        public OptionSetConfiguration GetConfiguration_of_OrderCode(IPCMNavigatorStructureObject nso, string t_OrderCode)
        {
            if (xDoc_ProductTypeCodePage == null)
                Xml_LoadProductTypeCodesDoc(nso);

            string matching = string.Empty;
            foreach (XmlNode orderCode in xDoc_ProductTypeCodePage.SelectNodes("//ProductTypeCode/Configurations/Configuration/OrderCode"))
            {
                if (orderCode.Attributes["Name"] == null)
                    continue;
                string name = orderCode.Attributes["Name"].Value;
                if (Regex.IsMatch(t_OrderCode.ToUpperInvariant(), "^" + Regex.Escape(name).Replace("\\#", ".?") + "$"))
                {
                    matching = name;
                    break;
                }
            }
            if (matching == string.Empty)
                return null;

            bool hasSclEdition2 = nso.IsSclEdition2(SclEdition.Of.PCM);
            foreach (XmlNode orderCode in xDoc_ProductTypeCodePage.SelectNodes("//ProductTypeCode/Configurations/Configuration/OrderCode[@Name='" + matching + "']"))
            {
                Func<string, string> attr = n => orderCode.ParentNode.Attributes[n] != null ? orderCode.ParentNode.Attributes[n].Value : string.Empty;
                string edition = attr("Edition");
                if ((!hasSclEdition2 && edition != "ED2") || (hasSclEdition2 && edition == "ED2"))
                    return new OptionSetConfiguration(attr("Name"), ConPackUtilities.OrderCodeVersion, attr("Description"), attr("File"),
                        attr("ModulesFile"), attr("LayoutFile"), attr("AdditionalSldFile"));
            }
            return null;
        }

        /// <summary>As in RIO: the configuration file beside the IED type's AD file; the AD file itself when it is missing.</summary>
        public string GetProdTypeCodeConfigurationFileName(IPCMNavigatorStructureObject nso, ref OptionSetConfiguration osc)
        {
            nso.SetPropertyValue("ConfigFileName", typeof(string), osc.ConfigFile);
            string adFile = ConPackUtilities.GetADFilePath(nso, false, false);
            FileInfo configFile = new FileInfo(Path.Combine(new FileInfo(adFile).DirectoryName, osc.ConfigFile));
            if (configFile.Exists)
            {
                new PCMToolMessage("Using file " + configFile.FullName, Category.Exception);
                return configFile.FullName;
            }
            new PCMToolMessage("Missing file " + configFile.FullName, Category.Exception);
            return adFile;
        }

        /// <summary>As in RIO: the configuration's modules file beside the IED's modules file (kept as the IED's); it must exist.</summary>
        public string GetProdTypeCodeConfigurationModulesFileName(IPCMNavigatorStructureObject nso, ref OptionSetConfiguration osc)
        {
            string modulesFile = ConPackUtilities.GetADModulesFilePath(nso);
            if (modulesFile.Length > 0)
            {
                FileInfo configModules = new FileInfo(Path.Combine(new FileInfo(modulesFile).DirectoryName, osc.ModulesFile));
                if (!configModules.Exists)
                    throw new Exception(string.Format("GetModulesFileName: {0} ", Dyn_ConPackUtilities.MissingFile) + configModules.FullName);
                modulesFile = configModules.FullName;
                ConPackUtilities.SetADModulesFilePath(nso, modulesFile);
            }
            return modulesFile;
        }

        /// <summary>Ported from RIO: the LNs of the AD file (LN0 as "inst.lnClassinst", LN as "inst.prefixlnClassinst").</summary>
        public List<string> GetFunctionListFromAd(string t_ConfDataTypeFileName)
        {
            XmlDocument xDoc = new XmlDocument();
            try
            {
                xDoc.Load(t_ConfDataTypeFileName);
            }
            catch (Exception e)
            {
                new PCMToolMessage(string.Format("GetFunctionListFromAd : {0}", e.Message), Category.Exception);
                throw new Exception(string.Format("{0} ", Dyn_ConPackUtilities.FailedToLoad) + t_ConfDataTypeFileName);
            }
            List<string> functions = new List<string>();
            foreach (string element in new[] { "LN0", "LN" })
            {
                foreach (XmlNode ln in XMLHandler.GetXPathNodes(xDoc, "/SCL/IED/AccessPoint/Server/LDevice/" + element))
                {
                    Func<XmlNode, string, string> attr = (n, a) => n.Attributes[a] != null ? n.Attributes[a].Value : string.Empty;
                    functions.Add(attr(ln.ParentNode, "inst") + "." + attr(ln, "prefix") + attr(ln, "lnClass") + attr(ln, "inst"));
                }
            }
            return functions;
        }

        /// <summary>
        /// Ported from RIO: the LNs of the modules the products of the product type code ("P1 + P2") name in the
        /// modules file (/xml/PRODUCT[@name]/* → /xml/MODULE[@name]/LN|DO|DA); the DO and DA entries as attribute maps.
        /// </summary>
        public List<string> GetFunctionListFromModulesFile(string t_ConfModulesFileName, string t_ProductTypeCode, out List<Dictionary<string, string>> l_do, out List<Dictionary<string, string>> l_da, out List<string> l_ln_negative)
        {
            List<string> lns = new List<string>();
            l_do = new List<Dictionary<string, string>>();
            l_da = new List<Dictionary<string, string>>();
            l_ln_negative = new List<string>();
            if (t_ConfModulesFileName == "")
                return null;

            XmlDocument xDoc = LoadModulesFile(t_ConfModulesFileName);
            foreach (string product in t_ProductTypeCode.Split('+'))
            {
                foreach (XmlNode module in xDoc.SelectNodes("/xml/PRODUCT[@name='" + product.Trim() + "']/*"))
                {
                    string name = module.Attributes["name"] != null ? module.Attributes["name"].Value : string.Empty;
                    foreach (XmlNode ln in xDoc.SelectNodes("/xml/MODULE[@name='" + name + "']/LN"))
                        if (ln.Attributes["name"] != null && name != "ach_custom") lns.Add(ln.Attributes["name"].Value);
                    foreach (XmlNode d in xDoc.SelectNodes("/xml/MODULE[@name='" + name + "']/DO"))
                        l_do.Add(d.Attributes.Cast<XmlAttribute>().ToDictionary(a => a.Name, a => a.Value));
                    foreach (XmlNode d in xDoc.SelectNodes("/xml/MODULE[@name='" + name + "']/DA"))
                        l_da.Add(d.Attributes.Cast<XmlAttribute>().ToDictionary(a => a.Name, a => a.Value));
                }
            }
            // LNs of modules no chosen product names are not in the configuration.
            foreach (XmlNode ln in xDoc.SelectNodes("/xml/MODULE/LN"))
                if (ln.Attributes["name"] != null && !lns.Contains(ln.Attributes["name"].Value) && !l_ln_negative.Contains(ln.Attributes["name"].Value))
                    l_ln_negative.Add(ln.Attributes["name"].Value);
            return lns;
        }

        /// <summary>
        /// As RIO's modules file reading for the selected order code: the products whose ordercode mask (attribute
        /// "ordercode", '#': any one character or none) matches the code; the LNs of modules marked offline="true" also
        /// go to the offline list, LNs marked mandatory="true" (their function: attribute "fd") to the mandatory
        /// functions, and each LN with an "fd" to the LN → function mapping.
        /// </summary>
        public List<string> GetFunctionListFromModulesFile(string t_ConfModulesFileName, out List<Dictionary<string, string>> l_do, out List<Dictionary<string, string>> l_da, out List<Dictionary<string, string>> l_do_offline, out List<string> l_ln_negative, out List<string> l_mandatoryFDs, out Dictionary<string, string> l_ln_fd_mapping)
        {
            l_do_offline = new List<Dictionary<string, string>>();
            l_mandatoryFDs = new List<string>();
            l_ln_fd_mapping = new Dictionary<string, string>();
            if (t_ConfModulesFileName == "")
            {
                l_do = new List<Dictionary<string, string>>();
                l_da = new List<Dictionary<string, string>>();
                l_ln_negative = new List<string>();
                return null;
            }
            XmlDocument xDoc = LoadModulesFile(t_ConfModulesFileName);
            string code = Get();
            List<string> products = new List<string>();
            foreach (XmlNode product in xDoc.SelectNodes("/xml/PRODUCT[@name]"))
            {
                string mask = product.Attributes["ordercode"] != null ? product.Attributes["ordercode"].Value : string.Empty;
                if (mask == string.Empty || Regex.IsMatch(code, "^" + Regex.Escape(mask).Replace("\\#", ".?") + "$"))
                    products.Add(product.Attributes["name"].Value);
            }
            List<string> lns = GetFunctionListFromModulesFile(t_ConfModulesFileName, string.Join("+", products), out l_do, out l_da, out l_ln_negative);
            foreach (XmlNode ln in xDoc.SelectNodes("/xml/MODULE/LN[@name]"))
            {
                string name = ln.Attributes["name"].Value;
                if (!lns.Contains(name))
                    continue;
                string fd = ln.Attributes["fd"] != null ? ln.Attributes["fd"].Value : string.Empty;
                if (fd != string.Empty) l_ln_fd_mapping[name] = fd;
                if (ln.Attributes["mandatory"] != null && ln.Attributes["mandatory"].Value == "true" && fd != string.Empty && !l_mandatoryFDs.Contains(fd))
                    l_mandatoryFDs.Add(fd);
                if (ln.ParentNode.Attributes["offline"] != null && ln.ParentNode.Attributes["offline"].Value == "true")
                    l_do_offline.Add(new Dictionary<string, string> { { "name", name } });
            }
            return lns;
        }

        private static XmlDocument LoadModulesFile(string fileName)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            try
            {
                xDoc.Load(fileName);
            }
            catch (Exception e)
            {
                new PCMToolMessage(string.Format("GetFunctionListFromModulesFile : {0}", e.Message), Category.Exception);
                throw new Exception(string.Format("{0} ", Dyn_ConPackUtilities.FailedToLoad) + fileName);
            }
            return xDoc;
        }

        /// <summary>
        /// The sub-type configuration file of the IED: a copy of the configuration file beside it
        /// (&lt;name&gt;_&lt;IED guid&gt;.xml) without the LNs that are not in the configuration (l_ln_negative).
        /// </summary>
        public bool CreateSubTypeConfFile(IPCMNavigatorStructureObject nso, ref List<Dictionary<string, string>> l_do, ref List<Dictionary<string, string>> l_da, ref List<Dictionary<string, string>> l_do_offline, ref List<string> l_ln_negative, string t_ConfDataTypeFileName, ref string t_ConfDataSubTypeFileName)
        {
            try
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(t_ConfDataTypeFileName);
                foreach (XmlNode ln in XMLHandler.GetXPathNodes(xDoc, "/SCL/IED/AccessPoint/Server/LDevice/LN"))
                {
                    Func<string, string> attr = a => ln.Attributes[a] != null ? ln.Attributes[a].Value : string.Empty;
                    if (l_ln_negative != null && l_ln_negative.Contains(attr("prefix") + attr("lnClass") + attr("inst")))
                        ln.ParentNode.RemoveChild(ln);
                }
                t_ConfDataSubTypeFileName = Path.Combine(Path.GetDirectoryName(t_ConfDataTypeFileName),
                    Path.GetFileNameWithoutExtension(t_ConfDataTypeFileName) + "_" + ConPackUtilities.GetParentNso(nso, DataStructureObjectType.IED).GuidValue + ".xml");
                xDoc.Save(t_ConfDataSubTypeFileName);
                return true;
            }
            catch (Exception e)
            {
                new PCMToolMessage("CreateSubTypeConfFile: " + e.Message, Category.Exception);
                return false;
            }
        }

        /// <summary>The ACT layout file of the order code's configuration (beside the IED's AD file); false when it has none.</summary>
        public bool CreateActLayoutFile(IPCMNavigatorStructureObject nso, ref List<string> l_ln_negative, out string t_ActLayoutFileName)
        {
            t_ActLayoutFileName = ConfigurationFileBesideAd(nso, c => c.LayoutFile);
            return t_ActLayoutFileName != string.Empty;
        }

        /// <summary>The additional SLD files of the order code's configuration (beside the IED's AD file); false when it has none.</summary>
        public bool CreateAdditionalSldFiles(IPCMNavigatorStructureObject nso, out List<string> additionalSldFiles, List<string> l_ln_negative)
        {
            additionalSldFiles = new List<string>();
            string file = ConfigurationFileBesideAd(nso, c => c.AdditionalSldFile);
            if (file != string.Empty)
                additionalSldFiles.Add(file);
            return additionalSldFiles.Count > 0;
        }

        private string ConfigurationFileBesideAd(IPCMNavigatorStructureObject nso, Func<OptionSetConfiguration, string> fileOf)
        {
            OptionSetConfiguration osc = GetConfiguration_of_OrderCode(nso, Get());
            if (osc == null || string.IsNullOrEmpty(fileOf(osc)))
                return string.Empty;
            string file = Path.Combine(Path.GetDirectoryName(ConPackUtilities.GetADFilePath(nso, false, false)), fileOf(osc));
            return File.Exists(file) ? file : string.Empty;
        }
        #endregion
    }
}
