using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// A display page of the CtrlTable template.
    /// </summary>
    public class ReportDisplayPageCtrlTableData : ReportDisplayPageData
    {
        /// <summary>
        /// Creates the data of <paramref name="page"/>.
        /// </summary>
        public ReportDisplayPageCtrlTableData(KP_Page page)
            : base(page)
        {
        }
    }
}
