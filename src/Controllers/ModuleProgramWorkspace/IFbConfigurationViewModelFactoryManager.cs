/*
 * Holds the function block configuration view model factories and looks one up either by the
 * factory's runtime type or by program tree item type.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    public interface IFbConfigurationViewModelFactoryManager
    {
        IFbConfigurationViewModelFactory[] Factories { get; }
        IFbConfigurationViewModelFactory GetFactory(System.Type factoryType);
        IFbConfigurationViewModelFactory GetFactory(ProgramTreeItemType programTreeItemType);
    }
}
