using DevExpress.XtraReports.UI;

namespace JaldeMex.Automation.SoMachineBasic.ReportTool
{
    /// <summary>
    /// A group header band of the program's reports (the column headers of a table).
    /// </summary>
    public class SombGroupHeaderBand : GroupHeaderBand
    {
    }
}
