/*
 * Extends the label options into a report heading whose level chooses the font and alignment.
 * CreateControl adds a bookmark under an optional table-of-contents parent and sets KeepTogether.
 * Unlike TitleBuilder, it has no setting that leaves the bookmark text empty.
 */
using System;
using System.Globalization;
using DevExpress.XtraReports.UI;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils
{
    internal class TitleOptions : LabelOptions
    {
        internal bool HasTocParent { get; set; }

        internal XRControl TocParent { get; set; }

        internal string BookmarkText { get; set; }


        /// <summary>
        /// A negative level throws, and levels 0 and above 5 keep the normal font and left
        /// alignment. The text is lowered before ToTitleCase so that all-capitals words are
        /// title-cased too. Level 1 shows the upper-cased text but bookmarks the title-case form.
        /// </summary>
        internal TitleOptions(string text, int level, XRControl tocParent = null, bool hasTocParent = true, bool useTitleCase = true) : base(text)
        {
            if (level < 0)
                throw new ArgumentException("Title's level cannot be negative");

            HeightF = 33;
            HasTocParent = hasTocParent;
            TocParent = tocParent;
            Text = useTitleCase
                ? CultureInfo.CurrentCulture.TextInfo.ToTitleCase(text.ToLower(CultureInfo.CurrentCulture))
                : text;
            BookmarkText = useTitleCase
                ? CultureInfo.CurrentCulture.TextInfo.ToTitleCase(text.ToLower(CultureInfo.CurrentCulture))
                : text;

            switch (level)
            {
                case 1:
                    Text = text.ToUpper(CultureInfo.CurrentCulture);
                    Alignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
                    Font = ReportFont.Heading1;
                    break;
                case 2: Font = ReportFont.Heading2; break;
                case 3: Font = ReportFont.Heading3; break;
                case 4: Font = ReportFont.Heading4; break;
                case 5: Font = ReportFont.Heading5; break;
            }
        }

        internal override XRControl CreateControl()
        {
            var title = base.CreateControl();
            // With HasTocParent true and no parent given, BookmarkParent is set to null while the
            // bookmark text is still assigned.
            if (HasTocParent)
            {
                title.BookmarkParent = TocParent;
                title.Bookmark = BookmarkText;
            }

            title.KeepTogether = true;

            return title;
        }
    }
}
