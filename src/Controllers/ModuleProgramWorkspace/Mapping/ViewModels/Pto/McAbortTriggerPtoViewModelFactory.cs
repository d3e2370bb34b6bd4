using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Pto
{
    /// <summary>
    /// Factory creating the view model of the Mc Abort Trigger pto FB
    /// </summary>
    public class McAbortTriggerPtoViewModelFactory : IFbConfigurationViewModelFactory
    {
        /// <summary>
        /// Gets the associated program tree item type.
        /// </summary>
        public ProgramTreeItemType AssociatedProgramType
        {
            get { return ProgramTreeItemType.McAbortTriggerPto; }
        }

        /// <summary>
        /// Indicates whether this factory handles the given function block.
        /// </summary>
        /// <param name="functionBlock">Function block to check</param>
        /// <returns>True if the function block is an Mc Abort Trigger pto</returns>
        public bool GetMatch(IFunctionBlock functionBlock)
        {
            // Matching goes by element type, not by CLR type, so a block reporting this type is
            // accepted even if it is another class.
            return functionBlock.ProgramElementType == ProgramElementTypes.McAbortTriggerPto;
        }

        /// <summary>
        /// Creates the view model for the given function block.
        /// </summary>
        /// <param name="functionBlock">Function block to configure</param>
        /// <returns>The view model, or null if the function block is not handled</returns>
        public IFbConfigurationViewModel Create(IFunctionBlock functionBlock)
        {
            if (functionBlock.ProgramElementType == ProgramElementTypes.McAbortTriggerPto)
            {
                // If the block reports this type but is not an McAbortTriggerPto, the cast yields
                // null and the view model is built without a block.
                return new McAbortTriggerPtoViewModel(functionBlock as McAbortTriggerPto);
            }

            return null;
        }
    }
}
