/*
 * Builds the home PTO section of a module report. The factory reads PTO home rows from the
 * repository and, when there are any, hands them to a nested report. That report's bands are a
 * title, a key-value table showing the allocated count, a table listing all rows, and then one
 * detail band per row with its own title and two tables. The section's title control goes back to
 * the caller through tocTitle, and each per-row title is parented to it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;


namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    class ReportPtoHomeFactory : IReportFactory
    {
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height,
                                    int level, bool isFirstChild, out XRControl tocTitle)
        {
            // The collection is disposed when this block ends, so its rows are copied into an
            // array first and the report is built from that array.
            using (var collection = reportRepository.GetPtoHomeData())
            {
                var homePto = collection.ToValues().ToArray();

                // With no rows the whole section is skipped: the caller gets a null sub-report and
                // a null tocTitle, and must handle both.
                if (homePto.Length == 0)
                {
                    tocTitle = null;
                    return null;
                }

                // Allocated is formatted with the invariant culture, so its digits and separators
                // do not change with the current culture.
                var properties = new[] { new KeyValueData(LocalizationResources.Allocated, collection.Allocated.ToString(CultureInfo.InvariantCulture))};

                var report = new HomePtoReport(tocParent, width, level, properties, homePto, out tocTitle)
                                 {
                                     PaperKind = pageSetup.PaperKind,
                                     Landscape = pageSetup.IsLandscape,
                                 };
                return new SombSubReport
                           {
                               ReportSource = report,
                           };
            }
        }


        class HomePtoReport : SombReport
        {
            internal HomePtoReport(XRControl tocParent, float width, int level, IEnumerable<TableListData> properties,
                TableListData[] values, out XRControl tocTitle)
            {
                var titleOptions = new TitleOptions(LocalizationResources.lblHomePto, level, tocParent, true)
                {
                    WidthF = width,
                };
                var titleOptions1 = new TitleBandOptions(titleOptions);
                var titleBand = titleOptions1.CreateBand(out tocTitle);

                // The title band is added first, so it comes before the property and reference
                // tables.
                Bands.AddRange(new Band[] {titleBand});

                var propertyTableOptions = new TableBandOptions { Level = 1, FormatOptions = CellFormatOptions.KeyValueFormatOptions, Values = properties };
                var propertyTableBand = propertyTableOptions.CreateBand(width);

                var plcReferenceTableOptions = new TableBandOptions { Level = 2, FormatOptions = KReport.PTOFormat, Values = values };
                var plcReferenceTableBand = plcReferenceTableOptions.CreateBand(width);

                Bands.AddRange(new Band[] {propertyTableBand, plcReferenceTableBand});

                // The two tables above use levels 1 and 2. The pre-increment below numbers the
                // detail bands from 4 onward; for example, three rows get levels 4, 5 and 6.
                var counter = 3;

                // Cast throws InvalidCastException if any row is not a ReportPtoHome.
                foreach (var value in values.Cast<ReportPtoHome>().ToArray())
                {
                    // Each row is titled by its Address, one level below the section and under the
                    // section's title. Its BookmarkText is empty.
                    var innerTitleOptions = new TitleOptions(value.Address, level + 1, tocTitle, true)
                    {
                        WidthF = width,
                        BookmarkText = String.Empty,
                    };
                    var innerTitleBandOptions = new TitleBandOptions(innerTitleOptions);
                    XRControl innerTocTitle;
                    var innerTitleBand = innerTitleBandOptions.CreateBand(out innerTocTitle);

                    // The same single row is shown twice, once in each of two formats, in the two
                    // tables.
                    var valuesTableOptions = new TableBandOptions {FormatOptions = KReport.HomePtoFormat1, Values = new[] {value}};
                    var valuesTableBand = valuesTableOptions.CreateBand(width);

                    var infosTableOptions = new TableBandOptions {FormatOptions = KReport.HomePtoFormat2, Values = new[] {value}};
                    var infosTableBand = infosTableOptions.CreateBand(width);

                    var detailBand = new SombDetailReportBand {Level = ++counter,};

                    detailBand.Bands.AddRange(new XRControl[]
                                                  {
                                                      innerTitleBand,
                                                      valuesTableBand,
                                                      infosTableBand,
                                                  });
                    // Detail bands are appended in the same order as the rows.
                    Bands.AddRange(new Band[] { detailBand });
                }
            }
        }
    }
}
