/*
 * Builds the PTO read-parameter section of a report, or no section at all when there is no data.
 * The factory loads the rows and wraps the allocated count in a key-value row. It then builds a
 * private report with a title band, an allocation band at level 1 and a summary table of every row
 * at level 2. After these, it adds one detail band per row, holding a sub-title taken from the
 * row's address and a one-row table in the read-parameter format. Each sub-title uses the section
 * title as its table-of-contents parent, so the section title must be created first.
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
    internal class ReportPtoReadParameterFactory : IReportFactory
    {
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level,
            bool isFirstChild, out XRControl tocTitle)
        {
            // The data is fetched without the sub-report's Guid, so subReport does not affect what
            // this section shows.
            using (ReportPtoReadParameterCollection ptoReadParameterCollection = reportRepository.GetPtoReadParameterData())
            {
                TableListData[] values = ptoReadParameterCollection.ToValues().ToArray();
                // A null result together with a null tocTitle tells the caller to leave this
                // section out, so callers must handle both.
                if (values.Length == 0)
                {
                    tocTitle = null;
                    return null;
                }

                // The allocated count is formatted with the invariant culture, so its text does
                // not depend on the current culture.
                var stsProperties =
                    new TableListData[]
                        {
                            new KeyValueData(LocalizationResources.Allocated,
                                ptoReadParameterCollection.Allocated.ToString(CultureInfo.InvariantCulture))
                        };

                var sub = new ReadParameterPtoReport(tocParent, width, level, stsProperties, values, out tocTitle)
                              {
                                  PaperKind = pageSetup.PaperKind,
                                  Landscape = pageSetup.IsLandscape
                              };

                return new SombSubReport
                           {
                               ReportSource = sub
                           };
            }
        }

        private class ReadParameterPtoReport : SombReport
        {
            internal ReadParameterPtoReport(XRControl tocParent, float width, int level, IEnumerable<TableListData> properties, TableListData[] values, out XRControl tocTitle)
            {
                var titleOptions = new TitleOptions(LocalizationResources.lblReadParameterPto, level, tocParent, true, false) { WidthF = width };
                var titleBandOptions = new TitleBandOptions(titleOptions, false);
                var titleBand = titleBandOptions.CreateBand(out tocTitle);

                Bands.AddRange(new[] { titleBand });

                var propertiesBandOptions = new TableBandOptions()
                {
                    Level = 1,
                    FormatOptions = CellFormatOptions.KeyValueFormatOptions,
                    Values = properties
                };
                var propertiesBand = propertiesBandOptions.CreateBand(width);

                var valuesBandOptions = new TableBandOptions()
                {
                    Level = 2,
                    FormatOptions = KReport.PTOFormat,
                    Values = values
                };
                var valuesBand = valuesBandOptions.CreateBand(width);

                Bands.AddRange(new Band[] { propertiesBand, valuesBand });

                // Levels 1 and 2 belong to the allocation and summary bands. The counter starts at
                // 2 and is pre-incremented, so the first detail band gets level 3. With three
                // rows, the detail bands get levels 3, 4 and 5.
                int nextLevel = 2;
                // Cast throws if any element is not a ReportPtoReadParameter, so ToValues on this
                // collection must yield only that type.
                foreach (ReportPtoReadParameter value in values.Cast<ReportPtoReadParameter>().ToArray())
                {
                    // The sub-title is one level deeper than the section title and hangs under
                    // tocTitle, which was set when the section title band was created.
                    var subTitleOptions = new TitleOptions(value.Address, level + 1, tocTitle, true, false) { WidthF = width, BookmarkText = string.Empty };
                    var subTitleBandOptions = new TitleBandOptions(subTitleOptions, false);
                    XRControl subTocTitle;
                    var subTitleBand = subTitleBandOptions.CreateBand(out subTocTitle);

                    // A one-element array limits the table to this row. Level is left at its
                    // default because the enclosing detail band carries the level.
                    var subValuesBandOptions = new TableBandOptions()
                    {
                        FormatOptions = KReport.ReadParameterPtoFormat,
                        Values = new[] { value },
                    };
                    var subValuesBand = subValuesBandOptions.CreateBand(width);

                    // The detail band groups the sub-title and its table so that they are added to
                    // the report as one unit.
                    var subBand = new SombDetailReportBand
                    {
                        Level = ++nextLevel
                    };

                    subBand.Bands.AddRange(new XRControl[] { subTitleBand, subValuesBand });
                    Bands.AddRange(new Band[] { subBand });
                }
            }
        }
    }
}
