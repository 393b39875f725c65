// Stand-in for the host's SCL namespace helper (DRAVEVIO.PCM.ConnPackUtil.DravevioNamespaceManager): binds the
// document's default (SCL) namespace to a prefix and writes that prefix into plain XPath queries.
using System.Linq;
using System.Xml;

namespace DRAVEVIO.PCM.ConnPackUtil
{
    public class DravevioNamespaceManager
    {
        const string Prefix = "scl";

        public DravevioNamespaceManager(XmlDocument document)
        {
            NamespaceManager = new XmlNamespaceManager(document.NameTable);
            NamespaceManager.AddNamespace(Prefix, document.DocumentElement?.NamespaceURI ?? string.Empty);
        }

        public XmlNamespaceManager NamespaceManager { get; }

        /// <summary>"SCL/IED/LN[@lnClass]" becomes "scl:SCL/scl:IED/scl:LN[@lnClass]".</summary>
        public string GetXPathQuery(string query)
        {
            return string.Join("/", query.Split('/').Select(step =>
                step.Length == 0 || step.Contains(":") || "@*.(".IndexOf(step[0]) >= 0 ? step : Prefix + ":" + step));
        }
    }
}
