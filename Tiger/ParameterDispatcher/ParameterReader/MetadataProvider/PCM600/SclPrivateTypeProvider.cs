/*
 * Streams every SCL Private element, from either the 2003 or the 2006 SCL namespace, out of a file
 * as separate XElements.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

namespace ParameterDispatcher.ParameterReader.MetadataProvider.PCM600
{
    internal static class SclPrivateTypeProvider
    {
        /// <summary>
        /// As an iterator method, nothing runs until enumeration starts. The empty-path check and
        /// the file open are both deferred to the first MoveNext.
        /// </summary>
        public static IEnumerable<XElement> Load(string fileUri)
        {
            if (string.IsNullOrEmpty(fileUri))
            {
                throw new ArgumentException(@"Argument cannot be null or empty", "fileUri");
            }

            using (XmlReader reader = XmlReader.Create(fileUri))
            {
                // Names added to the reader's NameTable are atomized strings, which lets the loop
                // below compare them by reference instead of by content.
                string localPrivate = reader.NameTable.Add("Private");
                string namespace03 = reader.NameTable.Add("http://www.iec.ch/61850/2003/SCL");
                string namespace06 = reader.NameTable.Add("http://www.iec.ch/61850/2006/SCL");
                while (reader.Read())
                {
                    if ((XmlNodeType.Element == reader.NodeType)
                        && (object.ReferenceEquals(reader.LocalName, localPrivate))
                        && (object.ReferenceEquals(reader.NamespaceURI, namespace03) || object.ReferenceEquals(reader.NamespaceURI, namespace06)))
                    {
                        // ReadSubtree consumes the whole element, so a Private nested inside
                        // another Private is returned only as part of its outer element.
                        yield return XElement.Load(reader.ReadSubtree());
                    }
                }
            }
        }
    }
}
