/*
 * Builds the digital-input IO-scanner sub-report for one SubReport. Create constructs a private
 * SombReport subclass, applies the page setup to it and wraps it in a SombSubReport. The nested
 * constructor first adds a title band, which also yields the table-of-contents control returned
 * through tocTitle. It then adds one table band filled with the rows that the repository returns
 * for the sub-report's Guid.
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
    public class ReportDigitalInputIoScannerFactory : IReportFactory
    {
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {            
            // PaperKind and Landscape are assigned by the object initializer, so they take effect
            // only after the constructor has already added every band.
            DigitalInputIoScannerReport report = new DigitalInputIoScannerReport(reportRepository, subReport, tocParent, width, level, out tocTitle) { PaperKind = pageSetup.PaperKind, Landscape = pageSetup.IsLandscape};
            return new SombSubReport { ReportSource = report };
        }

        private class DigitalInputIoScannerReport : SombReport
        {
            internal DigitalInputIoScannerReport(IReportRepository reportRepository, SubReport subReport, XRControl tocParent, float width, int level, out XRControl tocTitle)
            {
                TitleOptions titleOptions = new TitleOptions(LocalizationResources.lblDigitalInputIoScannerTree, level, tocParent, true, false) { WidthF = width };
                TitleBandOptions titleBandOptions = new TitleBandOptions(titleOptions, false);
                // CreateBand returns the title band and, through the out argument, the control
                // that Create passes back to its caller as tocTitle.
                Band reportTitle = titleBandOptions.CreateBand(out tocTitle);
                Bands.AddRange(new Band[] { reportTitle });

                // ToArray runs the repository query once, here. No row count is checked before the
                // table band is added, so a sub-report is returned even when the query yields no
                // rows.
                ReportIoScannerData[] artData = reportRepository.GetDigitalInputsIoScanner(subReport.Guid).ToArray();
                TableBandOptions tableBandOptions = new TableBandOptions { FormatOptions = KReport.DigitalInputIoScannerFormat, Values = artData };
                SombDetailReportBand artTable = tableBandOptions.CreateBand(width);
                Bands.AddRange(new Band[] { artTable });
            }
        }
    }
}
