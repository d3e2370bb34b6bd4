/*
 * Builds the editor state for one device's analog inputs or outputs, with the side chosen by the
 * isAnalogInput flag. The constructor finds the device's catalogue entry through the service
 * locator and copies its supported types and scopes into bindable collections. It then fills the
 * module list and picks the selected module, and only after that creates one child view model per
 * analog channel, so each child receives that module. Later module changes are pushed down to
 * every child. Each child's Symbol changes trigger a symbol recheck across all siblings, and
 * UnsubscribeEvent detaches those handlers and releases the children.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels.EntityViewModels
{
    public class DeviceViewModel : ViewModelBase, IReleaseEvent
    {
        /// <summary>
        /// One child per analog channel of the device. It is filled once in the constructor, then
        /// walked by the SelectedModule setter and by UnsubscribeEvent.
        /// </summary>
        private readonly ObservableCollection<AnalogIOViewModel> _analogIOs;
        private readonly ObservableCollection<DynamiqueEnumType> _supportedAnalogInputTypes;
        private readonly ObservableCollection<DynamiqueEnumType> _supportedAnalogOutputTypes;
        private readonly ObservableCollection<DynamiqueEnumType> _supportedAnalogInputScopes;
        private readonly ObservableCollection<DynamiqueEnumType> _supportedAnalogOutputScopes;
        private readonly ObservableCollection<ModuleType> _modules;
        private ModuleType _selectedModule;
        private bool _showModuleConfig;
        /// <summary>
        /// Catalogue entry found by the device reference. When it is null, the supported lists, the
        /// module list and the channel list all stay empty.
        /// </summary>
        private readonly Device _catalogueItem;

        /// <summary>
        /// Set in the constructor from whether the source object is a CpuDeviceObject.
        /// </summary>
        public bool IsCpu { get; set; }

        /// <summary>
        /// Modules
        /// </summary>
        public ObservableCollection<ModuleType> Modules
        {
            get { return _modules; }
        }



        /// <summary>
        /// Selected module
        /// </summary>
        public ModuleType SelectedModule
        {
            get { return _selectedModule; }
            set
            {
                // The comparison is by reference, so assigning the same instance raises nothing
                // and leaves the children untouched. Any other value, including null, is stored,
                // announced and copied to each analog child.
                if (ReferenceEquals(_selectedModule, value))
                {
                    return;
                }

                _selectedModule = value;
                OnPropertyChanged("SelectedModule");

                // During construction the children are created after SelectedModule is set, so
                // this loop then walks an empty list; those children get the module through their
                // own constructor.
                foreach (AnalogIOViewModel analogIo in _analogIOs)
                {
                    analogIo.SelectedModule = _selectedModule; 
                }

                foreach (AnalogIOViewModel analogIo in _analogIOs)
                {
                    analogIo.SelectedModule = _selectedModule; 
                }
            }
        }

        /// <summary>
        /// True if can select a module
        /// </summary>
        public bool ShowModuleConfig
        {
            get { return _showModuleConfig; }
            // There is no equality check, so every assignment raises ShowModuleConfig, even when
            // the value is unchanged.
            set
            {
                _showModuleConfig = value;
                OnPropertyChanged("ShowModuleConfig");
            }
        }

        /// <summary>
        /// Device analog Io
        /// </summary>
        public ObservableCollection<AnalogIOViewModel> AnalogIo
        {
            get { return _analogIOs; }
        }

        public ObservableCollection<DynamiqueEnumType> SupportedAnalogOutputTypes
        {
            get { return _supportedAnalogOutputTypes; }
        }

        public ObservableCollection<DynamiqueEnumType> SupportedAnalogInputTypes
        {
            get { return _supportedAnalogInputTypes; }
        }

        public ObservableCollection<DynamiqueEnumType> SupportedAnalogOutputScopes
        {
            get { return _supportedAnalogOutputScopes; }
        }

        public ObservableCollection<DynamiqueEnumType> SupportedAnalogInputScopes
        {
            get { return _supportedAnalogInputScopes; }
        }

        /// <summary>
        /// Default type and scope values exposed for binding; nothing in this class reads or writes
        /// them.
        /// </summary>
        public int DefaultInputType { get; set; }
        public int DefaultOutputType { get; set; }

        public int DefaultInputScope { get; set; }
        public int DefaultOutputScope { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public DeviceViewModel(DeviceObject deviceSource, bool isAnalogInput = false)
        {
            // The catalogue item is looked up by the device reference, and a null result skips
            // each device-dependent block below.
            var deviceService = ServiceLocator.Current.GetInstance<ICatalogueService>();
            Device device = deviceService.GetCatalogueItem(deviceSource.Reference);
            _catalogueItem = device;
            _supportedAnalogInputTypes = new ObservableCollection<DynamiqueEnumType>();
            _supportedAnalogOutputTypes = new ObservableCollection<DynamiqueEnumType>();
            _supportedAnalogInputScopes = new ObservableCollection<DynamiqueEnumType>();
            _supportedAnalogOutputScopes = new ObservableCollection<DynamiqueEnumType>();
            _modules = new ObservableCollection<ModuleType>();

            if (device != null)
            {
                foreach (DynamiqueEnumType dynamiqueEnumType in device.SupportedInputTypes)
                {
                    _supportedAnalogInputTypes.Add(dynamiqueEnumType);
                }

                foreach (DynamiqueEnumType dynamiqueEnumType in device.SupportedOutputTypes)
                {
                    _supportedAnalogOutputTypes.Add(dynamiqueEnumType);
                }

                foreach (DynamiqueEnumType dynamiqueEnumType in device.SupportedInputScopes)
                {
                    _supportedAnalogInputScopes.Add(dynamiqueEnumType);
                }

                foreach (DynamiqueEnumType dynamiqueEnumType in device.SupportedOutputScopes)
                {
                    _supportedAnalogOutputScopes.Add(dynamiqueEnumType);
                }
            }

            // Created before FillModules and before the SelectedModule assignments, because the
            // SelectedModule setter walks this list.
            _analogIOs = new ObservableCollection<AnalogIOViewModel>();
            IsCpu = deviceSource is CpuDeviceObject;
            // Must run after _catalogueItem is assigned, since FillModules reads that field rather
            // than the local variable.
            FillModules(isAnalogInput);


            if (device != null && device.ConfigurationMapping != null)
            {
                // The module already stored on the device wins when its name is a key in the
                // catalogue's module dictionary. Otherwise the catalogue default for the input or
                // output side is looked up by name instead.
                string defaultModuleName = isAnalogInput ? device.ConfigurationMapping.DefaultInputModuleName : device.ConfigurationMapping.DefaultOutputModuleName;
                var moduleTypeSelected = isAnalogInput ? deviceSource.InputModule : deviceSource.OutputModule;
                if (moduleTypeSelected != null && device.ConfigurationMapping.Modules.ContainsKey(moduleTypeSelected.Name))
                {
                    SelectedModule = device.ConfigurationMapping.Modules[moduleTypeSelected.Name];
                }
                else
                {
                    SelectedModule = device.ConfigurationMapping.Modules[defaultModuleName];
                }
                // The module picker is shown only when the default name is non-empty and differs
                // from the three listed names. Without a ConfigurationMapping it keeps its false
                // default.
                ShowModuleConfig = defaultModuleName != "NoInputModuleName" &&
                                   defaultModuleName != "NoOutputModuleNameInput" &&
                                   defaultModuleName != "NoMixedModuleName" &&
                                   !string.IsNullOrEmpty(defaultModuleName);

            }

            if (device != null)
            {
                if (isAnalogInput)
                {
                    foreach (AnalogIO analogIoSource in deviceSource.AnalogInputs)
                    {
                        // For inputs, two references recognised by CatalogHelper get
                        // NtcAnalogIoViewModel channels, and all other inputs get
                        // AnalogIOViewModel. Every output always gets AnalogIOViewModel.
                        if (CatalogHelper.IsTm3Ti8T(deviceSource.Reference) || CatalogHelper.IsTm2Ari8Ht(deviceSource.Reference))
                        {
                            _analogIOs.Add(new NtcAnalogIoViewModel(analogIoSource, deviceSource.Reference, SelectedModule));

                        }
                        else
                        {
                        _analogIOs.Add(new AnalogIOViewModel(analogIoSource, deviceSource.Reference, SelectedModule));
                    }
                    }
                }
                else
                {
                    foreach (AnalogIO analogIoSource in deviceSource.AnalogOutputs)
                    {
                        _analogIOs.Add(new AnalogIOViewModel(analogIoSource, deviceSource.Reference, SelectedModule));
                    }
                }
            }

            // The handler is attached only after all children exist, so changes a child raises
            // during its own construction do not reach it.
            foreach (AnalogIOViewModel analogIO in _analogIOs)
            {
                analogIO.PropertyChanged += OnAnalogViewModelPropertyChanged;
            }
        }

        void OnAnalogViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Symbol changes react, and they pass the whole sibling list to
            // SymbolValidationHelper.RefreshSymbolUnicity rather than just the sender.
            if (e.PropertyName.Equals("Symbol"))
            {
                SymbolValidationHelper.RefreshSymbolUnicity<AnalogIO>(_analogIOs);
            }
        }

        private void FillModules(bool isAnalogInput)
        {
            if (_catalogueItem != null && _catalogueItem.ConfigurationMapping != null)
            {

                var dictionnary = _catalogueItem.ConfigurationMapping.Modules;
                foreach (ModuleType moduleType in dictionnary.Values)
                {
                    // The input side keeps every module whose Io is not aq, and the output side
                    // keeps every module whose Io is not ai. Modules of any other Io kind
                    // therefore appear on both sides.
                    if ((isAnalogInput && moduleType.Io != ModuleIOEnum.aq) || (!isAnalogInput && moduleType.Io != ModuleIOEnum.ai))
                    {
                        Modules.Add(moduleType);
                    }
                }
            }

        }
        /// <summary>
        /// Detaches this view model's handler from each child before asking the child to release
        /// its own subscriptions. Call it when discarding the view model so the children's events
        /// no longer reference it.
        /// </summary>
        public void UnsubscribeEvent()
        {
            foreach (AnalogIOViewModel analogIO in _analogIOs)
            {
                analogIO.PropertyChanged -= OnAnalogViewModelPropertyChanged;
                analogIO.UnsubscribeEvent();
            }
        }
    }
}
