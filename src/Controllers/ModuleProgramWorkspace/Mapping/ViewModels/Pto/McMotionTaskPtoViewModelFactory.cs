/*
 * Matches motion-task PTO function blocks by their program element type and builds a
 * McMotionTaskPtoViewModel for them. The factory is tied to the McMotionTaskPto program tree item
 * type.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Pto
{
    public class McMotionTaskPtoViewModelFactory : IFbConfigurationViewModelFactory
    {
        #region Methods

        public ProgramTreeItemType AssociatedProgramType
        {
            get
            {
                return ProgramTreeItemType.McMotionTaskPto;
            }
        }

        public bool GetMatch(IFunctionBlock functionBlock)
        {
            return functionBlock.ProgramElementType == ProgramElementTypes.McMotionTaskPto;
        }

        public IFbConfigurationViewModel Create(IFunctionBlock functionBlock)
        {
            // Uses the same test as GetMatch, so any other block type gets null rather than an
            // exception.
            if (functionBlock.ProgramElementType == ProgramElementTypes.McMotionTaskPto)
            {
                return new Mapping.ViewModels.Pto.McMotionTaskPtoViewModel(functionBlock as McMotionTaskPto);
            }

            return null;
        }
        #endregion Methods
    }
}
