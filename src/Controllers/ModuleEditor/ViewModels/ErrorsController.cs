/*
 * Gathers error messages from a PLC view model into one flat observable list for display and
 * reports the most severe level in it. The list is rebuilt from scratch when the PLC view model
 * reports a change to Errors or GlobalErrors, or when any property of a shadow module changes.
 * Global errors come first, followed by the CPU, the modules, the shadow modules and the two
 * cartridges. Each device message is prefixed with its position and reference through
 * GlobalErrorTemplate. Shadow modules added to or removed from the module list are subscribed or
 * detached as they come and go.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
    using Entities.PLCObjects.DeviceEntities;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;

    public class ErrorsController : BaseController<ICommonView>, IReleaseEvent
    {
        private readonly PlcViewModel _plcViewModel;
        private readonly ObservableCollection<ErrorMessage> _errors;

        public ObservableCollection<ErrorMessage> Errors
        {
            get { return _errors; }
        }

        /// <summary>
        /// Levels are checked from most to least severe. For example, a list holding one warning
        /// and one information message yields Warning, and an empty list yields None.
        /// </summary>
        public DeviceMessageLevel MaxErrorLevel
        {
            get
            {
                if (_errors.Any(e => e.Level == DeviceMessageLevel.Error))
                {
                    return DeviceMessageLevel.Error;
                }

                if (_errors.Any(e => e.Level == DeviceMessageLevel.Warning))
                {
                    return DeviceMessageLevel.Warning;
                }

                if (_errors.Any(e => e.Level == DeviceMessageLevel.Information))
                {
                    return DeviceMessageLevel.Information;
                }

                return DeviceMessageLevel.None;
            }
        }

        public ErrorsController(PlcViewModel plcViewModel)
        {
            _plcViewModel = plcViewModel;
            _plcViewModel.PropertyChanged += OnPlcViewModelPropertyChanged;
            _plcViewModel.ModuleDeviceViewModels.CollectionChanged += OnModuleDeviceViewModelsCollectionChanged;
            // Only shadow modules get their own subscription, and any property change on one of
            // them triggers a full rebuild.
            foreach (var shadowModuleDevice in _plcViewModel.ModuleDeviceViewModels.Where(m => m.DeviceType == DeviceType.ShadowModule))
            {
                shadowModuleDevice.PropertyChanged += OnErrorsChanged;
            }
            // The list and its handler must exist before the first RefreshErrors call below fills
            // it.
            _errors = new ObservableCollection<ErrorMessage>();
            _errors.CollectionChanged += OnErrorsCollectionChanged;
            RefreshErrors();
        }

        private void OnModuleDeviceViewModelsCollectionChanged(
            object sender, NotifyCollectionChangedEventArgs e)
        {
            // A removed shadow module is detached and told to release its own event subscriptions.
            if (e.OldItems != null)
            {
                foreach (var oldItem in e.OldItems)
                {
                    ModuleDeviceViewModel moduleDeviceViewModel = oldItem as ModuleDeviceViewModel;
                    if (moduleDeviceViewModel != null && moduleDeviceViewModel.DeviceType == DeviceType.ShadowModule)
                    {
                        moduleDeviceViewModel.PropertyChanged -= OnErrorsChanged;
                        moduleDeviceViewModel.UnsubscribeEvent();
                    }
                }
            }

            if (e.NewItems != null)
            {
                foreach (var newItem in e.NewItems)
                {
                    ModuleDeviceViewModel moduleDeviceViewModel = newItem as ModuleDeviceViewModel;
                    // New items get the handler only if they are shadow modules; regular modules
                    // are left alone here.
                    if (moduleDeviceViewModel != null && moduleDeviceViewModel.DeviceType == DeviceType.ShadowModule)
                    {
                        moduleDeviceViewModel.PropertyChanged += OnErrorsChanged;
                    }
                }
            }
        }

        private void OnErrorsChanged(object sender, PropertyChangedEventArgs e)
        {
            RefreshErrors();            
        }

        private void OnErrorsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every Clear and every Add raises this notification, so one rebuild raises it once
            // per message plus once for the clear.
            RaisePropertyChanged("Errors");
        }

        private void OnPlcViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two property names trigger a rebuild; any other PLC view model change is
            // ignored.
            if (e.PropertyName.Equals("Errors") || e.PropertyName.Equals("GlobalErrors"))
            {
                RefreshErrors();
            }
        }

        private void RefreshErrors()
        {
            RefreshErrorsList();
        }

        private void RefreshErrorsList()
        {
            // Clearing first means a rebuild never keeps a message whose source has gone away.
            _errors.Clear();
            foreach (var error in _plcViewModel.GlobalErrors)
            {
                // Global errors are copied without a device prefix, and their level and origin are
                // kept as they are.
                _errors.Add(new ErrorMessage
                {
                    Level = error.Level,
                    MessageContent = error.MessageContent,
                    ErrorOrigin = error.ErrorOrigin
                });
            }

            foreach (var error in _plcViewModel.CpuDeviceViewModel.Errors)
            {
                // CPU messages use position 0 in the template, together with the CPU's device
                // reference.
                _errors.Add(new ErrorMessage
                {
                    Level = error.Level,
                    MessageContent = string.Format(LocalizationResources.GlobalErrorTemplate, 0, _plcViewModel.CpuDeviceViewModel.DeviceObject.Reference, error.MessageContent),
                    ErrorOrigin = error.ErrorOrigin
                });
            }

            // Regular modules are prefixed with their own position and device reference.
            foreach (var moduleDevice in _plcViewModel.ModuleDeviceViewModels.Where(m => m.DeviceType == DeviceType.Module))
            {
                foreach (var error in moduleDevice.Errors)
                {
                    _errors.Add(new ErrorMessage
                    {
                        Level = error.Level,
                        MessageContent = string.Format(LocalizationResources.GlobalErrorTemplate, moduleDevice.Position, moduleDevice.DeviceObject.Reference, error.MessageContent),
                        ErrorOrigin = error.ErrorOrigin
                    });
                }
            }

            foreach (var shadowModuleDevice in _plcViewModel.ModuleDeviceViewModels.Where(m => m.DeviceType == DeviceType.ShadowModule))
            {
                foreach (var error in shadowModuleDevice.Errors)
                {
                    _errors.Add(new ErrorMessage
                    {
                        Level = error.Level,
                        MessageContent = string.Format(LocalizationResources.GlobalErrorTemplate, shadowModuleDevice.Position, LocalizationResources.ShadowModuleName, error.MessageContent),
                        ErrorOrigin = error.ErrorOrigin
                    });
                }
            }

            // Cartridge slots are optional, so an empty slot adds nothing. Slot 1 messages use
            // position 100, and a shadow cartridge is named by the localized shadow-cartridge
            // name.
            if (null != _plcViewModel.Cartridge1DeviceViewModel)
            {
                var cartridgeReference = _plcViewModel.Cartridge1DeviceViewModel.DeviceType == DeviceType.ShadowCartridge
                    ? LocalizationResources.ShadowCartridgeName
                    : _plcViewModel.Cartridge1DeviceViewModel.DeviceObject.Reference;

                foreach (var error in _plcViewModel.Cartridge1DeviceViewModel.Errors)
                {
                    _errors.Add(new ErrorMessage
                    {
                        Level = error.Level,
                        MessageContent = string.Format(LocalizationResources.GlobalErrorTemplate, 100, cartridgeReference, error.MessageContent),
                        ErrorOrigin = error.ErrorOrigin
                    });
                }
            }

            if (null != _plcViewModel.Cartridge2DeviceViewModel)
            {
                // Slot 2 is handled the same way as slot 1 but with position 200, so the two slots
                // can be told apart in the message text.
                var cartridgeReference = _plcViewModel.Cartridge2DeviceViewModel.DeviceType == DeviceType.ShadowCartridge
                    ? LocalizationResources.ShadowCartridgeName
                    : _plcViewModel.Cartridge2DeviceViewModel.DeviceObject.Reference;

                foreach (var error in _plcViewModel.Cartridge2DeviceViewModel.Errors)
                {
                    _errors.Add(new ErrorMessage
                    {
                        Level = error.Level,
                        MessageContent = string.Format(LocalizationResources.GlobalErrorTemplate, 200, cartridgeReference, error.MessageContent),
                        ErrorOrigin = error.ErrorOrigin
                    });
                }
            }

            // MaxErrorLevel is worked out from the list each time it is read, so it is announced
            // once, after the whole rebuild.
            RaisePropertyChanged("MaxErrorLevel");
        }

        public void UnsubscribeEvent()
        {
            Dispose(true);
            // The PLC view model handlers are detached only when one was supplied, and the
            // error-list handler only when the list exists.
            if (null != _plcViewModel)
            {
                _plcViewModel.PropertyChanged -= OnPlcViewModelPropertyChanged;
                _plcViewModel.ModuleDeviceViewModels.CollectionChanged -= 
                    OnModuleDeviceViewModelsCollectionChanged;
            }
            if (null != _errors)
            {
                _errors.CollectionChanged -= OnErrorsCollectionChanged;
            }
        }
    }
}
