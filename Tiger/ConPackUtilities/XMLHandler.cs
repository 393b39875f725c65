using System;
using System.Collections.Generic;
using System.Xml;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// Contains methods for reading xml files - GetElementValue, GetAttributeValue, GetXMLFrag
    /// </summary>
    public class XMLHandler
    {

        /// <summary>
        /// This application gets the value of the attribute from the xml element
        /// </summary>
        /// <param name="xmlFrag"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetAttributeValue(string xmlFrag, string xPath)
        {
            // Only "/" separates path segments. A path like "elem/@attr" splits into ["elem",
            // "@attr"].
            string psplitter = "/";
            char[] pcharr = psplitter.ToCharArray();

            string[] pArray = null;

            string AttributeValue = "";
            string AttributeName = "";
            string newXPath = "";

            pArray = xPath.Split(pcharr);
            // Substring(1) drops the leading "@", so the attribute segment must carry exactly one
            // prefix character. "elem/@attr" gives AttributeName "attr". With three or more
            // segments AttributeName stays "", and the loop below recurses instead.
            if (pArray.Length == 2)
            {
                AttributeName = pArray[1].Substring(1);
            }

            else if (pArray.Length == 1)
            {
                AttributeName = pArray[0].Substring(1);
            }

            //Bug fix 84680 -Last character is missed while reading the XML.
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            // The reader owns the input, so closing xReader also closes xmlMsg.
            readerSettings.CloseInput = true;
            readerSettings.ConformanceLevel = ConformanceLevel.Fragment;
            readerSettings.IgnoreComments = true;

            XmlParserContext context =

            new XmlParserContext(null, null, null, XmlSpace.None);
            // Parses the string as element content, not as a whole document. The fragment may then
            // have several top-level elements and no XML declaration.
            XmlTextReader xmlMsg = new XmlTextReader(xmlFrag,

            XmlNodeType.Element, context);

            XmlReader xReader = XmlReader.Create(xmlMsg, readerSettings);


            // A single segment reads the attribute of the first element, and closes the reader
            // before returning.
            if (pArray.Length == 1)
            {
                xReader.MoveToContent();
                AttributeValue = xReader.GetAttribute(AttributeName);
                xReader.Close();
                return AttributeValue;
            }

            while (xReader.Read())
            {
                // Names are compared exactly, prefix included, so "ns:a" does not match "a". Only
                // the first element with a matching name counts.
                if (string.Compare(xReader.Name, pArray[0], StringComparison.InvariantCulture) == 0)
                {
                    // Two segments end the walk here. For longer paths the first segment is
                    // removed and the search repeats on the inner XML. "a/b/@c" matches a, then
                    // searches "b/@c" inside it.
                    if (AttributeName != "")
                    {
                        AttributeValue = xReader.GetAttribute(AttributeName);
                        break;
                    }

                    newXPath = string.Join(psplitter, pArray, 1, pArray.Length - 1);

                    // ReadInnerXml leaves out the matched element itself, so the remaining path
                    // must start at one of its children.
                    AttributeValue = GetAttributeValue(xReader.ReadInnerXml(), newXPath);
                    break;
                }
            }
            xReader.Close();
            // Returns "" when no element matches, and null when the element exists but has no such
            // attribute.
            return AttributeValue;
        }

        /// <summary>
        /// This function gets value from xElement node
        /// </summary>
        /// <param name="xmlFrag"></param>
        /// <param name="xPath"></param>
        /// <returns></returns>
        public static string GetElementValue(string xmlFrag, string xPath)
        {
            string psplitter = "/";
            char[] pcharr = psplitter.ToCharArray();

            string[] pArray = null;

            string value = "";

            string newXPath = "";

            // The first segment names the element. Any further segments are passed to
            // GetAttributeValue with that first segment removed.
            pArray = xPath.Split(pcharr);

            //Bug fix 84680 -Last character is missed while reading the XML.
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            readerSettings.CloseInput = true;
            readerSettings.ConformanceLevel = ConformanceLevel.Fragment;
            readerSettings.IgnoreComments = true;

            XmlParserContext context =

            new XmlParserContext(null, null, null, XmlSpace.None);
            XmlTextReader xmlMsg = new XmlTextReader(xmlFrag,

            XmlNodeType.Element, context);

            XmlReader xReader = XmlReader.Create(xmlMsg, readerSettings);

            while (xReader.Read())
            {
                if (string.Compare(xReader.Name, pArray[0], StringComparison.InvariantCulture) == 0)
                {
                    // A one-segment path returns the text content of the matched element.
                    if (pArray.Length == 1)
                    {
                        value = xReader.ReadElementContentAsString();
                        break;
                    }


                    newXPath = string.Join(psplitter, pArray, 1, pArray.Length - 1);
                    // Further segments are searched inside the element's inner XML, so "a/b/@c"
                    // reads attribute c of child b of a.
                    value = GetAttributeValue(xReader.ReadInnerXml(), newXPath);
                    break;
                }
            }
            xReader.Close();
            return value;
        }

        /// <summary>
        /// This function will give you XML fragment of type XML.
        /// </summary>
        /// <param name="xmlFilePath"></param>
        /// <param name="elementName"></param>
        /// <returns></returns>
        public static string GetXMLFrag(string xmlFilePath, string elementName)
        {
            // Stays "" when no element in the file has this exact name.
            string xmlFrag = "";
            //Bug fix 84680 -Last character is missed while reading the XML.
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            readerSettings.CloseInput = true;
            readerSettings.IgnoreComments = true;
            // Reads the file forward only, so only the first matching element in document order is
            // returned.
            XmlReader xReader = XmlReader.Create(xmlFilePath, readerSettings);
            while (xReader.Read())
            {
                if (string.Compare(xReader.Name, elementName, StringComparison.InvariantCulture) == 0)
                {
                    // ReadOuterXml includes the matched element's own start and end tags.
                    xmlFrag = xReader.ReadOuterXml();
                    break;
                }
            }
            xReader.Close();
            return xmlFrag;
        }

        public static string GetFirstXPathValue(string fileLocation, string xPath)
        {
            string value = "";
            XmlDocument doc = new XmlDocument();
            // No resolver, so external DTDs and entities are never fetched while loading.
            doc.XmlResolver = null;
            doc.Load(fileLocation);
            // Only the first node is read. The XPath is used as given, with no default-namespace
            // prefix added. The value stays "" when no node matches.
            XmlNode xmlNode = doc.SelectSingleNode(xPath);
            if (xmlNode != null)
                value = xmlNode.Value;
            doc = null;
            return value;
        }

        public static List<string> GetXPathValues(string fileLocation, string xPath)
        {
            // Values come from XmlNode.Value, so the path should select attributes or text nodes.
            // Element nodes give null entries.
            List<string> enumeratedList = new List<string>();
            XmlNodeList xmlList;
            XmlDocument doc = new XmlDocument();
            string pLocalString = "local";//for decoupling with PCM if these things are there
            string colonString = "";
            string nsUri = "";
            string xpathStr = xPath;

            doc.XmlResolver = null;
            doc.Load(fileLocation);

            //These 2 lines are required to set default namespace
            //For more information see the following link
            //http://msdn2.microsoft.com/en-us/library/ms256177.aspx
            string keyPrefixStr = null;
            if (doc != null)
            {
                XmlNamespaceManager pMnger = new XmlNamespaceManager(doc.NameTable);
                //Decoupling with PCM DLL -start
                System.Xml.XPath.XPathNavigator pNav = doc.DocumentElement.CreateNavigator();

                //if 0 than there would be an exception
                if (pNav.MoveToFirstNamespace())
                {
                    do
                    {
                        //Not adding the default namespaces for XPath. Hence donot remove the below line
                        if (!pNav.Name.StartsWith("xml"))
                        {
                            // An empty name is the default namespace. XPath 1.0 does not apply a
                            // default namespace to unprefixed names, so it is bound to the prefix
                            // "local", and unprefixed path steps get "local:" added below.
                            if (pNav.Name == "")
                            {
                                keyPrefixStr = pLocalString;
                                colonString = pLocalString;
                                colonString = colonString + ":";
                                nsUri = pNav.Value;
                            }
                            else
                                keyPrefixStr = pNav.Name;
                            // If the root declares no default namespace, colonString stays "" and
                            // the path below is left as it is.
                            pMnger.AddNamespace(keyPrefixStr, pNav.Value);
                        }
                    } while (pNav.MoveToNextNamespace());
                }

                //To support default namespace we need to add prefix to xpath
                if (!xPath.Contains(":"))
                {
                    string sArr = "/";
                    char[] carr = sArr.ToCharArray();
                    string[] eachXPathArr = null;
                    List<string> finalXPathArr = new List<string>();
                    eachXPathArr = xPath.Split(carr);

                    foreach (string curStr in eachXPathArr)
                    {
                        // Empty segments keep the "/" and "//" structure. Attributes, wildcards, node
                        // tests and "."/".." steps are not prefixed. "//a/@b" becomes "//local:a/@b".
                        if (string.IsNullOrEmpty(curStr))
                            finalXPathArr.Add(curStr);
                        else if (curStr.StartsWith("@"))
                            finalXPathArr.Add(curStr);
                        else if (curStr.StartsWith("*") || curStr.StartsWith(".") || curStr.StartsWith("text()") || curStr.StartsWith("node()"))
                            finalXPathArr.Add(curStr);
                        else
                            finalXPathArr.Add(colonString + curStr);
                    }
                    // finalXPathArr always has exactly one entry per split segment, so joining
                    // eachXPathArr.Length items uses all of them.
                    xpathStr = string.Join(sArr, finalXPathArr.ToArray(), 0, eachXPathArr.Length);
                }
                //Decoupling with PCM DLL -End
                //Spinning to the first node and getting the values
                xmlList = doc.DocumentElement.SelectNodes(xpathStr, pMnger);

                foreach (XmlNode item in xmlList)
                {
                    enumeratedList.Add(item.Value);
                }

                xmlList = null;
                doc = null;
            }
            else
                return null;

            return enumeratedList;
        }

        /// <summary>
        /// Same namespace handling as GetXPathValues, but returns the nodes themselves. The file is
        /// loaded again on every call.
        /// </summary>
        public static XmlNodeList GetXPathNodes(string fileLocation, string xPath)
        {
            XmlDocument doc = new XmlDocument();
            string pLocalString = "local";//for decoupling with PCM if these things are there
            string colonString = "";
            string nsUri = "";
            doc.XmlResolver = null;
            doc.Load(fileLocation);
            string xpathStr = xPath;
            //These 2 lines are required to set default namespace
            //For more information see the following link
            //http://msdn2.microsoft.com/en-us/library/ms256177.aspx
            string keyPrefixStr = null;
            if (doc != null)
            {
                XmlNamespaceManager pMnger = new XmlNamespaceManager(doc.NameTable);
                //Decoupling with PCM DLL -start

                System.Xml.XPath.XPathNavigator pNav = doc.DocumentElement.CreateNavigator();
                //if 0 than there would be an exception
                if (pNav.MoveToFirstNamespace())
                {
                    do
                    {
                        //Not adding the default namespaces for XPath. Hence donot remove the below line
                        if (!pNav.Name.StartsWith("xml"))
                        {
                            if (pNav.Name == "")
                            {
                                keyPrefixStr = pLocalString;
                                colonString = pLocalString;
                                colonString = colonString + ":";
                                nsUri = pNav.Value;
                            }
                            else
                                keyPrefixStr = pNav.Name;
                            pMnger.AddNamespace(keyPrefixStr, pNav.Value);
                        }
                    } while (pNav.MoveToNextNamespace());
                }

                //To support default namespace we need to add prefix to xpath
                if (!xPath.Contains(":"))
                {
                    string sArr = "/";
                    char[] carr = sArr.ToCharArray();
                    string[] eachXPathArr = null;
                    List<string> finalXPathArr = new List<string>();
                    eachXPathArr = xPath.Split(carr);

                    foreach (string curStr in eachXPathArr)
                    {

                        if (string.IsNullOrEmpty(curStr))
                            finalXPathArr.Add(curStr);
                        else if (curStr.StartsWith("@"))
                            finalXPathArr.Add(curStr);
                        else if (curStr.StartsWith("*") || curStr.StartsWith(".") || curStr.StartsWith("text()") || curStr.StartsWith("node()"))
                            finalXPathArr.Add(curStr);
                        else
                            finalXPathArr.Add(colonString + curStr);
                    }

                    xpathStr = string.Join(sArr, finalXPathArr.ToArray(), 0, eachXPathArr.Length);
                }
                //Decoupling with PCM DLL -End

                //Bug fix 80899-To support '!' operator in xml file
                if (xpathStr.Contains("!"))
                    xpathStr = xpathStr.Replace("!=", "\u0001").Replace("!", "not").Replace("\u0001", "!=");

                //Spinning to the first node and getting the values
                return doc.DocumentElement.SelectNodes(xpathStr, pMnger);
            }
            else
                return null;
        }

        /// <summary>
        /// Overload for a document that is already loaded. Namespaces are still taken from its root
        /// element only.
        /// </summary>
        public static XmlNodeList GetXPathNodes(XmlDocument xDoc, string xPath)
        {
            string pLocalString = "local";//for decoupling with PCM if these things are there
            string colonString = "";
            string nsUri = "";
            //These 2 lines are required to set default namespace
            //For more information see the following link
            //http://msdn2.microsoft.com/en-us/library/ms256177.aspx
            string keyPrefixStr = null;
            // A null document returns null instead of a node list.
            if (xDoc != null)
            {
                XmlNamespaceManager pMnger = new XmlNamespaceManager(xDoc.NameTable);
                //Decoupling with PCM DLL -start
                System.Xml.XPath.XPathNavigator pNav = xDoc.DocumentElement.CreateNavigator();

                //if 0 than there would be an exception
                if (pNav.MoveToFirstNamespace())
                {
                    do
                    {
                        //Not adding the default namespaces for XPath. Hence donot remove the below line
                        if (!pNav.Name.StartsWith("xml"))
                        {
                            if (pNav.Name == "")
                            {
                                keyPrefixStr = pLocalString;
                                colonString = pLocalString;
                                colonString = colonString + ":";
                                nsUri = pNav.Value;
                            }
                            else
                                keyPrefixStr = pNav.Name;
                            pMnger.AddNamespace(keyPrefixStr, pNav.Value);
                        }
                    } while (pNav.MoveToNextNamespace());
                }

                // Stays as given when it contains a colon or the root has no default namespace.
                string xpathStr = xPath;

                //To support default namespace we need to add prefix to xpath
                if (!xPath.Contains(":"))
                {
                    string sArr = "/";
                    char[] carr = sArr.ToCharArray();
                    string[] eachXPathArr = null;
                    List<string> finalXPathArr = new List<string>();
                    eachXPathArr = xPath.Split(carr);

                    foreach (string curStr in eachXPathArr)
                    {

                        if (string.IsNullOrEmpty(curStr))
                            finalXPathArr.Add(curStr);
                        else if (curStr.StartsWith("@"))
                            finalXPathArr.Add(curStr);
                        else if (curStr.StartsWith("*") || curStr.StartsWith(".") || curStr.StartsWith("text()") || curStr.StartsWith("node()"))
                            finalXPathArr.Add(curStr);
                        else
                            finalXPathArr.Add(colonString + curStr);
                    }

                    xpathStr = string.Join(sArr, finalXPathArr.ToArray(), 0, eachXPathArr.Length);
                }
                //Decoupling with PCM DLL -End

                //Bug fix 80899-To support '!' operator in xml file
                if (xpathStr.Contains("!"))
                    xpathStr = xpathStr.Replace("!=", "\u0001").Replace("!", "not").Replace("\u0001", "!=");

                //Spinning to the first node and getting the values
                return xDoc.DocumentElement.SelectNodes(xpathStr, pMnger);
            }
            else
                return null;
        }
    }
}
