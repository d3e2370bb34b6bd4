/*
 * Builds a report heading label whose font and alignment follow its level, and can register it as
 * a bookmark under a table-of-contents parent. Create keeps the label it builds, and
 * GetTableOfContent and Height read that stored label afterwards.
 */
using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders
{
    internal class TitleBuilder : LabelBuilder
    {
        private const float TitleHeight = 33;
        private readonly XRControl _tableOfContentParent;
        private readonly bool _addToBookmarks;
        private XRLabel _label;
        private readonly bool _hasTocParent = true;
        private bool _useTitleCase = true;
        private readonly string _bookmarkText = string.Empty;

        /// <summary>
        /// Uses the protected base constructor, so width and top are not checked, the label is not
        /// multi-line and its height stays at 33. The text is lowered before ToTitleCase because
        /// ToTitleCase leaves all-capitals words unchanged; lowering first turns "MODULE inputs"
        /// into "Module Inputs".
        /// </summary>
        public TitleBuilder(string title, uint level, float top, float width, XRControl tableOfContentParent,
            bool hasTocParent = true, bool useTitleCase = true, bool addToBookmarks = true)
            : base(title)
        {
            _tableOfContentParent = tableOfContentParent;
            _hasTocParent = hasTocParent;
            _useTitleCase = useTitleCase;
            _addToBookmarks = addToBookmarks;
            TopF = top;
            WidthF = width;
            HeightF = TitleHeight;
            Text = _useTitleCase
                ? CultureInfo.CurrentCulture.TextInfo.ToTitleCase(title.ToLower(CultureInfo.CurrentCulture))
                : title;
            _bookmarkText = _useTitleCase
                ? CultureInfo.CurrentCulture.TextInfo.ToTitleCase(title.ToLower(CultureInfo.CurrentCulture))
                : title;

            // Level 1 is upper-cased and centred, while its bookmark keeps the title-case text.
            // Levels other than 1 to 5 keep the normal font and left alignment.
            switch (level)
            {
                case 1:
                    Text = title.ToUpper(CultureInfo.CurrentCulture);
                    Alignment = TextAlignment.MiddleCenter;
                    Font = ReportFont.Heading1;
                    break;
                case 2: Font = ReportFont.Heading2; break;
                case 3: Font = ReportFont.Heading3; break;
                case 4: Font = ReportFont.Heading4; break;
                case 5: Font = ReportFont.Heading5; break;
            }
        }

        /// <summary>
        /// The bookmark is set only when there is a TOC parent; when bookmarks are disabled, an
        /// empty string is assigned under that parent.
        /// </summary>
        public override XRControl Create()
        {
            _label = (XRLabel) base.Create();
            if (_hasTocParent)
            {
                _label.BookmarkParent = _tableOfContentParent;
                _label.Bookmark = _addToBookmarks ? _bookmarkText : string.Empty;
            }

            _label.KeepTogether = true;
            return _label;
        }

        /// <summary>
        /// Returns null until Create has run.
        /// </summary>
        internal XRLabel GetTableOfContent()
        {
            return _label;
        }

        /// <summary>
        /// Reads the created label once Create has run; before that the builder's layout height.
        /// </summary>
        public override float Height => _label != null ? _label.Height : HeightF;
    }
}
