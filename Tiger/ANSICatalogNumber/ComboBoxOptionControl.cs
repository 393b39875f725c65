/*
 * Builds one fixed-layout row for a catalog-number field: a name label, an owner-drawn combo box
 * of codes and a label for the chosen code's description, placed left to right. Subclasses fill
 * the combo box and decide what it shows through UpdateDisplay, ClearDisplay and DisplayOption.
 * They push text into the right-hand label with SetDescription. The combo box is disabled for
 * fixed fields, and ReadOnly can disable it further.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber
{
    /// <summary>
    /// One row of the option area: the field's description, an owner-drawn combo box with its
    /// codes and the description of the selected code. Controls show their selection from the
    /// start (DisplayOption is true) unless the owner turns it off.
    /// </summary>
    internal abstract class ComboBoxOptionControl : UserControl
    {
        /// <summary>
        /// Pixel widths. With a 4 px gap after the label and 8 px before the description, the row
        /// ends at 220 + 70 + 8 + 200 = 502 px.
        /// </summary>
        private const int LABEL_WIDTH = 220;
        private const int COMBOBOX_WIDTH = 70;

        private Label m_nameLabel = new Label();
        private ComboBox m_comboBox = new ComboBox();
        private Label m_descriptionLabel = new Label();
        private bool m_bFixedField;
        private bool m_bReadOnly = false;
        private bool m_bDisplayUnavailableOptionsInMessageBox = false;

        protected ComboBoxOptionControl(string p_sDescription, bool p_bFixedField)
        {
            m_bFixedField = p_bFixedField;

            m_nameLabel.Text = p_sDescription;
            m_nameLabel.AutoEllipsis = true;
            m_nameLabel.TextAlign = ContentAlignment.MiddleLeft;
            // Every control takes the combo box's height, so the row is one combo box tall plus
            // the 2 px added in Size below.
            m_nameLabel.SetBounds(0, 0, LABEL_WIDTH, m_comboBox.Height);

            m_comboBox.DropDownStyle = ComboBoxStyle.DropDown;
            m_comboBox.DrawMode = DrawMode.OwnerDrawFixed;
            m_comboBox.DrawItem += new DrawItemEventHandler(DrawItemEventHandler);
            m_comboBox.SetBounds(LABEL_WIDTH + 4, 0, COMBOBOX_WIDTH, m_comboBox.Height);
            // A fixed field can never be edited, and the ReadOnly setter keeps that rule.
            m_comboBox.Enabled = !p_bFixedField;

            m_descriptionLabel.AutoEllipsis = true;
            m_descriptionLabel.TextAlign = ContentAlignment.MiddleLeft;
            m_descriptionLabel.SetBounds(LABEL_WIDTH + COMBOBOX_WIDTH + 8, 0, 200, m_comboBox.Height);
            // Only the description label stretches with the row, so a wider row gives long
            // descriptions room before the ellipsis.
            m_descriptionLabel.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;

            Controls.Add(m_nameLabel);
            Controls.Add(m_comboBox);
            Controls.Add(m_descriptionLabel);
            Size = new Size(m_descriptionLabel.Right, m_comboBox.Height + 2);

            // This runs the subclass override before the subclass constructor body, so the
            // override may only rely on fields set by initializers.
            DisplayOption = true;
        }

        public ComboBox ComboBox
        {
            get { return m_comboBox; }
        }

        public bool FixedField
        {
            get { return m_bFixedField; }
        }

        public bool ReadOnly
        {
            get { return m_bReadOnly; }
            set
            {
                m_bReadOnly = value;
                // The combo box is enabled only when the field is neither read-only nor fixed.
                // Clearing ReadOnly on a fixed field still leaves it disabled.
                m_comboBox.Enabled = !(value || m_bFixedField);
            }
        }

        public bool DisplayUnavailableOptionsInMessageBox
        {
            get { return m_bDisplayUnavailableOptionsInMessageBox; }
            set { m_bDisplayUnavailableOptionsInMessageBox = value; }
        }

        /// <summary>
        /// An invalid field is shown with the error (yellow) background.
        /// </summary>
        public bool Valid
        {
            set { m_comboBox.BackColor = value ? Color.FromKnownColor(KnownColor.Window) : Color.Yellow; }
        }

        /// <summary>
        /// The code currently shown in the combo box.
        /// </summary>
        public string Value
        {
            // With the DropDown style this is the edit text, which may be typed and need not be
            // one of the items.
            get { return m_comboBox.Text; }
        }

        public abstract void UpdateDisplay();
        public abstract void ClearDisplay();
        internal abstract bool DisplayOption { get; set; }

        protected void SetDescription(string p_sDescription)
        {
            m_descriptionLabel.Text = p_sDescription;
        }

        protected virtual void DrawItemEventHandler(object p_senderObject, DrawItemEventArgs p_drawItemEventArgs)
        {
            // Index is -1 when there is no item to draw, such as the edit part with nothing
            // selected; then only the background is painted.
            p_drawItemEventArgs.DrawBackground();
            if (p_drawItemEventArgs.Index >= 0)
            {
                TextRenderer.DrawText(p_drawItemEventArgs.Graphics, m_comboBox.Items[p_drawItemEventArgs.Index].ToString(),
                    p_drawItemEventArgs.Font, p_drawItemEventArgs.Bounds, p_drawItemEventArgs.ForeColor, TextFormatFlags.Left);
            }
        }

        /// <summary>
        /// Width that shows the longest item in full, and never narrower than the combo box.
        /// </summary>
        protected int GetComboBoxDropDownWidth()
        {
            int nWidth = m_comboBox.Width;
            foreach (object item in m_comboBox.Items)
            {
                // Adding the scroll bar width keeps text clear of a list scroll bar. Example: a 70
                // px combo box, a widest item of 90 px and a 17 px scroll bar give 107; with no
                // items the result stays 70.
                nWidth = Math.Max(nWidth, TextRenderer.MeasureText(item.ToString(), m_comboBox.Font).Width + SystemInformation.VerticalScrollBarWidth);
            }
            return nWidth;
        }
    }
}
