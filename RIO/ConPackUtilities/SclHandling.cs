/*
 * Wraps an XmlDocument, loaded from a file or passed in, together with a namespace manager so
 * XPath queries can be run on SCL documents. The manager is filled once, at construction, from the
 * namespaces in scope on the first element. The default namespace is registered under the prefix
 * "ns", because XPath cannot address it without a prefix. Every query method passes that manager,
 * so default-namespace elements must be written as ns:Name.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Collections.Generic;
using System.Resources;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
	/// <summary>
	/// Helper class for document objects i.e a new object of this class is instantiable for
	/// every instance of a .ad or .cd file that gets opened
	/// </summary>
	public class SclDocument
	{
		private XmlDocument doc;
		private SclNamespaceManager nsmgr;

		public static SclDocument Load(string filename)
		{
			return new SclDocument(filename);
		}

		public static SclDocument Load(XmlDocument document)
		{
			return new SclDocument(document);
		}

		/// <summary>
		/// Any exception from XmlDocument.Load for a missing or malformed file propagates, so no
		/// object is returned.
		/// </summary>
		private SclDocument(string filename)
		{
			this.doc = new XmlDocument();
			doc.Load(filename);
			nsmgr = new SclNamespaceManager(doc);
		}

		/// <summary>
		/// Keeps the given document itself, so later edits show in queries, but the prefix set is
		/// the one read here.
		/// </summary>
		private SclDocument(XmlDocument doc)
		{
			this.doc = doc;
			nsmgr = new SclNamespaceManager(this.doc);
		}

		public XmlNodeList SelectNodes(string xpath)
		{
			return this.doc.SelectNodes(xpath, nsmgr.NamespaceManager);
		}

		public XmlNode SelectSingleNode(string xpath)
		{
			return this.doc.SelectSingleNode(xpath, nsmgr.NamespaceManager);
		}

		public XmlNodeList SelectNodes(XmlNode sourceNode, string xpath)
		{
			return sourceNode.SelectNodes(xpath, nsmgr.NamespaceManager);
		}

		public XmlNode SelectSingleNode(XmlNode sourceNode, string xpath)
		{
			return sourceNode.SelectSingleNode(xpath, nsmgr.NamespaceManager);
		}

		public string GetNamespaceUri(string prefix)
		{
			return nsmgr.GetNamespaceUri(prefix);
		}

		/// <summary>
		/// Dedicated class for Namespace Manager in SCL files.
		/// This is needed to enable selecting nodes using XPath.
		/// </summary>
		private class SclNamespaceManager
		{
			private XmlNamespaceManager nsmgr;
			private Dictionary<string, string> namespaces;

			public SclNamespaceManager(XmlDocument doc)
			{
				this.nsmgr = new XmlNamespaceManager(doc.NameTable);

				XPathNavigator navigator = doc.CreateNavigator();
				// Moves to the first element, the root, so namespaces declared only on deeper
				// elements are not registered.
				navigator.MoveToFollowing(XPathNodeType.Element);
				this.namespaces = (Dictionary<string, string>)navigator.GetNamespacesInScope(XmlNamespaceScope.All);

				AddNamespacesForXmlNsManager();
			}

			private void AddNamespacesForXmlNsManager()
			{
				foreach (KeyValuePair<string, string> entry in this.namespaces)
				{
					if (entry.Key.Equals(string.Empty))
						nsmgr.AddNamespace("ns", entry.Value);
					else
						nsmgr.AddNamespace(entry.Key, entry.Value);
				}
			}

			public XmlNamespaceManager NamespaceManager
			{
				get { return nsmgr; }
			}

			/// <summary>
			/// Looks in the prefixes as read from the document, not in the manager: the default
			/// namespace is found under the empty string, not "ns", and an unknown prefix yields an
			/// empty string.
			/// </summary>
			public string GetNamespaceUri(string prefix)
			{
				string uri = string.Empty;

				if (namespaces.ContainsKey(prefix))
					uri = namespaces[prefix];

				return uri;
			}
		}
	}
    public class SpecialParameters<I,L,P,V>
    {
        private I _moduleID;
        private L _moduleType;
        private P _paramName;
        private V _paramValue;

        public I ModuleID
        {
            get { return _moduleID; }
            set { _moduleID = value; }
        }

        public L ModuleType
        {
            get { return _moduleType; }
            set { _moduleType = value; }
        }

        public P ParamName
        {
            get { return _paramName; }
            set { _paramName = value; }
        }

        public V ParamValue
        {
            get { return _paramValue; }
            set { _paramValue = value; }
        }
    }
}
