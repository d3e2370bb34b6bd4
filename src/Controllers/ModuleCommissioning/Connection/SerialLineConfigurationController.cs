/*
 * Wraps a modem CPU view model behind apply and cancel command handlers. Apply is allowed only
 * when a view model exists and reports IsValid, and then calls its SaveViewModel. Cancel is
 * allowed whenever a view model exists and calls CleanViewModel.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection
{
    public class SerialLineConfigurationController : BaseController<CommonView.ICommonView>
    {
        public ModemCpuViewModel ModemCpuViewModel { get; private set; }

        public SerialLineConfigurationController(ModemCpuViewModel modemCpuViewModel)
        {
            ModemCpuViewModel = modemCpuViewModel;
        }

        /// <summary>
        /// The null checks in the execute methods keep them from throwing if they are called
        /// without the matching can-execute check.
        /// </summary>
        protected bool ApplyAllCommandCanExcecute(object obj)
        {
            return ModemCpuViewModel != null && ModemCpuViewModel.IsValid;
        }

        protected void ApplyAllCommandExcecute(object obj)
        {
            if (ModemCpuViewModel != null) { ModemCpuViewModel.SaveViewModel(); }
        }

        protected bool CancelAllCommandCanExcecute(object obj)
        {
            return ModemCpuViewModel != null;
        }

        protected void CancelAllCommandExecute(object obj)
        {
            if (ModemCpuViewModel != null) { ModemCpuViewModel.CleanViewModel(); }
        }

    }
}
