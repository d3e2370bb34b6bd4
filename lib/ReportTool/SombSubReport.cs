using DevExpress.XtraReports.UI;

namespace JaldeMex.Automation.SoMachineBasic.ReportTool
{
    /// <summary>
    /// A section of the project report: places the section's own report (<see cref="XRSubreport.ReportSource"/>)
    /// inside the whole report.
    /// </summary>
    public class SombSubReport : XRSubreport
    {
    }
}
