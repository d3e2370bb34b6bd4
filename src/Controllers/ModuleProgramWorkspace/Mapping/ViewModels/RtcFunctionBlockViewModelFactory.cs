/*
 * Recognises function blocks whose element type is the RTC type and creates an
 * RtcFunctionBlockViewModel for them. Create re-tests the type and returns null for any other
 * block, so it does not depend on GetMatch being called first.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    public class RtcFunctionBlockViewModelFactory : IFbConfigurationViewModelFactory
    {
        public ProgramTreeItemType AssociatedProgramType { get { return ProgramTreeItemType.RtcFunctionBlock; } }
        public bool GetMatch(IFunctionBlock functionBlock)
        {
            return functionBlock.ProgramElementType == ProgramElementTypes.RtcFunctionBlock;
        }
        public IFbConfigurationViewModel Create(IFunctionBlock functionBlock)
        {
            if (functionBlock.ProgramElementType == ProgramElementTypes.RtcFunctionBlock)
                return new RtcFunctionBlockViewModel(functionBlock as RtcFunctionBlock);
            return null;
        }
    }
}
