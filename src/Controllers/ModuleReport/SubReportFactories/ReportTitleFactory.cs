/*
 * Produces heading-only sub-reports: a report with zero margins that holds a single title band.
 * The first Create resolves the heading from localized resources. It requests a page break for
 * every heading except the first child, then defers to the second Create. The second Create can
 * also be called directly with literal text.
 */
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using System.Drawing.Printing;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    internal class ReportTitleFactory : IReportFactory
    {
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            string title;

            try
            {
                // The title is looked up by KeyName. A missing resource returns null and falls
                // back to DefaultTitle. A lookup that throws, for example on a null key, falls
                // back the same way.
                title = LocalizationResources.ResourceManager.GetString(subReport.KeyName) ?? subReport.DefaultTitle;
            }
            catch 
            {
                title = subReport.DefaultTitle;
            }
            // Example: isFirstChild true passes addPageBreak false, so no page break is requested
            // for the first heading. Every later heading gets one.
            return Create(reportRepository, pageSetup, title, tocParent, width, height, level, out tocTitle, !isFirstChild, true);
        }

        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, string title, XRControl tocParent, float width, float height, int level, out XRControl tocTitle, bool addPageBreak = true, bool formatText = true)
        {
            TitleReport report = new TitleReport(title, width, tocParent, level, out tocTitle, addPageBreak, formatText){ PaperKind = pageSetup.PaperKind, Landscape = pageSetup.IsLandscape };    

            return new SombSubReport { ReportSource = report };
        }

        class TitleReport : SombReport
        {
            public TitleReport(string title, float width, XRControl tocParent, int level, out XRControl tocTitle, bool addPageBreak, bool formatText = true )
            {
                Margins = new Margins(0, 0, 0, 0);
                Version = KReport.Version;
                // TopF = 1 places the title one unit below the band's top edge.
                TitleOptions titleOptions = new TitleOptions(title, level, tocParent, true, formatText){ WidthF = width, TopF = 1 };
                TitleBandOptions options = new TitleBandOptions( titleOptions , addPageBreak );
                Band band = options.CreateBand(out tocTitle);
                Bands.AddRange(new[] { band });
            }
        }
    }
}
