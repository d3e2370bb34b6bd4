/*
 * Builds the digital-output IO-scanner sub-report for one SubReport. Create constructs a private
 * SombReport subclass, applies the page setup to it and wraps it in a SombSubReport. The nested
 * constructor adds a title band, which also yields the table-of-contents control returned through
 * tocTitle. It follows this with one table band of the output rows that the repository holds for
 * the sub-report's Guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    public class ReportDigitalOutputIoScannerFactory : IReportFactory
    {
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {            
            // The object initializer sets paper kind and orientation only after the constructor
            // has built the title and table bands.
            DigitalOutputIoScannerReport report = new DigitalOutputIoScannerReport(reportRepository, subReport, tocParent, width, level, out tocTitle) { PaperKind = pageSetup.PaperKind, Landscape = pageSetup.IsLandscape};
            return new SombSubReport { ReportSource = report };
        }

        private class DigitalOutputIoScannerReport : SombReport
        {
            internal DigitalOutputIoScannerReport(IReportRepository reportRepository, SubReport subReport, XRControl tocParent, float width, int level, out XRControl tocTitle)
            {
                TitleOptions titleOptions = new TitleOptions(LocalizationResources.lblDigitalOutputIoScannerTree, level, tocParent, true, false) { WidthF = width };
                TitleBandOptions titleBandOptions = new TitleBandOptions(titleOptions, false);
                // Besides the band, CreateBand supplies through its out argument the control that
                // Create hands back as tocTitle.
                Band reportTitle = titleBandOptions.CreateBand(out tocTitle);
                Bands.AddRange(new Band[] { reportTitle });

                // ToArray evaluates the repository result once. The table band below is added
                // whatever the row count, so an empty result still produces a sub-report with its
                // title.
                ReportIoScannerData[] artData = reportRepository.GetDigitalOutputsIoScanner(subReport.Guid).ToArray();
                TableBandOptions tableBandOptions = new TableBandOptions { FormatOptions = KReport.DigitalOutputIoScannerFormat, Values = artData };
                SombDetailReportBand artTable = tableBandOptions.CreateBand(width);

                Bands.AddRange(new Band[] { artTable });
            }
        }
    }
}
