/*
 * Produces a sub report that holds only a title band and no data. The first Create looks up the
 * title text in the localized resources by the sub report's key name, falling back to
 * DefaultTitle, and hands the text to the second overload. The second overload builds the report
 * with zero margins and the page setup's paper kind and orientation.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    using System.Drawing.Printing;

    using DevExpress.XtraReports.UI;

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
    using JaldeMex.Automation.SoMachineBasic.Entities.Report;
    using JaldeMex.Automation.SoMachineBasic.ReportTool;

    internal class ReportTitleCaseNoPageBreakFactory : IReportFactory
    {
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
            string title;
            try
            {
                // Any exception from the lookup falls back to the sub report's default title. A
                // missing key does not throw and also falls back to the default title.
                title = LocalizationResources.ResourceManager.GetString(subReport.KeyName) ?? subReport.DefaultTitle;
            }
            catch
            {
                title = subReport.DefaultTitle;
            }

            // The resolved text goes to the string overload, and the optional flags keep their
            // defaults.
            return Create(reportRepository, pageSetup, title, tocParent, width, height, level, out tocTitle);
        }

        /// <summary>
        /// Takes the title text directly instead of a SubReport, so a caller that already has the
        /// text can skip the resource lookup.
        /// </summary>
        public SombSubReport Create(
            IReportRepository reportRepository, 
            PageSetup pageSetup, 
            string title, 
            XRControl tocParent, 
            float width, 
            float height, 
            int level, 
            out XRControl tocTitle,
            bool addPageBreak = true, bool formatText = true)
        {
            var rep =
                new TitleCaseNoPageBreakReport(title, width, tocParent, level, out tocTitle)
                    {
                        PaperKind = pageSetup.PaperKind,
                        Landscape = pageSetup.IsLandscape
                    };
            return new SombSubReport { ReportSource = rep };
        }

        #region Nested type: TitleCaseNoPageBreakReport

        private class TitleCaseNoPageBreakReport : SombReport
        {
            public TitleCaseNoPageBreakReport(string title, float width, XRControl tocParent, int level, out XRControl tocTitle)
            {
                // With zero margins the report adds no space of its own around the title band.
                Margins = new Margins(0, 0, 0, 0);
                Version = KReport.Version;

                // TopF = 1 places the title one unit below the top of the band, and its width
                // matches the width given by the caller.
                var titleOptions = new TitleOptions(title, level, tocParent, true, true) { WidthF = width, TopF = 1 };
                var titleBandOptions = new TitleBandOptions(titleOptions);
                // The created title is returned through tocTitle, so entries added later can nest
                // under this heading.
                var titleBand = titleBandOptions.CreateBand(out tocTitle);
                Bands.AddRange(new Band[] { titleBand });
            }
        }

        #endregion
    }
}
