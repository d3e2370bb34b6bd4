/*
 * Builds a PLC check view model from a connection controller and the current project, and exposes
 * it to the view through CheckPlcVm.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.CheckPlc
{
    /// <summary>
    /// Controller for checking the PLC.
    /// </summary>
    public class CheckPlcController : BaseController<ICheckPlcView>
    {
        private readonly CheckPlcViewModel _checkPlcViewModel;

        public CheckPlcViewModel CheckPlcVm
        {
            get
            {
                return _checkPlcViewModel;
            }
        }

        public CheckPlcController(ConnectionController connectionController)
        {
            // CurrentProject comes from the base controller and is read only once, at
            // construction.
            _checkPlcViewModel = new CheckPlcViewModel(connectionController, CurrentProject);
        }
    }
}
