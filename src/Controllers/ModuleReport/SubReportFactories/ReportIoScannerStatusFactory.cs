/*
 * Builds the IoScanner status section of a module report: a title band followed by one table of
 * status rows fetched for the sub-report's Guid. Unlike the factories that check for empty data,
 * Create here never returns null. The nested report reads the repository itself inside its
 * constructor, so the report is built even when no rows come back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraReports.UI;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;

using KC = JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources;
using KReport = JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.KReport;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    /// <summary>
    /// Class that generate a subreport for IoScanner Status
    /// </summary>
    public class ReportIoScannerStatusFactory : IReportFactory
    {
        public ReportTool.SombSubReport Create(IReportRepository reportRepository, Entities.Report.PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            // Page settings are applied by the initializer, after the constructor has already
            // fetched the data and added both bands.
            var ioScannerStatusReport = new IoScannerStatusReport(reportRepository, subReport, tocParent, width, level, out tocTitle) 
            {
                PaperKind = pageSetup.PaperKind,
                Landscape = pageSetup.IsLandscape
            };
            return new ReportTool.SombSubReport { ReportSource = ioScannerStatusReport };
        }

        private class IoScannerStatusReport : ReportTool.SombReport
        {
            internal IoScannerStatusReport(IReportRepository reportRepository, SubReport subReport, XRControl tocParent, float width, int level, out XRControl tocTitle)
            {   
                //Title
                var titleOptions = new TitleOptions(KC.lblIoScannerStatusTree, level, tocParent, true, false) { WidthF = width };
                var titleBandOptions = new TitleBandOptions(titleOptions, false);
                // The title band is created before the data is read, so tocTitle is assigned on
                // every path that completes. It is then returned through Create to the caller.
                var titleBand = titleBandOptions.CreateBand(out tocTitle);
                this.Bands.AddRange(new Band[] { titleBand });

                //IoScanner status data
                var ioScannerStatus = reportRepository.GetIoScannerStatus(subReport.Guid).ToArray();

                //Table of IoScanner status
                var tableBandOptions = new TableBandOptions() { FormatOptions = KReport.BasePlcObjectFormat, Values = ioScannerStatus };
                // ToArray materializes the status rows once, and an empty array still produces a
                // table band under the title.
                var tableBand = tableBandOptions.CreateBand(width);
                this.Bands.AddRange(new Band[] { tableBand });
            }
        }
    }
}
