/*
 * Builds the Move Velocity ATV section of a module report. Create reads the move velocity
 * collection, turns it into rows and gives up with null when there are none. Otherwise it builds a
 * key/value property table from the collection's Allocated value and hands both to a nested
 * report. That report lays out a title band, then the properties at level 1 and the velocity rows
 * at level 2, and the result is wrapped in a sub-report that uses the page setup's paper kind and
 * orientation.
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
    /// Class that generate a subreport for Move Velocity ATV function blocks
    /// </summary>
    public class ReportMoveVelocityAtvFactory : IReportFactory
    {
        /// <summary>
        /// Returning null with tocTitle set to null leaves the section and its contents entry out
        /// whenever the collection has no rows.
        /// </summary>
        public ReportTool.SombSubReport Create(IReportRepository reportRepository, Entities.Report.PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            using (var reportMoveVelocityAtvDataCollection = reportRepository.GetMoveVelocityAtvData() as ReportMoveVelocityAtvCollection)
            {
                var values = reportMoveVelocityAtvDataCollection.ToValues().ToArray();
                if (values.Length == 0)
                {
                    tocTitle = null;
                    return null;
                }
                // The invariant culture keeps the Allocated text independent of the current
                // culture.
                var properties = new TableListData[] { new KeyValueData(KC.Allocated, reportMoveVelocityAtvDataCollection.Allocated.ToString(CultureInfo.InvariantCulture)) };
                var moveVelocityAtvReport = new MoveVelocityAtvReport(tocParent, width, level, properties, values, out tocTitle) 
                {
                    PaperKind = pageSetup.PaperKind,
                    Landscape = pageSetup.IsLandscape
                };
                return new ReportTool.SombSubReport { ReportSource = moveVelocityAtvReport };
            }
        }

        private class MoveVelocityAtvReport : ReportTool.SombReport
        {
            /// <summary>
            /// tocTitle is assigned by the title band before any table is built, so it is set on
            /// every path through the constructor.
            /// </summary>
            internal MoveVelocityAtvReport(XRControl tocParent, float width, int level, IEnumerable<TableListData> properties, TableListData[] values, out XRControl tocTitle)
            {   //Title
                var titleOptions = new TitleOptions(KC.lblMcMoveVelocityAtv, level, tocParent, true, false) { WidthF = width };
                var titleBandOptions = new TitleBandOptions(titleOptions, false);
                var titleBand = titleBandOptions.CreateBand(out tocTitle);
                this.Bands.AddRange(new Band[] { titleBand });

                //Table of properties
                var tableBandOptions = new TableBandOptions() { Level = 1, FormatOptions = CellFormatOptions.KeyValueFormatOptions, Values = properties };
                var tableBand = tableBandOptions.CreateBand(width);

                //Table of Move Velocity
                var tableVelocityBandOptions = new TableBandOptions() { Level = 2, FormatOptions = KReport.DriveVelocityFormat, Values = values };
                var tableVelocityBand = tableVelocityBandOptions.CreateBand(width);

                // A single call appends both tables after the title, so the properties always come
                // before the velocity rows.
                this.Bands.AddRange(new Band[] { tableBand, tableVelocityBand });
            }
        }
    }
}
