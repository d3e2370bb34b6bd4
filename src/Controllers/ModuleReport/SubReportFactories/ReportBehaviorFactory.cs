/*
 * Builds the behavior section of a module report. The factory always returns a sub-report that
 * carries the page's paper kind and orientation, with tocTitle left null. When the behavior data
 * is empty, the nested report shows only the section title. Otherwise it shows the title followed
 * by a key/value table of that data.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using System.Drawing.Printing;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    using JaldeMex.Automation.SoMachineBasic.ReportTool;

    internal class ReportBehaviorFactory : IReportFactory
    {
        #region IReportFactory Members

        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, DevExpress.XtraReports.UI.XRControl tocParent, float width, float height, int level, bool isFirstChild, out DevExpress.XtraReports.UI.XRControl tocTitle)
        {
            // Never returns null, even when the behavior data turns out to be empty.
            BehaviorReport report = new BehaviorReport(reportRepository, width, tocParent)
                            {
                                PaperKind = pageSetup.PaperKind,
                                Landscape = pageSetup.IsLandscape
                            };
            tocTitle = null;

            return new SombSubReport()
            {
                ReportSource = report
            };
        }

        #endregion IReportFactory Members

        #region Private classes

        private class BehaviorReport : SombReport
        {
            public BehaviorReport(IReportRepository reportRepository, float width, DevExpress.XtraReports.UI.XRControl tocParent)
            {
                // Same margin layout as the other section reports: zero left and right, 1 unit top
                // and bottom.
                this.Margins = new Margins(0, 0, 1, 1);
                this.Version = KReport.Version;

                DevExpress.XtraReports.UI.XRControl tocTitle;
                // Built before the data is read because both branches use the same title options.
                TitleOptions titleOptions = new TitleOptions(LocalizationResources.Behavior, 2, tocParent, true, true) { TopF = 5.0F, WidthF = width };

                ReportBehaviorData data = reportRepository.GetBehaviorData();

                // An empty section still prints its title, so the section and its TOC entry appear
                // even without rows.
                if (data.IsEmpty)
                {
                    TitleBandOptions titleBandOptions = new TitleBandOptions(titleOptions, false);
                    var titleBand = titleBandOptions.CreateBand(out tocTitle);
                    this.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] { titleBand });
                }
                else
                {
                    // Uses the shared two-column key/value layout, with rows taken from
                    // data.ToValues().
                    TableBandOptions tableBandOptions = new TableBandOptions()
                    {
                        Values = data.ToValues(),
                        FormatOptions = CellFormatOptions.KeyValueFormatOptions
                    };
                    // BuildFrom places the title and table bands together, with no label, and
                    // these bands are added straight to the report without a wrapping detail band.
                    DevExpress.XtraReports.UI.Band[] bands = ReportControl.BuildFrom(width, false, titleOptions, tableBandOptions, null, out tocTitle);

                    this.Bands.AddRange(bands);
                }
            }
        }

        #endregion Private classes
    }
}
