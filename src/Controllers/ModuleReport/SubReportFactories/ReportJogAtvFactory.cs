/*
 * Builds the Jog ATV section of a module report. The factory reads the Jog ATV collection,
 * flattens it to rows and returns null when there are none. Otherwise it makes a one-row key/value
 * table holding the collection's Allocated value and passes it, with the rows, to a nested report.
 * That report stacks a title band, the property table at level 1 and the jogging velocity table at
 * level 2, and it is wrapped in a sub-report.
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
    /// Class that generate a subreport for Jog ATV function blocks
    /// </summary>
    public class ReportJogAtvFactory : IReportFactory
    {
        /// <summary>
        /// No rows yields null with tocTitle set to null, so this section is left out. The
        /// collection is disposed when the using block ends, after the nested report has been
        /// built.
        /// </summary>
        public ReportTool.SombSubReport Create(IReportRepository reportRepository, Entities.Report.PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            using (var reportJogAtvDataCollection = reportRepository.GetJogAtvData() as ReportJogAtvCollection)
            {
                var values = reportJogAtvDataCollection.ToValues().ToArray();
                if (values.Length == 0)
                {
                    tocTitle = null;
                    return null;
                }
                // Formatting with the invariant culture keeps the Allocated text the same under
                // any current culture.
                var properties = new TableListData[] { new KeyValueData(KC.Allocated, reportJogAtvDataCollection.Allocated.ToString(CultureInfo.InvariantCulture)) };
                var jogAtvReport = new JogAtvReport(tocParent, width, level, properties, values, out tocTitle) 
                {
                    PaperKind = pageSetup.PaperKind,
                    Landscape = pageSetup.IsLandscape
                };
                return new ReportTool.SombSubReport { ReportSource = jogAtvReport };
            }
        }

        private class JogAtvReport : ReportTool.SombReport
        {
            internal JogAtvReport(XRControl tocParent, float width, int level, IEnumerable<TableListData> properties, TableListData[] values, out XRControl tocTitle)
            {   
                //Title
                var titleOptions = new TitleOptions(KC.lblMcJogAtv, level, tocParent, true, false) { WidthF = width };
                var titleBandOptions = new TitleBandOptions(titleOptions, false);
                // The title control comes out of CreateBand here and is passed straight back as
                // tocTitle.
                var titleBand = titleBandOptions.CreateBand(out tocTitle);
                this.Bands.AddRange(new Band[] { titleBand });

                //Table of properties
                var tableBandOptions = new TableBandOptions() { Level = 1, FormatOptions = CellFormatOptions.KeyValueFormatOptions, Values = properties };
                var tableBand = tableBandOptions.CreateBand(width);

                //Table of Jogging Velocity
                var tableVelocityBandOptions = new TableBandOptions() { Level = 2, FormatOptions = KReport.DriveVelocityFormat, Values = values };
                var tableVelocityBand = tableVelocityBandOptions.CreateBand(width);

                // Both tables are added after the title band in a single call, so the property
                // table always comes before the velocity table.
                this.Bands.AddRange(new Band[] { tableBand, tableVelocityBand });
            }
        }
    }
}
