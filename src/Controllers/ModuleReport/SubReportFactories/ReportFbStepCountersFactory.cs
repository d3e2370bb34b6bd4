/*
 * Builds the step-counter section of a module report as a sub report. The nested report does all
 * the work in its constructor: a title band that also yields the table-of-contents entry, then a
 * key-value band from the repository data for the sub report's Guid, then a table of the counters
 * when there are any. The factory copies only the paper kind and orientation from the page setup.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    using System.Linq;

    using DevExpress.XtraReports.UI;

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
    using JaldeMex.Automation.SoMachineBasic.Entities.Report;
    using JaldeMex.Automation.SoMachineBasic.ReportTool;

    public class ReportFbStepCountersFactory : IReportFactory
    {
        /// <summary>
        /// Returns a wrapper whose ReportSource is the built report; tocTitle comes from the title
        /// band, so callers can nest further entries under it.
        /// </summary>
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
            // The initializer runs after the constructor, so paper kind and orientation are
            // applied to a report whose bands already exist.
            var rep = new StepCountersReport(reportRepository, subReport, tocParent, width, level, out tocTitle)
                          {
                              PaperKind = pageSetup.PaperKind,
                              Landscape = pageSetup.IsLandscape
                          };
            return new SombSubReport { ReportSource = rep };
        }

        #region Nested type: StepCountersReport

        private class StepCountersReport : SombReport
        {
            internal StepCountersReport(
                IReportRepository reportRepository, 
                SubReport subReport, 
                XRControl tocParent, 
                float width, 
                int level, 
                out XRControl tocTitle)
            {
                // The title takes the caller's level and tocParent so its entry nests under the
                // parent section, and it uses the same width as the tables below it.
                var titleOptions = new TitleOptions(LocalizationResources.StepCounters, level, tocParent) { WidthF = width };
                var titleBandOptions = new TitleBandOptions(titleOptions);
                var titleBand = titleBandOptions.CreateBand(out tocTitle);
                Bands.AddRange(new Band[] { titleBand });

                // The data object is disposed when the block ends, so both bands are built inside
                // it and everything read from the data happens before disposal.
                using (var memoryAllocation = reportRepository.GetFbStepCounters(subReport.Guid))
                {
                    // Level 1 here and Level 2 for the counters table give the two bands distinct
                    // levels.
                    var currentConfigData = new TableBandOptions
                                                {
                                                    Level = 1,
                                                    FormatOptions = CellFormatOptions.KeyValueFormatOptions,
                                                    Values = memoryAllocation.ToAlloc()
                                                };
                    var currentConfigBand = currentConfigData.CreateBand(width);
                    Bands.AddRange(new Band[] { currentConfigBand });

                    // ToArray reads the rows once, so the emptiness check and the table share one
                    // result; with no rows no table is added, and the section shows only the title
                    // and the key-value band.
                    var values = memoryAllocation.ToValues().ToArray();
                    if (values.Length > 0)
                    {
                        var stepCounters = new TableBandOptions { Level = 2, FormatOptions = KReport.StepCounterFormat, Values = values };
                        var band = stepCounters.CreateBand(width);
                        Bands.AddRange(new Band[] { band });
                    }
                }
            }
        }

        #endregion
    }
}
