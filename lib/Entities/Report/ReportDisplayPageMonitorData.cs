using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// A display page of the Monitor template.
    /// </summary>
    public class ReportDisplayPageMonitorData : ReportDisplayPageData
    {
        /// <summary>
        /// Creates the data of <paramref name="page"/>.
        /// </summary>
        public ReportDisplayPageMonitorData(KP_Page page)
            : base(page)
        {
        }
    }
}
