/*
 * Reads a product type definition XML document and its localized resource table, and turns them
 * into the option lists, rules, defaults and version data used for order codes; it also builds
 * function lists from configuration and modules files. Init_OrderCodeData runs the main sequence:
 * it finds the parent IED, picks the product type, loads the document, reads order code versions,
 * fills hardware and software option lists from fixed positions of the order code, reads plus
 * codes, drops the document and resources again and finally stores the code. Every Xml_Read*
 * reader goes through Get_ProductTypeCodePage_XmlDoc and Get_ProductTypeCodePage_Resources, which
 * read the fields of ConPackUtilitiesRIO.OrderNumber, so they see data only between a load into
 * that object and Xml_Dispose. Several methods catch exceptions, create a PCMToolMessage and go on
 * with partial, empty or null results, while the function list loaders and
 * CreateSubTypeConfFile_FromAd throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using System.Xml.Linq;


namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    public partial class OrderNumber
    {
        /// <summary>
        /// Reads thirteen hardware/software character pairs from the order code: two adjacent
        /// characters followed by one skipped position, at offsets 0/1, 3/4, 6/7 and then 9/10 up
        /// to 36/37, so the code must be at least 38 characters long. Each character is matched
        /// against the rule list of its module kind to yield the allowed options for that slot.
        /// </summary>
        public void InitHardwareSoftwareOption(ref string orderCode)
        {
            try
            {
                // Both power supplies use asPowerSupplyRule, the communication module uses
                // asCommModRule and all ten positions use asPositionRule; the processing methods
                // only read these lists.
                asHWPowerSupply2 = ProcessHWVersionOptions(orderCode.Substring(0, 1), "PowerSupply2HW", ref asPowerSupplyRule);
                asSWPowerSupply2 = ProcessSWVersionOptions(orderCode.Substring(1, 1), "PowerSupply2SW", ref asPowerSupplyRule);
                asHWPowerSupply1 = ProcessHWVersionOptions(orderCode.Substring(3, 1), "PowerSupply1HW", ref asPowerSupplyRule);
                asSWPowerSupply1 = ProcessSWVersionOptions(orderCode.Substring(4, 1), "PowerSupply1SW", ref asPowerSupplyRule);
                asHWCommunicationModule = ProcessHWVersionOptions(orderCode.Substring(6, 1), "CommunicationModuleHW", ref asCommModRule);
                asSWCommunicationModule = ProcessSWVersionOptions(orderCode.Substring(7, 1), "CommunicationModuleSW", ref asCommModRule);

                // These group names go verbatim into the XPath in Xml_ReadOrderCode_Options, so
                // changing their spelling changes which Digit groups are found.
                asHWPosition1 = ProcessHWVersionOptions(orderCode.Substring(9, 1), "Postion1HW", ref asPositionRule);
                asSWPosition1 = ProcessSWVersionOptions(orderCode.Substring(10, 1), "Postion1SW", ref asPositionRule);
                asHWPosition2 = ProcessHWVersionOptions(orderCode.Substring(12, 1), "Postion2HW", ref asPositionRule);
                asSWPosition2 = ProcessSWVersionOptions(orderCode.Substring(13, 1), "Postion2SW", ref asPositionRule);
                asHWPosition3 = ProcessHWVersionOptions(orderCode.Substring(15, 1), "Postion3HW", ref asPositionRule);
                asSWPosition3 = ProcessSWVersionOptions(orderCode.Substring(16, 1), "Postion3SW", ref asPositionRule);
                asHWPosition4 = ProcessHWVersionOptions(orderCode.Substring(18, 1), "Postion4HW", ref asPositionRule);
                asSWPosition4 = ProcessSWVersionOptions(orderCode.Substring(19, 1), "Postion4SW", ref asPositionRule);
                asHWPosition5 = ProcessHWVersionOptions(orderCode.Substring(21, 1), "Postion5HW", ref asPositionRule);
                asSWPosition5 = ProcessSWVersionOptions(orderCode.Substring(22, 1), "Postion5SW", ref asPositionRule);
                asHWPosition6 = ProcessHWVersionOptions(orderCode.Substring(24, 1), "Postion6HW", ref asPositionRule);
                asSWPosition6 = ProcessSWVersionOptions(orderCode.Substring(25, 1), "Postion6SW", ref asPositionRule);
                asHWPosition7 = ProcessHWVersionOptions(orderCode.Substring(27, 1), "Postion7HW", ref asPositionRule);
                asSWPosition7 = ProcessSWVersionOptions(orderCode.Substring(28, 1), "Postion7SW", ref asPositionRule);
                asHWPosition8 = ProcessHWVersionOptions(orderCode.Substring(30, 1), "Postion8HW", ref asPositionRule);
                asSWPosition8 = ProcessSWVersionOptions(orderCode.Substring(31, 1), "Postion8SW", ref asPositionRule);
                asHWPosition9 = ProcessHWVersionOptions(orderCode.Substring(33, 1), "Postion9HW", ref asPositionRule);
                asSWPosition9 = ProcessSWVersionOptions(orderCode.Substring(34, 1), "Postion9SW", ref asPositionRule);
                asHWPosition10 = ProcessHWVersionOptions(orderCode.Substring(36, 1), "Postion10HW", ref asPositionRule);
                asSWPosition10 = ProcessSWVersionOptions(orderCode.Substring(37, 1), "Postion10SW", ref asPositionRule);
            }
            catch (Exception e)
            {
                // A code shorter than 38 characters makes Substring throw; the exception becomes a
                // PCMToolMessage, so the fields assigned before the failing offset hold new lists
                // and the rest keep their previous values.
                var m = new PCMToolMessage("InitHardwareSoftwareOption:" + e.Message, Category.Exception);
            }
        }

        /// <summary>
        /// Collects the distinct second characters of the three-character rules, in first-seen
        /// order, and returns the XML options of the given group whose Value equals one of them,
        /// ignoring case. Example: rules A1x, A2y and A1z give values 1 and 2, so only options with
        /// Value 1 or 2 come back, grouped by value in that order.
        /// </summary>
        public ArrayList GetHardwareOption(ref ArrayList optionList, string cmbString, string moduleHardwareVer)
        {
            ArrayList valuesLst = new ArrayList();

            foreach (string s in optionList)
            {
                // Only rules of exactly three characters count; shorter or longer strings are
                // dropped here even if they passed the filter in ProcessHWVersionOptions.
                if (s.Length == 3)
                {
                    if (!valuesLst.Contains(s[1].ToString())) valuesLst.Add(s[1].ToString());
                }
            }
            ArrayList hwOptions = Xml_ReadOrderCode_Options(moduleHardwareVer);
            ArrayList strHardwareOption = new ArrayList();

            foreach (string s in valuesLst)
            {
                // If several XML options share a Value, each of them is added, so the result can
                // hold more entries than valuesLst.
                foreach (OrderDisplayValuePair odvp in hwOptions)
                {
                    if (odvp.Value.Equals(s, StringComparison.InvariantCultureIgnoreCase))
                    {
                        strHardwareOption.Add(odvp);
                    }
                }
            }
            return strHardwareOption;
        }
        /// <summary>
        /// Keeps the rules whose first character equals the order code character, ignoring case,
        /// and passes them to GetHardwareOption. Example: optionValue a with rules A1x and B2y
        /// keeps only A1x, which yields the options with Value 1.
        /// </summary>
        public ArrayList ProcessHWVersionOptions(string optionValue, string moduleHardwareVer, ref ArrayList rulesList)
        {
            ArrayList finalConditions = new ArrayList();

            foreach (string string_rule in rulesList)
            {
                if (string_rule[0].ToString().Equals(optionValue, StringComparison.InvariantCultureIgnoreCase)) finalConditions.Add(string_rule);
            }
            return GetHardwareOption(ref finalConditions, optionValue, moduleHardwareVer);
        }
        /// <summary>
        /// Works like GetHardwareOption but takes the third character of each three-character rule
        /// as the value to look up.
        /// </summary>
        public ArrayList GetSoftwareOption(ref ArrayList optionList, string cmbString, string moduleHardwareVer)
        {
            ArrayList valuesLst = new ArrayList();

            foreach (string s in optionList)
            {
                if (s.Length == 3)
                {
                    if (!valuesLst.Contains(s[2].ToString())) valuesLst.Add(s[2].ToString());
                }
            }

            ArrayList swOptions = Xml_ReadOrderCode_Options(moduleHardwareVer);
            ArrayList strSoftwareOption = new ArrayList();

            foreach (string s in valuesLst)
            {
                foreach (OrderDisplayValuePair odvp in swOptions)
                {
                    if (odvp.Value.Equals(s, StringComparison.InvariantCultureIgnoreCase))
                    {
                        strSoftwareOption.Add(odvp);
                    }
                }
            }
            return strSoftwareOption;
        }
        /// <summary>
        /// Keeps the rules whose second character equals the order code character, ignoring case,
        /// and resolves their third characters through GetSoftwareOption. Example: optionValue 1
        /// with rules A1x and B2y keeps A1x, so the options with Value x are returned.
        /// </summary>
        public ArrayList ProcessSWVersionOptions(string optionValue, string moduleHardwareVer, ref ArrayList rulesList)
        {
            ArrayList finalConditions = new ArrayList();

            foreach (string string_rule in rulesList)
            {
                if (string_rule[1].ToString().Equals(optionValue, StringComparison.InvariantCultureIgnoreCase)) finalConditions.Add(string_rule);
            }

            return GetSoftwareOption(ref finalConditions, optionValue, moduleHardwareVer);
        }


        /// <summary>
        /// Field 0 may be MODULE_NOT_CONFIGURED or must be a power supply rule, field 1 must be a
        /// power supply rule, field 2 a communication module rule, and field 3 must be configured.
        /// From the last field down to index 3, each configured field must be a position rule and
        /// its predecessor must be configured too, so configured positions form an unbroken run
        /// from index 3. Example: [NC, P, C, X, NC, Y] fails at index 5 because index 4 is not
        /// configured. The list needs at least four entries.
        /// </summary>
        public bool CheckFieldValidity(List<string> OrderNumberFields)
        {
            if (!OrderNumberFields[0].Equals(MODULE_NOT_CONFIGURED, StringComparison.InvariantCultureIgnoreCase) && !asPowerSupplyRule.Contains(OrderNumberFields[0])) return false;
            if (!asPowerSupplyRule.Contains(OrderNumberFields[1])) return false;
            if (!asCommModRule.Contains(OrderNumberFields[2])) return false;
            // Only field 0 is compared ignoring case; this and the later MODULE_NOT_CONFIGURED
            // checks use exact string equality.
            if (OrderNumberFields[3] == MODULE_NOT_CONFIGURED) return false;
            // At index 3 the predecessor is field 2, so field 3 also fails when field 2 equals
            // MODULE_NOT_CONFIGURED.
            for (int index = OrderNumberFields.Count - 1; index > 2; index--)
            {
                if (OrderNumberFields[index] != MODULE_NOT_CONFIGURED)
                {
                    if (OrderNumberFields[index - 1] !=  MODULE_NOT_CONFIGURED)
                    {
                        if (!asPositionRule.Contains(OrderNumberFields[index])) 
                            return false;
                    }
                    else
                        return false;
                }
            }
            return true;
        }


        // Clear stored order code list used for comparison
        private void ClearOrderCodeData()
        {
            // The lists are emptied in place rather than replaced, so any other holder of the same
            // list objects sees them emptied as well.
            asPowerSupply2.Clear();
            asPowerSupply1.Clear();
            asCommunicationModule.Clear();
            asPosition1.Clear();
            asPosition2.Clear();
            asPosition3.Clear();
            asPosition4.Clear();
            asPosition5.Clear();
            asPosition6.Clear();
            asPosition7.Clear();
            asPosition8.Clear();
            asPosition9.Clear();
            asPosition10.Clear();
            _asIedTypePlusCodes.Clear();
        }

        /// <summary>
        /// Fills _asIedTypePlusCodes with the OptionCode values of the IED_type group, but only
        /// when l_ProductTypeCodes holds entries; otherwise the previous plus codes stay. It
        /// queries the product type document, so it has to run before Xml_Dispose, as
        /// Init_OrderCodeData does.
        /// </summary>
        public void InitPlusCodes()
        {
            if (l_ProductTypeCodes == null || l_ProductTypeCodes.Count == 0)
                return;

            _asIedTypePlusCodes = Xml_ReadOrderCode_ProductTypeCodes("IED_type");
        }

        public string FormProductTypeCode()
        {
            string sNewProductTypeCode = string.Empty;

            return sNewProductTypeCode;

        }

        /// <summary>
        /// Drops the references to the loaded document and resource table on
        /// ConPackUtilitiesRIO.OrderNumber. Afterwards Get_ProductTypeCodePage_XmlDoc returns null,
        /// and the readers that catch nothing throw NullReferenceException until a loader runs
        /// again.
        /// </summary>
        public void Xml_Dispose()
        {
            ConPackUtilitiesRIO.OrderNumber.xDoc_ProductTypeCodePage = null;
            ConPackUtilitiesRIO.OrderNumber.resources_ProductTypeCodePage = null;
        }

        // This loads the xml doc for all product types. Used by upgrade
        public void Xml_ReadProductTypeCodes(IPCMNavigatorStructureObject nso)
        {
            string sResourcesPath = "";
            string sXMLPath = "";

            // Each iteration loads into this same XmlDocument, and Load replaces its content, so
            // after the loop only the last product type's document and resource table remain.
            xDoc_ProductTypeCodePage = new XmlDocument();
            // The list is reset to empty and nothing in this method fills it, which makes a
            // following InitPlusCodes return early unless the list is filled in between.
            l_ProductTypeCodes = new List<ProductTypeCodeData>();

            try
            {
                foreach (string sProductType in v_ProductTypes)
                {
                    object otd = nso.Kernel.GetObjectTypeDescriptorInstance(GetParentIEDNso(nso).PCMObjectType.Name);
                    string sFullPath = ((otd).GetType().Assembly.Location).ToString();
                    // Files are located relative to the assembly holding the parent IED's object
                    // type descriptor: GetParent gives the assembly's folder and two Parent steps
                    // climb further. Example: an assembly at X\A\B\C\lib.dll resolves to folder
                    // X\A.
                    string sParentPath = Directory.GetParent(sFullPath).Parent.Parent.FullName;

                    sXMLPath = Path.Combine(sParentPath, sProductType + ".xml");
                    // The resource file for the current language is preferred and the _en file is
                    // used only when it is missing; a missing fallback is left to ReadResources,
                    // which then returns null.
                    sResourcesPath = Path.Combine(sParentPath, sProductType + "_" + ConPackUtilitiesRIO.GetLanguage(nso) + ".resources");
                    if (!File.Exists(sResourcesPath)) sResourcesPath = Path.Combine(sParentPath, sProductType + "_en.resources");

                    // If Load throws, the catch ends the whole loop, so ReadResources is skipped
                    // for this and every later product type and the earlier resource table stays.
                    xDoc_ProductTypeCodePage.Load(sXMLPath);
                    resources_ProductTypeCodePage = ReadResources(sResourcesPath);
                }
            }
            catch (Exception e)
            {
                var m = new PCMToolMessage("Xml_ReadProductTypeCodes: " + e.Message, Category.Exception);
            }
        }

        // This loads a single xmldoc into the ProductTypeCodePage static. Used by Kernel
        public void Xml_ReadProductTypeCodes(IPCMNavigatorStructureObject nso, bool load_xdoc)
        {
            if (load_xdoc)
                Xml_LoadProductTypeCodesDoc(nso);

            // Replacing the list with an empty one means a following InitPlusCodes returns without
            // reading plus codes unless something fills the list in between.
            l_ProductTypeCodes = new List<ProductTypeCodeData>();

            try
            {
                // Reading element 0 inside the try turns a null or empty v_ProductTypes into a
                // logged message instead of an exception.
                string sProductTypeName = v_ProductTypes[0];
            }
            catch (Exception e)
            {
                var m = new PCMToolMessage("Xml_ReadProductTypeCodes: " + e.Message, Category.Exception);
            }
        }

        // This loads a single xmldoc into the ProductTypeCodePage static. Used by Kernel
        public void Xml_LoadProductTypeCodesDoc(IPCMNavigatorStructureObject nso)
        {
            string sResourcesPath = "";
            string sXMLPath = "";

            // The new document is assigned before the try, so if Load fails the readers see this
            // fresh document, not the one from an earlier load.
            xDoc_ProductTypeCodePage = new XmlDocument();

            try
            {
                // Only the first configured product type is used here, whereas the upgrade
                // overload loops over all of them.
                string sProductTypeName = v_ProductTypes[0];
                object otd = nso.Kernel.GetObjectTypeDescriptorInstance(GetParentIEDNso(nso).PCMObjectType.Name);
                string sFullPath = ((otd).GetType().Assembly.Location).ToString();
                string sParentPath = Directory.GetParent(sFullPath).Parent.Parent.FullName;
                sXMLPath = Path.Combine(sParentPath, sProductTypeName + ".xml");

                // Read localized resource file from correct location
                sResourcesPath = Path.Combine(sParentPath, sProductTypeName + "_" + ConPackUtilitiesRIO.GetLanguage(nso) + ".resources");
                if (!File.Exists(sResourcesPath)) sResourcesPath = Path.Combine(sParentPath, sProductTypeName + "_en.resources");

                // A failing Load skips ReadResources, so resources_ProductTypeCodePage keeps its
                // earlier value, which is null after Xml_Dispose.
                xDoc_ProductTypeCodePage.Load(sXMLPath);
                resources_ProductTypeCodePage = ReadResources(sResourcesPath);
            }
            catch (Exception e)
            {
                var m = new PCMToolMessage("Xml_LoadProductTypeCodesDoc: " + e.Message, Category.Exception);
            }
        }

        // Use to load resources for all IED's
        public Hashtable ReadResources(String path)
        {
            IResourceReader rr = null;
            Hashtable CSVData = null;

            try
            {
                // A missing or unreadable file makes the constructor throw; the catch then leaves
                // CSVData null, so callers get null rather than an empty table.
                rr = new ResourceReader(path);
                IDictionaryEnumerator myEnumerator = rr.GetEnumerator();

                // initialize the table containing the resources 
                CSVData = new Hashtable();
                // If enumeration fails partway, the entries read so far are still returned,
                // because the table was created before the loop.
                while (myEnumerator.MoveNext())
                {
                    CSVData.Add(myEnumerator.Key, myEnumerator.Value); // store current resource in table
                }
            }
            catch (Exception e)
            {
                var m = new PCMToolMessage(String.Format("ReadResources : {0}", e.Message), Category.Exception);
            }
            finally
            {
                // Closing in finally releases the file on both the success and the failure path.
                if (rr != null)
                    rr.Close();
            }

            return CSVData;
        }

        /// <summary>
        /// Returns the OrderCode attribute of the first Default element under ProductTypeCode, or
        /// an empty string when none matches; the XPath predicate already demands the attribute and
        /// the loop returns on its first pass. Exceptions such as a null document after Xml_Dispose
        /// are not caught here.
        /// </summary>
        public string Xml_ReadDefault_OrderCode()
        {
            string sXPath = "//ProductTypeCode/Default[@OrderCode]";
            XmlNodeList oXMLNodeNameList = Get_ProductTypeCodePage_XmlDoc().SelectNodes(sXPath);
            foreach (XmlNode xmlNode in oXMLNodeNameList)
            {
                string value = "";
                if (xmlNode.Attributes["OrderCode"] != null) value = xmlNode.Attributes["OrderCode"].Value.ToString();
                return value;
            }
            return "";
        }

        /// <summary>
        /// Based on the communication module level.
        /// </summary>
        /// <param name="Version">The communication module version.</param>
        /// <returns>The default order code.</returns>
        public string Xml_ReadDefault_OrderCode(string Version)
        {
            string sReturnValue = string.Empty;
            string sXPath = string.Empty;
            XmlNode sourceNodeXml = null;

            try
            {
                // Version is placed between single quotes, so 2.1 selects
                // Configuration[@CommunicationModule='2.1']/Default and only its first match is
                // used. A Version containing an apostrophe makes the expression invalid; that
                // exception, like a null document, is caught and yields an empty string.
                sXPath = "//ProductTypeCode/Configurations/Configuration[@CommunicationModule='" + Version + "']/Default";
                sourceNodeXml = Get_ProductTypeCodePage_XmlDoc().SelectSingleNode(sXPath);
                if (sourceNodeXml != null && sourceNodeXml.Attributes["OrderCode"] !=null)
                {
                    sReturnValue = sourceNodeXml.Attributes["OrderCode"].Value.ToString();
                }
            }
            catch (Exception ex)
            {
                var m = new PCMToolMessage("Xml_ReadDefault_OrderCode: " + ex.Message, Category.Exception);

                sReturnValue = string.Empty;
            }

            return sReturnValue;       
        }

        /// <summary>
        /// Builds one entry per child element of OrderCodeVersions in document order, with an empty
        /// string for each missing Id, IED_version or Conpack_version attribute. The list is
        /// replaced before the document is queried, so a failing query leaves it empty.
        /// Init_OrderCodeData calls this before it assigns OrderCodeVersion.
        /// </summary>
        public void Xml_ReadOrderCode_Versions()
        {
            ConPackUtilitiesRIO.OrderCodeVersions = new List<OrderCodeVersionInfo>();

            string sXPath = "//ProductTypeCode/OrderCodeVersions/*";
            XmlNodeList oXMLNodeNameList = Get_ProductTypeCodePage_XmlDoc().SelectNodes(sXPath);

            foreach (XmlNode xmlNode in oXMLNodeNameList)
            {
                string sId = "";
                string sIEDVersion = "";
                string sConpackVersion = "";

                if (xmlNode.Attributes["Id"] != null)              sId = xmlNode.Attributes["Id"].Value.ToString();
                if (xmlNode.Attributes["IED_version"] != null)     sIEDVersion = xmlNode.Attributes["IED_version"].Value.ToString();
                if (xmlNode.Attributes["Conpack_version"] != null) sConpackVersion = xmlNode.Attributes["Conpack_version"].Value.ToString();

                ConPackUtilitiesRIO.OrderCodeVersions.Add(new OrderCodeVersionInfo(sId, sIEDVersion, sConpackVersion));
            }
        }

        public ArrayList Xml_ReadOrderCode_Options(string id)
        {
            // Selects the children of the Digit whose Group equals id and whose Version is * or
            // contains the current OrderCodeVersion as a substring; the match is textual, so
            // version 1 also matches Version values such as 1,2 or 10.
            string sXPath = "//ProductTypeCode/OrderCodes/Digit[@Group='" + id + "']/*[contains(@Version, '" + ConPackUtilitiesRIO.OrderCodeVersion + "') or @Version='*']";
            ArrayList YourDVPair = new ArrayList();

            XmlNodeList oXMLNodeNameList = Get_ProductTypeCodePage_XmlDoc().SelectNodes(sXPath);
            OrderDisplayValuePair odvPair;
            foreach (XmlNode xmlNode in oXMLNodeNameList)
            {
                // Nodes missing either name or value are skipped; the pair's Value is what
                // GetHardwareOption and GetSoftwareOption compare with rule characters.
                if (xmlNode.Attributes["value"] != null && xmlNode.Attributes["name"] != null)
                {
                    odvPair = new OrderDisplayValuePair(xmlNode.Attributes["name"].Value.ToString(), xmlNode.Attributes["value"].Value.ToString());
                    YourDVPair.Add(odvPair);
                }
            }
            return YourDVPair;
        }

        /// <summary>
        /// Uses the same selection as Xml_ReadOrderCode_Options but also requires a ManageType
        /// attribute and passes it in place of name as the pair's first argument, so nodes without
        /// ManageType are left out.
        /// </summary>
        public ArrayList Xml_ReadManageType_Options(string id)
        {
            string sXPath = "//ProductTypeCode/OrderCodes/Digit[@Group='" + id + "']/*[contains(@Version, '" + ConPackUtilitiesRIO.OrderCodeVersion + "') or @Version='*']";
            ArrayList YourDVPair = new ArrayList();

            XmlNodeList oXMLNodeNameList = Get_ProductTypeCodePage_XmlDoc().SelectNodes(sXPath);
            OrderDisplayValuePair odvPair;
            foreach (XmlNode xmlNode in oXMLNodeNameList)
            {
                if (xmlNode.Attributes["value"] != null && xmlNode.Attributes["name"] != null && xmlNode.Attributes["ManageType"] != null)
                {
                    odvPair = new OrderDisplayValuePair(xmlNode.Attributes["ManageType"].Value.ToString(), xmlNode.Attributes["value"].Value.ToString());
                    YourDVPair.Add(odvPair);
                }
            }
            return YourDVPair;
        }

        public ArrayList Xml_ReadOrderCode_Rules(string id)
        {
            // Here id is inserted as an element name step rather than a Group value, so it must be
            // a valid element name or path under ValidOrderCodes; the Rule texts are then read
            // character by character by the Process*VersionOptions methods.
            string sXPath = "//ProductTypeCode/ValidOrderCodes/" + id + "/Rule[contains(@Version, '" + ConPackUtilitiesRIO.OrderCodeVersion + "') or @Version='*']";
            ArrayList YourDVPair = new ArrayList();

            XmlNodeList oXMLNodeNameList = Get_ProductTypeCodePage_XmlDoc().SelectNodes(sXPath);
            foreach (XmlNode xmlNode in oXMLNodeNameList)
            {
                // XmlNode.InnerText returns an empty string rather than null for an element
                // without text, so every selected Rule is added.
                if (xmlNode.InnerText != null)
                {
                    YourDVPair.Add(xmlNode.InnerText);
                }
            }
            return YourDVPair;
        }

        /// <summary>
        /// Looks up each node's Description attribute as a key in the resource table and returns
        /// the localized strings. Nodes without a Description or whose key is absent are skipped,
        /// so the list can be shorter than the one from Xml_ReadOrderCode_Options and positions
        /// need not line up. With a null table, as after Xml_Dispose, the first node with a
        /// Description makes the lookup throw.
        /// </summary>
        public ArrayList Xml_ReadOrderCode_Descriptions(string id)
        {
            string sXPath = "//ProductTypeCode/OrderCodes/Digit[@Group='" + id + "']/*[contains(@Version, '" + ConPackUtilitiesRIO.OrderCodeVersion + "') or @Version='*']";
            ArrayList YourDesc = new ArrayList();

            XmlNodeList oXMLNodeNameList = Get_ProductTypeCodePage_XmlDoc().SelectNodes(sXPath);
            foreach (XmlNode xmlNode in oXMLNodeNameList)
            {
                if (xmlNode.Attributes["Description"] != null)
                {
                    if (Get_ProductTypeCodePage_Resources()[xmlNode.Attributes["Description"].Value] != null)
                        YourDesc.Add(Get_ProductTypeCodePage_Resources()[xmlNode.Attributes["Description"].Value].ToString());
                }
            }
            return YourDesc;
        }

        /// <summary>
        /// Returns the OptionCode attribute of each selected node in document order, skipping nodes
        /// without one.
        /// </summary>
        public ArrayList Xml_ReadOrderCode_ProductTypeCodes(string id)
        {
            string sXPath = "//ProductTypeCode/OrderCodes/Digit[@Group='" + id + "']/*[contains(@Version, '" + ConPackUtilitiesRIO.OrderCodeVersion + "') or @Version='*']";
            ArrayList YourCodes = new ArrayList();

            XmlNodeList oXMLNodeNameList = Get_ProductTypeCodePage_XmlDoc().SelectNodes(sXPath);
            foreach (XmlNode xmlNode in oXMLNodeNameList)
            {
                if (xmlNode.Attributes["OptionCode"] != null) YourCodes.Add(xmlNode.Attributes["OptionCode"].Value.ToString());
            }
            return YourCodes;
        }

        /// <summary>
        /// Generates the ICD file from the specified nso.
        /// </summary>
        /// <param name="nso">The nso.</param>
        /// <returns>The ICD file path</returns>

        public string CreateSubTypeConfFile_FromAd(IPCMNavigatorStructureObject nso)
        {
            IPCMNavigatorStructureObject parentIedNso = GetParentIEDNso(nso);

            try
            {
                bool bSave = false;
                bool bRemove = false;

                IPCMNavigatorStructureObject iedNso = GetParentIEDNso(nso);
                string orderCodeVersion = ConPackUtilitiesRIO.OrderCodeVersion;
                OptionSetConfiguration configuration = null;
                string activeSubType = string.Empty;
                // Both file names below are derived from the configuration that matches the order
                // code stored on the parent IED.
                configuration = GetConfiguration_of_OrderCode(nso, ConPackUtilitiesRIO.GetOrderCodePropertyValue(iedNso));

                string sConfDataTypesFileName = GetProdTypeCodeConfigurationFileName(nso, ref configuration);
                string sXMLFilePath = "";

                // Functions
                List<Dictionary<string, string>> l_do = null;
                List<Dictionary<string, string>> l_da = null;
                List<string> l_doi = null;
                List<string> l_ln_negative = null;
                Dictionary<string, string> d_LNFD_mappings = null;
                List<Dictionary<string, string>> l_scaling_factor = null;
                List<Dictionary<string, string>> l_sc_AddDoiDaiTransforms = null;
                List<Dictionary<string, string>> l_sc_DaiUpdateTransforms = null;

                string sModulesFileName = GetProdTypeCodeConfigurationModulesFileName(nso, ref configuration);
                List<string> t_FunctionsList = null;

                // activeSubType is initialized empty and not reassigned in this method, so control
                // takes the else branch.
                if (activeSubType != "")
                {
                    // This overload's third out list is its negative LN list, which lands in l_doi
                    // here.
                    t_FunctionsList = GetFunctionListFromModulesFile(sModulesFileName, activeSubType, out l_do, out l_da, out l_doi);
                }
                else
                {
                    // System.Version compares each component as a number: 1.4.2 takes the older
                    // overload, while 1.5 and 1.10 take the newer one, since 10 is greater than 5.
                    // A string Version cannot parse throws and ends in the catch below.
                    Version ied600version = new Version(ConPackUtilitiesRIO.GetIEDVersion(nso));
                    if (ied600version >= new Version(1,5))
                    {
                        // Empty dictionaries are written to the object's ModulesInformation and
                        // ModulesPosInformation properties, where present, before the modules file
                        // is processed, replacing whatever they held.
                        Dictionary<string, int> modulesInformation = new Dictionary<string, int>();
                        Dictionary<string, int> modulesPosInformation = new Dictionary<string, int>();
                        if (nso.Dso.HasProperty("ModulesInformation"))
                            nso.Dso.SetPropertyValue("ModulesInformation", modulesInformation);
                        if (nso.Dso.HasProperty("ModulesPosInformation"))
                            nso.Dso.SetPropertyValue("ModulesPosInformation", modulesPosInformation);

                        // The newer overload also returns scaling factors and the two DAI
                        // transform lists; on the older path those three stay null and reach
                        // CreateSubTypeConfFile as null.
                        t_FunctionsList = ConPackUtilitiesRIO.OrderNumber.GetFunctionListFromModulesFile(nso, sModulesFileName, ref ConPackUtilitiesRIO.OrderNumber, out l_do, out l_da, out l_doi, out l_ln_negative, out d_LNFD_mappings, false,
                                                                                out l_scaling_factor, out l_sc_DaiUpdateTransforms, out l_sc_AddDoiDaiTransforms);
                    }
                    else
                    {
                        t_FunctionsList = ConPackUtilitiesRIO.OrderNumber.GetFunctionListFromModulesFile(sModulesFileName, ref ConPackUtilitiesRIO.OrderNumber, out l_do, out l_da, out l_doi, out l_ln_negative, out d_LNFD_mappings);        
                    }

                    // Save mandatory function to PDS
                    ConPackUtilitiesRIO.SaveMandatoryFunctionsToPDS(nso, l_ln_negative);

                    // Save LN-FD mappings to PDS
                    ConPackUtilitiesRIO.SaveLNFDMappingsToPDS(nso, d_LNFD_mappings);
                }

                // Create a new ICD
                bool createNew = CreateSubTypeConfFile(nso, ref l_do, ref l_da, ref l_doi, sConfDataTypesFileName, ref sXMLFilePath, ref l_scaling_factor, ref l_sc_DaiUpdateTransforms, ref l_sc_AddDoiDaiTransforms);

                // Only a successful creation stores the path on the object through SetADFilePath
                // and returns it; otherwise control falls through to the message after the try and
                // an empty string is returned.
                if (createNew)
                {
                    ConPackUtilitiesRIO.SetADFilePath(nso, sXMLFilePath);
                    return sXMLFilePath;
                }
            }

            catch (Exception e)
            {
                // The logged text uses the inner exception's message when that is non-empty, and
                // the exception is then rethrown to the caller.
                string sMessage = e.Message;
                if (e.InnerException != null && e.InnerException.Message != "")
                    sMessage = e.InnerException.Message;

                var m = new PCMToolMessage("CreateSubTypeConfFile_FromAd: " + sMessage, Category.Exception);
                throw e;
            }
            var mg = new PCMToolMessage("CreateSubTypeConfFile_FromAd: No file created!", Category.Exception);
            return "";
        }


        // Inits the product type options;
        public string Init_ProductTypes(IPCMNavigatorStructureObject nso)
        {
            // Returns the parent IED's IEDType, or an empty string when the property is absent.
            // Only one recognized type string sets v_ProductTypes, to a single fixed base name
            // used for the .xml and .resources files; any other value leaves v_ProductTypes as it
            // was.
            string sProdType = "";
            IPCMNavigatorStructureObject iednso = GetParentIEDNso(nso);
            if (iednso.Dso.HasProperty("IEDType"))
                sProdType = iednso.Dso.GetPropertyValue("IEDType").ToString();
            if (sProdType == "RIO600")
            {        
                this.v_ProductTypes = new string[] { "RIO600_1.8" };               
            }
            return sProdType;
        }

        public string Get_ProductType(IPCMNavigatorStructureObject nso)
        {
            // Returns the first product type's base name with .xml appended, after refreshing
            // v_ProductTypes; a null or empty array is caught and yields an empty string.
            string strProdType = string.Empty;
            try
            {
                this.Init_ProductTypes(nso);
                strProdType = this.v_ProductTypes[0].ToString() + ".xml";
            }
            catch (Exception e)
            {
                var m = new PCMToolMessage("Get_ProductType : " + e.Message, Category.Exception);
            }
            return strProdType;
        }

        public void Init_OrderCodeData(IPCMNavigatorStructureObject nso)
        {
            // Runs the whole order code set-up for the IED owning nso, in an order that matters:
            // the document is loaded before versions and options are read, OrderCodeVersion is set
            // before InitHardwareSoftwareOption and InitPlusCodes because their XPath filters use
            // it, and Xml_Dispose follows every reader because it drops the document they query.
            string sOrderCode = "";

            nso = GetParentIEDNso(nso);
            string sProdType = Init_ProductTypes(nso);

            if (nso.Dso.HasProperty("OrderCode"))
            {
                sOrderCode = ConPackUtilitiesRIO.GetOrderCodePropertyValue(nso);
            }

            // A missing or short code is replaced by a fixed default only for the recognized IED
            // type; for any other type the short code is passed on unchanged. A message naming the
            // product type is created whenever this branch runs.
            if (sOrderCode.Length < ConPackUtilitiesRIO.ORDER_CODE_LENGTH)
            {
                if (sProdType == "RIO600") sOrderCode = "---AA-LAG------------------------------";
                var m = new PCMToolMessage("Init_OrderCodeData default: " + sProdType, Category.Exception);
            }

            if (sOrderCode.Length >= ConPackUtilitiesRIO.ORDER_CODE_LENGTH)
            {
                // The character at index 5 picks the loader: A loads every product type through
                // the upgrade overload, anything else loads only the first. The fallback default
                // has - at index 5, so it takes the single-document path.
                string sLevel = sOrderCode[5].ToString();

                if (sProdType == "RIO600")
                {
                    if (sLevel == "A")
                    {
                        Xml_ReadProductTypeCodes(nso);
                    }
                    else
                    {
                        Xml_LoadProductTypeCodesDoc(nso);
                    }
                }
            }
            ConPackUtilitiesRIO.OrderNumber.Xml_ReadOrderCode_Versions();
            ConPackUtilitiesRIO.OrderCodeVersion = ConPackUtilitiesRIO.GetOrderCodeVersion(nso);
            ConPackUtilitiesRIO.OrderNumber.InitOptions();
            ConPackUtilitiesRIO.OrderNumber.InitHardwareSoftwareOption(ref sOrderCode);
            ConPackUtilitiesRIO.OrderNumber.InitPlusCodes();
            ConPackUtilitiesRIO.OrderNumber.Xml_Dispose();

            // Set runs after the document and resource references have been dropped.
            ConPackUtilitiesRIO.OrderNumber.Set(sOrderCode);
            
        }
        public XmlDocument Get_ProductTypeCodePage_XmlDoc()
        {
            // These are instance fields read from ConPackUtilitiesRIO.OrderNumber, so loaders that
            // write this instance's fields feed the readers only when they run on that same
            // object.
            return ConPackUtilitiesRIO.OrderNumber.xDoc_ProductTypeCodePage;
        }

        // Get the resources table from the ProductTypeCodePage static
        public Hashtable Get_ProductTypeCodePage_Resources()
        {
            return ConPackUtilitiesRIO.OrderNumber.resources_ProductTypeCodePage;
        }

        /// <summary>
        /// Gets the function list from Partial ad/id files.
        /// </summary>
        /// <param name="t_ConfDataTypeFileName">The partial ad/id file.</param>
        /// <returns>returns the list of valid functions from partial file</returns>
        public List<string> GetFunctionListFromAd(string t_ConfDataTypeFileName)
        {
            List<string> t_retList = null;
            XmlDocument xDoc = null;


            try
            {
                xDoc = new XmlDocument();
                xDoc.PreserveWhitespace = false;
                xDoc.Load(t_ConfDataTypeFileName);
            }
            catch (Exception e)
            {
                var m = new PCMToolMessage(string.Format("GetFunctionListFromAd : {0}", e.Message), Category.Exception);
                // The load failure is logged and replaced by a new exception carrying only the
                // FailedToLoad text and file name, with no inner exception attached.
                throw new Exception(string.Format("{0} ", Dyn_ConPackUtilities.FailedToLoad) + t_ConfDataTypeFileName);
            }

            // Each LN0 yields its LDevice inst, a dot, then lnClass and inst; each LN below also
            // puts its prefix before lnClass. Example: LDevice inst LD0 with LN0 lnClass LLN0 and
            // an LN with prefix DC, lnClass XCBR, inst 1 gives LD0.LLN0 and LD0.DCXCBR1. Missing
            // attributes contribute empty text.
            string xPath = "/SCL/IED/AccessPoint/Server/LDevice/LN0";
            XmlNodeList nodes = XMLHandler.GetXPathNodes(xDoc, xPath);
            t_retList = new List<string>();

            foreach (XmlNode LN0 in nodes)
            {
                string lnInst = "", lnType = "", LNinst = "";

                if (LN0.ParentNode.Attributes["inst"] != null)
                    lnInst = LN0.ParentNode.Attributes["inst"].Value.ToString();

                if (LN0.Attributes["lnClass"] != null)
                    lnType = LN0.Attributes["lnClass"].Value.ToString();

                if (LN0.Attributes["inst"] != null)
                    LNinst = LN0.Attributes["inst"].Value.ToString();

                t_retList.Add(lnInst + "." + lnType + LNinst);
            }

            xPath = "/SCL/IED/AccessPoint/Server/LDevice/LN";
            nodes = XMLHandler.GetXPathNodes(xDoc, xPath);
            
            foreach (XmlNode LNode in nodes)
            {
                string lnInst = "", LNinst = "", lnType = "", prefix = "";

                if (LNode.ParentNode.Attributes["inst"] != null)
                    lnInst = LNode.ParentNode.Attributes["inst"].Value.ToString();

                if (LNode.Attributes["prefix"] != null)
                    prefix = LNode.Attributes["prefix"].Value.ToString();

                if (LNode.Attributes["lnClass"] != null)
                    lnType = LNode.Attributes["lnClass"].Value.ToString();

                if (LNode.Attributes["inst"] != null)
                    LNinst = LNode.Attributes["inst"].Value.ToString();

                t_retList.Add(lnInst + "." + prefix + lnType + LNinst);
            }

            nodes = null;
            xDoc = null;

            return t_retList;
        }

        /// <summary>
        /// The product type code is split on + and each part is trimmed, so P1 + P2 gives P1 and
        /// P2. For each listed PRODUCT, each child's name is taken as a module name whose LN names
        /// go into the result and whose DO and DA elements each become a dictionary of all their
        /// attributes. Afterwards the LNs of unlisted products' modules that are not already in the
        /// result are collected in l_ln_negative.
        /// </summary>
        public List<string> GetFunctionListFromModulesFile(string t_ConfModulesFileName, string t_ProductTypeCode, out List<Dictionary<string, string>> l_do, out List<Dictionary<string, string>> l_da, out List<string> l_ln_negative)
        {
            List<string> t_retList = new List<string>();
            l_do = new List<Dictionary<string, string>>();
            l_da = new List<Dictionary<string, string>>();
            l_ln_negative = new List<string>();

            string[] pTypes = t_ProductTypeCode.Split('+');

            // The out lists are created before this early return, so an empty file name gives a
            // null result but empty, non-null out lists.
            if (t_ConfModulesFileName == "")
                return null;

            XmlDocument xDoc = null;
            try
            {
                xDoc = new XmlDocument();
                xDoc.PreserveWhitespace = false;
                xDoc.Load(t_ConfModulesFileName);
            }
            catch (Exception e)
            {
                var m = new PCMToolMessage(string.Format("GetFunctionListFromModulesFile : {0}", e.Message), Category.Exception);
                throw new Exception(string.Format("{0} ", Dyn_ConPackUtilities.FailedToLoad) + t_ConfModulesFileName);
            }

            foreach (string s in pTypes)
            {
                string xPath = "/xml/PRODUCT[@name='" + s.Trim() + "']/*";
                XmlNodeList nodes = xDoc.SelectNodes(xPath);
                foreach (XmlNode node in nodes)
                {
                    string module_name = "";
                    if (node.Attributes["name"] != null) module_name = node.Attributes["name"].Value.ToString();

                    // LN for module.
                    xPath = "/xml/MODULE[@name='" + module_name + "']/LN";
                    XmlNodeList ln_nodes = xDoc.SelectNodes(xPath);
                    foreach (XmlNode ln_node in ln_nodes)
                    {
                        // LNs of the ach_custom module are not added to the result, though its DO
                        // and DA entries are still collected; an LN name shared by several modules
                        // is added once per module.
                        if (ln_node.Attributes["name"] != null && module_name != "ach_custom") t_retList.Add(ln_node.Attributes["name"].Value.ToString());
                    }

                    // DO for module.
                    xPath = "/xml/MODULE[@name='" + module_name + "']/DO";
                    XmlNodeList do_nodes = xDoc.SelectNodes(xPath);
                    foreach (XmlNode do_node in do_nodes)
                    {
                        Dictionary<string, string> dTemp = new Dictionary<string, string>();
                        foreach (XmlAttribute attr in do_node.Attributes)
                            dTemp.Add(attr.Name, attr.Value.ToString());

                        // DO and DA entries accumulate over all listed products, so a module
                        // listed under two products contributes its entries twice.
                        l_do.Add(dTemp);
                    }

                    // DA for module.
                    xPath = "/xml/MODULE[@name='" + module_name + "']/DA";
                    XmlNodeList da_nodes = xDoc.SelectNodes(xPath);
                    foreach (XmlNode da_node in da_nodes)
                    {
                        Dictionary<string, string> dTemp = new Dictionary<string, string>();
                        foreach (XmlAttribute attr in da_node.Attributes)
                            dTemp.Add(attr.Name, attr.Value.ToString());

                        l_da.Add(dTemp);
                    }
                }
            }

            // LN for other functions
            XmlNodeList oProductNodes = xDoc.SelectNodes("/xml/PRODUCT/@name");
            List<string> l_prod = new List<string>();
            foreach (string s in pTypes)
            {
                l_prod.Add(s.Trim());
            }

            // Product names are matched exactly against the trimmed parts. This pass scans only
            // MODULE children of unlisted products, whereas the first pass took every child
            // element, and an LN may enter l_ln_negative more than once when several unlisted
            // modules carry it.
            foreach (XmlNode oNode in oProductNodes)
            {
                if (!l_prod.Contains(oNode.Value))
                {
                    string xPath = "/xml/PRODUCT[@name='" + oNode.Value + "']/MODULE/@name";
                    XmlNodeList nodes = xDoc.SelectNodes(xPath);
                    foreach (XmlNode node in nodes)
                    {
                        xPath = "/xml/MODULE[@name='" + node.Value + "']/LN";
                        XmlNodeList ln_nodes = xDoc.SelectNodes(xPath);
                        foreach (XmlNode ln_node in ln_nodes)
                        {
                            if (!t_retList.Contains(ln_node.Attributes["name"].Value)) l_ln_negative.Add(ln_node.Attributes["name"].Value);
                        }
                    }
                }
            }

            xDoc = null;

            return t_retList;
        }
    }
}
