using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Utils
{
    /// <summary>
    /// Namespace manager for XPath queries on an SCL file (as in the RIO SclHandling): the
    /// namespaces in scope on the root are registered, the default one as "ns".
    /// </summary>
    public class SclNamespaceManager
    {
        private const string DEFAULTPREFIX = "ns";
        private XmlNamespaceManager nsmgr;

        public SclNamespaceManager(XmlDocument doc)
        {
            this.nsmgr = new XmlNamespaceManager(doc.NameTable);
            XPathNavigator navigator = doc.CreateNavigator();
            navigator.MoveToFollowing(XPathNodeType.Element);
            foreach (KeyValuePair<string, string> entry in navigator.GetNamespacesInScope(XmlNamespaceScope.All))
            {
                nsmgr.AddNamespace(entry.Key.Length == 0 ? DEFAULTPREFIX : entry.Key, entry.Value);
            }
        }

        public XmlNamespaceManager NamespaceManager
        {
            get { return nsmgr; }
        }

        /// <summary>
        /// Puts the default namespace prefix on unprefixed element steps when the document has a
        /// default namespace: "/SCL/IED" becomes "/ns:SCL/ns:IED".
        /// </summary>
        public string GetXPathQuery(string query)
        {
            if (!nsmgr.HasNamespace(DEFAULTPREFIX))
            {
                return query;
            }
            return string.Join("/", query.Split('/').Select(step =>
                step.Length == 0 || step.Contains(":") || "@*.(".IndexOf(step[0]) >= 0 ? step : DEFAULTPREFIX + ":" + step).ToArray());
        }
    }
}
