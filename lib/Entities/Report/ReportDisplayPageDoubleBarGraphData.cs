using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// A display page of the DoubleBarGraph template.
    /// </summary>
    public class ReportDisplayPageDoubleBarGraphData : ReportDisplayPageData
    {
        /// <summary>
        /// Creates the data of <paramref name="page"/>.
        /// </summary>
        public ReportDisplayPageDoubleBarGraphData(KP_Page page)
            : base(page)
        {
        }
    }
}
