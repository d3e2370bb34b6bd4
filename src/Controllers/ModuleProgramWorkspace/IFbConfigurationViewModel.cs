using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    /// <summary>
    /// View model that edits the settings of one function block.
    /// </summary>
    public interface IFbConfigurationViewModel: IDataConfigurationViewModel
    {
        /// <summary>
        /// Gets the functionBlock configured by the current object
        /// </summary>
        IFunctionBlock AssociatedFunctionBlock { get; }

        /// <summary>
        /// Gets the property validator
        /// </summary>
        IFbConfigurationViewModelValidator Validator { get; }

        /// <summary>
        /// Returns a virtual FB based on the configuration made in the current viewModel
        /// </summary>
        IFunctionBlock VirtualizeCurrentFunctionBlock();
    }


}
