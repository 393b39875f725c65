using System;
using System.Xml;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Xml.XPath;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.CDS
{
	public class XMLHandler
	{
		/// <summary>
		///		Get the value of an XML attribute given XML and an XPath.
		/// </summary>
		/// <param name="xmlFrag">The XML fragment to search.</param>
		/// <param name="xPath">The absolute Xpath to search in the XML. This Xpath should be of the Form '/Element/Element/@Attribute'.</param>
		/// <returns>The value  of the node found. It will be an 'Empty' string if Not found</returns>
		public static string GetAttributeValue(string xmlFrag, string xPath)
		{
			string xPathDelimiter = "/";
			char[] splitchr = xPathDelimiter.ToCharArray();
			string[] wk=null;
			string elementValue = "";
			string attrName = "",strSkipAttXPath="";

			
			// A leading slash yields an empty first part, so "/@id" splits into two parts: "" and
			// "@id".
			wk= xPath.Split(splitchr);
			if(wk.Length ==2)
			{
				// Drops the first character, assumed to be '@'; a segment without it loses a real
				// letter.
				attrName = wk[1].Substring(1);
			}
			else if(wk.Length ==1)
			{
				attrName = wk[0].Substring(1);
			}
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.CloseInput = true;
			settings.ConformanceLevel = ConformanceLevel.Fragment;
			settings.IgnoreComments = true;
			XmlParserContext context = new XmlParserContext(null, null, null, XmlSpace.None);
			// The string is parsed as element content, so a fragment may have several top-level
			// elements.
			XmlTextReader reader = new XmlTextReader(xmlFrag, XmlNodeType.Element, context);
			// No resolver is set, so external DTDs and entities are not fetched.
			reader.XmlResolver = null;
			XmlReader m_xmlReader =XmlReader.Create(reader, settings);

			// A single segment reads the attribute of the first element.
			if( wk.Length == 1)
			{
				m_xmlReader.MoveToContent();
				elementValue = m_xmlReader.GetAttribute(attrName);
				m_xmlReader.Close();
				return elementValue;
			}
			// Only the first element whose name matches the first segment is used; later matches
			// are ignored.
			while (m_xmlReader.Read()) 
			{
				if (string.Compare(m_xmlReader.Name, wk[0], StringComparison.InvariantCulture) == 0)
				{
					// attrName is set only for paths of one or two segments; longer paths recurse
					// on the inner XML with the first segment removed.
					if( attrName != "" )
					{
						elementValue = m_xmlReader.GetAttribute(attrName);
						break;
					}
					// For "A/B/@c", this gives "B/@c", searched within the inner XML of A.
					strSkipAttXPath = string.Join(xPathDelimiter, wk, 1, wk.Length - 1);
					elementValue = XMLHandler.GetAttributeValue(m_xmlReader.ReadInnerXml(), strSkipAttXPath);
					break;
				}
			}
			m_xmlReader.Close();
			return elementValue;
		}

		/// <summary>
		///		Get the value of an XML element (first instance) given XML and an XPath.
		/// </summary>
		/// <param name="xmlFrag">The XML fragment to search.</param>
		/// <param name="xPath">The absolute Xpath to search in the XML. This Xpath should be of the Form '/Element/Element'.</param>
		/// <returns>The value  of the node found. It will be an 'Empty' string if Not found</returns>
		public static string GetElementValue(string xmlFrag, string xPath)
		{
			string xPathDelimiter = "/";
			char[] splitchr = xPathDelimiter.ToCharArray();
			string[] wk=null;
			string elementValue = "";
			string xPath1="";
			
			wk= xPath.Split(splitchr);
			
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.CloseInput = true;
			settings.ConformanceLevel = ConformanceLevel.Fragment;
			settings.IgnoreComments = true;
			XmlParserContext context = new XmlParserContext(null, null, null, XmlSpace.None);
			XmlTextReader reader = new XmlTextReader(xmlFrag, XmlNodeType.Element, context);
			reader.XmlResolver = null;
			XmlReader m_xmlReader = XmlReader.Create(reader, settings);
			while (m_xmlReader.Read())
			{
				if (string.Compare(m_xmlReader.Name, wk[0], StringComparison.InvariantCulture) == 0)
				{
					if (wk.Length == 1)
					{
						// Value of an element node is empty; the text lies in its child text node,
						// so it is read from the element itself.
						elementValue = m_xmlReader.ReadElementContentAsString();
						break;
					}
					xPath1 = string.Join(xPathDelimiter, wk, 1, wk.Length - 1);
					// The rest of the path is handed to the attribute lookup, so only paths ending
					// in an attribute give a value.
					elementValue = XMLHandler.GetAttributeValue(m_xmlReader.ReadInnerXml(), xPath1);
					break;
				}
			}
			m_xmlReader.Close();
			return elementValue;
		}

		/// <summary>
		///		Get the whole XML fragment(tree) given an Element Name
		/// </summary>
		/// <param name="xmlFilePath">The file name of the XML. It can be with the full location, relative(from .EXE) path or only the .XML file name( When .XML and .EXE are in the same Directory).</param>
		/// <param name="elementName">The name of the element for which the fragment is required. </param>
		/// <returns>The Fragment of the XML</returns>
		public static string GetXMLFrag(string xmlFilePath, string elementName)
		{
			string xmlFrag = "";
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.CloseInput = true;
			settings.IgnoreComments = true;
			XmlReader m_xmlReader = XmlReader.Create(xmlFilePath, settings);
			while (m_xmlReader.Read()) 
			{
				if (string.Compare(m_xmlReader.Name, elementName, StringComparison.InvariantCulture) == 0)
				{
					// ReadOuterXml returns the element with its own tags; it returns "" when no
					// element has that name.
					xmlFrag = m_xmlReader.ReadOuterXml();
					break;
				}
			}
			m_xmlReader.Close();
			return xmlFrag;
		}
		/// <summary>
		///		Return the first matching element/attribute for the provided XPath
		/// </summary>
		/// <param name="fileLocation">The file name of the XML. It can be with the full location, relative(from .EXE) path or only the .XML file name( When .XML and .EXE are in the same Directory).</param>
		/// <param name="xPath">XPath string</param>
		/// <returns>string</returns>
		public static string GetFirstXPathValue(string fileLocation, string xPath)
		{
			string retVal = "";
			XmlNode node;
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.Load(fileLocation);
			node = xmlDoc.SelectSingleNode(xPath);
			// Stays "" when nothing matches; for an element node Value is null.
			if (node != null)
				retVal = node.Value;
			xmlDoc = null;
			return retVal;
		}
		/// <summary>
		///		Return all matching element/attribute for the provided XPath
		/// </summary>
		/// <param name="fileLocation">The file name of the XML. It can be with the full location, relative(from .EXE) path or only the .XML file name( When .XML and .EXE are in the same Directory).</param>
		/// <param name="xPath">XPath string</param>
		/// <returns>list of strings</returns>
		public static System.Collections.Generic.List<string> GetXPathValues(string fileLocation, string xPath)
		{
			System.Collections.Generic.List<string> retVal = new System.Collections.Generic.List<string>();
			XmlNodeList nodes;
			XmlDocument xmlDoc = new XmlDocument();
			string colon = "local"; 
			string colon_arg = "";
			string xPath1 = xPath;
			xmlDoc.Load(fileLocation);
			string temp_name = null;
			if (xmlDoc != null)
			{
				XmlNamespaceManager namespaceManager = new XmlNamespaceManager(xmlDoc.NameTable);
				XPathNavigator nav = xmlDoc.DocumentElement.CreateNavigator();
				if (nav.MoveToFirstNamespace())
				{
					do
					{
						// Skips the reserved xml prefix; any other prefix starting with "xml" is
						// also skipped.
						if (!nav.Name.StartsWith("xml"))
						{
							// The default namespace has an empty name and gets the prefix "local",
							// because XPath 1.0 cannot match unprefixed names against a default
							// namespace.
							if (nav.Name == "")
							{
								temp_name = colon;
								colon_arg = colon + ":";
							}
							else
							{
								temp_name = nav.Name;
							}
							namespaceManager.AddNamespace(temp_name, nav.Value);
						}
					}
					while (nav.MoveToNextNamespace());
				}
				// A path with any colon is taken as already prefixed and left as given.
				if (!xPath.Contains(":"))
				{
					string xPathDelimiter = "/";
					char[] splitchr = xPathDelimiter.ToCharArray();
					string[] wk = null;
					ArrayList sTemp = new ArrayList();
					wk = xPath.Split(splitchr);
					foreach (string s in wk)
					{
						if (string.IsNullOrEmpty(s))
						{
							sTemp.Add(s);
						}
						else if (s.StartsWith("@"))
						{
							sTemp.Add(s);
						}
						else if (s.StartsWith("*") || s.StartsWith(".") || s.StartsWith("text()") || s.StartsWith("node()"))
						{
							sTemp.Add(s);
						}
						else
						{
							// colon_arg is empty unless a default namespace was declared, so
							// without one, steps stay unprefixed.
							sTemp.Add(colon_arg + s);
						}
					}
					// Example: "/a/@b" with a default namespace becomes "/local:a/@b".
					xPath1 = string.Join(xPathDelimiter, (string[])sTemp.ToArray(typeof(string)),0,wk.Length);
				}
				// Relative paths are evaluated from the root element, not the document node.
				nodes = xmlDoc.DocumentElement.SelectNodes(xPath1, namespaceManager);
				foreach (XmlNode node in nodes)
				{
					// Element nodes add null, because their Value is null.
					retVal.Add(node.Value);
				}
				nodes = null;
				xmlDoc = null;
			}
			else
				return null;
			return retVal;
		}
		/// <summary>
		///		Return all matching element/attribute for the provided XPath
		/// </summary>
		/// <param name="fileLocation">The file name of the XML. It can be with the full location, relative(from .EXE) path or only the .XML file name( When .XML and .EXE are in the same Directory).</param>
		/// <param name="xPath">XPath string</param>
		/// <returns>list of matching nodes</returns>
		public static XmlNodeList GetXPathNodes(string fileLocation, string xPath)
		{
			XmlDocument xmlDoc = new XmlDocument();
			string colon = "local";
			string colon_arg = "";
			xmlDoc.Load(fileLocation);
			string temp_name = null;
			if (xmlDoc != null)
			{
				XmlNamespaceManager namespaceManager = new XmlNamespaceManager(xmlDoc.NameTable);
				XPathNavigator nav = xmlDoc.DocumentElement.CreateNavigator();
				if (nav.MoveToFirstNamespace())
				{
					do
					{
						if (!nav.Name.StartsWith("xml"))
						{
							if (nav.Name == "")
							{
								temp_name = colon;
								colon_arg = colon + ":";
							}
							else
							{
								temp_name = nav.Name;
							}
							namespaceManager.AddNamespace(temp_name, nav.Value);
						}
					}
					while (nav.MoveToNextNamespace());
				}
				string xPath1 = xPath;
				// Same rewrite as in GetXPathValues: unprefixed name steps get "local:" when a
				// default namespace exists.
				if (!xPath.Contains(":"))
				{
					string xPathDelimiter = "/";
					char[] splitchr = xPathDelimiter.ToCharArray();
					string[] wk = null;
					ArrayList sTemp = new ArrayList();
					wk = xPath.Split(splitchr);
					foreach (string s in wk)
					{
						if (string.IsNullOrEmpty(s))
						{
							sTemp.Add(s);
						}
						else if (s.StartsWith("@"))
						{
							sTemp.Add(s);
						}
						else if (s.StartsWith("*") || s.StartsWith(".") || s.StartsWith("text()") || s.StartsWith("node()"))
						{
							sTemp.Add(s);
						}
						else
						{
							sTemp.Add(colon_arg + s);
						}
					}
					xPath1 = string.Join(xPathDelimiter, (string[])sTemp.ToArray(typeof(string)), 0, wk.Length);
				}
				// "!=" is kept; any other '!' becomes the XPath not function.
				if (xPath1.Contains("!"))
					xPath1 = xPath1.Replace("!=", "\u0001").Replace("!", "not").Replace("\u0001", "!=");
				return xmlDoc.DocumentElement.SelectNodes(xPath1, namespaceManager);
				
			}
			else
				return null;
		}
		/// <summary>
		///		Return all matching element/attribute for the provided XPath
		/// </summary>
		/// <param name="xDoc">The XML document to search.</param>
		/// <param name="xPath">XPath string</param>
		/// <returns>list of matching nodes</returns>
		public static XmlNodeList GetXPathNodes(XmlDocument xDoc, string xPath)
		{
			string colon = "local";
			string colon_arg = "";
			string temp_name = null;
			if (xDoc != null)
			{
				XmlNamespaceManager namespaceManager = new XmlNamespaceManager(xDoc.NameTable);
				// Throws when the document has no root element; only the root's in-scope
				// namespaces are registered.
				XPathNavigator nav = xDoc.DocumentElement.CreateNavigator();
				if (nav.MoveToFirstNamespace())
				{
					do
					{
						if (!nav.Name.StartsWith("xml"))
						{
							if (nav.Name == "")
							{
								temp_name = colon;
								colon_arg = colon + ":";
							}
							else
							{
								temp_name = nav.Name;
							}
							namespaceManager.AddNamespace(temp_name, nav.Value);
						}
					}
					while (nav.MoveToNextNamespace());
				}
				string xPath1 = xPath;
				// Steps with predicates such as "a[b=1]" are prefixed only at their start, so
				// names inside the predicate stay unprefixed.
				if (!xPath.Contains(":"))
				{
					string xPathDelimiter = "/";
					char[] splitchr = xPathDelimiter.ToCharArray();
					string[] wk = null;
					ArrayList sTemp = new ArrayList();
					wk = xPath.Split(splitchr);
					foreach (string s in wk)
					{
						if (string.IsNullOrEmpty(s))
						{
							sTemp.Add(s);
						}
						else if (s.StartsWith("@"))
						{
							sTemp.Add(s);
						}
						else if (s.StartsWith("*") || s.StartsWith(".") || s.StartsWith("text()") || s.StartsWith("node()"))
						{
							sTemp.Add(s);
						}
						else
						{
							sTemp.Add(colon_arg + s);
						}
					}
					xPath1 = string.Join(xPathDelimiter, (string[])sTemp.ToArray(typeof(string)), 0, wk.Length);
				}
				if (xPath1.Contains("!"))
					xPath1 = xPath1.Replace("!=", "\u0001").Replace("!", "not").Replace("\u0001", "!=");
				return xDoc.DocumentElement.SelectNodes(xPath1, namespaceManager);

			}
			else
				return null;
		}
	}
}
