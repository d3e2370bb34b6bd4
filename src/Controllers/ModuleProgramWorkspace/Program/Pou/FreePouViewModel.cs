/*
 * View model for a free pou; it adds nothing to SubroutineViewModel, which supplies the Number
 * syncing and event cleanup.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou
{
    public class FreePouViewModel : SubroutineViewModel
    {
        public FreePouViewModel(FreePou freePou)
            : base(freePou)
        {
        }
    }
}
