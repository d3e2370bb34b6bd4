using DevExpress.XtraReports.UI;

namespace JaldeMex.Automation.SoMachineBasic.ReportTool
{
    /// <summary>
    /// A detail report band of the program's reports: its bands repeat over its data source.
    /// </summary>
    public class SombDetailReportBand : DetailReportBand
    {
    }
}
