using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Validation;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services
{
    /// <summary>
    /// Holds the view model of the current project's PLC and the hardware configuration errors shown
    /// beside it: the module checks (extension count per bus, TM2 modules and expanders) go to the
    /// PLC's global errors, and to its popup errors when asked. The PLC view model's error changes
    /// are passed on as this service's own.
    /// </summary>
    public class HardwareErrorManagementService : IHardwareErrorManagementService
    {
        #region Fields

        /// <summary>
        /// Origin given to the errors of the module checks, so they can be cleared alone.
        /// </summary>
        private const string ModulesErrorOrigin = "Modules";

        private readonly ISoMachineBasicContext _context;
        private PlcViewModel _plcViewModel;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="HardwareErrorManagementService"/> class on
        /// the context service.
        /// </summary>
        public HardwareErrorManagementService()
        {
            _context = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the view model of the current project's PLC; a new one is made when the project holds
        /// another PLC.
        /// </summary>
        public PlcViewModel PlcViewModel
        {
            get
            {
                var project = _context == null ? null : _context.CurrentProject;
                var plc = project == null || project.HardwareConfiguration == null ? null : project.HardwareConfiguration.Plc;
                if (plc != null && (_plcViewModel == null || _plcViewModel.PlcEntity != plc))
                {
                    // The new view model is in place before the old one empties its module list,
                    // so a listener of that list that reads this property gets the new one.
                    var previous = _plcViewModel;
                    _plcViewModel = new PlcViewModel(plc);
                    _plcViewModel.PropertyChanged += OnPlcViewModelPropertyChanged;
                    if (previous != null)
                    {
                        previous.PropertyChanged -= OnPlcViewModelPropertyChanged;
                        previous.UnsubscribeEvent();
                    }
                    RaisePropertyChanged("PlcViewModel");
                }
                return _plcViewModel;
            }
        }

        /// <summary>
        /// Gets whether the configuration holds an error (global or on a device).
        /// </summary>
        public bool HasHardwareConfigurationError
        {
            get
            {
                var plcViewModel = PlcViewModel;
                if (plcViewModel == null)
                {
                    return false;
                }

                var errors = new List<ErrorMessage>(plcViewModel.GlobalErrors);
                if (plcViewModel.CpuDeviceViewModel != null)
                {
                    errors.AddRange(plcViewModel.CpuDeviceViewModel.Errors);
                }
                if (plcViewModel.Cartridge1DeviceViewModel != null)
                {
                    errors.AddRange(plcViewModel.Cartridge1DeviceViewModel.Errors);
                }
                if (plcViewModel.Cartridge2DeviceViewModel != null)
                {
                    errors.AddRange(plcViewModel.Cartridge2DeviceViewModel.Errors);
                }
                foreach (var module in plcViewModel.ModuleDeviceViewModels)
                {
                    errors.AddRange(module.Errors);
                }

                return errors.Any(error => error.Level == DeviceMessageLevel.Error);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Removes every global error.
        /// </summary>
        public void ClearGlobalHardwareError()
        {
            var plcViewModel = PlcViewModel;
            if (plcViewModel != null)
            {
                plcViewModel.GlobalErrors.Clear();
            }
        }

        /// <summary>
        /// Removes the errors of the module checks.
        /// </summary>
        public void ClearConfigurationError()
        {
            var plcViewModel = PlcViewModel;
            if (plcViewModel == null)
            {
                return;
            }

            foreach (var error in plcViewModel.GlobalErrors.Where(error => error.ErrorOrigin == ModulesErrorOrigin).ToList())
            {
                plcViewModel.GlobalErrors.Remove(error);
            }
        }

        /// <summary>
        /// Runs the checks of the configuration again, without popup.
        /// </summary>
        public void CheckHardwareConfigurationOffline()
        {
            CheckModulesOffline(false);
        }

        /// <summary>
        /// Checks the expansion modules of the controller and of the scanned bus couplers; the
        /// errors replace the former ones and, with <paramref name="popup"/>, are also shown.
        /// </summary>
        public void CheckModulesOffline(bool popup)
        {
            var plcViewModel = PlcViewModel;
            if (plcViewModel == null)
            {
                return;
            }

            ClearConfigurationError();
            var messages = new List<string>();
            var plc = plcViewModel.PlcEntity;
            if (plc.Cpu != null && plc.Cpu.Reference != null)
            {
                var cpuItem = ServiceLocator.Current.GetInstance<ICatalogueService>().GetCatalogueItem(plc.Cpu.Reference);
                messages.AddRange(PlcHelper.CheckDeviceCount(plc.Cpu.Reference, plc.Extensions, CatalogHelper.GetNumberOfSupportedExtensions(cpuItem)));
            }

            foreach (var device in plcViewModel.IoScannerDevicesViewModel
                .Concat(plcViewModel.SerialLineDevicesViewModel)
                .Concat(plcViewModel.AdditionalSerialLineDevicesViewModel)
                .Where(device => device.SerialLineIoScannerDeviceEntity != null))
            {
                var entity = device.SerialLineIoScannerDeviceEntity;
                messages.AddRange(PlcHelper.CheckDeviceCount(entity.DeviceTypeName, entity.ModulesExtensionObject, CatalogHelper.GetNumberOfBCSupportedExtensions(entity.DeviceTypeName)));
            }

            messages.Add(ProjectValidationHelper.ValidateTm2WithoutExpander(plc.Extensions));

            foreach (var message in messages.Where(message => !string.IsNullOrEmpty(message)))
            {
                var error = new ErrorMessage { Level = DeviceMessageLevel.Error, MessageContent = message, ErrorOrigin = ModulesErrorOrigin };
                plcViewModel.GlobalErrors.Add(error);
                if (popup)
                {
                    plcViewModel.PopupErrors.Add(new ErrorMessage { Level = error.Level, MessageContent = message, ErrorOrigin = ModulesErrorOrigin });
                }
            }
        }

        /// <summary>
        /// Passes the PLC's error changes on, and checks the modules again when the PLC asks for it.
        /// </summary>
        private void OnPlcViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CheckModulesOffline")
            {
                CheckModulesOffline(false);
                return;
            }

            RaisePropertyChanged(e.PropertyName);
        }

        private void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
