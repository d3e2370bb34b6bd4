/*
 * Builds the read-status ATV sub-report from the drive data collection that the repository
 * returns. Create converts the collection to table rows and, if the result is empty, returns null
 * and sets tocTitle to null, so no sub-report is produced. Otherwise it wraps the Allocated value
 * in a single key/value row and hands both row sets to the nested report. Its constructor adds a
 * title band, then the key/value table, then the drive table formatted with KReport.PTOFormat.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    public class ReportReadStatusAtvFactory : IReportFactory 
    {
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {            
            // Leaving this block disposes the collection on both return paths, so the rows and the
            // Allocated value are read from it inside the block.
            using (ReportDriveDataCollection readStatusAtvData = reportRepository.GetReadStatusAtvData())
            {
                // ToArray enumerates ToValues immediately, before disposal, and fixes the count
                // tested on the next line.
                TableListData[] values = readStatusAtvData.ToValues().ToArray();
                if (values.Length == 0) 
                {
                    // The out parameter has to be assigned before any return, hence null here
                    // together with the null sub-report.
                    tocTitle = null;
                    return null;
                }
                // Formatting with the invariant culture keeps the Allocated text independent of
                // the user's culture.
                TableListData[] properties = new[] { new KeyValueData(LocalizationResources.Allocated, readStatusAtvData.Allocated.ToString(CultureInfo.InvariantCulture)) };
                ReadStatusAtvReport report = new ReadStatusAtvReport(tocParent, width, level, properties, values, out tocTitle) { PaperKind = pageSetup.PaperKind, Landscape = pageSetup.IsLandscape};
                return new SombSubReport { ReportSource = report };
            }
        }

        private class ReadStatusAtvReport : SombReport
        {
            internal ReadStatusAtvReport(XRControl tocParent, float width, int level, IEnumerable<TableListData> properties, TableListData[] values, out XRControl tocTitle)
            {
                TitleOptions titleOptions = new TitleOptions(LocalizationResources.lblMcReadStatus, level, tocParent, true, false) { WidthF = width };
                TitleBandOptions titleBandOptions = new TitleBandOptions(titleOptions, false);
                Band reportTitle = titleBandOptions.CreateBand(out tocTitle);
                Bands.AddRange(new Band[] { reportTitle });

                // The property table uses Level 1 and the drive table Level 2, the same order in
                // which they are added to Bands.
                TableBandOptions tablePropertyBandOptions = new TableBandOptions { Level = 1, FormatOptions = CellFormatOptions.KeyValueFormatOptions, Values = properties};
                SombDetailReportBand propertyTable = tablePropertyBandOptions.CreateBand(width);

                TableBandOptions tablePtoBandOptions = new TableBandOptions { Level = 2, FormatOptions = KReport.PTOFormat, Values = values };
                SombDetailReportBand ptoTable = tablePtoBandOptions.CreateBand(width);

                Bands.AddRange(new Band[] { propertyTable, ptoTable });
            }
        }
    }
}
