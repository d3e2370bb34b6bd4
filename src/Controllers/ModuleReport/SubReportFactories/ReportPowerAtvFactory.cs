/*
 * Builds the Power ATV section of a module report. The factory fetches the power collection,
 * flattens it to rows and returns null when there are none. Otherwise it wraps the Allocated value
 * in a one-row key/value table and gives it, with the rows, to a nested report. That report adds a
 * title band, the property table at level 1 and the power table at level 2, and it is returned
 * inside a sub-report carrying the page setup's paper kind and orientation.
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
    /// Class that generate a subreport for Power ATV function blocks
    /// </summary>
    public class ReportPowerAtvFactory : IReportFactory
    {
        /// <summary>
        /// With no rows, this returns null and tocTitle is null, so the caller adds no section. The
        /// collection is disposed when the using block exits.
        /// </summary>
        public ReportTool.SombSubReport Create(IReportRepository reportRepository, Entities.Report.PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            using (var reportPowerAtvDataCollection = reportRepository.GetPowerAtvData() as ReportDriveDataCollection)
            {
                var values = reportPowerAtvDataCollection.ToValues().ToArray();
                if (values.Length == 0)
                {
                    tocTitle = null;
                    return null;
                }
                // Formatting Allocated with the invariant culture gives the same text under any
                // current culture.
                var properties = new TableListData[] { new KeyValueData(KC.Allocated, reportPowerAtvDataCollection.Allocated.ToString(CultureInfo.InvariantCulture)) };
                var powerAtvReport = new PowerAtvReport(tocParent, width, level, properties, values, out tocTitle) 
                {
                    PaperKind = pageSetup.PaperKind,
                    Landscape = pageSetup.IsLandscape
                };
                return new ReportTool.SombSubReport { ReportSource = powerAtvReport };
            }
        }

        private class PowerAtvReport : ReportTool.SombReport
        {
            internal PowerAtvReport(XRControl tocParent, float width, int level, IEnumerable<TableListData> properties, TableListData[] values, out XRControl tocTitle)
            {   //Title
                var titleOptions = new TitleOptions(KC.lblMcPowerAtv, level, tocParent, true, false) { WidthF = width };
                var titleBandOptions = new TitleBandOptions(titleOptions, false);
                var titleBand = titleBandOptions.CreateBand(out tocTitle);
                this.Bands.AddRange(new Band[] { titleBand });

                //Table of properties
                var tableBandOptions = new TableBandOptions() { Level = 1, FormatOptions = CellFormatOptions.KeyValueFormatOptions, Values = properties };
                var tableBand = tableBandOptions.CreateBand(width);

                //Table of Power
                var tableVelocityBandOptions = new TableBandOptions() { Level = 2, FormatOptions = KReport.PTOFormat, Values = values };
                var tableVelocityBand = tableVelocityBandOptions.CreateBand(width);

                // Both tables are appended after the title in one call, with the property table
                // first.
                this.Bands.AddRange(new Band[] { tableBand, tableVelocityBand });
            }
        }
    }
}
