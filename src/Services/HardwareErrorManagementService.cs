using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services
{
    /// <summary>
    /// Keeps the view model of the project's controller and the errors of its hardware configuration found offline:
    /// each device (controller, cartridges, modules) must be in the catalogue.
    /// </summary>
    public class HardwareErrorManagementService : IHardwareErrorManagementService
    {
        private readonly ISoMachineBasicContext _context;
        private readonly ICatalogueService _catalogueService;
        private PlcViewModel _plcViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="HardwareErrorManagementService"/> class.
        /// </summary>
        public HardwareErrorManagementService(ISoMachineBasicContext context, ICatalogueService catalogueService)
        {
            _context = context;
            _catalogueService = catalogueService;
        }

        /// <summary>
        /// Raised when <see cref="HasHardwareConfigurationError"/> may have changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the view model of the project's controller (made on first use).
        /// </summary>
        public PlcViewModel PlcViewModel
        {
            get
            {
                if (_plcViewModel == null)
                {
                    _plcViewModel = new PlcViewModel(_context.CurrentProject.HardwareConfiguration.Plc);
                    _plcViewModel.PropertyChanged += OnPlcViewModelPropertyChanged;
                }

                return _plcViewModel;
            }
        }

        /// <summary>
        /// Gets whether the configuration holds an error.
        /// </summary>
        public bool HasHardwareConfigurationError
        {
            get
            {
                return PlcViewModel.GlobalErrors.Concat(Devices.SelectMany(d => d.Errors))
                                   .Any(e => e.Level == DeviceMessageLevel.Error || e.Level == DeviceMessageLevel.Failed);
            }
        }

        /// <summary>
        /// Removes the errors that concern the whole configuration.
        /// </summary>
        public void ClearGlobalHardwareError()
        {
            PlcViewModel.GlobalErrors.Clear();
            RaisePropertyChanged("HasHardwareConfigurationError");
        }

        /// <summary>
        /// Removes the errors of the devices and those waiting to be shown.
        /// </summary>
        public void ClearConfigurationError()
        {
            foreach (var device in Devices)
            {
                device.Errors.Clear();
            }

            PlcViewModel.PopupErrors.Clear();
            RaisePropertyChanged("HasHardwareConfigurationError");
        }

        /// <summary>
        /// Checks the whole configuration.
        /// </summary>
        public void CheckHardwareConfigurationOffline()
        {
            CheckModulesOffline(false);
        }

        /// <summary>
        /// Checks each device; with <paramref name="popup"/>, the new errors are also put to be shown to the user.
        /// </summary>
        public void CheckModulesOffline(bool popup)
        {
            var found = new List<ErrorMessage>();
            foreach (var device in Devices)
            {
                device.Errors.Clear();
                string reference = device.DeviceObject.Reference;
                if (!string.IsNullOrEmpty(reference) && _catalogueService.GetCatalogueItem(reference) == null)
                {
                    var error = new ErrorMessage
                    {
                        Level = DeviceMessageLevel.Error,
                        MessageContent = string.Format(LocalizationResources.ErrorUnknownDevice, reference),
                        ErrorOrigin = reference
                    };
                    device.Errors.Add(error);
                    found.Add(error);
                }
            }

            if (popup)
            {
                foreach (var error in found)
                {
                    PlcViewModel.PopupErrors.Add(error);
                }
            }

            RaisePropertyChanged("HasHardwareConfigurationError");
        }

        /// <summary>
        /// Gets the device view models: controller, cartridges and modules.
        /// </summary>
        private IEnumerable<HardwareDeviceViewModel<DeviceObject>> Devices
        {
            get
            {
                var plc = PlcViewModel;
                var devices = new List<HardwareDeviceViewModel<DeviceObject>> { plc.CpuDeviceViewModel, plc.Cartridge1DeviceViewModel, plc.Cartridge2DeviceViewModel };
                devices.AddRange(plc.ModuleDeviceViewModels.Where(m => m.DeviceType == DeviceType.Module));
                return devices.Where(d => d != null && d.DeviceObject != null).ToList();
            }
        }

        private void OnPlcViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The controller's view model asks for a check when its modules change.
            if (e.PropertyName == "CheckModulesOffline")
            {
                CheckModulesOffline(false);
            }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
