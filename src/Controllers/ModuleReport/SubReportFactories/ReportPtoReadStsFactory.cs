/*
 * Builds the PTO read-status section of a report, or returns null when there are no status rows.
 * The factory loads the collection, turns its allocated count into a single key-value row and
 * passes the rows to a private report. The report adds its bands in a fixed order: a title whose
 * table-of-contents control is handed back through tocTitle, the allocation table at level 1, and
 * the PTO-format table at level 2. The page setup is copied onto the report after its bands exist,
 * and the result is wrapped in a SombSubReport.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using DevExpress.XtraReports.UI;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    internal class ReportPtoReadStsFactory : IReportFactory
    {
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            // The data does not depend on subReport. The collection is disposed when the block
            // exits, after the report has been built.
            using (ReportPtoReadStsCollection readStsCollection = reportRepository.GetPtoReadStsData())
            {
                TableListData[] values = readStsCollection.ToValues().ToArray();
                // An empty result yields no section: both the return value and tocTitle are null,
                // so callers must check for null.
                if (values.Length == 0)
                {
                    tocTitle = null;
                    return null;
                }


                // Invariant-culture formatting keeps the allocated count's text the same under
                // every current culture.
                var stsProperties =
                    new TableListData[]
                        {
                            new KeyValueData(LocalizationResources.Allocated,
                                readStsCollection.Allocated.ToString(CultureInfo.InvariantCulture))
                        };


                // The initializer sets PaperKind and Landscape after the constructor has finished
                // adding the bands.
                var sub = new ReadStsPtoReport(tocParent, width, level, stsProperties, values, out tocTitle)
                              {
                                  PaperKind = pageSetup.PaperKind,
                                  Landscape = pageSetup.IsLandscape
                              };

                return new SombSubReport()
                           {
                               ReportSource = sub
                           };
            }
        }

        private class ReadStsPtoReport : SombReport
        {
            internal ReadStsPtoReport(XRControl tocParent, float width, int level, IEnumerable<TableListData> properties, TableListData[] values, out XRControl tocTitle)
            {
                var titleOptions = new TitleOptions(LocalizationResources.lblReadStsPto, level, tocParent, true, false) { WidthF = width };
                var titleBandOptions = new TitleBandOptions(titleOptions, false);
                // tocTitle is assigned here, which is what satisfies the out parameter of both
                // this constructor and Create.
                var titleBand = titleBandOptions.CreateBand(out tocTitle);

                Bands.AddRange(new Band[] { titleBand });

                var allocBandOptions = new TableBandOptions()
                {
                    Level = 1,
                    FormatOptions = CellFormatOptions.KeyValueFormatOptions,
                    Values = properties
                };

                // Each band is given the full page width passed in from the caller.
                var allocBand = allocBandOptions.CreateBand(width);

                var ptoBandOptions = new TableBandOptions()
                {
                    Level = 2,
                    FormatOptions = KReport.PTOFormat,
                    Values = values
                };
                var ptoBand = ptoBandOptions.CreateBand(width);

                // The bands are added in this order after the title, so the allocation table comes
                // before the PTO rows.
                Bands.AddRange(new Band[] { allocBand, ptoBand });
            }
        }
    }
}
