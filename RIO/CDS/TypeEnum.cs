using System;
using System.Collections.Generic;
using System.Text;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using System.Resources;
using System.Reflection;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.CDS
{
	/// <summary>
	/// Holds enumeration values in insertion order and finds them by linear search, so lookups cost
	/// time in proportion to the element count.
	/// </summary>
	public class TypeEnum : ITypeEnumList
	{
		/// <summary>
		/// Error texts for failed lookups come from this resource set, keyed by names such as
		/// "GetObjectIndexFailed".
		/// </summary>
		static ResourceManager resourceManager = new ResourceManager("DRAVEVIO.PCM.ObjectTypes.RIO.CDSDispatcher.Dyn_CSDDispatcher", Assembly.GetExecutingAssembly());

		private List<EnumElement> _elements = new List<EnumElement>(); 

        /// <summary>
        ///     The list of values, as an array of enumelement.
        /// </summary>
        public EnumElement[] Enums
		{
			get
			{
				// Returns a copy, so callers changing the array do not change the stored list; use
				// AddElement to add values.
				return _elements.ToArray();
			}
		}

        /// <summary>
        ///     Converts the enum value name, case sensitive string only, to the corresponding element index value.
        /// </summary>
        /// <param name="name">
        ///     Enum value name.
        /// </param>
        /// <returns>
        ///     Integer, or -1 if the name is not found.
        /// </returns>
        public int GetIndex(string name)
		{
			// The first element with a matching value wins when values repeat; the comparison is
			// case sensitive.
			foreach (EnumElement s in _elements)
				if (string.Compare(s.Value,name,StringComparison.InvariantCulture) == 0)
					return s.Index;
			// Unlike the other lookups, a missing name returns -1 instead of throwing.
			return -1;
		}

        /// <summary>
        ///     Converts the enum value guid to the corresponding element index value.
        /// </summary>
        /// <param name="objectId">
        ///     Enum value guid.  
        /// </param>
        /// <returns>
        ///     Integer.
        /// </returns>
        public int GetIndex(Guid objectId)
		{
			foreach (EnumElement s in _elements)
				if (s.Id == objectId)
					return s.Index;

			// An unknown id throws instead of returning -1, so callers must catch or check first.
			throw new Exception(resourceManager.GetString("GetObjectIndexFailed"));
		}

        /// <summary>
        ///     Returns the Object ID value of the enumital given the index
        /// </summary>
        /// <param name="enumIndex">
        ///     Integer which is the index of the value
        /// </param>
        /// <returns>
        ///     GUID.
        /// </returns>
        public Guid GetObjectId(int enumIndex)
		{
			foreach (EnumElement s in _elements)
				if (s.Index == enumIndex)
					return s.Id;

			throw new Exception(resourceManager.GetString("GetObjectGuidFailed"));
		}

        /// <summary>
        ///     Returns the object name of the value given an index
        /// </summary>
        /// <param name="enumIndex">
        ///     Integer which is the index of the value
        /// </param>
        /// <returns>
        ///     String.
        /// </returns>
        public string GetTextValue(int enumIndex)
		{
			foreach (EnumElement s in _elements)
				if (s.Index == enumIndex)
					return s.Value;

			throw new Exception(resourceManager.GetString("GetObjectTextValueFailed"));
		}

        /// <summary>
        ///     Returns the object name of the value given an ID
        /// </summary>
        /// <param name="objectId">
        ///     GUID which is the ID of the value
        /// </param>
        /// <returns>
        ///     String.
        /// </returns>
        public string GetTextValue(Guid objectId)
		{
			foreach (EnumElement s in _elements)
				if (s.Id == objectId)
					return s.Value;

			throw new Exception(resourceManager.GetString("GetObjectTextValueFailed"));
		}

		/// <summary>
		/// Duplicates are not rejected; later duplicates are never reached by the lookups.
		/// </summary>
		public void AddElement(EnumElement ele)
		{
			_elements.Add(ele);
		}
	}
}
