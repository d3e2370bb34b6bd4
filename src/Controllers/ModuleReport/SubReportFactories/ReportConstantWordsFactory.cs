/*
 * Builds the constant-words section of a module report: a title band for the section, then one
 * detail band for each constants collection the repository returns for the sub-report's Guid. Each
 * of those bands holds its own title, a key/value allocation table and a table of the constant
 * words. The per-collection titles are parented to the section title control. That control is
 * handed back through tocTitle, so the caller can hang further table-of-contents entries below it.
 */
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using System.Drawing.Printing;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    public class ReportConstantWordsFactory : IReportFactory
    {
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            // The constructor assigns tocTitle; the paper size and orientation from the page setup
            // are copied afterwards by the object initializer.
            ConstantWordsReport report = new ConstantWordsReport(reportRepository, subReport, tocParent, width, level, out tocTitle) { PaperKind = pageSetup.PaperKind, Landscape = pageSetup.IsLandscape };

            return new SombSubReport { ReportSource = report };
        }

        private class ConstantWordsReport : SombReport
        {
            internal ConstantWordsReport(IReportRepository reportRepository, SubReport subReport, XRControl tocParent, float width, int level, out XRControl tocTitle)
            {
                // Title
                TitleOptions titleOption = new TitleOptions(LocalizationResources.ConstantWords, level, tocParent, true,true ) { WidthF = width };
                TitleBandOptions titleBandOptions = new TitleBandOptions(titleOption, false);
                Band titleBand = titleBandOptions.CreateBand(out tocTitle);

                Bands.AddRange(new[] { titleBand });

                // The result is materialized once with ToArray. An empty result yields a section
                // holding only the title band.
                ReportConstantsCollection[] constants = reportRepository.GetConstantWordsData(subReport.Guid).ToArray();

                int index = 0;

                foreach (ReportConstantsCollection c in constants)
                {
                    // Each collection is titled by its Name, one level below the section and
                    // parented to the section's title control, so it appears as a child entry of
                    // the section in the table of contents.
                    TitleOptions titleConstantsOption = new TitleOptions(c.Name, level + 1, tocTitle, true, false) { WidthF = width };
                    TitleBandOptions titleConstantsBandOptions = new TitleBandOptions(titleConstantsOption, false);
                    XRControl xrTocTitleConstants;
                    Band titleConstantsBand = titleConstantsBandOptions.CreateBand(out xrTocTitleConstants);

                    TableBandOptions tableAllocatedOptions =
                        new TableBandOptions
                        {
                            FormatOptions = CellFormatOptions.KeyValueFormatOptions,
                            Values = c.ToAlloc()
                        };

                    SombDetailReportBand sombDetailReportAllocatedBand = tableAllocatedOptions.CreateBand(width);

                    TableBandOptions tableConstantsOptions =
                    new TableBandOptions
                    {
                        FormatOptions = KReport.ConstantWordFormat,
                        Values = c.ToValues()
                    };

                    SombDetailReportBand subReportConstantWordsBand = tableConstantsOptions.CreateBand(width);

                    // index is pre-incremented, so the first collection's band gets Level 1, the
                    // second Level 2 and so on. The category bands are numbered in the order the
                    // repository returned the collections.
                    SombDetailReportBand subReportConstantCategoryBand =
                        new SombDetailReportBand
                        {
                            Level = ++index,
                            Height = 1,
                            Bands = { titleConstantsBand, sombDetailReportAllocatedBand, subReportConstantWordsBand }
                        };
                    Bands.AddRange(new[] { subReportConstantCategoryBand });
                }
            }
        }
    }
}
