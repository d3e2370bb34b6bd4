/*
 * Produces a sub-report that holds only a title band, with no data table under it. The interface
 * Create turns the sub-report's resource key into a localized title and passes it to the overload.
 * That overload can also be called directly with a ready title and a choice of page break. The
 * nested NotTitleCaseReport sets zero margins and the report version, builds its single title
 * band, and returns that band's control through tocTitle so the caller can link it into the table
 * of contents.
 */
using System.Drawing.Printing;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    internal class ReportNotTitleCaseFactory : IReportFactory
    {
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            string title;
            // If the resource lookup fails, for example when a null KeyName makes GetString throw
            // ArgumentNullException, DefaultTitle is used, the same as when a missing key returns
            // null.
            try
            {
                title = LocalizationResources.ResourceManager.GetString(subReport.KeyName) ?? subReport.DefaultTitle;
            }
            catch
            {
                title = subReport.DefaultTitle;
            }
            return Create(reportRepository, pageSetup, title, tocParent, width, height, level, out tocTitle);
        }

        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, string title, XRControl tocParent, float width, float height, int level, out XRControl tocTitle, bool addPageBreak = true)
        {
            var xrReport = new NotTitleCaseReport(title, width, tocParent, level, out tocTitle, addPageBreak, false) { PaperKind = pageSetup.PaperKind, Landscape = pageSetup.IsLandscape };
            return new SombSubReport { ReportSource = xrReport };
        }

        #region Nested type: Report

        private class NotTitleCaseReport : SombReport
        {
            public NotTitleCaseReport(string title, float width, XRControl tocParent, int level, out XRControl tocTitle, bool addPageBreak, bool formatText)
            {
                Margins = new Margins(0, 0, 0, 0);
                Version = KReport.Version;

                var titleOptions = new TitleOptions(title, level, tocParent, true, formatText) { WidthF = width, TopF = 1 };
                var titlebandOptions = new TitleBandOptions(titleOptions, addPageBreak);
                Band titleBand = titlebandOptions.CreateBand(out tocTitle);

                Bands.AddRange(new Band[] { titleBand });
            }
        }

        #endregion

    }
}
