/*
 * Produces the configuration view model for data logging function blocks and advertises the
 * DataLoggingBlock tree item type it serves.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.DataLogging;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.DataLogging
{
    public class DataLoggingViewModelFactory : IFbConfigurationViewModelFactory
    {
        /// <summary>
        /// Associated Program Type
        /// </summary>
        public ProgramTreeItemType AssociatedProgramType
        {
            get { return ProgramTreeItemType.DataLoggingBlock; }
        }

        public bool GetMatch(Entities.PLCObjects.FunctionBlocks.IFunctionBlock functionBlock)
        {
            // Matching depends on the block's element type alone.
            return functionBlock.ProgramElementType == ProgramElementTypes.DataLogging;
        }

        public IFbConfigurationViewModel Create(Entities.PLCObjects.FunctionBlocks.IFunctionBlock functionBlock)
        {
            // Create repeats the same test and returns null for any other block type, so callers
            // can try it without calling GetMatch first.
            if (functionBlock.ProgramElementType == ProgramElementTypes.DataLogging)
            {
                return new DataLoggingViewModel(functionBlock as DataLoggingBlock);
            }

            return null;
        }
    }
}
