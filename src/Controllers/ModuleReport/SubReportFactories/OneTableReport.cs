/*
 * Builds a report section holding a title and one table whose columns come from
 * CellsFormatDescription. Initialize first turns each column's WidthPercent into a pixel width. It
 * then puts the title, with an optional page break before it, in a main detail band. With no data,
 * that band also gets a message and a header-only table. Otherwise a detail report band bound to
 * the data gets a per-page repeating header, one data-bound content row and an optional
 * closing-line footer. Subclasses supply the title, the columns and the footer choice, and can
 * override the PreUpdate and table/cell hooks, which run from the base constructor before the
 * subclass constructor body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    /// <summary>
    /// Allow to create a report with one table.
    /// [Title] [TableHeader] [TableHeader]  [TableHeader] [TableHeader] [TableHeader] 
    /// [TableItem] [TableItem]  [TableItem] [TableItem]  [TableItem] [TableItem]
    /// [TableItem] [TableItem]  [TableItem] [TableItem]  [TableItem] [TableItem]
    /// </summary>
    internal abstract class OneTableReport : SombReport
    {
        /// <summary>
        /// Name of the cell property that each content cell binds to its column's PropertyName.
        /// </summary>
        protected const string TextProperty = "Text";

        protected CellFormatOptions[] CellsFormatOption;

        /// <summary>
        /// Added to the main band only when addPageBreak is true, but disposed in every case.
        /// </summary>
        private XRPageBreak _pageBreak = new XRPageBreak { Location = new System.Drawing.Point(0, 0) };
        /// <summary>
        /// Holds the title and optional page break, plus the message and header table when there is
        /// no data.
        /// </summary>
        private SombDetailBand _mainDetailBand = new SombDetailBand {
            Name = "MainDetailBand",
            HeightF = 61,
            Padding = new PaddingInfo(0, 0, 0, 0, 100)
        };
        /// <summary>
        /// Stays null when the data is empty, as do the group header and table detail bands below;
        /// Dispose checks for this.
        /// </summary>
        private SombDetailReportBand _detailReportBand;
        private SombGroupHeaderBand _groupHeaderBand;
        private SombDetailBand _tableDetailBand;
        /// <summary>
        /// Index-aligned with CellsFormatDescription; header and content cells both read their
        /// width by the same index.
        /// </summary>
        protected int[] CellWidths;

        protected abstract string Title { get; }
        protected abstract CellFormatOptions[] CellsFormatDescription { get; }
        protected abstract bool AddTableFooterClosingLine { get; }

        /// <summary>
        /// When true, the empty-data message is the generic text; otherwise it is a formatted
        /// message that includes Title.
        /// </summary>
        protected virtual bool UseGenericMessage
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Margins are zeroed before Initialize builds the bands, so the section uses the full
        /// given width.
        /// </summary>
        protected OneTableReport(IEnumerable<TableListData> datas,
            float width, XRControl tocParent, out XRControl tocTitle,
            int level = 1, bool addPageBreak = true)
        {
            Margins = new System.Drawing.Printing.Margins(0, 0, 0, 0);
            Version = KReport.Version;
            Initialize(datas, width, tocParent, out tocTitle, level, addPageBreak);
        }

        void Initialize(IEnumerable<TableListData> datas, float width, XRControl tocParent, out XRControl tocTitle, int level, bool addPageBreak)
        {
            int j = 0;
            // Each width is floored, e.g. WidthPercent 0.25 with width 650 gives 162, so the
            // columns can add up to slightly less than width.
            CellWidths = new int[CellsFormatDescription.Length];
            foreach (var cell in CellsFormatDescription)
            {
                CellWidths[j] = (int)Math.Floor(cell.WidthPercent * width);
                j++;
            }

            // Materialized once so the emptiness check and the DataSource see the same elements.
            var datasArray = PreUpdate(datas, width).ToArray();
            const float dtY = 1;
            float top = dtY;

            // The title label also becomes the table-of-contents entry, and top comes back as the
            // position below it.
            XRLabel titleLabel = ReportControl.Title(level, Title, top, width, tocParent, out top, true, true);
            tocTitle = titleLabel;

            // The page break comes before the title so the section starts on a new page.
            _mainDetailBand.Controls.AddRange(addPageBreak ? new XRControl[] { _pageBreak, titleLabel } : new XRControl[] { titleLabel});
            Bands.AddRange(new Band[] { _mainDetailBand });

            if (!datasArray.Any())
            {
                const float lbX = 0;
                // Places the message one normal-font line plus two header-font lines below the
                // title.
                float lbY = top + ReportFont.FontScale(ReportFont.Normal.SizeInPoints) + ReportFont.FontScale(ReportFont.TableHeader.SizeInPoints) * 2;
                const float lbHeight = 23;
                string empty = UseGenericMessage ? LocalizationResources.NoDataDefine : string.Format(LocalizationResources.NoDataDefineInTheProject, Title);

                XRLabel label = ReportControl.Label(empty, ReportFont.Normal, new ReportRect(lbX, lbY, width, lbHeight), TextAlignment.MiddleCenter);
                // The header is still drawn so an empty section shows its column names.
                XRTable table = InitializeHeaderTable(top + 69, width, titleLabel);
                _mainDetailBand.Controls.AddRange(new XRControl[] { label, table });
                return;
            }

            // Bound to the array, so the inner detail band repeats once per element.
            _detailReportBand = new SombDetailReportBand
            {
                Level = 0,
                DataSource = datasArray
            };

            // Repeats on every page, so a table spanning pages keeps its column headings.
            _groupHeaderBand = new SombGroupHeaderBand()
            {
                Height = 1,
                RepeatEveryPage = true,
                WidthF = width
            };

            XRTable tableHeader = InitializeHeaderTable(0, width, titleLabel);
            _groupHeaderBand.Controls.AddRange(new XRControl[] { tableHeader });

            // Holds a single row; the data binding repeats it for each record.
            _tableDetailBand = new SombDetailBand
            {
                HeightF = 18
            };

            XRTable tableContent = CreateContentTable(width, datasArray);
            _tableDetailBand.Controls.AddRange(new XRControl[] { tableContent });

            // When enabled, a footer repeated on every page draws a line under the table.
            if (AddTableFooterClosingLine)
            {
                GroupFooterBand groupFooterBand = new GroupFooterBand
                {
                    Height = 1,
                    RepeatEveryPage = true,
                    WidthF = width
                };
                // An empty label with only its top border drawn forms the horizontal line.
                XRLabel labelClosingLine = new XRLabel
                {
                    WidthF = width,
                    Borders = BorderSide.Top,
                    Text = string.Empty
                };
                groupFooterBand.Controls.AddRange(new XRControl[] { labelClosingLine });
                _detailReportBand.Bands.AddRange(new Band[] { _tableDetailBand, _groupHeaderBand, groupFooterBand });
            }
            else
            {
                _detailReportBand.Bands.AddRange(new Band[] { _tableDetailBand, _groupHeaderBand});
            }

            Bands.AddRange(new Band[] { _detailReportBand });
        }

        protected virtual IEnumerable<TableListData> PreUpdate(IEnumerable<TableListData> datas, float width)
        {
            return datas;
        }

        /// <summary>
        /// Override point for the header table's styling; the title is set as its bookmark parent.
        /// </summary>
        protected virtual XRTable CreateHeaderTable(float top, float width, XRControl tocParent)
        {
            return new XRTable()
            {
                BookmarkParent = tocParent,
                LocationF = new System.Drawing.PointF(0, top),
                WidthF = width,
                Borders = BorderSide.None,
                Padding = new PaddingInfo(2, 2, 0, 0),
                Font = ReportFont.TableHeader,
                TextAlignment = TextAlignment.MiddleLeft
            };
        }

        /// <summary>
        /// Wraps the cells from CreateHeaderCells into a single row of a table from
        /// CreateHeaderTable.
        /// </summary>
        XRTable InitializeHeaderTable(float top, float width, XRControl tocParent)
        {
            XRTable table = CreateHeaderTable(top, width, tocParent);
            XRTableRow rowHeader = new XRTableRow { WidthF = width };
            table.Rows.Add(rowHeader);

            XRTableCell[] cells = CreateHeaderCells();
            rowHeader.Cells.AddRange(cells);

            return table;
        }

        /// <summary>
        /// One cell per column description, with its header text and width from CellWidths.
        /// </summary>
        protected virtual XRTableCell[] CreateHeaderCells()
        {
            int i = 0;
            List<XRTableCell> cells = new List<XRTableCell>();
            foreach (CellFormatOptions cellFormat in CellsFormatDescription)
            {
                XRTableCell cell = new XRTableCell
                {
                    Text = cellFormat.Header,
                    Width = CellWidths[i]
                };
                cells.Add(cell);
                i++;
            }
            return cells.ToArray();
        }

        /// <summary>
        /// Override point for the content table's styling; unlike the header, it has 2 units of top
        /// padding.
        /// </summary>
        protected virtual XRTable CreateContentTable(float top, float width)
        {
            return new XRTable()
            {
                LocationF = new System.Drawing.PointF(0, top),
                WidthF = width,
                Borders = BorderSide.None,
                Padding = new PaddingInfo(2, 2, 2, 0),
                Font = ReportFont.TableContent,
                TextAlignment = TextAlignment.TopLeft
            };
        }

        /// <summary>
        /// Builds the single content row that the detail band repeats per record.
        /// </summary>
        XRTable CreateContentTable(float width, IEnumerable<TableListData> datas)
        {
            XRTable tableContent = CreateContentTable(0, width);
            XRTableRow rowContent = new XRTableRow { WidthF = width };
            tableContent.Rows.Add(rowContent);

            XRTableCell[] cells = CreateContentCells(datas);
            rowContent.Cells.AddRange(cells);

            return tableContent;
        }

        /// <summary>
        /// One cell per column, each with its own border sides.
        /// </summary>
        protected virtual XRTableCell[] CreateContentCells(IEnumerable<TableListData> datas)
        {
            int i = 0;
            List<XRTableCell> cells = new List<XRTableCell>();
            foreach (CellFormatOptions cellFormat in CellsFormatDescription)
            {
                XRTableCell cell = new XRTableCell
                {
                    Borders = cellFormat.BorderSide,
                    Width = CellWidths[i]
                };

                // Binds the cell's Text to the column's named property on the current element of
                // datas.
                cell.DataBindings.Add(new XRBinding(TextProperty, datas, cellFormat.PropertyName));
                cells.Add(cell);
                i++;
            }
            return cells.ToArray();
        }

        /// <summary>
        /// Disposes the bands and page break this class created, then nulls the fields so a second
        /// call skips them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_groupHeaderBand != null)
            {
                _groupHeaderBand.Dispose();
            }
            if (_tableDetailBand != null)
            {
                _tableDetailBand.Dispose();
            }
            if (_detailReportBand != null)
            {
                _detailReportBand.Dispose();
            }
            if (_mainDetailBand != null)
            {
                _mainDetailBand.Dispose();
            }
            if (_pageBreak != null)
            {
                _pageBreak.Dispose();
            }
            _pageBreak = null;
            _mainDetailBand = null;
            _tableDetailBand = null;
            _detailReportBand = null;
            _groupHeaderBand = null;
            base.Dispose(disposing);
        }
    }
}
