/*
 * Pairs the McHaltPto program tree item with a view model for function blocks of type
 * Fb_McHaltPto. GetMatch answers whether a block qualifies. Create repeats the same check before
 * building the view model.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Pto
{
    public class McHaltPtoViewModelFactory : IFbConfigurationViewModelFactory
    {
        #region Properties

        public ProgramTreeItemType AssociatedProgramType
        {
            get { return ProgramTreeItemType.McHaltPto; }
        }

        #endregion // Properties
        #region Public methods

        public bool GetMatch(IFunctionBlock functionBlock)
        {
            // True only for Fb_McHaltPto. A null block throws NullReferenceException on the
            // property read.
            return functionBlock.ProgramElementType == ProgramElementTypes.Fb_McHaltPto;
        }

        public IFbConfigurationViewModel Create(IFunctionBlock functionBlock)
        {
            if (functionBlock.ProgramElementType == ProgramElementTypes.Fb_McHaltPto)
            {
                // For any other element type Create returns null, so callers must check its
                // result.
                return new McHaltPtoViewModel(functionBlock as McHaltPto);
            }

            return null;
        }

        #endregion // Public methods
    }
}
