/*
 * Builds the register-input IO-scanner sub-report for one SubReport. Create constructs a private
 * SombReport subclass, applies the page setup to it and wraps it in a SombSubReport. The nested
 * constructor adds a title band, which also yields the table-of-contents control returned through
 * tocTitle. It then adds one table band holding the register-input rows that the repository
 * returns for the sub-report's Guid.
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
    public class ReportRegisterInputIoScannerFactory : IReportFactory
    {
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {            
            // Paper kind and orientation come from the object initializer, which runs after the
            // constructor has created all bands.
            RegisterInputIoScannerReport report = new RegisterInputIoScannerReport(reportRepository, subReport, tocParent, width, level, out tocTitle) { PaperKind = pageSetup.PaperKind, Landscape = pageSetup.IsLandscape};
            return new SombSubReport { ReportSource = report };
        }

        private class RegisterInputIoScannerReport : SombReport
        {
            internal RegisterInputIoScannerReport(IReportRepository reportRepository, SubReport subReport, XRControl tocParent, float width, int level, out XRControl tocTitle) 
            {
                TitleOptions titleOptions = new TitleOptions(LocalizationResources.lblRegisterInputIoScannerTree, level, tocParent, true, false) { WidthF = width };
                TitleBandOptions titleBandOptions = new TitleBandOptions(titleOptions, false);
                // The out argument of CreateBand becomes the tocTitle that Create returns to its
                // caller.
                Band reportTitle = titleBandOptions.CreateBand(out tocTitle);
                Bands.AddRange(new Band[] { reportTitle });

                // ToArray evaluates the repository result once. The table band is appended without
                // checking the row count, so a sub-report exists even for zero rows.
                ReportIoScannerData[] artData = reportRepository.GetRegisterInputsIoScanner(subReport.Guid).ToArray();
                TableBandOptions tableBandOptions = new TableBandOptions { FormatOptions = KReport.RegisterInputIoScannerFormat, Values = artData };
                SombDetailReportBand artTable = tableBandOptions.CreateBand(width);

                Bands.AddRange(new Band[] { artTable });
            }
        }
    }
}
