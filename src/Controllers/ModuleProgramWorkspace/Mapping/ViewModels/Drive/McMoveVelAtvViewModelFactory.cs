/*
 * Recognises function blocks whose element type is the move-velocity drive type and creates their
 * view model, handing the block over as McMoveVelocityAtv. Create repeats the type test and yields
 * null for any other block, so a caller may use it with or without calling GetMatch first.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Drive;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Drive
{
    public class McMoveVelAtvViewModelFactory : IFbConfigurationViewModelFactory
    {
        public ProgramTreeItemType AssociatedProgramType { get { return ProgramTreeItemType.McMoveVelAtv; } }
        public bool GetMatch(IFunctionBlock functionBlock)
        {
            return functionBlock.ProgramElementType == ProgramElementTypes.McMoveVelAtvFunctionBlock;
        }
        public IFbConfigurationViewModel Create(IFunctionBlock functionBlock)
        {
            if (functionBlock.ProgramElementType == ProgramElementTypes.McMoveVelAtvFunctionBlock)
                return new McMoveVelAtvViewModel(functionBlock as McMoveVelocityAtv);
            return null;
        }
    }
}
