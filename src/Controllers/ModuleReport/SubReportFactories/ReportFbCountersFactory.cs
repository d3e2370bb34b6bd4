/*
 * Builds the counters section of a function-block report. Create constructs a nested
 * CountersReport from the repository, width and level, applies the page setup's paper kind and
 * orientation, and wraps it in a SombSubReport. The report adds a title band, whose
 * table-of-contents control is returned through tocTitle. It then adds a level-1 memory-allocation
 * table and, only when counters exist, a level-2 counters table. The counter collection is
 * disposed once the bands are built.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using DevExpress.XtraReports.UI;

    using JaldeMex.Automation.SoMachineBasic.Entities.Report;

    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

    using ReportTool;
    using Utils;

    #endregion

    /// <summary>
    /// Factory that create an report
    /// </summary>
    public class ReportFbCountersFactory : IReportFactory
    {
        #region Methods

        /// <summary>
        /// Create the report for the counters
        /// </summary>
        /// <param name="subReport"></param>
        /// <returns></returns>
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            var countersReport = new CountersReport(reportRepository, subReport, tocParent, width, level, out tocTitle)
                                            {
                                                PaperKind = pageSetup.PaperKind,
                                                Landscape = pageSetup.IsLandscape
                                            };
            return new SombSubReport { ReportSource = countersReport };
        }

        #endregion        

        private class CountersReport : SombReport
        {
            internal CountersReport(IReportRepository reportRepository, SubReport subReport, XRControl tocParent, float width, int level, out XRControl tocTitle)
                : base()
            {
                // Add title
                TitleOptions titleOptions = new TitleOptions(LocalizationResources.Counters, level, tocParent, true, false)
                {
                    WidthF = width
                };
                TitleBandOptions titles = new TitleBandOptions(titleOptions, false);
                Band title = titles.CreateBand(out tocTitle);
                Bands.AddRange(new[] { title });

                // The counters collection is fetched by the sub-report's Guid and disposed when
                // this block ends, after both tables have been created from it.
                using (ReportFbCountersCollection counters = reportRepository.GetFbCounters(subReport.Guid))
                {
                    // The same collection is read through two views: cast to
                    // ReportMemoryAllocation for the allocation rows here, and to
                    // ReportBasePlcObjectCollection for the object rows below.
                    var memory = new TableBandOptions
                    {
                        Level = 1,
                        FormatOptions = CellFormatOptions.KeyValueFormatOptions,
                        Values = ((ReportMemoryAllocation)counters).ToAlloc()
                    };
                    var subMemory = memory.CreateBand(width);
                    Bands.AddRange(new[] { subMemory });
                    // ToArray enumerates the rows inside the using block, before the collection is
                    // disposed.
                    var values = ((ReportBasePlcObjectCollection)counters).ToValues().ToArray();
                    // With no counters, the section ends after the memory table, and no empty
                    // counters table is added.
                    if (values.Length > 0)
                    {
                        var objects = new TableBandOptions
                        {
                            Level = 2,
                            FormatOptions = KReport.CounterFormat,
                            Values = values
                        };
                        var subObjects = objects.CreateBand(width);
                        Bands.AddRange(new[] { subObjects });
                    }
                }
            }
        }
    }
}
