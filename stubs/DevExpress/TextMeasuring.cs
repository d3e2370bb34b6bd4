// Stand-in for DevExpress printing internals (DevExpress.XtraPrinting.Native): measuring text and breaking it into
// lines, done here with System.Drawing (GDI+). Called members only.
using System.Collections.Generic;
using System.Drawing;

namespace DevExpress.XtraPrinting.Native
{
    /// <summary>Measures text with GDI+.</summary>
    public class GdiPlusMeasurer
    {
        private const float PixelDpi = 96f;

        /// <summary>Size of <paramref name="text"/> in <paramref name="font"/>, in <paramref name="unit"/> (pixel: 96 dots per inch).</summary>
        public SizeF MeasureString(string text, Font font, GraphicsUnit unit)
        {
            using (var bitmap = new Bitmap(1, 1))
            {
                bitmap.SetResolution(PixelDpi, PixelDpi);
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.PageUnit = unit;
                    return graphics.MeasureString(text ?? string.Empty, font);
                }
            }
        }
    }

    /// <summary>Breaks text into the lines that fit a box.</summary>
    public class TextFormatter
    {
        private readonly GraphicsUnit _unit;
        private readonly GdiPlusMeasurer _measurer;

        /// <summary>Creates the formatter measuring with <paramref name="measurer"/> in <paramref name="unit"/>.</summary>
        public TextFormatter(GraphicsUnit unit, GdiPlusMeasurer measurer)
        {
            _unit = unit;
            _measurer = measurer;
        }

        /// <summary>Height of <paramref name="lineCount"/> lines of <paramref name="font"/>, in <paramref name="unit"/>.</summary>
        public static float CalculateHeightOfLines(Font font, int lineCount, GraphicsUnit unit)
        {
            float lineHeight = unit == GraphicsUnit.Pixel ? font.GetHeight(96f) : font.GetHeight(100f);
            return lineHeight * lineCount;
        }

        /// <summary>
        /// The lines <paramref name="text"/> breaks into at <paramref name="width"/>, words kept whole where they fit; with
        /// <see cref="StringFormatFlags.LineLimit"/> only the whole lines that fit in <paramref name="height"/>.
        /// </summary>
        public string[] FormatMultilineText(string text, Font font, float width, float height, StringFormat format)
        {
            var lines = new List<string>();
            foreach (var paragraph in (text ?? string.Empty).Replace("\r\n", "\n").Split('\n'))
            {
                string current = string.Empty;
                foreach (var word in paragraph.Split(' '))
                {
                    string candidate = current.Length == 0 ? word : current + " " + word;
                    if (current.Length == 0 || Fits(candidate, font, width))
                    {
                        current = candidate;
                    }
                    else
                    {
                        lines.Add(current);
                        current = word;
                    }
                    while (current.Length > 1 && !Fits(current, font, width))
                    {
                        int cut = current.Length - 1;
                        while (cut > 1 && !Fits(current.Substring(0, cut), font, width))
                        {
                            cut--;
                        }
                        lines.Add(current.Substring(0, cut));
                        current = current.Substring(cut);
                    }
                }
                lines.Add(current);
            }

            if (format != null && (format.FormatFlags & StringFormatFlags.LineLimit) != 0)
            {
                float lineHeight = CalculateHeightOfLines(font, 1, _unit);
                int fitting = lineHeight > 0 ? (int)(height / lineHeight) : lines.Count;
                if (fitting < lines.Count)
                {
                    lines.RemoveRange(fitting, lines.Count - fitting);
                }
            }
            return lines.ToArray();
        }

        private bool Fits(string text, Font font, float width)
        {
            return _measurer.MeasureString(text, font, _unit).Width <= width;
        }
    }
}
