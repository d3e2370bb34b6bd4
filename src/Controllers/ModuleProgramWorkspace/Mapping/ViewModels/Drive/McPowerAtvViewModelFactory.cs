/*
 * Recognises function blocks whose element type is the power drive type and creates an
 * McPowerAtvViewModel for them. Create checks the type itself and returns null for every other
 * block, so its result can be tested for null instead of calling GetMatch.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Drive;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Drive
{
    public class McPowerAtvViewModelFactory : IFbConfigurationViewModelFactory
    {
        public ProgramTreeItemType AssociatedProgramType { get { return ProgramTreeItemType.McPowerAtv; } }
        public bool GetMatch(IFunctionBlock functionBlock)
        {
            return functionBlock.ProgramElementType == ProgramElementTypes.McPowerAtvFunctionBlock;
        }
        public IFbConfigurationViewModel Create(IFunctionBlock functionBlock)
        {
            if (functionBlock.ProgramElementType == ProgramElementTypes.McPowerAtvFunctionBlock)
                return new McPowerAtvViewModel(functionBlock as McPowerAtv);
            return null;
        }
    }
}
