/*
 * Builds a DevExpress XRLabel from layout values set by a chain of constructors. Each constructor
 * adds one setting on top of the one before, down to the protected text-only constructor that sets
 * the defaults. Multi-line labels are wrapped into explicit lines using GDI+ measurement, and the
 * label height is then recomputed from the number of lines. The wrapped lines are kept in _lines,
 * which the constructors fill and Create may replace before copying them into the label. Because
 * of that, Width or Height changes made after construction can alter the wrapping.
 */
using System;
using System.Linq;
using DevExpress.Utils;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Native;
using DevExpress.XtraReports.UI;
using System.Drawing;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders
{
    internal class LabelBuilder : AbstractXrControlBuilder
    {
        /// <summary>
        /// Trimmed text shown by the label; TitleBuilder overwrites it after construction.
        /// </summary>
        protected string Text;
        /// <summary>
        /// Lines handed to XRLabel.Lines; starts as the whole text in one entry and is replaced by
        /// the wrapped result for multi-line labels.
        /// </summary>
        private string[] _lines;
        protected TextAlignment Alignment = TextAlignment.MiddleLeft;
        protected Font Font = ReportFont.Normal;
        private readonly bool _isMultiline;
        private readonly Color _foreColor = DXColor.Black;

        /// <summary>
        /// Every public constructor ends here, so each label starts borderless at 0,0 and 23 pixels
        /// high; a null text throws on Trim.
        /// </summary>
        protected LabelBuilder(string text)
        {
            Text = text.Trim();
            _lines = new[] { Text };
            Borders = BorderSide.None;
            TopF = 0;
            LeftF = 0;
            HeightF = 23;
        }

        public LabelBuilder(string text, float width) : this(text)
        {
            if (width < 0)
                throw new ArgumentException("width cannot be negative");

            WidthF = width;
        }

        public LabelBuilder(string text, float top, float width) : this(text, width)
        {
            if (top < 0)
                throw new ArgumentException("top cannot be negative");

            TopF = top;
        }

        /// <summary>
        /// The font check runs only after the chained constructors have already set text, position
        /// and width.
        /// </summary>
        public LabelBuilder(string text, float top, float width, TextAlignment alignment, Font font, Color textColor)
            : this(text, top, width)
        {
            if (font == null)
                throw new ArgumentNullException("font");

            Alignment = alignment;
            Font = font;
            _foreColor = textColor;
        }

        public LabelBuilder(string text, float top, float width, TextAlignment alignment, Font font, Color textColor,
            BorderSide borders) : this(text, top, width, alignment, font, textColor)
        {
            Borders = borders;
        }

        public LabelBuilder(string text, bool isMultiline, float top, float width, TextAlignment alignment, Font font,
            Color textColor, BorderSide borders) : this(text, top, width, alignment, font, textColor, borders)
        {
            _isMultiline = isMultiline;
        }

        /// <summary>
        /// The given height only serves as the wrapping limit: with LineLimit, lines that do not
        /// fit in it are left out, and HeightF is then replaced by the height of the lines actually
        /// kept.
        /// </summary>
        public LabelBuilder(string text, bool isMultiline, float top, float width, float height,
            TextAlignment alignment, Font font, Color textColor, BorderSide borders)
            : this(text, isMultiline, top, width, alignment, font, textColor, borders)
        {
            HeightF = height;
            _lines = WordWrap(Text, WidthF - 6 /*XTRA Label inner padding*/, HeightF, Font);
            HeightF = TextFormatter.CalculateHeightOfLines(Font, _lines.Length, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// Joins the texts with the separator and sizes the label from a per-text line estimate
        /// before wrapping. A null texts array gets through the join, which returns an empty
        /// string, but fails in HeightInPixelsFor.
        /// </summary>
        public LabelBuilder(string[] texts, string separator, float top, float width, TextAlignment alignment,
            Font font, Color textColor, BorderSide borders)
            : this(
                ConcatStringsArray(texts, separator), true, top, width,
                HeightInPixelsFor(texts, width, font),
                alignment, font, textColor, borders)
        {
            if (separator == null)
                throw new ArgumentNullException("separator");

            // Strips every wrapped line and every separator from the joined text, so whatever is
            // left is text the height limit cut off. For example, if "Alpha, Beta" wrapped to the
            // single line "Alpha, ", then "Beta" is left and added as one extra line so it still
            // appears.
            var concatResult = ConcatStringsArray(texts, separator);

            var linesRemove = (from linesW in _lines where !String.IsNullOrEmpty(linesW) select linesW).ToArray();
            concatResult = linesRemove.Aggregate(concatResult,
                (current, line) => current.Replace(line, String.Empty));
            if (!String.IsNullOrEmpty(separator))
                concatResult = concatResult.Replace(separator, String.Empty);

            concatResult = concatResult.Trim();
            if (concatResult.Length > 0)
            {
                var list = _lines.ToList();
                list.Add(concatResult);
                _lines = list.ToArray();
            }

            // The height follows the final line count, so an added leftover line makes the label
            // one line taller.
            HeightF = TextFormatter.CalculateHeightOfLines(Font, _lines.Length, GraphicsUnit.Pixel);
        }

        public override float Left
        {
            get { return LeftF; }
            set { LeftF = value; }
        }

        public override float Top
        {
            get { return TopF; }
            set { TopF = value; }
        }

        public override float Width
        {
            get { return WidthF; }
            set { WidthF = value; }
        }

        public override float Height
        {
            get { return HeightF; }
            set { HeightF = value; }
        }

        /// <summary>
        /// Height the current lines need in the label font, without changing HeightF.
        /// </summary>
        public float LinesHeight => TextFormatter.CalculateHeightOfLines(Font, _lines.Length, GraphicsUnit.Pixel);

        /// <summary>
        /// True when the text, measured on one line, is wider than the label and has not already
        /// been split into several lines.
        /// </summary>
        private bool IsNeededWordWrap
        {
            get
            {
                var totalWidthOfText = WidthInPixelsFor(Text, Font);

                return _lines == null
                    ? totalWidthOfText > WidthF
                    : totalWidthOfText > WidthF && !(_lines.Length > 1);
            }
        }

        public override XRControl Create()
        {
            // Re-wraps with the current width and height, which may differ from those used in the
            // constructor.
            if (_isMultiline && IsNeededWordWrap)
                _lines = WordWrap(Text, WidthF - 6 /*XTRA Label inner padding*/, HeightF, Font);

            // Each call makes a new label. Multiline and WordWrap both follow the multi-line flag,
            // and AutoWidth stays off so the label keeps the builder's width.
            var lbl = new XRLabel
            {
                Text = Text,
                Lines = _lines,
                LocationF = new PointF(LeftF, TopF),
                SizeF = new SizeF(WidthF, HeightF),
                TextAlignment = Alignment,
                Borders = Borders,
                Font = Font,
                ForeColor = _foreColor,
                Multiline = _isMultiline,
                WordWrap = _isMultiline,
                Padding = new PaddingInfo(2, 2, 0, 0, 100),
                AutoWidth = false
            };

            return lbl;
        }

        /// <summary>
        /// Splits text into lines that fit the width, measured in pixels with GDI+. LineLimit keeps
        /// only lines that fit fully within the height, and NoClip leaves glyphs that overhang the
        /// layout box unclipped.
        /// </summary>
        private static string[] WordWrap(string text, float width, float height, Font font)
        {
            var graph = GraphicsUnit.Pixel;
            var measurer = new GdiPlusMeasurer();
            var tf = new TextFormatter(graph, measurer);
            var format = new StringFormat(StringFormatFlags.FitBlackBox | StringFormatFlags.LineLimit |
                                          StringFormatFlags.NoClip);

            return tf.FormatMultilineText(text, font, width, height, format);
        }

        /// <summary>
        /// Width of the text laid out on a single line, in pixels.
        /// </summary>
        private static float WidthInPixelsFor(string text, Font font)
        {
            var measurer = new GdiPlusMeasurer();
            return measurer.MeasureString(text, font, GraphicsUnit.Pixel).Width;
        }

        /// <summary>
        /// Returns an empty string for a null or empty list. {"A", "B", "C"} with "; " gives "A; B;
        /// C", and a null separator joins with nothing.
        /// </summary>
        private static string ConcatStringsArray(System.Collections.Generic.IList<string> texts, string separator)
        {
            if (texts == null || texts.Count == 0)
                return String.Empty;

            var concatResult = texts[0];
            for (var i = 1; i < texts.Count; i++)
                concatResult = String.Format("{0}{1}{2}", concatResult, separator, texts[i]);

            return concatResult;
        }

        /// <summary>
        /// Counts one line per text, or two when the text is wider than the label. Three texts of
        /// which one is too wide give 1 + 2 + 1 = 4 lines, converted to pixels with the font's line
        /// height.
        /// </summary>
        private static float HeightInPixelsFor(string[] texts, float width, Font font)
        {
            var linesByText = (from text in texts
                select WidthInPixelsFor(text, font)
                into textWidth
                select textWidth > width ? 2 : 1).Sum();
            var numLines = Math.Max(texts.Length, linesByText);

            return TextFormatter.CalculateHeightOfLines(font, numLines, GraphicsUnit.Pixel);
        }
    }
}
