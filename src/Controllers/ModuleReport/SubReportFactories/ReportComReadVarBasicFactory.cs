/*
 * Builds the report section for basic read-variable communication entries, or no section when the
 * repository has none. Create turns the collection into table rows and passes them to the nested
 * report. That report lays out a heading, a summary table of all entries, and then one detail band
 * per entry, each with its own heading and a single-row table. The section heading comes back
 * through tocTitle and is also the parent of every entry heading, so entries sit one level below
 * the section.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    using System.Linq;
    using System.Collections.Generic;
    using Utils;

    using DevExpress.XtraReports.UI;

    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
    using JaldeMex.Automation.SoMachineBasic.Entities.Report;
    using JaldeMex.Automation.SoMachineBasic.ReportTool;

    internal class ReportComReadVarBasicFactory : IReportFactory
    {
        public SombSubReport Create(IReportRepository reportRepository,
                                    PageSetup pageSetup,
                                    SubReport subReport,
                                    XRControl tocParent,
                                    float width,
                                    float height,
                                    int level,
                                    bool isFirstChild,
                                    out XRControl tocTitle)
        {
            // The rows are copied into an array before the collection is disposed at the end of
            // this block. The array also allows the count check and a second pass over the rows.
            using (ReportComReadVarBasicCollection comReadVarBasic = reportRepository.GetComReadVarBasicData())
            {
                TableListData[] values = comReadVarBasic.ToValues().ToArray();
                // With no entries both the result and the out heading are null, so the caller gets
                // nothing to add.
                if (values.Length == 0)
                {
                    tocTitle = null;
                    return null;
                }

                // Paper size and orientation come from the shared page setup, so this section
                // matches the rest of the document.
                ComReadVarBasicReport comReport = new ComReadVarBasicReport(tocParent, width, level, values, out tocTitle)
                {
                    PaperKind = pageSetup.PaperKind,
                    Landscape = pageSetup.IsLandscape
                };

                return new SombSubReport { ReportSource = comReport };
            }
        }

        /// <summary>
        /// Bands appear in the order they are added: the heading, then the summary table, then the
        /// per-entry detail bands.
        /// </summary>
        private class ComReadVarBasicReport : SombReport
        {
            internal ComReadVarBasicReport(XRControl tocParent, float width, int level, TableListData[] values, out XRControl tocTitle)
            {
                var titleOptions = new TitleOptions(LocalizationResources.lblReadVarBasic, level, tocParent) { WidthF = width };

                TitleBandOptions titleBandOptions = new TitleBandOptions(titleOptions);
                Band titleBand = titleBandOptions.CreateBand(out tocTitle);

                Bands.AddRange(new[] { titleBand });

                TableBandOptions tableBandOptions = new TableBandOptions { FormatOptions = KReport.COMFormat, Values = values };
                SombDetailReportBand tableBand = tableBandOptions.CreateBand(width);

                Bands.AddRange(new Band[] { tableBand });

                int level2 = 0;
                // Cast throws InvalidCastException if any row is not a ReportComReadVarBasic.
                foreach (var com in values.Cast<ReportComReadVarBasic>())
                {
                    XRControl comTocTitle;
                    // Each entry heading shows the entry's Address, one level deeper than the
                    // section. For example, with level 2 and three entries, three level-3 headings
                    // are created under tocTitle.
                    titleOptions = new TitleOptions(com.Address, level + 1, tocTitle) { WidthF = width, BookmarkText = string.Empty };
                    titleBandOptions = new TitleBandOptions(titleOptions);
                    titleBand = titleBandOptions.CreateBand(out comTocTitle);

                    tableBandOptions = new TableBandOptions { FormatOptions = KReport.ComReadDetailFormat, Values = new[] { com } };
                    tableBand = tableBandOptions.CreateBand(width);

                    // Pre-increment numbers the detail bands 1, 2, 3 in row order, so the first
                    // band gets 1, not 0.
                    SombDetailReportBand detailBand = new SombDetailReportBand { Level = ++level2 };
                    detailBand.Bands.AddRange(new XRControl[] { titleBand, tableBand });

                    Bands.AddRange(new[] { detailBand });
                }
            }
        }
    }
}
