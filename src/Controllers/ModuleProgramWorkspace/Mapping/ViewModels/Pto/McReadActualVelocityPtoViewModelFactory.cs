/*
 * Pairs the McReadActualVelocityPto program tree item with a view model for
 * Fb_McReadActualVelocityPto function blocks. Create repeats the check that GetMatch makes, so it
 * yields a view model exactly when GetMatch would return true.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Pto
{
    public class McReadActualVelocityPtoViewModelFactory : IFbConfigurationViewModelFactory
    {
        #region Properties

        public ProgramTreeItemType AssociatedProgramType
        {
            get { return ProgramTreeItemType.McReadActualVelocityPto; }
        }

        #endregion // Properties
        #region Public methods

        public bool GetMatch(IFunctionBlock functionBlock)
        {
            // True for Fb_McReadActualVelocityPto alone. A null block throws
            // NullReferenceException here.
            return functionBlock.ProgramElementType == ProgramElementTypes.Fb_McReadActualVelocityPto;
        }

        public IFbConfigurationViewModel Create(IFunctionBlock functionBlock)
        {
            if (functionBlock.ProgramElementType == ProgramElementTypes.Fb_McReadActualVelocityPto)
            {
                // Mismatched blocks fall through to the null return, which callers must handle.
                return new McReadActualVelocityPtoViewModel(functionBlock as McReadActualVelocityPto);
            }

            return null;
        }

        #endregion // Public methods
    }
}
