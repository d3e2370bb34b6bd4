/*
 * Builds the drum-registers section of a function-block report. Create constructs a nested
 * DrumRegistersReport and applies the page setup's paper kind and orientation before wrapping it
 * in a SombSubReport. The report adds a title band and a level-1 memory-allocation table. Only
 * when register objects exist does it add a level-2 object table, followed by one titled step
 * table per non-empty drum. The register collection is fetched by the sub-report's Guid and
 * disposed after all bands are built.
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
    public class ReportFbDrumRegistersFactory : IReportFactory
    {
        #region Methods

        /// <summary>
        /// Create the report for the drum registers
        /// </summary>
        /// <param name="subReport"></param>
        /// <returns></returns>
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            var drumRegistersReport = new DrumRegistersReport(reportRepository, subReport, tocParent, width, level, out tocTitle)
            {
                PaperKind = pageSetup.PaperKind,
                Landscape = pageSetup.IsLandscape
            };
            return new SombSubReport { ReportSource = drumRegistersReport };

        }

        #endregion        

        private class DrumRegistersReport : SombReport
        {
            /// <summary>
            /// Column layout for one drum: it takes the drum format from KReport and lets
            /// KReport.DrumStepFormat adjust it for the drum's step count before returning it.
            /// </summary>
            private static List<CellFormatOptions> DrumFormatOptions(ushort stepCount)
            {
                var formatOptions = KReport.DrumFormat;
                KReport.DrumStepFormat(formatOptions, stepCount);
                return formatOptions;
            }

            internal DrumRegistersReport(IReportRepository reportRepository, SubReport subReport, XRControl tocParent, float width, int level, out XRControl tocTitle)
                : base()
            {
                // Add title
                TitleOptions titleOptions = new TitleOptions(LocalizationResources.lblDrumRegisters, level, tocParent, true, false)
                {
                    WidthF = width
                };
                TitleBandOptions titles = new TitleBandOptions(titleOptions, false);
                Band title = titles.CreateBand(out tocTitle);
                Bands.AddRange(new[] {title});

                using (ReportDrumRegistersCollectionData registers = reportRepository.GetFbDrumRegisters(subReport.Guid))
                {
                    var memory = new TableBandOptions
                    {
                        Level = 1,
                        FormatOptions = CellFormatOptions.KeyValueFormatOptions,
                        Values = ((ReportMemoryAllocation)registers).ToAlloc()
                    };
                    var subMemory = memory.CreateBand(width);
                    Bands.AddRange(new[] { subMemory });                    
                    // ToArray enumerates the objects while the collection is still open, and the
                    // emptiness test below gates both the object table and every drum table.
                    var values = ((ReportBasePlcObjectCollection)registers).ToValues().ToArray();
                    if (values.Length > 0)
                    {
                        var coilFormatOptions = KReport.BasePlcObjectFormat;
                        var objects = new TableBandOptions { Level = 2, FormatOptions = coilFormatOptions, Values = values };
                        var subObjects = objects.CreateBand(width);
                        Bands.AddRange(new[] { subObjects });
                        // Drums flagged IsEmpty are skipped entirely, so they get neither a title
                        // nor a table.
                        var drums = registers.Drums.Where(d => !d.IsEmpty).ToArray();
                        // Each drum's container band takes the next level after 3, so three drums
                        // get levels 4, 5 and 6.
                        var drumBandLevel = 3;
                        foreach (var drum in drums)
                        { 
                           // The drum title shows the drum's address one level below the section
                           // title, with a null table-of-contents parent.
                           var drumTitleOption = new TitleOptions(drum.Address, level + 1 ,null, false, false) {WidthF = width};                            
                           var drumTitle = new TitleBandOptions(drumTitleOption, false);
                           XRControl titleControl;
                           Band titleBand = drumTitle.CreateBand(out titleControl);                           

                           // Each drum gets its own column layout built from its StepsNumber, so
                           // drums with different step counts get different step columns.
                           var drumDataOptions = new TableBandOptions() {FormatOptions = DrumFormatOptions(drum.StepsNumber),Values = drum.ToValues()};
                           SombDetailReportBand drumDataBand = drumDataOptions.CreateBand(width);
                            
                           // The title and step table become the two bands of one detail report
                           // band, which is then added to the report as a single band.
                           var drumCollectionDetailReport = new SombDetailReportBand { Level = ++drumBandLevel };
                           drumCollectionDetailReport.Bands.AddRange(new Band[] { titleBand, drumDataBand });
                           Bands.AddRange(new[] {drumCollectionDetailReport});
                        }
                    }
                }
            }
        }
    }
}
