/*
 * Builds the PTO reset section of a report, or returns null when there is nothing to reset. Create
 * loads the reset collection, materialises its rows and stops early when it has none. Otherwise it
 * wraps the allocated count in one key-value row and builds a private report with a title, the
 * allocation table at level 1 and the PTO-format rows at level 2. It then applies the page's paper
 * kind and orientation and returns the report inside a SombSubReport. The collection stays open
 * until the report has been built.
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
    internal class ReportPtoResetFactory : IReportFactory
    {
        #region IReportFactory implementation

        /// <summary>
        /// height and isFirstChild are part of the shared factory signature; this method's result
        /// depends only on the repository data, page setup, tocParent, width and level.
        /// </summary>
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild,
            out XRControl tocTitle)
        {
            // The collection is fetched without the sub-report's Guid and disposed when the using
            // block exits.
            using (ReportPtoResetCollection ptoResetCollection = reportRepository.GetPtoResetData())
            {
                TableListData[] values = ptoResetCollection.ToValues().ToArray();
                // With no rows, tocTitle is set to null because out parameters must be assigned
                // before the method returns, and the null result tells the caller to omit the
                // section.
                if (values.Length == 0)
                {
                    tocTitle = null;
                    return null;
                }


                // The allocated count is written with the invariant culture, so it reads the same
                // under every current culture.
                var stsProperties =
                    new TableListData[]
                        {
                            new KeyValueData(LocalizationResources.Allocated,
                                ptoResetCollection.Allocated.ToString(CultureInfo.InvariantCulture))
                        };

                // The constructor builds every band first. The initializer then sets the paper
                // kind and orientation on the finished report.
                var sub = new ResetPtoReport(tocParent, width, level, stsProperties, values, out tocTitle)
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

        #endregion

        private class ResetPtoReport : SombReport
        {
            internal ResetPtoReport(XRControl tocParent, float width, int level, IEnumerable<TableListData> properties, TableListData[] values, out XRControl tocTitle)
            {
                // The title is placed at the caller's level under tocParent and spans the full
                // width. Its table-of-contents control comes back through tocTitle.
                var titleOptions = new TitleOptions(LocalizationResources.lblResetPto, level, tocParent, true, false)
                {
                    WidthF = width,
                };

                var titleBandOptions = new TitleBandOptions(titleOptions, false);
                var titleBand = titleBandOptions.CreateBand(out tocTitle);

                Bands.AddRange(new Band[] { titleBand });

                var allocBandOptions = new TableBandOptions()
                {
                    Level = 1,
                    FormatOptions = CellFormatOptions.KeyValueFormatOptions,
                    Values = properties
                };

                var allocBand = allocBandOptions.CreateBand(width);

                // The reset rows use the same PTO format as the read-status and read-parameter
                // summaries, one level below the allocation table.
                var ptoBandOptions = new TableBandOptions()
                {
                    Level = 2,
                    FormatOptions = KReport.PTOFormat,
                    Values = values
                };
                var ptoBand = ptoBandOptions.CreateBand(width);

                // The allocation table is added before the PTO rows, so the allocated count prints
                // first after the title.
                Bands.AddRange(new Band[] { allocBand, ptoBand });
            }
        }
    }
}
