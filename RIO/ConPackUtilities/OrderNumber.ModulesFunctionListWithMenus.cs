/*
 * Derives, from a modules XML file and the device order number, the list of names to consider, and
 * returns DA, DO, LNTYPE and MENU attribute maps, the LN-to-FD mapping, mandatory FDs and negative
 * LNs through out parameters. PRODUCT elements whose name matches the order number in two anchored
 * regex windows have their MODULE references walked. Each LN is named with an instance count and
 * given a position, and the module's DA, DO and LNTYPE elements are filtered by firmware revision.
 * The basic pass builds names afresh, while the CUT pass rebuilds them in temporary maps and
 * reconciles them with the maps stored on nso.Dso. Those maps are read first and written back at
 * the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Text.RegularExpressions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    public partial class OrderNumber
    {
        /// <summary>
        /// To fetch the list of functions from modules file
        /// </summary>
        /// <param name="nso">navigator structure object of the device</param>
        /// <param name="t_ConfModulesFileName">modules file name</param>
        /// <param name="order_number">order number of the device</param>
        /// <param name="l_do">list of DOs</param>
        /// <param name="l_da">list of DAs</param>
        /// <param name="l_ln_negative">list of negative lns</param>
        /// <param name="l_mandatoryFDs">mandatory FDs</param>
        /// <param name="l_ln_fd_mapping">mapped lns</param>
        /// <param name="isCUTOperated">true when the composition is updated</param>
        /// <param name="l_lnType">list of LN types</param>
        /// <param name="l_menu">list of menus</param>
        /// <param name="lDaRegexList">list of DAs disabling all parameters</param>
        /// <returns>list of functions to consider, null when no file name is given</returns>
        public List<string> GetFunctionListFromModulesFile(IPCMNavigatorStructureObject nso, string t_ConfModulesFileName, ref OrderNumber order_number, out List<Dictionary<string, string>> l_do, out List<Dictionary<string, string>> l_da, out List<string> l_ln_negative, out List<string> l_mandatoryFDs, out Dictionary<string, string> l_ln_fd_mapping, 
                                                              bool isCUTOperated, out List<Dictionary<string, string>> l_lnType, out List<Dictionary<string, string>> l_menu, out List<Dictionary<string, string>> lDaRegexList)
        {
            // Slot counter for the most recently positioned entry. In the basic pass it equals
            // modulesPosInformation.Count after each LN that has an FD. In the CUT pass it starts
            // at 0, rises by one for each LN whose name equals its FD name, and is reset to Count
            // + 1 when it is appended at the end. The DA, DO and LNTYPE loops use positionCounter
            // - 1 as the zero-based key into the order codes, so a module with no positioned LN
            // reuses the slot left by the previous one.
            int positionCounter = 0;
            object isOnlineModeSel;
            object modulesOrderCodes;
            ConPackUtilitiesRIO connPackUtil;
            string moduleFWRevision;
            // lnFDMapping holds the LN-to-FD mapping stored by an earlier call and is only
            // consulted and pruned here. cutLnFDMapping is the mapping the CUT pass builds fresh,
            // and the two are compared to find LNs that moved to another name.
            Dictionary<string, string> lnFDMapping = new Dictionary<string, string>();
            Dictionary<string, string> cutLnFDMapping = new Dictionary<string, string>();
            XmlDocument XmlDOMDoc = null;
            // Result list. It collects LN names, associated hardware names, goose block names and
            // CUT hardware blocks, minus everything removed by revision or visibility before it is
            // returned.
            List<string> moduleToConsider = new List<string>();
            l_do = new List<Dictionary<string, string>>();
            l_da = new List<Dictionary<string, string>>();
            lDaRegexList = new List<Dictionary<string, string>>();
            l_ln_negative = new List<string>();
            l_mandatoryFDs = new List<string>();
            //RTOS-1341: Added Dictionary...
            l_ln_fd_mapping = new Dictionary<string, string>();
            l_lnType = new List<Dictionary<string, string>>();
            l_menu = new List<Dictionary<string, string>>();
            // establishedModules records every module whose DA, DO, LNTYPE and MENU elements were
            // read, and the visibility check in the second pass is limited to these.
            // hwBlockNamesList gathers LNs marked invisible so they can be stripped from every map
            // at the end. cutHardwareBlocksList holds FD names flagged by IsHardwareBlock during
            // the CUT pass. lnRemoveListBasedOnRev collects names to drop after the Table-1
            // checks.
            List<string> establishedModules = new List<string>();
            List<string> hwBlockNamesList = new List<string>();
            List<string> cutHardwareBlocksList = new List<string>();
            List<string> lnRemoveListBasedOnRev = new List<string>();
            int select1 = 0, select2 = 0;
            string orderNumber;
            // modulesInformation maps each instance-numbered LN name to its occurrence count and
            // persists across calls. modulesTempInformation is the same kind of map built only by
            // the CUT pass; the two are compared after the product loop to find added and removed
            // modules.
            Dictionary<string, int> modulesInformation = new Dictionary<string, int>(), modulesTempInformation = new Dictionary<string, int>();
            // Maps an FD name with its count appended to a one-based position. A stored position P
            // pairs with order-code key P - 1 in the Table-1 revision check.
            Dictionary<string, int> modulesPosInformation = new Dictionary<string, int>();
            // Only PWRRDIR entries are stored here. Each is keyed by its FD or LN name and holds
            // the FBName value with the instance number appended, plus the position copied from
            // modulesPosInformation. Table-1 uses Item1 to pick the right LN among several with
            // the same name.
            Dictionary<string, Tuple<string, int>> simModulesInformation = new Dictionary<string, Tuple<string, int>>();
            // Read from the stored ismoduleRemoved flag. In the CUT pass it gates the branch that
            // reuses counts from modulesInformation, and at the end of that pass it is recomputed
            // and written back.
            bool isModuleRemoved = false;
            // Compared later with the literal "true" using an ordinal, case-sensitive Equals, so
            // any other spelling takes the other branches of the first condition.
            string isICMPerformed = string.Empty;
            // An empty file name returns null and leaves every nso property untouched. A null name
            // is not equal to "" and is passed on to XmlDocument.Load, which throws, and the catch
            // rethrows that as the load failure.
            if (t_ConfModulesFileName != "")
            {
                try
                {
                    XmlDOMDoc = new XmlDocument();
                    XmlDOMDoc.PreserveWhitespace = false;
                    // With no resolver, external references such as DTDs or external entities are
                    // not fetched while the file loads.
                    XmlDOMDoc.XmlResolver = null;
                    XmlDOMDoc.Load(t_ConfModulesFileName);
                }
                catch (Exception ex)
                {
                    new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(string.Format("GetFunctionListFromModulesFile : {0}", ex.Message), DRAVEVIO.PCM.Utility.Logging.Category.Exception);
                    // The original message is only logged on the line above. The exception thrown
                    // to the caller carries the FailedToLoad text followed by the file name, not
                    // the inner exception.
                    throw new Exception(string.Format("{0} ", Dyn_ConPackUtilities.FailedToLoad) + t_ConfModulesFileName);
                }
                orderNumber = order_number.Get();

                if (nso.Dso.HasProperty("IsICMPerformed"))
                {
                    isICMPerformed = nso.Dso.GetPropertyValue("IsICMPerformed").ToString();
                }
                if (nso.Dso.HasProperty("ModulesInformation"))
                {
                    // A new dictionary is built from the stored one, so additions and removals
                    // below do not reach the stored value until it is written back through
                    // SetPropertyValue near the end.
                    modulesInformation = new Dictionary<string, int>((Dictionary<string, int>)nso.Dso.GetPropertyValue("ModulesInformation"));
                }

                if (nso.Dso.HasProperty("ModulesPosInformation"))
                {
                    modulesPosInformation = new Dictionary<string, int>((Dictionary<string, int>)nso.Dso.GetPropertyValue("ModulesPosInformation"));
                }
                // Runs before the next line because that read casts the SimModulesInformation
                // value with no HasProperty check. Unlike the dictionaries above, the value is
                // used as returned, without being copied into a new dictionary.
                CreateSimModuleInfoPropertyIfNotExist(nso, simModulesInformation);
                simModulesInformation = (Dictionary<string, Tuple<string, int>>)nso.Dso.GetPropertyValue("SimModulesInformation");
                if (nso.Dso.HasProperty("LNFDMapping"))
                {
                    // Copied as well, because the CUT AssociatedFB branch removes entries from
                    // this local map while checking for FDs that are already claimed.
                    lnFDMapping = new Dictionary<string, string>((Dictionary<string, string>)nso.Dso.GetPropertyValue("LNFDMapping"));
                }
                if (nso.Dso.HasProperty("ismoduleRemoved"))
                {
                    isModuleRemoved = (bool)nso.Dso.GetPropertyValue("ismoduleRemoved");
                }

                // Starts as an empty dictionary so that the Count checks below see 0 when the
                // ApplicationTypes property is absent. When present, it maps a MODULE Location
                // attribute to the appName that location must carry for its LN and DA elements to
                // be used.
                Object AppLocations = new Dictionary<string, string>();
                bool success = DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions
                    .PCMNavigatorStructureObjectExtensions.TryGetPropertyValue(nso, "ApplicationTypes",ref AppLocations);
                
                // Maps an associated hardware name such as "X.3" to the FD name it belongs to. A
                // null result is replaced by an empty map. The map is handed over unchanged before
                // the CUT pass and, after this method's updates, stored again through
                // SetHwAssociatedFBCollection at the end.
                Dictionary<string, string> hwAssociatedFBBlockNameCollection = ConPackUtilitiesRIO.GetHwAssociatedFBCollection(nso);
                if (hwAssociatedFBBlockNameCollection == null)
                {
                    hwAssociatedFBBlockNameCollection = new Dictionary<string, string>();
                }
                ConPackUtilitiesRIO.SetHwAssociatedFBCollectionBeforeCUT(nso, hwAssociatedFBBlockNameCollection);

                List<string> gooseBlocks = new List<string>();
                connPackUtil = new ConPackUtilitiesRIO();
                // Defaults to an empty map keyed by zero-based slot. Online, it is replaced by
                // moduleOrderCodes in the basic pass or cutModuleOrderCodes in the CUT pass. Every
                // online revision check casts it to Dictionary<int, string>.
                modulesOrderCodes = new Dictionary<int, string>();
                // Stays null in online mode. It is created only in the offline branch, and only
                // offline code writes to it, so a non-null hw always means offline.
                Dictionary<int, string> hw = null;
                isOnlineModeSel = false;
                // The boolean cast runs only when TryGetPropertyValue reports success, so a
                // missing isOnlineMode property counts as offline.
                if (DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions.PCMNavigatorStructureObjectExtensions.TryGetPropertyValue(nso, "isOnlineMode",ref isOnlineModeSel) && (bool)isOnlineModeSel)
                {
                    if (!isCUTOperated)
                    {
                        DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions
                            .PCMNavigatorStructureObjectExtensions.TryGetPropertyValue(nso, "moduleOrderCodes", ref modulesOrderCodes);
                    }
                    else
                    {
                        DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions
                            .PCMNavigatorStructureObjectExtensions.TryGetPropertyValue(nso, "cutModuleOrderCodes" ,ref modulesOrderCodes);
                    }
                }
                else
                {
                    // Offline there are no order codes to read. hw collects one firmware revision
                    // per zero-based slot from the file itself, and the line after the product
                    // loop stores it as modulesOrderCodesOffline.
                    isOnlineModeSel = false;
                    hw = new Dictionary<int, string>();
                }

                // Defaults to false so that the cast to bool in the CUT position logic still works
                // when the IsSecondPSMAdded property does not exist.
                object isSecondPSMAdded = false;
                DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions
                    .PCMNavigatorStructureObjectExtensions.TryGetPropertyValue(nso, "IsSecondPSMAdded", ref isSecondPSMAdded);
                // Splits the order number into two windows that are matched separately. The first
                // window is select1 characters long. The second starts at select1 and is select2
                // characters long. For a 20-character order number, select1 is 9 and select2 is
                // 11. The product name must be at least select1 + select2 characters long, or
                // Substring throws.
                select1 = orderNumber.Length / 2 - 1;
                select2 = orderNumber.Length - select1;

                // Only PRODUCT children of the root xml element are read. MODULE definitions are
                // looked up separately, by name, at /xml/MODULE.
                XmlNodeList allProducts = XmlDOMDoc.SelectNodes("/xml/PRODUCT");
                List<string> establishedProducts = new List<string>();
                string concatnodeName = string.Empty;
                string fdConcatnodeName = string.Empty;
                moduleFWRevision = string.Empty;
                string updatedFD = string.Empty;
                // First pass. Each product whose name matches the order number contributes its
                // modules' LN, DA, DO, LNTYPE and MENU data to the outputs.
                foreach (XmlNode node in allProducts)
                {
                    string nodeName = "";
                    string modifyLN = string.Empty;
                    if (node.Attributes["name"] != null)
                    {
                        nodeName = node.Attributes["name"].Value.ToString();
                    }
                    if (establishedProducts.Contains(nodeName))
                        continue;
                    // For a 36-character product name and a 39-character order number, the windows
                    // become 17 and 19 characters. 17 + 19 = 36, so the whole product name is
                    // compared and the last 3 order-number characters are ignored. Every other
                    // product uses the split at the midpoint.
                    if (nodeName.Length == 36 && orderNumber.Length == 39)
                    {
                        select1 = 17;
                        select2 = 36 - select1;
                    }
                    else
                    {
                        select1 = orderNumber.Length / 2 - 1;
                        select2 = orderNumber.Length - select1;
                    }
                    // Regex.Escape turns each '#' into "\#", and the Replace rewrites that to
                    // ".?", so a '#' in the product name stands for one optional character. For
                    // example, a window "AB#D" becomes ^AB.?D$, which matches "ABXD" and "ABD" but
                    // not "ABXYD".
                    string sPattern = "^" + Regex.Escape(nodeName.Trim().Substring(0, select1)).Replace("\\#", ".?") + "$";
                    Regex rxIni1 = new Regex(sPattern);

                    sPattern = "^" + Regex.Escape(nodeName.Trim().Substring(select1, select2)).Replace("\\#", ".?") + "$";
                    Regex rxIni2 = new Regex(sPattern);

                    // Both windows must match the same slices of the trimmed order number. Because
                    // of the ^ and $ anchors, each slice has to match its window in full.
                    if (rxIni1.IsMatch(orderNumber.Trim().Substring(0, select1)))
                    {
                        if (rxIni2.IsMatch(orderNumber.Trim().Substring(select1, select2)))
                        {
                            // Each child of a matching PRODUCT names a MODULE defined elsewhere in
                            // the file. Text and comment nodes have null Attributes, and children
                            // without a name attribute are skipped as well.
                            foreach (XmlNode moduleNode in node.ChildNodes)
                            {
                                if (moduleNode.Attributes == null || moduleNode.Attributes["name"] == null)
                                {
                                    continue;
                                }
                                string name = moduleNode.Attributes["name"].Value.ToString();
                                string mLtn = "/xml/MODULE[@name='" + name + "']/LN";
                                // Every LN of the referenced module is read. A module with no LN
                                // elements leaves updatedFD, concatnodeName and fdConcatnodeName
                                // as the previous module set them.
                                XmlNodeList allLogicalNodes = XmlDOMDoc.SelectNodes(mLtn);
                                string updatedLN;
                                foreach (XmlNode llnode in allLogicalNodes)
                                {
                                    // LNs of the module named "ach_custom" are not named or
                                    // positioned, but its DA, DO, LNTYPE and MENU elements are
                                    // still gathered below.
                                    if (llnode.Attributes["name"] != null && name != "ach_custom")
                                    {
                                        // When ApplicationTypes is non-empty, an LN with an
                                        // appName is kept only if its MODULE's Location is a key
                                        // of that map and the mapped value equals the appName. LNs
                                        // without appName always pass.
                                        if (llnode.Attributes["appName"] != null && ((Dictionary<string, string>)AppLocations).Count > 0)
                                        {
                                            if (!((Dictionary<string, string>)AppLocations).ContainsKey(llnode.ParentNode.Attributes["Location"].Value) || !string.Equals(((Dictionary<string, string>)AppLocations)[llnode.ParentNode.Attributes["Location"].Value], llnode.Attributes["appName"].Value))
                                            {
                                                continue;
                                            }
                                        }
                                        string FD = string.Empty;
                                        int logicalNodeInstNo = 0;
                                        int fdInstNo = 0;
                                        string[] lnSplitter = null;
                                        string[] fdSplitter = null;
                                        int count;
                                        string _concatnodeName, _fdConcatnodeName;
                                        #region Basic Configuration class definition XML Update
                                        // Basic pass. Names are built from counts of entries
                                        // already in modulesInformation, so repeated LN names
                                        // receive increasing instance suffixes.
                                        if (!isCUTOperated) //Basic Configuration
                                        {
                                            count = 0;
                                            string mod1 = llnode.Attributes["name"].Value;
                                            _concatnodeName = string.Empty;
                                            if (llnode.Attributes["FBName"] != null)
                                            {
                                                _concatnodeName = llnode.Attributes["FBName"].Value;
                                            }
                                            // Only LNs carrying an FD are named, positioned and
                                            // mapped. Without FD the LN adds nothing here, and the
                                            // FD-guarded blocks after this one are skipped.
                                            if (llnode.Attributes["FD"] != null)
                                            {
                                                FD = llnode.Attributes["FD"].Value;

                                                // GetFbInstNo is applied to both names. The part
                                                // after the first '.' is then passed on to
                                                // GetModifiedLnName together with that number, or
                                                // the whole name when there is no dot.
                                                logicalNodeInstNo = ConPackUtilitiesRIO.GetFbInstNo(mod1);
                                                fdInstNo = ConPackUtilitiesRIO.GetFbInstNo(FD);

                                                lnSplitter = mod1.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                                                fdSplitter = FD.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                                                if (lnSplitter != null && lnSplitter.Length == 1)
                                                {
                                                    mod1 = this.GetModifiedLnName(logicalNodeInstNo, lnSplitter[0], mod1);
                                                }
                                                else if (lnSplitter != null && lnSplitter.Length > 1)
                                                {
                                                    mod1 = this.GetModifiedLnName(logicalNodeInstNo, lnSplitter[1], mod1);
                                                }
                                                if (fdSplitter != null && fdSplitter.Length > 1)
                                                {
                                                    FD = this.GetModifiedLnName(fdInstNo, fdSplitter[1], FD);
                                                }
                                                // Count is the number of existing modulesInformation
                                                // keys that contain mod1, plus one. If "LD0.PTOC1"
                                                // and "LD0.PTOC2" exist, mod1 "LD0.PTOC" gets count
                                                // 3 and becomes "LD0.PTOC3". Because Contains is a
                                                // substring test, any other key that includes mod1
                                                // is counted too. "LD0.LLN" and instance 0 keep
                                                // count 0, so "LD0.LLN" becomes "LD0.LLN0".
                                                if (!mod1.Equals("LD0.LLN") && logicalNodeInstNo != 0)
                                                {
                                                    count = modulesInformation.Count(mod => mod.Key.Contains(mod1)) + 1;
                                                }
                                                concatnodeName = mod1 + Convert.ToString(count);
                                                fdConcatnodeName = FD + Convert.ToString(count);
                                                // Remembered past this LN loop, because the last FD
                                                // name built decides which module's DA, DO, LNTYPE
                                                // and MENU entries are read.
                                                updatedFD = fdConcatnodeName;

                                                // The first occurrence of a name keeps its count. A
                                                // repeat of the same name leaves the stored value as
                                                // it is.
                                                if (!modulesInformation.ContainsKey(concatnodeName))
                                                {
                                                    modulesInformation.Add(concatnodeName, count);
                                                }
                                                // New FD names are appended at Count + 1. For a name
                                                // already present the counter is stepped back, so in
                                                // both cases positionCounter ends equal to
                                                // modulesPosInformation.Count. The existing entry
                                                // keeps whatever position it already had.
                                                positionCounter = modulesPosInformation.Count + 1;

                                                if (!modulesPosInformation.ContainsKey(fdConcatnodeName))
                                                {
                                                    modulesPosInformation.Add(fdConcatnodeName, positionCounter);
                                                }
                                                else
                                                {
                                                    positionCounter -= 1;
                                                }

                                                // Only PWRRDIR FDs with an FBName get a sim entry.
                                                // Its position is read from modulesPosInformation,
                                                // which the lines above have just filled for this
                                                // key.
                                                if (fdConcatnodeName.Contains("PWRRDIR"))
                                                {
                                                    if (!string.IsNullOrEmpty(_concatnodeName))
                                                    {
                                                        if (!simModulesInformation.ContainsKey(fdConcatnodeName))
                                                        {
                                                            simModulesInformation.Add(fdConcatnodeName, new Tuple<string, int>(string.Format("{0}{1}", _concatnodeName, ConPackUtilitiesRIO.GetFbInstNo(fdConcatnodeName)), modulesPosInformation[fdConcatnodeName]));
                                                        }
                                                    }
                                                }

                                                moduleToConsider.Add(concatnodeName);

                                                if (llnode.Attributes["AssociatedFB"] != null)
                                                {
                                                    if (llnode.Attributes["AssociatedFB"].Value != null)
                                                    {
                                                        // Keeps the AssociatedFB text before the first '.'
                                                        // and appends '.' with the instance number
                                                        // GetFbInstNo returns for the LN name. If that
                                                        // number is 3, an AssociatedFB of "HWB.1" yields
                                                        // "HWB.3", which is added to the result and mapped
                                                        // to this LN's FD name.
                                                        _fdConcatnodeName = llnode.Attributes["AssociatedFB"].Value.ToString().Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries)[0];


                                                        string fcna = _fdConcatnodeName;
                                                        string fcn = ".";
                                                        int hcn = ConPackUtilitiesRIO.GetFbInstNo(concatnodeName);
                                                        updatedLN = fcna + fcn + hcn.ToString();

                                                        moduleToConsider.Add(updatedLN);

                                                        // A later LN with the same associated name replaces
                                                        // the earlier FD value, so the last LN processed
                                                        // wins.
                                                        if (!hwAssociatedFBBlockNameCollection.ContainsKey(updatedLN))
                                                        {
                                                            hwAssociatedFBBlockNameCollection.Add(updatedLN, fdConcatnodeName);
                                                        }
                                                        else
                                                        {
                                                            hwAssociatedFBBlockNameCollection[updatedLN] = fdConcatnodeName;
                                                        }
                                                    }
                                                    
                                                }

                                                if (llnode.Attributes["GooseName"] != null)
                                                {
                                                    if (llnode.Attributes["GooseName"].Value != null)
                                                    {
                                                        string gooseName = llnode.Attributes["GooseName"].Value;

                                                        if (llnode.Attributes["MaxInst"] != null)
                                                        {
                                                            if (llnode.Attributes["MaxInst"].Value != null)
                                                            {
                                                                // MaxInst goes through int.Parse, so a non-numeric
                                                                // value throws out of this method. The names
                                                                // returned are appended to gooseBlocks, which
                                                                // GetAvailableGooseBlocks also receives so it can
                                                                // see the names already taken.
                                                                List<string> availGooseBlocks = ConPackUtilitiesRIO.GetAvailableGooseBlocks(gooseBlocks, gooseName, int.Parse(llnode.Attributes["MaxInst"].Value));
                                                                if (availGooseBlocks.Count > 0)
                                                                {
                                                                    gooseBlocks.AddRange(availGooseBlocks);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // The first FD seen for a name is kept. Both this
                                            // block and the next rely on concatnodeName and
                                            // fdConcatnodeName set above in the same FD branch.
                                            if (llnode.Attributes["FD"] != null && !l_ln_fd_mapping.ContainsKey(concatnodeName))
                                            {
                                                l_ln_fd_mapping.Add(concatnodeName, fdConcatnodeName);
                                            }
                                            if (llnode.Attributes["FD"] != null)
                                            {
                                                if (!l_mandatoryFDs.Contains(fdConcatnodeName))
                                                {
                                                    l_mandatoryFDs.Add(fdConcatnodeName);
                                                }
                                            }

                                        }
                                        #endregion
                                        #region CUT class definition XML update
                                        else //CUT Configuration
                                        {
                                            // CUT pass. Names are rebuilt into
                                            // modulesTempInformation and cutLnFDMapping. Positions
                                            // and stored maps are then adjusted where the rebuilt
                                            // names differ from what was stored.
                                            int tempCount = 0;
                                            int actualCountValue = 0;
                                            string mod1 = llnode.Attributes["name"].Value;
                                            string actModName = string.Empty;

                                            concatnodeName = llnode.Attributes["name"].Value;
                                            logicalNodeInstNo = ConPackUtilitiesRIO.GetFbInstNo(concatnodeName);
                                            lnSplitter = concatnodeName.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                                            if (lnSplitter != null && lnSplitter.Length > 1)
                                            {
                                                mod1 = this.GetModifiedLnName(logicalNodeInstNo, lnSplitter[1], mod1);
                                            }

                                            // Read without a null check, so in the CUT pass every
                                            // LN that reaches this point must carry an FD
                                            // attribute.
                                            FD = llnode.Attributes["FD"].Value;
                                            fdInstNo = ConPackUtilitiesRIO.GetFbInstNo(FD);
                                            fdSplitter = FD.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                                            if (fdSplitter != null && fdSplitter.Length > 1)
                                            {
                                                FD = this.GetModifiedLnName(fdInstNo, fdSplitter[1], FD);
                                            }
                                            if (lnSplitter != null && lnSplitter.Length > 1)
                                            {
                                                // GetModifiedLnName is applied to concatnodeName
                                                // with the same arguments as to mod1 above. The
                                                // first condition below then overwrites it on most
                                                // paths.
                                                concatnodeName = this.GetModifiedLnName(logicalNodeInstNo, lnSplitter[1], concatnodeName);
                                            }
                                            string _simmodName = string.Empty;
                                            if (llnode.Attributes["FBName"] != null)
                                            {
                                                _simmodName = llnode.Attributes["FBName"].Value;
                                            }

                                            #region Table-1 - first condition
                                            // The first condition is tested on the raw name
                                            // attribute. "LD0.LLN" and instance 0 skip all count
                                            // logic and get "0" appended.
                                            if (!llnode.Attributes["name"].Value.ToString().Equals("LD0.LLN") && logicalNodeInstNo != 0)
                                            {
                                                // After ICM, and while no module has been flagged as
                                                // removed, the count stored in modulesInformation is
                                                // reused, so a rebuilt LN keeps the suffix it had
                                                // before.
                                                if (isICMPerformed.Equals("true") && !isModuleRemoved)
                                                {
                                                    // FirstOrDefault on an empty match yields a default
                                                    // KeyValuePair whose Value is 0, which sends an LN
                                                    // with no stored entry to a fresh count from the
                                                    // temporary map.
                                                    tempCount = modulesInformation.Where(x => x.Key.Contains(mod1)).FirstOrDefault().Value;
                                                    if (tempCount == 0)
                                                    {
                                                        tempCount = modulesTempInformation.Count(mod => mod.Key.Contains(mod1)) + 1;
                                                    }
                                                    concatnodeName = mod1 + Convert.ToString(tempCount);
                                                    if (modulesTempInformation.ContainsKey(mod1 + Convert.ToString(tempCount)))
                                                    {
                                                        // GetNextAvailableLN returns "name,count" as one
                                                        // string. It is split on the comma to take the free
                                                        // name and its count.
                                                        string concatResult = GetNextAvailableLN(tempCount, concatnodeName, modulesTempInformation);
                                                        concatnodeName = concatResult.Split(',')[0];
                                                        tempCount = int.Parse(concatResult.Split(',')[1]);
                                                    }
                                                }
                                                else if (string.Equals(llnode.Attributes["name"].Value, llnode.Attributes["FD"].Value))
                                                {
                                                    // When the LN name equals its FD, the count is one
                                                    // more than the number of temporary keys containing
                                                    // mod1, just as the basic pass counts against
                                                    // modulesInformation.
                                                    tempCount = modulesTempInformation.Count(mod => mod.Key.Contains(mod1)) + 1;
                                                    concatnodeName = mod1 + Convert.ToString(tempCount);
                                                }
                                                else
                                                {
                                                    // Any other LN keeps its attribute name unchanged,
                                                    // and its count is the instance number read from
                                                    // that name.
                                                    concatnodeName = llnode.Attributes["name"].Value;
                                                    tempCount = ConPackUtilitiesRIO.GetFbInstNo(concatnodeName);
                                                }
                                            }
                                            else
                                            {
                                                concatnodeName += Convert.ToString(tempCount);
                                            }

                                            #endregion

                                            // Saves the count before any collision handling. The
                                            // instance-difference branch below overwrites it
                                            // again.
                                            actualCountValue = tempCount;
                                            modifyLN = concatnodeName;
                                            // A name already in the temporary map is moved to the
                                            // next free name, so each temporary key is unique.
                                            if (!modulesTempInformation.ContainsKey(concatnodeName))
                                            {
                                                modulesTempInformation.Add(concatnodeName, tempCount);
                                            }
                                            else
                                            {
                                                string concatResult = GetNextAvailableLN(tempCount, concatnodeName, modulesTempInformation);
                                                concatnodeName = concatResult.Split(',')[0];
                                                tempCount = int.Parse(concatResult.Split(',')[1]);
                                                modulesTempInformation.Add(concatnodeName, tempCount);
                                            }

                                            if (llnode.Attributes["FD"] != null)
                                            {
                                                // Uses the final count, so the FD name carries the
                                                // same suffix as its LN. For example, FD "LD0.PTOC"
                                                // with count 2 becomes "LD0.PTOC2".
                                                fdConcatnodeName = FD + Convert.ToString(tempCount);
                                            }

                                            // Boolean.Parse accepts "true" or "false" in any
                                            // letter case and throws on any other text.
                                            if (llnode.Attributes["IsHardwareBlock"] != null && Boolean.Parse(llnode.Attributes["IsHardwareBlock"].Value))
                                            {
                                                cutHardwareBlocksList.Add(fdConcatnodeName);
                                            }

                                            updatedFD = fdConcatnodeName;
                                            if (!cutLnFDMapping.ContainsKey(concatnodeName))
                                            {
                                                cutLnFDMapping.Add(concatnodeName, updatedFD);
                                            }


                                            // Positions are adjusted only for LNs whose rebuilt
                                            // name equals the FD name. The counter rises by one
                                            // for each such LN, in document order.
                                            if (string.Equals(concatnodeName, fdConcatnodeName))
                                            {
                                                int actModPosition = 0;
                                                actModPosition = positionCounter;
                                                positionCounter = actModPosition + 1;

                                                if (modulesPosInformation.ContainsKey(fdConcatnodeName))
                                                {
                                                    // The FD is already positioned but at a different
                                                    // slot. The entry currently holding this slot
                                                    // decides between a swap and a rename.
                                                    if (modulesPosInformation[fdConcatnodeName] != positionCounter)
                                                    {
                                                        actModName = modulesPosInformation.FirstOrDefault(x => x.Value.Equals(positionCounter)).Key;
                                                        
                                                        if (actModName != null)
                                                        {
                                                            // The last N characters of both names are dropped,
                                                            // where N is the number of digits in
                                                            // positionCounter. With positionCounter 3,
                                                            // "LD0.XYZ1" becomes "LD0.XYZ" and "LD0.ABC2"
                                                            // becomes "LD0.ABC". Different stems, or a sim entry
                                                            // whose text without trailing digits equals this
                                                            // FBName, lead to a swap.
                                                            if (!actModName.Substring(0, (actModName.Length - Convert.ToString(positionCounter).Length))
                                                                    .Equals(fdConcatnodeName.Substring(0, (fdConcatnodeName.Length - Convert.ToString(positionCounter).Length)))
                                                                   || (simModulesInformation.ContainsKey(fdConcatnodeName) &&
                                                                        new string((simModulesInformation[fdConcatnodeName].Item1).Reverse().SkipWhile(c => Char.IsDigit(c)).Reverse().ToArray()) == _simmodName)) //FD difference
                                                            {
                                                                // Swap: the occupant leaves its slot and its sim
                                                                // entry is dropped, the FD moves to positionCounter,
                                                                // and the occupant is re-added at the FD's former
                                                                // position.
                                                                modulesPosInformation.Remove(actModName);
                                                                simModulesInformation.Remove(actModName);
                                                                int actualValue = modulesPosInformation[fdConcatnodeName];
                                                                modulesPosInformation[fdConcatnodeName] = positionCounter;
                                                                modulesPosInformation.Add(actModName, actualValue);
                                                            }
                                                            else //inst difference
                                                            {
                                                                // Same stem at this slot, so only the instance
                                                                // number differs. The LN is renamed by
                                                                // GetModifiedLnName from both instance numbers, and
                                                                // its temporary mapping is moved to the new name.
                                                                int temp = ConPackUtilitiesRIO.GetFbInstNo(actModName);
                                                                actualCountValue = ConPackUtilitiesRIO.GetFbInstNo(concatnodeName);
                                                                string tempLogicalNode = this.GetModifiedLnName(actualCountValue, temp, concatnodeName, concatnodeName.Split('.')[1]);
                                                                cutLnFDMapping.Remove(concatnodeName);

                                                                string keyFDLogicalNode = string.Empty;
                                                                // Only FBName values starting with "SIM4F" map the
                                                                // renamed LN to itself when no earlier FD is known.
                                                                // Otherwise the fallback FD value is the empty
                                                                // string.
                                                                if(!string.IsNullOrEmpty(_simmodName) && _simmodName.StartsWith("SIM4F"))
                                                                    keyFDLogicalNode = tempLogicalNode;
                                                                //RTOS-4634
                                                                if (!cutLnFDMapping.ContainsKey(tempLogicalNode))
                                                                {
                                                                    // An FD stored from an earlier call takes
                                                                    // precedence. Without one, the fallback value is
                                                                    // used and the hardware-block list swaps the old
                                                                    // name for the new one.
                                                                    if (lnFDMapping.ContainsKey(tempLogicalNode))
                                                                        cutLnFDMapping.Add(tempLogicalNode, lnFDMapping[tempLogicalNode]);
                                                                    else
                                                                    {
                                                                        cutLnFDMapping.Add(tempLogicalNode, keyFDLogicalNode);
                                                                        cutHardwareBlocksList.Remove(concatnodeName);
                                                                        cutHardwareBlocksList.Add(tempLogicalNode);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (lnFDMapping.ContainsKey(tempLogicalNode))
                                                                        cutLnFDMapping[tempLogicalNode] = lnFDMapping[tempLogicalNode];
                                                                    else
                                                                        cutLnFDMapping[tempLogicalNode] = keyFDLogicalNode;
                                                                }

                                                                // The temporary entry is also moved to the new name.
                                                                // Its count comes from modulesInformation and is 0
                                                                // when that map has no such key.
                                                                modulesTempInformation.Remove(concatnodeName);
                                                                if (!modulesTempInformation.ContainsKey(tempLogicalNode))
                                                                {
                                                                    modulesTempInformation.Add(tempLogicalNode, modulesInformation.FirstOrDefault(x => x.Key.Equals(tempLogicalNode)).Value);
                                                                }
                                                                else//RTOS-8590: refresh occurrence count
                                                                {
                                                                    modulesTempInformation[tempLogicalNode] = modulesInformation.FirstOrDefault(x => x.Key.Equals(tempLogicalNode)).Value;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // The FD has no position yet, so the entry at
                                                    // positionCounter decides whether the FD takes the
                                                    // slot.
                                                    actModName = modulesPosInformation.FirstOrDefault(x => x.Value.Equals(positionCounter)).Key;
                                                    if (actModName != null)
                                                    {
                                                        // IsModuleModifiedInPosition decides whether the
                                                        // occupant is replaced. In that case the occupant's
                                                        // position and sim entries are dropped and the FD
                                                        // takes the slot.
                                                        if (IsModuleModifiedInPosition(actModName, positionCounter, concatnodeName)) // if both the module number and function instance is different.
                                                        {
                                                            if (modulesPosInformation.ContainsKey(actModName))
                                                            {
                                                                modulesPosInformation.Remove(actModName);
                                                                simModulesInformation.Remove(actModName);
                                                                modulesPosInformation.Add(fdConcatnodeName, positionCounter);
                                                            }
                                                        }
                                                        else if ((bool)isSecondPSMAdded)           //Added for UL267117.
                                                        {
                                                            if (modulesPosInformation.ContainsKey(actModName))
                                                            {
                                                                modulesPosInformation.Remove(actModName);
                                                                simModulesInformation.Remove(actModName);
                                                                modulesPosInformation.Add(fdConcatnodeName, positionCounter);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Otherwise the occupant keeps its slot, and the
                                                            // temporary entries return to the occupant's name.
                                                            // lnFDMapping is indexed directly, so it must
                                                            // already hold the occupant's name or a
                                                            // KeyNotFoundException is thrown.
                                                            cutLnFDMapping.Remove(concatnodeName);
                                                            cutLnFDMapping.Add(actModName, lnFDMapping[actModName]);
                                                            modulesTempInformation.Remove(concatnodeName);
                                                            modulesTempInformation.Add(actModName, modulesInformation.FirstOrDefault(x => x.Key.Equals(actModName)).Value);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // No entry holds this slot, so the FD is appended
                                                        // after the last entry and the counter jumps to that
                                                        // position.
                                                        positionCounter = modulesPosInformation.Count + 1;
                                                        modulesPosInformation.Add(fdConcatnodeName, positionCounter);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // The LN name differs from its FD. When the FD name
                                                // is not itself a temporary key, the LN gets the
                                                // next free name, and its FD text is rebuilt with
                                                // GetModifiedLnName and the new count.
                                                if (!modulesTempInformation.ContainsKey(fdConcatnodeName))
                                                {
                                                    modulesTempInformation.Remove(concatnodeName);
                                                    cutLnFDMapping.Remove(concatnodeName);
                                                    string concatResult = GetNextAvailableLN(tempCount, concatnodeName, modulesTempInformation);
                                                    concatnodeName = concatResult.Split(',')[0];
                                                    tempCount = int.Parse(concatResult.Split(',')[1]);
                                                    modulesTempInformation.Add(concatnodeName, tempCount);
                                                    updatedFD = fdConcatnodeName;
                                                    fdInstNo = ConPackUtilitiesRIO.GetFbInstNo(updatedFD);
                                                    fdSplitter = updatedFD.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                                                    if (fdSplitter != null && fdSplitter.Length > 1)
                                                    {
                                                        updatedFD = this.GetModifiedLnName(fdInstNo, fdSplitter[1], updatedFD);
                                                        updatedFD += Convert.ToString(tempCount);
                                                    }
                                                    cutLnFDMapping.Add(concatnodeName, updatedFD);
                                                }
                                            }
                                            // Reads the key Last() returns from cutLnFDMapping.
                                            // For PWRRDIR names that key must already have an
                                            // entry in modulesPosInformation, because the tuple
                                            // below indexes that map directly.
                                            string ModInst = cutLnFDMapping.Last().Key;
                                            if (ModInst.Contains("PWRRDIR") && !string.IsNullOrEmpty(_simmodName))
                                            {
                                                if (!simModulesInformation.ContainsKey(ModInst))
                                                {
                                                    simModulesInformation.Add(ModInst, new Tuple<string, int>(string.Format("{0}{1}", _simmodName, ConPackUtilitiesRIO.GetFbInstNo(ModInst)), modulesPosInformation[ModInst]));

                                                }
                                                else
                                                {
                                                    // An existing sim entry is replaced, so Item1 and
                                                    // the position always reflect the latest FBName and
                                                    // slot for this key.
                                                    simModulesInformation[ModInst] = new Tuple<string, int>(string.Format("{0}{1}", _simmodName, ConPackUtilitiesRIO.GetFbInstNo(ModInst)), modulesPosInformation[ModInst]);
                                                }
                                            }

                                            if (llnode.Attributes["AssociatedFB"] != null)
                                            {
                                                if (llnode.Attributes["AssociatedFB"].Value != null)
                                                {
                                                    _concatnodeName = llnode.Attributes["AssociatedFB"].Value.ToString().Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries)[0];

                                                    string fcna = _concatnodeName;
                                                    string fcn = ".";
                                                    // In the CUT pass the instance number comes from the
                                                    // FD name rather than the LN name, since the FD name
                                                    // carries the final count.
                                                    int hcn = ConPackUtilitiesRIO.GetFbInstNo(fdConcatnodeName);
                                                    _fdConcatnodeName = fcna + fcn + hcn.ToString();
                                                    
                                                    // If another associated name already points to this
                                                    // FD, every earlier LN mapped to the same FD is
                                                    // dropped from the local lnFDMapping. The offline
                                                    // Table-1 comparison then no longer sees those
                                                    // pairings.
                                                    if (hwAssociatedFBBlockNameCollection.ContainsValue(fdConcatnodeName))
                                                    {
                                                        List<string> tempList = lnFDMapping.Where(extraLn => extraLn.Value.Equals(fdConcatnodeName)).Select(extraLn => extraLn.Key).ToList();
                                                        foreach (string key in tempList)
                                                        {
                                                            lnFDMapping.Remove(key);
                                                        }

                                                    }
                                                    if (!hwAssociatedFBBlockNameCollection.ContainsKey(_fdConcatnodeName))
                                                    {
                                                        hwAssociatedFBBlockNameCollection.Add(_fdConcatnodeName, fdConcatnodeName);
                                                    }
                                                    else
                                                    {
                                                        hwAssociatedFBBlockNameCollection[_fdConcatnodeName] = fdConcatnodeName;
                                                    }
                                                }
                                            }

                                            if (llnode.Attributes["GooseName"] != null)
                                            {
                                                if (llnode.Attributes["GooseName"].Value != null)
                                                {
                                                    string gooseName = llnode.Attributes["GooseName"].Value;

                                                    if (llnode.Attributes["MaxInst"] != null)
                                                    {
                                                        if (llnode.Attributes["MaxInst"].Value != null)
                                                        {
                                                            //RTOS-9576
                                                            List<string> availGooseBlocks = ConPackUtilitiesRIO.GetAvailableGooseBlocks(gooseBlocks, gooseName, int.Parse(llnode.Attributes["MaxInst"].Value));
                                                            if (availGooseBlocks.Count > 0)
                                                            {
                                                                gooseBlocks.AddRange(availGooseBlocks);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    #endregion
                                }

                                string availableModule = string.Empty;
                                // The module's own name is used when no FD has been built yet,
                                // when the module is "NotConfigured", or when the last FD is
                                // "LD0.LLN0". Otherwise the module that defines an LN with that FD
                                // is used.
                                if (string.IsNullOrEmpty(updatedFD) || name.Equals("NotConfigured"))
                                {
                                    availableModule = name;
                                }
                                else
                                {
                                    if (updatedFD.Equals("LD0.LLN0"))
                                    {
                                        availableModule = name;
                                    }
                                    else
                                    {
                                        if (!updatedFD.Contains("LD0.PWRRDIR"))
                                        {
                                            // Takes the parent of the node GetXPathNode returns
                                            // for the first LN carrying this FD, so DA, DO and
                                            // LNTYPE data come from the module that defines that
                                            // FD.
                                            availableModule = XMLHandler.GetXPathNode(XmlDOMDoc, "/xml/MODULE/LN[@FD='" + updatedFD + "']").ParentNode.Attributes["name"].Value;
                                        }
                                        else
                                        {
                                            XmlNodeList allLn = XMLHandler.GetXPathNodes(XmlDOMDoc, "/xml/MODULE/LN[@FD='" + updatedFD + "']");
                                            foreach (XmlNode lnnode in allLn)
                                            {
                                                // Several modules can define the same PWRRDIR FD.
                                                // The first whose name starts with this module's
                                                // name minus its last character is chosen, so
                                                // "MODX2" matches "MODX1". With no match
                                                // availableModule stays empty, and the queries below
                                                // find nothing.
                                                if (lnnode.ParentNode.Attributes["name"].Value.StartsWith(name.Substring(0, name.Length - 1)))
                                                {
                                                    availableModule = lnnode.ParentNode.Attributes["name"].Value;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }

                                establishedModules.Add(availableModule);
                                mLtn = "/xml/MODULE[@name='" + availableModule + "']/DA";
                                allLogicalNodes = XmlDOMDoc.SelectNodes(mLtn);
                                moduleFWRevision = string.Empty;
                                #region Add DAs to LNeq element
                                // DA elements carrying disableAllParams go to lDaRegexList and all
                                // others go to l_da. In both cases an element with FWRevision is
                                // kept online only when it equals the revision GetModuleFWRevision
                                // reports for the order code at slot positionCounter - 1.
                                foreach (XmlNode da in allLogicalNodes)
                                {
                                    Dictionary<string, string> temp = new Dictionary<string, string>();
                                    if (da.Attributes["disableAllParams"] != null)
                                    {
                                        if (da.Attributes["FWRevision"] != null)
                                        {
                                            if ((bool)isOnlineModeSel)
                                            {
                                                if (((Dictionary<int, string>)modulesOrderCodes).Count > 0)
                                                {
                                                    if (((Dictionary<int, string>)modulesOrderCodes).ContainsKey(positionCounter - 1))
                                                    {
                                                        if (connPackUtil.GetModuleFWRevision(((Dictionary<int, string>)modulesOrderCodes)[positionCounter - 1], out moduleFWRevision))
                                                        {
                                                            if (string.Equals(Convert.ToString(da.Attributes["FWRevision"].Value), moduleFWRevision))
                                                            {
                                                                foreach (XmlAttribute attribute in da.Attributes)
                                                                {
                                                                    temp.Add(attribute.Name, attribute.Value.ToString());
                                                                }
                                                                lDaRegexList.Add(temp);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Offline, the slot records the module's
                                                // offlineFWRevision when it is non-empty, else the
                                                // element's own FWRevision. The first element to
                                                // reach a slot wins, and since DA elements are read
                                                // before DO and LNTYPE elements, a DA's value takes
                                                // precedence.
                                                if (da.ParentNode != null && da.ParentNode.Attributes != null && da.ParentNode.Attributes["offlineFWRevision"] != null && !string.IsNullOrEmpty(da.ParentNode.Attributes["offlineFWRevision"].Value))
                                                {
                                                    if (!hw.ContainsKey(positionCounter - 1))
                                                    {
                                                        hw.Add(positionCounter - 1, da.ParentNode.Attributes["offlineFWRevision"].Value);
                                                    }
                                                }
                                                else
                                                {
                                                    if (!hw.ContainsKey(positionCounter - 1))
                                                    {
                                                        hw.Add(positionCounter - 1, da.Attributes["FWRevision"].Value);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Elements without FWRevision are always kept. Each
                                            // attribute becomes one dictionary entry, and XML
                                            // allows no duplicate attribute names on an element.
                                            foreach (XmlAttribute attribute in da.Attributes)
                                            {
                                                temp.Add(attribute.Name, attribute.Value.ToString());
                                            }
                                            lDaRegexList.Add(temp);
                                        }
                                    }
                                    else
                                    {
                                        if (da.Attributes["FWRevision"] != null)
                                        {
                                            if ((bool)isOnlineModeSel)
                                            {
                                                if (((Dictionary<int, string>)modulesOrderCodes).Count > 0)
                                                {
                                                    if (((Dictionary<int, string>)modulesOrderCodes).ContainsKey(positionCounter - 1))
                                                    {
                                                        if (connPackUtil.GetModuleFWRevision(((Dictionary<int, string>)modulesOrderCodes)[positionCounter - 1], out moduleFWRevision))
                                                        {
                                                            if (string.Equals(Convert.ToString(da.Attributes["FWRevision"].Value), moduleFWRevision))
                                                            {
                                                                if (da.Attributes["appName"] != null && AppLocations != null && ((Dictionary<string, string>)AppLocations).Count > 0)
                                                                {
                                                                    // The Location comes from the module named in the
                                                                    // PRODUCT, found through its first DA, rather than
                                                                    // from availableModule. The DA is skipped unless
                                                                    // ApplicationTypes maps that Location to the DA's
                                                                    // appName.
                                                                    string location = XmlDOMDoc.SelectSingleNode("/xml/MODULE[@name='" + name + "']/DA").ParentNode.Attributes["Location"].Value;
                                                                    if (!((Dictionary<string, string>)AppLocations).ContainsKey(location) || !string.Equals(((Dictionary<string, string>)AppLocations)[location], da.Attributes["appName"].Value))
                                                                    {
                                                                        continue;
                                                                    }
                                                                }
                                                                foreach (XmlAttribute attribute in da.Attributes)
                                                                {
                                                                    temp.Add(attribute.Name, attribute.Value.ToString());
                                                                }
                                                                l_da.Add(temp);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (da.ParentNode != null && da.ParentNode.Attributes != null && da.ParentNode.Attributes["offlineFWRevision"] != null && !string.IsNullOrEmpty(da.ParentNode.Attributes["offlineFWRevision"].Value))
                                                {
                                                    if (!hw.ContainsKey(positionCounter - 1))
                                                    {
                                                        hw.Add(positionCounter - 1, da.ParentNode.Attributes["offlineFWRevision"].Value);
                                                    }
                                                }
                                                else
                                                {
                                                    if (!hw.ContainsKey(positionCounter - 1))
                                                    {
                                                        hw.Add(positionCounter - 1, da.Attributes["FWRevision"].Value);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            foreach (XmlAttribute attribute in da.Attributes)
                                            {
                                                temp.Add(attribute.Name, attribute.Value.ToString());
                                            }
                                            l_da.Add(temp);
                                        }
                                    }
                                }
                                #endregion //Added DAs to LNeq element
                                mLtn = "/xml/MODULE[@name='" + availableModule + "']/DO";
                                allLogicalNodes = XmlDOMDoc.SelectNodes(mLtn);
                                moduleFWRevision = string.Empty;
                                #region Add DOs to LNeq element
                                // DO elements follow the same revision rules as DA, with no
                                // disableAllParams or appName checks.
                                foreach (XmlNode dO in allLogicalNodes)
                                {
                                    Dictionary<string, string> temp = new Dictionary<string, string>();
                                    if (dO.Attributes["FWRevision"] != null)
                                    {
                                        if ((bool)isOnlineModeSel)
                                        {
                                            if (((Dictionary<int, string>)modulesOrderCodes).Count > 0)
                                            {
                                                if (((Dictionary<int, string>)modulesOrderCodes).ContainsKey(positionCounter - 1))
                                                {
                                                    if (connPackUtil.GetModuleFWRevision(((Dictionary<int, string>)modulesOrderCodes)[positionCounter - 1], out moduleFWRevision))
                                                    {
                                                        if (string.Equals(Convert.ToString(dO.Attributes["FWRevision"].Value), moduleFWRevision))
                                                        {
                                                            foreach (XmlAttribute attribute in dO.Attributes)
                                                            {
                                                                temp.Add(attribute.Name, attribute.Value.ToString());
                                                            }
                                                            l_do.Add(temp);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (dO.ParentNode != null && dO.ParentNode.Attributes != null && dO.ParentNode.Attributes["offlineFWRevision"] != null && !string.IsNullOrEmpty(dO.ParentNode.Attributes["offlineFWRevision"].Value))
                                            {
                                                if (!hw.ContainsKey(positionCounter - 1))
                                                {
                                                    hw.Add(positionCounter - 1, dO.ParentNode.Attributes["offlineFWRevision"].Value);
                                                }
                                            }
                                            else
                                            {
                                                if (!hw.ContainsKey(positionCounter - 1))
                                                {
                                                    hw.Add(positionCounter - 1, dO.Attributes["FWRevision"].Value);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        foreach (XmlAttribute attribute in dO.Attributes)
                                        {
                                            temp.Add(attribute.Name, attribute.Value.ToString());
                                        }
                                        l_do.Add(temp);
                                    }
                                }
                                #endregion //Added DO to LNeq element
                                mLtn = "/xml/MODULE[@name='" + availableModule + "']/LNTYPE";
                                allLogicalNodes = XmlDOMDoc.SelectNodes(mLtn);
                                moduleFWRevision = string.Empty;
                                #region Add LNTypes to LNeq element
                                // LNTYPE elements follow the same revision rules, and their
                                // attribute maps go to l_lnType.
                                foreach (XmlNode lNType in allLogicalNodes)
                                {
                                    Dictionary<string, string> temp = new Dictionary<string, string>();
                                    if (lNType.Attributes["FWRevision"] != null)
                                    {
                                        if ((bool)isOnlineModeSel)
                                        {
                                            if (((Dictionary<int, string>)modulesOrderCodes).Count > 0)
                                            {
                                                if (((Dictionary<int, string>)modulesOrderCodes).ContainsKey(positionCounter - 1))
                                                {
                                                    if (connPackUtil.GetModuleFWRevision(((Dictionary<int, string>)modulesOrderCodes)[positionCounter - 1], out moduleFWRevision))
                                                    {
                                                        if (string.Equals(Convert.ToString(lNType.Attributes["FWRevision"].Value), moduleFWRevision))
                                                        {
                                                            foreach (XmlAttribute attribute in lNType.Attributes)
                                                            {
                                                                temp.Add(attribute.Name, attribute.Value.ToString());
                                                            }
                                                            l_lnType.Add(temp);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (lNType.ParentNode != null && lNType.ParentNode.Attributes != null && lNType.ParentNode.Attributes["offlineFWRevision"] != null && !string.IsNullOrEmpty(lNType.ParentNode.Attributes["offlineFWRevision"].Value))
                                            {
                                                if (!hw.ContainsKey(positionCounter - 1))
                                                {
                                                    hw.Add(positionCounter - 1, lNType.ParentNode.Attributes["offlineFWRevision"].Value);
                                                }
                                            }
                                            else
                                            {
                                                if (!hw.ContainsKey(positionCounter - 1))
                                                {
                                                    hw.Add(positionCounter - 1, lNType.Attributes["FWRevision"].Value);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        foreach (XmlAttribute attribute in lNType.Attributes)
                                        {
                                            temp.Add(attribute.Name, attribute.Value.ToString());
                                        }
                                        l_lnType.Add(temp);
                                    }
                                }
                                #endregion //Added LNTypes to LNeq element
                                mLtn = "/xml/MODULE[@name='" + availableModule + "']/MENU";
                                allLogicalNodes = XmlDOMDoc.SelectNodes(mLtn);
                                moduleFWRevision = string.Empty;
                                #region Add MENU to LNeq element
                                foreach (XmlNode menu in allLogicalNodes)
                                {
                                    Dictionary<string, string> temp = new Dictionary<string, string>();
                                    // MENU elements with FWRevision are never returned, in either
                                    // mode. Only menus without that attribute reach l_menu.
                                    if (menu.Attributes["FWRevision"] == null)
                                    {
                                        foreach (XmlAttribute attribute in menu.Attributes)
                                        {
                                            temp.Add(attribute.Name, attribute.Value.ToString());
                                        }
                                        l_menu.Add(temp);
                                    }
                                }
                                #endregion //Added MENU to LNeq element
                            }
                        }
                    }
                }
                // The offline revisions are stored only when at least one slot was recorded, so an
                // earlier modulesOrderCodesOffline value stays in place otherwise.
                if (!(bool)isOnlineModeSel && hw != null && hw.Count > 0)
                {
                    DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions
                        .PCMNavigatorStructureObjectExtensions.SetPropertyValue(nso, "modulesOrderCodesOffline", typeof(Dictionary<int, string>), hw);
                }
                // Any exception in the Table-1 checks, including char.Parse or dictionary lookups,
                // is logged and ends that step. Removals already added to the list are still
                // applied below.
                try
                {
                    #region Table-1
                    // Online, every LN of each positioned module whose FWRevision is newer than
                    // the module's reported revision is marked for removal.
                    if ((bool)isOnlineModeSel)
                    {
                        foreach (KeyValuePair<string, int> pair in modulesPosInformation)
                        {
                            int position;
                            XmlNode lnNode = null;
                            string xpath = "/xml/MODULE/LN[@name='" + pair.Key + "']";
                            if (!pair.Key.Contains("PWRRDIR"))  //For normal FB's
                            {
                                lnNode = XmlDOMDoc.SelectSingleNode(xpath);
                            }
                            else  //for PWR RDIR module
                            {
                                XmlNodeList lnNodes = XmlDOMDoc.SelectNodes(xpath);

                                // Several LN elements can share a PWRRDIR name. The one whose
                                // FBName appears in the sim entry's Item1 is used. A position key
                                // without a sim entry throws and ends the checks through the
                                // catch.
                                foreach (XmlNode ln in lnNodes)
                                {
                                    if (simModulesInformation[pair.Key].Item1.Contains(ln.Attributes["FBName"].Value))
                                    {
                                        lnNode = ln;
                                        break;
                                    }
                                }
                            }

                            if (!(lnNode != null && lnNode.ParentNode != null) || lnNode.ParentNode.Attributes["name"] == null)
                            {
                                continue;
                            }
                            string module = lnNode.ParentNode.Attributes["name"].Value;
                            xpath = "/xml/MODULE[@name='" + module + "']/LN";
                            XmlNodeList lns = XmlDOMDoc.SelectNodes(xpath);
                            // Converts the one-based stored position into the zero-based key used
                            // in the order-code map.
                            position = pair.Value - 1;

                            // Filters are applied lazily per element, so moduleFWRevision is set
                            // by GetModuleFWRevision just before the comparison for the same LN.
                            // Both revisions must be single characters for char.Parse: a module at
                            // 'A' and an LN requiring 'C' compare as less, so that LN is removed.
                            foreach (XmlNode ln in lns.Cast<XmlNode>().Where(xnm => xnm.Attributes != null && xnm.Attributes["FWRevision"] != null && !string.IsNullOrEmpty(xnm.Attributes["FWRevision"].Value)).Where(xnm => (bool)isOnlineModeSel).Where(xnm => modulesOrderCodes != null && ((Dictionary<int, string>)modulesOrderCodes).Count > 0).Where(xnm => ((Dictionary<int, string>)modulesOrderCodes).ContainsKey(position)).Where(xnm => connPackUtil.GetModuleFWRevision(((Dictionary<int, string>)modulesOrderCodes)[position], out moduleFWRevision)).Where(xnm => xnm.Attributes != null && char.Parse(moduleFWRevision).CompareTo(char.Parse(xnm.Attributes["FWRevision"].Value)) < 0).Where(xnm => !string.IsNullOrEmpty(xnm.Attributes["name"].Value) && !lnRemoveListBasedOnRev.Contains(xnm.Attributes["name"].Value)))
                            {
                                // When both LNs carry an appName, an LN whose appName differs from
                                // the one found for this position is not removed.
                                if (ln.Attributes["appName"] != null && lnNode.Attributes["appName"] != null && AppLocations != null && ((Dictionary<string, string>)AppLocations).Count > 0)
                                {
                                    if (!lnNode.Attributes["appName"].Value.Equals(ln.Attributes["appName"].Value))
                                    {
                                        continue;
                                    }
                                }
                                lnRemoveListBasedOnRev.Add(ln.Attributes["name"].Value);
                            }
                        }
                    }
                    else
                    {
                        if ((lnFDMapping != null && lnFDMapping.Count > 0) && isCUTOperated)
                        {
                            // The set difference compares whole key/value pairs. With a stored
                            // mapping {"LD0.X1": "FD1"} and a rebuilt one {"LD0.X2": "FD1"}, the
                            // pair for "LD0.X2" is extra. Its FD already belongs to another name,
                            // so "LD0.X2" is marked for removal.
                            List<KeyValuePair<string, string>> extraLnInCUT = cutLnFDMapping.Except(lnFDMapping).ToList();
                            foreach (string keyToRemove in extraLnInCUT.Where(extraLn => lnFDMapping.ContainsValue(extraLn.Value)).Select(extraLn => extraLn.Key).Where(keyToRemove => cutLnFDMapping.ContainsKey(keyToRemove)))
                            {
                                lnRemoveListBasedOnRev.Add(keyToRemove);
                                //RTOS-4634
                                if (simModulesInformation.ContainsKey(keyToRemove) && simModulesInformation[keyToRemove].Item1.StartsWith("SIM4F"))
                                { }
                                else
                                {
                                    cutLnFDMapping.Remove(keyToRemove);
                                    if (modulesTempInformation.ContainsKey(keyToRemove))
                                    {
                                        modulesTempInformation.Remove(keyToRemove);
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(string.Format("GetFunctionListFromMudulesFile : {0}", ex.Message), DRAVEVIO.PCM.Utility.Logging.Category.Exception);
                }

                // Every name marked for removal leaves the result list, the returned mapping and
                // modulesInformation, and is added once to the negative list.
                foreach (string func in lnRemoveListBasedOnRev)
                {
                    if (moduleToConsider.Contains(func))
                    {
                        moduleToConsider.Remove(func);
                    }
                    if (l_ln_fd_mapping.ContainsKey(func))
                    {
                        l_ln_fd_mapping.Remove(func);
                    }

                    if (!l_ln_negative.Contains(func))
                    {
                        l_ln_negative.Add(func);
                    }

                    //RTOS-11956 Comment - when -ve Ln is configured in other modules, says - available in other module, but after introducing negative Ln from product, no warning is shown.
                    if (modulesInformation != null && modulesInformation.ContainsKey(func))
                    {
                        modulesInformation.Remove(func);
                    }
                }
                if (isCUTOperated)
                {
                    bool diff = false;
                    isModuleRemoved = false;
                    // The sets are computed lazily. Except builds its exclusion set before
                    // yielding, so adding extras to modulesInformation inside the loop does not
                    // change that loop. When available is evaluated again for removedModules, the
                    // extras are in both maps, so removedModules holds exactly the stored names
                    // the rebuild did not produce.
                    IEnumerable<string> available = modulesTempInformation.Keys.Intersect(modulesInformation.Keys);
                    IEnumerable<string> extraModules = modulesTempInformation.Keys.Except(available);
                    if (extraModules.Any())
                    {
                        diff = true;
                    }
                    foreach (string extraModule in extraModules)
                    {
                        modulesInformation.Add(extraModule, modulesTempInformation[extraModule]);
                        if (hwAssociatedFBBlockNameCollection.ContainsValue(extraModule))
                        {
                            // Of all associated names pointing to this module, the last one in the
                            // collection's enumeration order is added to the result.
                            string lnToConsider = hwAssociatedFBBlockNameCollection.Where(x => x.Value.Equals(extraModule)).Last().Key;
                            if (lnToConsider != null && !moduleToConsider.Contains(lnToConsider))
                            { 
                                moduleToConsider.Add(lnToConsider);
                            }
                        }
                    }
                    // Each rebuilt module, new or previously known, also brings its associated
                    // hardware name into the result.
                    foreach (string cutModule in modulesTempInformation.Keys)
                    {
                        if (hwAssociatedFBBlockNameCollection.ContainsValue(cutModule))
                        {
                            string lnToConsider = hwAssociatedFBBlockNameCollection.Where(x => x.Value.Equals(cutModule)).Last().Key;
                            if (lnToConsider != null && !moduleToConsider.Contains(lnToConsider))
                            {
                                moduleToConsider.Add(lnToConsider);
                            }
                        }
                    }

                    IEnumerable<string> removedModules = modulesInformation.Keys.Except(available);


                    List<string> removeLnList = removedModules.ToList();

                    if (removeLnList.Any())
                    {
                        isModuleRemoved = true;
                    }
                    foreach (string removeModule in removeLnList)
                    {
                        modulesInformation.Remove(removeModule);
                    }

                    // The two flags are created on first use and then overwritten on every CUT
                    // call. diffInComposition is true when the rebuild added names, and
                    // ismoduleRemoved is true when it dropped any.
                    if (!nso.Dso.HasProperty("diffInComposition"))
                    {
                        nso.Dso.CreatePropertySpec(new DRAVEVIO.PCM.Data.PropertySpec("diffInComposition", typeof(bool)));
                    }
                    nso.Dso.SetPropertyValue("diffInComposition", diff);
                    if (!nso.Dso.HasProperty("ismoduleRemoved"))
                    {
                        nso.Dso.CreatePropertySpec(new DRAVEVIO.PCM.Data.PropertySpec("ismoduleRemoved", typeof(bool)));
                    }
                    nso.Dso.SetPropertyValue("ismoduleRemoved", isModuleRemoved);

                    // Positions and sim entries whose names no longer appear in modulesInformation
                    // are dropped.
                    IEnumerable<string> common = modulesPosInformation.Keys.Intersect(modulesInformation.Keys);
                    IEnumerable<string> positionRemovedModules = modulesPosInformation.Keys.Except(common);

                    removeLnList = new List<string>();
                    removeLnList = positionRemovedModules.ToList();

                    foreach (string removeModule in removeLnList)
                    {
                        modulesPosInformation.Remove(removeModule);
                        simModulesInformation.Remove(removeModule);
                    }

                    // After the reconciliation, modulesInformation holds the rebuilt names.
                    // cutLnFDMapping is indexed directly, so every one of them needs a mapping
                    // there.
                    foreach (string key in modulesInformation.Keys)
                    {
                        if (!moduleToConsider.Contains(key))
                        {
                            moduleToConsider.Add(key);
                        }
                        if (!l_ln_fd_mapping.ContainsKey(key))
                        {
                            l_ln_fd_mapping.Add(key, cutLnFDMapping[key]);
                        }
                        if (!l_mandatoryFDs.Contains(cutLnFDMapping[key]))
                        {
                            l_mandatoryFDs.Add(cutLnFDMapping[key]);
                        }
                    }

                    //RIO 381995: Create Gooserv blocks as per max instances.
                    if (gooseBlocks.Count > 0)
                    {
                        // Only names that start with GOOSERCV_BIN or GOOSERCV_MV are topped up.
                        // The result gets as many new instances as the available names outnumber
                        // the instantiated blocks of that type.
                        IEnumerable<string> availBin = gooseBlocks.Where(x => x.StartsWith("GOOSERCV_BIN"));
                        IEnumerable<string> availMv = gooseBlocks.Where(x => x.StartsWith("GOOSERCV_MV"));
                        DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IFunctionBlock[] insGooseBlockBin = ConPackUtilitiesRIO.GetInstansiatedGooseBlocks(nso, "GOOSERCV_BIN");
                        DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IFunctionBlock[] insGooseBlockMv = ConPackUtilitiesRIO.GetInstansiatedGooseBlocks(nso, "GOOSERCV_MV");
                        int reqGooseInst = 0;
                        List<int> instList = new List<int>();
                        List<int> availGooseInstList = new List<int>();

                        //bin
                        if (insGooseBlockBin.Count() < availBin.Count())
                        {
                            reqGooseInst = availBin.Count() - insGooseBlockBin.Count();
                            instList = new List<int>();
                            availGooseInstList = new List<int>();
                            insGooseBlockBin.ForEach(x => (instList).Add(x.InstanceNumber));
                            // The instance number is the text after the first '.'. With available
                            // names .1 to .4 and instantiated blocks 1 and 2, two instances are
                            // needed, and the free numbers 3 and 4 are added as "GOOSERCV_BIN.3"
                            // and "GOOSERCV_BIN.4".
                            availBin.ForEach(x => (availGooseInstList).Add(int.Parse(x.ToString().Split(new char[] { '.' })[1])));
                            IEnumerable<int> gooseBlockInst = availGooseInstList.Except(instList);

                            for (int i = 0; i < reqGooseInst; i++)
                            {
                                if (!moduleToConsider.Contains("GOOSERCV_BIN." + (gooseBlockInst.ToList()[i])))
                                {
                                    moduleToConsider.Add("GOOSERCV_BIN." + (gooseBlockInst.ToList()[i]));
                                }
                            }

                        }

                        //mv
                        if (insGooseBlockMv.Count() < availMv.Count())
                        {
                            reqGooseInst = availMv.Count() - insGooseBlockMv.Count();
                            instList = new List<int>();
                            availGooseInstList = new List<int>();
                            insGooseBlockMv.ForEach(x => (instList).Add(x.InstanceNumber));
                            availMv.ForEach(x => (availGooseInstList).Add(int.Parse(x.ToString().Split(new char[] { '.' })[1])));
                            IEnumerable<int> gooseBlockInst = availGooseInstList.Except(instList);

                            for (int i = 0; i < reqGooseInst; i++)
                            {
                                if (!moduleToConsider.Contains("GOOSERCV_MV." + (gooseBlockInst.ToList()[i])))
                                {
                                    moduleToConsider.Add("GOOSERCV_MV." + (gooseBlockInst.ToList()[i]));
                                }
                            }

                        }
                    }

                    // Sim entries whose positions were dropped above are restored from the
                    // position kept in each tuple.
                    foreach (KeyValuePair<string, Tuple<string, int>> k_pair in simModulesInformation)
                    {
                        if (!modulesPosInformation.ContainsKey(k_pair.Key))
                        {
                            modulesPosInformation.Add(k_pair.Key, k_pair.Value.Item2);
                        }
                    }

                }
                else
                {
                    if (nso.Dso.HasProperty("ModulesPrevPosInformation"))
                    {
                        // Outside the CUT pass, the positions just built become the previous
                        // positions, but only when that property already exists.
                        nso.Dso.SetPropertyValue("ModulesPrevPosInformation", modulesPosInformation);
                    }
                }

                //RIO 381995: Create Gooserv blocks as per max instances.
                if (gooseBlocks.Count > 0 && !isCUTOperated)
                {
                    // In the basic pass every goose name gathered is returned as is, with no
                    // comparison against blocks that already exist.
                    moduleToConsider.AddRange(gooseBlocks);
                }
                // Second pass. It walks the MODULE references of every PRODUCT in the file,
                // matched or not, to build the negative list.
                foreach (XmlNode node in allProducts)
                {
                    string nodeName = "";
                    if (node.Attributes["name"] != null)
                    {
                        nodeName = node.Attributes["name"].Value.ToString();
                    }
                    if (establishedProducts.Contains(nodeName))
                        continue;
                    if (nodeName.Length == 36 && orderNumber.Length == 39)
                    {
                        select1 = 17;
                        select2 = 36 - select1;
                    }
                    else
                    {
                        select1 = orderNumber.Length / 2 - 1;
                        select2 = orderNumber.Length - select1;
                    }
                    string sPattern = "^" + Regex.Escape(nodeName.Trim().Substring(0, select1)).Replace("\\#", ".?") + "$";
                    Regex rxIni1 = new Regex(sPattern);

                    sPattern = "^" + Regex.Escape(nodeName.Trim().Substring(select1, select2)).Replace("\\#", ".?") + "$";
                    Regex rxIni2 = new Regex(sPattern);

                    string mSc = "/xml/PRODUCT[@name='" + nodeName + "']/MODULE/@name";
                    XmlNodeList moduleNames = XmlDOMDoc.SelectNodes(mSc);

                    foreach (XmlNode moduleNode in moduleNames)
                    {
                        mSc = "/xml/MODULE[@name='" + moduleNode.Value + "']/LN";

                        XmlNodeList logicalNodes = XmlDOMDoc.SelectNodes(mSc);
                        foreach (XmlNode lnNode in logicalNodes)
                        {
                            string logicalNodeName = lnNode.Attributes["name"].Value.ToString();
                            // Any LN of a listed module that is not in the result becomes
                            // negative, so LNs from products that did not match the order number
                            // are all excluded.
                            if (!moduleToConsider.Contains(logicalNodeName) && !l_ln_negative.Contains(logicalNodeName))
                            {
                                l_ln_negative.Add(logicalNodeName);
                            }
                            // In modules whose data were read, an LN with visibility "false" is
                            // made negative and queued for removal from every map. Unlike the
                            // check above, this Add has no Contains guard, so the name can appear
                            // twice in the list.
                            if (establishedModules.Contains(moduleNode.Value))
                            {
                                if (lnNode.Attributes["visibility"] != null && !string.IsNullOrEmpty(lnNode.Attributes["visibility"].Value))
                                {
                                    if (!Boolean.Parse(lnNode.Attributes["visibility"].Value))
                                    {
                                        l_ln_negative.Add(lnNode.Attributes["name"].Value.ToString());
                                        hwBlockNamesList.Add(lnNode.Attributes["name"].Value.ToString());
                                    }
                                }
                            }

                            if (lnNode.Attributes["AssociatedFB"] != null && !string.IsNullOrEmpty(lnNode.Attributes["AssociatedFB"].Value))
                            {
                                string hwAsFb = lnNode.Attributes["AssociatedFB"].Value;
                                if (hwAsFb.Contains("."))
                                {
                                    hwAsFb = hwAsFb.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries)[0];
                                }
                                // Counts result names whose text before the first '.' equals the
                                // associated name. With "HWB.3" in the result, an AssociatedFB of
                                // "HWB.1" counts as present. Otherwise "HWB" becomes negative.
                                int exists = moduleToConsider.ToList().Where(x => x.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries)[0].Equals(hwAsFb)).Count();
                                if (!(exists > 0))
                                {
                                    if (!l_ln_negative.Contains(hwAsFb))
                                    {
                                        l_ln_negative.Add(hwAsFb);
                                    }
                                }
                            }
                        }
                    }
                }
                // Invisible LNs are removed after the name lists are complete, so they cannot be
                // reintroduced by the CUT reconciliation or the goose top-up.
                foreach (string lNModify in hwBlockNamesList)
                {
                    l_ln_fd_mapping.Remove(lNModify);
                    modulesInformation.Remove(lNModify);
                    moduleToConsider.Remove(lNModify);
                    cutLnFDMapping.Remove(lNModify);
                    modulesTempInformation.Remove(lNModify);
                }
                
                // CUT hardware blocks are appended last, after the removals, and without a
                // duplicate check.
                moduleToConsider.AddRange(cutHardwareBlocksList);

                //Saving module information in nso
                if (nso.Dso.HasProperty("LNFDMapping"))
                {
                    // Each map is written back only if its property already exists. The stored
                    // LNFDMapping becomes the returned mapping rather than the local copy read at
                    // the start.
                    nso.Dso.SetPropertyValue("LNFDMapping", l_ln_fd_mapping);
                }
                if (nso.Dso.HasProperty("ModulesInformation"))
                {
                    nso.Dso.SetPropertyValue("ModulesInformation", modulesInformation);
                }
                if (nso.Dso.HasProperty("ModulesPosInformation"))
                {
                    nso.Dso.SetPropertyValue("ModulesPosInformation", modulesPosInformation);
                }
                if (nso.Dso.HasProperty("SimModulesInformation"))
                {
                    nso.Dso.SetPropertyValue("SimModulesInformation", simModulesInformation);
                }
                // Stores the associated-hardware map with every addition and replacement made by
                // both passes.
                ConPackUtilitiesRIO.SetHwAssociatedFBCollection(nso, hwAssociatedFBBlockNameCollection);

                XmlDOMDoc = null;
                // The same list instance is returned to the caller. Duplicates are possible, since
                // several additions above skip the Contains check.
                return moduleToConsider;
            }
            else
            {
                // Reached only for an empty file name, so callers must handle a null result and
                // the out parameters, which remain empty.
                return null;
            }
        }
    }
}
