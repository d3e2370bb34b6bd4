/*
 * Builds the abort-trigger report section, or no section when there are no triggers. Create reads
 * the trigger collection and returns null if it yields no rows. Otherwise it builds a single
 * key-value row from the collection's Allocated value and passes it, together with the trigger
 * rows, to the nested report. That report stacks a heading, the key-value band at Level 1 and the
 * trigger table at Level 2, with no per-trigger breakdown. The heading control is returned through
 * tocTitle.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Utils;

    using DevExpress.XtraReports.UI;

    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
    using JaldeMex.Automation.SoMachineBasic.Entities.Report;
    using JaldeMex.Automation.SoMachineBasic.ReportTool;

    internal class ReportPtoAbortTriggerFactory : IReportFactory
    {
        public SombSubReport Create(IReportRepository reportRepository,
                                    PageSetup pageSetup,
                                    SubReport subReport,
                                    XRControl tocParent,
                                    float width,
                                    float height,
                                    int level,
                                    bool isFirstChild,
                                    out XRControl tocTitle)
        {
            using (ReportPtoAbortTriggerCollection abortTrigger = reportRepository.GetPtoAbortTriggerData())
            {
                // Copying into an array fixes the rows before the collection is disposed at the
                // end of the block, and gives a length to test.
                TableListData[] abortTriggerValues = abortTrigger.ToValues().ToArray();
                // The empty check comes before the Allocated row is built, so an empty collection
                // produces neither the Allocated line nor a heading.
                if (abortTriggerValues.Length == 0)
                {
                    tocTitle = null;
                    return null;
                }

                // The single property row pairs the localized Allocated label with the value
                // formatted under the invariant culture, so the text does not change with the
                // machine's regional settings.
                TableListData[] properties =
                    {
                        new KeyValueData(LocalizationResources.Allocated,
                            abortTrigger.Allocated.ToString(CultureInfo.InvariantCulture))
                    };

                // Paper kind and landscape orientation are copied from the page setup shared by
                // all sections.
                AbortTriggerPtoReport ptoReport = new AbortTriggerPtoReport(tocParent, width, level, properties, abortTriggerValues, out tocTitle)
                {
                    PaperKind = pageSetup.PaperKind,
                    Landscape = pageSetup.IsLandscape
                };

                return new SombSubReport { ReportSource = ptoReport };
            }
        }

        private class AbortTriggerPtoReport : SombReport
        {
            internal AbortTriggerPtoReport(XRControl tocParent,
                                            float width,
                                            int level,
                                            IEnumerable<TableListData> properties,
                                            TableListData[] values,
                                            out XRControl tocTitle)
            {
                var titleOptions = new TitleOptions(LocalizationResources.lblAbortTriggerPto, level, tocParent)
                {
                    WidthF = width
                };

                TitleBandOptions titleBandOptions = new TitleBandOptions(titleOptions);
                Band titleBand = titleBandOptions.CreateBand(out tocTitle);
                Bands.AddRange(new[] { titleBand });

                // The key-value band gets Level 1 and the trigger table Level 2. Both are added in
                // one call, properties first, right after the heading.
                TableBandOptions keyValueOptions = new TableBandOptions
                {
                    Level = 1,
                    FormatOptions = CellFormatOptions.KeyValueFormatOptions,
                    Values = properties
                };
                SombDetailReportBand propertiesBand = keyValueOptions.CreateBand(width);

                // The trigger rows use the PTO table format and are shown together in one table,
                // unlike the communication sections, which add a band per entry.
                TableBandOptions tableBandOptions = new TableBandOptions
                {
                    Level = 2,
                    FormatOptions = KReport.PTOFormat,
                    Values = values
                };
                SombDetailReportBand tableBand = tableBandOptions.CreateBand(width);

                Bands.AddRange(new Band[] { propertiesBand, tableBand });
            }
        }
    }
}
