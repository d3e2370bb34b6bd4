/*
 * Wraps a device in a DeviceInformationsViewModel built from the PLC view model, the device and
 * the configuration view type, and exposes it for binding. Only subclasses construct it, and
 * UnsubscribeEvent tears down both the controller and that view model.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor
{
    public class DeviceController : BaseController<ICommonView>, IReleaseEvent
    {
        private readonly DeviceInformationsViewModel _deviceInformationsViewModel;

        public DeviceInformationsViewModel DeviceInformationsViewModel
        {
            get { return _deviceInformationsViewModel; }
        }

        /// <summary>
        /// Contructor for device controller
        /// </summary>
        /// <param name="plcViewModel">vm for the plc</param>
        /// <param name="device">The Device</param>
        /// <param name="configurationViewType"> </param>
        protected DeviceController(PlcViewModel plcViewModel, DeviceObject device, ConfigurationViewType configurationViewType)
        {
            _deviceInformationsViewModel = new DeviceInformationsViewModel(plcViewModel, device, configurationViewType);
        }

        #region IReleaseEvent Members

        public void UnsubscribeEvent()
        {
            // Disposes the controller through the base class first, then has the view model
            // release its own subscriptions so no handlers remain attached after teardown.
            Dispose(true);
            if (_deviceInformationsViewModel != null)
                _deviceInformationsViewModel.UnsubscribeEvent();
        }

        #endregion
    }
}
