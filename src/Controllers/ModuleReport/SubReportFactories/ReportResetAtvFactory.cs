/*
 * Builds the reset ATV sub-report from the drive data collection that the repository returns.
 * Create converts the collection to rows and, when none exist, returns null with tocTitle set to
 * null, so no sub-report is produced. Otherwise one key/value row carries the Allocated value, and
 * both row sets go to the nested report. Its constructor adds a title band, then the key/value
 * table, then the drive table formatted with KReport.PTOFormat.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    public class ReportResetAtvFactory : IReportFactory
    {
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            // The collection is disposed as control leaves this block, on either return, so all
            // data is read from it inside the block.
            using (ReportDriveDataCollection resetAtvData = reportRepository.GetResetAtvData())
            {
                // ToArray makes ToValues enumerate now, before disposal, and gives a fixed count
                // for the emptiness test.
                TableListData[] values = resetAtvData.ToValues().ToArray();
                if (values.Length == 0)
                {
                    // Every path must assign the out parameter, so tocTitle is null whenever the
                    // result is null.
                    tocTitle = null;
                    return null;
                }
                // The invariant culture keeps the Allocated text the same regardless of the
                // current culture.
                TableListData[] properties = new[] {new KeyValueData(LocalizationResources.Allocated, resetAtvData.Allocated.ToString(CultureInfo.InvariantCulture))};
                ResetAtvReport report = new ResetAtvReport(tocParent, width, level, properties, values, out tocTitle) { PaperKind = pageSetup.PaperKind, Landscape = pageSetup.IsLandscape};
                return new SombSubReport { ReportSource = report };
            }
        }

        private class ResetAtvReport : SombReport
        {
            internal ResetAtvReport(XRControl tocParent, float width, int level, IEnumerable<TableListData> properties, TableListData[] values, out XRControl tocTitle)
            {
                TitleOptions titleOptions = new TitleOptions(LocalizationResources.lblMcResetAtv, level, tocParent, true, false) { WidthF = width };
                TitleBandOptions titleBandOptions = new TitleBandOptions(titleOptions, false);
                Band reportTitle = titleBandOptions.CreateBand(out tocTitle);
                Bands.AddRange(new Band[] { reportTitle });

                // Level 1 goes to the key/value table and Level 2 to the drive table, matching
                // their order in the AddRange call below.
                TableBandOptions tablePropertyBandOptions = new TableBandOptions { Level = 1, FormatOptions = CellFormatOptions.KeyValueFormatOptions, Values = properties };
                SombDetailReportBand propertyTable = tablePropertyBandOptions.CreateBand(width);

                TableBandOptions tablePtoBandOptions = new TableBandOptions { Level = 2, FormatOptions = KReport.PTOFormat, Values = values };
                SombDetailReportBand ptoTable = tablePtoBandOptions.CreateBand(width);

                Bands.AddRange(new Band[] { propertyTable, ptoTable });
            }
        }
    }
}
