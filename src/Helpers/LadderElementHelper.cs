/*
 * Finds the user function block POU that owns a ladder element by going from the element to its
 * parent rung and then to that rung's POU controller, and returns null when the controller is some
 * other kind.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    public static class LadderElementHelper
    {
        public static UserFunctionBlockPou GetParentUfbPou(LadderElementViewModel item)
        {
            UserFunctionBlockPou pou = null;
            // Both item and item.ParentRung must be non-null. The as cast yields null rather than
            // throwing for any other controller type, which leaves pou null.
            UserFunctionBlockPouController productTempController = item.ParentRung.PouController as UserFunctionBlockPouController;
            if (productTempController != null)
            {
                pou = productTempController.Pou;
            }
            return pou;
        }
    }
}
