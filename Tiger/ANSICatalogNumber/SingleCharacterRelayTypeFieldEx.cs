/*
 * Reads one single-character field of a relay-type prefix from a Field element and holds its
 * current value, which starts as the first allowed character. GetValue picks the character at the
 * stored position out of a full catalog number. SetValue replaces the held value and notifies
 * subscribers only on a real change.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber
{
    /// <summary>
    /// A relay-type field of one character. The Field element gives its position in the catalog
    /// number ("position", 0-based), its kind ("type": Fixed, RelayType or Option; default Fixed),
    /// the allowed characters ("values", comma separated; default the relay name's character at
    /// that position) and its "description" / "resID".
    /// </summary>
    internal class SingleCharacterRelayTypeFieldEx : RelayTypeField
    {
        private int m_nPosition;
        private FieldType m_eType = FieldType.Fixed;
        private List<string> m_possibleValues = new List<string>();
        private string m_sValue;
        private string m_sDescription;

        public SingleCharacterRelayTypeFieldEx(RelayType p_relayType, XmlElement p_fieldElement)
        {
            // A missing or non-numeric position makes int.Parse throw, so the element must carry
            // it.
            m_nPosition = int.Parse(p_fieldElement.GetAttribute("position"));
            if (p_fieldElement.HasAttribute("type"))
            {
                // Enum.Parse is case-sensitive here and throws on a name outside the enum.
                m_eType = (FieldType)Enum.Parse(typeof(FieldType), p_fieldElement.GetAttribute("type"));
            }
            if (p_fieldElement.HasAttribute("values"))
            {
                foreach (string sValue in p_fieldElement.GetAttribute("values").Split(','))
                {
                    // Entries are trimmed, so "A, B" gives A and B.
                    m_possibleValues.Add(sValue.Trim());
                }
            }
            else
            {
                // Without a values list, the only allowed value is the relay name's own character:
                // for the name "ABCD" and position 2 that is "C".
                m_possibleValues.Add(p_relayType.Name.Substring(m_nPosition, 1));
            }
            m_sValue = m_possibleValues[0];

            m_sDescription = p_fieldElement.HasAttribute("description") ? p_fieldElement.GetAttribute("description") : m_sValue;
            string sResID = p_fieldElement.GetAttribute("resID");
            // A localized text found under resID overrides both the description attribute and the
            // value fallback.
            if (ResourceDictionary != null && ResourceDictionary.ContainsKey(sResID))
            {
                m_sDescription = ResourceDictionary[sResID].ToString();
            }
        }

        public override FieldType Type
        {
            get { return m_eType; }
        }

        public override string Description
        {
            get { return m_sDescription; }
        }

        public override string Value
        {
            get { return m_sValue; }
        }

        public override List<string> PossibleValues
        {
            // Returns the field's own list, not a copy.
            get { return m_possibleValues; }
        }

        public override string GetValue(string p_sFullCatalogNumber)
        {
            // For position 3, "ABCDE" gives "D", while null or "ABC" gives an empty string.
            if (p_sFullCatalogNumber == null || p_sFullCatalogNumber.Length <= m_nPosition)
            {
                return string.Empty;
            }
            return p_sFullCatalogNumber.Substring(m_nPosition, 1);
        }

        public override void SetValue(string p_sValue)
        {
            // The new value is not checked against PossibleValues here.
            if (m_sValue != p_sValue)
            {
                m_sValue = p_sValue;
                NotifyFieldChanged();
            }
        }
    }
}
