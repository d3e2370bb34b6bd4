/*
 * Holds label settings as properties and turns them into a new XRLabel on each CreateControl call.
 * The defaults match LabelBuilder's: trimmed text, left-middle alignment, no borders, 23 pixels
 * high at 0,0, normal font and black text.
 */
using System.Drawing;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using DevExpress.Utils;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils
{
    internal class LabelOptions : ControlOptions
    {
        internal string Text { get; set; }

        internal TextAlignment Alignment { get; set; }

        internal Font Font { get; set; }

        internal bool IsMultiline { get; set; }

        internal Color ForeColor { get; set; }

        internal LabelOptions(string text)
        {
            Text = text.Trim();
            Alignment = TextAlignment.MiddleLeft;
            Borders = BorderSide.None;
            TopF = 0;
            LeftF = 0;
            HeightF = 23;
            Font = ReportFont.Normal;
            IsMultiline = false;
            ForeColor = DXColor.Black;
        }

        /// <summary>
        /// Unlike LabelBuilder, this sets no explicit lines, word wrap or padding; only Multiline
        /// follows IsMultiline.
        /// </summary>
        internal override XRControl CreateControl()
        {
            var lbl = new XRLabel
            {
                Text = Text,
                LocationF = new PointF(LeftF, TopF),
                SizeF = new SizeF(WidthF, HeightF),
                TextAlignment = Alignment,
                Borders = Borders,
                Font = Font,
                ForeColor = ForeColor,
                Multiline = IsMultiline,
            };

            return lbl;
        }

    }
}
