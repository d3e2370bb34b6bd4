/*
 * Base type for builders that each produce one report band on demand through a parameterless
 * CreateBand.
 */
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders
{
    /// <summary>
    /// primitive factories
    /// </summary>
    internal abstract class AbstractBandBuilder
    {
        internal abstract Band CreateBand();
    }
}
