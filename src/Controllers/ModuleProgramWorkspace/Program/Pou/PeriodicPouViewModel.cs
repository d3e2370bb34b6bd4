/*
 * View model for a periodic program unit; it reuses the subroutine view model unchanged by handing
 * the unit to its constructor.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Display.UserLabelsInterfaces;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou
{
    public class PeriodicPouViewModel : SubroutineViewModel
    {
        public PeriodicPouViewModel(PeriodicPou periodicPou)
            : base(periodicPou)
        {
        }
    }
}
