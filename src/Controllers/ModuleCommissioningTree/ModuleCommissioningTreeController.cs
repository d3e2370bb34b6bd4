/*
 * Binds the commissioning tree to a common view interface and adds no state or behaviour beyond
 * its base controller.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioningTree
{
    /// <summary>
    /// Controller deals with commissioning tree. 
    /// </summary>
    public class ModuleCommissioningTreeController : BaseController<ICommonView>
    {
        public ModuleCommissioningTreeController()
        {
        }
    }
}
