// Stand-in for the third-party GotXtraCC progress bar control (GotXtraCC.XtraProgressBar): a bar filled to
// BarValue of BarMax with an optional text (begin text, percentage, end text).
using System.Drawing;
using System.Windows.Forms;

namespace GotXtraCC
{
    public class XtraProgressBar : Control
    {
        public enum TextShown { None, Percentage }

        int barValue, barMax = 100;

        public XtraProgressBar() { SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true); }

        public int BarValue { get { return barValue; } set { barValue = value; Invalidate(); } }
        public int BarMax { get { return barMax; } set { barMax = value; Invalidate(); } }
        public Color BarColor1 { get; set; } = Color.SteelBlue;
        public BorderStyle BorderStyle { get; set; }
        public string TextBegin { get; set; } = "";
        public string TextEnd { get; set; } = "";
        public Font TextFont { get; set; }
        public TextShown TextContentShown { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            int width = barMax <= 0 ? 0 : Width * barValue / barMax;
            using (var brush = new SolidBrush(BarColor1)) e.Graphics.FillRectangle(brush, 0, 0, width, Height);
            if (TextContentShown == TextShown.Percentage)
                TextRenderer.DrawText(e.Graphics, TextBegin + (barMax <= 0 ? 0 : 100 * barValue / barMax) + "%" + TextEnd, TextFont ?? Font, ClientRectangle, ForeColor);
        }
    }
}
