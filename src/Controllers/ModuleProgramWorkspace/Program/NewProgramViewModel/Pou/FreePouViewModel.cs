/*
 * Wraps a free POU in the subroutine view model and adds no behaviour; the base constructors do
 * all the wiring.
 */
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou
{
    public class FreePouViewModel : SubroutineViewModel
    {
        public FreePouViewModel(FreePou freePou) : base(freePou)
        {
        }
    }
}
