/*
 * Adds no behaviour. Its only change is defaults of no parent rung and register false, so a
 * contact or coil view model can be built from an entity alone.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels
{
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

    public class TempLadderContactOrCoilViewModel : LadderContactOrCoilViewModel
    {
        public TempLadderContactOrCoilViewModel(LadderEntity entity, IRungController parentRung = null, bool register = false)
            : base(entity, parentRung, register)
        {
        }
    }
}
