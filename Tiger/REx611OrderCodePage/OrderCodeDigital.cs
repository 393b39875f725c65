using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DRAVEVIO.FI.REx611OrderCodePage
{
    /// <summary>
    /// One digit of the order code on the page: the text box with the digit, the combo box offering
    /// the digit's codes and the label describing the chosen code. Choosing a code in the combo box
    /// writes it to the text box; typing a known code selects it in the combo box; both show its
    /// description.
    /// </summary>
    internal class OrderCodeDigital
    {
        private TextBox textBox;
        private ComboBox comboBox;
        private Label descriptionLabel;
        private List<string> digitalOptions = new List<string>();
        private List<string> digitalDescriptionOptions = new List<string>();

        public OrderCodeDigital(TextBox textBox, ComboBox comboBox, Label descriptionLabel)
        {
            this.textBox = textBox;
            this.comboBox = comboBox;
            this.descriptionLabel = descriptionLabel;
            this.comboBox.SelectedIndexChanged += new EventHandler(ComboBoxSelectedIndexChanged);
            this.textBox.TextChanged += new EventHandler(TextBoxTextChanged);
        }

        /// <summary>
        /// The codes of the digit, in the order the combo box offers them.
        /// </summary>
        public List<string> DigitalOptions
        {
            get { return digitalOptions; }
            set
            {
                digitalOptions = value ?? new List<string>();
                comboBox.Items.Clear();
                comboBox.Items.AddRange(digitalOptions.ToArray());
                ShowDescription(digitalOptions.IndexOf(textBox.Text));
            }
        }

        /// <summary>
        /// The description of each code, by the same index as DigitalOptions.
        /// </summary>
        public List<string> DigitalDescriptionOptions
        {
            get { return digitalDescriptionOptions; }
            set
            {
                digitalDescriptionOptions = value ?? new List<string>();
                ShowDescription(digitalOptions.IndexOf(textBox.Text));
            }
        }

        private void ComboBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            int index = comboBox.SelectedIndex;
            if (index >= 0 && index < digitalOptions.Count && textBox.Text != digitalOptions[index])
            {
                textBox.Text = digitalOptions[index];
            }
            ShowDescription(index);
        }

        private void TextBoxTextChanged(object sender, EventArgs e)
        {
            int index = digitalOptions.IndexOf(textBox.Text);
            if (index >= 0 && comboBox.SelectedIndex != index)
            {
                comboBox.SelectedIndex = index;
            }
            ShowDescription(index);
        }

        private void ShowDescription(int index)
        {
            descriptionLabel.Text = index >= 0 && index < digitalDescriptionOptions.Count ? digitalDescriptionOptions[index] : string.Empty;
        }
    }
}
