/*
 * Builds catalog-number text as a sequence of pieces, each tagged with an appearance, and renders
 * it either as plain concatenated text or as an RTF string coloured by appearance. Colours live in
 * two dictionaries keyed by appearance; the constructor fills them with defaults and
 * LoadUserDefinedAppearances overlays values from ColorFactory. The RTF getter reads those
 * dictionaries and the optional DefaultFont at call time, so changing colours or font after
 * appending text affects the next rendering.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Text;

namespace DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber
{
    /// <summary>
    /// Collects the pieces of a catalog number with their appearance (normal, error, conflict) and
    /// renders them as plain text or as RTF for a RichTextBox.
    /// </summary>
    internal class CatalogNumberTextFormatter
    {
        /// <summary>
        /// RTF uses the numeric values 0, 1 and 2 of these members to pick colour-table entries, so
        /// adding or reordering members changes which colours each piece gets.
        /// </summary>
        public enum TextAppearanceType
        {
            Normal,
            Error,
            Conflict
        }

        public class FormattedText
        {
            private string m_sText;
            private TextAppearanceType m_eAppearanceType;

            public FormattedText(string p_sText, TextAppearanceType p_eAppearanceType)
            {
                m_sText = p_sText;
                m_eAppearanceType = p_eAppearanceType;
            }

            public string Text
            {
                get { return m_sText; }
            }

            public TextAppearanceType AppearanceType
            {
                get { return m_eAppearanceType; }
            }
        }

        /// <summary>
        /// Pieces in append order; Text and RTF both walk this list front to back.
        /// </summary>
        private List<FormattedText> m_formattedTextList = new List<FormattedText>();
        /// <summary>
        /// Both dictionaries need an entry for every appearance, or the RTF getter throws
        /// KeyNotFoundException; SetDefaultAppearances provides them.
        /// </summary>
        private Dictionary<TextAppearanceType, Color> m_foregroundColors = new Dictionary<TextAppearanceType, Color>();
        private Dictionary<TextAppearanceType, Color> m_backgroundColors = new Dictionary<TextAppearanceType, Color>();
        /// <summary>
        /// When null, RTF falls back to Microsoft Sans Serif at half-point size 17, that is 8.5 pt.
        /// </summary>
        private Font m_defaultFont = null;

        public CatalogNumberTextFormatter()
        {
            SetDefaultAppearances();
        }

        /// <summary>
        /// Returns the live list, so callers can edit or remove pieces directly.
        /// </summary>
        public List<FormattedText> FormattedTextList
        {
            get { return m_formattedTextList; }
        }

        public Font DefaultFont
        {
            get { return m_defaultFont; }
            set { m_defaultFont = value; }
        }

        /// <summary>
        /// Joins the pieces without separators and ignores their appearance, e.g. "AB" then "12"
        /// gives "AB12".
        /// </summary>
        public string Text
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                foreach (FormattedText text in m_formattedTextList)
                {
                    builder.Append(text.Text);
                }
                return builder.ToString();
            }
        }

        public void ClearText()
        {
            m_formattedTextList.Clear();
        }

        /// <summary>
        /// Pieces are not merged or checked; an empty string adds an entry that contributes no
        /// characters to either output.
        /// </summary>
        public void AppendText(string p_sText, TextAppearanceType p_eAppearanceType)
        {
            m_formattedTextList.Add(new FormattedText(p_sText, p_eAppearanceType));
        }

        /// <summary>
        /// Takes the colours of each appearance from the colour table (rich_text_foreground and
        /// rich_text_background attributes naming the appearance); others keep their defaults.
        /// </summary>
        public void LoadUserDefinedAppearances()
        {
            // Resetting first means an appearance the factory gives no colour for returns to its
            // default rather than keeping an earlier loaded value.
            SetDefaultAppearances();
            ColorFactory colorFactory = ColorFactory.GetInstance();
            foreach (TextAppearanceType type in new TextAppearanceType[] { TextAppearanceType.Normal, TextAppearanceType.Error, TextAppearanceType.Conflict })
            {
                // The appearance's enum name, such as "Error", is the key passed to the colour
                // factory; a result without a value leaves the current colour in place.
                Color? foreground = colorFactory.GetRichTextForegroundColor(type.ToString());
                if (foreground.HasValue)
                {
                    m_foregroundColors[type] = foreground.Value;
                }
                Color? background = colorFactory.GetRichTextBackgroundColor(type.ToString());
                if (background.HasValue)
                {
                    m_backgroundColors[type] = background.Value;
                }
            }
        }

        public string RTF
        {
            get
            {
                // Colour table: foreground and background of each appearance, in enum order.
                StringBuilder rtf = new StringBuilder();
                // RTF font sizes are in half-points, hence the doubling: a 9 pt font gives \fs18,
                // and fractional sizes are truncated, so 8.25 pt gives 16.
                string sFontName = m_defaultFont != null ? m_defaultFont.Name : "Microsoft Sans Serif";
                int nFontSize = m_defaultFont != null ? (int)(m_defaultFont.SizeInPoints * 2) : 17;
                // The colour table opens with an empty entry (the lone ";") that RTF numbers 0 as
                // the automatic colour, so the colours written below are numbered from 1.
                rtf.Append("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0 ").Append(sFontName).Append(";}}{\\colortbl ;");
                // Appearance i gets entries 2i+1 for foreground and 2i+2 for background: Normal 1
                // and 2, Error 3 and 4, Conflict 5 and 6; the bound 3 is the member count.
                for (int i = 0; i < 3; i++)
                {
                    AppendColor(rtf, m_foregroundColors[(TextAppearanceType)i]);
                    AppendColor(rtf, m_backgroundColors[(TextAppearanceType)i]);
                }
                rtf.Append("}\\f0\\fs").Append(nFontSize);
                foreach (FormattedText text in m_formattedTextList)
                {
                    // Matches the table numbering: an Error piece (value 1) gets \cf3 and
                    // \highlight4; the trailing space ends the control word and is not displayed.
                    int nIndex = (int)text.AppearanceType * 2 + 1;
                    rtf.Append("\\cf").Append(nIndex).Append("\\highlight").Append(nIndex + 1).Append(' ');
                    foreach (char c in text.Text)
                    {
                        // Backslash and braces are RTF control characters and must be escaped with
                        // a backslash; every other character is appended unchanged.
                        if (c == '\\' || c == '{' || c == '}')
                        {
                            rtf.Append('\\');
                        }
                        rtf.Append(c);
                    }
                }
                rtf.Append("}");
                return rtf.ToString();
            }
        }

        private static void AppendColor(StringBuilder p_rtf, Color p_color)
        {
            // Writes one colour-table entry, e.g. red gives \red255\green0\blue0; and the alpha
            // channel is dropped.
            p_rtf.Append("\\red").Append(p_color.R).Append("\\green").Append(p_color.G).Append("\\blue").Append(p_color.B).Append(';');
        }

        /// <summary>
        /// Called by the constructor and at the start of each user load, so both dictionaries
        /// always cover all three appearances.
        /// </summary>
        private void SetDefaultAppearances()
        {
            m_foregroundColors[TextAppearanceType.Normal] = Color.Black;
            m_backgroundColors[TextAppearanceType.Normal] = Color.White;
            m_foregroundColors[TextAppearanceType.Error] = Color.Red;
            m_backgroundColors[TextAppearanceType.Error] = Color.Yellow;
            m_foregroundColors[TextAppearanceType.Conflict] = Color.Blue;
            m_backgroundColors[TextAppearanceType.Conflict] = Color.Yellow;
        }
    }
}
