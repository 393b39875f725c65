/*
 * Provides static helpers for turning SCL and type-data XML into names and lists usable in CDS.
 * They strip characters from names and build a namespace manager for XPath queries over SCL
 * documents. They read enum-definition files into TypeEnum lists or GUID maps, choosing the newest
 * definition block that fits a given IED and connectivity-pack version. They also resolve resource
 * strings in default, IEC and ANSI flavours, derive menu category paths from XML siblings, and
 * compose dotted signal names from SCL elements that carry protocol addresses. No state is shared
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using System.Resources;
using System.Xml.XPath;
using System.Globalization;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS.TypeDataUtility
{
    /// <summary>
    /// Stateless holder of the helpers; every member is static.
    /// </summary>
    internal class  TigerCDSUtility
    {
        #region METHODS

        /// <summary>
        /// Since CDS does not support special characters like ' in the names, if any special characters are present they need to be removed.
        /// </summary>
        /// <param name="sigName">The name of the Signal. This is the original SCL name.</param>
        /// <returns>The CDS supported name of the Signal</returns>
        public static string RemoveSpecialCharsInCDSName(string sigName)
        {
            // Only the apostrophe is removed: "Ph'A" becomes "PhA". A null name throws at
            // Contains.
            if (sigName.Contains("'"))
            {
                sigName = sigName.Replace("'", string.Empty);
            }
            return sigName;
        }

        /// <summary>
        /// Gets the namespace manager of the SCD file based on its xmldoc
        /// </summary>
        /// <param name="xDoc">Xml file document of the file to be read</param>
        /// <returns>The Namespace Manager of the SCL document specified</returns>
        /// 
        public static XmlNamespaceManager GetNameSpaceMngr(XmlDocument xDoc)
        {
            // Stays null when the document or its root element is missing, so callers must check
            // before building XPath queries.
            XmlNamespaceManager xmlMNG = null;
            if ((xDoc != null) && (xDoc.DocumentElement != null))
            {
                XPathNavigator nav = xDoc.DocumentElement.CreateNavigator();
                xmlMNG = new XmlNamespaceManager(xDoc.NameTable);
                // Walks every namespace node in scope on the root element, including declarations
                // inherited from the document.
                if (nav.MoveToFirstNamespace())
                {
                    do
                    {
                        // Skips the built-in xml prefix and any other prefix starting with "xml".
                        // Inside do-while, continue jumps to the MoveToNextNamespace condition, so
                        // the walk still advances.
                        if (nav.Name.StartsWith("xml"))
                        {
                            continue;
                        }

                        // The default namespace has an empty name. XPath 1.0 cannot reach it
                        // without a prefix, so it is registered as "local" and queries must use
                        // "local:Element".
                        string pre = string.IsNullOrEmpty(nav.Name) ? "local" : nav.Name;
                        xmlMNG.AddNamespace(pre, nav.Value);
                    }
                    while (nav.MoveToNextNamespace());
                }
            }
            return xmlMNG;

            
        }


        /// <summary>
        /// Removes unwanted characters from soure string for use in CDS.
        /// </summary>
        /// <param name="name">String to be trimmed</param>
        /// <returns>Returns the trimmed string</returns>
        public static string TrimName(string name)
        {
            // Unlike RemoveSpecialCharsInCDSName, null is rejected up front with
            // ArgumentNullException.
            if (name == null)
                throw new ArgumentNullException("name");

            // Removes spaces, parentheses, commas and slashes in turn: "Ph A (L1/L2)" becomes
            // "PhAL1L2".
            string tempString = name;
            if (tempString.Contains(" "))
            {
                tempString = tempString.Replace(" ", string.Empty);
            }
            if (tempString.Contains("("))
            {
                tempString = tempString.Replace("(", string.Empty);
            }

            if (tempString.Contains(")"))
            {
                tempString = tempString.Replace(")", string.Empty);
            }
            if (tempString.Contains(","))
            {
                tempString = tempString.Replace(",", string.Empty);
            }
            if (tempString.Contains("/"))
            {
                tempString = tempString.Replace("/", string.Empty);
            }
            return tempString;
        }

        /// <summary>
        /// Reads a flat file whose EnumNode elements each need TypeId (GUID text), Index (integer)
        /// and Value. A missing attribute throws NullReferenceException and a malformed GUID throws
        /// FormatException. Elements are added in file order.
        /// </summary>
        public static ITypeEnumList GetEnumList(string rootDir, string fileName, string orderCodeFilter = "*")
        {
            string enumDefFilePath;
            enumDefFilePath = Path.Combine(rootDir, fileName);
            TypeEnum tEnum = new TypeEnum();
            XmlNodeList nodeList = XMLHandler.GetXPathNodes(enumDefFilePath, "/EnumDefinition/EnumNode");
            EnumElement tempEnum;
            foreach (XmlNode node in nodeList)
            {
                tempEnum = new EnumElement(new Guid(node.Attributes["TypeId"].Value), Convert.ToInt32(node.Attributes["Index"].Value), node.Attributes["Value"].Value);
                // "*" accepts every node. Any other filter keeps nodes without IedVersion, nodes
                // with IedVersion "*", and nodes whose IedVersion contains the filter as a
                // substring. For example, filter "B" matches "A;B" and also "AB".
                if (orderCodeFilter == "*")
                {
                    tEnum.AddElement(tempEnum);
                }
                else
                {
                    if (node.Attributes["IedVersion"] == null)
                    {
                        tEnum.AddElement(tempEnum);
                    }
                    else
                    {
                        if (node.Attributes["IedVersion"].Value == "*" || node.Attributes["IedVersion"].Value.Contains(orderCodeFilter))
                        {
                            tEnum.AddElement(tempEnum);
                        }
                    }
                }
            }

            return tEnum;
        }

        /// <summary>
        /// Same file layout as the overload above, but without version filtering.
        /// </summary>
        public static ITypeEnumList GetEnumList(string rootDir, string fileName, List<string> possibleValues)
        {
            string enumDefFilePath;
            enumDefFilePath = Path.Combine(rootDir, fileName);
            TypeEnum tEnum = new TypeEnum();
            XmlNodeList nodeList = XMLHandler.GetXPathNodes(enumDefFilePath, "/EnumDefinition/EnumNode");
            EnumElement tempEnum;
            foreach(XmlNode node in nodeList)
            {
                tempEnum = new EnumElement(new Guid(node.Attributes["TypeId"].Value), Convert.ToInt32(node.Attributes["Index"].Value), node.Attributes["Value"].Value);
                // Keeps only nodes whose Value appears in possibleValues, compared by exact,
                // case-sensitive string match.
                if (possibleValues.Contains(tempEnum.Value))
                {
                    tEnum.AddElement(tempEnum);
                }
            }
            
            return tEnum;
        }

        /// <summary>
        /// Expects a file of EnumDefinition blocks, each with IEDVersion and ConnPackVersion
        /// attributes, and takes its EnumNode children from a single chosen block.
        /// </summary>
        public static ITypeEnumList GetEnumList(string rootDir, string fileName, List<string> possibleValues, Version iedVersion, Version connPackVersion)
        {
            string enumDefFilePath;
            enumDefFilePath = Path.Combine(rootDir, fileName);
            TypeEnum tEnum = new TypeEnum();
            // The 0.0 baselines let any block with valid versions qualify as the first candidate.
            Version maxVersion = new Version(0, 0);
            Version maxPackVersion = new Version(0, 0);
            XmlNodeList nodeList = null;

            XmlNodeList defList = XMLHandler.GetXPathNodes(enumDefFilePath, "/EnumDefinitions/EnumDefinition");

            // A block is taken only if neither version exceeds the request and neither is below
            // the current best, and an equal block replaces an earlier one. Example: request (2.1,
            // 1.5), blocks (1.0,1.0), (2.0,1.2), (2.2,1.0), (2.0,1.0). The picks go (1.0,1.0),
            // then (2.0,1.2); (2.2,1.0) is too new and (2.0,1.0) has a lower pack, so (2.0,1.2)
            // wins.
            foreach (XmlNode node in defList)
            {
                if (node.Attributes == null) continue;
                // Version parsing throws on a missing or malformed attribute. Unspecified
                // components count as -1, so "2.0" compares below "2.0.0".
                Version defIedVersion = new Version(node.Attributes["IEDVersion"].Value);
                Version defConnPack = new Version(node.Attributes["ConnPackVersion"].Value);
                if (defIedVersion > iedVersion) continue;
                if (defConnPack > connPackVersion) continue;
                if (defIedVersion < maxVersion) continue;
                if (defConnPack < maxPackVersion) continue;
                maxVersion = defIedVersion;
                maxPackVersion = defConnPack;
                nodeList = node.SelectNodes("child::EnumNode");
            }

            // When no block qualifies, the result is an empty list rather than null.
            if (nodeList != null)
            {
                foreach (XmlNode node in nodeList)
                {
                    EnumElement tempEnum = new EnumElement(new Guid(node.Attributes["TypeId"].Value), Convert.ToInt32(node.Attributes["Index"].Value), node.Attributes["Value"].Value);
                    if (possibleValues.Contains(tempEnum.Value))
                    {
                        tEnum.AddElement(tempEnum);
                    }
                }
            }
            return tEnum;
        }

        /// <summary>
        /// Dictionary Keys = Combination rule Guid
        /// Dictionary Values = Guid of the FB written into the SCL file
        /// </summary>
        /// <param name="rootDir"></param>
        /// <param name="fileName"></param>
        /// <param name="iedVersion"></param>
        /// <param name="connPackVersion"></param>
        /// <returns></returns>
        public static Dictionary<Guid, Guid> GetHWAssociatedFBList(string rootDir, string fileName, Version iedVersion, Version connPackVersion)
        {
            // The block selection below follows the same rules as the versioned GetEnumList
            // overload.
            Dictionary<Guid, Guid> fbIdList = new Dictionary<Guid, Guid>();
            string enumDefFilePath = Path.Combine(rootDir, fileName);
            Version maxVersion = new Version(0, 0);
            Version maxPackVersion = new Version(0, 0);
            XmlNodeList nodeList = null;

            XmlNodeList defList = XMLHandler.GetXPathNodes(enumDefFilePath, "/EnumDefinitions/EnumDefinition");

            foreach (XmlNode node in defList)
            {
                if (node.Attributes == null) continue;
                Version defIedVersion = new Version(node.Attributes["IEDVersion"].Value);
                Version defConnPack = new Version(node.Attributes["ConnPackVersion"].Value);
                if (defIedVersion > iedVersion) continue;
                if (defConnPack > connPackVersion) continue;
                if (defIedVersion < maxVersion) continue;
                if (defConnPack < maxPackVersion) continue;
                maxVersion = defIedVersion;
                maxPackVersion = defConnPack;
                nodeList = node.SelectNodes("child::EnumNode");
            }

            if (nodeList != null)
            {
                foreach (XmlNode node in nodeList)
                {
                    Guid crId = new Guid(node.Attributes["TypeId"].Value);
                    // FBPaths must hold exactly one GUID in text form; anything else throws
                    // FormatException.
                    Guid fbId = new Guid(node.Attributes["FBPaths"].Value);

                    // When a TypeId appears twice, the first mapping is kept and later ones are
                    // ignored.
                    if (fbIdList.ContainsKey(crId) == false)
                        fbIdList.Add(crId, fbId);
                }
            }
            return fbIdList;
        }

        public static void GetStringsFromResourceFiles(ResourceManager resManager, ResourceManager resManagerIec, ResourceManager resManagerAnsi, string stringId, out string defTransString, out string iecTransString, out string ansiTransString)
        {
            // All three outputs start empty, so a null default manager or a key found in neither
            // form yields three empty strings.
            defTransString = string.Empty;
            iecTransString = string.Empty;
            ansiTransString = string.Empty;
            if (resManager == null) return;
            
            // Only the default manager decides which key form is used. The IEC and ANSI managers
            // are queried with that same key and return null when they lack it. Both must be
            // non-null once the default manager finds the key.
            if (!string.IsNullOrEmpty(resManager.GetString(stringId)))
            {
                defTransString = resManager.GetString(stringId);
                iecTransString = resManagerIec.GetString(stringId);
                ansiTransString = resManagerAnsi.GetString(stringId);
            }
            else if (!string.IsNullOrEmpty(resManager.GetString(stringId.ToLowerInvariant())))
            {
                defTransString = resManager.GetString(stringId.ToLowerInvariant());
                iecTransString = resManagerIec.GetString(stringId.ToLowerInvariant());
                ansiTransString = resManagerAnsi.GetString(stringId.ToLowerInvariant());
            }
        }

        public static List<string> GetDisplayNodeTypeSignalNames(string actFolderPath)
        {
            List<string> retList = new List<string>();
            XmlDocument xDoc = new XmlDocument();
            // The file name is fixed. A missing file or malformed XML throws from Load.
            xDoc.Load(Path.Combine(actFolderPath, "NodeTypeHash.xml"));
            XmlNodeList dispSigList = XMLHandler.GetXPathNodes(xDoc, "/NodeTypes/NodeType/Signal");

            foreach (XmlNode sigNode in dispSigList)
            {
                // Collects distinct Name values across all NodeType elements, in first-seen order.
                if (!retList.Contains(sigNode.Attributes["Name"].Value)) retList.Add(sigNode.Attributes["Name"].Value);
            }

            return retList;
        }

        /// <summary>
        /// Strips trailing numeric '_' segments and returns the last non-numeric segment, not the
        /// prefix. Trace for "ABC_DEF_1_2": "2" parses, so the name becomes "ABC_DEF_1" and the
        /// segment "1". That parses too, giving "ABC_DEF" and "DEF". "DEF" fails, so "DEF" is
        /// returned.
        /// </summary>
        public static string GetCommonSAFBCatFromName(string funcName)
        {
            int retInt;
            string retfuncCat = funcName;
            // Without any '_', LastIndexOf gives -1 and the whole name becomes the segment.
            string funcIndex = funcName.Substring(funcName.LastIndexOf('_') + 1);
            while (int.TryParse(funcIndex.Replace('_'.ToString(CultureInfo.InvariantCulture), string.Empty), out retInt))
            {
                try
                {
                    retfuncCat = retfuncCat.Substring(0, retfuncCat.LastIndexOf('_'));
                    funcIndex = retfuncCat.Substring(retfuncCat.LastIndexOf('_') + 1);
                }
                catch
                {
                    // Reached when the remaining name has no '_' left, for example "12_3". The
                    // final Substring(0, -1) throws, so a PCMToolError message is created and the
                    // last numeric segment ("12") is returned.
                    new PCMToolMessage("Problematic category encountered in typedata.", Category.PCMToolError, "GetCommonSAFBCatFromName");
                    break;
                }
            }
            return funcIndex;
        }


        /// <summary>
        /// Treats the third sibling after commonSANode as the menu node for the function. It builds
        /// a backslash-separated category path from that node, for example ["Prot","Current"] gives
        /// "Prot\Current".
        /// </summary>
        public static bool FillCommonSAFBPath(ref Dictionary<string, string> tempPartCatsDic, string tempFunctionName, XmlNode commonSANode, ResourceManager resManager)
        {            
            List<string> categoryList = new List<string>(4);
            string categoryString = string.Empty;
            categoryList.Clear();

            XmlNode tempFuncNode = null;
            try
            {
                // The first two siblings are checked here. A missing third sibling leaves
                // tempFuncNode null, and the method returns false.
                if(commonSANode.NextSibling != null && commonSANode.NextSibling.NextSibling != null)
                    tempFuncNode = commonSANode.NextSibling.NextSibling.NextSibling;
            }
            catch
            {
                new PCMToolMessage(string.Format("Could not fetch Menu node for {0}", tempFunctionName), Category.PCMToolError, "FillCommonSAFBPath");
            }

            if (tempFuncNode == null) return false;
            if (tempFuncNode.HasChildNodes)
            {
                ParseCommonSAFBStructure(tempFuncNode,ref categoryList);
                foreach (string uiCategory in categoryList)
                {
                    if(string.IsNullOrEmpty(categoryString))
                        categoryString = uiCategory;
                    else
                        categoryString = categoryString + '\\' + uiCategory;
                }
            }
            // A menu node without children, or one whose walk collected nothing, falls back to its
            // own id attribute. A node lacking that attribute throws NullReferenceException.
            if (string.IsNullOrEmpty(categoryString))
                categoryString = tempFuncNode.Attributes["id"].Value;

            // Existing entries are never overwritten. True is returned even when nothing was added
            // because the id was empty or the key already existed.
            if (!string.IsNullOrEmpty(tempFuncNode.Attributes["id"].Value) && !tempPartCatsDic.ContainsKey(tempFunctionName)) 
                tempPartCatsDic.Add(tempFunctionName, categoryString);

            return true;
        }

        /// <summary>
        /// Only the first child of each level is inspected, because the loop returns after one
        /// pass. When that child has children, the current node's id is added and the walk descends
        /// into it. Trace for Menu(id=A) &gt; Sub(id=B) &gt; Item(id=C) &gt; text: A, then B, then
        /// stop at the text leaf. Whitespace or comment nodes count as children too.
        /// </summary>
        public static void ParseCommonSAFBStructure(XmlNode parentNode, ref List<string> catList)
        {
            foreach (XmlNode catNode in parentNode.ChildNodes)
            {
                if (catNode.HasChildNodes)
                {                    
                    catList.Add(catNode.ParentNode.Attributes["id"].Value);
                    ParseCommonSAFBStructure(catNode, ref catList);
                }
                return;
            }
        }

        public static List<string> GetSignalNamesWithProtocolsAddr(SclDocument sclDoc)
        {
            // Searches the whole document for any element carrying an sAddr attribute.
            XmlNodeList nodeList = sclDoc.SelectNodes("//*[@sAddr]");
            List<string> retSignalList = new List<string>();

            if (nodeList.Count == 0)
            {
                return retSignalList;
            }
            foreach (XmlNode currNode in nodeList)
            {
                var tmpSignalName = string.Empty;
                if (currNode.Attributes == null) continue;
                // Keeps only named elements whose sAddr contains one of the four protocol markers
                // MBS, I3C, DNP or I5C, matched as substrings.
                if (currNode.Attributes["name"] == null || currNode.Attributes["sAddr"] == null
                    || (!(currNode.Attributes["sAddr"].Value.Contains("MBS")) && !(currNode.Attributes["sAddr"].Value.Contains("I3C"))
                    && !(currNode.Attributes["sAddr"].Value.Contains("DNP")) && !(currNode.Attributes["sAddr"].Value.Contains("I5C")))) continue;
                // XmlNode.SelectNodes returns ancestors in document order, outermost first, so
                // name parts are appended from LDevice downward.
                var parentElements = currNode.SelectNodes("ancestor::*");
                if (parentElements != null)
                {
                    foreach (XmlNode currParentNode in parentElements)
                    {
                        if (currParentNode.Attributes == null) break;

                        switch (currParentNode.Name)
                        {
                            case "LDevice":
                                // LDevice starts the name afresh from its inst plus '.',
                                // discarding anything gathered from outer elements.
                                if (currParentNode.Attributes["inst"] != null)
                                    tmpSignalName = string.Concat(currParentNode.Attributes["inst"].Value, '.');
                                break;

                            case "LN0":
                                if (currParentNode.Attributes["lnClass"] != null)
                                    tmpSignalName = tmpSignalName + currParentNode.Attributes["lnClass"].Value;
                                if (currParentNode.Attributes["inst"] != null)
                                    tmpSignalName = tmpSignalName + currParentNode.Attributes["inst"].Value;
                                tmpSignalName = tmpSignalName + ".";
                                break;

                            case "LN":
                                //Signal names in the form LDINST.LN0.abc.DO
                                if (currParentNode.Attributes["prefix"] != null)
                                    tmpSignalName = tmpSignalName + currParentNode.Attributes["prefix"].Value;
                                if (currParentNode.Attributes["lnClass"] != null)
                                    tmpSignalName = tmpSignalName + currParentNode.Attributes["lnClass"].Value;
                                if (currParentNode.Attributes["inst"] != null)
                                    tmpSignalName = tmpSignalName + currParentNode.Attributes["inst"].Value;
                                tmpSignalName = tmpSignalName + ".";
                                break;

                            // Each SDI, DAI or DOI ancestor adds its name and a dot. For example,
                            // LDevice "CTRL", LN "CSWI" inst "1", DOI "Pos" and a DAI "stVal"
                            // holding sAddr give "CTRL.CSWI1.Pos.stVal".
                            case "SDI":
                            case "DAI":
                            case "DOI":
                                if (currParentNode.Attributes["name"] != null)
                                    tmpSignalName = tmpSignalName + currParentNode.Attributes["name"].Value + ".";
                                break;
                            default:
                                break;
                        }
                    }
                    // Adding the DO name and DA name
                    tmpSignalName = tmpSignalName + currNode.Attributes["name"].Value;
                }

                // When no ancestors are returned, the name stays empty and the element is skipped.
                if (tmpSignalName != string.Empty)
                    retSignalList.Add(tmpSignalName);
            }
            return retSignalList;
        }
        #endregion
        #region EVENTS
        /// <summary>
        /// Callback shape for step-based progress, receiving the current step and the total number
        /// of steps.
        /// </summary>
        public delegate void ReportProgress(int currentStep, int totalSteps);
        #endregion
    }
}
