/*
 * Shows a relay's catalog number as a row of text boxes inside a panel, one box for each relay
 * type field followed by one for each catalog option. Setting Relay clears the panel, builds the
 * field objects, reapplies the read-only flag, lays the boxes out left to right and wires their
 * copy and focus events, then asks each box to show its current value. SetOrderingCodeText pushes
 * formatter output into the boxes in the same order, and OrderingCode joins the box texts back
 * into one string. Each nested field class wraps one TextBox, colours it from its validity and
 * read-only state, and checks its own text when the box validates.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

namespace DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber
{
    /// <summary>
    /// Ordering Code Manager that uses a collection of text box to display the catalog number. It handles drawing 
    /// text boxes and validates each one when it is edited. It handles sizing of text boxes and takes
    /// a panel control as its argument at construction to define the area in which it is to draw the text boxes to.
    /// </summary>
    public class TextBoxOrderingCodeManager : OrderingCodeManager
    {
        /// Constructor
        ///
        /// <param name="p_orderCodePanel">
        /// Panel that is drawn in to.
        /// </param>
        public TextBoxOrderingCodeManager(Panel p_orderCodePanel)
        {
            // Only the panel is kept here; no boxes exist until Relay is set.
            m_orderCodePanel = p_orderCodePanel;
        }

        /// Sets the given Catalog Number in to the text boxes of the panel
        ///
        /// <param name="p_formatter">
        /// Catalog Number to display.
        /// </param>
        internal override void SetOrderingCodeText(CatalogNumberTextFormatter p_formatter)
        {
            // The list may have its first entry split into one entry per relay type field, so that
            // entries line up one-to-one with the boxes.
            List<CatalogNumberTextFormatter.FormattedText> textList = FixFormattedTextList(p_formatter);
            // Entries and boxes are paired only up to the shorter count; for example 5 entries and
            // 7 boxes fill the first five boxes.
            int nIndex = Math.Min(textList.Count, m_optionFieldList.Count);
            for (int i = 0; i < nIndex; i++)
            {
                m_optionFieldList[i].Text = textList[i].Text;
                // Any appearance other than Normal marks the box invalid, which paints it with
                // ERROR_COLOR.
                m_optionFieldList[i].Valid = textList[i].AppearanceType == CatalogNumberTextFormatter.TextAppearanceType.Normal;
            }
            if(nIndex < m_optionFieldList.Count)
            {
                // Boxes left without an entry are blanked and marked invalid, so a short formatter
                // list shows up as yellow empty boxes.
                for(int i = nIndex; i < m_optionFieldList.Count; i++)
                {
                    m_optionFieldList[i].Text = string.Empty;
                    m_optionFieldList[i].Valid = false;
                }
            }
        }

        private List<CatalogNumberTextFormatter.FormattedText> FixFormattedTextList(CatalogNumberTextFormatter p_formatter)
        {
            // Works on a copy so the RemoveAt and Insert below leave the formatter's own list
            // untouched.
            List<CatalogNumberTextFormatter.FormattedText> textList =
                                    new List<CatalogNumberTextFormatter.FormattedText>(p_formatter.FormattedTextList);

            if (m_relay != null)
            {
                // The split is done only when the list holds one entry for the whole relay type
                // part plus one per option; with 3 relay type fields and 4 options there are 7
                // boxes, and a 5-entry list matches 7 - 3 + 1.
                if (textList.Count == m_optionFieldList.Count - m_relay.RelayTypeFields.Count + 1)
                {
                    // The full formatter text is the source each relay type field cuts its value
                    // from, and all new entries take the first entry's appearance.
                    String sText = p_formatter.Text;
                    CatalogNumberTextFormatter.TextAppearanceType eAppearanceType = textList[0].AppearanceType;

                    textList.RemoveAt(0);
                    int nCount = 0;
                    foreach (RelayTypeField field in m_relay.RelayTypeFields)
                    {
                        CatalogNumberTextFormatter.FormattedText formattedText =
                                new CatalogNumberTextFormatter.FormattedText(
                                            field.GetValue(sText), eAppearanceType);
                        // Inserting at a rising index keeps the relay type fields in their own
                        // order ahead of the option entries.
                        textList.Insert(nCount, formattedText);
                        nCount++;
                    }
                }
            }
            
            return textList;
        }

        /// Get the current catalog number
        public override string OrderingCode
        {
            get
            {
                // Box texts are joined with no separator; the gap between boxes exists only on
                // screen.
                StringBuilder sBuilder = new StringBuilder();
                foreach (OrderingCodeField codeField in m_optionFieldList)
                {
                    sBuilder.Append(codeField.Text);
                }
                return sBuilder.ToString();
            }
        }

        /// Sets the Text boxes to readonly state
        public override bool ReadOnly
        {
            get
            {
                return m_bReadOnly;
            }
            set
            {
                // The flag is kept so AddControls can apply it again to boxes built later; fixed
                // fields stay read-only whatever value is set.
                m_bReadOnly = value;
                foreach (OrderingCodeField codeField in m_optionFieldList)
                {
                    codeField.ReadOnly = value;
                }
            }
        }
        #region Internal Functions
        
        /// Get/sets the Relay type this Manager displays as a catalog number
        internal override RelayType Relay
        {
            get
            {
                return m_relay;
            }
            set
            {
                // AddControls must run first so UpdateOrderingNumber fills the boxes of the new
                // relay; setting null leaves the panel empty.
                m_relay = value;
                AddControls();
                UpdateOrderingNumber();
            }
        }

        #endregion
        #region Private

        private void Clear()
        {
            m_orderCodePanel.Controls.Clear();
            m_optionFieldList.Clear();
        }

        private void UpdateOrderingNumber()
        {
            // Each field reads its value from its own source; option fields with no selected code
            // keep their current text.
            foreach (OrderingCodeField field in m_optionFieldList)
            {
                field.UpdateDisplay();
            }
        }

        private void AddControls()
        {
            Clear();
            if (m_relay != null)
            {
                PopulateOrderingCodeFieldList();
                // New boxes start read-only only when fixed, so the stored flag is reapplied to
                // them here, before layout.
                ReadOnly = m_bReadOnly;
                SetControlLocations();
                AddEventHandlers();
            }
        }

        private void AddEventHandlers()
        {
            foreach (OrderingCodeField field in m_optionFieldList)
            {
                // Every box reports to the same two handlers, so copy and selection act on the
                // whole row at once.
                field.CopyPasteRequestedEvent += new OrderingCodeField.CopyPasteRequested(
                           CopyPasteRequestedEventHandler);
                field.FocusChangedEvent += new OrderingCodeField.FocusChanged(FocusChangedEventHandler);
            }
        }

        private void SetControlLocations()
        {
            if (m_optionFieldList.Count > 0)
            {
                // All boxes share one row, centred vertically in the panel using the first box's
                // height.
                Point point = new Point(0, (m_orderCodePanel.Height - m_optionFieldList[0].Size.Height) / 2);
                Graphics g = m_orderCodePanel.CreateGraphics();
                float nDpi = g.DpiX;
                // Box widths are sized in 96-DPI units and scaled by 96/DPI; at 120 DPI the
                // multiplier is 0.8, so a 40-pixel box becomes (int)(40 * 0.8 + 0.5) = 32.
                float nMultiplier = 96.0f / nDpi;
                g.Dispose();

                // This moves the panel itself, and only the difference from the shift already
                // applied is added on each layout; at 96 DPI the shift is zero, and at 120 DPI it
                // is 2 * 24 / 96 * 128 = 64 pixels.
                int nPanelShift = (int)(2.0f * (nDpi - 96.0f) / 96.0f * 128.0f);
                m_orderCodePanel.Left -= nPanelShift - m_nPanelShift;
                m_nPanelShift = nPanelShift;
                int nTabIndex = 0;
                foreach (OrderingCodeField codeField in m_optionFieldList)
                {
                    // Adding 0.5 before the cast rounds the scaled width to the nearest pixel
                    // instead of truncating it.
                    float fWidth = codeField.Size.Width * nMultiplier + 0.5f;
                    codeField.Size = new Size((int)fWidth, codeField.Size.Height);
                    // Every box gets an 8.25 point font in its own family, whatever font the panel
                    // uses.
                    codeField.Font = new Font(codeField.Font.FontFamily, 8.25f);
                    // Tab order follows list order, so tabbing moves left to right across the
                    // number.
                    codeField.TabIndex = nTabIndex++;
                    codeField.Location = point;

                    // The next box starts after this box's scaled width plus the
                    // CONTROL_SEPERATION gap.
                    point = new Point(point.X + codeField.Size.Width + CONTROL_SEPERATION, point.Y);
                }
            }
        }

        private void PopulateOrderingCodeFieldList()
        {
            // Relay type fields come first and options after them, the same order
            // FixFormattedTextList and OrderingCode rely on.
            foreach (RelayTypeField field in m_relay.RelayTypeFields)
            {
                m_optionFieldList.Add(CreateOrderingCodeField(field));
            }

            foreach (CatalogNumberOption option in m_relay.Options)
            {
                m_optionFieldList.Add(new OptionOrderingCodeField(m_orderCodePanel, option, ALLOW_PASTE));
            }
        }

        private OrderingCodeField CreateOrderingCodeField(RelayTypeField p_typeField)
        {
            OrderingCodeField codeField = null;
            // The field type picks the box kind: fixed text is read-only, relay type text is
            // editable but checked against its text, and option fields are checked against the
            // field's possible values.
            switch (p_typeField.Type)
            {
                case RelayTypeField.FieldType.Fixed:
                    codeField = new FixedOrderingCodeField(m_orderCodePanel, p_typeField.Value, ALLOW_PASTE);
                    break;
                case RelayTypeField.FieldType.RelayType:
                    codeField = new RelayTypeOrderingCodeField(m_orderCodePanel, p_typeField.Value, ALLOW_PASTE);
                    break;
                case RelayTypeField.FieldType.Option:
                    codeField = new RelayOptionOrderingCodeField(m_orderCodePanel, p_typeField, m_relay, ALLOW_PASTE);
                    break;
                default:
                    throw new ApplicationException("Unrecognized field type");
            }
            // When the relay type field reports a change, the box refreshes itself through
            // ValueChangedHandler, which by default calls UpdateDisplay.
            p_typeField.FieldChangedEvent += new RelayTypeField.FieldChanged(codeField.ValueChangedHandler);

            return codeField;
        }

        /// <summary>
        /// Only copy requests do anything here; paste requests (false) are ignored.
        /// </summary>
        private void CopyPasteRequestedEventHandler(bool p_bCopy)
        {
            if (p_bCopy)
            {
                // The clipboard gets the whole joined number, not just the box that raised the
                // request.
                Clipboard.SetDataObject(this.OrderingCode);
            }
        }

        /// <summary>
        /// Returns the first relay in RelayList whose IsMatchOfBasicRelayType accepts the code, or
        /// null when none does.
        /// </summary>
        private RelayType FindMatchingRelay(string p_sOrderingCode)
        {
            RelayType matchRelay = null;
            foreach (RelayType relay in RelayList)
            {
                if (relay.IsMatchOfBasicRelayType(p_sOrderingCode))
                {
                    matchRelay = relay;
                    break;
                }
            }
            return matchRelay;
        }

        /// <summary>
        /// Focus entering any box selects the text of every box and focus leaving clears every
        /// selection, so the number highlights as one piece; nothing changes while read-only.
        /// </summary>
        private void FocusChangedEventHandler(OrderingCodeField p_field, bool p_bFocusLost)
        {
            if (!m_bReadOnly)
            {
                foreach (OrderingCodeField loopField in m_optionFieldList)
                {
                    loopField.Selected = !p_bFocusLost;
                }
            }
        }

        #endregion
        #region Private Constants

        /// <summary>
        /// Horizontal gap in pixels between neighbouring boxes.
        /// </summary>
        private const int CONTROL_SEPERATION = 3;
        /// <summary>
        /// With false, context menus offer only Copy, Ctrl+V raises no request, and the typed-key
        /// message in KeyPressEventHandler is never shown.
        /// </summary>
        private const bool ALLOW_PASTE = false;
        #endregion
        #region Classes

        /// <summary>
        /// Wraps one TextBox, which is added to the panel during construction, and raises
        /// copy/paste and focus events for the manager.
        /// </summary>
        private abstract class OrderingCodeField
        {
            public const int CHARACHTER_WIDTH = 8;  // in pixels
            public const int CHARACHTER_HEIGHT = 16;
            public delegate void CopyPasteRequested(bool p_bCopy);
            public event CopyPasteRequested CopyPasteRequestedEvent;
            public delegate void FocusChanged(OrderingCodeField p_field, bool p_bFocusLost);
            public event FocusChanged FocusChangedEvent;

            /// <summary>
            /// A fixed field's box stays read-only for good, because the ReadOnly setter ORs this
            /// flag in.
            /// </summary>
            public OrderingCodeField(Panel p_orderingCodePanel, bool p_bFixedField, bool p_bAllowPaste)
            {
                m_allowPaste = p_bAllowPaste;
                m_bFixedField = p_bFixedField;
                m_textBox = new TextBox();
                // Keeping the selection visible without focus lets the manager highlight every
                // box, not only the focused one.
                m_textBox.HideSelection = false;
                m_textBox.TextAlign = HorizontalAlignment.Center;
                m_textBox.ReadOnly = p_bFixedField;
                m_textBox.Validating += new System.ComponentModel.CancelEventHandler(ValidatingEventHandler);
                m_textBox.KeyDown += new KeyEventHandler(KeyDownEventHandler);
                m_textBox.KeyUp += new KeyEventHandler(KeyUpEventHandler);
                m_textBox.KeyPress += new KeyPressEventHandler(KeyPressEventHandler);
                m_textBox.GotFocus += new EventHandler(GotFocusEventHandler);
                m_textBox.LostFocus += new EventHandler(LostFocusEventHandler);
                // The colour must follow read-only changes, since read-only boxes use the control
                // colour.
                m_textBox.ReadOnlyChanged += new EventHandler(TextBoxReadOnlyChangedEventHandler);

                if (p_bAllowPaste)
                {
                    MenuItem[] menuItems = new MenuItem[] { new MenuItem(OrderingCodeCoreResources.Copy, CopyClickHandler), 
                                                            new MenuItem(OrderingCodeCoreResources.Paste, PasteClickHandler) };
                    m_textBox.ContextMenu = new ContextMenu(menuItems);
                }
                else
                {
                    MenuItem[] menuItems = new MenuItem[] { new MenuItem(OrderingCodeCoreResources.Copy, CopyClickHandler) };
                    m_textBox.ContextMenu = new ContextMenu(menuItems);
                }

                p_orderingCodePanel.Controls.Add(m_textBox);
                // A new box is valid, so it starts white or in the control colour depending on
                // read-only.
                SetTextBoxColor();
            }

            public string Text
            {
                get
                {
                    return m_textBox.Text;
                }
                set
                {
                    m_textBox.Text = value;
                }
            }

            public virtual void ValueChangedHandler() //Default implementation
            {
                UpdateDisplay();
            }
            public abstract void UpdateDisplay();

            public bool Valid
            {
                get
                {
                    return m_bValid;
                }
                set
                {
                    m_bValid = value;
                    SetTextBoxColor();
                }
            }

            public Point Location
            {
                get
                {
                    return m_textBox.Location;
                }
                set
                {
                    m_textBox.Location = value;
                }
            }
            public Size Size
            {
                get
                {
                    return m_textBox.Size;
                }
                set
                {
                    m_textBox.Size = value;
                }
            }
            public Font Font
            {
                get
                {
                    return m_textBox.Font;
                }
                set
                {
                    m_textBox.Font = value;
                }
            }
            public int TabIndex
            {
                get
                {
                    return m_textBox.TabIndex;
                }
                set
                {
                    m_textBox.TabIndex = value;
                }
            }
            public bool ReadOnly
            {
                get
                {
                    return m_textBox.ReadOnly;
                }
                set
                {
                    m_textBox.ReadOnly = value || m_bFixedField;
                }
            }
            public bool Selected
            {
                get
                {
                    // A box counts as selected whenever any of its text is highlighted.
                    return m_textBox.SelectionLength > 0;
                }
                set
                {
                    if (value)
                    {
                        m_textBox.SelectionStart = 0;
                        m_textBox.SelectionLength = m_textBox.Text.Length;
                    }
                    else
                    {
                        m_textBox.SelectionLength = 0;
                    }
                }
            }
            protected abstract void Validating();
            protected int FindMaximumCharactersForOption(CatalogNumberOption p_option)
            {
                // Starting at 1 gives an option with no codes, or only empty names, a
                // one-character box.
                int nMax = 1;
                foreach (CatalogNumberOptionCode code in p_option.GetCatalogOptionCodes(true, true))
                {
                    if (code.Name.Length > nMax)
                    {
                        nMax = code.Name.Length;
                    }
                }
                
                return nMax;
            }
            protected Size GetSizeOfTextBox(int p_nNumberOfCharacters)
            {
                // Two extra character widths of padding; 3 characters give a 40 by 16 pixel box
                // before DPI scaling in SetControlLocations.
                return new Size((p_nNumberOfCharacters + 2) * CHARACHTER_WIDTH, CHARACHTER_HEIGHT);
            }
            #region Private Functions
            private void TextBoxReadOnlyChangedEventHandler(Object sender, EventArgs e)
            {
                SetTextBoxColor();
            }
            private void ValidatingEventHandler(Object sender, System.ComponentModel.CancelEventArgs e)
            {
                // The event is never cancelled, so focus always moves on even when the text is
                // invalid; invalid text is only coloured.
                Validating();
            }
            private void KeyUpEventHandler(Object sender, KeyEventArgs e)
            {
                e.Handled = true;
            }
            private void KeyDownEventHandler(Object sender, KeyEventArgs e)
            {
                // Every key-down is marked handled; Ctrl+C asks for a copy, and Ctrl+V asks for a
                // paste only when pasting is allowed.
                bool bHandled = true;
                if (e.Control && CopyPasteRequestedEvent != null)
                {
                    if (e.KeyCode == Keys.C)
                    {
                        CopyPasteRequestedEvent(true);
                    }
                    if (e.KeyCode == Keys.V)
                    {
                        if (m_allowPaste)
                        {
                            CopyPasteRequestedEvent(false);
                        }
                    }
                }
                e.Handled = bHandled;
            }
            private void KeyPressEventHandler(Object sender, KeyPressEventArgs e)
            {
                if (!m_textBox.ReadOnly && m_allowPaste)
                {
                    //if it is a copy or paste key ignore it...
                    if (e.KeyChar != 3 && e.KeyChar != 22)
                    {
                        MessageBox.Show(OrderingCodeCoreResources.OrderNumberMayOnlyBePasted,
                                            OrderingCodeCoreResources.ConfigurationWizard);
                    }
                }
                // Every typed character is marked handled, so key presses never change the box
                // text; text changes come only from code.
                e.Handled = true;
            }
            private void LostFocusEventHandler(Object sender, EventArgs e)
            {
                if (FocusChangedEvent != null)
                {
                    FocusChangedEvent(this, true);
                }
            }
            private void GotFocusEventHandler(Object sender, EventArgs e)
            {
                if (FocusChangedEvent != null)
                {
                    FocusChangedEvent(this, false);
                }
            }
            private void CopyClickHandler(Object sender, EventArgs e)
            {
                if (CopyPasteRequestedEvent != null)
                {
                    CopyPasteRequestedEvent(true);
                }
            }
            private void PasteClickHandler(Object sender, EventArgs e)
            {
                if (CopyPasteRequestedEvent != null)
                {
                    CopyPasteRequestedEvent(false);
                }
            }
            private void SetTextBoxColor()
            {
                // Invalid takes precedence: an invalid box is yellow whether read-only or not.
                Color backColor = ReadOnly ? READONLY_COLOR : NORMAL_COLOR;
                m_textBox.BackColor = m_bValid ? backColor : ERROR_COLOR;
            }

            #endregion
            #region Private data
            private bool m_bValid = true;
            private TextBox m_textBox;
            public readonly Color NORMAL_COLOR = Color.White;
            public readonly Color ERROR_COLOR = Color.Yellow;
            public readonly Color READONLY_COLOR = Color.FromKnownColor(KnownColor.Control);
            private readonly bool m_allowPaste = false;
            private bool m_bFixedField;
            #endregion
        }

        private class FixedOrderingCodeField : OrderingCodeField
        {
            public FixedOrderingCodeField(Panel p_orderingCodePanel, string p_sText, bool p_bAllowPaste)
                : base(p_orderingCodePanel, true, p_bAllowPaste)
            {
                m_sText = p_sText;
                Size = GetSizeOfTextBox(p_sText.Length);
            }
            protected override void Validating()
            {
                // Valid only when the text is exactly the fixed string.
                Valid = m_sText == Text ? true : false;
            }
            #region Internal Functions
            public string FixedText
            {
                get
                {
                    return m_sText;
                }
            }
            public override void UpdateDisplay()
            {
                Text = m_sText;
            }
            #endregion
            #region Private Data
            private string m_sText = null;
            #endregion
        }

        private class OptionOrderingCodeField : OrderingCodeField
        {
            public OptionOrderingCodeField(Panel p_orderingCodePanel, CatalogNumberOption p_option, bool p_allowPaste)
                : base(p_orderingCodePanel, p_option is CatalogNumberOptionFixed, p_allowPaste)
            {
                m_option = p_option;
                m_option.SelectedOptionChangedEvent += new CatalogNumberOption.SelectedOptionChanged(m_option_SelectedOptionChangedEvent);
                Size = GetSizeOfTextBox(FindMaximumCharactersForOption(p_option));
            }
            public override void UpdateDisplay()
            {
                // With no selected code the text is left as it is.
                if (m_option.SelectedOptionCode != null)
                {
                    Text = m_option.SelectedOptionCode.Name;
                }
            }
            protected override void Validating()
            {
                bool bValidated = false;
                // Every code whose name matches is checked: the already-selected code keeps the
                // current validity, an enabled code becomes the selection and is valid, and a
                // disabled code shows a message and stays invalid.
                foreach (CatalogNumberOptionCode code in m_option.OptionCodes)
                {
                    if (code.Name == Text)
                    {
                        if (code == m_option.SelectedOptionCode)
                        {
                            bValidated = Valid;
                        }
                        else if(code.Enabled)
                        {
                            bValidated = true;
                            m_option.SelectedOptionCode = code;
                        }
                        else
                        {
                            MessageBox.Show(OrderingCodeCoreResources.OptionNotAvailable, OrderingCodeCoreResources.ConfigurationWizard);
                        }
                    }
                }
                Valid = bValidated;
                // Any failed check clears the option's selection, so the option no longer holds a
                // code the box does not show.
                if (!bValidated)
                {
                    m_option.SelectedOptionCode = null;
                }
            }
            private void m_option_SelectedOptionChangedEvent(CatalogNumberOption p_sender)
            {
                // A selection change shows the new code's name and marks the box valid; a cleared
                // selection only marks it invalid and keeps the old text.
                if (p_sender != null && p_sender.SelectedOptionCode != null)
                {
                    Text = p_sender.SelectedOptionCode.Name;
                    Valid = true;
                }
                else
                {
                    Valid = false;
                }
            }
            private CatalogNumberOption m_option;
        }

        private class RelayTypeOrderingCodeField : OrderingCodeField
        {
            public RelayTypeOrderingCodeField(Panel p_orderingCodePanel, string p_sText, bool p_allowPaste)
                : base(p_orderingCodePanel, false, p_allowPaste)
            {
                m_sText = p_sText;
                Size = GetSizeOfTextBox(p_sText.Length);
            }
            protected override void Validating()
            {
                Valid = m_sText == Text ? true : false;
            }
            public override void UpdateDisplay()
            {
                Text = m_sText;
            }
            public string FixedText
            {
                get
                {
                    return m_sText;
                }
            }
            #region Private Data
            private string m_sText = null;
            #endregion
        }

        private class RelayOptionOrderingCodeField : OrderingCodeField
        {
            public RelayOptionOrderingCodeField(Panel p_orderingCodePanel, RelayTypeField p_typeField, RelayType p_relayType, bool p_allowPaste)
                : base(p_orderingCodePanel, false, p_allowPaste)
            {
                m_relayType = p_relayType;
                m_typeField = p_typeField;
                // Starting at 0 means a field with no possible values still gets a box two
                // characters wide from the padding.
                int nMax = 0;
                foreach (String code in m_typeField.PossibleValues)
                {
                    if (code.Length > nMax)
                    {
                        nMax = code.Length;
                    }
                }
                Size = GetSizeOfTextBox(nMax);

                m_sDefaultValue = p_typeField.Value;
            }
            protected override void Validating()
            {
                // Valid only when the text equals one of the field's possible values.
                Valid = m_typeField.PossibleValues.Contains(Text);
            }
            public override void UpdateDisplay()
            {
                // The field cuts its own part out of the relay's whole catalog number.
                Text = m_typeField.GetValue(m_relayType.CatalogNumber);
            }
            #region Private Data
            private RelayTypeField m_typeField = null;
            private RelayType m_relayType = null;
            private string m_sDefaultValue = null;
            #endregion
        }

        #endregion
        #region Private Data
        /// <summary>
        /// Boxes in display order: relay type fields, then options.
        /// </summary>
        private List<OrderingCodeField> m_optionFieldList = new List<OrderingCodeField>();
        private RelayType m_relay = null;
        private Panel m_orderCodePanel = null;
        private bool m_bReadOnly = false;
        /// <summary>
        /// Horizontal shift in pixels already subtracted from the panel's Left, kept so a new
        /// layout applies only the difference.
        /// </summary>
        private int m_nPanelShift = 0;
        #endregion
    }
}
