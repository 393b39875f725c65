using System;
using System.Collections.Generic;
using System.Xml;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
	/// <Project>FISIDMSCONPACK110</Project>
	public class SclReader
	{
		private readonly string sclUri;
		/// <summary>
		/// These are compared against NamespaceURI as they stand, without a scheme, so they must
		/// match the file's namespace declarations exactly.
		/// </summary>
		private static readonly string commonSans = "commonSA.dravevio.com";
		private static readonly string tActns = "tACT.dravevio.com";
		private static readonly string sclns = "http://www.iec.ch/61850/2003/SCL";

		public SclReader(string uri)
		{
			sclUri = uri;
		}

		/// <summary>
		/// Gets the scl logical devices.
		/// </summary>
		/// <Project>FISIDMSCONPACK110</Project>
		public IEnumerable<XmlDocument> FindLogicalDevices()
		{
            using (XmlReader reader = XmlReader.Create(sclUri))
            {
                // Atomizing names in the reader's NameTable makes the ReferenceEquals checks below
                // valid comparisons that avoid string compares.
                var ldevice = reader.NameTable.Add("LDevice");
                var sclns = reader.NameTable.Add(SclReader.sclns);
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element &&
                        object.ReferenceEquals(reader.LocalName, ldevice) && object.ReferenceEquals(reader.NamespaceURI, sclns))
                    {
                        var d = new XmlDocument();
                        // ReadSubtree leaves the reader on the element's end tag, so nested
                        // matching elements inside are not returned separately.
                        d.Load(reader.ReadSubtree());
                        // The reader stays open until enumeration finishes or the enumerator is
                        // disposed; every call reads the file again from the start.
                        yield return d; //yield return is cool but almost axed me because it suspends the function each time and needs to exit using a ienumerable function properly.
                    }
                }
            }
		}

		/// <summary>
		/// This function reads the sclfile and returns the elements of all functionblocks.
		/// </summary>
		/// <Project>FISIDMSCONPACK110</Project>
		///CT28003: 121125 - to find functionblocks

		public IEnumerable<XmlDocument> FindFunctionBlocks()
		{
            //This function was rewritten to use LINQ instead of the traditional parsing of an XML doc because it was absolutely ridiculous
            //to use XML to query for the functiong blocks 
            //After some tests using LINQ to parse the SCL files, we found that it was very slow in comparision to XmlReader,
            //so we changed LINQ to XmlReader to get better performance.
            using (XmlReader reader = XmlReader.Create(sclUri))
            {
                var fb = reader.NameTable.Add("FB");
                var tActs = reader.NameTable.Add(SclReader.tActns);
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element &&
                        object.ReferenceEquals(reader.LocalName, fb) && object.ReferenceEquals(reader.NamespaceURI, tActs))
                    {
                        var d = new XmlDocument();
                        d.Load(reader.ReadSubtree());
                        yield return d; //yield return is cool but almost axed me because it suspends the function each time and needs to exit using a ienumerable function properly.
                    }
                }
            }
		}

		/// <summary>
		/// Gets the scl's staged functions.  
		/// </summary>
		/// <Project>FISIDMSCONPACK110</Project>
		public IEnumerable<XmlDocument> FindCommonSaFunctions()
		{
			return FindObjectFromCommonSa("Function");
		}

		/// <summary>
		/// Gets the scl's staged function groups.    
		/// </summary>
		/// <Project>FISIDMSCONPACK110</Project>
      public IEnumerable<XmlDocument> FindCommonSaFunctionGroups()
      {
         return FindObjectFromCommonSa("FunctionGroup");
      }

      private IEnumerable<XmlDocument> FindObjectFromCommonSa(string type)
      {
         using (XmlReader reader = XmlReader.Create(sclUri))
         {
             var commonSans = reader.NameTable.Add(SclReader.commonSans);
             var object_var = reader.NameTable.Add("Object");
             while (reader.Read())
             {
                 if (reader.NodeType == XmlNodeType.Element)
                 {
                     // Type is compared with ordinal string equality, so "function" does not match
                     // "Function".
                     if (object.ReferenceEquals(reader.LocalName, object_var) && 
                         object.ReferenceEquals(reader.NamespaceURI, commonSans) && reader.HasAttributes
                         && reader.GetAttribute("type") == type)
                     {
                         var d = new XmlDocument();
                         d.Load(reader.ReadSubtree());
                         yield return d; //yield return is cool but almost axed me because it suspends the function each time and needs to exit using a ienumerable function properly.
                     }
                 }
             }
         }
      }
	}
}
