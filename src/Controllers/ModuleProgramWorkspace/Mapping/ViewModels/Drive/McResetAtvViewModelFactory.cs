/*
 * Recognises function blocks whose element type is the reset drive type and creates an
 * McResetAtvViewModel for them. Create repeats the element type test and returns null for any
 * other block, so it can be called without asking GetMatch first.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Drive;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Drive
{
    public class McResetAtvViewModelFactory : IFbConfigurationViewModelFactory
    {
        public ProgramTreeItemType AssociatedProgramType { get { return ProgramTreeItemType.McResetAtv; } }
        public bool GetMatch(IFunctionBlock functionBlock)
        {
            return functionBlock.ProgramElementType == ProgramElementTypes.McResetAtvFunctionBlock;
        }
        public IFbConfigurationViewModel Create(IFunctionBlock functionBlock)
        {
            if (functionBlock.ProgramElementType == ProgramElementTypes.McResetAtvFunctionBlock)
                return new McResetAtvViewModel(functionBlock as McResetAtv);
            return null;
        }
    }
}
