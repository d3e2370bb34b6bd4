/*
 * Builds the symbols section as a single four-column table of Used, Address, Symbol and Comment.
 * The nested report derives from OneTableReport, which receives the repository's symbol data for
 * the sub report, and this class supplies the overrides for the title, column layout, header table
 * and content cells. Column order comes from CellsFormatDescription. CreateContentCells walks that
 * array by index alongside CellWidths and binds each cell's text to a property of the data rows by
 * name.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    using DevExpress.XtraPrinting;
    using DevExpress.XtraReports.UI;

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
    using JaldeMex.Automation.SoMachineBasic.Entities.Report;
    using JaldeMex.Automation.SoMachineBasic.ReportTool;

    internal class ReportSymbolsFactory : IReportFactory
    {
        public SombSubReport Create(
            IReportRepository reportRepository, 
            PageSetup pageSetup, 
            SubReport subReport, 
            XRControl tocParent, 
            float width, 
            float height, 
            int level, 
            bool isFirstChild, 
            out XRControl tocTitle)
        {

            // Only the sub report's Guid is passed on; the data itself is fetched in the nested
            // report's base constructor call.
            var rep =
                new SymbolsReport(reportRepository, subReport.Guid, width, tocParent, out tocTitle)
                    {
                        PaperKind = pageSetup.PaperKind, 
                        Landscape = pageSetup.IsLandscape
                    };
            return new SombSubReport { ReportSource = rep };
        }

        #region Nested type: SymbolsReport

        private class SymbolsReport : OneTableReport
        {
            /// <summary>
            /// These names are used as binding member names, so they must match the property names
            /// of the row objects in the symbols data.
            /// </summary>
            private const string UsedProperty = "Used";

            private const string AddressProperty = "Address";

            private const string SymbolProperty = "Symbol";

            private const string CommentProperty = "Comment";

            protected override string Title
            {
                get { return LocalizationResources.Symbols; }
            }

            /// <summary>
            /// Content cells draw only left and right borders, so no horizontal line closes the
            /// last row; returning true opts into the footer closing line.
            /// </summary>
            protected override bool AddTableFooterClosingLine
            {
                get { return true; }
            }

            protected override CellFormatOptions[] CellsFormatDescription
            {
                get
                {
                    // The array is built on first read and cached in CellsFormatOption, so later
                    // reads return the same objects. Its order is the column order, and
                    // CreateContentCells matches it to CellWidths by index.
                    return CellsFormatOption
                           ?? (CellsFormatOption = new[]
                                           {
                                               new CellFormatOptions
                                                   {
                                                       // The four width fractions 0.1, 0.25, 0.25 and 0.4
                                                       // add up to 1.0; taken of a 500-wide table they
                                                       // would be 50, 125, 125 and 200.
                                                       Header = LocalizationResources.Used, 
                                                       PropertyName = UsedProperty, 
                                                       WidthPercent = 0.1f,
                                                       BorderSide =
                                                           BorderSide.Left | BorderSide.Right
                                                   }, 
                                               new CellFormatOptions
                                                   {
                                                       Header = LocalizationResources.Address, 
                                                       PropertyName = AddressProperty, 
                                                       WidthPercent = 0.25f,
                                                       BorderSide =
                                                           BorderSide.Left | BorderSide.Right
                                                   }, 
                                               new CellFormatOptions
                                                   {
                                                       Header = LocalizationResources.Symbol, 
                                                       PropertyName = SymbolProperty, 
                                                       WidthPercent = 0.25f,
                                                       BorderSide =
                                                           BorderSide.Left | BorderSide.Right
                                                   }, 
                                               new CellFormatOptions
                                                   {
                                                       Header = LocalizationResources.Comment, 
                                                       PropertyName = CommentProperty, 
                                                       WidthPercent = 0.4f,
                                                       BorderSide =
                                                           BorderSide.Left | BorderSide.Right
                                                   }
                                           });
                }
            }

            /// <summary>
            /// The data is requested for the given Guid and handed straight to the base constructor
            /// together with the width and table-of-contents parent.
            /// </summary>
            public SymbolsReport(
                IReportRepository reportRepository, 
                Guid subReportGuid, 
                float width, 
                XRControl tocParent, 
                out XRControl tocTitle)
                : base(reportRepository.GetSymbolsData(subReportGuid), width, tocParent, out tocTitle) { }

            /// <summary>
            /// Only positions and styles the header table: it sits at the given top, spans the full
            /// width and draws all borders, unlike content cells, which draw only left and right.
            /// </summary>
            protected override XRTable CreateHeaderTable(float top, float width, XRControl tocParent)
            {
                // BookmarkParent ties the table to the section's entry in the table of contents.
                var headerTable = new XRTable
                                      {
                                          BookmarkParent = tocParent, 
                                          LocationF = new PointF(0, top), 
                                          WidthF = width, 
                                          Borders = BorderSide.All,
                                          Padding = new PaddingInfo(2, 2, 2, 0), 
                                          Font = ReportFont.TableHeader, 
                                          TextAlignment = TextAlignment.MiddleCenter
                                      };

                return headerTable;
            }

            protected override XRTableCell[] CreateContentCells(IEnumerable<TableListData> datas)
            {
                // cellIndex runs in step with the foreach, so CellWidths needs at least as many
                // entries as there are column definitions or the lookup fails with an index error.
                var cellIndex = 0;
                var cells = new List<XRTableCell>();
                foreach (var cellFormatOption in CellsFormatDescription)
                {
                    // Only the first column, Used, is top-centred; the other cells keep the
                    // default alignment.
                    var contentCell = cellIndex == 0 ? 
                        new XRTableCell 
                            { 
                                Borders = cellFormatOption.BorderSide, 
                                Width = CellWidths[cellIndex], 
                                TextAlignment = TextAlignment.TopCenter
                            }
                        : new XRTableCell
                            {
                                Borders = cellFormatOption.BorderSide,
                                Width = CellWidths[cellIndex]
                            };
                    // Binds the cell's Text to the named property of each item in datas, so one
                    // cell definition renders a value for every row.
                    contentCell.DataBindings.Add(new XRBinding(TextProperty, datas, cellFormatOption.PropertyName));
                    cells.Add(contentCell);
                    cellIndex++;
                }

                return cells.ToArray();
            }
        }

        #endregion
    }
}
