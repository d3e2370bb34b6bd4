/*
 * Builds the project description sub-report, or returns nothing when the project has no
 * description text. Create reads the description from the repository and passes its text to
 * ProjectDescriptionReport. That report puts a page break and a title, which also serves as the
 * table-of-contents entry, in a fixed-height detail band. It puts the trimmed text in a multiline
 * label inside a following detail report band.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    #region Using directives

    using JaldeMex.Automation.SoMachineBasic.ReportTool;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
    using JaldeMex.Automation.SoMachineBasic.Entities.Report;

    using DevExpress.XtraPrinting;
    using DevExpress.XtraReports.UI;

    using System.Drawing.Printing;

    #endregion

    internal class ReportDescriptionFactory : IReportFactory
    {
        #region IReportFactory Members

        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            // tocTitle is an out parameter, so it must be assigned before the early return below.
            tocTitle = null;

            var description = reportRepository.GetProjectDescription();

            // A null or empty description yields no sub-report and no table-of-contents entry. A
            // description of only whitespace passes this check and prints as an empty label after
            // Trim.
            if(string.IsNullOrEmpty(description.Description))
            {
                return null;
            }

            var report = new ProjectDescriptionReport(description.Description, width, tocParent, out tocTitle)
            {
                PaperKind = pageSetup.PaperKind,
                Landscape = pageSetup.IsLandscape
            };

            var sub = new SombSubReport
            {
                ReportSource = report
            };

            return sub;
        }

        #endregion

        #region Nested type: ProjectDescriptionReport

        private class ProjectDescriptionReport : SombReport
        {
            #region Constructors and Destructors

            public ProjectDescriptionReport(string description, float width, XRControl tocParent, out XRControl tocTitle)
            {
                // With zero margins, the width passed in is the full space available to the title
                // and the label.
                Margins = new Margins(0, 0, 0, 0);

                Version = KReport.Version;

                // The page break at the top of the first band makes the description start on a new
                // page.
                var pageBreak = new XRPageBreak
                {
                    Location = new System.Drawing.Point(0, 0)
                };

                var top = 1f;

                // Title1 starts the title at top 1 and returns the control that is handed back as
                // tocTitle.
                var projectDescription = ReportControl.Title1(LocalizationResources.ProjectDescription, top, width, tocParent, out top, true);
                tocTitle = projectDescription;

                // The first band has a fixed height of 41, which holds the page break and the
                // title.
                var detail = new SombDetailBand
                {
                    WidthF = width,
                    HeightF = 41
                };

                detail.Controls.AddRange(new XRControl[]
                {
                    pageBreak,
                    projectDescription
                });


                // The label sits 17 units down in its own band and is 33 high. Multiline lets long
                // text wrap onto further lines.
                var label = new XRLabel
                {
                    Text = description.Trim(),
                    Font = ReportFont.Normal,
                    LocationF = new System.Drawing.PointF(0, 17),
                    SizeF = new System.Drawing.SizeF(width, 33),
                    TextAlignment = TextAlignment.MiddleLeft,
                    Padding = new PaddingInfo(0, 0, 2, 2),
                    Multiline = true,
                    Borders = BorderSide.None,
                };

                var detail2 = new SombDetailBand();
                detail2.Controls.AddRange(new XRControl[]
                {
                    label
                });

                var detailReport = new SombDetailReportBand
                {
                    HeightF = 23
                };
                detailReport.Bands.AddRange(new Band[]
                {
                    detail2,
                });;

                // The title band is added before the band holding the description, and this order
                // decides their order on the page.
                Bands.AddRange(new Band[]
                {
                    detail,
                    detailReport
                });
            }

            #endregion
        }

        #endregion
    }
}
