/*
 * Builds the read-motion-state ATV sub-report from the drive data collection that the repository
 * returns. Create turns the collection into table rows; when there are none, it returns null with
 * a null tocTitle, so no sub-report is produced. Otherwise it makes one key/value row holding the
 * Allocated value and passes both row sets to the nested report. That report's constructor adds a
 * title band, then the key/value table, then the drive table formatted with KReport.PTOFormat.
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
    public class ReportReadMotionStateAtvFactory : IReportFactory 
    {
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {            
            // The collection is disposed when Create leaves this block, on the empty path as well
            // as the normal one, so everything read from it must be taken out before returning.
            using (ReportDriveDataCollection readMotionStateAtvData = reportRepository.GetReadMotionStateAtvData())
            {
                // ToArray forces ToValues to enumerate now, while the collection is not yet
                // disposed, and gives the Length check below a fixed count.
                TableListData[] values = readMotionStateAtvData.ToValues().ToArray();
                if (values.Length == 0) 
                {
                    // An out parameter must be assigned on every path, so tocTitle is set to null
                    // alongside the null result.
                    tocTitle = null;
                    return null;
                }
                // Invariant culture makes the Allocated text the same under any current culture
                // setting.
                TableListData[] properties = new[] {new KeyValueData(LocalizationResources.Allocated, readMotionStateAtvData.Allocated.ToString(CultureInfo.InvariantCulture))};
                ReadMotionStateAtvReport report = new ReadMotionStateAtvReport(tocParent, width, level, properties, values, out tocTitle) {PaperKind = pageSetup.PaperKind, Landscape = pageSetup.IsLandscape};
                return new SombSubReport {ReportSource = report};
            }
        }

        private class ReadMotionStateAtvReport : SombReport
        {
            internal ReadMotionStateAtvReport(XRControl tocParent, float width, int level, IEnumerable<TableListData> properties, TableListData[] values, out XRControl tocTitle)
            {
                TitleOptions titleOptions = new TitleOptions(LocalizationResources.lblMcReadMotionStateAtv, level, tocParent, true, false) { WidthF = width };
                TitleBandOptions titleBandOptions = new TitleBandOptions(titleOptions, false);
                Band reportTitle = titleBandOptions.CreateBand(out tocTitle);
                Bands.AddRange(new Band[] { reportTitle });

                // The key/value table is built with Level 1 and the drive table with Level 2,
                // matching the order in which both are appended to Bands below.
                TableBandOptions tablePropertyBandOptions = new TableBandOptions { Level = 1, FormatOptions = CellFormatOptions.KeyValueFormatOptions, Values = properties };
                SombDetailReportBand propertyTable = tablePropertyBandOptions.CreateBand(width);

                TableBandOptions tablePtoBandOptions = new TableBandOptions { Level = 2, FormatOptions = KReport.PTOFormat, Values = values };
                SombDetailReportBand ptoTable = tablePtoBandOptions.CreateBand(width);

                Bands.AddRange(new Band[] { propertyTable, ptoTable });
            }
        }
    }
}
