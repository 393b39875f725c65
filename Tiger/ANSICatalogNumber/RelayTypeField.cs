using System.Collections.Generic;

namespace DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber
{
    /// <summary>
    /// One field of the relay-type part (the prefix) of a catalog number, built from an
    /// OrderingCode/Field element of a Relay.
    /// </summary>
    public abstract class RelayTypeField
    {
        public enum FieldType
        {
            Fixed,
            RelayType,
            Option
        }

        public delegate void FieldChanged();

        /// <summary>
        /// Localized texts shared by all fields; set by the selection manager.
        /// </summary>
        public static Dictionary<string, object> ResourceDictionary = null;

        private FieldChanged m_fieldChanged;

        public event FieldChanged FieldChangedEvent
        {
            add { m_fieldChanged += value; }
            remove { m_fieldChanged -= value; }
        }

        public abstract FieldType Type { get; }
        public abstract string Description { get; }
        public abstract string Value { get; }
        public abstract List<string> PossibleValues { get; }

        /// <summary>
        /// Picks this field's value out of a full catalog number.
        /// </summary>
        public abstract string GetValue(string p_sFullCatalogNumber);

        public abstract void SetValue(string p_sValue);

        protected void NotifyFieldChanged()
        {
            if (m_fieldChanged != null)
            {
                m_fieldChanged();
            }
        }
    }
}
