/*
 * Builds the timers section of a module report as a sub report, in the same shape as the
 * step-counter section. The nested report's constructor adds a title band that yields the
 * table-of-contents entry, then a key-value band built from the repository's timer data for the
 * sub report's Guid, then a table of timers when there are any. Only the paper kind and
 * orientation are taken from the page setup.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    using System.Linq;

    using DevExpress.XtraReports.UI;

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
    using JaldeMex.Automation.SoMachineBasic.Entities.Report;
    using JaldeMex.Automation.SoMachineBasic.ReportTool;

    public class ReportFbTimersFactory : IReportFactory
    {
        /// <summary>
        /// Wraps the finished report in a SombSubReport; tocTitle is produced by the title band, so
        /// later sections can hang their entries below it.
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
            // Paper settings are set through the initializer, after the constructor has already
            // added every band.
            var rep = 
                new TimersReport(reportRepository, subReport, tocParent, width, level, out tocTitle)
                    {
                        PaperKind = pageSetup.PaperKind, 
                        Landscape = pageSetup.IsLandscape
                    };
            return new SombSubReport { ReportSource = rep };
        }

        #region Nested type: TimersReport

        private class TimersReport : SombReport
        {
            internal TimersReport(
                IReportRepository reportRepository, 
                SubReport subReport, 
                XRControl tocParent, 
                float width, 
                int level, 
                out XRControl tocTitle)
            {
                // Level and tocParent place the title's entry inside the parent section, and
                // WidthF matches the width passed to the table bands.
                var titleOptions = new TitleOptions(LocalizationResources.Timers, level, tocParent) { WidthF = width };
                var titleBandOptions = new TitleBandOptions(titleOptions);
                var titleBand = titleBandOptions.CreateBand(out tocTitle);
                Bands.AddRange(new Band[] { titleBand });

                // Disposed when the block ends, so both bands are created inside it and nothing is
                // read from the data afterwards.
                using (var memoryAllocation = reportRepository.GetTimersData(subReport.Guid))
                {
                    // This band gets Level 1 and the timer table Level 2, so each band has its own
                    // level.
                    var currentConfigData = new TableBandOptions
                                                {
                                                    Level = 1,
                                                    FormatOptions = CellFormatOptions.KeyValueFormatOptions,
                                                    Values = memoryAllocation.ToAlloc()
                                                };
                    var currentConfigBand = currentConfigData.CreateBand(width);
                    Bands.AddRange(new Band[] { currentConfigBand });

                    var timers = memoryAllocation.ToValues();
                    // Materialising the sequence lets the length test and the table use the same
                    // rows; an empty result leaves the section with just the title and the
                    // key-value band.
                    var values = timers.ToArray();
                    if (values.Length > 0)
                    {
                        var mappedTimerWord = new TableBandOptions { Level = 2, FormatOptions = KReport.TimerFormat, Values = values };
                        var band = mappedTimerWord.CreateBand(width);
                        Bands.AddRange(new Band[] { band });
                    }
                }
            }
        }

        #endregion
    }
}
