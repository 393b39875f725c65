/*
 * Builds a trimmed copy of a base SCL configuration file for one navigator object and saves it
 * under a derived path. If a file already exists at that path, it is reused as is. Otherwise the
 * base file is loaded and changed in a fixed order: filtering of data-attribute parameters,
 * removal of elements tied to hidden function entries, removal of negative logical nodes and
 * swapped simulation modules, lnType and node-id rewrites, regex-based parameter filtering, and FB
 * Max updates. The document is then written out, and a final text-level rename is applied for
 * SIM4F modules. Most per-entry steps catch their own exceptions and wrap them in a warning
 * message, so one bad entry does not stop the rest.
 */
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    /// <summary>
    /// Class to handle Order Number.
    /// </summary>
    public partial class OrderNumber
    {
        /// <summary>
        /// Method to create Sub Type Conf File xml.
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="l_do"></param>
        /// <param name="l_da"></param>
        /// <param name="l_ln_negative"></param>
        /// <param name="t_ConfDataTypeFileName"></param>
        /// <param name="t_ConfDataSubTypeFileName"></param>
        /// <param name="l_lnType"></param>
        /// <param name="l_menu"></param>
        /// <param name="lDaRegexList"></param>
        /// <returns></returns>

        public bool CreateSubTypeConfFile(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso, ref List<Dictionary<string, string>> l_do, ref List<Dictionary<string, string>> l_da, ref List<string> l_ln_negative, string t_ConfDataTypeFileName, ref string t_ConfDataSubTypeFileName, ref List<Dictionary<string, string>> l_lnType, ref List<Dictionary<string, string>> l_menu, ref List<Dictionary<string, string>> lDaRegexList)
        {
            var productTypeCode = FormProductTypeCode();
            // Keeps the shared static OrderCodeVersion so it can be switched to "A" for the
            // configuration lookup below and then put back. Other code reading
            // ConPackUtilitiesRIO.OrderCodeVersion in between sees "A".
            var oldProductTypeCodeVersion = ConPackUtilitiesRIO.OrderCodeVersion;
            var configuration_info = string.Empty;
            var oldProductTypeCodeInfo = oldProductTypeCodeVersion;
            configuration_info = oldProductTypeCodeInfo;

            // The parent IED's IEDType, upper-cased, becomes one folder level of the output path.
            // It stays empty when the IED has no such property, which drops that level from the
            // combined path.
            IPCMNavigatorStructureObject iedNso = GetParentIEDNso(nso);
            string iedType = string.Empty;
            if (iedNso.Dso.HasProperty("IEDType"))
                iedType = iedNso.Dso.GetPropertyValue("IEDType").ToString().ToUpperInvariant();

            // The configuration is looked up with the version forced to "A", using the parent
            // IED's order code. The old value is restored right after the call returns.
            ConPackUtilitiesRIO.OrderCodeVersion = "A";
            OptionSetConfiguration configuration = null;

            configuration = GetConfiguration_of_OrderCode(nso, ConPackUtilitiesRIO.GetOrderCodePropertyValue(iedNso));
            ConPackUtilitiesRIO.OrderCodeVersion = oldProductTypeCodeVersion;

            // The path is built only when the caller passes an empty name. Because the parameter
            // is by ref, the caller gets the computed path back and can pass it in again next
            // time. Layout: PCMDataLocation/FIConPackImportedCID/<IEDTYPE>/Application
            // Designs/<ConPack_Version>/<guid>_<order code hash>_<system caption>_<configuration
            // name>.xml.
            if (t_ConfDataSubTypeFileName == "")
            {
                t_ConfDataSubTypeFileName = Path.Combine(
                    Path.Combine(
                        Path.Combine(Path.Combine(Path.Combine(nso.Kernel.PCMDataLocation, @"FIConPackImportedCID"), iedType), @"Application Designs"), ConPackUtilitiesRIO.GetOrderCodeVersionInfo(nso).ConPack_Version),
                    nso.GuidValue.ToString() + "_" + ConPackUtilitiesRIO.GetOrderCodePropertyValue(nso).GetHashCode() + "_" + ConPackUtilitiesRIO.GetParentNso(nso, DataStructureObjectType.System).Caption + "_" + configuration.Name + @".xml");
            }

            // An existing output file ends the method with success. None of the ref lists are
            // applied to it in that case, so changed inputs only take effect once the file is gone
            // or the path differs.
            if (File.Exists(t_ConfDataSubTypeFileName))
            {
                return true;
            }

            XmlDocument xmlDocument = null;
            xmlDocument = new XmlDocument();
            xmlDocument.PreserveWhitespace = false;
            // Loads the base type configuration. XmlDocument.Load throws when the file is missing
            // or is not well-formed XML, and nothing here catches that.
            xmlDocument.Load(t_ConfDataTypeFileName);
            if (xmlDocument == null)
            {
                return false;
            }

            // Only entries with a non-empty "name" and no "factoryvalue" key are filtered. Every
            // key/value pair of such an entry, including "name" itself, is handed to
            // ParameterFiltering with the flag false; the regex list further down uses the same
            // rules with the flag true.
            foreach (Dictionary<string, string> dict in l_da)
            {
                string t_FD = "";
                if (dict.ContainsKey("name")) { t_FD = dict["name"].Trim(); }

                if (!dict.ContainsKey("factoryvalue") && t_FD != "")
                {
                    foreach (KeyValuePair<string, string> kvp in dict)
                    {
                        ParameterFiltering(xmlDocument, t_FD, kvp, false);
                    }
                }
            }

            // Only dotted names whose entry has visibility "0" lead to deletions. The name, for
            // example "LD1.PTOC1.Op", is used as an ldInst.LN.DO path in the lookups below.
            foreach (Dictionary<string, string> dict in l_do)
            {
                string t_FD = "";
                if (dict.ContainsKey("name"))
                {
                    t_FD = dict["name"].Trim();
                }
                if (t_FD.Contains("."))
                {
                    foreach (KeyValuePair<string, string> kvp in dict)
                    {
                        if (kvp.Key == "visibility" && kvp.Value == "0")
                        {
                            // All deletions for one entry share this try block. If a later step
                            // throws, such as the DOI lookup on a name with only one dot, the
                            // steps already done stay applied and the entry's remaining steps are
                            // skipped.
                            try
                            {
                                // delete element 'Private type="DRAVEVIO_CommonSA_FBDescription"'
                                string t_XPath_Expression_Function = "/local:SCL/local:IED/local:Private[@type='DRAVEVIO_CommonSA_FBDescription']/commonSA:SAObjects/commonSA:Object/commonSA:Parameters/commonSA:Parameter[starts-with(@name,'" + t_FD + ".')]";
                                // Selects FBDescription parameters whose name starts with the FD
                                // plus a dot, so "LD1.PTOC1.Op" matches "LD1.PTOC1.Op.general" but
                                // not "LD1.PTOC1.Operate".
                                XmlNodeList l_node = XMLHandler.GetXPathNodes(xmlDocument, t_XPath_Expression_Function);
                                // Matches are copied into a separate list before any removal, so
                                // the document is not changed while the query result is still
                                // being read. The same pattern repeats for every deletion in this
                                // method.
                                ArrayList l_node_delete_list = new ArrayList();
                                foreach (XmlNode n in l_node)
                                {
                                    l_node_delete_list.Add(n);
                                }
                                if (l_node_delete_list.Count > 0)
                                {
                                    XmlNode n2 = ((XmlNode)l_node_delete_list[0]).ParentNode;
                                    foreach (XmlNode n in l_node_delete_list)
                                    {
                                        if (n2 != null) { n2.RemoveChild(n); }
                                    }
                                }

                                // delete element 'DOI'
                                t_XPath_Expression_Function = @"/SCL/IED/AccessPoint/Server";
                                // The dotted name is split into LDevice inst, LN name and DOI
                                // name. "LD1.PTOC1.Op" selects LDevice inst 'LD1', the LN whose
                                // prefix+lnClass+inst concatenation is 'PTOC1', and the DOI named
                                // 'Op'.
                                string[] splitFD = t_FD.Split(new char[] { '.' });
                                t_XPath_Expression_Function = t_XPath_Expression_Function + @"/LDevice[@inst = '" + splitFD[0] + @"']/LN[concat(@prefix, @lnClass, @inst) = '" + splitFD[1] + @"']/DOI[@name = '" + splitFD[2] + @"']";
                                l_node = XMLHandler.GetXPathNodes(xmlDocument, t_XPath_Expression_Function);
                                l_node_delete_list = new ArrayList();
                                foreach (XmlNode n in l_node)
                                {
                                    l_node_delete_list.Add(n);
                                }
                                if (l_node_delete_list.Count > 0)
                                {
                                    XmlNode n2 = ((XmlNode)l_node_delete_list[0]).ParentNode;
                                    foreach (XmlNode n in l_node_delete_list)
                                    {
                                        if (n2 != null) { n2.RemoveChild(n); }
                                    }
                                }

                                // delete element 'FCDA'
                                t_XPath_Expression_Function = @"//FCDA[concat(@ldInst,'.',@prefix,@lnClass,@lnInst,'.',@doName)='" + t_FD + @"']";
                                l_node = XMLHandler.GetXPathNodes(xmlDocument, t_XPath_Expression_Function);
                                l_node_delete_list = new ArrayList();
                                foreach (XmlNode n in l_node)
                                {
                                    l_node_delete_list.Add(n);
                                }
                                if (l_node_delete_list.Count > 0)
                                {
                                    XmlNode n2 = ((XmlNode)l_node_delete_list[0]).ParentNode;
                                    foreach (XmlNode n in l_node_delete_list)
                                    {
                                        // Each FCDA is detached from its own parent rather than
                                        // from one shared parent, because the matches may belong
                                        // to different parent elements.
                                        if (n.ParentNode != null) { n.ParentNode.RemoveChild(n); }
                                    }
                                }

                                // delete element 'FB'
                                t_XPath_Expression_Function = @"/local:SCL/local:IED/local:Private[@type='tACT']/tACT:FB[@FD='" + t_FD + @"']";
                                l_node = XMLHandler.GetXPathNodes(xmlDocument, t_XPath_Expression_Function);
                                l_node_delete_list = new ArrayList();
                                foreach (XmlNode n in l_node)
                                {
                                    l_node_delete_list.Add(n);
                                }
                                if (l_node_delete_list.Count > 0)
                                {
                                    XmlNode n2 = ((XmlNode)l_node_delete_list[0]).ParentNode;
                                    foreach (XmlNode n in l_node_delete_list)
                                    {
                                        if (n2 != null) { n2.RemoveChild(n); }
                                    }
                                }

                                // delete element 'OP' or 'CALL'
                                t_XPath_Expression_Function = @"/local:SCL/local:IED/local:Private[@type='tACT']/tACT:LOGIC/tACT:OP[contains(@s,'" + t_FD + @"')]";
                                t_XPath_Expression_Function = t_XPath_Expression_Function + "|/local:SCL/local:IED/local:Private[@type='tACT']/tACT:LOGIC/tACT:OP[contains(@t,'" + t_FD + @"')]";
                                t_XPath_Expression_Function = t_XPath_Expression_Function + "|/local:SCL/local:IED/local:Private[@type='tACT']/tACT:LOGIC/tACT:CALL[contains(@Name,'" + t_FD + @"')]";
                                l_node = XMLHandler.GetXPathNodes(xmlDocument, t_XPath_Expression_Function);
                                l_node_delete_list = new ArrayList();
                                foreach (XmlNode n in l_node)
                                {
                                    l_node_delete_list.Add(n);
                                }
                                if (l_node_delete_list.Count > 0)
                                {
                                    XmlNode n2 = ((XmlNode)l_node_delete_list[0]).ParentNode;
                                    foreach (XmlNode n in l_node_delete_list)
                                    {
                                        if (n2 != null) { n2.RemoveChild(n); }
                                    }
                                }

                                // delete element 'ExtRef'
                                t_XPath_Expression_Function = @"//local:Inputs/local:ExtRef[concat(@ldInst,'.',@prefix,@lnClass,@lnInst)='" + t_FD + @"']";
                                t_XPath_Expression_Function = t_XPath_Expression_Function + "|//local:Inputs/local:ExtRef[contains(@intAddr,'" + t_FD + @"')]";
                                l_node = XMLHandler.GetXPathNodes(xmlDocument, t_XPath_Expression_Function);
                                l_node_delete_list = new ArrayList();
                                foreach (XmlNode n in l_node)
                                {
                                    l_node_delete_list.Add(n);
                                }
                                if (l_node_delete_list.Count > 0)
                                {
                                    XmlNode n2 = ((XmlNode)l_node_delete_list[0]).ParentNode;
                                    foreach (XmlNode n in l_node_delete_list)
                                    {
                                        if (n.ParentNode != null) { n.ParentNode.RemoveChild(n); }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // The exception is wrapped in a warning PCMToolMessage, and the
                                // loop moves on to the next key/value pair.
                                PCMToolMessage msg = new PCMToolMessage(String.Format("CreateSubTypeConfFile : {0}", ex.Message), Category.Warning);
                            }
                        }
                    }
                }
            }

            // Maps LN names of swapped simulation modules to a tuple whose first item is the
            // module name the code checks for a SIM8F or SIM4F start. The map is empty when the
            // property is absent.
            Dictionary<string, Tuple<string, int>> simModulesInfo = nso.Dso.HasProperty("SimModulesInformation") ? (Dictionary<string, Tuple<string, int>>)nso.Dso.GetPropertyValue("SimModulesInformation") : new Dictionary<string, Tuple<string, int>>();

            // Working on a copy leaves the caller's negative list unchanged. The swapped-module
            // keys are added so they pass through the same deletion steps; a name present in both
            // lists is processed twice.
            List<string> l_ln_negative_sim_conf = new List<string>(l_ln_negative);
            l_ln_negative_sim_conf.AddRange(simModulesInfo.Keys.ToList());

            // Each name gets its own try block, so a failure on one logical node leaves the others
            // unaffected.
            foreach (string t_LN in l_ln_negative_sim_conf)
            {
                try
                {
                    string t_XPath_Expression_FB = string.Empty;
                    string t_SimmMeasGGIO = string.Empty;
                    //if swapped module is available
                    if (simModulesInfo.Any(e => e.Key.Equals(t_LN)))
                    {
                        // A swapped module looks for the FB carrying the opposite variant of its
                        // name. "SIM8FGGIO1" turns into "SIM4FGGIO1", and any name not starting
                        // with SIM8F has SIM4F replaced by SIM8F.
                        t_SimmMeasGGIO = simModulesInfo[t_LN].Item1.StartsWith("SIM8F") ? simModulesInfo[t_LN].Item1.Replace("SIM8F", "SIM4F") : simModulesInfo[t_LN].Item1.Replace("SIM4F", "SIM8F");
                        t_XPath_Expression_FB = string.Format("/local:SCL/local:IED/local:Private[@type='tACT']/tACT:FB[@FD='{0}' && @Name='{1}']", t_LN, t_SimmMeasGGIO);
                    }
                    else
                    {
                        // For ordinary negative entries, every FB whose FD equals the name is
                        // selected.
                        t_XPath_Expression_FB = "/local:SCL/local:IED/local:Private[@type='tACT']/tACT:FB[@FD='" + t_LN + "']";
                    }

                    XmlNodeList l_node = XMLHandler.GetXPathNodes(xmlDocument, t_XPath_Expression_FB);
                    ArrayList l_node_delete_list = new ArrayList();
                    foreach (XmlNode n in l_node)
                    {
                        l_node_delete_list.Add(n);
                    }
                    if (l_node_delete_list.Count > 0)
                    {
                        XmlNode n2 = ((XmlNode)l_node_delete_list[0]).ParentNode;
                        foreach (XmlNode n in l_node_delete_list)
                        {
                            if (n2 != null) { n2.RemoveChild(n); }
                        }
                    }

                    // Takes the first dotted segment, for example "LD0.PWRRDIR1" gives "LD0". A
                    // name without a dot is used whole.
                    var prefixedLNName = !t_LN.Contains(".") ? t_LN : t_LN.Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries)[0];
                    //Logical Devices have no Functional Designs so do not try to delete the corresponding node
                    if (!string.IsNullOrEmpty(prefixedLNName) && !prefixedLNName.Equals("LD0"))
                    {
                        // Removes FBs whose Name equals the full entry, in addition to the
                        // FD-based removal above.
                        t_XPath_Expression_FB = "/local:SCL/local:IED/local:Private[@type='tACT']/tACT:FB[@Name='" + t_LN + "']";
                        l_node = XMLHandler.GetXPathNodes(xmlDocument, t_XPath_Expression_FB);
                        l_node_delete_list = new ArrayList();
                        foreach (XmlNode n in l_node)
                        {
                            l_node_delete_list.Add(n);
                        }
                        if (l_node_delete_list.Count > 0)
                        {
                            XmlNode n2 = ((XmlNode)l_node_delete_list[0]).ParentNode;
                            foreach (XmlNode n in l_node_delete_list)
                            {
                                if (n2 != null) n2.RemoveChild(n);
                            }
                        }
                    }

                    // delete element 'OP' or 'CALL'
                    t_XPath_Expression_FB = @"/local:SCL/local:IED/local:Private[@type='tACT']/tACT:LOGIC/tACT:OP[contains(@s,'" + t_LN + @"')]";
                    t_XPath_Expression_FB = t_XPath_Expression_FB + "|/local:SCL/local:IED/local:Private[@type='tACT']/tACT:LOGIC/tACT:OP[contains(@t,'" + t_LN + @"')]";
                    t_XPath_Expression_FB = t_XPath_Expression_FB + "|/local:SCL/local:IED/local:Private[@type='tACT']/tACT:LOGIC/tACT:CALL[contains(@Name,'" + t_LN + @"')]";
                    l_node = XMLHandler.GetXPathNodes(xmlDocument, t_XPath_Expression_FB);
                    l_node_delete_list = new ArrayList();
                    foreach (XmlNode n in l_node)
                    {
                        l_node_delete_list.Add(n);
                    }
                    if (l_node_delete_list.Count > 0)
                    {
                        XmlNode n2 = ((XmlNode)l_node_delete_list[0]).ParentNode;
                        foreach (XmlNode n in l_node_delete_list)
                        {
                            if (n2 != null)
                            {
                                n2.RemoveChild(n);
                            }
                        }
                    }

                    bool repeat = true;
                    while (repeat)
                    {
                        repeat = false;
                        l_node_delete_list = new ArrayList();

                        // delete element 'OP' or 'CALL'
                        t_XPath_Expression_FB = @"/local:SCL/local:IED/local:Private[@type='tACT']/tACT:LOGIC/tACT:OP[contains(@s,'OR')]";
                        t_XPath_Expression_FB = t_XPath_Expression_FB + "|/local:SCL/local:IED/local:Private[@type='tACT']/tACT:LOGIC/tACT:OP[contains(@s,'AND')]" +
                            "/local:SCL/local:IED/local:Private[@type='tACT']/tACT:LOGIC/tACT:OP[contains(@s,'NOT')]";
                        t_XPath_Expression_FB = @"/local:SCL/local:IED/local:Private[@type='tACT']/tACT:LOGIC/tACT:OP[contains(@t,'OR')]";
                        t_XPath_Expression_FB = t_XPath_Expression_FB + "|/local:SCL/local:IED/local:Private[@type='tACT']/tACT:LOGIC/tACT:OP[contains(@t,'AND')]" +
                            "/local:SCL/local:IED/local:Private[@type='tACT']/tACT:LOGIC/tACT:OP[contains(@t,'NOT')]";
                        if (l_node_delete_list.Count > 0)
                        {
                            List<XmlNode> l_node_loccal = new List<XmlNode>();
                            foreach (XmlNode node in l_node_delete_list)
                            {
                                if (node.Attributes["Name"] == null)
                                {

                                    continue;
                                }
                                t_XPath_Expression_FB = @"/local:SCL/local:IED/local:Private[@type='tACT']/tACT:LOGIC/tACT:OP[contains(@s,'" + node.Attributes["Name"].Value + ".')]";
                                t_XPath_Expression_FB = t_XPath_Expression_FB + "|/local:SCL/local:IED/local:Private[@type='tACT']/tACT:LOGIC/tACT:OP[contains(@t,'" + node.Attributes["Name"].Value + ".')]";

                                XmlNodeList tempNodeList = XMLHandler.GetXPathNodes(xmlDocument, t_XPath_Expression_FB);
                                foreach (XmlNode n23 in tempNodeList)
                                {
                                    if (!l_node_delete_list.Contains(n23))
                                    {
                                        l_node_loccal.Add(n23);
                                    }
                                }
                            }

                            l_node_delete_list.AddRange(l_node_loccal);
                        }

                        if (l_node_delete_list.Count > 0)
                        {
                            foreach (XmlNode n in l_node_delete_list)
                            {
                                XmlNode n2 = n.ParentNode;
                                if (n2 != null)
                                {
                                    n2.RemoveChild(n);
                                }
                            }
                            repeat = true;
                        }
                    }

                    // delete element 'ExtRef'
                    t_XPath_Expression_FB = @"//local:Inputs/local:ExtRef[concat(@ldInst,'.',@prefix,@lnClass,@lnInst)='" + t_LN + @"']";
                    t_XPath_Expression_FB = t_XPath_Expression_FB + "|//local:Inputs/local:ExtRef[contains(@intAddr,'" + t_LN + @"')]";
                    l_node = XMLHandler.GetXPathNodes(xmlDocument, t_XPath_Expression_FB);
                    l_node_delete_list = new ArrayList();
                    foreach (XmlNode n in l_node)
                    {
                        l_node_delete_list.Add(n);
                    }
                    if (l_node_delete_list.Count > 0)
                    {
                        XmlNode n2 = ((XmlNode)l_node_delete_list[0]).ParentNode;
                        foreach (XmlNode n in l_node_delete_list)
                        {
                            if (n.ParentNode != null) n.ParentNode.RemoveChild(n);
                        }
                    }

                    #region Delete Functional Design

                    // The loop repeats until one of its lookups finds nothing. Each pass deletes
                    // every SAObject named after the first matching Function, so a later pass can
                    // find another Function whose parameters still start with the same prefix.
                    while (true)
                    {
                        //a swapped module keeps its functional design
                        if (simModulesInfo.Any(e => e.Key.Equals(t_LN)))
                        {
                            break;
                        }

                        // The lookup prefix is normally the entry itself. For names containing
                        // "LD0.PWRRDIR" it becomes SIM8FGGIO followed by the number GetFbInstNo
                        // returns for the second segment; if that number is 2, the prefix is
                        // "SIM8FGGIO2".
                        var fbLN = t_LN;
                        //Some combinations have common HardwareStructureObject for the HMI_Stub and IO_Summary and both will have the same FD, 
                        //so FD should be checked in both XML blocks in that case
                        if (t_LN.Contains(".") && t_LN.Contains("LD0.PWRRDIR"))
                        {
                            string strobject = t_LN.Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries)[1];
                            int value = ConPackUtilitiesRIO.GetFbInstNo(strobject);
                            fbLN = "SIM8FGGIO" + value.ToString();
                        }

                        //get the GGIO name, replace it like SIM8FGGIO1 to rem FB
                        /*
                        <Private type="DRAVEVIO_CommonSA_FBDescription">
                            <commonSA:SAObjects>
                                <commonSA:Object type="Function">
                                    <commonSA:Name>SIM4FGGIO1</commonSA:Name>
                                    <commonSA:Parameters>
                                        <commonSA:Parameter value="-LnGGIO1.Mod" name="SIM8FGGIO1.Mod" visibility="0" />
                        */
                        t_XPath_Expression_FB = "/local:SCL/local:IED/local:Private[@type='DRAVEVIO_CommonSA_FBDescription']" +
                        "/commonSA:SAObjects/commonSA:Object/commonSA:Parameters/commonSA:Parameter[starts-with(@name,'" + fbLN + ".')]" +
                        "/ancestor-or-self::*[@type='Function']/commonSA:Name";
                        // Finds the Name element of any Function object that has a parameter
                        // starting with the prefix plus a dot.
                        l_node = XMLHandler.GetXPathNodes(xmlDocument, t_XPath_Expression_FB);
                        if (l_node.Count < 1)
                        {
                            //check for the update version of lngdio1.mod
                            /*
                            <Private type="DRAVEVIO_CommonSA_FBDescription">
                                <commonSA:SAObjects>
                                    <commonSA:Object type="Function">
                                        <commonSA:Name>SIM4FGGIO1</commonSA:Name>
                                        <commonSA:Parameters>
                                            <commonSA:Parameter value="LnGGIO1.Mod" name="SIM4FGGIO1.Mod" visibility="0" />                            
                            */
                            if (!fbLN.Contains(".")) { break; }
                            // As a fallback, only the second dotted segment is used, so
                            // "LD1.SIM4FGGIO1" searches for parameters starting with
                            // "SIM4FGGIO1.". Undotted names end the loop at the check above.
                            string fdname = fbLN.Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries)[1];
                            t_XPath_Expression_FB = "/local:SCL/local:IED/local:Private[@type='DRAVEVIO_CommonSA_FBDescription']/commonSA:SAObjects/commonSA:Object" +
                                                    "/commonSA:Parameters/commonSA:Parameter[starts-with(@name,'" + fdname + ".')]" +
                                                    "/ancestor-or-self::*[@type='Function']/commonSA:Name";
                            l_node = XMLHandler.GetXPathNodes(xmlDocument, t_XPath_Expression_FB);
                            if (l_node.Count < 1) { break; }
                        }

                        // Only the first Function name found is used in this pass.
                        string name = "";
                        foreach (XmlNode n23 in l_node)
                        {
                            name = n23.InnerText;
                            break;
                        }
                        /*
                            Before removing FD, change its corresponding signal description
                            <Private type="DRAVEVIO_CommonSA_FBDescription">
                                <commonSA:SAObjects>
                                    <commonSA:Object type="MultiSignal" msType="SCBoolSignal">
                                        <commonSA:Name>SIM4FGGIO1</commonSA:Name>
                                    </commonSA:Object>
                        */
                        t_XPath_Expression_FB = "/local:SCL/local:IED/local:Private[@type='DRAVEVIO_CommonSA_FBDescription']" +
                                     "/commonSA:SAObjects/commonSA:Object/commonSA:Name[.= '" + name + "']/parent::*";
                        l_node = XMLHandler.GetXPathNodes(xmlDocument, t_XPath_Expression_FB);
                        if (l_node.Count < 1) { break; }

                        l_node_delete_list = new ArrayList();
                        foreach (XmlNode n23 in l_node)
                        {
                            l_node_delete_list.Add(n23);
                        }
                        if (l_node_delete_list.Count > 0)
                        {
                            XmlNode n2 = ((XmlNode)l_node_delete_list[0]).ParentNode;
                            foreach (XmlNode n2l in l_node_delete_list)
                            {
                                if (n2 != null)
                                {
                                    n2.RemoveChild(n2l);
                                }
                            }
                        }
                    }
                    #endregion

                    //if swapped module is available skip it, as no change for this mod
                    if (simModulesInfo.ContainsKey(t_LN) && simModulesInfo[t_LN].Item1.StartsWith("SIM8F"))
                    {
                        continue;
                    }
                    #region delete FCDA
                        // delete element 'FCDA'
                        t_XPath_Expression_FB = @"//FCDA[concat(@ldInst,'.',@prefix,@lnClass,@lnInst)='" + t_LN + "']";
                        l_node = XMLHandler.GetXPathNodes(xmlDocument, t_XPath_Expression_FB);
                        l_node_delete_list = new ArrayList();
                        foreach (XmlNode n in l_node)
                        {
                            l_node_delete_list.Add(n);
                        }
                        if (l_node_delete_list.Count > 0)
                        {
                            XmlNode n2 = ((XmlNode)l_node_delete_list[0]).ParentNode;
                            foreach (XmlNode n in l_node_delete_list)
                            {
                                if (n.ParentNode != null)
                                {
                                    n.ParentNode.RemoveChild(n);
                                }
                            }
                        }

                        // delete element 'LN', 'LN0'
                        t_XPath_Expression_FB = @"/SCL/IED/AccessPoint/Server";
                        // Names without a dot skip LN removal but still reach the LNode step
                        // below. LN is tried first; if none matches, LN0 is tried on lnClass+inst
                        // only, since LN0 carries no prefix. "LD0.LLN0" finds no LN and then
                        // matches an LN0 with lnClass 'LLN0'.
                        if (t_LN.Contains("."))
                        {
                            string[] splitted = t_LN.Split(new char[] { '.' });
                            t_XPath_Expression_FB = t_XPath_Expression_FB + @"/LDevice[@inst = '" + splitted[0] + @"']/LN[concat(@prefix, @lnClass, @inst) = '" + splitted[1] + @"']";
                            l_node = XMLHandler.GetXPathNodes(xmlDocument, t_XPath_Expression_FB);
                            if (l_node.Count == 0)
                            {
                                t_XPath_Expression_FB = t_XPath_Expression_FB = @"/SCL/IED/AccessPoint/Server" + @"/LDevice[@inst = '" + splitted[0] + @"']/LN0[concat(@lnClass, @inst) = '" + splitted[1] + @"']";
                                l_node = XMLHandler.GetXPathNodes(xmlDocument, t_XPath_Expression_FB);
                            }

                            l_node_delete_list = new ArrayList();
                            foreach (XmlNode n in l_node)
                            {
                                l_node_delete_list.Add(n);
                            }
                            if (l_node_delete_list.Count > 0)
                            {
                                XmlNode n2 = ((XmlNode)l_node_delete_list[0]).ParentNode;
                                foreach (XmlNode n in l_node_delete_list)
                                {
                                    if (n2 != null)
                                    {
                                        n2.RemoveChild(n);
                                    }
                                }
                            }
                        }

                        // delete element 'LNode'
                        t_XPath_Expression_FB = @"/local:SCL/local:Substation/local:VoltageLevel/local:Bay/local:LNode[concat(@ldInst,'.',@prefix,@lnClass,@lnInst)='" + t_LN + @"']";
                        l_node = XMLHandler.GetXPathNodes(xmlDocument, t_XPath_Expression_FB);
                        l_node_delete_list = new ArrayList();
                        foreach (XmlNode n in l_node)
                        {
                            l_node_delete_list.Add(n);
                        }
                        if (l_node_delete_list.Count > 0)
                        {
                            XmlNode n2 = ((XmlNode)l_node_delete_list[0]).ParentNode;
                            foreach (XmlNode n in l_node_delete_list)
                            {
                                if (n2 != null)
                                {
                                    n2.RemoveChild(n);
                                }
                            }
                        }
                    #endregion
                }
                catch (Exception ex)
                {
                    PCMToolMessage msg = new PCMToolMessage(String.Format("CreateSubTypeConfFile : {0}", ex.Message), Category.Warning);
                }
            }




            // Each entry's "value" holds "oldType,newType". The named LN's lnType is replaced only
            // when it currently equals oldType, so "LD1.GGIO1" with "GGIO_A,GGIO_B" changes only
            // an LN typed GGIO_A. A value without a comma throws inside the try and is skipped
            // with a warning.
            if (l_lnType != null)
            {
                foreach (Dictionary<string, string> dict in l_lnType)
                {
                    string t_LN = string.Empty;
                    string t_lnTypeOld = string.Empty;
                    string t_lnTypeNew = string.Empty;
                    string t_XPath_Expression_LN = string.Empty;
                    XmlNodeList l_node = null;
                    ArrayList l_node_delete_list = null;

                    if (dict.ContainsKey("name")) t_LN = dict["name"].Trim();
                    if (t_LN.Contains("."))
                    {
                        foreach (KeyValuePair<string, string> kvp in dict)
                        {
                            if (kvp.Key == "value" && !string.IsNullOrEmpty(kvp.Value))
                            {
                                try
                                {
                                    // Each part of the value is used as it is, without trimming,
                                    // so a space after the comma becomes part of the new lnType.
                                    t_lnTypeOld = kvp.Value.Split(new char[] { ',' })[0];
                                    t_lnTypeNew = kvp.Value.Split(new char[] { ',' })[1];

                                    t_XPath_Expression_LN = @"/SCL/IED/AccessPoint/Server";
                                    string[] splitted = t_LN.Split(new char[] { '.' });
                                    {
                                        t_XPath_Expression_LN = t_XPath_Expression_LN + @"/LDevice[@inst = '" + splitted[0] + @"']/LN[concat(@prefix, @lnClass, @inst) = '" + splitted[1] + @"']";
                                    }

                                    l_node = XMLHandler.GetXPathNodes(xmlDocument, t_XPath_Expression_LN);
                                    foreach (XmlNode n in l_node)
                                    {
                                        XmlNode lnNode = n.ParentNode;
                                        XmlAttribute t_LNAttribute_lnType = n.Attributes["lnType"];
                                        if (t_LNAttribute_lnType != null && t_LNAttribute_lnType.Value != null)
                                        {
                                            if (t_LNAttribute_lnType.Value.Equals(t_lnTypeOld))
                                                t_LNAttribute_lnType.Value = t_lnTypeNew;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    PCMToolMessage msg = new PCMToolMessage(String.Format("CreateSubTypeConfFile : {0}", ex.Message), Category.Warning);
                                }
                            }
                        }
                    }
                }
            }

            //Code to change the Node structure init Ids
            if (l_menu != null)
            {
                foreach (Dictionary<string, string> dict in l_menu)
                {
                    string strNodeOccurrence = string.Empty;
                    string strOldID = string.Empty;
                    string strNewID = string.Empty;
                    string t_XPath_Expression_LN = string.Empty;
                    XmlNodeList l_node = null;
                    //Get the parameter whose value has to be changed in the SCL node
                    foreach (KeyValuePair<string, string> kvp in dict)
                    {
                        if (kvp.Key == "value" && !string.IsNullOrEmpty(kvp.Value))
                        {
                            try
                            {
                                strOldID = kvp.Value.Split(new char[] { ',' })[0].Trim();
                                strNewID = kvp.Value.Split(new char[] { ',' })[1].Trim();

                                t_XPath_Expression_LN = @"/local:SCL/local:IED/local:Private[@type='DRAVEVIO_CommonSA_FBDescription']" +
                                "/commonSA:SAObjects/commonSA:Object/commonSA:Node[@name='" + strOldID + "']";
                                l_node = XMLHandler.GetXPathNodes(xmlDocument, t_XPath_Expression_LN);
                                //check if there is any more existing node which has to be changed
                                foreach (XmlNode n in l_node)
                                {
                                    // ReSharper disable once UnusedVariable
                                    XmlNode lnNode = n.ParentNode;
                                    XmlAttribute attrId = n.Attributes["id"];
                                    if (attrId != null && attrId.Value != null)
                                    {
                                        attrId.Value = strNewID;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                PCMToolMessage msg = new PCMToolMessage(String.Format("CreateSubTypeConfFile : {0}", ex.Message), Category.Warning);
                            }
                        }
                    }
                }
            }

            // find DA to regex
            if (lDaRegexList != null)
            {
                // Uses the same entry rules as the data-attribute pass, but passes the flag true
                // to ParameterFiltering.
                foreach (Dictionary<string, string> dict in lDaRegexList)
                {
                    string t_FD = "";
                    if (dict.ContainsKey("name")) { t_FD = dict["name"].Trim(); }

                    if (!dict.ContainsKey("factoryvalue") && t_FD != "")
                    {
                        foreach (KeyValuePair<string, string> kvp in dict)
                        {
                            ParameterFiltering(xmlDocument, t_FD, kvp, true);
                        }
                    }
                }
            }

            // For every hardware-associated key, counts all keys sharing its first dotted segment
            // and writes that count into the Max attribute of the FB named after that segment.
            // Keys "BIO1.a" and "BIO1.b" give Max "2" on FB 'BIO1'. FBs whose Max is missing or
            // empty are left alone.
            Dictionary<string, string> result = ConPackUtilitiesRIO.GetHwAssociatedFBCollection(nso);
            foreach (KeyValuePair<string, string> item in result)
            {
                string keyLn = item.Key.Split('.')[0];
                int max = result.Count(x => x.Key.Split('.')[0].Equals(keyLn));
                string t_XPath_Expression_LN = "/local:SCL/local:IED/local:Private[@type='tACT']/tACT:FB[@Name='" + keyLn + "']";
                var l_node = XMLHandler.GetXPathNodes(xmlDocument, t_XPath_Expression_LN);
                foreach (var tactXmlNode in l_node.Cast<XmlNode>().Where(tactXmlNode => tactXmlNode != null && (tactXmlNode.Attributes != null && tactXmlNode.Attributes["Max"] != null)).Where(tactXmlNode => !string.IsNullOrEmpty(tactXmlNode.Attributes["Max"].Value)))
                {
                    tactXmlNode.Attributes["Max"].Value = max.ToString();
                }
            }

            // Returns false with nothing written if the output folder cannot be created.
            if (!Directory.Exists(Path.GetDirectoryName(t_ConfDataSubTypeFileName)))
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(t_ConfDataSubTypeFileName));
                }
                catch (System.Exception ex)
                {
                    PCMToolMessage msg = new PCMToolMessage("Can't create path " + Path.GetDirectoryName(t_ConfDataSubTypeFileName) + ".  " + ex.Message, Category.Warning);
                    return false;
                }
            }

            // Writes the edited document as UTF-8 to the output path, which from then on satisfies
            // the early existence check.
            XmlTextWriter writer = new XmlTextWriter(t_ConfDataSubTypeFileName, System.Text.Encoding.UTF8);
            xmlDocument.WriteContentTo(writer);
            writer.Flush();
            writer.Close();
            xmlDocument = null;


            //Finalise the changes
            //Iterating the dictionary


            foreach (var pair in simModulesInfo)
            {
                if (pair.Value.Item1.StartsWith("SIM4F", StringComparison.InvariantCultureIgnoreCase))
                {
                    var simmIndx = ConPackUtilitiesRIO.GetFbInstNo(pair.Value.Item1);
                    File.WriteAllText(t_ConfDataSubTypeFileName, Regex.Replace(File.ReadAllText(t_ConfDataSubTypeFileName), "SIM8FGGIO" + simmIndx + "\\.", $"{pair.Value.Item1}.",
                        RegexOptions.IgnoreCase));
                }

            }

            // Success is returned even when individual entries failed and were only wrapped in
            // warnings.
            return true;
        }
    }
}
