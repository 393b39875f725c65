/*
 * Matches an order number against the PRODUCT entries of a modules XML file. For each product that
 * matches, it collects the logical nodes (LNs) of that product's modules as function keys, along
 * with their FD mappings, their positions and the DA rows of the modules that own them. Module,
 * position, LN-FD and simulation maps are kept as properties on the navigator object's Dso. They
 * are created if absent, read before the XML pass, filled or renumbered during it according to the
 * migration, clear and CUT flags, and written back at the end. A second pass over every product
 * puts the LNs and associated FBs that did not reach the function list into the negative list, and
 * drops LNs marked invisible in modules read by the first pass. Order codes from FWRevision DA
 * rows and the hardware-associated FB collection are also stored on the object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    public partial class OrderNumber
    {
        /// <summary>
        /// Inputs:1) t_ConfModulesFileName: The file path of the product details with which the order number was loaded
        ///        2) isCUTOperated: Flag that states whether CUT has been performed on the order number
        /// OutPuts:1) l_do - List of data objects
        ///         2) l_da - List of data attributes
        /// Description: Read the Order number file and segregate the List of data objects , data attributes .
        /// </summary>
        /// <param name="t_ConfModulesFileName"></param>
        /// <param name="l_do"></param>
        /// <param name="l_da"></param>
        /// <param name="l_ln_negative"></param>
        /// <param name="l_mandatoryFDs"></param>
        /// <param name="l_ln_fd_mapping"></param>
        /// <returns></returns>
        public List<string> GetFunctionListFromModulesFile(IPCMNavigatorStructureObject nso, string t_ConfModulesFileName, string order_number, out List<Dictionary<string, string>> l_do,
    out List<Dictionary<string, string>> l_da, out List<string> l_ln_negative, out List<string> l_mandatoryFDs, out Dictionary<string, string> l_ln_fd_mapping, bool isCUTOperated, bool clearPosInformations, out List<Dictionary<string, string>> lDaRegexList)
        {
            System.Xml.XmlDocument xd = null;
            // This is the list that is returned. Keys are added without a duplicate check, so the
            // same key can appear more than once.
            List<string> myFunctionList = new List<string>();
            // All out parameters are assigned before the file-name check, so a caller gets empty
            // collections even on the path that returns null.
            l_do = new List<Dictionary<string, string>>();
            l_da = new List<Dictionary<string, string>>();
            lDaRegexList = new List<Dictionary<string, string>>();//CONPACKRIO-2341
            l_ln_negative = new List<string>();
            l_mandatoryFDs = new List<string>();
            l_ln_fd_mapping = new Dictionary<string, string>();
            // Collects the names of LNs whose IsHardwareBlock attribute is true. They are added to
            // the result at the end, whether or not CUT was performed.
            List<string> hwBlockMapping = new List<string>();
            // Holds LN names found invisible in the second pass. They are removed from the
            // function list and the maps just before the write-back.
            List<string> mannualyPlacedFunList = new List<string>();
            // Receives the name of every module whose DA rows are read in the first pass. The
            // second pass uses it to find invisible LNs.
            List<string> existingMannualyPlacedFunList = new List<string>();
            // Starts empty on every call and is written to SimModulesInformation at the end, so it
            // holds only the PWRRDIR entries found in this call. Each entry maps an FD value to
            // (FB name plus instance number, position).
            Dictionary<string, Tuple<string, int>> simModulesInfoDic = new Dictionary<string, Tuple<string, int>>();
            int max_range = 0;
            int min_range = 0;

            // An empty file name skips all processing. The method then returns null, with the out
            // collections left empty.
            if (t_ConfModulesFileName != "")
            {
                try
                {
                    xd = new System.Xml.XmlDocument();
                    xd.PreserveWhitespace = false;
                    xd.Load(t_ConfModulesFileName);
                }
                catch (Exception e)
                {
                    // The tool message records the load error text. The thrown exception carries
                    // only the FailedToLoad text and the file path.
                    DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage toolMessage = new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(string.Format("GetFunctionListFromModulesFile : {0}", e.Message), DRAVEVIO.PCM.Utility.Logging.Category.NORMAL);
                    throw new Exception(string.Format("{0} ", Dyn_ConPackUtilities.FailedToLoad) + t_ConfModulesFileName);
                }
                // The order number is matched against each product name below. productName and
                // order_number refer to the same string.
                string productName = order_number;
                // modulesInfoDic maps an LN key to its instance number. modulesPosInfoDic maps an
                // FD value to a position that starts at 1.
                Dictionary<string, int> modulesInfoDic = new Dictionary<string, int>();
                Dictionary<string, int> modulesPosInfoDic = new Dictionary<string, int>();
                Dictionary<string, int> modulesInfo_copy = new Dictionary<string, int>();
                Dictionary<string, string> lnFDMapping = new Dictionary<string, string>();
                Dictionary<string, int> existingModules = new Dictionary<string, int>();
                // Records the keys built on the version 1.5+ clear path for already known LNs, so
                // that a repeated LN name gets the next instance number.
                Dictionary<string, int> tam_c = new Dictionary<string, int>();
                int fd_modulesPosNo = 0;
                // Keys are daRunningCount - 2, so the first module read gets key -1, the second
                // gets 0, and so on.
                Dictionary<int, string> moduleOrderCodes = new Dictionary<int, string>();
                /*CONPACKRIO-398*/
                int lIndex = 0;
                // Incremented once per module node before its DA rows are read, so it identifies
                // the module inside the DA loop.
                int daRunningCount = 0;

                /* Part1 (Logic for Quick Build)*/
                #region LogicForQB
                if (!nso.Dso.HasProperty("ModulesInformation"))
                {
                    // Each property is created with an empty dictionary only when it is missing.
                    // The value is then read back, so the method works with whatever the object
                    // already held.
                    nso.Dso.CreatePropertySpec(new PropertySpec("ModulesInformation", typeof(Dictionary<string, int>)));
                    nso.Dso.SetPropertyValue("ModulesInformation", modulesInfoDic);
                }
                // The property must hold a Dictionary<string, int>. The method updates this
                // dictionary and stores it again at the end.
                modulesInfoDic = (Dictionary<string, int>)nso.Dso.GetPropertyValue("ModulesInformation");
                // This copy is taken before clearPosInformations can replace modulesInfoDic. The
                // migration branch can therefore still see which LN names were known before the
                // call.
                existingModules = new Dictionary<string, int>(modulesInfoDic);
                if (!nso.Dso.HasProperty("ModulesPosInformation"))
                {
                    nso.Dso.CreatePropertySpec(new PropertySpec("ModulesPosInformation", typeof(Dictionary<string, int>)));
                    nso.Dso.SetPropertyValue("ModulesPosInformation", modulesPosInfoDic);
                }
                modulesPosInfoDic = (Dictionary<string, int>)nso.Dso.GetPropertyValue("ModulesPosInformation");

                if (!nso.Dso.HasProperty("LNFDMapping"))
                {
                    nso.Dso.CreatePropertySpec(new PropertySpec("LNFDMapping", typeof(Dictionary<string, string>)));
                    nso.Dso.SetPropertyValue("LNFDMapping", lnFDMapping);
                }
                lnFDMapping = (Dictionary<string, string>)nso.Dso.GetPropertyValue("LNFDMapping");
                //CONPACKRIO-721 & CONPACKRIO-766
                CreateSimModuleInfoPropertyIfNotExist(nso, simModulesInfoDic);

                /*Added for that flagging added or removal of any module Information*/
                if (!nso.Dso.HasProperty("diffInComposition"))
                {
                    // These two flags are only created here, with the value false. This method
                    // does not change them afterwards.
                    nso.Dso.CreatePropertySpec(new PropertySpec("diffInComposition", typeof(bool)));
                    nso.Dso.SetPropertyValue("diffInComposition", false);
                }

                // Flag Indicator if module is removed from the computation (check is after creation of composition)
                if (!nso.Dso.HasProperty("ismoduleRemoved"))
                {
                    nso.Dso.CreatePropertySpec(new PropertySpec("ismoduleRemoved", typeof(bool)));
                    nso.Dso.SetPropertyValue("ismoduleRemoved", false);
                }

                if (!nso.Dso.HasProperty("ModulesPrevPosInformation"))
                {
                    nso.Dso.CreatePropertySpec(new PropertySpec("ModulesPrevPosInformation", typeof(Dictionary<string, int>)));
                    // Starts out with the current position map. It is overwritten at the end
                    // whenever CUT has not been performed.
                    nso.Dso.SetPropertyValue("ModulesPrevPosInformation", modulesPosInfoDic);
                }
                #endregion

                // Starts as an empty dictionary. The appName filter on LNs applies only if, after
                // the lookup, this is a non-null, non-empty dictionary.
                object appTypes = new Dictionary<string, string>();

                bool isAppTypes = nso.TryGetPropertyValue("ApplicationTypes", ref appTypes);

                //CONPACKRIO-2158 - IED Migration and User driven migration
                if (clearPosInformations)
                {
                    // Replacing both maps means the write-back at the end stores maps holding only
                    // this call's entries. Positions restart at 1, because fd_modulesPosNo becomes
                    // Count + 1 = 1 for the first FD.
                    modulesInfoDic = new Dictionary<string, int>();
                    modulesPosInfoDic = new Dictionary<string, int>();
                }

                // A null collection is replaced by an empty one, because entries are added to it
                // during the pass and it is saved at the end.
                Dictionary<string, string> configuredFbDictCollection = ConPackUtilitiesRIO.GetHwAssociatedFBCollection(nso);

                if (configuredFbDictCollection == null)
                    configuredFbDictCollection = new Dictionary<string, string>();

                // The collection is cached as it stood before this pass, before any associated-FB
                // entries from the XML are merged into it.
                ConPackUtilitiesRIO.SetHwAssociatedFBCollectionBeforeCUT(nso, configuredFbDictCollection);//define a cache value

                List<string> gooseContribNodes = new List<string>();

                // The order number is split into two compared parts. For a 20-character order
                // number, max_range = 9 and min_range = 11, so characters 0–8 form the loose
                // prefix and the other 11 characters form the exact part. Substring throws if the
                // product name is shorter than max_range + min_range.
                max_range = (order_number.Length / 2) - 1;
                min_range = order_number.Length - max_range;

                // Every PRODUCT element under the root. The same node list is walked again in the
                // second pass.
                XmlNodeList product_nodelist = xd.SelectNodes("/xml/PRODUCT");

                List<string> functionList = new List<string>();
                string key = string.Empty;
                string value = string.Empty;
                // Migration mode needs a non-null ICMConPackVersion on the object. Later branches
                // parse it with Version.Parse, so it must be a version string such as "1.5".
                bool isMigration = (nso != null) && (nso.Dso.HasProperty("ICMConPackVersion")) && (nso.Dso.GetPropertyValue("ICMConPackVersion") != null);
                foreach (System.Xml.XmlNode n in product_nodelist)
                {
                    string module = "";
                    string exactMatchPart = string.Empty;
                    if (n.Attributes["name"] != null)
                        module = n.Attributes["name"].Value.ToString();
                    if (functionList.Contains(module))
                    {
                        continue;
                    }

                    // A 36-character product name paired with a 39-character order number uses a
                    // fixed split of 17 + 19 characters instead of the length-derived one. Every
                    // other product uses the length-derived split.
                    if (module.Length == 36 && productName.Length == 39)
                    {
                        max_range = 17;
                        min_range = 36 - max_range;
                    }
                    else
                    {
                        // The default split is computed again for every product, because an
                        // earlier 36/39-character product may have left the fixed 17 + 19 split in
                        // place.
                        max_range = (order_number.Length / 2) - 1;
                        min_range = order_number.Length - max_range;
                    }
                    // Regex.Escape turns '#' into "\#", and the replacement makes it ".?". A '#'
                    // in the product name therefore matches any one character, or none. For
                    // example, the prefix "AB#D" becomes ^AB.?D$, which matches "ABXD".
                    string matchingPartExp = "^" + Regex.Escape(module.Trim().Substring(0, max_range)).Replace("\\#", ".?") + "$";
                    Regex matchingExp = new Regex(matchingPartExp);
                    exactMatchPart = "^" + Regex.Escape(module.Trim().Substring(max_range, min_range)).Replace("\\#", ".?") + "$";
                    Regex exactMatchExp = new Regex(exactMatchPart);
                    // Both slices of the trimmed order number must match the product's patterns.
                    // Only then are the product's modules read.
                    if (matchingExp.IsMatch(productName.Trim().Substring(0, max_range)))
                    {
                        if (exactMatchExp.IsMatch(productName.Trim().Substring(max_range, min_range)))
                        {

                            // Child nodes without attributes or without a name attribute, such as
                            // text or comment nodes, are skipped.
                            foreach (System.Xml.XmlNode moduleNode in n.ChildNodes)
                            {
                                if (moduleNode.Attributes == null || moduleNode.Attributes["name"] == null)
                                    continue;

                                string curr_module = moduleNode.Attributes["name"].Value.ToString();
                                // value is reset for each module, so the fd_ln lookup after the LN
                                // loop reflects only the LNs of this module.
                                value = string.Empty;
                                string xpath = "/xml/MODULE[@name='" + curr_module + "']/LN";

                                XmlNodeList lnNodes = xd.SelectNodes(xpath);

                                foreach (XmlNode xnm in lnNodes)
                                {
                                    // LNs without a name, and all LNs of the "ach_custom" module,
                                    // are ignored.
                                    if (xnm.Attributes["name"] != null && curr_module != "ach_custom")
                                    {

                                        string opLn = string.Empty;
                                        int oInstNo = 0;
                                        int fdInstNo = 0;
                                        string[] outputStrValue = null;
                                        string[] fdStrValue = null;
                                        string logicalName = string.Empty;
                                        // An LN with an appName is kept only if appTypes maps its
                                        // parent MODULE's Location attribute to that same appName.
                                        // The parent must therefore carry a Location attribute.
                                        if (xnm.Attributes["appName"] != null && appTypes != null && ((Dictionary<string, string>)appTypes).Count > 0)
                                        {
                                            if (!((Dictionary<string, string>)appTypes).ContainsKey(xnm.ParentNode.Attributes["Location"].Value) ||
                                               !string.Equals(((Dictionary<string, string>)appTypes)[xnm.ParentNode.Attributes["Location"].Value], xnm.Attributes["appName"].Value))
                                                continue;
                                        }
                                        string fbName = string.Empty;
                                        if (xnm.Attributes["FBName"] != null)
                                        {
                                            fbName = xnm.Attributes["FBName"].Value;
                                        }

                                        // bool.Parse accepts "true" or "false" in any case, and
                                        // throws on any other text.
                                        if (xnm.Attributes["IsHardwareBlock"] != null && bool.Parse(xnm.Attributes["IsHardwareBlock"].Value))
                                        {
                                            hwBlockMapping.Add(xnm.Attributes["name"].Value);
                                        }

                                        // When CUT has been performed, no LN keys, positions or FD
                                        // mappings are produced. Only hardware blocks and the DA
                                        // rows are gathered.
                                        if (!isCUTOperated)
                                        {
                                            int instNo = 0;
                                            // This is the next free position. For example, with 4
                                            // FDs already stored, a new FD gets position 5. An FD
                                            // that is already present keeps its older position,
                                            // because it is added only if absent.
                                            fd_modulesPosNo = modulesPosInfoDic.Count + 1;

                                            if (isMigration || clearPosInformations)
                                            {
                                                // n is product, curr_module is module, xnm is ln
                                                // Logical Node has module instance number for RIO500, opLnName has module instance number for other IEDs 

                                                if ((existingModules != null) && (existingModules.Count > 0) && existingModules.ContainsKey(xnm.Attributes["name"].Value))
                                                {
                                                    // For objects from version 1.5 on, when positions
                                                    // are cleared, the LN and FD names are rebuilt by
                                                    // GetModifiedLnName. It is given the instance number
                                                    // and either the part after the first dot or, if
                                                    // there is no dot, the whole name.
                                                    if (isMigration && Version.Parse(nso.Dso.GetPropertyValue("ICMConPackVersion").ToString()) >= new Version(1, 5) && clearPosInformations)
                                                    {
                                                        logicalName = xnm.Attributes["name"].Value;
                                                        opLn = xnm.Attributes["FD"].Value;
                                                        oInstNo = ConPackUtilitiesRIO.GetFbInstNo(logicalName);
                                                        fdInstNo = ConPackUtilitiesRIO.GetFbInstNo(opLn);
                                                        outputStrValue = logicalName.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                                                        fdStrValue = opLn.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);

                                                        if (outputStrValue != null && outputStrValue.Length == 1)
                                                        {
                                                            logicalName = GetModifiedLnName(oInstNo, outputStrValue[0], logicalName);
                                                        }
                                                        else if (outputStrValue != null && outputStrValue.Length > 1)
                                                        {
                                                            logicalName = GetModifiedLnName(oInstNo, outputStrValue[1], logicalName);
                                                        }
                                                        if (fdStrValue != null && fdStrValue.Length > 1)
                                                        {
                                                            opLn = GetModifiedLnName(fdInstNo, fdStrValue[1], opLn);
                                                        }
                                                        //CONPACKRIO-1097 Fix in case of wrong LNs
                                                        if (!logicalName.Equals("LD0.LLN") && oInstNo != 0)
                                                        {
                                                            // instNo is 1 plus the number of tam_c keys that
                                                            // contain logicalName as a substring. For example,
                                                            // the first "ABC" gives 1 and key "ABC1", and a
                                                            // second "ABC" finds "ABC1" and gets 2. LD0.LLN and
                                                            // names with instance 0 keep 0.
                                                            instNo = tam_c.Where(mod => mod.Key.Contains(logicalName)).Count() + 1;
                                                        }
                                                        key = logicalName + Convert.ToString(instNo);
                                                        value = opLn + Convert.ToString(instNo);
                                                        // Recording the key here is what lets the count
                                                        // above give the next number to a later LN with the
                                                        // same name.
                                                        tam_c.Add(key, instNo);
                                                        new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(" Migration : Adding LN : " + key, DRAVEVIO.PCM.Utility.Logging.Category.NORMAL);
                                                    }
                                                    else
                                                    {
                                                        // Older or non-clearing migrations keep the XML
                                                        // names unchanged. The instance number is read from
                                                        // the FD with GetFbInstNo.
                                                        key = xnm.Attributes["name"].Value;
                                                        value = xnm.Attributes["FD"].Value;
                                                        instNo = ConPackUtilitiesRIO.GetFbInstNo(value);
                                                        new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(" Migration : Adding LN : " + key, DRAVEVIO.PCM.Utility.Logging.Category.NORMAL);
                                                    }
                                                }
                                                else
                                                {
                                                    // && binds tighter than ||, so this reads as
                                                    // (migration and version ≤ 1.2) or (IED version ≤
                                                    // 1.2). GetIEDVersion must return a parseable
                                                    // version string.
                                                    if (isMigration && Version.Parse(nso.Dso.GetPropertyValue("ICMConPackVersion").ToString()) <= new Version(1, 2) || Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(nso)) <= new Version(1, 2))
                                                    {
                                                        key = xnm.Attributes["name"].Value;
                                                        value = xnm.Attributes["FD"].Value;
                                                        instNo = ConPackUtilitiesRIO.GetFbInstNo(value);
                                                        new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(" Migration : Adding LN : " + key, DRAVEVIO.PCM.Utility.Logging.Category.NORMAL);
                                                    }
                                                    else if (isMigration && Version.Parse(nso.Dso.GetPropertyValue("ICMConPackVersion").ToString()) >= new Version(1, 5) && clearPosInformations)
                                                    {
                                                        logicalName = xnm.Attributes["name"].Value;
                                                        opLn = xnm.Attributes["FD"].Value;
                                                        oInstNo = ConPackUtilitiesRIO.GetFbInstNo(logicalName);
                                                        fdInstNo = ConPackUtilitiesRIO.GetFbInstNo(opLn);
                                                        outputStrValue = logicalName.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                                                        fdStrValue = opLn.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);

                                                        if (outputStrValue != null && outputStrValue.Length == 1)
                                                        {
                                                            logicalName = GetModifiedLnName(oInstNo, outputStrValue[0], logicalName);
                                                        }
                                                        else if (outputStrValue != null && outputStrValue.Length > 1)
                                                        {
                                                            logicalName = GetModifiedLnName(oInstNo, outputStrValue[1], logicalName);
                                                        }
                                                        if (fdStrValue != null && fdStrValue.Length > 1)
                                                        {
                                                            opLn = GetModifiedLnName(fdInstNo, fdStrValue[1], opLn);
                                                        }
                                                        //CONPACKRIO-1097 Fix in case of wrong LNs
                                                        if (!logicalName.Equals("LD0.LLN") && oInstNo != 0)
                                                        {
                                                            // Because modulesInfoDic is filled at the end of
                                                            // each iteration, repeated names in this call get 1,
                                                            // 2, 3 and so on, matched by substring as with
                                                            // tam_c.
                                                            instNo = modulesInfoDic.Where(mod => mod.Key.Contains(logicalName)).Count() + 1;
                                                        }
                                                        key = logicalName + Convert.ToString(instNo);
                                                        value = opLn + Convert.ToString(instNo);
                                                        new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(" Migration : Adding LN : " + key, DRAVEVIO.PCM.Utility.Logging.Category.NORMAL);
                                                    }
                                                }

                                                // The FB key is the part of AssociatedFB before the
                                                // first dot, plus the instance number GetFbInstNo
                                                // reads from the LN key. If that number is 2,
                                                // "ABC.x" becomes "ABC.2". The key joins the
                                                // function list and is mapped to the FD value,
                                                // replacing any earlier mapping.
                                                if (xnm.Attributes["AssociatedFB"] != null)
                                                {
                                                    if (xnm.Attributes["AssociatedFB"].Value != null)
                                                    {
                                                        string[] subFBArray = xnm.Attributes["AssociatedFB"].Value.ToString().Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                                                        string mainFBFromAssociatedFBAttributeValue = subFBArray[0];
                                                        string fbKey = mainFBFromAssociatedFBAttributeValue + "." + ConPackUtilitiesRIO.GetFbInstNo(key).ToString();
                                                        myFunctionList.Add(fbKey);
                                                        new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(" Migration : Adding LN : " + key, DRAVEVIO.PCM.Utility.Logging.Category.NORMAL);
                                                        if (!configuredFbDictCollection.ContainsKey(fbKey))
                                                            configuredFbDictCollection.Add(fbKey, value);
                                                        else
                                                            configuredFbDictCollection[fbKey] = value;
                                                    }
                                                }

                                                if (xnm.Attributes["GooseName"] != null)
                                                {
                                                    if (xnm.Attributes["GooseName"].Value != null)
                                                    {
                                                        string gooseFb = xnm.Attributes["GooseName"].Value;
                                                        if (xnm.Attributes["MaxInst"] != null)
                                                        {
                                                            if (xnm.Attributes["MaxInst"].Value != null)
                                                            {
                                                                // The helper is given the goose blocks collected so
                                                                // far, the goose FB name and the MaxInst limit.
                                                                // int.Parse throws if MaxInst is not numeric. The
                                                                // blocks found are added to the result only when CUT
                                                                // has not been performed.
                                                                var availLN_gooseContrib = ConPackUtilitiesRIO.GetAvailableGooseBlocks(gooseContribNodes, gooseFb, int.Parse(xnm.Attributes["MaxInst"].Value));//max inst
                                                                if (availLN_gooseContrib.Count > 0)
                                                                {
                                                                    gooseContribNodes.AddRange(availLN_gooseContrib);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            //Added For CUT
                                            else
                                            {
                                                // Without migration or clearing, instances are
                                                // counted in modulesInfoDic, which includes keys
                                                // loaded from ModulesInformation. If "ABC1" and
                                                // "ABC2" are stored, the next "ABC" gets key "ABC3"
                                                // and FD value FD + "3". LD0.LLN keeps instance 0.
                                                if (!(xnm.Attributes["name"].Value.ToString()).Equals("LD0.LLN"))
                                                {
                                                    instNo = modulesInfoDic.Where(mod => mod.Key.Contains(xnm.Attributes["name"].Value)).Count() + 1;
                                                }
                                                key = xnm.Attributes["name"].Value + Convert.ToString(instNo);
                                                value = xnm.Attributes["FD"].Value + Convert.ToString(instNo);
                                            }
                                            // Both maps add only missing keys, so an entry that
                                            // already exists keeps its instance number and its
                                            // position.
                                            if (!modulesInfoDic.ContainsKey(key))
                                            {
                                                modulesInfoDic.Add(key, instNo);
                                            }
                                            if (!modulesPosInfoDic.ContainsKey(value))
                                            {
                                                modulesPosInfoDic.Add(value, fd_modulesPosNo);
                                            }
                                            // Only FD values containing PWRRDIR that have an
                                            // FBName become simulation entries. Each entry pairs
                                            // the FB name plus instance number with the FD's
                                            // position.
                                            if (value.Contains("PWRRDIR") && !string.IsNullOrEmpty(fbName) && !simModulesInfoDic.ContainsKey(value))
                                            {
                                                simModulesInfoDic.Add(value, new Tuple<string, int>($"{fbName}{ConPackUtilitiesRIO.GetFbInstNo(value)}", modulesPosInfoDic[value]));
                                            }
                                            myFunctionList.Add(key);
                                            new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(" Migration : Adding LN : " + key, DRAVEVIO.PCM.Utility.Logging.Category.NORMAL);
                                            // The first FD mapping recorded for a key wins.
                                            // l_mandatoryFDs keeps each FD value once.
                                            if (xnm.Attributes["FD"] != null && !l_ln_fd_mapping.ContainsKey(key))
                                            {
                                                l_ln_fd_mapping.Add(key, value);
                                            }

                                            if (xnm.Attributes["FD"] != null)
                                            {
                                                if (!l_mandatoryFDs.Contains(value))
                                                {
                                                    l_mandatoryFDs.Add(value);
                                                }
                                            }
                                        }
                                    }
                                }

                                XmlNodeList moduleNodeList;
                                string fd_ln = string.Empty;
                                // value holds the FD of the last LN processed in this module, or
                                // is empty if none was. DA rows are then read from whichever
                                // MODULE owns that FD.
                                if (string.IsNullOrEmpty(value) || curr_module.Equals("NotConfigured"))
                                { fd_ln = curr_module; }
                                else
                                { fd_ln = XMLHandler.GetXPathNode(xd, "/xml/MODULE/LN[@FD='" + value + "']").ParentNode.Attributes["name"].Value; }

                                // Every module read here is later checked for LNs whose visibility
                                // is false.
                                existingMannualyPlacedFunList.Add(fd_ln);
                                xpath = "/xml/MODULE[@name='" + fd_ln + "']/DA";
                                moduleNodeList = xd.SelectNodes(xpath);

                                // Because the counter changes once per module, daRunningCount - 2
                                // is the same for every DA row of that module. The ContainsKey
                                // test therefore keeps only the module's first FWRevision row.
                                daRunningCount++;
                                foreach (System.Xml.XmlNode xnm in moduleNodeList)
                                {

                                    Dictionary<string, string> rowDictionary = new Dictionary<string, string>();
                                    if (xnm.Attributes["disableAllParams"] != null)
                                    {
                                        if (xnm.Attributes["FWRevision"] != null)
                                        {
                                            if (moduleOrderCodes != null)
                                            {
                                                if (!moduleOrderCodes.ContainsKey(daRunningCount - 2))
                                                {
                                                    string order_Code = xnm.Attributes["FWRevision"].Value;
                                                    // A non-empty offlineFWRevision on the parent MODULE
                                                    // takes the place of the row's FWRevision as the
                                                    // order code.
                                                    if ((xnm.ParentNode != null) && (xnm.ParentNode.Attributes != null) && (xnm.ParentNode.Attributes["offlineFWRevision"] != null) && (!string.IsNullOrEmpty(xnm.ParentNode.Attributes["offlineFWRevision"].Value)))
                                                    {
                                                        order_Code = xnm.ParentNode.Attributes["offlineFWRevision"].Value;
                                                    }
                                                    moduleOrderCodes.Add(daRunningCount - 2, order_Code);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            //CONPACKRIO-2341
                                            foreach (XmlAttribute da_attribs in xnm.Attributes)
                                            {
                                                rowDictionary.Add(da_attribs.Name, da_attribs.Value.ToString());
                                            }
                                            lDaRegexList.Add(rowDictionary);
                                        }
                                    }
                                    else
                                    {
                                        if (xnm.Attributes["FWRevision"] != null)
                                        {
                                            if (moduleOrderCodes != null)
                                            {
                                                if (!moduleOrderCodes.ContainsKey(daRunningCount - 2))
                                                {
                                                    string order_Code = xnm.Attributes["FWRevision"].Value;
                                                    if ((xnm.ParentNode != null) && (xnm.ParentNode.Attributes != null) && (xnm.ParentNode.Attributes["offlineFWRevision"] != null) && (!string.IsNullOrEmpty(xnm.ParentNode.Attributes["offlineFWRevision"].Value)))
                                                    {
                                                        order_Code = xnm.ParentNode.Attributes["offlineFWRevision"].Value;
                                                    }
                                                    moduleOrderCodes.Add(daRunningCount - 2, order_Code);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            foreach (XmlAttribute da_attribs in xnm.Attributes)
                                            {
                                                rowDictionary.Add(da_attribs.Name, da_attribs.Value.ToString());
                                            }
                                            l_da.Add(rowDictionary);
                                        }
                                    }


                                }
                            }
                        }
                    }
                }
                daRunningCount = 0;
                if (moduleOrderCodes != null && moduleOrderCodes.Count > 0)
                {
                    // The order codes are stored only if at least one was found. Otherwise the
                    // value already on the object is left unchanged.
                    nso.SetPropertyValue("modulesOrderCodesOffline", typeof(Dictionary<int, string>), moduleOrderCodes);
                }
                // This pass walks every product, not only those matched by the order number, so
                // LNs of other products are added to l_ln_negative too.
                foreach (System.Xml.XmlNode n in product_nodelist)
                {
                    string module = "";
                    if (n.Attributes["name"] != null)
                        module = n.Attributes["name"].Value.ToString();

                    if (functionList.Contains(module))
                    {
                        continue;
                    }

                    // The XPath selects name attributes, so xn.Value is the module name.
                    string xpath_2 = "/xml/PRODUCT[@name='" + module + "']/MODULE/@name";
                    XmlNodeList module_nodelist = xd.SelectNodes(xpath_2);
                    foreach (System.Xml.XmlNode xn in module_nodelist)
                    {
                        xpath_2 = "/xml/MODULE[@name='" + xn.Value + "']/LN";
                        XmlNodeList ln_nodelist = xd.SelectNodes(xpath_2);
                        foreach (System.Xml.XmlNode xnm in ln_nodelist)
                        {
                            string ln = xnm.Attributes["name"].Value.ToString();

                            // An LN stays off the negative list only if myFunctionList holds
                            // exactly the same string. Keys that carry an instance suffix do not
                            // match the bare name.
                            if (!myFunctionList.Contains(ln) && !l_ln_negative.Contains(ln))
                            {
                                l_ln_negative.Add(ln);
                            }

                            /*mannualy added fun block identification*/
                            if (existingMannualyPlacedFunList.Contains(xn.Value) && xnm.Attributes["visibility"] != null && !string.IsNullOrEmpty(xnm.Attributes["visibility"].Value) && !bool.Parse(xnm.Attributes["visibility"].Value))
                            {
                                l_ln_negative.Add(xnm.Attributes["name"].Value.ToString());
                                mannualyPlacedFunList.Add(xnm.Attributes["name"].Value.ToString());
                            }
                            if (xnm.Attributes["AssociatedFB"] != null && !string.IsNullOrEmpty(xnm.Attributes["AssociatedFB"].Value))
                            {
                                string associatedFb1 = xnm.Attributes["AssociatedFB"].Value;
                                ln = xnm.Attributes["AssociatedFB"].Value;

                                //Associated FBs which are mandatory are already added as part of the above code block. Those associatedFBs are not extracted in the context.
                                // Here we are removing those associated FBs, which are not in the respective product/configuration. 
                                if (associatedFb1.Contains("."))
                                {
                                    // Only the part before the first dot is compared. For example,
                                    // "ABC.2" becomes "ABC".
                                    associatedFb1 = associatedFb1.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries)[0];

                                    /*first checkin for function blocks*/
                                    if ((myFunctionList.ToList().Where(x => x.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries)[0].Equals(associatedFb1)).Count() <= 0) && !l_ln_negative.Contains(associatedFb1))
                                    {
                                        l_ln_negative.Add(associatedFb1);
                                    }
                                }
                                else
                                {
                                    /*first checkin for function blocks*/
                                    if ((myFunctionList.ToList().Where(x => x.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries)[0].Equals(associatedFb1)).Count() <= 0) && !l_ln_negative.Contains(associatedFb1))
                                    {
                                        l_ln_negative.Add(associatedFb1);
                                    }
                                }
                            }
                        }
                    }
                }
                //Remove mannualy placed extra ln from various dics
                foreach (string manualyPlacedFun in mannualyPlacedFunList)
                {
                    // List.Remove drops only the first occurrence of a name, while the
                    // dictionaries remove by exact key.
                    l_ln_fd_mapping.Remove(manualyPlacedFun);
                    modulesInfoDic.Remove(manualyPlacedFun);
                    myFunctionList.Remove(manualyPlacedFun);
                    modulesInfo_copy.Remove(manualyPlacedFun);
                }
                // Hardware block names are appended after the removal step, so the removal of
                // invisible LNs never takes them out.
                myFunctionList.AddRange(hwBlockMapping);


                if (!isCUTOperated)
                {//CONPACK - 124
                    // When CUT has not been performed, the previous-position map is replaced with
                    // the current position map.
                    if (nso.Dso.HasProperty("ModulesPrevPosInformation"))
                    {
                        nso.Dso.SetPropertyValue("ModulesPrevPosInformation", modulesPosInfoDic);
                    }
                }
                //CONPACKRIO-398
                if ((gooseContribNodes.Count > 0) && (!isCUTOperated))
                    myFunctionList.AddRange(gooseContribNodes);

                // The stored LN-FD map is replaced by l_ln_fd_mapping, which holds only this
                // call's mappings. The map read earlier into lnFDMapping is not merged in.
                if (nso.Dso.HasProperty("LNFDMapping"))
                    nso.Dso.SetPropertyValue("LNFDMapping", l_ln_fd_mapping);

                // After a CUT call, no keys were added, so these maps are stored as they were
                // read, or empty if clearPosInformations was set.
                if (nso.Dso.HasProperty("ModulesInformation"))
                    nso.Dso.SetPropertyValue("ModulesInformation", modulesInfoDic);

                if (nso.Dso.HasProperty("ModulesPosInformation"))
                    nso.Dso.SetPropertyValue("ModulesPosInformation", modulesPosInfoDic);

                if (!isCUTOperated && nso.Dso.HasProperty("ModulesPrevPosInformation"))
                    nso.Dso.SetPropertyValue("ModulesPrevPosInformation", modulesPosInfoDic);

                if (nso.Dso.HasProperty("SimModulesInformation"))
                    nso.Dso.SetPropertyValue("SimModulesInformation", simModulesInfoDic);

                // The FB collection, including associated-FB entries added or replaced during the
                // pass, is saved back to the object.
                ConPackUtilitiesRIO.SetHwAssociatedFBCollection(nso, configuredFbDictCollection);

                xd = null;

                return myFunctionList;
            }

            // This is reached only when the file name is empty.
            return null;

        }
    }

}
