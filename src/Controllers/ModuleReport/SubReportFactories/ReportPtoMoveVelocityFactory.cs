/*
 * Produces the MoveVelocity PTO section of the module report from repository data. With no entries
 * Create returns null. With entries it builds an Allocated key-value table and passes it with the
 * rows to the nested report class. That class adds a title, the Allocated table, an overview table
 * of all entries and one detail band per entry. The section title goes back out through tocTitle
 * for the caller and for the per-entry titles beneath it.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
    using JaldeMex.Automation.SoMachineBasic.Entities.Report;
    using JaldeMex.Automation.SoMachineBasic.ReportTool;
    using DevExpress.XtraReports.UI;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// MoveVelocity factory
    /// </summary>
    internal class ReportPtoMoveVelocityFactory : IReportFactory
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
            // The using block disposes the entry once Create returns, including when it returns
            // null.
            using (var entry = reportRepository.GetPtoMoveVelocityData())
            {
                // ToArray fixes the entries in one pass, so Length and the report see identical
                // data.
                var values = entry.ToValues().ToArray();

                // Nothing to report yields a null sub-report; the out tocTitle is nulled because
                // every path must assign it.
                if (values.Length == 0)
                {
                    tocTitle = null;
                    return null;
                }

                // Allocated uses the invariant culture, so its text does not vary with the current
                // locale.
                var config = new TableListData[]
                                 {
                                     new KeyValueData(LocalizationResources.Allocated, entry.Allocated.ToString(CultureInfo.InvariantCulture)),
                                 };

                // The report takes paper kind and orientation from the page setup.
                var report = new MoveVelocityPtoReport(tocParent, width, level, config, values, out tocTitle)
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
        private class MoveVelocityPtoReport : SombReport
        {
            internal MoveVelocityPtoReport(XRControl tocParent, float width, int level, IEnumerable<TableListData> properties, TableListData[] values, out XRControl tocTitle)
            {
                var titleOptions = new TitleOptions(LocalizationResources.lblMoveVelocityPto, level, tocParent) { WidthF = width };
                // This call sets tocTitle, which has to exist before the loop attaches entry
                // titles to it.
                var titleBand = new TitleBandOptions(titleOptions).CreateBand(out tocTitle);
                this.Bands.AddRange(new[] { titleBand });

                var propertiesTableOptions = new TableBandOptions { Level = 1, FormatOptions = CellFormatOptions.KeyValueFormatOptions, Values = properties };
                var propertiesBand = propertiesTableOptions.CreateBand(width);

                var valuesTableOptions = new TableBandOptions { Level = 2, FormatOptions = KReport.PTOFormat, Values = values };
                var valuesBand = valuesTableOptions.CreateBand(width);
                this.Bands.AddRange(new[] { propertiesBand, valuesBand });

                // Create Details
                int internalLevel = 3;
                // Cast raises InvalidCastException on any row that is not a ReportPtoMoveVelocity.
                foreach (var moveAbsolutePto in values.Cast<ReportPtoMoveVelocity>().ToArray())
                {
                    XRControl bookmarkTocTitle;
                    // Each entry's title is its Address, created with the same level value as the
                    // section title and parented to tocTitle.
                    var bookmarkTitleOptions = new TitleOptions(moveAbsolutePto.Address, level, tocTitle) { WidthF = width, BookmarkText = string.Empty };
                    var titleBookmarkBand = new TitleBandOptions(bookmarkTitleOptions).CreateBand(out bookmarkTocTitle);

                    // A one-element array restricts this table to the current entry, shown in the
                    // velocity layout.
                    var moveAbsoluteValuesTableOptions = new TableBandOptions { FormatOptions = KReport.MoveVelocityPtoFormat, Values = new[] { moveAbsolutePto } };
                    var moveAbsoluteValuesBand = moveAbsoluteValuesTableOptions.CreateBand(width);

                    // Detail levels start at 4 and grow by one per entry, so with two entries they
                    // are 4 and 5.
                    var detailReport = new SombDetailReportBand { Level = ++internalLevel };
                    detailReport.Bands.AddRange(new XRControl[] { titleBookmarkBand, moveAbsoluteValuesBand });
                    this.Bands.AddRange(new[] { detailReport });
                }
            }
        }
    }
}
