/*
 * Static helpers for reading and adjusting XML configuration data. The fragment readers follow a
 * slash-separated path with a forward-only reader and call themselves on the matched element's
 * inner XML for each further step. GetElementValue hands off to GetAttributeValue when the path
 * ends in an attribute. The XPath helpers register the root element's namespaces, with the default
 * one under the prefix "local", and prefix unqualified steps so plain paths match namespaced
 * files. They also translate "!" and "&&" into XPath words. Other helpers remove comment nodes and
 * move a named IED node to the front. No state is shared, since each call builds its own reader or
 * uses the document passed in.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using System.IO;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    /// <summary>
    /// All members are static, and every reader created by a method is closed before that method
    /// returns a value.
    /// </summary>
    public class XMLHandler
    {
        /// <summary>
        /// Gets the attribute value for a previously known XML fragment
        /// </summary>
        public static string GetAttributeValue(string xmlFrag, string xPath)
        {
            // The path is split on "/" and a leading "@" is stripped from the attribute part;
            // "IED/@name" gives ["IED","@name"] and attribute "name".
            string delimStr = "/";
            char[] delimiter = delimStr.ToCharArray();
            string[] path = null;
            string returnValue = "";
            string attribute = "";
            string absXPath = "";
            string values = "";
            path = xPath.Split(delimiter);
            // Paths of three or more parts leave the attribute empty, so the loop below recurses:
            // "A/B/@c" matches A and then looks up "B/@c" in A's inner XML.
            if (path.Length == 2)
            {
                attribute = path[1].Substring(1);
            }
            else if (path.Length == 1)
            {
                attribute = path[0].Substring(1);
            }
            XmlReaderSettings ximSet = new XmlReaderSettings();
            ximSet.CloseInput = true;
            // Fragment conformance lets the reader accept several top-level elements, which is
            // what ReadInnerXml returns for the recursive calls.
            ximSet.ConformanceLevel = ConformanceLevel.Fragment;
            ximSet.IgnoreComments = true;
            XmlParserContext ctx = new XmlParserContext(null, null, null, XmlSpace.None);
            XmlTextReader txtReader = new XmlTextReader(xmlFrag, XmlNodeType.Element, ctx);
            XmlReader xmlIM = XmlReader.Create(txtReader, ximSet);
            // With a one-part path such as "@id", the attribute is read from the first element.
            if (path.Length == 1)
            {
                xmlIM.MoveToContent();
                returnValue = xmlIM.GetAttribute(attribute);
                xmlIM.Close();
                return returnValue;
            }
            while (xmlIM.Read())
            {
                // Names are compared exactly and include any prefix; only the first matching
                // element is used, and with no match the result stays "".
                if (string.Compare(xmlIM.Name, path[0], StringComparison.InvariantCulture) == 0)
                {
                    if (attribute != "")
                    {
                        // GetAttribute returns null when the matched element lacks the attribute,
                        // so callers can receive null as well as "".
                        returnValue = xmlIM.GetAttribute(attribute);
                        break;
                    }
                    else
                    {
                        absXPath = string.Join(delimStr, path, 1, path.Length - 1);
                        // The remaining path steps are joined again with "/" and resolved inside
                        // the matched element's inner XML.
                        returnValue = GetAttributeValue(xmlIM.ReadInnerXml(), absXPath);
                        break;
                    }
                }
            }
            xmlIM.Close();
            return returnValue;
        }

        /// <summary>
        /// Gets the Element value ( for end element not attribute ) for a previously known XML fragment
        /// </summary>
        public static string GetElementValue(string xmlFrag, string xPath)
        {
            string delimStr = "/";
            char[] delimiter = delimStr.ToCharArray();
            string[] path = null;
            string returnValue = "";
            string absXPath = "";
            // Each "/" step selects the first element with that qualified name at any depth of the
            // current fragment; the last step either names the element whose text is wanted or is
            // an attribute.
            path = xPath.Split(delimiter);
            XmlReaderSettings ximSet = new XmlReaderSettings();
            ximSet.CloseInput = true;
            ximSet.ConformanceLevel = ConformanceLevel.Fragment;
            ximSet.IgnoreComments = true;
            XmlParserContext ctx = new XmlParserContext(null, null, null, XmlSpace.None);
            XmlTextReader txtReader = new XmlTextReader(xmlFrag, XmlNodeType.Element, ctx);
            XmlReader xmlIM = XmlReader.Create(txtReader, ximSet);
            while (xmlIM.Read())
            {
                // The first element whose name equals the current step is used; when no element
                // matches, "" is returned.
                if (string.Compare(xmlIM.Name, path[0], StringComparison.InvariantCulture) == 0)
                {
                    // ReadElementContentAsString expects simple text content, so an element that
                    // still has child elements makes it throw.
                    if (path.Length == 1)
                    {
                        // Value of an element node is empty in XmlReader, so the text content is
                        // read from the element itself.
                        returnValue = xmlIM.ReadElementContentAsString();
                        break;
                    }
                    else
                    {
                        // Deeper paths ending in an attribute are handed to GetAttributeValue;
                        // other paths recurse into the inner XML for the element text.
                        absXPath = string.Join(delimStr, path, 1, path.Length - 1);
                        // Example: "A/B/@c" matches A, then "B/@c" goes to GetAttributeValue on
                        // A's inner XML; "A/B" instead recurses here and returns B's text.
                        if (path[path.Length - 1].StartsWith("@"))
                            returnValue = GetAttributeValue(xmlIM.ReadInnerXml(), absXPath);
                        else
                            returnValue = GetElementValue(xmlIM.ReadInnerXml(), absXPath);
                        break;
                    }
                }

            }
            xmlIM.Close();
            return returnValue;
        }

        /// <summary>
        /// Get the outer XML string for a given element within an XML document
        /// </summary>
        /// <param name="xmlFilePath"></param>
        /// <param name="elementName"></param>
        /// <returns></returns>
        public static string GetXMLFrag(string xmlFilePath , string elementName)
        {
            // Returns the outer XML of the first element with the given qualified name, including
            // its children, or "" when there is none; the file must exist and be well-formed up to
            // that element.
            string fragment = "";
            XmlReaderSettings ximSet = new XmlReaderSettings();
            ximSet.CloseInput = true;
            ximSet.IgnoreComments = true;
            XmlReader xmlIM = XmlReader.Create(xmlFilePath, ximSet);
            while (xmlIM.Read())
            {
                if (string.Compare(xmlIM.Name, elementName, StringComparison.InvariantCulture) == 0)
                {
                    fragment = xmlIM.ReadOuterXml();
                    break;
                }
            }
            xmlIM.Close();
            return fragment;
        }

        /// <summary>
        /// No namespace manager is used, so in a file with a default namespace, unprefixed steps
        /// match nothing and "" is returned.
        /// </summary>
        public static string GetFirstXPathValue(string fileLocation, string xPath)
        {
            string retVal = "";
            XmlNode node;
            XmlDocument doc = new XmlDocument();
            doc.Load(fileLocation);
            // The value stays "" when nothing matches.
            node = doc.SelectSingleNode(xPath);
            if (node != null)
                retVal = node.Value;
            doc = null;
            return retVal;
        }

        /// <summary>
        /// Returns the Value of every selected node, in document order, which is null for element
        /// nodes; an empty list means nothing matched.
        /// </summary>
        public static List<string> GetXPathValues(string fileLocation, string xPath)
        {
            List<string> retVals = new List<string>();
            XmlNodeList list;
            XmlDocument doc = new XmlDocument();
            string defaultNsPrefix = "local";
            string nsPrefix = "";
            string nsName = "";
            string localXpath = xPath;
            doc.Load(fileLocation);
            string prefix = null;
            if (doc != null)
            {
                XmlNamespaceManager nsMgr = new XmlNamespaceManager(doc.NameTable);
                XPathNavigator nav = doc.DocumentElement.CreateNavigator();

                // Namespace nodes are walked on the root element; names starting with "xml" are
                // skipped so the built-in xml namespace is not registered again.
                if (nav.MoveToFirstNamespace())
                {
                    do
                    {
                        if (!nav.Name.StartsWith("xml"))
                        {
                            // The default namespace has an empty name; it is registered as
                            // "local", and only then do unprefixed steps get "local:" in front.
                            if (nav.Name == "")
                            {
                                prefix = defaultNsPrefix;
                                nsPrefix = defaultNsPrefix;
                                nsPrefix += ":";
                                nsName = nav.Value;
                            }
                            else
                                prefix = nav.Name;
                            nsMgr.AddNamespace(prefix, nav.Value);
                        }

                    } while (nav.MoveToNextNamespace());
                }

                // Paths that already contain a colon anywhere are used as given; otherwise
                // "/SCL/IED/@name" in a default-namespace file becomes
                // "/local:SCL/local:IED/@name".
                if (!xPath.Contains(":"))
                {
                    string delimStr = "/";
                    char[] delimiter = delimStr.ToCharArray();
                    string[] path = null;
                    List<string> tmpPath = new List<string>();
                    path = xPath.Split(delimiter);
                    foreach (string dir in path)
                    {
                        // Empty steps keep leading "/" and "//" intact; attribute, wildcard,
                        // node test and "."/".." steps must not get a prefix.
                        if (dir.StartsWith(".") || dir.StartsWith("text()") || dir.StartsWith("node()"))
                            tmpPath.Add(dir);
                        else if (string.IsNullOrEmpty(dir))
                            tmpPath.Add(dir);
                        else if (dir.StartsWith("@"))
                            tmpPath.Add(dir);
                        else if (dir.StartsWith("*"))
                            tmpPath.Add(dir);
                        else
                            tmpPath.Add(nsPrefix + dir);
                    }
                    // All split parts are joined back, so a document without a default namespace
                    // keeps the path unchanged.
                    localXpath = string.Join(delimStr, tmpPath.ToArray(), 0, path.Length);
                }
                // Selection starts at the root element, so relative paths are resolved from there.
                list = doc.DocumentElement.SelectNodes(localXpath, nsMgr);
                foreach (XmlNode node in list)
                {
                    retVals.Add(node.Value);
                }

                list = null;
                doc = null;
            }
            else
                return null;
            return retVals;
        }

        /// <summary>
        /// Loads the file and returns all nodes matching the path after the same namespace and
        /// prefix handling as GetXPathValues, plus the operator translation below.
        /// </summary>
        public static XmlNodeList GetXPathNodes(string fileLocation, string xPath)
        {
            XmlDocument doc = new XmlDocument();
            string defaultNsPrefix = "local";
            string nsPrefix = "";
            string nsName = "";
            doc.Load(fileLocation);
            string prefix = null;
            if (doc != null)
            {
                XmlNamespaceManager nsMgr = new XmlNamespaceManager(doc.NameTable);
                XPathNavigator nav = doc.DocumentElement.CreateNavigator();

                if (nav.MoveToFirstNamespace())
                {
                    do
                    {
                        if (!nav.Name.StartsWith("xml"))
                        {
                            if (nav.Name == "")
                            {
                                prefix = defaultNsPrefix;
                                nsPrefix = defaultNsPrefix;
                                nsPrefix += ":";
                                nsName = nav.Value;
                            }
                            else
                                prefix = nav.Name;
                            nsMgr.AddNamespace(prefix, nav.Value);
                        }

                    } while (nav.MoveToNextNamespace());
                }
                string localXPath = xPath;
                // Only a path without any colon is rewritten with the "local:" prefix; a
                // registered prefix must be written out by the caller.
                if (! xPath.Contains(":"))
                {
                    string delimStr = "/";
                    char[] delimiter = delimStr.ToCharArray();
                    string[] path = null;
                    List<string> tmpPath = new List<string>();
                    path = xPath.Split(delimiter);
                    foreach (string dir in path)
                    {
                        if (dir.StartsWith(".") || dir.StartsWith("text()") || dir.StartsWith("node()"))
                            tmpPath.Add(dir);
                        else if (string.IsNullOrEmpty(dir))
                            tmpPath.Add(dir);
                        else if (dir.StartsWith("@"))
                            tmpPath.Add(dir);
                        else if (dir.StartsWith("*"))
                            tmpPath.Add(dir);
                        else
                            tmpPath.Add(nsPrefix + dir);
                    }
                    localXPath = string.Join(delimStr, tmpPath.ToArray(), 0, path.Length);
                }
                //Support for SCD file
                if (localXPath.Contains( "!" ))
                {
                    // "!=" is kept; any other "!" becomes the XPath not function.
                    localXPath = localXPath.Replace("!=", "\u0001").Replace("!", "not").Replace("\u0001", "!=");
                }
                else if(localXPath.Contains( "&&" ))
                {
                    // The "&&" replacement runs only when the path contains no "!", so "!(@a) &&
                    // @b" keeps its "&&"; "@a='1' && @b='2'" becomes "@a='1' and @b='2'".
                    localXPath = localXPath.Replace("&&","and");
                }

                return doc.DocumentElement.SelectNodes(localXPath, nsMgr);
            }
            else
                return null;

        }

        /// <summary>
        /// Works on an already loaded document and returns the first match or null; a null document
        /// also returns null.
        /// </summary>
        public static XmlNode GetXPathNode(XmlDocument xDoc, string xPath)
        {
            string defaultNsPrefix = "local";
            string nsPrefix = "";
            string nsName = "";
            if (xDoc != null)
            {
                XmlNamespaceManager nsMgr = new XmlNamespaceManager(xDoc.NameTable);
                XPathNavigator nav = xDoc.DocumentElement.CreateNavigator();

                if (nav.MoveToFirstNamespace())
                {
                    do
                    {
                        if (!nav.Name.StartsWith("xml"))
                        {
                            // The default namespace, which has an empty name, is stored under
                            // "local" just as in the file-based helpers.
                            string prefix;
                            if (nav.Name == "")
                            {
                                prefix = defaultNsPrefix;
                                nsPrefix = defaultNsPrefix;
                                nsPrefix += ":";
                                nsName = nav.Value;
                            }
                            else
                                prefix = nav.Name;
                            nsMgr.AddNamespace(prefix, nav.Value);
                        }

                    } while (nav.MoveToNextNamespace());
                }
                string localXPath = xPath;
                if (!xPath.Contains(":"))
                {
                    string delimStr = "/";
                    char[] delimiter = delimStr.ToCharArray();
                    string[] path = null;
                    List<string> tmpPath = new List<string>();
                    path = xPath.Split(delimiter);
                    foreach (string dir in path)
                    {
                        if (dir.StartsWith(".") || dir.StartsWith("text()") || dir.StartsWith("node()"))
                            tmpPath.Add(dir);
                        else if (string.IsNullOrEmpty(dir))
                            tmpPath.Add(dir);
                        else if (dir.StartsWith("@"))
                            tmpPath.Add(dir);
                        else if (dir.StartsWith("*"))
                            tmpPath.Add(dir);
                        else
                            tmpPath.Add(nsPrefix+dir);
                    }
                    localXPath = string.Join(delimStr, tmpPath.ToArray(),0, path.Length);
                }
                //Support for SCD file
                if (localXPath.Contains( "!" ))
                {
                    // The same translation as in the file-based helper: "!(@a)" becomes "not(@a)",
                    // while "@a!='x'" is kept.
                    localXPath = localXPath.Replace("!=", "\u0001").Replace("!", "not").Replace("\u0001", "!=");
                }
                else if(localXPath.Contains( "&&" ))
                {
                    localXPath = localXPath.Replace("&&","and");
                }
                // SelectSingleNode gives the first match in document order, or null when nothing
                // matches.
                return xDoc.DocumentElement.SelectSingleNode(localXPath, nsMgr);
            }
            else
                return null;

        }

        /// <summary>
        /// Returns every match in the given document after the same namespace, prefix and operator
        /// handling; returns null for a null document.
        /// </summary>
        public static XmlNodeList GetXPathNodes(XmlDocument xDoc, string xPath)
        {
            string defaultNsPrefix = "local";
            string nsPrefix = "";
            string nsName = "";
            if (xDoc != null)
            {
                XmlNamespaceManager nsMgr = new XmlNamespaceManager(xDoc.NameTable);
                XPathNavigator nav = xDoc.DocumentElement.CreateNavigator();

                if (nav.MoveToFirstNamespace())
                {
                    do
                    {
                        if (!nav.Name.StartsWith("xml"))
                        {
                            string prefix;
                            if (nav.Name == "")
                            {
                                prefix = defaultNsPrefix;
                                nsPrefix = defaultNsPrefix;
                                nsPrefix += ":";
                                nsName = nav.Value;
                            }
                            else
                                prefix = nav.Name;
                            nsMgr.AddNamespace(prefix, nav.Value);
                        }

                    } while (nav.MoveToNextNamespace());
                }
                string localXPath = xPath;
                if (!xPath.Contains(":"))
                {
                    string delimStr = "/";
                    char[] delimiter = delimStr.ToCharArray();
                    string[] path = null;
                    List<string> tmpPath = new List<string>();
                    path = xPath.Split(delimiter);
                    foreach (string dir in path)
                    {
                        if (dir.StartsWith(".") || dir.StartsWith("text()") || dir.StartsWith("node()"))
                            tmpPath.Add(dir);
                        else if (string.IsNullOrEmpty(dir))
                            tmpPath.Add(dir);
                        else if (dir.StartsWith("@"))
                            tmpPath.Add(dir);
                        else if (dir.StartsWith("*"))
                            tmpPath.Add(dir);
                        else
                            tmpPath.Add(nsPrefix+dir);
                    }
                    localXPath = string.Join(delimStr, tmpPath.ToArray(), 0, path.Length);
                }
                //Support for SCD file
                if (localXPath.Contains( "!" ))
                {
                    // A path with both "!" and "&&" gets only the "!" translation, because the
                    // checks are exclusive.
                    localXPath = localXPath.Replace("!=", "\u0001").Replace("!", "not").Replace("\u0001", "!=");
                }
                else if(localXPath.Contains( "&&" ))
                {
                    localXPath = localXPath.Replace("&&","and");
                }
                return xDoc.DocumentElement.SelectNodes(localXPath, nsMgr);
            }
            else
                return null;

        }

        /// <summary>
        /// Comments are collected during the loop and removed afterwards, so the live child list is
        /// not changed while it is being enumerated; child nodes at any depth are handled
        /// recursively.
        /// </summary>
        public static void RemoveComments(ref XmlDocument xDoc)
        {
            List<XmlNode> commentNodes = new List<XmlNode>();

            foreach (XmlNode node in xDoc.ChildNodes)
            {
                // A comment node never has child nodes, so testing for children first does not
                // hide any comment from the else branch.
                if (node.HasChildNodes)
                {
                    RecurceRemoveComments(node);
                }
                else if (node.NodeType == XmlNodeType.Comment)
                    commentNodes.Add(node);
            }

            foreach (XmlNode node in commentNodes)
            {
                xDoc.RemoveChild(node);
            }
        }

        /// <summary>
        /// Removes comment children of one node in the same two passes, recursing first into each
        /// child that has its own children.
        /// </summary>
        private static void RecurceRemoveComments( XmlNode parentNode)
        {
            List<XmlNode> commentNodes = new List<XmlNode>();
            foreach (XmlNode node in parentNode.ChildNodes)
            {
                if (node.HasChildNodes)
                    RecurceRemoveComments(node);
                else if (node.NodeType == XmlNodeType.Comment)
                    commentNodes.Add(node);
            }

            foreach (XmlNode node in commentNodes)
            {
                parentNode.RemoveChild(node);
            }

        }

        /// <summary>
        /// The root namespace is registered as "DefaultNS", so icdNode must use that prefix for
        /// elements of a namespaced document.
        /// </summary>
        public static XmlNode GetXMLNode(XmlDocument xmlDoc, string icdNode, string technicalKey)
        {
            XmlNamespaceManager xnm;
            XmlNode newNode = null;
            XmlNode refNode = null;
            xnm = new XmlNamespaceManager(xmlDoc.NameTable);
            xnm.AddNamespace("DefaultNS", xmlDoc.DocumentElement.NamespaceURI);
            XmlNodeList lst = xmlDoc.DocumentElement.SelectNodes(icdNode, xnm);

            // Marks that the first selected node has been stored as the reference node for the
            // move below.
            int firstCheck = 0;

            foreach (XmlNode nd in lst)
            {
                if (firstCheck != 1)
                {
                    firstCheck = 1;
                    refNode = nd;
                }
                // Only IED nodes whose name attribute equals the key are matched; the first one
                // found ends the loop.
                if (nd.Name == "IED" && nd.Attributes["name"].Value.Equals(technicalKey))
                {
                    newNode = nd;
                    // When the matched IED already is the first selected node, it stays in place
                    // and is returned.
                    if (refNode.Attributes["name"].Value.Equals(technicalKey))
                    {
                        break;
                    }
                    // InsertBefore moves the existing node out of its old position; for list [a,
                    // b] and key "b", b is placed before a and returned. The reference node must
                    // be a direct child of the root element.
                    xmlDoc.DocumentElement.InsertBefore(newNode, refNode);

                    break;
                }

            }

            // Null means no IED with the given name was among the selected nodes.
            return newNode;
        }
    }
}
