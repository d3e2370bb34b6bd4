/*
 * Pairs the McResetPto program tree item with a view model for Fb_McResetPto function blocks.
 * GetMatch answers whether a block qualifies, and Create checks again before building the view
 * model.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Pto
{
    public class McResetPtoViewModelFactory : IFbConfigurationViewModelFactory
    {
        #region Properties

        public ProgramTreeItemType AssociatedProgramType
        {
            get { return ProgramTreeItemType.McResetPto; }
        }

        #endregion // Properties
        #region Public methods

        public bool GetMatch(IFunctionBlock functionBlock)
        {
            // Matches only Fb_McResetPto. Reading the type of a null block throws
            // NullReferenceException.
            return functionBlock.ProgramElementType == ProgramElementTypes.Fb_McResetPto;
        }

        public IFbConfigurationViewModel Create(IFunctionBlock functionBlock)
        {
            if (functionBlock.ProgramElementType == ProgramElementTypes.Fb_McResetPto)
            {
                // For any other element type the method falls through and returns null.
                return new McResetPtoViewModel(functionBlock as McResetPto);
            }

            return null;
        }

        #endregion // Public methods
    }
}
