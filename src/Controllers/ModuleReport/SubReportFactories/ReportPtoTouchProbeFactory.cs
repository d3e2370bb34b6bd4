/*
 * Builds the touch probe PTO section of a module report, or no section at all when the repository
 * holds no touch probe entries. The factory reads the data once and turns its allocated count into
 * a one-row key/value table. It passes that table and the entry rows to the nested report. The
 * report stacks a section title, the allocation table, a summary table of all entries, and then
 * one titled detail band per entry showing that entry alone.
 */
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    internal class ReportPtoTouchProbeFactory : IReportFactory
    {
        public SombSubReport Create(    IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            // The collection is disposable and is disposed when Create returns. The report is
            // fully built inside the block, before that happens.
            using (ReportPtoTouchProbeCollection data = reportRepository.GetPtoTouchProbeData())
            {
                TableListData[] values = data.ToValues().ToArray();
                // With no entries, Create returns null and sets tocTitle to null. Callers must
                // then skip the section and have no table-of-contents node to attach to.
                if (values.Length == 0)
                {
                    tocTitle = null;
                    return null;
                }

                // Allocated is formatted with the invariant culture, so the printed value does not
                // vary with the user's regional settings.
                TableListData[] properties = (new[] { new KeyValueData(LocalizationResources.Allocated, data.Allocated.ToString(CultureInfo.InvariantCulture)) });

                TouchProbePtoReport report = new TouchProbePtoReport( tocParent, width,level, properties, values, out tocTitle) { PaperKind = pageSetup.PaperKind, Landscape = pageSetup.IsLandscape };

                return new SombSubReport { ReportSource = report };
            }
        }

        class TouchProbePtoReport : SombReport
        {
            internal TouchProbePtoReport(XRControl tocParent, float width, int level, IEnumerable<TableListData> properties, TableListData[] values, out XRControl tocTitle)
            {
                // Title
                TitleOptions titleOption = new TitleOptions(LocalizationResources.lblTouchProbePto, level, tocParent, true, false) { WidthF = width };
                TitleBandOptions titleBandOptions = new TitleBandOptions(titleOption, false);
                Band titleBand = titleBandOptions.CreateBand(out tocTitle);

                Bands.AddRange(new[] { titleBand });

                // Table 1
                TableBandOptions tableInfosOptions =
                    new TableBandOptions
                    {
                        Level = 1,
                        FormatOptions = CellFormatOptions.KeyValueFormatOptions,
                        Values = properties
                    };

                SombDetailReportBand subReportInfosBand = tableInfosOptions.CreateBand(width);

                // Table 2
                TableBandOptions tablePtoOptions =
                    new TableBandOptions
                    {
                        Level = 2,
                        FormatOptions = KReport.PTOFormat,
                        Values = values
                    };

                SombDetailReportBand subReportPtoBand = tablePtoOptions.CreateBand(width);

                // Level index
                int index = 2;

                Bands.AddRange(new[] { subReportInfosBand, subReportPtoBand });

                // Every value must really be a ReportPtoTouchProbe, or Cast throws
                // InvalidCastException. index starts at 2, matching the Levels of the two tables
                // above. The first per-entry band therefore gets Level 3, the next Level 4, and so
                // on.
                foreach (ReportPtoTouchProbe o in values.Cast<ReportPtoTouchProbe>().ToArray())
                {
                    // Each entry is titled by its Address, one level below the section title in
                    // the table of contents.
                    TitleOptions titleMessageOptions = new TitleOptions(o.Address, level + 1, tocTitle, true, false) { WidthF = width, BookmarkText = string.Empty };
                    TitleBandOptions titleMessageBandOptions = new TitleBandOptions(titleMessageOptions, false);
                    XRControl titleMessageTitle;
                    Band titleMessageBand = titleMessageBandOptions.CreateBand(out titleMessageTitle);

                    TableBandOptions tableMessageOptions =
                        new TableBandOptions
                        {
                            FormatOptions = KReport.TouchProbePtoFormat,
                            Values = new[] {o}
                        };

                    // This single-row table shows only the current entry and uses the touch probe
                    // format, not the summary PTO format used for the table of all entries.
                    SombDetailReportBand subReportMessageBand = tableMessageOptions.CreateBand(width);

                    SombDetailReportBand subReportMessageCategoryBand =
                        new SombDetailReportBand
                        {
                            Level = ++index,
                            Bands = { titleMessageBand, subReportMessageBand },
                        };

                    Bands.AddRange(new[] { subReportMessageCategoryBand });
                }
            }
        }
    }
}
