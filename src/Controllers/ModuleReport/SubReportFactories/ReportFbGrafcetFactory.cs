/*
 * Builds the Grafcet-steps section of a function-block report. Create constructs a nested
 * GraphcetReport and applies the page setup's paper kind and orientation before wrapping it in a
 * SombSubReport. The report adds a title band, whose table-of-contents control is returned through
 * tocTitle. It then adds a level-1 memory-allocation table, and a level-2 step table only when the
 * collection has objects.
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
    public class ReportFbGrafcetFactory : IReportFactory
    {
        #region Methods

        /// <summary>
        /// Create the report for the grafcet steps
        /// </summary>
        /// <param name="subReport"></param>
        /// <returns></returns>
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            var grafcetReport = new GraphcetReport(reportRepository, subReport, tocParent, width, level, out tocTitle)
            {
                PaperKind = pageSetup.PaperKind,
                Landscape = pageSetup.IsLandscape
            };
            return new SombSubReport { ReportSource = grafcetReport };

        }

        #endregion        

        private class GraphcetReport : SombReport
        {
            internal GraphcetReport(IReportRepository reportRepository, SubReport subReport, XRControl tocParent, float width, int level, out XRControl tocTitle)
                : base()
            {
                // Add title
                TitleOptions titleOptions = new TitleOptions(LocalizationResources.lblGrafcetSteps, level, tocParent, true, false)
                {
                    WidthF = width
                };
                TitleBandOptions titles = new TitleBandOptions(titleOptions, false);
                // CreateBand returns the title's table-of-contents control through tocTitle, which
                // Create hands back to its caller.
                Band title = titles.CreateBand(out tocTitle);
                Bands.AddRange(new[] { title });

                // The Grafcet collection is fetched by the sub-report's Guid and disposed when
                // this block ends, after both tables are built from it.
                using (ReportFbGrafcetCollection grafcet = reportRepository.GetFbGrafcet(subReport.Guid))
                {
                    // Allocation rows come from the collection viewed as ReportMemoryAllocation;
                    // the step rows below come from it viewed as ReportBasePlcObjectCollection.
                    var memory = new TableBandOptions
                    {
                        Level = 1,
                        FormatOptions = CellFormatOptions.KeyValueFormatOptions,
                        Values = ((ReportMemoryAllocation)grafcet).ToAlloc()
                    };
                    var subMemory = memory.CreateBand(width);
                    Bands.AddRange(new[] { subMemory });
                    // ToArray enumerates the rows before the collection is disposed, and with no
                    // rows the section ends after the memory table.
                    var values = ((ReportBasePlcObjectCollection)grafcet).ToValues().ToArray();                    
                    if (values.Length > 0)
                    {
                        var objects = new TableBandOptions
                        {
                            Level = 2,
                            FormatOptions = KReport.GrafcetFormat,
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
