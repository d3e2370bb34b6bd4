/*
 * Turns the repository's MoveAbsolute PTO data into a report section. Create reads the entries and
 * returns null when there are none. Otherwise it passes an Allocated key-value row and the entry
 * rows to the nested report class. That class stacks a title, the key-value table, a summary table
 * of all entries and one detail band per entry. It hands its title back through tocTitle so
 * table-of-contents entries can nest under it.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    using DevExpress.XtraReports.UI;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
    using JaldeMex.Automation.SoMachineBasic.Entities.Report;
    using JaldeMex.Automation.SoMachineBasic.ReportTool;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// MoveAbsolute factory
    /// </summary>
    internal class ReportPtoMoveAbsoluteFactory : IReportFactory
    {
        /// <summary>
        /// Creates the specified report <param>reportRepository</param>
        /// </summary>
        /// <param name="reportRepository"></param>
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
            // The entry is disposed when Create leaves this block, both on the empty path and
            // after the report is built.
            using (var entry = reportRepository.GetPtoMoveAbsoluteData())
            {
                // ToArray reads the entries once, so the length check and the report both use the
                // same fixed array.
                var values = entry.ToValues().ToArray();

                // With no entries no section is produced: the caller gets null and a null
                // tocTitle, since an out parameter must be assigned on every path.
                if (values.Length == 0)
                {
                    tocTitle = null;
                    return null;
                }

                // A single key-value row; Allocated is formatted with the invariant culture so the
                // number reads the same in any locale.
                var config = new TableListData[]
                                 {
                                     new KeyValueData(LocalizationResources.Allocated, entry.Allocated.ToString(CultureInfo.InvariantCulture)),
                                 };

                // Paper size and orientation are copied from the page setup so the section matches
                // the rest of the document.
                var report = new MoveAbsolutePtoReport(tocParent, width, level, config, values, out tocTitle)
                {
                    PaperKind = pageSetup.PaperKind,
                    Landscape = pageSetup.IsLandscape
                };

                return new SombSubReport { ReportSource = report };
            }
        }

        /// <summary>
        /// Class used to build the report
        /// </summary>
        private class MoveAbsolutePtoReport : SombReport
        {
            internal MoveAbsolutePtoReport(XRControl tocParent, float width, int level, IEnumerable<TableListData> properties, TableListData[] values, out XRControl tocTitle)
            {
                var titleOptions = new TitleOptions(LocalizationResources.lblMoveAbsolutePto, level, tocParent) { WidthF = width };
                // CreateBand assigns tocTitle here, and this must happen before the loop, which
                // parents each entry's title to it.
                var titleBand = new TitleBandOptions(titleOptions).CreateBand(out tocTitle);
                this.Bands.AddRange(new[] { titleBand });

                var propertiesTableOptions = new TableBandOptions { Level = 1, FormatOptions = CellFormatOptions.KeyValueFormatOptions, Values = properties };
                var propertiesBand = propertiesTableOptions.CreateBand(width);

                var valuesTableOptions = new TableBandOptions { Level = 2, FormatOptions = KReport.PTOFormat, Values = values };
                var valuesBand = valuesTableOptions.CreateBand(width);
                this.Bands.AddRange(new[] { propertiesBand, valuesBand });

                // Create Details
                int internalLevel = 3;
                // Cast throws InvalidCastException if any row is not a ReportPtoMoveAbsolute, so
                // values must hold only that type.
                foreach (var moveAbsolutePto in values.Cast<ReportPtoMoveAbsolute>().ToArray())
                {
                    XRControl bookmarkTocTitle;
                    // Each entry is titled by its Address one level below the section title and
                    // nested under tocTitle in the table of contents.
                    var bookmarkTitleOptions = new TitleOptions(moveAbsolutePto.Address, level + 1, tocTitle) { WidthF = width, BookmarkText = string.Empty };
                    var titleBookmarkBand = new TitleBandOptions(bookmarkTitleOptions).CreateBand(out bookmarkTocTitle);

                    var moveAbsoluteValuesTableOptions = new TableBandOptions { FormatOptions = KReport.MoveAbsolutePtoFormat, Values = new[] { moveAbsolutePto } };
                    var moveAbsoluteValuesBand = moveAbsoluteValuesTableOptions.CreateBand(width);

                    // Pre-increment numbers the detail bands upward from 4, one per entry in array
                    // order, so three entries get 4, 5 and 6.
                    var detailReport = new SombDetailReportBand { Level = ++internalLevel };
                    detailReport.Bands.AddRange(new XRControl[] { titleBookmarkBand, moveAbsoluteValuesBand });
                    this.Bands.AddRange(new[] { detailReport });
                }
            }
        }
    }
}
