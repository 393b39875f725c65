/*
 * Works out which function instances a given order number contains, using a configuration modules
 * XML file. Each PRODUCT whose name matches the order number in two segments, with '#' as a
 * one-or-none wildcard, leads to its MODULE entries, and each LN under them becomes a numbered
 * instance name. Numbers come from the stored ModulesInformation when IsICMPerformed is "true",
 * otherwise from a running count of earlier instances with the same name. The result maps FD-based
 * instance names to their order of first appearance, and PWRRDIR entries with an FBName are also
 * written back to SimModulesInformation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using DRAVEVIO.PCM.PCMInterfaces;
using System.Windows.Forms;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    public partial class OrderNumber
    {
        #region HashtableGenerationFromXMLData

        /// <summary>
        /// Returns null for an empty file name; order_number is passed by ref but is only read,
        /// through Get().
        /// </summary>
        public Dictionary<string, int> GetFunctionListFromModulesFile(IPCMNavigatorStructureObject nso, string t_ConfModulesFileName, ref OrderNumber order_number)
        {
            if (t_ConfModulesFileName == "")
                return null;

            XmlDocument xmlDocument = null;
            List<string> unsupportedModules = new List<string>();
            Int32 dataPointer = 0;
            Int32 lastPointer = 0;

            try
            {
                xmlDocument = new XmlDocument();
                // With no resolver, no external DTDs or entities are fetched while the file loads.
                xmlDocument.XmlResolver = null;
                xmlDocument.PreserveWhitespace = false;
                xmlDocument.Load(t_ConfModulesFileName);
            }
            catch (Exception ex)
            {
                new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(string.Format("GetFunctionListFromModulesFile : {0}", ex.Message), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                // The caller gets only the FailedToLoad text and the file name; the original
                // message goes to the log on the line before.
                throw new Exception(string.Format("{0} ", Dyn_ConPackUtilities.FailedToLoad) + t_ConfModulesFileName);
            }

            String orderNumberxx = order_number.Get();
            Dictionary<string, Int32> functionList = new Dictionary<string, int>();
            Dictionary<string, Int32> functionListFD = new Dictionary<string, int>();
            Dictionary<string, Int32> existingModListForOrderNumber = new Dictionary<string, int>();
            Dictionary<string, string> existingModListForCb = new Dictionary<string, string>();
            Dictionary<string, Int32> modulesInformation = new Dictionary<string, int>();
            Dictionary<string, Tuple<string, Int32>> simModuleInformation = new Dictionary<string, Tuple<string, Int32>>();
            List<string> invisibleLD0LN = new List<string>();
            Int32 fdNumber = 0;
            string isIcmPerformed = string.Empty;

            if (nso.Dso.HasProperty("ModulesInformation"))
            {
                // A copy of the stored map from instance names to instance numbers, read only when
                // IsICMPerformed is "true".
                modulesInformation = new Dictionary<string, int>((Dictionary<string, int>)nso.Dso.GetPropertyValue("ModulesInformation"));
            }

            if (nso.Dso.HasProperty("IsICMPerformed"))
            {
                isIcmPerformed = nso.Dso.GetPropertyValue("IsICMPerformed").ToString();
            }

            CreateSimModuleInfoPropertyIfNotExist(nso, simModuleInformation);

            object cbLDs = new Dictionary<string, string>();
            // Used below as a Location-to-appName map; while it is empty, no LN is filtered by
            // appName.
            bool exists = PCMNavigatorStructureObjectExtensions.TryGetPropertyValue(nso, "ApplicationTypes", ref cbLDs);

            // The order number is split at its midpoint: e.g. a 20-character code gives
            // dataPointer 9 and a second segment of 11 characters (positions 9 to 19); a code
            // shorter than 2 characters gives a negative pointer and Substring throws.
            dataPointer = orderNumberxx.Length / 2 - 1;
            lastPointer = orderNumberxx.Length - dataPointer;
            XmlNodeList productNodeList = xmlDocument.SelectNodes("/xml/PRODUCT");
            List<string> productsList = new List<String>();
            string ldInst = string.Empty;
            string ldInstXml = string.Empty;

            foreach (XmlNode product in productNodeList)
            {
                string productName = string.Empty;
                string cbName = string.Empty;

                if (product.Attributes["name"] != null)
                    productName = product.Attributes["name"].Value.ToString();

                if (productsList.Contains(productName)) continue;

                // A 36-character product entry against a 39-character order number uses a fixed
                // split: the first 17 characters, then the next 19. Every other product uses the
                // split at the midpoint.
                if (productName.Length == 36 && orderNumberxx.Length == 39)
                {
                    dataPointer = 17;
                    lastPointer = 36 - dataPointer;
                }
                else
                {
                    dataPointer = orderNumberxx.Length / 2 - 1;
                    lastPointer = orderNumberxx.Length - dataPointer;
                }
                
                // Regex.Escape turns '#' into "\#", which becomes ".?", and the anchors force a
                // whole-segment match. For example, "AB#D" gives "^AB.?D$", which matches "ABXD"
                // and "ABD". The product name must be at least dataPointer + lastPointer
                // characters long after trimming, or Substring throws.
                string pattern1 = "^" + Regex.Escape(productName.Trim().Substring(0, dataPointer)).Replace(@"\#", ".?") + "$";
                Regex regex1 = new Regex(pattern1);
                pattern1 = "^" + Regex.Escape(productName.Trim().Substring(dataPointer, lastPointer)).Replace(@"\#", ".?") + "$";
                Regex regex2 = new Regex(pattern1);

                // Both segments must match. The cut points come from the untrimmed order number's
                // length, and in the 36/39 case only the first 36 characters are compared (17 +
                // 19).
                if (regex1.IsMatch((orderNumberxx.Trim()).Substring(0, dataPointer)))
                {
                    if (regex2.IsMatch((orderNumberxx.Trim()).Substring(dataPointer, lastPointer)))
                    {
                        // Children with no name attribute are skipped, which includes text and
                        // comment nodes, since their Attributes is null.
                        foreach (XmlNode cBu in product.ChildNodes)
                        {
                            if ((cBu.Attributes == null) || (cBu.Attributes["name"] == null))
                                continue;

                            cbName = cBu.Attributes["name"].Value.ToString();
                            // The child's name is placed inside single quotes in the XPath,
                            // selecting the LN elements of the MODULE with that name.
                            string pat = "/xml/MODULE[@name='" + cbName + "']/LN";
                            XmlNodeList moduleLogicalDeviceNodeList = xmlDocument.SelectNodes(pat);

                            foreach (XmlNode moduleLogicalDeviceNode in moduleLogicalDeviceNodeList)
                            {
                                // LN elements without a name, and every LN of the "ach_custom"
                                // module, are left out entirely.
                                if ((moduleLogicalDeviceNode.Attributes["name"] != null) && (cbName != "ach_custom"))
                                {
                                    // Add the info for which logical devices visibility is false to consider for ordernumber, but not for other dcm generation functionalities
                                    if (moduleLogicalDeviceNode.Attributes["visibility"] != null && !string.IsNullOrEmpty(moduleLogicalDeviceNode.Attributes["visibility"].Value))
                                    {
                                        // bool.Parse accepts "true" or "false" in any case; any
                                        // other non-empty text throws a FormatException.
                                        if (!bool.Parse(moduleLogicalDeviceNode.Attributes["visibility"].Value))
                                        {
                                            invisibleLD0LN.Add(moduleLogicalDeviceNode.Attributes["name"].Value);
                                        }
                                    }
                                    if (moduleLogicalDeviceNode.Attributes["appName"] != null)
                                    {
                                        if (((Dictionary<string, string>)cbLDs).Count > 0)
                                        {
                                            // When the module's Location has an entry in
                                            // ApplicationTypes, only LN elements whose appName
                                            // equals that entry are kept. LN elements without
                                            // appName, or with an unlisted Location, are always
                                            // kept.
                                            if (((Dictionary<string, string>)cbLDs).ContainsKey(moduleLogicalDeviceNode.ParentNode.Attributes["Location"].Value))
                                            {
                                                if (!(String.Equals(((Dictionary<string, string>)cbLDs)[moduleLogicalDeviceNode.ParentNode.Attributes["Location"].Value],
                                                    moduleLogicalDeviceNode.Attributes["appName"].Value)))
                                                    continue;
                                            }
                                        }
                                    }

                                    string fbName = string.Empty;

                                    if (moduleLogicalDeviceNode.Attributes["FBName"] != null)
                                        fbName = moduleLogicalDeviceNode.Attributes["FBName"].Value;

                                    string fd = string.Empty;
                                    int lnInst = 0;
                                    int fdInst = 0;
                                    string[] lnNameTag = null;
                                    string[] fdNameTag = null;
                                    int newLdInst = 0;
                                    var xmlLogicalName = moduleLogicalDeviceNode.Attributes["name"].Value;

                                    // FD is read without a null check, so every LN that reaches
                                    // this point is expected to carry it.
                                    fd = moduleLogicalDeviceNode.Attributes["FD"].Value;

                                    lnInst = ConPackUtilitiesRIO.GetFbInstNo(xmlLogicalName);
                                    fdInst = ConPackUtilitiesRIO.GetFbInstNo(fd);
                                    lnNameTag = xmlLogicalName.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                                    fdNameTag = fd.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);

                                    // Only dotted names are rewritten, using the part after the
                                    // first dot and the instance number.
                                    if (lnNameTag != null && lnNameTag.Length > 1)
                                    {
                                        xmlLogicalName = GetModifiedLnName(lnInst, lnNameTag[1], xmlLogicalName);
                                    }

                                    if (fdNameTag != null && fdNameTag.Length > 1)
                                    {
                                        fd = GetModifiedLnName(fdInst, fdNameTag[1], fd);
                                    }

									Int32 funcInst;
									// LD0.LLN or an instance number of 0 keeps newLdInst at 0, so
									// the key becomes, for example, "LD0.LLN0".
									if (xmlLogicalName.Equals("LD0.LLN") || lnInst == 0)
									{
										ldInst = xmlLogicalName + Convert.ToString(newLdInst);
									}
									else
									{

										if (isIcmPerformed.Equals("true"))
										{
											// With no key containing the name, FirstOrDefault
											// yields a default pair whose Value is 0, so numbering
											// falls back to counting.
											newLdInst = modulesInformation.Where(x => x.Key.Contains(xmlLogicalName)).FirstOrDefault().Value;
											if (newLdInst == 0)
											{
												// Counting uses substring matches over the keys:
												// with "PTOC1" and "PTOC2" already present, the name
												// "PTOC" gets 3.
												newLdInst = functionList.Where(x => x.Key.Contains(xmlLogicalName)).Count() + 1;
											}
											ldInst = xmlLogicalName + Convert.ToString(newLdInst);

											if (functionList.ContainsKey(xmlLogicalName + Convert.ToString(newLdInst))) 
											{
													// The helper is expected to return "name,number";
													// the two comma-separated parts replace ldInst and
													// newLdInst.
													string tempValueForNewLnInstance = GetNextAvailableLN(newLdInst, ldInst, functionList);
													ldInst = tempValueForNewLnInstance.Split(',')[0];
													newLdInst = int.Parse(tempValueForNewLnInstance.Split(',')[1]);
											}
										}
                                        else
                                        {
                                            //Starting the logical device number from 1 in such cases as there can be multiple ld instances present in cb
                                            newLdInst = functionList.Where(x => x.Key.Contains(xmlLogicalName)).Count() + 1;
                                            // Same count as the ICM fallback, so the first
                                            // instance is 1 and later ones follow the number of
                                            // existing keys containing the name.
                                            ldInst = xmlLogicalName + Convert.ToString(newLdInst);
                                        }
                                    }

                                    funcInst = newLdInst;
									// The FD name takes the same number as the LN name, so the
									// returned dictionary is keyed by FD-based names.
									ldInstXml = fd + Convert.ToString(newLdInst);
									// A repeated key keeps its first value.
									if (!functionList.ContainsKey(ldInst))
										functionList.Add(ldInst, funcInst);

									// The number is taken before the duplicate check, but entries
									// are only added when new. The values therefore run 1, 2, 3 in
									// insertion order; for example, a third distinct FD key gets
									// 3.
									fdNumber = functionListFD.Count + 1;
									if (!functionListFD.ContainsKey(ldInstXml))
										functionListFD.Add(ldInstXml, fdNumber);

									if (ldInstXml.Contains("PWRRDIR") && !string.IsNullOrEmpty(fbName))
									{
										if (!simModuleInformation.ContainsKey(ldInstXml))
										{
											// The stored pair is FBName followed by the instance
											// number taken from the FD key, together with that
											// key's sequence number from functionListFD.
											simModuleInformation.Add(ldInstXml, new Tuple<string, int>(String.Format("{0}{1}",fbName, ConPackUtilitiesRIO.GetFbInstNo(ldInstXml)),functionListFD[ldInstXml]));
										}
									}

									unsupportedModules.Add(ldInst);
								}
                            }
                        }
                    }
                }
            }

            if (nso.Dso.HasProperty("SimModulesInformation"))
            {
                // The collected sim information is stored only when the property already exists;
                // it is not created here.
                nso.Dso.SetPropertyValue("SimModulesInformation", simModuleInformation);
            }

            xmlDocument = null;

            // The FD-keyed dictionary is returned; functionList serves only for numbering within
            // this call.
            return functionListFD;
        }
        #endregion
    }
}
