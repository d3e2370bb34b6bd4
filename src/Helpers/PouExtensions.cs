/*
 * Adds an extension that is true for any non-null unit that is not a Subroutine, UserFunctionPou
 * or UserFunctionBlockPou; every other unit type counts as a MAST POU.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    public static class PouExtensions
    {
        public static bool IsMastPou(this ProgramOrganizationUnits pou)
        {
            return pou != null && !(pou is Subroutine) && !(pou is UserFunctionPou) && !(pou is UserFunctionBlockPou);
        }
    }
}
