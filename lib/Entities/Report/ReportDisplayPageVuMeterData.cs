using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// A display page of the VuMeter template.
    /// </summary>
    public class ReportDisplayPageVuMeterData : ReportDisplayPageData
    {
        /// <summary>
        /// Creates the data of <paramref name="page"/>.
        /// </summary>
        public ReportDisplayPageVuMeterData(KP_Page page)
            : base(page)
        {
        }
    }
}
