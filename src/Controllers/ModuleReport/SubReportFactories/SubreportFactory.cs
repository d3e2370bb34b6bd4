/*
 * Template base for sub-reports made of freely placed controls. Create builds a zero-margin report
 * with one unpadded detail band, asks the derived class for its controls through CreateControls,
 * and adds them to that band. The table-of-contents control comes back from CreateControls through
 * toc.
 */
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using System.Drawing.Printing;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    abstract class SubreportFactory : IReportFactory
    {
        protected XtraReport Report { get; private set; }
        
        public virtual SombSubReport Create(IReportRepository reportRepository, Entities.Report.PageSetup pageSetup,
                                            SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl toc)
        {
            // Report is replaced on every Create call and set before CreateControls runs. Derived
            // classes can therefore reach the report under construction through it.
            Report = new SombReport { PaperKind = pageSetup.PaperKind, Landscape = pageSetup.IsLandscape, Margins = new Margins(0, 0, 0, 0) };
            SombDetailBand detail = new SombDetailBand {Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0)};

            XRControl[] controls = CreateControls(reportRepository, pageSetup, subReport.Guid, width, tocParent, out toc);

            // A null array from CreateControls leaves the detail band empty instead of failing.
            if (controls != null)
            {
                detail.Controls.AddRange(controls);
            }
            Report.Bands.AddRange(new[] { (Band) detail });
            return new SombSubReport() { ReportSource = Report };
        }

        protected abstract XRControl[] CreateControls(IReportRepository reportRepository, Entities.Report.PageSetup pageSetup,
                                                      System.Guid subReportGuid, float width, XRControl tocParent, out XRControl tocItem);
    }
}
