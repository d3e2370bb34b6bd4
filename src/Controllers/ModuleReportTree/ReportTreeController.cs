/*
 * Report tree controller that adds no members of its own to the base controller.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReportTree
{
    public class ReportTreeController : BaseController<ICommonView>
    {
    }
}
