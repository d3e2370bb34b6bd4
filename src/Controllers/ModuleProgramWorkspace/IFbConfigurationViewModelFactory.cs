/*
 * GetMatch says whether a factory handles a function block, Create builds its configuration view
 * model, and AssociatedProgramType links the factory to a program tree type.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    public interface IFbConfigurationViewModelFactory
    {
        ProgramTreeItemType AssociatedProgramType { get; }
        bool GetMatch(IFunctionBlock functionBlock);
        IFbConfigurationViewModel Create(IFunctionBlock functionBlock);
    }

}
