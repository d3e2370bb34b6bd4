/*
 * Supplies the shared fonts and table-of-contents levels for generated reports, plus a small float
 * rectangle type for placing controls. Each font family is chosen on first use from the current
 * thread's UI culture language code. Outside Chinese, the label and header/footer families fall
 * back when a preferred family is missing, which ExistsFont detects by building a probe font and
 * checking the name GDI+ actually resolved. Font properties and table-of-contents levels are
 * created on first access and cached in static fields for the rest of the process, so every caller
 * shares the same instances.
 */
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using DevExpress.XtraReports.UI;
using System.Drawing;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils
{
    public static class ReportFont
    {
        #region Configure report fonts. 
        /// <summary>
        /// Base point size that every font property scales. For example, Heading1 is 10 × 1.6 = 16
        /// pt and HeaderFooter is 10 × 0.8 = 8 pt, so changing this resizes every report font in
        /// proportion.
        /// </summary>
        private const float _defaultFontSize = 10f;

        /// <summary>
        /// Height in report units (hundredths of an inch) of a line of text of <paramref name="sizeInPoints"/> points.
        /// </summary>
        public static float FontScale(float sizeInPoints)
        {
            // A point is 1/72 inch and a report unit is 1/100 inch, so 10 pt gives 10 × 100 / 72 ≈
            // 13.89 units and 72 pt gives exactly 100.
            return sizeInPoints * 100f / 72f;
        }

        /// <summary>
        /// Cached family names, where null or empty means not yet chosen. Once set they are never
        /// reset, so a later change of the thread's UI culture does not alter families already
        /// picked.
        /// </summary>
        static string _headerFooterFontFamily;

        static string _labelFontFamily;

        static string _codeFontFamily;

        private static string CodeFontFamily
        {
            get
            {
                // Resolved on the first call from the calling thread's UI culture. Chinese ("zh")
                // gets a dedicated family and every other language gets a fixed monospaced family;
                // TableContent and IlInstructions use the result.
                if (string.IsNullOrEmpty(_codeFontFamily))
                {
                    var currentCulture = System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
                    switch (currentCulture)
                    {
                        case "zh":
                            _codeFontFamily = "Microsoft YaHei"; break;
                        default:
                            _codeFontFamily = "Courier New"; break;
                    }
                }
                return _codeFontFamily;
            }
        }

        private static string LabelFontFamily
        {
            get
            {
                if (string.IsNullOrEmpty(_labelFontFamily))
                {
                    string currentCulture = System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
                    switch (currentCulture)
                    {
                        case "zh": _labelFontFamily = "Microsoft YaHei"; break;
                        // Outside Chinese, the preferred Unicode family is used only if ExistsFont
                        // confirms it is installed. Otherwise the basic fallback family is named
                        // directly, so GDI+ does not substitute one silently.
                        default: _labelFontFamily = ExistsFont("Arial Unicode MS") ? "Arial Unicode MS" : "Arial"; break;
                    }
                }
                return _labelFontFamily;
            }
        }

        private static string HeaderFooterFontFamily
        {
            get
            {
                if (string.IsNullOrEmpty(_headerFooterFontFamily))
                {
                    string currentCulture = System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
                    switch (currentCulture)
                    {
                        case "zh": _headerFooterFontFamily = "Microsoft YaHei"; break;
                        // Same test as LabelFontFamily, but when the Unicode family is missing the
                        // fallback is the monospaced family that CodeFontFamily uses. On such
                        // machines, header and footer text therefore looks different from labels.
                        default: _headerFooterFontFamily = ExistsFont("Arial Unicode MS") ? "Arial Unicode MS" : "Courier New"; break;
                    }
                }
                return _headerFooterFontFamily;
            }
        }

        /// <summary>
        /// Returns true as soon as any tried style resolves to the requested family, trying
        /// Regular, Bold, Italic, Underline and then all three combined. Several styles are needed
        /// because GDI+ refuses to build a font in a style the family lacks, so a bold-only family
        /// would fail a Regular-only test.
        /// </summary>
        private static bool ExistsFont(string font)
        {
            bool hasFont = ExistsFontWithStyle(font, FontStyle.Regular);

            if (!hasFont)
                hasFont = ExistsFontWithStyle(font, FontStyle.Bold);

            if (!hasFont)
                hasFont = ExistsFontWithStyle(font, FontStyle.Italic);

            if (!hasFont)
                hasFont = ExistsFontWithStyle(font, FontStyle.Underline);

            if (!hasFont)
                hasFont = ExistsFontWithStyle(font, FontStyle.Bold | FontStyle.Italic | FontStyle.Underline);
            return hasFont;
        }

        private static bool ExistsFontWithStyle(string font, FontStyle style)
        {
            bool exists = false;
            try
            {
                // When the named family is not installed, System.Drawing.Font substitutes a
                // default family instead of throwing, so the resolved Name is compared
                // case-insensitively with the request. A family lacking the requested style throws
                // ArgumentException instead, and the catches turn any failure into false. The
                // probe font is disposed by the using block.
                using (Font myFont = new Font(font, 8f, style))
                {
                    exists = string.Compare(font, myFont.Name, System.StringComparison.InvariantCultureIgnoreCase) == 0; //This just checks if you are trying to use arial, but will work for all fonts to see if there font has been loaded correctly.
                }
            }
            catch (System.ArgumentException)//Font family not found
            { }
            catch (System.Exception)
            { }
            return exists;
        }

        /// <summary>
        /// Lazily created fonts behind the public properties. They are shared by every caller and
        /// never disposed here, so a caller that disposed a returned font would leave later users
        /// holding a disposed object.
        /// </summary>
        static Font _coverFont;

        static Font _header1Font;

        static Font _header2Font;

        static Font _header3Font;

        static Font _header4Font;

        static Font _header5Font;

        static Font _headerFooterFont;

        static Font _normalFont;

        static Font _tableHeaderFont;

        static Font _tableContentFont;

        static Font _ilInstructionFont;

        static Font _ladderAddressFont;

        static Font _ladderSymbolFont;

        static Font _normalUnderlineFont;

        public static Font Cover
        {
            get
            {
                // Cover title: 10 × 2.4 = 24 pt, bold, in the label family.
                if (_coverFont == null)
                    _coverFont = new Font(LabelFontFamily, _defaultFontSize * 2.4f, FontStyle.Bold);
                return _coverFont;
            }
        }

        public static Font Heading1
        {
            get
            {
                if (_header1Font == null)
                    _header1Font = new Font(LabelFontFamily, _defaultFontSize * 1.6f, FontStyle.Bold);
                return _header1Font;
            }
        }

        public static Font Heading2
        {
            get
            {
                if (_header2Font == null)
                    _header2Font = new Font(LabelFontFamily, _defaultFontSize * 1.4f, FontStyle.Bold);
                return _header2Font;
            }
        }

        public static Font Heading3
        {
            get
            {
                // 12 pt, bold and underlined. Heading4 and Heading5 drop to the base 10 pt and
                // differ only by underline versus italic, so style rather than size separates the
                // lower heading levels.
                if (_header3Font == null)
                    _header3Font = new Font(LabelFontFamily, _defaultFontSize * 1.2f, FontStyle.Bold | FontStyle.Underline);
                return _header3Font;
            }
        }

        public static Font Heading4
        {
            get
            {
                if (_header4Font == null)
                    _header4Font = new Font(LabelFontFamily, _defaultFontSize, FontStyle.Underline);
                return _header4Font;
            }
        }

        public static Font Heading5
        {
            get
            {
                if (_header5Font == null)
                    _header5Font = new Font(LabelFontFamily, _defaultFontSize, FontStyle.Italic);
                return _header5Font;
            }
        }

        public static Font HeaderFooter
        {
            get
            {
                // 8 pt in the header/footer family, in regular style because no style argument is
                // given.
                if (_headerFooterFont == null)
                    _headerFooterFont = new Font(HeaderFooterFontFamily, _defaultFontSize * 0.8f);
                return _headerFooterFont;
            }
        }
        public static Font Normal
        {
            get
            {
                if (_normalFont == null)
                    _normalFont = new Font(LabelFontFamily, _defaultFontSize);
                return _normalFont;
            }
        }

        public static Font NormalUnderline
        {
            get
            {
                if (_normalUnderlineFont == null)
                    _normalUnderlineFont = new Font(LabelFontFamily, _defaultFontSize, FontStyle.Underline);
                return _normalUnderlineFont;
            }
        }

        public static Font TableHeader
        {
            get
            {
                // TableHeader and TableContent are both 8 pt, but headers use the bold label
                // family while cell contents use the code family.
                if (_tableHeaderFont == null)
                    _tableHeaderFont = new Font(LabelFontFamily, _defaultFontSize * 0.8f, FontStyle.Bold);
                return _tableHeaderFont;
            }
        }

        public static Font TableContent
        {
            get
            {
                if (_tableContentFont == null)
					_tableContentFont = new Font(CodeFontFamily, _defaultFontSize * 0.8f);
                return _tableContentFont;
            }
        }

        public static Font IlInstructions
        {
            get
            {
                if (_ilInstructionFont == null)
					_ilInstructionFont = new Font(CodeFontFamily, _defaultFontSize);
                return _ilInstructionFont;
            }
        }

        public static Font LadderAddress
        {
            get
            {
                // Same family, size and style as Normal, but held as a separate instance, so the
                // two can be changed independently.
                if (_ladderAddressFont == null)
                    _ladderAddressFont = new Font(LabelFontFamily, _defaultFontSize);
                return _ladderAddressFont;
            }
        }

        public static Font LadderSymbol
        {
            get
            {
                if (_ladderSymbolFont == null)
                    _ladderSymbolFont = new Font(LabelFontFamily, _defaultFontSize, FontStyle.Bold);
                return _ladderSymbolFont;
            }
        }

        /// <summary>
        /// Built once, on the first TocLevels read, from Level1 to Level5. Each level reuses the
        /// matching HeadingN font, so table-of-contents entries look like the headings they point
        /// to.
        /// </summary>
        private static XRTableOfContentsLevel[] _levels;

        private static XRTableOfContentsLevel _level1;

        private static XRTableOfContentsLevel Level1
        {
            get
            {
                // All five levels share the same fixed Height of 23; only the font differs between
                // levels.
                return _level1 ?? (_level1 = 
                    new XRTableOfContentsLevel
                    {
                        Font = Heading1, 
                        Height = 23
                    });
            }
        }

        private static XRTableOfContentsLevel _level2;

        private static XRTableOfContentsLevel Level2
        {
            get
            {
                return _level2 ?? (_level2 =
                    new XRTableOfContentsLevel
                    {
                        Font = Heading2,
                        Height = 23
                    });
            }
        }

        private static XRTableOfContentsLevel _level3;

        private static XRTableOfContentsLevel Level3
        {
            get
            {
                return _level3 ?? (_level3 =
                    new XRTableOfContentsLevel
                    {
                        Font = Heading3,
                        Height = 23
                    });
            }
        }

        private static XRTableOfContentsLevel _level4;

        private static XRTableOfContentsLevel Level4
        {
            get
            {
                return _level4 ?? (_level4 =
                    new XRTableOfContentsLevel
                    {
                        Font = Heading4,
                        Height = 23
                    });
            }
        }

        private static XRTableOfContentsLevel _level5;

        private static XRTableOfContentsLevel Level5
        {
            get
            {
                return _level5 ?? (_level5 =
                    new XRTableOfContentsLevel
                    {
                        Font = Heading5,
                        Height = 23
                    });
            }
        }

        internal static XRTableOfContentsLevel[] TocLevels
        {
            get
            {
                // Index 0 holds level 1, so heading level n maps to TocLevels[n - 1]. The same
                // array instance is returned on every call, so replacing one of its elements would
                // change it for every later report.
                return _levels ?? (_levels = new[] { Level1, Level2, Level3, Level4, Level5 });
            }
        }
        #endregion
    }

    /// <summary>
    /// Mutable float view over a System.Windows.Rect, used to place report controls. The WPF struct
    /// stores doubles, so each getter casts to float, and it rejects a negative width or height
    /// with an ArgumentException when constructed.
    /// </summary>
    public class ReportRect
    {
        private System.Windows.Rect Rect { get; set; }
       
        internal float Left { get { return (float)Rect.X; } }
      
        internal float Top { get { return (float)Rect.Y; } }

        internal float Width { get { return (float)Rect.Width; } }

        internal float Height { get { return (float)Rect.Height; } }

        internal DevExpress.Utils.PointFloat Point { get { return new DevExpress.Utils.PointFloat(Left, Top); } }

        internal System.Drawing.SizeF SizeF { get { return new System.Drawing.SizeF(Width, Height); } }

        internal static ReportRect Title(float top, float width)
        {
            // Title rows always start at the left edge with a fixed height of 33; only the
            // vertical position and the width vary.
            return new ReportRect(0, top, width, 33);
        }

        public ReportRect(float left, float top, float width, float height)
        {
            Rect = new System.Windows.Rect(left, top, width, height);
        }

        internal void AddTopSpace(float size)
        {
            // Moves the rectangle down by size while keeping its height, replacing the stored Rect
            // rather than editing it. A negative size moves it up.
            Rect = new System.Windows.Rect(Left, Top + size, Width, Height);
        }

        internal void UpdateTopValue(out float top)
        {
            // Gives the bottom edge so the caller can place the next control directly below: Top
            // 10 with Height 33 yields top = 43. The rectangle itself is left unchanged.
            top = Top + Height;
        }
    }
}
