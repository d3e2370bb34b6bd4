/*
 * Builds the report section that lists RTC function block instances: a title band attached under
 * the caller's table-of-contents parent, then one nested detail band for each instance read from
 * the repository for the sub-report's Guid. Create wraps that report in a SombSubReport and copies
 * the paper kind and orientation from the page setup. Each instance's own title is parented to the
 * section title, so instances appear one level below it in the table of contents.
 */
using System.Linq;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    public class ReportRtcFbFactory : IReportFactory
    {
        #region Inner classes

        private class RtcFunctionBlockReport : SombReport
        {
            /// <summary>
            /// tocTitle receives the control created for the section title, and the inner instance
            /// titles below are hung under it.
            /// </summary>
            internal RtcFunctionBlockReport(IReportRepository reportRepository, SubReport subReport, XRControl tocParent, float width, int level, out XRControl tocTitle)
            {
                var title = new TitleOptions(LocalizationResources.tooltipRtcFunctionBlock, level, tocParent) {WidthF = width};
                var titleBandOption = new TitleBandOptions(title);
                var titleBand = titleBandOption.CreateBand(out tocTitle);
                Bands.AddRange(new Band[] { titleBand });

                // Detail
                using (var rtcList = reportRepository.GetFbRtc(subReport.Guid))
                {
                    // levelIt is pre-incremented before use, so the first instance band gets level
                    // 3, the second level 4, and so on, giving each instance a distinct level in
                    // list order.
                    var levelIt = 2;
                    foreach (var rtcInstance in rtcList.ToValues().Cast<ReportFbRtc>())
                    {
                        // The instance's Address is the heading, one level deeper than the section
                        // title and parented to tocTitle rather than to the caller's tocParent.
                        var innerTocTitle = new TitleOptions(rtcInstance.Address, level + 1, tocTitle)
                            {WidthF = width, BookmarkText = string.Empty};
                        var innerTitleBandOption = new TitleBandOptions(innerTocTitle);
                        XRControl innerTitle;
                        var innerTitleBand = innerTitleBandOption.CreateBand(out innerTitle);
                        // A one-element array makes each instance its own single-row table
                        // formatted with KReport.RtcFormat, placed directly under that instance's
                        // title.
                        var rtcValue = new TableBandOptions
                            {FormatOptions = KReport.RtcFormat, Values = new ReportFbRtc[] {rtcInstance}}.CreateBand(width);
                        var innerBand = new SombDetailReportBand {Level = ++levelIt};
                        innerBand.Bands.AddRange(new XRControl[] { innerTitleBand, rtcValue });
                        Bands.AddRange(new Band[] { innerBand });
                    }
                }
            }
        }
        #endregion Inner classes

        #region IReportFactory Members

        /// <summary>
        /// Unlike the stop-ATV factory, this always returns a sub-report, so an empty instance list
        /// still produces the section title; height and isFirstChild are not used.
        /// </summary>
        public SombSubReport Create(IReportRepository reportRepository,
            PageSetup pageSetup, SubReport subReport,
            XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            var startReport = new RtcFunctionBlockReport(reportRepository, subReport, tocParent, width, level, out tocTitle)
                                        {
                                            PaperKind = pageSetup.PaperKind,
                                            Landscape = pageSetup.IsLandscape
                                        };
            var subreport = new SombSubReport
            {
                ReportSource = startReport
            };
            return subreport;
        }

        #endregion IReportFactory Members
    }
}
