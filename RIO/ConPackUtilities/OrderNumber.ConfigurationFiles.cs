using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using Dyn_ConPackUtilities = DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Dyn_ConPackUtilities;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
	public partial class OrderNumber
	{

        /// <summary>
        /// Each hardware position comes in three forms: the field itself, its HW form and its SW
        /// form. They take consecutive values, so the field for position n is 9 + 3 × (n − 1); for
        /// example, Position4 = 18, HWPosition4 = 19 and SWPosition4 = 20.
        /// </summary>
        public enum FieldType
        {
            PowerSupply2 = 0,
            HWPowerSupply2 = 1,
            SWPowerSupply2 = 2,
            PowerSupply1 = 3,
            HWPowerSupply1 = 4,
            SWPowerSupply1 = 5,
            CommunicationModule = 6,
            HWCommunicationModule = 7,
            SWCommunicationModule = 8,
            Position1 = 9,
            HWPosition1 = 10,
            SWPosition1 = 11,
            Position2 = 12,
            HWPosition2 = 13,
            SWPosition2 = 14,
            Position3 = 15,
            HWPosition3 = 16,
            SWPosition3 = 17,
            Position4 = 18,
            HWPosition4 = 19,
            SWPosition4 = 20,
            Position5 = 21,
            HWPosition5 = 22,
            SWPosition5 = 23,
            Position6 = 24,
            HWPosition6 = 25,
            SWPosition6 = 26,
            Position7 = 27,
            HWPosition7 = 28,
            SWPosition7 = 29,
            Position8 = 30,
            HWPosition8 = 31,
            SWPosition8 = 32,
            Position9 = 33,
            HWPosition9 = 34,
            SWPosition9 = 35,
            Position10 = 36,
            HWPosition10 = 37,
            SWPosition10 = 38
        }

        /// <summary>
        /// Does the actual parameter modification based on the values passed into the ProcessMBTParameters() method.
        /// This also takes into account what to change within the case statement - switching parameters' visibility,
        /// changing the value, and changing the set of values for a particular parameter.
        /// </summary>
        /// <param name="xdoc">XML FBDescriptions document to be modified.</param>
        /// <param name="t_signal">The signal to be modified within the case statement.</param>
        /// <param name="kvp">
        /// The value to be appended to the signal name. This represents what to do to the signal. If 
        /// the key is 'visibility', then the signal's visibililty is being changed ('false' for not visible, 'true'
        /// for visible).  If 'value', this represents a new 
        /// default signal value. If 'values', this represents what the signal allows as valid input.
        /// </param>
        /// <param name="isRegex">
        /// Indicates whether or not the name passed in is a regular expression with which to match, or a 
        /// simple parameter name. This is to facilitate the ability to dynamically match the parameter name.
        /// For example, if this is set to 'true', the name may be '^TIZONE\d{3}$'. This indicates that the 
        /// name of the parameter should be TIZONE prepended and a 3-digit integer.
        /// </param>
        private static void ParameterFiltering(XmlDocument xdoc, string t_signal, KeyValuePair<string, string> kvp, 
            bool isRegex = false)
        {
            // Determine what needs to be done based on the value in the kvp's key.
            if (kvp.Key == "value")
            {
                // Every branch logs a failure and swallows it, so one bad parameter does not stop
                // the filtering of the others.
                try
                {
                    // Find the node(s) that matches the parameter name within the case statement, and set it's
                    // value to the value passed in via the kvp parameter.
                    string strXpath = "/local:SCL/local:IED/local:Private[@type='DRAVEVIO_CommonSA_FBDescription']/commonSA:SAObjects/commonSA:Object/commonSA:Parameters/commonSA:Parameter[@name='" + t_signal + "']/commonSA:Value";
                    // This first tries a plain Value directly under the parameter. Only when there
                    // is none, and the parameter carries a "cases" attribute, are the Value
                    // elements inside each Case Condition updated instead.
                    XmlNodeList xList = XMLHandler.GetXPathNodes(xdoc, strXpath);
                    if (xList == null || xList.Count == 0)
                    {
                        strXpath = "/local:SCL/local:IED/local:Private[@type='DRAVEVIO_CommonSA_FBDescription']/commonSA:SAObjects/commonSA:Object/commonSA:Parameters/commonSA:Parameter[@name='" + t_signal + "']";
                        XmlNode caseNode = XMLHandler.GetXPathNode(xdoc, strXpath);
                        if( caseNode != null)
                        {
                            if( caseNode.Attributes["cases"] != null)
                            {
                                strXpath = "/local:SCL/local:IED/local:Private[@type='DRAVEVIO_CommonSA_FBDescription']/commonSA:SAObjects/commonSA:Object/commonSA:Parameters/commonSA:Parameter[@name='" + t_signal + "']/commonSA:Case/commonSA:Condition/commonSA:Value";
                                xList = XMLHandler.GetXPathNodes(xdoc, strXpath);
                            }
                        }
                    }
                    // If the parameter does not exist, or has no cases, xList may be empty or null
                    // here. A null list ends up in the catch block and is logged.
                    foreach (XmlNode cNode in xList)
                    {
                        // Each Value must already have a text child, because the new value
                        // replaces that child's text.
                        cNode.FirstChild.Value = kvp.Value;
                    }
                }
                catch (Exception ex)
                {
                    new PCMToolMessage(string.Format("ParamterFiltering : {0}", ex.Message), Category.Exception);
                }
            }
            else if (kvp.Key == "values")
            {
                try
                {
                    // Break apart the value string into a string list using a comma separator.
                    // Initially the 'values' attribute is filled with all available signal values to show
                    // for the signal name, and here we modify that list by removing those that are not
                    // supported by the hardware.
                    List<string> lstValueStrings = new List<string>(kvp.Value.Split(','));

                    // Find the matching node within the case statement.
                    string strXpath = "/local:SCL/local:IED/local:Private[@type='DRAVEVIO_CommonSA_FBDescription']/commonSA:SAObjects/commonSA:Object/commonSA:Parameters/commonSA:Parameter[@name='" + t_signal + "']/commonSA:Values";
                    XmlNodeList xList = XMLHandler.GetXPathNodes(xdoc, strXpath);
                    if (xList == null || xList.Count == 0)
                    {
                        strXpath = "/local:SCL/local:IED/local:Private[@type='DRAVEVIO_CommonSA_FBDescription']/commonSA:SAObjects/commonSA:Object/commonSA:Parameters/commonSA:Parameter[@name='" + t_signal + "']";
                        XmlNode caseNode = XMLHandler.GetXPathNode(xdoc, strXpath);
                        if (caseNode != null)
                        {
                            if (caseNode.Attributes["cases"] != null)
                            {
                                strXpath = "/local:SCL/local:IED/local:Private[@type='DRAVEVIO_CommonSA_FBDescription']/commonSA:SAObjects/commonSA:Object/commonSA:Parameters/commonSA:Parameter[@name='" + t_signal + "']/commonSA:Case/commonSA:Condition/commonSA:Values";
                                xList = XMLHandler.GetXPathNodes(xdoc, strXpath);
                            }
                        }
                    }
                    // Each value element whose "value" attribute is not in the whitelist is
                    // removed. When the whitelist shares nothing with the existing values, every
                    // value is removed.
                    foreach (XmlNode cNode in xList)
                    {
                        // Nodes to remove are collected first, because removing children while
                        // iterating ChildNodes would skip siblings.
                        ArrayList alToRemove = new ArrayList();
                        
                        // Indexing: Note that we're indexing by integer, not string.  Because there are different ways
                        // to list the allowable values for a parameter, we must work with the set of values a particular
                        // way.  For wrapper and normal functions, the ChildNodes of the 'values' attribute represent the
                        // child values.  However, when the 'values' attribute has an attribute called 'cases', it is indexed
                        // just like it would be for normal parameters; therefore, we must navigate to the ChildNodes of the
                        // specific cases Condition that matches, or list of 'values' we're trying to modify.
                        foreach (XmlNode vNode in cNode.ChildNodes)
                        {
                            // Check each value of the list passed in against an instance of a 'value' element within 
                            // the 'values' element.
                            if (!lstValueStrings.Contains(vNode.Attributes["value"].Value.ToString()))
                            {
                                // If it doesn't match any value from the list passed in, add it to an array list of
                                // 'value' XML elements meant for removal.
                                alToRemove.Add(vNode);
                            }
                        }
                        // Finally, remove any child node elements determined to not be valid for the signal based on the
                        // hardware constraints.
                        foreach (XmlNode vNode in alToRemove)
                        {
                            if (cNode != null)
                            {
                                cNode.RemoveChild(vNode);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    new PCMToolMessage(string.Format("ParameterFiltering : {0}", ex.Message), Category.Exception);
                }
            }
            else if (kvp.Key == "visibility")
            {
                try
                {
                    // Without isRegex the name must match exactly. With isRegex, t_signal is used
                    // as an XPath starts-with prefix, not as a regular expression, so "^" or "\d"
                    // would be taken literally.
                    if (!isRegex)
                    {

                        // Find the node(s) that matches the parameter name within the case statement, and set it's
                        // visibility to the value passed in via the kvp parameter.
                        string strXpath = "/local:SCL/local:IED/local:Private[@type='DRAVEVIO_CommonSA_FBDescription']/commonSA:SAObjects/commonSA:Object/commonSA:Parameters/commonSA:Parameter[@name='" + t_signal + "']/commonSA:Access";
                        XmlNode xNode = XMLHandler.GetXPathNode(xdoc, strXpath);
                        XmlNodeList xList = null;
                        // The Case Access lookup is used only when the parameter has no direct
                        // Access element. Within it, Condition Access elements take precedence
                        // over Access elements placed directly under Case.
                        if (xNode == null)
                        {
                            strXpath = "/local:SCL/local:IED/local:Private[@type='DRAVEVIO_CommonSA_FBDescription']/commonSA:SAObjects/commonSA:Object/commonSA:Parameters/commonSA:Parameter[@name='" + t_signal + "']";
                            XmlNode caseNode = XMLHandler.GetXPathNode(xdoc, strXpath);
                            if( caseNode != null )
                            {
                                if( caseNode.Attributes["cases"] != null )
                                {
                                    strXpath = "/local:SCL/local:IED/local:Private[@type='DRAVEVIO_CommonSA_FBDescription']/commonSA:SAObjects/commonSA:Object/commonSA:Parameters/commonSA:Parameter[@name='" + t_signal + "']/commonSA:Case/commonSA:Condition/commonSA:Access";
                                    xList = XMLHandler.GetXPathNodes(xdoc, strXpath);
                                    if (xList == null || xList.Count == 0)
                                    {
                                        strXpath = "/local:SCL/local:IED/local:Private[@type='DRAVEVIO_CommonSA_FBDescription']/commonSA:SAObjects/commonSA:Object/commonSA:Parameters/commonSA:Parameter[@name='" + t_signal + "']/commonSA:Case/commonSA:Access";
                                        xList = XMLHandler.GetXPathNodes(xdoc,strXpath);
                                    }
                                }
                            }
                        }
                        if (xNode != null)
                        {
                            // When an Access element has no "visible" attribute, one is created,
                            // so the requested visibility always ends up on the element.
                            if (xNode.Attributes["visible"] != null)
                                xNode.Attributes["visible"].Value = kvp.Value;
                            else
                            {
                                XmlAttribute attrib = xdoc.CreateAttribute("visible");
                                attrib.Value = kvp.Value;
                                xNode.Attributes.Append(attrib);
                            }

                        }
                        else if (xList != null)
                        {
                            foreach (XmlNode node in xList)
                            {
                                if (node.Attributes["visible"] != null)
                                {
                                    node.Attributes["visible"].Value = kvp.Value;
                                }
                                else
                                {
                                    XmlAttribute attrib = xdoc.CreateAttribute("visible");
                                    attrib.Value = kvp.Value;
                                    node.Attributes.Append(attrib);
                                }
                            }
                        }
                    }
                    else if (isRegex)
                    {

                        // Lastly, modify visibility of a parameter by name.  In this case, the signal name passed
                        // in is a regular expression with which to search.  For example, if we wanted to visually hide
                        // all the TIZONE named signals, we'd pass in the regular expression 'TIZONE' as 't_signal' and 
                        // the visibility flag (false) in the KeyValuePair.  We'd then search all descriptions for any name
                        // which started with TIZONE and visually hide those.  The issue then is what to do if one wants to
                        // unhide those or only hide it in a single description (like TMS indication signals or the like) and
                        // unhide them for the remaining descriptions to which the basic function applies.  We first tackle
                        // unhiding the parameter.

                        string strXpath = "/local:SCL/local:IED/local:Private[@type='DRAVEVIO_CommonSA_FBDescription']/commonSA:SAObjects/commonSA:Object/commonSA:Parameters/commonSA:Parameter[starts-with(@name,'" + t_signal + "')]/commonSA:Access";
                        XmlNodeList xList = XMLHandler.GetXPathNodes(xdoc, strXpath);
                        XmlNodeList xCaseList = null;
                        if (xList != null)
                        {
                            foreach (XmlNode node in xList)
                            {
                                if (node.Attributes["visible"] != null)
                                    node.Attributes["visible"].Value = kvp.Value;
                                else
                                {
                                    XmlAttribute attrib = xdoc.CreateAttribute("visible");
                                    attrib.Value = kvp.Value;
                                    node.Attributes.Append(attrib);
                                }
                            }
                        }

                        // We've checked the parameters within the 'Parameters' element; now we
                        // must check whether there are any matches within 'Cases'.
                        strXpath = "/local:SCL/local:IED/local:Private[@type='DRAVEVIO_CommonSA_FBDescription']/commonSA:SAObjects/commonSA:Object/commonSA:Parameters/commonSA:Parameter[starts-with(@name,'" + t_signal + "')]";
                        XmlNodeList cList = XMLHandler.GetXPathNodes(xdoc, strXpath);
                        foreach (XmlNode pNode in cList)
                        {
                            if (pNode != null)
                            {
                                if (pNode.Attributes["cases"] != null)
                                {
                                    // The lookup is repeated with the exact name of each matching
                                    // parameter, so only that parameter's Case elements are
                                    // touched.
                                    strXpath = "/local:SCL/local:IED/local:Private[@type='DRAVEVIO_CommonSA_FBDescription']/commonSA:SAObjects/commonSA:Object/commonSA:Parameters/commonSA:Parameter[@name='" + pNode.Attributes["name"].Value + "']/commonSA:Case/commonSA:Condition/commonSA:Access";
                                    xCaseList = XMLHandler.GetXPathNodes(xdoc, strXpath);
                                    if (xCaseList == null || xCaseList.Count == 0)
                                    {
                                        strXpath = "/local:SCL/local:IED/local:Private[@type='DRAVEVIO_CommonSA_FBDescription']/commonSA:SAObjects/commonSA:Object/commonSA:Parameters/commonSA:Parameter[@name='" + pNode.Attributes["name"].Value + "']/commonSA:Case/commonSA:Access";
                                        xCaseList = XMLHandler.GetXPathNodes(xdoc, strXpath);
                                    }
                                }
                            }

                            if (xCaseList != null)
                            {
                                foreach (XmlNode node in xCaseList)
                                {
                                    if (node.Attributes["visible"] != null)
                                    {
                                        node.Attributes["visible"].Value = kvp.Value;
                                    }
                                    else
                                    {
                                        XmlAttribute attrib = xdoc.CreateAttribute("visible");
                                        attrib.Value = kvp.Value;
                                        node.Attributes.Append(attrib);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    new PCMToolMessage(string.Format("ParameterFiltering : {0}", ex.Message), Category.Exception);
                }
            }
            else if (kvp.Key == "Min" || kvp.Key == "Max")
            {
                try
                {
                    // This code modifies the 'Min' and 'Max' parameter 'Values' attribute to adjust for
                    // available scales of Milliamperes. This does the same thing that wrapper functions do,
                    // but without using XML transformation files.

                    // Find the parameter.
                    string strXpath =
                        "/local:SCL/local:IED/local:Private[@type='DRAVEVIO_CommonSA_FBDescription']/commonSA:SAObjects/commonSA:Object/commonSA:Parameters/commonSA:Parameter[@name='" +
                        t_signal + "']";
                    XmlNode xNode = XMLHandler.GetXPathNode(xdoc, strXpath);
                    if (xNode != null)
                    {
                        // Min and Max are changed only for parameters that have cases. The lookup
                        // tries Values directly under Case first, then Values under Case
                        // Condition.
                        if (xNode.Attributes["cases"] != null)
                        {
                            // Break the value string into 2 strings, the first for the old value and the second for the replacement value.
                            List<string> lstMinMaxValues = new List<string>(kvp.Value.Split(';'));
                            if ((lstMinMaxValues != null) && (lstMinMaxValues.Count > 1))
                            {
                                strXpath =
                                    "/local:SCL/local:IED/local:Private[@type='DRAVEVIO_CommonSA_FBDescription']/commonSA:SAObjects/commonSA:Object/commonSA:Parameters/commonSA:Parameter[@name='" +
                                    t_signal + "']/commonSA:Case/commonSA:Values/commonSA:" + kvp.Key;
                                XmlNodeList xList = XMLHandler.GetXPathNodes(xdoc, strXpath);
                                if (xList == null || xList.Count == 0)
                                {
                                    strXpath =
                                        "/local:SCL/local:IED/local:Private[@type='DRAVEVIO_CommonSA_FBDescription']/commonSA:SAObjects/commonSA:Object/commonSA:Parameters/commonSA:Parameter[@name='" +
                                        t_signal + "']/commonSA:Case/commonSA:Condition/commonSA:Values/commonSA:" +
                                        kvp.Key;
                                    xList = XMLHandler.GetXPathNodes(xdoc, strXpath);
                                }
                                if (xList != null)
                                {
                                    if (xList.Count > 0)
                                    {
                                        foreach (XmlNode node in xList)
                                        {
                                            if (node.InnerText.Equals(lstMinMaxValues[0]))
                                            {
                                                node.InnerText = lstMinMaxValues[1];
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    new PCMToolMessage(string.Format("ParameterFiltering : {0}", ex.Message), Category.Exception);
                }
            }


        }

        /// <summary>
        /// Builds a map from the text of each physical (view 'PHY') IN or OUT of the tACT function
        /// blocks to its guid. It returns an empty map when there is no document.
        /// </summary>
        private Dictionary<string, string> GetHwChannelIds(XmlDocument xdoc)
        {
            Dictionary<string, string> dHwChannelIds = new Dictionary<string, string>();

            string strXpath = "/local:SCL/local:IED/local:Private[@type='tACT']/tACT:FB/tACT:IN[@view='PHY'] |" +
                "/local:SCL/local:IED/local:Private[@type='tACT']/tACT:FB/tACT:OUT[@view='PHY']";

            if (xdoc == null)
                return dHwChannelIds; // Return empty dictionary

            XmlNodeList xList = XMLHandler.GetXPathNodes(xdoc, strXpath);
            foreach (XmlNode xNode in xList)
            {
                // Dictionary.Add throws when the same channel text appears twice. The caller
                // catches this, so the map stays empty from that point on.
                if (xNode.Attributes["guid"] != null && xNode.InnerText != null)
                    dHwChannelIds.Add(xNode.InnerText, xNode.Attributes["guid"].Value);
            }
            return dHwChannelIds;
        }

        /// <summary>
        /// The property is set before the file is resolved, so the configuration file name is
        /// recorded even when that file turns out to be missing.
        /// </summary>
        public string GetProdTypeCodeConfigurationFileName(IPCMNavigatorStructureObject nso, ref OptionSetConfiguration osc)
        {
            //If this function is called from file modifier when writing the ICD file, the conpack version is not well defined yet.
            //Store the config file name and version so that it can be used to set the conpack version. When the function is called from
            //createActL/DSheet or when the ICD file happens to be fetched from pc-tool without file modifier, the nso is updated with the config file name.
            nso.SetPropertyValue("ConfigFileName", typeof(string), osc.ConfigFile);

            string t_ADFileName_BasicUnit = ConPackUtilitiesRIO.GetADFilePath(nso, false, false);
            FileInfo fi = new FileInfo(t_ADFileName_BasicUnit);
            // The configuration file is looked for in the same directory as the default basic unit
            // AD file. When it is missing, the default AD file path is returned instead.
            FileInfo del_fi = new FileInfo(Path.Combine(fi.DirectoryName, osc.ConfigFile));
            if (del_fi.Exists)
            {
                t_ADFileName_BasicUnit = del_fi.FullName;
                new PCMToolMessage("Using file " + del_fi.FullName, Category.Exception);
                new PCMToolMessage("(" + osc.Description + ")", Category.Exception);
            }
            else
            {
                new PCMToolMessage("Missing file " + del_fi.FullName, Category.Exception);
                new PCMToolMessage("(" + osc.Description + ")", Category.Exception);
                t_ADFileName_BasicUnit = ConPackUtilitiesRIO.GetADFilePath(nso, false, false);
            }
            return t_ADFileName_BasicUnit;
        }


        /// <summary>
        /// An empty default modules path is returned unchanged. Otherwise the modules file of the
        /// configuration must exist beside it, or an exception is thrown.
        /// </summary>
        public string GetProdTypeCodeConfigurationModulesFileName(IPCMNavigatorStructureObject nso, ref OptionSetConfiguration osc)
        {
            string t_ADFileName_ModulesOnly = ConPackUtilitiesRIO.GetADModulesFilePath(nso);

            if (t_ADFileName_ModulesOnly.Length > 0)
            {
                FileInfo fi = new FileInfo(t_ADFileName_ModulesOnly);
                FileInfo mod_fi = new FileInfo(Path.Combine(fi.DirectoryName, osc.ModulesFile));

                if (mod_fi.Exists)
                {
                    t_ADFileName_ModulesOnly = mod_fi.FullName;
                    // The resolved modules path is stored on the nso, so later lookups use it.
                    ConPackUtilitiesRIO.SetADModulesFilePath(nso, t_ADFileName_ModulesOnly);
                    new PCMToolMessage("Using file " + mod_fi.FullName, Category.Exception);
                }
                else
                {
                    throw new Exception(string.Format("GetModulesFileName: {0} ", Dyn_ConPackUtilities.MissingFile) + mod_fi.FullName);
                }
            }
            return t_ADFileName_ModulesOnly;
        }

        /// <summary>
        /// Maps a product type code of the form "basic unit + option + option ..." to the first
        /// valid option set configuration for the current order code version. It returns null when
        /// the basic unit is unknown or no option set matches.
        /// </summary>
        public OptionSetConfiguration GetValidOptionsConfiguration(string t_ProductTypeCode)
        {
            string t_BasicUnitCode = "";
            List<string> lstOptionCodes = new List<string>();
            string[] bu_occ_array = new string[0];
            // An empty code leaves the array empty, so the basic unit stays "" and GetProductType
            // finds no product type.
            if (t_ProductTypeCode != "")
                bu_occ_array = t_ProductTypeCode.Split('+');

            if (bu_occ_array.Length > 0)
                t_BasicUnitCode = bu_occ_array[0].Trim();

            // The product type is found from the basic unit alone, which is the part before the
            // first '+'.
            string t_ProductType = GetProductType(t_BasicUnitCode);

            // Here we test for direct order codes
            string[] subCodes = t_ProductTypeCode.Split('+');
            List<string> subCodeList = new List<string>();
            for (int i = 0; i < subCodes.Length; i++)
            {
                subCodeList.Add(subCodes[i].Trim());
            }

            // For each option code group of the product type, this records the first option code
            // present in the order code. When no option code of a group is present, it records the
            // placeholder "None_<group index>". The result holds exactly one entry per group, in
            // group order.
            foreach (ProductTypeCodeData data in l_ProductTypeCodes)
            {
                if (t_ProductType == data.ProductType)
                {
                    int i = 0;
                    foreach (OptionCodeGroup optionGroup in data.OptionCodeGroups)
                    {
                        bool bOptionCodeFound = false;
                        foreach (OptionCode oc in optionGroup.OptionCodes)
                        {
                            // If we find an Option Code, save it
                            if (subCodeList.Contains(oc.OptionCodeName))
                            {
                                lstOptionCodes.Add(oc.OptionCodeName);
                                bOptionCodeFound = true;
                                break;
                            }
                        }

                        // If we haven't found any Option Code from that group, then add the "None" group.
                        if (!bOptionCodeFound)
                            lstOptionCodes.Add("None_" + i);

                        i++;
                    }

                }
            }

            foreach (ProductTypeCodeData data in l_ProductTypeCodes)
            {
                if (t_ProductType == data.ProductType)
                {
                    foreach (ValidOptionSet vosSet in data.ValidOptionSets)
                    {
                        // Option sets written for another order code version are ignored.
                        if (vosSet.Configuration.Version != ConPackUtilitiesRIO.OrderCodeVersion)
                            continue;

                        bool bValidBasicUnit = false;
                        // The basic unit must be listed in the option set; otherwise the set is
                        // skipped.
                        foreach (string bu in vosSet.BasicUnits)
                        {
                            if (t_BasicUnitCode == bu)
                            {
                                bValidBasicUnit = true;
                                break;
                            }
                        }
                        if (!bValidBasicUnit)
                        {
                            continue;
                        }

                        // For now, we're just checking whether the option codes are valid
                        // and let whatever happens to other optional equipment happen after that.
                        int i = 0;
                        bool bValidOptionCodeGroup = true;
                        // Every group of the option set must accept one of the collected codes; a
                        // single failing group rejects the whole set. An option set with no groups
                        // keeps the flag true and is accepted.
                        foreach (OptionCodeGroup optionGroup in vosSet.OptionCodeGroups)
                        {
                            bValidOptionCodeGroup = false;
                            foreach (OptionCode oc in optionGroup.OptionCodes)
                            {
                                foreach (string strOptionCodeName in lstOptionCodes)
                                {
                                    string strName = oc.OptionCodeName;
                                    // A "None" entry in an option set is numbered with the group
                                    // index, matching the placeholders built above. The set's
                                    // groups must therefore line up with the product type's
                                    // groups.
                                    if (strName == "None")
                                        strName = strName + "_" + i;

                                    if (strOptionCodeName == strName)
                                    {
                                        bValidOptionCodeGroup = true;
                                        break;
                                    }
                                }
                                if (bValidOptionCodeGroup)
                                {
                                    break;
                                }
                            }

                            // Break the outer loop.
                            if (!bValidOptionCodeGroup)
                            {
                                break;
                            }
                            i++;
                        }

                        // Return as soon as we've found what valid configuration the option codes make.
                        if (bValidOptionCodeGroup)
                        {
                            return vosSet.Configuration;
                        }


                    }
                }
            }

            return null;
        }

        /// <summary>
        /// This routine returns the configuration containing the set of files which comprise the functions needed to
        /// produce the ICD/CID, printouts, and text description, based on the order code passed in.
        /// </summary>
        /// <param name="nso">The nso for the IED or below.</param>
        /// <param name="t_OrderCode">The order code for the IED.</param>
        /// <returns>An OptionSetConfiguration object containing the set of all the files that pertain to the configuration for the Order Code passed in.</returns>
        public OptionSetConfiguration GetConfiguration_of_OrderCode(IPCMNavigatorStructureObject nso, string t_OrderCode)
        {
            OptionSetConfiguration t_OptionSetConfiguration = null;

            // Due to another mistake to the order code structure, the communication module defaults to 'B'.
            string commModule = "B";
            // Only a 39-character order code carries its own communication module letter, at index
            // 8. Every other length falls back to "B".
            if (t_OrderCode.Length == ConPackUtilitiesRIO.ORDER_CODE_LENGTH)
            {
                commModule = t_OrderCode[8].ToString();
            }

            // Match order code
            String xpath = "//ProductTypeCode/Configurations/Configuration[@CommunicationModule='" + commModule + "']/OrderCode";
            // The product type code document is loaded on first use and then kept for later calls.
            if (Get_ProductTypeCodePage_XmlDoc() == null)
            {
                ConPackUtilitiesRIO.OrderNumber.Xml_LoadProductTypeCodesDoc(nso);
            }
            XmlNodeList xnlOrderCodes = Get_ProductTypeCodePage_XmlDoc().SelectNodes(xpath);

            List<Regex> orderCodeRegexs = new List<Regex>();

            string strMatchingOrderCode = "";
            foreach (XmlNode xnOrderCode in xnlOrderCodes)
            {
                if (xnOrderCode.Attributes["Name"] != null)
                {
                    string strRegEx = xnOrderCode.Attributes["Name"].Value.ToString();
                    // Each order code Name acts as a pattern. Regex.Escape turns '#' into "\#",
                    // and that becomes ".?", so every '#' matches any single character or none.
                    // For example, the Name "AB#C" gives "^AB.?C$", which matches both "ABXC" and
                    // "ABC". The anchors force the whole order code to match, not a substring.
                    var orderCodeRegex = "^" + Regex.Escape(strRegEx).Replace("\\#", ".?") + "$";
                    orderCodeRegexs.Add(new Regex(orderCodeRegex));
                }
            }

            foreach (Regex regex in orderCodeRegexs)
            {
                // Patterns are tried in document order, and the first match wins. The order code
                // is upper-cased before matching, so Names must be written in upper case to match.
                if (regex.IsMatch(t_OrderCode.ToUpperInvariant()))
                {
                    // This turns the matched pattern back into its Name text by undoing the
                    // anchors and the ".?" wildcard. The second query can then select every
                    // Configuration whose OrderCode has exactly that Name, across all
                    // communication modules.
                    strMatchingOrderCode = regex.ToString().Replace("^", "").Replace(".?", "#").Replace("$", "");
                    break;
                }
            }

            orderCodeRegexs = null; // Clean-up.

            if (strMatchingOrderCode != "")
            {
                string strProductType = "";
                string strModel = "";
                string strCommModule = "";
                string strFile = "";
                string strModulesFile = "";
                string strLayoutFile = "";
                string strEdition = "";

                xpath = "//ProductTypeCode/Configurations/Configuration/OrderCode[@Name='"
                    + strMatchingOrderCode + "']";
                xnlOrderCodes = Get_ProductTypeCodePage_XmlDoc().SelectNodes(xpath);

                bool hasSclEdition2 = nso.IsSclEdition2(SclEdition.Of.PCM);

                foreach (XmlNode xnOrderCode in xnlOrderCodes)
                {
                    strProductType = strEdition = strCommModule;
                    strLayoutFile = strModulesFile = strFile = "";

                    if (xnOrderCode.ParentNode.Attributes["Name"] != null)
                        strProductType = xnOrderCode.ParentNode.Attributes["Name"].Value.ToString();

                    if (xnOrderCode.ParentNode.Attributes["CommunicationModule"] != null)
                        strCommModule = xnOrderCode.ParentNode.Attributes["CommunicationModule"].Value.ToString();

                    if (xnOrderCode.ParentNode.Attributes["File"] != null)
                        strFile = xnOrderCode.ParentNode.Attributes["File"].Value.ToString();

                    if (xnOrderCode.ParentNode.Attributes["ModulesFile"] != null)
                        strModulesFile = xnOrderCode.ParentNode.Attributes["ModulesFile"].Value.ToString();

                    if (xnOrderCode.ParentNode.Attributes["LayoutFile"] != null)
                        strLayoutFile = xnOrderCode.ParentNode.Attributes["LayoutFile"].Value.ToString();

                    if (xnOrderCode.ParentNode.Attributes["Edition"] != null)
                        strEdition = xnOrderCode.ParentNode.Attributes["Edition"].Value.ToString();

                    // Contains lets a CommunicationModule attribute list several letters; for
                    // example, "AB" accepts module "B". Configurations marked "ED2" are picked
                    // only for SCL edition 2 projects, and all others only for projects that are
                    // not edition 2. The first configuration that passes both tests is used.
                    if (((strCommModule).Contains(commModule)) &&
                        ((!hasSclEdition2 && strEdition != "ED2") || (hasSclEdition2 && strEdition == "ED2")))
                    {
                        // The model string is always empty here, because nothing in this method
                        // assigns strModel.
                        t_OptionSetConfiguration = new OptionSetConfiguration(strProductType, commModule, strModel, strFile, strModulesFile, strLayoutFile);
                        break;
                    }
                }
            }
            // This returns null when no pattern matches, or when no configuration fits the module
            // and edition.
            return t_OptionSetConfiguration;
        }

        public string GetProductType(string t_BasicUnitCode)
        {
            foreach (ProductTypeCodeData data in l_ProductTypeCodes)
            {
                foreach (BasicUnitData bu in data.BasicUnits)
                {
                    if (bu.BasicUnitCode == t_BasicUnitCode)
                        return data.ProductType;
                }
            }
            return "";
        }

        /// <summary>
        /// This is the helper function to return the IED IPCMNavigatorStructureObject give the selected
        /// IPCMNavigatorStructureObject. This can be a SignalList, signal list container or a function
        /// inside the IED
        /// </summary>
        private IPCMNavigatorStructureObject GetParentIEDNso(IPCMNavigatorStructureObject selectedNso)
        {
            IPCMNavigatorStructureObject activeNso;
            activeNso = selectedNso;
            // Find the parent IED
            try
            {
                // This walks up from the selected object to its IED. It returns null when it
                // reaches the project or the top of the tree without finding one, or when an error
                // occurs.
                while (activeNso.Dso.DataStructureObjectType != DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType.IED)
                {
                    activeNso = activeNso.GetParent();
                    if ((activeNso == null) || (activeNso.Dso.DataStructureObjectType == DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType.Project))
                    {
                        activeNso = null;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage(string.Format("GetParentIEDNso : {0}", ex.Message), Category.Exception);
                activeNso = null;
            }
            return activeNso;
        }
        /// <summary>
        /// Adds the order code for this IED, or overwrites the one already stored.
        /// </summary>
        public static void SetICMOrderCode(IPCMNavigatorStructureObject iedNso, string orderCode)
        {
            // The key combines the navigator guid and the data object guid, so each IED instance
            // keeps its own order code.
            string signature = string.Concat(iedNso.GuidValue, iedNso.Dso.GuidValue);
            if (!icmOrderCodeList.ContainsKey(signature))
            {
                icmOrderCodeList.Add(signature, orderCode);
            }
            else
            {
                icmOrderCodeList[signature] = orderCode;
            }
        }
        private static Dictionary<string, string> icmOrderCodeList = new Dictionary<string, string>();

        public static void ResetICMOrderCode(IPCMNavigatorStructureObject iedNso)
        {
            string signature = string.Concat(iedNso.GuidValue, iedNso.Dso.GuidValue);
            if (icmOrderCodeList.ContainsKey(signature))
            {
                icmOrderCodeList.Remove(signature);
            }
        }

        public static bool TryGetICMOrderCode(IPCMNavigatorStructureObject iedNso, out string orderCode)
        {
            string signature = string.Concat(iedNso.GuidValue, iedNso.Dso.GuidValue);
            if (icmOrderCodeList.ContainsKey(signature))
            {
                orderCode = icmOrderCodeList[signature];
                return true;
            }
            orderCode = string.Empty;
            return false;

        }

        /// <param name="l_ln_negative">A reference to the list of hardware addresses to be removed from the layout</param>
        public bool CreateActLayoutFile(IPCMNavigatorStructureObject nso, ref List<string> l_ln_negative, out string t_ActLayoutFileName)
        {
            string t_OrderCode = FormProductTypeCode();

            string strOrderCodeVersion = ConPackUtilitiesRIO.OrderCodeVersion;
            string str3Char = strOrderCodeVersion.Substring(Math.Max(0, strOrderCodeVersion.Length - 1), 1);

            string t_IEDType = "";
            IPCMNavigatorStructureObject t_IEDNso = GetParentIEDNso(nso);


            OptionSetConfiguration t_OptionSet = null;
            // The configuration lookup can load the product type code document. The order code
            // version read beforehand is written back afterwards, so it stays unchanged for what
            // follows.
            t_OptionSet = GetConfiguration_of_OrderCode(nso, ConPackUtilitiesRIO.OrderNumber.Get());

            ConPackUtilitiesRIO.OrderCodeVersion = strOrderCodeVersion;

            // t_IEDNso is null when no parent IED is found, and this call then fails.
            if (t_IEDNso.Dso.HasProperty("IEDType"))
                t_IEDType = t_IEDNso.Dso.GetPropertyValue("IEDType").ToString().ToUpperInvariant();

            t_ActLayoutFileName = ConPackUtilitiesRIO.GetACTLayoutFilePath(nso);
            if (t_OptionSet == null)
                return false;
            string t_ActLayoutTemplateFileName;
            t_ActLayoutTemplateFileName = Path.Combine(Path.Combine(ConPackUtilitiesRIO.GetDescriptionFileDirectory(nso),
                ConPackUtilitiesRIO.GetOrderCodeVersionInfo(nso).ConPack_Version), t_OptionSet.LayoutFile);

            try
            {
                if( ! File.Exists( t_ActLayoutTemplateFileName ) )
                    return false;
                // The layout file is overwritten from the template. The attributes are then reset
                // to Normal so that a read-only template does not block the final save.
                File.Copy(t_ActLayoutTemplateFileName, t_ActLayoutFileName, true);
                if (File.Exists(t_ActLayoutFileName))
                    File.SetAttributes(t_ActLayoutFileName, FileAttributes.Normal);
            }
            catch (Exception ex)
            {
                new PCMToolMessage(string.Format("CreateActLayoutFile : {0}", ex.Message), Category.Exception);
                return false;
            }

            // Open the document with XML handling
            XmlDocument xDocOut;
            xDocOut = null;
            xDocOut = new XmlDocument();
            xDocOut.PreserveWhitespace = false;
            xDocOut.Load(t_ActLayoutFileName);

            if (xDocOut == null)
                return false; // There's no point to any of this if the basic doc doesnt exist
            
            // Used for building up the hardware addresses of the signals. Getting this here is done to prevent multiple
            // lookups within the c_ln list below.
            Dictionary<string, string> dHwChannelIds = new Dictionary<string, string>();

            // Open the document with XML handling
            XmlDocument cDoc = null;
            try
            {
                cDoc = new XmlDocument();
                // If the AD file cannot be read, the map stays empty and HW channels are not
                // removed; Call and OP elements are still removed.
                cDoc.Load(ConPackUtilitiesRIO.GetADFilePath(nso));

                dHwChannelIds = GetHwChannelIds(cDoc);
            }
            catch (Exception ex)
            {
                new PCMToolMessage(string.Format("CreateActLayoutFile : {0}", ex.Message), Category.Exception);
            }
            finally
            {
                cDoc = null;
            }

            // Iterate through the remaining c_ln
            XmlNodeList xNodes = null;
            List<XmlNode> l_ToRemove = null;
            foreach (string t_ln in l_ln_negative)
            {
                try
                {
                    // contains() matches substrings, so an address also removes elements whose
                    // name merely contains it. For example, "IN1" also matches "IN10".
                    string t_Xpath = "//Call[contains(@name, '" + t_ln + "')] | //OP[contains(@s,'" + t_ln + "')] | //OP[contains(@t,'" + t_ln + "')]";
                    // A HW channel is removed only when the address was found as a physical IN or
                    // OUT in the AD file.
                    if( dHwChannelIds.ContainsKey( t_ln ) )
                        t_Xpath = t_Xpath + "|//HWChannel[@guid='" +  dHwChannelIds[t_ln] + "']";
                    xNodes = XMLHandler.GetXPathNodes(xDocOut, t_Xpath);

                    // Matches are copied out before removal, so detaching nodes does not disturb
                    // the node list. A node without a parent is left in place.
                    l_ToRemove = new List<XmlNode>();
                    foreach (XmlNode xNode in xNodes)
                    {
                        l_ToRemove.Add(xNode);
                    }
                    if (l_ToRemove.Count > 0)
                    {
                        foreach (XmlNode xNode in l_ToRemove)
                        {
                            XmlNode xPN = xNode.ParentNode;
                            if(xPN != null)
                                xPN.RemoveChild(xNode);
                        }
                    }
                }
                catch (Exception ex)
                {
                    new PCMToolMessage(string.Format("CreateActLayoutFile : {0}", ex.Message), Category.Exception);
                }
            }

            // Save the updated XML
            if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(t_ActLayoutFileName)))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(t_ActLayoutFileName));
                }
                catch (System.Exception ex)
                {
                    new PCMToolMessage("Can't create path " + System.IO.Path.GetDirectoryName(t_ActLayoutFileName) + ".  " + ex.Message, Category.Exception);
                    return false;
                }
            }
            // The document is written back over the copied layout file as UTF-8.
            XmlTextWriter xmlTextWriter = new XmlTextWriter(t_ActLayoutFileName, System.Text.Encoding.UTF8);
            xDocOut.WriteContentTo(xmlTextWriter);
            xmlTextWriter.Flush();
            xmlTextWriter.Close();

            xDocOut = null;
            return true;
        }
	}



    public class OrderDisplayValuePair
    {
        private string _name = string.Empty;
        private string _value = string.Empty;

        public OrderDisplayValuePair(string name, string value)
        {
            _name = name;
            _value = value;
        }

        public string Name
        {
            get { return _name; }
        }

        public string Value
        {
            get { return _value; }
        }
    }

    /// <summary>
    /// Holds the order code, IED and ConPack versions together. The ConPack version names the
    /// subdirectory of the layout templates.
    /// </summary>
    public class OrderCodeVersionInfo
    {
        public OrderCodeVersionInfo(string t_OrderCode_Version,
                                string t_IED_Version,
                                string t_ConPack_Version)
        {
            _OrderCode_Version = t_OrderCode_Version;
            _IED_Version = t_IED_Version;
            _ConPack_Version = t_ConPack_Version;
        }


        private string _OrderCode_Version;
        private string _IED_Version;
        private string _ConPack_Version;

        public string OrderCode_Version
        {
            get { return _OrderCode_Version; }
            set { _OrderCode_Version = value; }
        }

        public string IED_Version
        {
            get { return _IED_Version; }
            set { _IED_Version = value; }
        }

        public string ConPack_Version
        {
            get { return _ConPack_Version; }
            set { _ConPack_Version = value; }
        }
    }
}
