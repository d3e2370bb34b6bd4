using System.Linq;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using CommonResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    /// <summary>The ReportFbShiftBitRegistersFactory class.</summary>
    public class ReportFbShiftBitRegistersFactory : IReportFactory
    {
        /// <summary>The create method.</summary>
        /// <param name="reportRepository">The report repository.</param>
        /// <param name="pageSetup">The page setup.</param>
        /// <param name="subReport">The sub report.</param>
        /// <param name="tocParent">The toc parent.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="level">The level.</param>
        /// <param name="isFirstChild">The is first child.</param>
        /// <param name="tocTitle">The toc title.</param>
        /// <returns>The <see cref="SombSubReport"/>.</returns>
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
            // This factory always returns a sub report, even when there are no registers; the
            // title and allocation table are still printed.
            XtraReport report = new ShiftBitRegistersReport(reportRepository, subReport, tocParent, width, level, out tocTitle)
                                    {
                                        PaperKind = pageSetup.PaperKind, 
                                        Landscape = pageSetup.IsLandscape
                                    };

            return new SombSubReport { ReportSource = report };
        }

        /// <summary>The shift bit registers report.</summary>
        private class ShiftBitRegistersReport : SombReport
        {
            /// <summary>Initializes a new instance of the <see cref="ShiftBitRegistersReport"/> class.</summary>
            /// <param name="reportRepository">The report repository.</param>
            /// <param name="subReport">The sub report.</param>
            /// <param name="tocParent">The toc parent.</param>
            /// <param name="width">The width.</param>
            /// <param name="level">The level.</param>
            /// <param name="tocTitle">The toc title.</param>
            internal ShiftBitRegistersReport(IReportRepository reportRepository, SubReport subReport, XRControl tocParent, float width, int level, out XRControl tocTitle)
            {
                // The title is added first so its entry exists before the register data is read.
                TitleBandOptions title = new TitleBandOptions(new TitleOptions(CommonResources.LocalizationResources.SBR, level, tocParent) { WidthF = width });
                Bands.AddRange(new[] { title.CreateBand(out tocTitle) });

                // The registers are read for this sub report's Guid only, and the collection is
                // disposed at the end of the constructor.
                using (ReportFbShiftBitRegisterCollection registerCollection = reportRepository.GetFbShiftBitRegisters(subReport.Guid))
                {
                    // The allocation table is always added at Level 1, with or without any
                    // registers.
                    SombDetailReportBand alloc =
                        new TableBandOptions
                            {
                                Level = 1,
                                FormatOptions = CellFormatOptions.KeyValueFormatOptions,
                                Values = registerCollection.ToAlloc()
                            }.CreateBand(width);

                    Bands.AddRange(new Band[] { alloc });

                    // The values are turned into an array once; when it is empty the register
                    // table is left out and the section shows only the title and allocation.
                    var tables = registerCollection.ToValues().ToArray();
                    if (tables.Length > 0)
                    {
                        SombDetailReportBand valueTitle =
                            new TableBandOptions
                                {
                                    Level = 2,
                                    FormatOptions = KReport.ShiftBitRegisterFormat,
                                    Values = tables
                                }.CreateBand(width);

                        Bands.AddRange(new Band[] { valueTitle });
                    }
                }
            }
        }
    }
}
