/*
 * Builds the drive section of a module report. The factory reads the drive collection, flattens it
 * to rows and stops with a null result when there are none. Otherwise it builds a nested report
 * with a section title band followed by one table of all drives, and it wraps that report in a
 * sub-report.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DevExpress.XtraReports.UI;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;

using KC = JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources;
using KReport = JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.KReport;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    /// <summary>
    /// Class that generate a subreport for drives
    /// </summary>
    public class ReportDriveFactory : IReportFactory
    {
        /// <summary>
        /// An empty row set returns null and sets tocTitle to null, because an out parameter must
        /// be assigned on every path. The collection is disposed when the using block ends, after
        /// the report has been built.
        /// </summary>
        public ReportTool.SombSubReport Create(IReportRepository reportRepository, Entities.Report.PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            using (var reportObjectDriveDataCollection = reportRepository.GetDriveData() as ReportObjectDriveDataCollection)
            {
                var values = reportObjectDriveDataCollection.ToValues().ToArray();
                if (values.Length == 0)
                {
                    tocTitle = null;
                    return null;
                }
                // The invariant culture keeps the Allocated text the same, whatever the current
                // culture is.
                var properties = new TableListData[] { new KeyValueData(KC.Allocated, reportObjectDriveDataCollection.Allocated.ToString(CultureInfo.InvariantCulture)) };
                // PaperKind and Landscape are set by the initializer after the constructor has
                // already added the bands.
                var driveReport = new DriveReport(tocParent, width, level, properties, values, out tocTitle) 
                {
                    PaperKind = pageSetup.PaperKind,
                    Landscape = pageSetup.IsLandscape
                };
                return new ReportTool.SombSubReport { ReportSource = driveReport };
            }
        }

        private class DriveReport : ReportTool.SombReport
        {
            internal DriveReport(XRControl tocParent, float width, int level, IEnumerable<TableListData> properties, TableListData[] values, out XRControl tocTitle)
            {   
                //Title
                var titleOptions = new TitleOptions(KC.lblDrive, level, tocParent, true, false) { WidthF = width };
                var titleBandOptions = new TitleBandOptions(titleOptions, false);
                // CreateBand supplies the title control that becomes the tocTitle handed back to
                // Create's caller.
                var titleBand = titleBandOptions.CreateBand(out tocTitle);
                this.Bands.AddRange(new Band[] { titleBand });

                //Table of Drives
                var tableBandOptions = new TableBandOptions() { Level = 1, FormatOptions = KReport.BasePlcObjectFormat, Values = values };
                // The drives table is indented at level 1, beneath the title.
                var tableBand = tableBandOptions.CreateBand(width);
                this.Bands.AddRange(new Band[] { tableBand });
            }
        }
    }
}
