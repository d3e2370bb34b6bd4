/*
 * Builds the MoveRelative PTO section of the module report from repository data. Create returns
 * null when the repository yields no entries. Otherwise it gives the nested report class an
 * Allocated row plus the entry rows. The report class lays out a title, the Allocated table, a
 * summary table of every entry and then a detail band per entry. It returns its title through
 * tocTitle so the caller and the per-entry titles nest beneath it.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using DevExpress.XtraReports.UI;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
    using JaldeMex.Automation.SoMachineBasic.Entities.Report;
    using JaldeMex.Automation.SoMachineBasic.ReportTool;

    /// <summary>
    /// MoveRelative factory
    /// </summary>
    internal class ReportPtoMoveRelativeFactory : IReportFactory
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
            // Disposal of the entry happens on leaving this block, whichever return is taken.
            using (var entry = reportRepository.GetPtoMoveRelativeData())
            {
                // Materialised once into an array that serves both the emptiness test and the
                // report body.
                var values = entry.ToValues().ToArray();

                // An empty result means no section at all; tocTitle must still be assigned, so it
                // is set to null alongside the null return.
                if (values.Length == 0)
                {
                    tocTitle = null;
                    return null;
                }

                // Allocated is rendered with the invariant culture, keeping its digits independent
                // of the user's regional settings.
                var config = new TableListData[]
                                 {
                                     new KeyValueData(LocalizationResources.Allocated, entry.Allocated.ToString(CultureInfo.InvariantCulture)),
                                 };

                // Page size and landscape flag come from the page setup passed in by the caller.
                var report = new MoveRelativePtoReport(tocParent, width, level, config, values, out tocTitle)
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
        private class MoveRelativePtoReport : SombReport
        {
            internal MoveRelativePtoReport(XRControl tocParent, float width, int level, IEnumerable<TableListData> properties, TableListData[] values, out XRControl tocTitle)
            {
                var titleOptions = new TitleOptions(LocalizationResources.lblMoveRelativePto, level, tocParent) { WidthF = width };
                // tocTitle is produced by this CreateBand call, and the loop below depends on it
                // already being set.
                var titleBand = new TitleBandOptions(titleOptions).CreateBand(out tocTitle);
                this.Bands.AddRange(new[] { titleBand });

                var propertiesTableOptions = new TableBandOptions { Level = 1, FormatOptions = CellFormatOptions.KeyValueFormatOptions, Values = properties };
                var propertiesBand = propertiesTableOptions.CreateBand(width);

                // The summary table lists all entries together in the shared PTO format, at band
                // level 2 after the Allocated table at level 1.
                var valuesTableOptions = new TableBandOptions { Level = 2, FormatOptions = KReport.PTOFormat, Values = values };
                var valuesBand = valuesTableOptions.CreateBand(width);
                this.Bands.AddRange(new[] { propertiesBand, valuesBand });

                // Create Details
                int internalLevel = 3;
                // If any row is not a ReportPtoMoveRelative, Cast throws InvalidCastException
                // during ToArray.
                foreach (var moveAbsolutePto in values.Cast<ReportPtoMoveRelative>().ToArray())
                {
                    XRControl bookmarkTocTitle;
                    // The entry's Address becomes its title, one level deeper than the section
                    // title and attached under tocTitle.
                    var bookmarkTitleOptions = new TitleOptions(moveAbsolutePto.Address, level + 1, tocTitle) { WidthF = width, BookmarkText = string.Empty };
                    var titleBookmarkBand = new TitleBandOptions(bookmarkTitleOptions).CreateBand(out bookmarkTocTitle);

                    var moveAbsoluteValuesTableOptions = new TableBandOptions { FormatOptions = KReport.MoveRelativePtoFormat, Values = new[] { moveAbsolutePto } };
                    var moveAbsoluteValuesBand = moveAbsoluteValuesTableOptions.CreateBand(width);

                    // Levels rise from 4 by one per entry, so the second entry's detail band gets
                    // level 5.
                    var detailReport = new SombDetailReportBand { Level = ++internalLevel };
                    detailReport.Bands.AddRange(new XRControl[] { titleBookmarkBand, moveAbsoluteValuesBand });
                    this.Bands.AddRange(new[] { detailReport });
                }
            }
        }
    }
}
