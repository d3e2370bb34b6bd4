using DevExpress.XtraReports.UI;

namespace JaldeMex.Automation.SoMachineBasic.ReportTool
{
    /// <summary>
    /// Base of the program's reports: the whole project report and each section's report, which a
    /// <see cref="SombSubReport"/> places inside the whole report.
    /// </summary>
    public class SombReport : XtraReport
    {
    }
}
