/*
 * Pairs a ladder element view model with its entity and a temporary-junction flag, all set once in
 * the constructor behind private setters.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks
{
    public class FunctionBlockJunction : IFunctionBlockJunction
    {
        public LadderEntity Entity { get; private set; }
        public LadderElementViewModel ViewModel { get; private set; }
        public bool IsTempJunction { get; private set; }

        public FunctionBlockJunction(LadderElementViewModel ladderViewModel, bool isTempJunction)
        {
            ViewModel = ladderViewModel;
            // The entity is read only once here, so it keeps this reference even if the view model
            // later holds another one. A null view model throws at this line.
            Entity = ladderViewModel.Entity;
            IsTempJunction = isTempJunction;
        }
    }
}
