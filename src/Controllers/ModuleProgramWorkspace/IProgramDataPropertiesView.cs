using System.Windows;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;

    
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    /// <summary>
    /// This class defines the program data properties view.
    /// </summary>
    public interface IProgramDataPropertiesView
    {
        /// <summary>
        /// Scrolls the properties view until the given item is visible.
        /// </summary>
        void BringItemIntoView(IDataConfigurationViewModel item);
    }
}
