/*
 * Builds the sub-report that opens the program section of the module report: one detail band
 * holding a page break followed by a localized level-1 Program title. Create wraps a new
 * ProgramTitleReport, given the page setup's paper kind and orientation, in a SombSubReport. The
 * title control travels back through tocTitle so the caller can link it into the table of contents
 * under tocParent.
 */
using System.Drawing;
using System.Drawing.Printing;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    class ReportProgramTitleFactory : IReportFactory
    {
        #region Nested classes

        private class ProgramTitleReport : SombReport
        {
            private XRPageBreak _pageBreak;
            private XRLabel _mainTitle;
            private SombDetailBand _mainDetailBand;

            public ProgramTitleReport(float width, XRControl tocParent, out XRControl tocTitle)
            {
                float height;

                // At the band's top-left and added before the title, the page break makes the
                // program section begin on a new page.
                _pageBreak = new XRPageBreak{Location = new Point(0, 0)};

                // The band is 6.1 × 10 = 61 report units high, with zero padding at 100 dpi.
                _mainDetailBand = new SombDetailBand
                {
                    HeightF = 6.1f*10,
                    Padding = new PaddingInfo(0, 0, 0, 0, 100f)
                };

                // Zero margins leave the layout to the width passed in by the caller.
                Margins = new Margins(0, 0, 0, 0);
                Version = KReport.Version;
                // Title1 places the title at vertical offset 1 and writes the offset below it back
                // into height.
                height = 1f;
                // Title
                _mainTitle = ReportControl.Title1(LocalizationResources.Program, height, width, tocParent, out height, true, true);
                tocTitle = _mainTitle;


                // Add single Controls
                _mainDetailBand.Controls.AddRange(new XRControl[] { _pageBreak, _mainTitle });

                //  Add Bands
                Bands.AddRange(new Band[] { _mainDetailBand });
            }


            /// <summary>
            /// Disposes the owned page break, band and title before the base report, then nulls the
            /// fields so they no longer point at disposed objects.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                _pageBreak.Dispose();
                _mainDetailBand.Dispose();
                _mainTitle.Dispose();
                _pageBreak = null;
                _mainDetailBand = null;
                _mainTitle = null;
                base.Dispose(disposing);
            }
        }

        #endregion


        #region IReportFactory Members

        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            var report = new ProgramTitleReport(width, tocParent, out tocTitle){ PaperKind = pageSetup.PaperKind, Landscape = pageSetup.IsLandscape };
            return new SombSubReport { ReportSource = report };
        }
        #endregion
    }
}
