/*
 * Adds nothing to BaseController<ICommonView>; all its behaviour is inherited.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModulePropertiesTree
{
    public class PropertiesTreeController : BaseController<ICommonView>
    {
    }
}
