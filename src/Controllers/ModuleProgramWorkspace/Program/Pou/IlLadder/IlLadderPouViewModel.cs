/*
 * View model for an IL/ladder program unit; it passes the unit and its PouType straight to
 * PouViewModel and adds no state.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder
{
    public class IlLadderPouViewModel : PouViewModel
    {
        public IlLadderPouViewModel(IlLadderPou pou, PouType pouType)
            : base(pou, pouType)
        {

        }
    }
}
