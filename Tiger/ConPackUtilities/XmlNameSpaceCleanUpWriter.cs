/*
 * Writes XML like XmlTextWriter, but drops a namespace declaration whose prefix is already bound
 * to that namespace in scope. Each xmlns attribute is buffered from its start, through
 * WriteString, to its end, and is then either discarded or written through the base writer.
 */
using System.IO;
using System.Text;
using System.Xml;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// An XmlTextWriter that leaves out namespace declarations already in scope with the same prefix
    /// (e.g. an xmlns repeated on each child element).
    /// </summary>
    public class XmlNameSpaceCleanUpWriter : XmlTextWriter
    {
        private string declaredPrefix;
        /// <summary>
        /// Non-null only while a declaration is buffered; this is what routes WriteString away from
        /// the output.
        /// </summary>
        private StringBuilder declaredNamespace;

        public XmlNameSpaceCleanUpWriter(TextWriter writer) : base(writer)
        {
        }

        public override void WriteStartAttribute(string prefix, string localName, string ns)
        {
            if (prefix == "xmlns" || (string.IsNullOrEmpty(prefix) && localName == "xmlns"))
            {
                // xmlns:p gives p, and a plain xmlns gives the empty prefix.
                declaredPrefix = prefix == "xmlns" ? localName : string.Empty;
                declaredNamespace = new StringBuilder();
                return;
            }
            base.WriteStartAttribute(prefix, localName, ns);
        }

        public override void WriteString(string text)
        {
            if (declaredNamespace != null)
                declaredNamespace.Append(text);
            else
                base.WriteString(text);
        }

        public override void WriteEndAttribute()
        {
            if (declaredNamespace == null)
            {
                base.WriteEndAttribute();
                return;
            }
            string ns = declaredNamespace.ToString();
            // Cleared first so that later text reaches the base writer again.
            declaredNamespace = null;
            // E.g. a parent binds a to urn:x and a child repeats xmlns:a=urn:x: LookupPrefix
            // returns a, so the repeat is skipped.
            if (LookupPrefix(ns) == declaredPrefix)
                return;
            if (declaredPrefix.Length == 0)
                base.WriteStartAttribute(null, "xmlns", "http://www.w3.org/2000/xmlns/");
            else
                base.WriteStartAttribute("xmlns", declaredPrefix, "http://www.w3.org/2000/xmlns/");
            base.WriteString(ns);
            base.WriteEndAttribute();
        }
    }
}
