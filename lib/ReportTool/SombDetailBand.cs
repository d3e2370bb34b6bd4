using DevExpress.XtraReports.UI;

namespace JaldeMex.Automation.SoMachineBasic.ReportTool
{
    /// <summary>
    /// A detail band of the program's reports: printed once for each row of its data source.
    /// </summary>
    public class SombDetailBand : DetailBand
    {
    }
}
