/*
 * Recognises function blocks whose element type is the read-status drive type and builds an
 * McReadStatusAtvViewModel from the block cast to McReadStatusAtv. Create re-tests the element
 * type and returns null for a non-matching block, so a caller can rely on its null result as well
 * as on GetMatch.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Drive;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Drive
{
    public class McReadStatusAtvViewModelFactory : IFbConfigurationViewModelFactory
    {
        public ProgramTreeItemType AssociatedProgramType { get { return ProgramTreeItemType.McReadStatusAtv; } }
        public bool GetMatch(IFunctionBlock functionBlock)
        {
            return functionBlock.ProgramElementType == ProgramElementTypes.McReadStatusAtvFunctionBlock;
        }
        public IFbConfigurationViewModel Create(IFunctionBlock functionBlock)
        {
            if (functionBlock.ProgramElementType == ProgramElementTypes.McReadStatusAtvFunctionBlock)
                return new McReadStatusAtvViewModel(functionBlock as McReadStatusAtv);
            return null;
        }
    }
}
