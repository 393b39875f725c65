using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
{
    /// <summary>
    /// This class implements the TIGER specific <see cref="ITypeEnumList" />
    /// </summary>
    public class TypeEnum : ITypeEnumList
    {
        // A list containing all enum objects
        private List<EnumElement> _elements = new List<EnumElement>();

        /// <summary>
        /// Getter of type enum represented as array
        /// </summary>
        public EnumElement[] Enums
        {
            // Each read builds a new array, so callers changing it never alter the stored list,
            // and elements added later do not show up in an array already handed out.
            get
            {
                return _elements.ToArray();
            }
        }

        /// <summary>
        /// This methods returns the index of a spefific enum
        /// </summary>
        /// <param name="name"> String values which index we want </param>
        /// <returns>Index as Integer, or -1 if not found </returns>
        public int GetIndex(string name)
        {
            // The search is linear and stops at the first match, so with duplicate texts the
            // earliest added element wins.
            foreach (EnumElement d in _elements)
            {
                // The comparison is culture-invariant but case-sensitive, so texts differing only
                // in case do not match.
                if (string.Compare(d.Value, name, StringComparison.InvariantCulture) == 0)
                    return d.Index;
            }
            // An unknown text yields -1 rather than an exception, unlike the lookups by id and by
            // index below.
            return -1;
        }

        /// <summary>
        /// This methods returns the index of a spefific enum
        /// </summary>
        /// <param name="objectId"> Unique object identification which index we want </param>
        /// <returns>Index as Integer </returns>
        public int GetIndex(Guid objectId)
        {
            foreach (EnumElement d in _elements)
            {
                if (d.Id == objectId)
                    return d.Index;
            }
            // An unknown id throws, so callers that cannot be sure the id exists must catch or
            // check beforehand.
            throw new Exception("Getting Object Index failed in CDS typedata.");
        }

        /// <summary>
        /// This methods returns the object id for an enum index
        /// </summary>
        /// <param name="enumIndex"> Enum index </param>
        /// <returns>ObjectId  </returns>
        public Guid GetObjectId(int enumIndex)
        {
            // Indexes are not required to be unique; the first element added with the index is
            // used.
            foreach (EnumElement d in _elements)
            {
                if (d.Index == enumIndex)
                    return d.Id;
            }
            throw new Exception("Getting Object Guid failed in CDS typedata.");
        }

        /// <summary>
        /// This methods returns the correct enum string
        /// </summary>
        /// <param name="enumIndex"> enm index </param>
        /// <returns>String value  </returns>
        public string GetTextValue(int enumIndex)
        {
            // Lookup is by the element's stored Index, not by its position in the list.
            foreach (EnumElement d in _elements)
            {
                if (d.Index == enumIndex)
                    return d.Value;
            }
            throw new Exception("Getting Object Text value failed in CDS typedata.");
        }

        /// <summary>
        /// This methods returns the text value of the enum with the given object id
        /// </summary>
        /// <param name="objectId"> object id </param>
        /// <returns>String value  </returns>
        public string GetTextValue(Guid objectId)
        {
            foreach (EnumElement d in _elements)
            {
                if (d.Id == objectId)
                    return d.Value;
            }
            throw new Exception("Getting Object Text value failed in CDS typedata.");
        }

        /// <summary>
        /// This methods adds an element to the list
        /// </summary>
        /// <param name="ele"> Add element to list that contains all elements </param>
        public void AddElement(EnumElement ele)
        {
            // No check is made for null or for a repeated text, index or id, so a repeat stays
            // hidden behind the first match in every lookup.
            _elements.Add(ele);
        }
    }
}
