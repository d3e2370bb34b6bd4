using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// A display page of the BarGraph template.
    /// </summary>
    public class ReportDisplayPageBarGraphData : ReportDisplayPageData
    {
        /// <summary>
        /// Creates the data of <paramref name="page"/>.
        /// </summary>
        public ReportDisplayPageBarGraphData(KP_Page page)
            : base(page)
        {
        }
    }
}
