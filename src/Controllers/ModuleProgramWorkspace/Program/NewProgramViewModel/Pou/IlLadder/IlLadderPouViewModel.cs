/*
 * View model for an IL/ladder POU. It passes the POU and its PouType unchanged to PouViewModel and
 * adds no behaviour of its own.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou.IlLadder
{
    public class IlLadderPouViewModel : PouViewModel
    {
        public IlLadderPouViewModel(IlLadderPou pou, Entities.Program.Pou.PouType pouType)
            : base(pou, pouType)
        {
            
        }
    }
}
