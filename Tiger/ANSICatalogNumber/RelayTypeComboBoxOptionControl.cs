/*
 * Offers, for one position of the relay-type prefix, every code that any relay in the owner's list
 * allows at that position, so a pick can lead to another relay type. A user pick is written into
 * the field when the field allows it and is always reported through RelayCodeChanged. Changes of
 * the field come back through FieldChangedEvent and refresh the display. m_bUpdating marks text
 * that the control sets itself, so that text is not handled as a user pick.
 */
using System;
using System.Collections.Generic;

namespace DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber
{
    /// <summary>
    /// Combo box for one relay-type field. It offers the values this field can take in any relay
    /// of the owner's list, so picking one may switch the relay type: the owner is told through
    /// RelayCodeChanged.
    /// </summary>
    internal class RelayTypeComboBoxOptionControl : ComboBoxOptionControl
    {
        private OptionManager m_owner;
        private RelayType m_relay;
        private RelayTypeField m_field;
        private bool m_bDisplayOption;
        private bool m_bUpdating = false;

        public RelayTypeComboBoxOptionControl(OptionManager p_owner, RelayType p_relay, RelayTypeField p_field)
            : this(p_owner, p_relay, p_field, p_field.Type == RelayTypeField.FieldType.Fixed)
        {
        }

        public RelayTypeComboBoxOptionControl(OptionManager p_owner, RelayType p_relay, RelayTypeField p_field, bool p_bFixed)
            : base(p_field.Description, p_bFixed)
        {
            m_owner = p_owner;
            m_relay = p_relay;
            m_field = p_field;

            // The field's index in its own relay selects the same position in the other relays;
            // relays with fewer fields add nothing.
            int nIndex = p_relay.RelayTypeFields.IndexOf(p_field);
            // The field's own values come first, then the others in first-seen order without
            // repeats. For example, own {A, B} and another relay's {B, C} give A, B, C.
            List<string> values = new List<string>(p_field.PossibleValues);
            foreach (RelayType relay in p_owner.RelayList)
            {
                if (relay.RelayTypeFields.Count > nIndex)
                {
                    foreach (string sValue in relay.RelayTypeFields[nIndex].PossibleValues)
                    {
                        if (!values.Contains(sValue))
                        {
                            values.Add(sValue);
                        }
                    }
                }
            }
            foreach (string sValue in values)
            {
                ComboBox.Items.Add(sValue);
            }
            ComboBox.DropDownWidth = GetComboBoxDropDownWidth();

            m_field.FieldChangedEvent += new RelayTypeField.FieldChanged(UpdateDisplay);
            ComboBox.SelectedIndexChanged += new EventHandler(SelectedIndexChangedEventHandler);
        }

        public override void UpdateDisplay()
        {
            m_bUpdating = true;
            // A hidden option shows empty text and no description. The right-hand label gets the
            // relay's description, not the field's.
            ComboBox.Text = m_bDisplayOption ? m_field.Value : string.Empty;
            SetDescription(m_bDisplayOption ? m_relay.Description : string.Empty);
            m_bUpdating = false;
        }

        public override void ClearDisplay()
        {
            m_bUpdating = true;
            ComboBox.Text = string.Empty;
            SetDescription(string.Empty);
            m_bUpdating = false;
        }

        internal override bool DisplayOption
        {
            get { return m_bDisplayOption; }
            // Only stores the flag; UpdateDisplay must run afterwards for the change to show.
            set { m_bDisplayOption = value; }
        }

        private void SelectedIndexChangedEventHandler(object sender, EventArgs e)
        {
            if (m_bUpdating || ComboBox.SelectedIndex < 0)
            {
                return;
            }
            string sValue = ComboBox.Items[ComboBox.SelectedIndex].ToString();
            m_bUpdating = true;
            ComboBox.Text = sValue;
            m_bUpdating = false;
            // A code this field does not allow leaves the field unchanged, but RelayCodeChanged
            // still runs.
            if (m_field.PossibleValues.Contains(sValue))
            {
                m_field.SetValue(sValue);
            }
            m_owner.RelayCodeChanged();
        }
    }
}
