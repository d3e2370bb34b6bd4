/*
 * Builds the registers section of a report as a nested sub-report. The factory creates a private
 * report, copies the page's paper kind and orientation onto it, and wraps it in a SombSubReport.
 * The private report's constructor adds its bands in order: a title band whose table-of-contents
 * control goes back to the caller through tocTitle, then an allocation key-value table, then a
 * register table at level 2 that is added only when the collection yields rows. The collection is
 * looked up by the sub-report's Guid and disposed once the bands are built.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using DevExpress.XtraReports.UI;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    public class ReportFbRegistersFactory : IReportFactory
    {
        /// <summary>
        /// Unlike the PTO factories, this one never returns null: the title and allocation bands
        /// are built even when the block has no registers.
        /// </summary>
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {            
            // The object initializer runs after the constructor, so the paper kind and orientation
            // are set after all bands have been added.
            var sub = new RegistersReport(reportRepository, subReport, tocParent, width, level, out tocTitle)
                          {
                              PaperKind = pageSetup.PaperKind,
                              Landscape = pageSetup.IsLandscape
                          };

            return new SombSubReport
                       {
                           ReportSource = sub
                       };
        }

        private class RegistersReport : SombReport
        {
            internal RegistersReport(IReportRepository reportRepository, SubReport subReport, XRControl tocParent, float width, int level, out XRControl tocTitle)
            {
                var titleOptions = new TitleOptions(LocalizationResources.lblRegisters, level, tocParent, true, false) { WidthF = width };
                var titleBandOptions = new TitleBandOptions(titleOptions, false);
                // CreateBand returns the band and also outputs the control that the
                // table-of-contents entry refers to, which the caller receives as tocTitle.
                var titleBand = titleBandOptions.CreateBand(out tocTitle);

                Bands.AddRange(new Band[] { titleBand });

                // ToAlloc and ToValues are both called inside this block, before the collection is
                // disposed.
                using (ReportFbRegistersCollection registersCollection = reportRepository.GetFbRegisters(subReport.Guid))
                {
                    var bandOptions = new TableBandOptions()
                    {
                        Level = 1,
                        FormatOptions = CellFormatOptions.KeyValueFormatOptions,
                        Values = registersCollection.ToAlloc()
                    };
                    var band = bandOptions.CreateBand(width);

                    Bands.AddRange(new Band[] { band });

                    // ToArray gives the values a Length to test. With zero registers, only the
                    // title and allocation bands remain.
                    var values = registersCollection.ToValues().ToArray();
                    if (values.Length > 0)
                    {
                        var bandOptions1 = new TableBandOptions()
                        {
                            Level = 2,
                            FormatOptions = KReport.RegisterFormat,
                            Values = values
                        };
                        var band1 = bandOptions1.CreateBand(width);

                        Bands.AddRange(new Band[] { band1 });
                    }
                }
            }
        }
    }
}
