/*
 * Builds the register-output IO-scanner sub-report for one SubReport. Create constructs a private
 * SombReport subclass, applies the page setup to it and wraps it in a SombSubReport. The nested
 * constructor adds a title band, which also yields the table-of-contents control returned through
 * tocTitle. It follows this with one table band of the register-output rows that the repository
 * holds for the sub-report's Guid.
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
    public class ReportRegisterOutputIoScannerFactory : IReportFactory
    {
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {            
            // The object initializer applies PaperKind and Landscape only once the constructor has
            // finished adding the bands.
            RegisterOutputIoScannerReport report = new RegisterOutputIoScannerReport(reportRepository, subReport, tocParent, width, level, out tocTitle) { PaperKind = pageSetup.PaperKind, Landscape = pageSetup.IsLandscape };
            return new SombSubReport { ReportSource = report };
        }

        private class RegisterOutputIoScannerReport : SombReport
        {
            internal RegisterOutputIoScannerReport(IReportRepository reportRepository, SubReport subReport, XRControl tocParent, float width, int level, out XRControl tocTitle)
            {
                TitleOptions titleOptions = new TitleOptions(LocalizationResources.lblRegisterOutputIoScannerTree, level, tocParent, true, false) { WidthF = width };
                TitleBandOptions titleBandOptions = new TitleBandOptions(titleOptions, false);
                // Along with the band, CreateBand produces the control that is passed out as
                // tocTitle.
                Band reportTitle = titleBandOptions.CreateBand(out tocTitle);
                Bands.AddRange(new Band[] { reportTitle });

                // ToArray runs the repository query once. The table band is added regardless of
                // how many rows come back, so an empty result still yields a titled sub-report.
                ReportIoScannerData[] artData = reportRepository.GetRegisterOutputsIoScanner(subReport.Guid).ToArray();
                TableBandOptions tableBandOptions = new TableBandOptions { FormatOptions = KReport.RegisterOutputIoScannerFormat, Values = artData };
                SombDetailReportBand artTable = tableBandOptions.CreateBand(width);

                Bands.AddRange(new Band[] { artTable });
            }
        }
    }
}
