/*
 * Builds the PTO stop section of a module report, or no section at all. When the repository
 * returns no PTO stop rows, Create sets tocTitle to null and returns null, so callers must handle
 * a missing section. Otherwise it passes a one-row property table with the allocated count, plus
 * the rows, to StopPtoReport. That report adds a title, the property band and a summary table of
 * every row, then one detail band per row with its own subtitle and a single-row table.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    using System.Globalization;
    using System.Linq;

    using DevExpress.XtraReports.UI;

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
    using JaldeMex.Automation.SoMachineBasic.Entities.Report;
    using JaldeMex.Automation.SoMachineBasic.ReportTool;

    internal class ReportPtoStopFactory : IReportFactory
    {
        public SombSubReport Create(
            IReportRepository reportRepository, 
            PageSetup pageSetup, 
            SubReport subReport, 
            XRControl tocParent, 
            float width, 
            float height, 
            int level, 
            bool isFirstChild, 
            out XRControl tocTitle)
        {
            // Unlike the timer and step-counter sections, the data is read without the sub
            // report's Guid; the object is disposed after the report is built, and the rows are
            // already copied into an array by then.
            using (var onStopPtoData = reportRepository.GetPtoStopData())
            {
                var values = onStopPtoData.ToValues().ToArray();
                // With no rows there is no report and no title; both results are null.
                if (values.Length == 0)
                {
                    tocTitle = null;
                    return null;
                }

                // InvariantCulture keeps the allocated count's text independent of the user's
                // culture settings.
                var properties = new[] { new KeyValueData(LocalizationResources.Allocated, onStopPtoData.Allocated.ToString(CultureInfo.InvariantCulture)) };
                var rep = new StopPtoReport(tocParent, width, level, properties, values, out tocTitle)
                              {
                                  PaperKind = pageSetup.PaperKind,
                                  Landscape = pageSetup.IsLandscape
                              };
                return new SombSubReport { ReportSource = rep };
            }
        }

        #region Nested type: StopPtoReport

        private class StopPtoReport : SombReport
        {
            internal StopPtoReport(
                XRControl tocParent, 
                float width, 
                int level, 
                System.Collections.Generic.IEnumerable<TableListData> properties, 
                TableListData[] values, 
                out XRControl tocTitle)
            {
                var titleOptions = new TitleOptions(LocalizationResources.lblStopPto, level, tocParent) { WidthF = width };

                var titleBandOptions = new TitleBandOptions(titleOptions);
                var titleBand = titleBandOptions.CreateBand(out tocTitle);

                Bands.AddRange(new Band[] { titleBand });

                var globalStopPtoConfigData = new TableBandOptions { Level = 1, FormatOptions = CellFormatOptions.KeyValueFormatOptions, Values = properties };
                var globalConfigurationBand = globalStopPtoConfigData.CreateBand(width);

                var globalStopPtoData = new TableBandOptions { Level = 2, FormatOptions = KReport.PTOFormat, Values = values };
                var globalStopPtoBand = globalStopPtoData.CreateBand(width);

                Bands.AddRange(new Band[] { globalConfigurationBand, globalStopPtoBand });
                // Starts at 3 and is pre-incremented, so the first row's detail band gets Level 4,
                // the next 5, and so on; for three rows the levels are 4, 5 and 6, after the
                // tables at levels 1 and 2.
                var bandLevel = 3;
                // Cast throws InvalidCastException if any row is not a ReportPtoStop, so every
                // value passed in must be one.
                foreach (var ptoStopData in (values.Cast<ReportPtoStop>()).ToArray())
                {
                    // Each row's subtitle is its Address, one level deeper than the section and
                    // parented to the section's title, so its entry nests under the PTO stop
                    // heading.
                    var ptoStopsTitleOptions = new TitleOptions(ptoStopData.Address, level + 1, tocTitle)
                        {
                            WidthF = width,
                            BookmarkText = string.Empty,
                        };

                    var ptoStopTitleBandOptions = new TitleBandOptions(ptoStopsTitleOptions);
                    Band ptoStopTitleBand;
                    XRControl ptoStopTitle;
                    ptoStopTitleBand = ptoStopTitleBandOptions.CreateBand(out ptoStopTitle);

                    // The detail table gets a one-element array holding only the current row.
                    var stopPtoData = new TableBandOptions { FormatOptions = KReport.StopPtoFormat, Values = new[] { ptoStopData } };
                    var stopPtoBand = stopPtoData.CreateBand(width);

                    // Grouping the subtitle and its table in one detail band keeps them together
                    // as a unit per row.
                    var detailReportBand = new SombDetailReportBand { Level = ++bandLevel };
                    detailReportBand.Bands.AddRange(new XRControl[] { ptoStopTitleBand, stopPtoBand });
                    Bands.AddRange(new Band[] { detailReportBand });
                }
            }
        }

        #endregion
    }
}
