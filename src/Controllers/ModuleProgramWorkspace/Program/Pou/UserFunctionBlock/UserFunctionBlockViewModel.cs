/*
 * Wraps a user function block by reusing the user function view model, whose protected constructor
 * gives it the FunctionBlock POU type.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunctionBlock
{
    public class UserFunctionBlockViewModel : Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunction.UserFunctionViewModel
    {
        public UserFunctionBlockViewModel(UserFunctionBlockPou pou)
            : base(pou)
        {
        }
    }
}
