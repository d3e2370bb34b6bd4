using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Com;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Com
{
    /// <summary>
    /// Builds the ReadVarBasicViewModel of the ReadVarBasic program tree item.
    /// </summary>
    public class ReadVarBasicViewModelFactory : IFbConfigurationViewModelFactory
    {
        /// <summary>
        /// Gets the program tree item this factory serves.
        /// </summary>
        public ProgramTreeItemType AssociatedProgramType { get { return ProgramTreeItemType.ReadVarBasic; } }

        /// <summary>
        /// True for ReadVarBasic blocks.
        /// </summary>
        public bool GetMatch(IFunctionBlock functionBlock)
        {
            return functionBlock.ProgramElementType == ProgramElementTypes.ReadVarBasic;
        }

        /// <summary>
        /// Builds the editor of a ReadVarBasic block, null for any other block.
        /// </summary>
        public IFbConfigurationViewModel Create(IFunctionBlock functionBlock)
        {
            if (functionBlock.ProgramElementType == ProgramElementTypes.ReadVarBasic)
                return new ReadVarBasicViewModel(functionBlock as ReadVarBasic);
            return null;
        }
    }
}
