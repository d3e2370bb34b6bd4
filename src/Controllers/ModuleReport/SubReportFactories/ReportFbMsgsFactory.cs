/*
 * Builds the messages sub-report of a module report from the function block message rows stored
 * for one sub-report. Create reads those rows through the repository and, when there are any,
 * hands them to the nested MsgsReport. MsgsReport puts a localized title band above a table band
 * of the rows, and returns the title control for the table of contents through its out parameter.
 * When there are no rows there is no sub-report, and the caller gets null for both the result and
 * the TOC title.
 */
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using System.Drawing.Printing;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    public class ReportFbMsgsFactory : IReportFactory
    {
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport,
            XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            // reportData is disposed as soon as Create returns, so its rows are gathered into an
            // array first, and only that array is passed to the report.
            using (var reportData = reportRepository.GetFbMessageBlocks(subReport.Guid))
            {
                var realData = reportData.ToValues().ToArray();
                // Returning null together with a null tocTitle lets the caller leave this section
                // out entirely; tocTitle must be assigned on this path too, because it is an out
                // parameter.
                if (realData.Length == 0)
                {
                    tocTitle = null;
                    return null;
                }

                var xrReport = new MsgsReport(realData, tocParent, width, level, out tocTitle) { PaperKind = pageSetup.PaperKind, Landscape = pageSetup.IsLandscape };
                return new SombSubReport { ReportSource = xrReport };
            }

        }

        #region Nested type: Report

        private class MsgsReport : SombReport
        {
            internal MsgsReport(TableListData[] values, XRControl tocParent, float width, int level, out XRControl tocTitle)
            {
                var titleOptions = new TitleOptions(LocalizationResources.lblMsgs, level, tocParent, true, false) { WidthF = width };
                var titlebandOptions = new TitleBandOptions(titleOptions, false);
                Band titleBand = titlebandOptions.CreateBand(out tocTitle);

                Bands.AddRange(new Band[] { titleBand });

                // The rows are formatted with KReport.MsgFormat and always sit at table level 1,
                // whatever level was passed in for the title.
                var tableOptions = new TableBandOptions
                                   {
                                       Level = 1,
                                       FormatOptions = KReport.MsgFormat,
                                       Values = values
                                   };
                SombDetailReportBand tableBand = tableOptions.CreateBand(width);

                Bands.AddRange(new Band[] { tableBand });
            }
        }

        #endregion
    }
}
