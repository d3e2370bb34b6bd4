/*
 * Builds the report section for PTO read-motion-state data: a title, then a key-value table
 * showing the Allocated value, then a PTO-formatted table with one row for each motion-state entry
 * from the repository. With no rows, Create returns null and a null tocTitle, so the section is
 * skipped. Otherwise it builds ReadMotionStatePtoReport with the page setup's paper kind and
 * orientation, wraps it in a SombSubReport, and returns the title control through tocTitle for
 * linking into the table of contents.
 */
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    class ReportPtoReadMotionStateFactory : IReportFactory
    {
        #region Nested classes

        private class ReadMotionStatePtoReport : SombReport
        {
            /// <summary>
            /// properties feeds the key-value table and values the PTO table; Create hands its one
            /// Allocated row to properties and the collection rows to values.
            /// </summary>
            internal ReadMotionStatePtoReport(XRControl tocParent, float width, int level, IEnumerable<TableListData> properties, TableListData[] values, out XRControl tocTitle)
            {
                TitleOptions titleOptions;
                Band titleBand;
                TableBandOptions keyValueTableBandOptions;
                SombDetailReportBand keyValueDetailReportBand;
                TableBandOptions ptoTableBandOptions;
                SombDetailReportBand ptoDetailReportBand;

                // The title takes the level passed to Create as its heading level and hangs under
                // tocParent in the table of contents.
                titleOptions = new TitleOptions(LocalizationResources.lblReadMotionStatePto, level, tocParent, true, false) { WidthF = width };
                titleBand = new TitleBandOptions(titleOptions, false).CreateBand(out tocTitle);
                Bands.AddRange(new Band[] { titleBand });

                // The key-value table is level 1, the PTO table level 2, each as wide as the
                // title.
                keyValueTableBandOptions = new TableBandOptions
                                               {
                                                   Level = 1,
                                                   FormatOptions = CellFormatOptions.KeyValueFormatOptions,
                                                   Values = properties
                                               };
                keyValueDetailReportBand = keyValueTableBandOptions.CreateBand(width);

                ptoTableBandOptions = new TableBandOptions
                                          {
                                              Level = 2,
                                              FormatOptions = KReport.PTOFormat,
                                              Values = values
                                          };
                ptoDetailReportBand = ptoTableBandOptions.CreateBand(width);

                // Added after the title band, so the order is title, key-value table, PTO table.
                Bands.AddRange(new Band[] { keyValueDetailReportBand, ptoDetailReportBand });
            }
        }

        #endregion


        #region IReportFactory Members

        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            // The collection is disposed on return, whether or not a report is built.
            using (var ptoCollection = reportRepository.GetPtoReadMotionStateData())
            {
                // Reads all rows into an array before the collection is disposed; its length
                // decides whether the section is built.
                var properties = ptoCollection.ToValues().ToArray();
                if (properties.Length == 0)
                {
                    tocTitle = null;
                    return null;
                }
                // Formatted with the invariant culture so the Allocated text does not depend on
                // the current culture.
                var values = new TableListData[] { new KeyValueData(LocalizationResources.Allocated, ptoCollection.Allocated.ToString(System.Globalization.CultureInfo.InvariantCulture)) };
                var report = new ReadMotionStatePtoReport(tocParent, width, level, values, properties, out tocTitle){ PaperKind = pageSetup.PaperKind, Landscape = pageSetup.IsLandscape };
                return new SombSubReport { ReportSource = report };
            }
        }

        #endregion
    }
}
