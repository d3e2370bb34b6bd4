using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Com;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Com
{
    /// <summary>
    /// Builds the SendRecvSmsViewModel of the SendRecvSMS program tree item.
    /// </summary>
    public class SendRecvSMSViewModelFactory : IFbConfigurationViewModelFactory
    {
        /// <summary>
        /// Gets the program tree item this factory serves.
        /// </summary>
        public ProgramTreeItemType AssociatedProgramType { get { return ProgramTreeItemType.SendRecvSMS; } }

        /// <summary>
        /// True for SendRecvSMS blocks.
        /// </summary>
        public bool GetMatch(IFunctionBlock functionBlock)
        {
            return functionBlock.ProgramElementType == ProgramElementTypes.SendRecvSMS;
        }

        /// <summary>
        /// Builds the editor of a SendRecvSMS block, null for any other block.
        /// </summary>
        public IFbConfigurationViewModel Create(IFunctionBlock functionBlock)
        {
            if (functionBlock.ProgramElementType == ProgramElementTypes.SendRecvSMS)
                return new SendRecvSmsViewModel(functionBlock as SendRecvSMS);
            return null;
        }
    }
}
