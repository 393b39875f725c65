/*
 * Reads a modules XML file and decides, by order number, which products apply: each PRODUCT name
 * is a pattern in which '#' is a wildcard, and it is compared with the order number in two slices.
 * For every matching product, the LN, FD and DA entries of the MODULE elements it names are
 * gathered into the returned list and the out parameters. A second pass over the same PRODUCT
 * nodes collects the LN names of non-matching products that the first pass did not select, so the
 * first pass must be complete before the second begins. The two passes share the loaded document,
 * the slice-length variables and the selected list.
 */
using System;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using System.Collections.Generic;
using System.Xml;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    public partial class OrderNumber
    {
        /// <summary>
        /// Read function list from confmodules file
        /// </summary>
        /// <param name="t_ConfModulesFileName">Full path of confmodules.xml</param>
        /// <param name="order_number">order number to match against the products</param>
        /// <param name="l_do">data objects (always empty)</param>
        /// <param name="l_da">data attributes of the selected modules</param>
        /// <param name="l_ln_negative">logical nodes of not matching products</param>
        /// <param name="l_mandatoryFDs">functions of the selected logical nodes</param>
        /// <param name="l_ln_fd_mapping">mapping of logical node to function</param>
        /// <returns>selected logical nodes, or null if no file name is given</returns>
        public List<string> GetFunctionListFromModulesFile(String t_ConfModulesFileName,
                                                 ref OrderNumber order_number,
                                                 out List<Dictionary<string, string>> l_do,
                                                 out List<Dictionary<string, string>> l_da,
                                                 out List<string> l_ln_negative,
                                                 out List<string> l_mandatoryFDs,
                                                 out Dictionary<string, string> l_ln_fd_mapping)
        {
            XmlDocument t_ConfModulesFile = null;
            string t_String_Ln;
            List<string> li_selectedLN = new List<string>();
            // Every out parameter gets an empty collection before any early return, since C#
            // requires them to be assigned on every path; l_do is never filled afterwards.
            l_do = new List<Dictionary<string, string>>();
            l_da = new List<Dictionary<string, string>>();
            l_ln_negative = new List<string>();
            l_mandatoryFDs = new List<string>();
            l_ln_fd_mapping=new Dictionary<string, string>();
            int order_number_partionA=0;
            int order_number_partionB=0;

            // Only an empty string returns null here, and the out parameters then stay as empty
            // collections.
            if (t_ConfModulesFileName == "")
            {
                return null;
            }

            try
            {
                t_ConfModulesFile = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched while loading.
                t_ConfModulesFile.XmlResolver = null;
                t_ConfModulesFile.PreserveWhitespace = false;
                t_ConfModulesFile.Load(t_ConfModulesFileName);
            }
            catch (Exception e)
            {
                // The underlying error text goes only to the tool message. The thrown exception
                // carries just the failure text and the file name, without the original exception
                // as its inner exception.
                new PCMToolMessage(string.Format("GetFunctionListFromModulesFile : {0}", e.Message), Category.Error);
                throw new Exception(Dyn_ConPackUtilities.FailedToLoad + " " + t_ConfModulesFileName);
            }
            t_String_Ln = order_number.Get();
            // The order number is split into two slices that are checked on their own. For a
            // 20-character order number, A = 9 and the second slice starts at 9 and is 11
            // characters long.
            order_number_partionA = t_String_Ln.Length / 2 - 1;
            order_number_partionB = t_String_Ln.Length - order_number_partionA;

            XmlNodeList xl_Prodnode = t_ConfModulesFile.SelectNodes("/xml/PRODUCT");
            List<string> productList = new List<string>();
            foreach (XmlNode node_pro in xl_Prodnode)
            {
                string can_value = "";
                string function_value = string.Empty;

                if (node_pro.Attributes["name"] != null) can_value = node_pro.Attributes["name"].Value.ToString();

                if (productList.Contains(can_value))
                {
                    continue;
                }

                // A 36-character product name paired with a 39-character order number uses fixed
                // slices: A = 17 and B = 19. The two slices then cover the whole name (0–17 and
                // 17–36), and the last three order-number characters are not compared.
                if (can_value.Length == 36 && t_String_Ln.Length == 39)
                {
                    order_number_partionA = 17;
                    order_number_partionB = 36 - order_number_partionA;
                }
                else
                {
                    // Otherwise the split is recomputed from the order number, which also resets
                    // any 17/19 split left over from a previous product.
                    order_number_partionA = t_String_Ln.Length / 2 - 1;
                    order_number_partionB = t_String_Ln.Length - order_number_partionA;
                }

                // The partition lengths are set per product. Regex.Escape turns '#'
                // into "\#", which becomes ".?", so each '#' in the pattern matches one character
                // or none. The ^ and $ anchors force the whole slice to match.
                string strTempLocalVar = "^" + System.Text.RegularExpressions.Regex.Escape(can_value.Trim().Substring(0, order_number_partionA)).Replace("\\#", ".?") + "$";
                System.Text.RegularExpressions.Regex regVarVal1 = new System.Text.RegularExpressions.Regex(strTempLocalVar);

                // The second slice of the product name must reach position A + B, so the name must
                // be at least as long as the order number (36 characters in the special case); a
                // shorter name makes Substring throw ArgumentOutOfRangeException.
                strTempLocalVar = "^" + System.Text.RegularExpressions.Regex.Escape(can_value.Trim().Substring(order_number_partionA, order_number_partionB)).Replace("\\#", ".?") + "$";
                System.Text.RegularExpressions.Regex regVarVal2 = new System.Text.RegularExpressions.Regex(strTempLocalVar);

                // Example: order number "1234567890" gives A = 4 and B = 6, and product
                // "12#4567#90" yields "^12.?4$" and "^567.?90$", which match "1234" and "567890".
                // Because each pattern slice and its order-number slice have equal length, every
                // '#' in effect stands for exactly one character. The order number is trimmed
                // here, but the slice sizes come from its untrimmed length.
                if (regVarVal1.IsMatch(t_String_Ln.Trim().Substring(0, order_number_partionA)))
                {
                    if (regVarVal2.IsMatch(t_String_Ln.Trim().Substring(order_number_partionA, order_number_partionB)))
                    {
                        // Every child node that carries a name attribute is read as a module name,
                        // whatever its element name; that module's content is then looked up among
                        // the top-level MODULE elements.
                        foreach (XmlNode node_mod in node_pro.ChildNodes)
                        {
                            // Text and comment children have null Attributes, so they are skipped
                            // here.
                            if (node_mod.Attributes == null || node_mod.Attributes["name"] == null) continue;
                            string module = node_mod.Attributes["name"].Value.ToString();
                            string xpathLn = "/xml/MODULE[@name='" + module + "']/LN";
                            XmlNodeList xl_LN = t_ConfModulesFile.SelectNodes(xpathLn);
                            foreach (XmlNode node_lns in xl_LN)
                            {
                                // LNs of the module "ach_custom" are left out of the selection,
                                // but its DA entries below are still collected. Names are added
                                // without a duplicate check, so an LN reached through several
                                // modules appears more than once.
                                if (node_lns.Attributes["name"] != null && module != "ach_custom")
                                {
                                    li_selectedLN.Add(node_lns.Attributes["name"].Value.ToString());
                                    // When one LN name appears with several FD values, the first
                                    // one found stays in the mapping.
                                    if (node_lns.Attributes["FD"] != null && !l_ln_fd_mapping.ContainsKey(node_lns.Attributes["name"].Value))
                                    {
                                        l_ln_fd_mapping.Add(node_lns.Attributes["name"].Value, node_lns.Attributes["FD"].Value);
                                    }
                                    if(node_lns.Attributes["FD"]!=null)
                                    {
                                        // l_mandatoryFDs keeps each FD once, in the order it was
                                        // first found.
                                        if (!l_mandatoryFDs.Contains(node_lns.Attributes["FD"].Value))
                                        {
                                            l_mandatoryFDs.Add(node_lns.Attributes["FD"].Value);
                                        }
                                    }
                                }
                            }
                            xpathLn = "/xml/MODULE[@name='" + module + "']/DA";
                            xl_LN = t_ConfModulesFile.SelectNodes(xpathLn);
                            foreach (XmlNode node_da in xl_LN)
                            {
                                Dictionary<string, string> da = new Dictionary<string, string>();
                                // Each DA element becomes one dictionary of all its attributes,
                                // keyed by attribute name. XML forbids repeated attribute names,
                                // so Add cannot hit a duplicate key.
                                foreach (XmlAttribute node_das in node_da.Attributes)
                                {
                                    da.Add(node_das.Name, node_das.Value.ToString());
                                }
                                l_da.Add(da);
                            }
                        }
                    }
                }
            }

            // This pass repeats the same slicing and pattern building so that each product is
            // judged as in the first pass. It runs only after li_selectedLN is complete.
            foreach (XmlNode node_pro in xl_Prodnode)
            {
                string can_value = "";

                if (node_pro.Attributes["name"] != null) can_value = node_pro.Attributes["name"].Value.ToString();

                if (productList.Contains(can_value))
                {
                    continue;
                }

                if (can_value.Length == 36 && t_String_Ln.Length == 39)
                {
                    order_number_partionA = 17;
                    order_number_partionB = 36 - order_number_partionA;
                }
                else
                {
                    order_number_partionA = t_String_Ln.Length / 2 - 1;
                    order_number_partionB = t_String_Ln.Length - order_number_partionA;
                }

                string strTempLocalVar = "^" + System.Text.RegularExpressions.Regex.Escape(can_value.Trim().Substring(0, order_number_partionA)).Replace("\\#", ".?") + "$";
                System.Text.RegularExpressions.Regex regVarVal1 = new System.Text.RegularExpressions.Regex(strTempLocalVar);

                strTempLocalVar = "^" + System.Text.RegularExpressions.Regex.Escape(can_value.Trim().Substring(order_number_partionA, order_number_partionB)).Replace("\\#", ".?") + "$";
                System.Text.RegularExpressions.Regex regVarVal2 = new System.Text.RegularExpressions.Regex(strTempLocalVar);

                // Here a product counts as not matching when either slice fails.
                if (!regVarVal1.IsMatch(t_String_Ln.Trim().Substring(0, order_number_partionA)) || !regVarVal2.IsMatch(t_String_Ln.Trim().Substring(order_number_partionA, order_number_partionB)))
                {
                    // Unlike the first pass, only the MODULE children of the product are
                    // considered, found again through the product's name attribute.
                    string xpathModule = "/xml/PRODUCT[@name='" + can_value + "']/MODULE/@name";
                    XmlNodeList xl_Module = t_ConfModulesFile.SelectNodes(xpathModule);
                    foreach (XmlNode node_mods in xl_Module)
                    {
                        xpathModule = "/xml/MODULE[@name='" + node_mods.Value + "']/LN";
                        XmlNodeList xl_LN = t_ConfModulesFile.SelectNodes(xpathModule);
                        foreach (XmlNode node_lns in xl_LN)
                        {
                            string t = node_lns.Attributes["name"].Value.ToString();
                            // An LN already selected through a matching product is never marked
                            // negative, and each negative name is stored only once.
                            if (!li_selectedLN.Contains(t) && !l_ln_negative.Contains(t)) l_ln_negative.Add(t);
                        }
                    }
                }
            }
            t_ConfModulesFile = null;
            // The returned list may contain duplicates, and it is empty rather than null when no
            // product matches.
            return li_selectedLN;
        }
    }
}
