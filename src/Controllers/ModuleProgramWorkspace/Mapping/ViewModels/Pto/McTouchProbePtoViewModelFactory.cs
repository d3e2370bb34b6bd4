/*
 * Pairs the McTouchProbePto program tree item with a view model for Fb_McTouchProbePto function
 * blocks. GetMatch tests the element type, and Create repeats that test, so both agree on which
 * blocks qualify.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Pto
{
    public class McTouchProbePtoViewModelFactory : IFbConfigurationViewModelFactory
    {
        #region Properties

        public ProgramTreeItemType AssociatedProgramType
        {
            get { return ProgramTreeItemType.McTouchProbePto; }
        }

        #endregion // Properties
        #region Public methods

        public bool GetMatch(IFunctionBlock functionBlock)
        {
            // True for Fb_McTouchProbePto alone. A null block throws NullReferenceException on the
            // property read.
            return functionBlock.ProgramElementType == ProgramElementTypes.Fb_McTouchProbePto;
        }

        public IFbConfigurationViewModel Create(IFunctionBlock functionBlock)
        {
            if (functionBlock.ProgramElementType == ProgramElementTypes.Fb_McTouchProbePto)
            {
                // Any other element type gets null from Create instead of a view model.
                return new McTouchProbePtoViewModel(functionBlock as McTouchProbePto);
            }

            return null;
        }

        #endregion // Public methods
    }
}
