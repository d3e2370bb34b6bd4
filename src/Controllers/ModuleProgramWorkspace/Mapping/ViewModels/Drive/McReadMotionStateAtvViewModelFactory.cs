/*
 * Recognises function blocks whose element type is the read-motion-state drive type and builds
 * their view model from the block cast to McReadMotionStateAtv. Create performs the same type test
 * as GetMatch and returns null when it fails, so a caller gets null rather than a view model for a
 * foreign block.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Drive;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Drive
{
    public class McReadMotionStateAtvViewModelFactory : IFbConfigurationViewModelFactory
    {
        public ProgramTreeItemType AssociatedProgramType { get { return ProgramTreeItemType.McReadMotionStateAtv; } }
        public bool GetMatch(IFunctionBlock functionBlock)
        {
            return functionBlock.ProgramElementType == ProgramElementTypes.McReadMotionStateAtvFunctionBlock;
        }
        public IFbConfigurationViewModel Create(IFunctionBlock functionBlock)
        {
            if (functionBlock.ProgramElementType == ProgramElementTypes.McReadMotionStateAtvFunctionBlock)
                return new McReadMotionStateAtvViewModel(functionBlock as McReadMotionStateAtv);
            return null;
        }
    }
}
