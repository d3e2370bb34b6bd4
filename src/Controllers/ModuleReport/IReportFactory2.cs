using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport
{
    /// <summary>
    /// Create a Report Subreport
    /// </summary>
    internal interface IReportFactory2 : IReportFactory
    {
        /// <summary>
        /// Create Subreport with a device information in addition to a report repository information
        /// </summary>
        /// <param name="reportRepository"></param>
        /// <param name="subReport"></param>
        /// <param name="tocParent"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="level"></param>
        /// <param name="isFirstChild"></param>
        /// <param name="deviceObject"></param>
        /// <param name="tocTitle"></param>
        /// <returns></returns>
        SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, BaseEntity deviceObject, out XRControl tocTitle);
    }
}
