using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Com;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Com
{
    /// <summary>
    /// Builds the WriteReadVarBasicViewModel of the WriteReadVarBasic program tree item.
    /// </summary>
    public class WriteReadVarBasicViewModelFactory : IFbConfigurationViewModelFactory
    {
        /// <summary>
        /// Gets the program tree item this factory serves.
        /// </summary>
        public ProgramTreeItemType AssociatedProgramType { get { return ProgramTreeItemType.WriteReadVarBasic; } }

        /// <summary>
        /// True for WriteReadVarBasic blocks.
        /// </summary>
        public bool GetMatch(IFunctionBlock functionBlock)
        {
            return functionBlock.ProgramElementType == ProgramElementTypes.WriteReadVarBasic;
        }

        /// <summary>
        /// Builds the editor of a WriteReadVarBasic block, null for any other block.
        /// </summary>
        public IFbConfigurationViewModel Create(IFunctionBlock functionBlock)
        {
            if (functionBlock.ProgramElementType == ProgramElementTypes.WriteReadVarBasic)
                return new WriteReadVarBasicViewModel(functionBlock as WriteReadVarBasic);
            return null;
        }
    }
}
