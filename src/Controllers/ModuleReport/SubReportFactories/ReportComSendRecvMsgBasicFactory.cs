/*
 * Builds the report section for basic send/receive-message communication entries, or no section
 * when the repository has none. Create copies the collection into rows and hands them to the
 * nested report. That report adds a heading, one summary table in the general COM format, and then
 * a detail band per entry, which pairs an Address heading with that entry's row in the
 * send/receive detail format. The out heading is both returned to the caller and used as the
 * parent of each entry heading.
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

    internal class ReportComSendRecvMsgBasicFactory : IReportFactory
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
            // Rows are materialized into an array before the collection is disposed. The array is
            // then counted and enumerated twice.
            using (ReportComSendRecvMsgBasicCollection comSendRecvMsgBasic = reportRepository.GetComSendRecvMsgBasicData())
            {
                TableListData[] values = comSendRecvMsgBasic.ToValues().ToArray();
                // An empty collection yields a null section and a null heading, so nothing is
                // inserted for it.
                if (values.Length == 0)
                {
                    tocTitle = null;
                    return null;
                }

                // The shared page setup supplies paper kind and orientation, keeping this section
                // consistent with the others.
                ComSendRecvMsgBasicReport comReport = new ComSendRecvMsgBasicReport(tocParent, width, level, values, out tocTitle)
                {
                    PaperKind = pageSetup.PaperKind,
                    Landscape = pageSetup.IsLandscape
                };

                return new SombSubReport { ReportSource = comReport };
            }
        }

        private class ComSendRecvMsgBasicReport : SombReport
        {
            internal ComSendRecvMsgBasicReport(XRControl tocParent, float width, int level, TableListData[] values, out XRControl tocTitle)
            {
                var titleOptions = new TitleOptions(LocalizationResources.lblSendRecvMsgBasic, level, tocParent) { WidthF = width };
                TitleBandOptions titleBandOptions = new TitleBandOptions(titleOptions);
                Band titleBand = titleBandOptions.CreateBand(out tocTitle);

                Bands.AddRange(new[] { titleBand });

                TableBandOptions tableBandOptions = new TableBandOptions { FormatOptions = KReport.COMFormat, Values = values };
                SombDetailReportBand tableBand = tableBandOptions.CreateBand(width);

                Bands.AddRange(new Band[] { tableBand });

                int level2 = 0;
                // Every row must be a ReportComSendRecvMsgBasic; otherwise Cast throws
                // InvalidCastException during the loop.
                foreach (var com in values.Cast<ReportComSendRecvMsgBasic>())
                {
                    XRControl comTocTitle;
                    // Entry headings are placed at level + 1 under the section heading. With level
                    // 1, for instance, each Address heading sits at level 2.
                    titleOptions = new TitleOptions(com.Address, level + 1, tocTitle) { WidthF = width, BookmarkText = string.Empty };
                    titleBandOptions = new TitleBandOptions(titleOptions);
                    titleBand = titleBandOptions.CreateBand(out comTocTitle);

                    // Only the summary table uses the general COM format; each per-entry table
                    // uses the send/receive detail format and holds exactly one row.
                    tableBandOptions = new TableBandOptions { FormatOptions = KReport.ComSendRecvMsgBasicFormat, Values = new[] { com } };
                    tableBand = tableBandOptions.CreateBand(width);

                    // The counter is pre-incremented, so the detail bands carry Level 1, 2, 3 and
                    // so on in row order.
                    SombDetailReportBand detailBand = new SombDetailReportBand { Level = ++level2 };
                    detailBand.Bands.AddRange(new XRControl[] { titleBand, tableBand });

                    Bands.AddRange(new[] { detailBand });
                }
            }
        }
    }
}
