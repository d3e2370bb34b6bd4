using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Com;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Com
{
    /// <summary>
    /// Builds the SendRecvMsgBasicViewModel of the SendRecvMsgBasic program tree item.
    /// </summary>
    public class SendRecvMsgBasicViewModelFactory : IFbConfigurationViewModelFactory
    {
        /// <summary>
        /// Gets the program tree item this factory serves.
        /// </summary>
        public ProgramTreeItemType AssociatedProgramType { get { return ProgramTreeItemType.SendRecvMsgBasic; } }

        /// <summary>
        /// True for SendRecvMsgBasic blocks.
        /// </summary>
        public bool GetMatch(IFunctionBlock functionBlock)
        {
            return functionBlock.ProgramElementType == ProgramElementTypes.SendRecvMsgBasic;
        }

        /// <summary>
        /// Builds the editor of a SendRecvMsgBasic block, null for any other block.
        /// </summary>
        public IFbConfigurationViewModel Create(IFunctionBlock functionBlock)
        {
            if (functionBlock.ProgramElementType == ProgramElementTypes.SendRecvMsgBasic)
                return new SendRecvMsgBasicViewModel(functionBlock as SendRecvMsgBasic);
            return null;
        }
    }
}
