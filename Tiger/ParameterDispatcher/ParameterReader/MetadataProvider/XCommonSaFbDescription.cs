/*
 * Reads an SCL file forward only and returns the first Private element, in the 2003 or 2006 SCL
 * namespace, whose type attribute is DRAVEVIO_CommonSA_FBDescription. The search stops at the
 * first match, so later elements of the same type are never read.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ParameterDispatcher.ParameterReader.MetadataProvider
{
    internal static class XCommonSaFbDescription
    {
        public static XElement Load(string filepath)
        {
            if (filepath == null)
            {
                throw new ArgumentNullException("filepath");
            }

            using (XmlReader reader = XmlReader.Create(filepath))
            {
                // These are atomized strings from the reader's NameTable, which makes the
                // reference comparisons below equal to name comparisons.
                string localPrivate = reader.NameTable.Add("Private");
                string namespace03 = reader.NameTable.Add("http://www.iec.ch/61850/2003/SCL");
                string namespace06 = reader.NameTable.Add("http://www.iec.ch/61850/2006/SCL");
                while (reader.Read())
                {
                    if ((XmlNodeType.Element == reader.NodeType)
                        && (object.ReferenceEquals(reader.LocalName, localPrivate))
                        && (object.ReferenceEquals(reader.NamespaceURI, namespace03) || object.ReferenceEquals(reader.NamespaceURI, namespace06)))
                    {
                        if (reader.GetAttribute("type") == "DRAVEVIO_CommonSA_FBDescription")
                        {
                            // The subtree is loaded before the using block disposes the reader, so
                            // the returned element does not depend on the open file.
                            return XElement.Load(reader.ReadSubtree());
                        }
                    }
                }
            }
            // Reached only when the whole file has been read without a match.
            throw new Exception("Could not find DRAVEVIO_CommonSA_FBDescription");
        }
    }
}
