/*
 * View model for a periodic POU. It reuses SubroutineViewModel entirely, passing the periodic POU
 * to it unchanged.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou
{
    public class PeriodicPouViewModel : SubroutineViewModel
    {
        #region Constructors

        public PeriodicPouViewModel(PeriodicPou periodicPou)
            : base(periodicPou)
        {
        }

        #endregion
    }
}
