/*
 * Declares hardware error checks tied to a PLC view model: offline checks of configuration and
 * modules, error clearing, and a change-notified error flag.
 */
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services
{
    public interface IHardwareErrorManagementService : INotifyPropertyChanged
    {
        PlcViewModel PlcViewModel { get; }

        void ClearGlobalHardwareError();

        void ClearConfigurationError();

        void CheckHardwareConfigurationOffline();

        bool HasHardwareConfigurationError { get; }

        void CheckModulesOffline(bool popup);
    }
}
