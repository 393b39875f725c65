/*
 * Shows one catalog-number option as a combo box whose items are the option's codes, and keeps the
 * box and the option's selected code in step both ways. In a non-fixed box, a text change starts a
 * 50 ms timer. When the timer fires, the text is looked up among the item strings, and a match
 * becomes the option's selection and raises ValueChangedEvent. The exception is a disabled code
 * while message boxes are on, which is refused. Changes coming from the option itself, a new code
 * list or a new selection, are pushed back into the box through two handlers. Items are
 * owner-drawn so that disabled codes, per-code background colors and read-only mode each look
 * different.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber
{
    /// <summary>
    /// This control represents an option.  The option codes are stored in option.
    /// </summary>
    class OptionComboBoxOptionControl : ComboBoxOptionControl
    {
        /// <summary>
        /// Raised with this control after a typed or picked code has been stored as the option's
        /// selection.
        /// </summary>
        public delegate void ValueChanged(OptionComboBoxOptionControl p_control);
        public event ValueChanged ValueChangedEvent;

        private RelayType m_relay;
        private CatalogNumberOption m_option;

        /// <summary>
        /// Text changes only start this timer; the tick handler stops it and does the lookup, so
        /// the work runs after the change event has returned.
        /// </summary>
        private Timer m_timer = new Timer();
        /// <summary>
        /// Maps each item string in the list to its code. Keys are "Name - Description" for
        /// non-fixed controls and the Name alone for fixed ones, so only text equal to a whole item
        /// string is found. A later code with the same item string replaces the earlier one here.
        /// </summary>
        private Dictionary<string, CatalogNumberOptionCode> m_optionCodeDictionary = new Dictionary<string, CatalogNumberOptionCode>();

        /// <summary>
        /// When false, the box shows no code even if the option has one selected.
        /// </summary>
        private bool m_displayOption;
        /// <summary>
        /// create control for an option
        /// </summary>
        /// <param name="p_relay">relay type</param>
        /// <param name="p_option">option to display</param>
        /// <param name="p_fixed">fixed attribute or not</param>
        public OptionComboBoxOptionControl(RelayType p_relay, CatalogNumberOption p_option, bool p_fixed)
            : base(p_option.Description, p_fixed)
        {
            m_relay = p_relay;
            m_option = p_option;
            m_option.OptionListChangedEvent += new CatalogNumberOption.OptionListChanged(OptionListChangedEvent);
            m_option.SelectedOptionChangedEvent += new CatalogNumberOption.SelectedOptionChanged(SelectedOptionChangedEventHandler);

            // Fixed controls never listen to their own text, so typing in them cannot change the
            // option's selection.
            if (!p_fixed)
                this.ComboBox.TextChanged += new EventHandler(TextChangedEventHandler);

            SetOptions(m_option.OptionCodes);

            // Timer is used for asynch call from text control.
            // This is when you type a search characteris and then enter at the same time.
            m_timer.Interval = 50;
            m_timer.Tick += new EventHandler(TextChangedTimerTickEventHandler);            
            m_timer.Enabled = false;

            // handler to set display verticaly centered when font is too small
            this.FontChanged += new EventHandler((s, a) => { if (this.Font.SizeInPoints < 8f) { this.Padding = new Padding(1); this.Margin = new Padding(1); this.ComboBox.Select(0, 0); } });
        }

        /// <summary>
        /// create control for an option
        /// </summary>
        /// <param name="p_relay">relay type</param>
        /// <param name="p_option">option to display</param>
        public OptionComboBoxOptionControl(RelayType p_relay, CatalogNumberOption p_option)
            : this(p_relay, p_option, p_option is CatalogNumberOptionFixed)
        {
        }
        public override void UpdateDisplay()
        {
            // The box shows the code's Name alone, even for non-fixed controls whose items read
            // "Name - Description"; the description goes to the separate description display.
            if (m_option.SelectedOptionCode != null && m_displayOption)
            {
                this.ComboBox.Text = m_option.SelectedOptionCode.Name;
                SetDescription(m_option.SelectedOptionCode.Description);
            }
            else
            {
                this.ComboBox.Text = string.Empty;
                SetDescription(string.Empty);
            }
        }
        public override void ClearDisplay()
        {
            this.ComboBox.Text = string.Empty;
            // Also collapses any text selection, so no highlight remains on the emptied box.
            this.ComboBox.SelectionLength = 0;
            this.SetDescription(string.Empty);
        }

        internal override bool DisplayOption
        {
            get
            {
                return m_displayOption;
            }
            set
            {
                m_displayOption = value;
            }
        }
                
        private void OptionListChangedEvent(CatalogNumberOption p_sender)
        {
            // Rebuilds the items and the lookup table from the new code list; the box text itself
            // is left unchanged here.
            SetOptions(p_sender.OptionCodes);
            if (p_sender.SelectedOptionCode != null)
            {
                SetDescription(p_sender.SelectedOptionCode.Description);
            }            
        }

        private void TextChangedTimerTickEventHandler(object sender, EventArgs e)
        {
            m_timer.Stop();
            // Text equal to no item string, such as a partly typed entry, is ignored and the
            // selection stays as it was.
            if (m_optionCodeDictionary.ContainsKey(ComboBox.Text))
            {
                CatalogNumberOptionCode optionCode = m_optionCodeDictionary[ComboBox.Text];
                // Check to see if option code is valid
                if (optionCode.Enabled)
                {
                    m_option.SelectedOptionCode = optionCode;
                    UpdateDisplay();
                    if (ValueChangedEvent != null)
                    {
                        this.ValueChangedEvent(this);
                    }
                }
                else
                {
                    if (DisplayUnavailableOptionsInMessageBox)
                    {
                        // The box first shows the refused code, then UpdateDisplay rewrites it
                        // from the option's unchanged selection. The earlier code is shown again
                        // and no event is raised.
                        MessageBox.Show(OrderingCodeCoreResources.OptionNotAvailable, OrderingCodeCoreResources.ConfigurationWizard);
                        this.ComboBox.Text = optionCode.Name;
                        this.SetDescription(optionCode.Description);
                        UpdateDisplay();         
                    }
                    else
                    {
                        // With the message box off, a disabled code is accepted exactly like an
                        // enabled one.
                        m_option.SelectedOptionCode = optionCode;
                        UpdateDisplay();
                        if (ValueChangedEvent != null)
                        {
                            this.ValueChangedEvent(this);
                        }                        
                    }
                }
            }            
        }

        private void TextChangedEventHandler(object sender, EventArgs e)
        {
            m_timer.Start();
        }

        /// <summary>
        /// controls the display of enabled and disabled options on the combo box
        /// </summary>
        /// <param name="p_senderObject"></param>
        /// <param name="p_drawItemEventArgs"></param>
        protected override void DrawItemEventHandler(object p_senderObject, DrawItemEventArgs p_drawItemEventArgs)
        {
            ComboBox cbTemp = (ComboBox)p_senderObject;
            Brush brush = new SolidBrush(Color.FromKnownColor(KnownColor.Window));
            Brush brushText = new SolidBrush(Color.FromKnownColor(KnownColor.WindowText));
            float moveDown = 2;
            bool fEnabled = true;
            Color activeCBColor = Color.FromKnownColor(KnownColor.Window);

            // readOnlyMode
            if (!ReadOnly)
            {
                //Get List of Option Codes and Look for the right one
                List<CatalogNumberOptionCode> optionCodeList = m_option.OptionCodes;
                // The item index is used directly as an index into OptionCodes, which relies on
                // SetOptions adding items in the code list's order. Index -1 means no item and is
                // drawn as enabled.
                CatalogNumberOptionCode tempOptionCode = p_drawItemEventArgs.Index != -1 ? optionCodeList[p_drawItemEventArgs.Index] : null;
                fEnabled = tempOptionCode == null || tempOptionCode.Enabled;

                if (tempOptionCode != null && tempOptionCode.BackgroundColor != null)
                {
                    activeCBColor = (Color)tempOptionCode.BackgroundColor;
                }
                // normal mode
                if ((p_drawItemEventArgs.State & DrawItemState.ComboBoxEdit) == 0)
                {
                    // Move the text down to the item's position in the list
                    moveDown = p_drawItemEventArgs.Bounds.Location.Y;
                    // This branch runs only for list entries, while the edit portion keeps the
                    // Window background with text 2 pixels from its top. A selected entry gets
                    // SkyBlue, hatched with white if its code is disabled; any other entry gets
                    // its code's background color, or Window if it has none.
                    if ((p_drawItemEventArgs.State & DrawItemState.Selected) != 0)
                    {
                        brush = Brushes.SkyBlue;
                        if (!fEnabled)
                        {
                            brush = new System.Drawing.Drawing2D.HatchBrush(
                    System.Drawing.Drawing2D.HatchStyle.Percent60, Color.SkyBlue, Color.White);
                        }
                    }
                    else
                    {
                        brush = new SolidBrush(activeCBColor);
                    }
                    // Disabled codes get gray text whether they are selected or not.
                    if (!fEnabled)
                    {
                        brushText = Brushes.Gray;
                    }
                }

            }
            // readonly mode
            else
            {
                // In read-only mode every item, enabled or not, uses the same grayed colors, and
                // per-code colors are not consulted.
                brush = new SolidBrush(Color.FromKnownColor(KnownColor.ControlLight));
                brushText = new SolidBrush(Color.FromKnownColor(KnownColor.GrayText));
            }

            if (p_drawItemEventArgs.Index != -1)
            {
                string sItemValue = cbTemp.Items[p_drawItemEventArgs.Index].ToString();

                // Select highlighted backround
                p_drawItemEventArgs.Graphics.FillRectangle(brush, p_drawItemEventArgs.Bounds);
                // Text starts 2 pixels from the left edge and at the item's top within the list,
                // or 2 pixels down in the edit portion.
                p_drawItemEventArgs.Graphics.DrawString(sItemValue, p_drawItemEventArgs.Font, brushText,
                    2, moveDown);
            }
            else
            {
                // With no item, only the background is painted.
                p_drawItemEventArgs.Graphics.FillRectangle(brush, p_drawItemEventArgs.Bounds);
            }
        }
        /// <summary>
        /// handle the selection change
        /// </summary>
        /// <param name="p_sender"></param>
        private void SelectedOptionChangedEventHandler(CatalogNumberOption p_sender)
        {
            // change display to show new configuration
            if (p_sender == null || p_sender.SelectedOptionCode == null || !m_displayOption)
            {
                // A null sender, no selection or display turned off all empty the box and mark the
                // control invalid; the description is left as it was.
                ComboBox.Text = string.Empty;
                Valid = false;
            }
            else
            {
                this.ComboBox.Text = p_sender.SelectedOptionCode.Name;
                SetDescription(p_sender.SelectedOptionCode.Description);
                // A selected but disabled code is still shown, but it marks the control invalid.
                Valid = p_sender.SelectedOptionCode.Enabled;
            }
        }
        private void SetOptions(List<CatalogNumberOptionCode> p_optionList)
        {
            // Items and the dictionary are cleared together, so both index lookups and string
            // lookups stay aligned with the new list. A null list leaves both empty.
            ComboBox.Items.Clear();
            m_optionCodeDictionary.Clear();

            string sItemString;

            if (p_optionList != null)
            {
                foreach (CatalogNumberOptionCode code in p_optionList)
                {
                    if (!FixedField)
                    {
                        sItemString = code.Name + " - " + code.Description;
                    }
                    else
                    {
                        sItemString = code.Name;
                    }
                    ComboBox.Items.Add(sItemString);
                    m_optionCodeDictionary[sItemString] = code;
                }

                // To set dropdown width dependant on the text length
                ComboBox.DropDownWidth = GetComboBoxDropDownWidth();

                // Recomputes the drop-down width from the items whenever the combo box font
                // changes.
                ComboBox.FontChanged += new EventHandler((s, a) => ComboBox.DropDownWidth = GetComboBoxDropDownWidth());
            }
        }
    }
}
