/*
 * Builds the stop-ATV section of the module report: a title, a key/value table with the allocated
 * count, and a table of the stop-ATV entries read from the repository. Create reads the entries
 * first and returns null with a null tocTitle when there are none, so the section is skipped
 * entirely. Otherwise it passes the allocated-count row and the entries to the report, applies the
 * page setup's paper kind and orientation, and wraps the report in a SombSubReport. The repository
 * result is disposed when Create returns, after ToArray has copied the values out.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    public class ReportStopAtvFactory : IReportFactory
    {
        #region Inner classes

        private class StopAtvReport : SombReport
        {
            /// <summary>
            /// properties fill the first table at level 1 in key/value format and values fill the
            /// second at level 2 with KReport.PTOFormat.
            /// </summary>
            internal StopAtvReport(XRControl tocParent,
                float width, int level, IEnumerable<TableListData> properties, TableListData[] values, out XRControl tocTitle)
            {
                var title = new TitleOptions(LocalizationResources.lblMcStopAtv, level, tocParent)
                                {
                                    WidthF = width,
                                };
                var titleBandOption = new TitleBandOptions(title);
                var titleBand = titleBandOption.CreateBand(out tocTitle);
                Bands.AddRange(new Band[] { titleBand });

                // Detail

                //First table header
                var headerOption = new TableBandOptions
                                    {
                                        Level = 1,
                                        FormatOptions = CellFormatOptions.KeyValueFormatOptions,
                                        Values = properties
                                    };
                var headerCase = headerOption.CreateBand(width);

                //First table values
                var valuesOption = new TableBandOptions
                {
                    Level = 2,
                    FormatOptions = KReport.PTOFormat,
                    Values = values
                };
                var valueCase = valuesOption.CreateBand(width);

                // Band order sets the layout: title, then the allocated-count table, then the
                // entry rows.
                Bands.AddRange(new Band[] { headerCase, valueCase });
            }
        }
        #endregion Inner classes

        #region IReportFactory Members

        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup,
            SubReport subReport, XRControl tocParent,
            float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            using (var stopAtv = reportRepository.GetStopAtv())
            {
                // ToArray materialises the values before the using block disposes the source, and
                // gives the array Length needed for the empty check.
                var datalist = stopAtv.ToValues().ToArray();
                // With no entries the caller gets no sub-report and no table-of-contents entry.
                if (datalist.Length == 0)
                {
                    tocTitle = null;
                    return null;
                }

                // The properties table holds one row; Allocated is formatted with the invariant
                // culture so the number does not vary with the user's regional settings.
                var properties = new TableListData[]
                                 {
                                     new KeyValueData(LocalizationResources.Allocated,
                                         stopAtv.Allocated.ToString(CultureInfo.InvariantCulture)),
                                 };

                var startReport = new StopAtvReport(tocParent,
                    width, level, properties, datalist, out tocTitle)
                {
                    PaperKind = pageSetup.PaperKind,
                    Landscape = pageSetup.IsLandscape
                };
                var subreport = new SombSubReport
                                    {
                                        ReportSource = startReport
                                    };
                return subreport;
            }
        }

        #endregion IReportFactory Members
    }
}
