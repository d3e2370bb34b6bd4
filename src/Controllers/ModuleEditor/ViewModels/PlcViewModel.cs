/*
 * Builds and maintains the view-model tree for one PLC entity: a CPU, two optional cartridges, and
 * an ordered module list mirrored from the entity's Extensions collection. The constructor
 * subscribes to the entity's PropertyChanged and to changes in Extensions.
 * OnPlcEntityPropertyChanged rebuilds the CPU or cartridge view model when the entity replaces it.
 * OnExtensionsCollectionChanged keeps ModuleDeviceViewModels aligned with Extensions. The
 * PropertyChanged event of every CPU, cartridge and module view model wired in this class is
 * routed to OnErrorsChanged, which relays error changes and recomputes local I/O bus consumption
 * when a module's index or optional flag changes. UnsubscribeEvent undoes these subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    public class PlcViewModel : ViewModelBase, IReleaseEvent
    {
        /// <summary>
        /// The entity this view model mirrors; its PropertyChanged and Extensions change events are
        /// hooked in the constructor and released in UnsubscribeEvent.
        /// </summary>
        private readonly PlcEntity _plcEntity;
        private CpuDeviceViewModel _cpuDeviceViewModel;
        private CartridgeDeviceViewModel _cartridge1DeviceViewModel;
        private CartridgeDeviceViewModel _cartridge2DeviceViewModel;

        private readonly ObservableCollection<ErrorMessage> _globalErrors;
        /// <summary>
        /// private List of error messages
        /// </summary>
        private readonly ObservableCollection<ErrorMessage> _popupErrors; 

        /// <summary>
        /// PLC Entity
        /// </summary>
        public PlcEntity PlcEntity
        {
            get
            {
                return _plcEntity;
            }
        }
        
        /// <summary>
        /// Reference on CPU DviceViewModel
        /// </summary>
        public CpuDeviceViewModel CpuDeviceViewModel
        {
            get 
            {
                return _cpuDeviceViewModel;
            }
            set
            {
                if (_cpuDeviceViewModel != value)
                {
                    _cpuDeviceViewModel = value;
                    // Notification is raised only when a different instance is assigned; the
                    // replacement handlers rely on this to refresh bindings.
                    OnPropertyChanged("CpuDeviceViewModel");
                }
            }
        }

        /// <summary>
        /// Reference on Cartridge 1 DeviceViewModel
        /// </summary>
        public CartridgeDeviceViewModel Cartridge1DeviceViewModel
        {
            get
            {
                return _cartridge1DeviceViewModel;
            }
            set
            {
                if (_cartridge1DeviceViewModel != value)
                {
                    _cartridge1DeviceViewModel = value;
                    OnPropertyChanged("Cartridge1DeviceViewModel");
                }
            }
        }

        /// <summary>
        /// Reference on Cartridge 2 DeviceViewModel
        /// </summary>
        public CartridgeDeviceViewModel Cartridge2DeviceViewModel
        {
            get
            {
                return _cartridge2DeviceViewModel;
            }
            set
            {
                if (_cartridge2DeviceViewModel != value)
                {
                    _cartridge2DeviceViewModel = value;
                    OnPropertyChanged("Cartridge2DeviceViewModel");
                }
            }
        }

        /// <summary>
        /// Reference on ModuleDeviceViewModels (it also contains expanders) 
        /// </summary>
        public ObservableCollection<ModuleDeviceViewModel> ModuleDeviceViewModels { get; private set; }

        /// <summary>
        /// Device that can be connected with I/O scanner and can contain other I/O scanner devices
        /// </summary>
        public ObservableCollection<IoScannerDeviceViewModel> IoScannerDevicesViewModel { get; private set; }

        /// <summary>
        /// Serial line I/O scanner devices
        /// </summary>
        public ObservableCollection<IoScannerDeviceViewModel> SerialLineDevicesViewModel { get; private set; }

        /// <summary>
        /// Additional serial line I/O scanner devices
        /// </summary>
        public ObservableCollection<IoScannerDeviceViewModel> AdditionalSerialLineDevicesViewModel { get; private set; }

        /// <summary>
        /// CANOpen devices connected to cartridge 1
        /// </summary>
        public ObservableCollection<IoScannerDeviceViewModel> Cartdrige1IOScannerChildDevices { get; private set; }

        /// <summary>
        /// CANOpen devices connected to cartridge 2
        /// </summary>
        public ObservableCollection<IoScannerDeviceViewModel> Cartdrige2IOScannerChildDevices { get; private set; }
        
        /// <summary>
        /// I/O bus consumption
        /// </summary>
        public IoBusConsumption LocalIoBusConsumption { get; private set; }

        /// <summary>
        /// Global errors of the PLC configuration
        /// </summary>
        public ObservableCollection<ErrorMessage> GlobalErrors
        {
            // Exposed read-only; the collection instance is fixed at construction and only its
            // contents change.
            get { return _globalErrors; }
        }

        /// <summary>
        /// All errors of the PLC configuration
        /// </summary>
        public ObservableCollection<ErrorMessage> PopupErrors
        {
            get { return _popupErrors; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="plcEntity">PLC entity</param>
        public PlcViewModel(PlcEntity plcEntity)
        {
            _globalErrors = new ObservableCollection<ErrorMessage>();
            // Each change to either error collection is re-announced as a property change of the
            // same name through the two handlers below.
            _globalErrors.CollectionChanged += OnGlobalErrorsCollectionChanged;

            _popupErrors = new ObservableCollection<ErrorMessage>();
            _popupErrors.CollectionChanged += OnPopupErrorsCollectionChanged;

            _plcEntity = plcEntity;
            _plcEntity.PropertyChanged += OnPlcEntityPropertyChanged;
            _plcEntity.Extensions.CollectionChanged += OnExtensionsCollectionChanged;

            LocalIoBusConsumption = new IoBusConsumption();

            if (plcEntity.Cpu != null)
            {
                CpuDeviceViewModel = new CpuDeviceViewModel(plcEntity.Cpu);
                // Each device view model's PropertyChanged goes to OnErrorsChanged, which relays
                // error changes and recomputes bus consumption.
                CpuDeviceViewModel.PropertyChanged += OnErrorsChanged;
            }

            // Cartridges are optional; a missing one leaves its view model null until
            // OnPlcEntityPropertyChanged sees it set.
            if (plcEntity.Cartridge1 != null)
            {
                Cartridge1DeviceViewModel = new CartridgeDeviceViewModel(plcEntity.Cartridge1);
                Cartridge1DeviceViewModel.PropertyChanged += OnErrorsChanged;
            }

            if (plcEntity.Cartridge2 != null)
            {
                Cartridge2DeviceViewModel = new CartridgeDeviceViewModel(plcEntity.Cartridge2);
                Cartridge2DeviceViewModel.PropertyChanged += OnErrorsChanged;
            }

            ModuleDeviceViewModels = new ObservableCollection<ModuleDeviceViewModel>();
            // The handler is attached before the loop, so every Add below already runs
            // UpdateConsumption and raises the list notifications.
            ModuleDeviceViewModels.CollectionChanged += ModuleDeviceViewModelsOnCollectionChanged;
            foreach (var extension in plcEntity.Extensions)
            {
                // Create main device view model
                var deviceViewModel = new ModuleDeviceViewModel(extension);
                // Subscribed here because ModuleDeviceViewModelsOnCollectionChanged only
                // subscribes shadow modules.
                deviceViewModel.PropertyChanged += OnErrorsChanged;

                ModuleDeviceViewModels.Add(deviceViewModel);
            }

            // One more recomputation once the list is complete, which also covers an entity with
            // no extensions.
            UpdateConsumption();

            // The I/O scanner collections are created empty after the module list is built.
            IoScannerDevicesViewModel = new ObservableCollection<IoScannerDeviceViewModel>();
            SerialLineDevicesViewModel = new ObservableCollection<IoScannerDeviceViewModel>();
            AdditionalSerialLineDevicesViewModel = new ObservableCollection<IoScannerDeviceViewModel>();
            Cartdrige1IOScannerChildDevices = new ObservableCollection<IoScannerDeviceViewModel>();
            Cartdrige2IOScannerChildDevices = new ObservableCollection<IoScannerDeviceViewModel>();
        }

        private void OnGlobalErrorsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove or reset in the collection is surfaced as a change of the
            // GlobalErrors property itself.
            OnPropertyChanged("GlobalErrors");
        }

        private void OnPopupErrorsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("PopupErrors");
        }

        private void ModuleDeviceViewModelsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only shadow modules are subscribed or unsubscribed here; extension-backed modules
            // are wired by the constructor and OnExtensionsCollectionChanged. A Clear raises Reset
            // with null OldItems, so this handler unsubscribes nothing in that case, and callers
            // detach every module themselves before clearing.
            if (e.OldItems != null)
            {
                foreach (var viewModel in e.OldItems)
                {
                    var shadowViewModel = viewModel as ModuleDeviceViewModel;
                    if (shadowViewModel != null && shadowViewModel.DeviceType == DeviceType.ShadowModule)
                    {
                        shadowViewModel.PropertyChanged -= OnErrorsChanged;
                        // Shadow modules also release their own internal subscriptions when they
                        // leave the list.
                        shadowViewModel.UnsubscribeEvent();
                    }
                }
            }

            if (e.NewItems != null)
            {
                foreach (var viewModel in e.NewItems)
                {
                    var shadowViewModel = viewModel as ModuleDeviceViewModel;
                    if (shadowViewModel != null && shadowViewModel.DeviceType == DeviceType.ShadowModule)
                    {
                        shadowViewModel.PropertyChanged += OnErrorsChanged;
                    }
                }
            }

            // Runs for every change, including each Add in the constructor; CheckModulesOffline is
            // raised so bindings re-read it after the module set changes.
            UpdateConsumption();
            OnPropertyChanged("ModuleDeviceViewModels");
            OnPropertyChanged("CheckModulesOffline");
        }

        private void OnExtensionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Reset drops every module view model, shadow ones included, after detaching each one
            // from its events.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                //cleanup subscription for old collection items
                foreach (var module in ModuleDeviceViewModels)
                {
                    module.UnsubscribeEvent();
                    module.PropertyChanged -= OnErrorsChanged;
                }
                ModuleDeviceViewModels.Clear();
            }

            else if(e.Action == NotifyCollectionChangedAction.Move)
            {
                // The same old and new positions reported by Extensions are applied to the
                // view-model list.
                ModuleDeviceViewModels.Move(e.OldStartingIndex, e.NewStartingIndex);
            }
            else
            {
                // Add, Remove and Replace land here; for a Replace, the old item is removed before
                // the new one is inserted.
                if (e.OldItems != null)
                {
                    foreach (var oldItem in e.OldItems)
                    {
                        var oldExtension = oldItem as ModuleExtensionObject;
                        if (oldExtension != null)
                        {
                            // The view model is found by index and expander flag, not by
                            // reference, and the first match wins. For example, removing a
                            // non-expander extension with Index 2 removes the first view model
                            // whose Index is 2 and whose device object is not an expander.
                            var where = ModuleDeviceViewModels.FirstOrDefault(vm => vm.Index == oldExtension.Index && vm.DeviceObject.IsExpander == oldExtension.IsExpander);
                            if (where != null)
                            {
                                where.UnsubscribeEvent();
                                where.PropertyChanged -= OnErrorsChanged;
                                // Detached before removal, because the collection handler ignores
                                // non-shadow modules.
                                ModuleDeviceViewModels.Remove(where);
                            }
                        }
                    }
                }
                if (e.NewItems != null)
                {
                    foreach (var newItem in e.NewItems)
                    {
                        var newExtension = newItem as ModuleExtensionObject;
                        if (newExtension != null)
                        {
                            ModuleDeviceViewModel deviceViewModel = new ModuleDeviceViewModel(newExtension);
                            // Wired here for the same reason as in the constructor.
                            deviceViewModel.PropertyChanged += OnErrorsChanged;

                            // insert expanders after module
                            if (ContainsExpanderAfterInsertedIndex(newExtension))
                            {
                                // Example: if Extensions holds a module, then an expander, then
                                // the new extension, the first expander sits at 1, before the new
                                // item at 2, so the view model goes one slot past
                                // newExtension.Index.
                                ModuleDeviceViewModels.Insert(newExtension.Index + 1, deviceViewModel);
                            }
                            else
                            {
                                // Otherwise the view model goes at the extension's own index;
                                // Insert requires that position to be no greater than the list's
                                // current count.
                                ModuleDeviceViewModels.Insert(newExtension.Index, deviceViewModel);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Device that can be connected with I/O scanner and can contain other I/O scanner devices
        /// </summary>
        public static SerialLineIoScannerDeviceEntity DeviceIoScannerFactory(IoScannerDeviceViewModel device)
        {
            // Builds a fresh serial line entity from the listed fields of the given view model
            // only; it is static and does not touch this instance.
            var ioScannerDevice = new SerialLineIoScannerDeviceEntity(null)
            {
                DeviceId = device.DeviceId,
                Name = device.DeviceName,
                Address = device.Address,
                DeviceGeneralType = device.DeviceGeneralType,
                DeviceTypeName = device.DeviceTypeName,
                DeviceTypeId = device.DeviceTypeId,
                SlaveAddress = device.SlaveAddress,
                ResponseTime = device.ResponseTime,
                ResetVariable = device.ResetVariable
            };
            return ioScannerDevice;
        }

        /// <summary>
        /// Shared handler for the CPU, cartridge and module view models. "Errors" is relayed under
        /// the same name. A change of "IsOptionnal" or "Index", which ModuleDeviceViewModel raises
        /// when its extension changes, triggers a consumption recomputation. Any other property
        /// name is ignored.
        /// </summary>
        private void OnErrorsChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Errors"))
            {
                OnPropertyChanged("Errors");
            }
            else if (e.PropertyName.Equals("IsOptionnal") || e.PropertyName.Equals("Index"))
            {
                UpdateConsumption();
                OnPropertyChanged("CheckModulesOffline");
            }
        }

        private void OnPlcEntityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var plcEntity = sender as PlcEntity;
            if (plcEntity != null)
            {
                if (e.PropertyName.Equals("Cpu"))
                {
                    // The outgoing CPU view model is detached from its events before it is
                    // replaced.
                    if (_cpuDeviceViewModel != null)
                    {
                        CpuDeviceViewModel.UnsubscribeEvent();
                        CpuDeviceViewModel.PropertyChanged -= OnErrorsChanged;
                    }
                    if (plcEntity.Cpu != null)
                    {
                        CpuDeviceViewModel = new CpuDeviceViewModel(plcEntity.Cpu);
                        CpuDeviceViewModel.PropertyChanged += OnErrorsChanged;
                        // Consumption and CheckModulesOffline are refreshed only when a new CPU is
                        // present.
                        UpdateConsumption();
                        OnPropertyChanged("CheckModulesOffline");
                    }
                }
                else if (e.PropertyName.Equals("Cartridge1"))
                {
                    if (Cartridge1DeviceViewModel != null)
                    {
                        Cartridge1DeviceViewModel.UnsubscribeEvent();
                        Cartridge1DeviceViewModel.PropertyChanged -= OnErrorsChanged;
                        // Cleared first so bindings see the cartridge removed, even when the
                        // entity no longer has one.
                        Cartridge1DeviceViewModel = null;
                    }
                    if (plcEntity.Cartridge1 != null)
                    {
                        Cartridge1DeviceViewModel = new CartridgeDeviceViewModel(plcEntity.Cartridge1);
                        Cartridge1DeviceViewModel.PropertyChanged += OnErrorsChanged;
                    }
                }
                else if (e.PropertyName.Equals("Cartridge2"))
                {
                    // Same replacement sequence as for Cartridge1.
                    if (Cartridge2DeviceViewModel != null)
                    {
                        Cartridge2DeviceViewModel.UnsubscribeEvent();
                        Cartridge2DeviceViewModel.PropertyChanged -= OnErrorsChanged;
                        Cartridge2DeviceViewModel = null;
                    }
                    if (plcEntity.Cartridge2 != null)
                    {
                        Cartridge2DeviceViewModel = new CartridgeDeviceViewModel(plcEntity.Cartridge2);
                        Cartridge2DeviceViewModel.PropertyChanged += OnErrorsChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Expanders should be placed after module in PLC configuration tree
        /// </summary>
        private bool ContainsExpanderAfterInsertedIndex(ModuleExtensionObject newExtension)
        {
            // IndexOf returns -1 for an extension that is not in the list, which makes the
            // comparison false; with no expander at all, the method also returns false.
            if (_plcEntity.Extensions.Any(e => e.IsExpander)) return _plcEntity.Extensions.IndexOf(_plcEntity.Extensions.First(e => e.IsExpander)) < _plcEntity.Extensions.IndexOf(newExtension);
            else return false;
        }

        private void UpdateConsumption()
        {
            // Hands the entity's current CPU, possibly null, and the whole extension list to
            // LocalIoBusConsumption.
            LocalIoBusConsumption.UpdateConsumption(_plcEntity.Cpu, _plcEntity.Extensions);
        }

        /// <summary>
        /// clean up event handling
        /// </summary>
        public void UnsubscribeEvent()
        {
            // Releases the subscriptions made by the constructor and the replacement handlers.
            _globalErrors.CollectionChanged -= OnGlobalErrorsCollectionChanged;
            _popupErrors.CollectionChanged -= OnPopupErrorsCollectionChanged;
            _plcEntity.PropertyChanged -= OnPlcEntityPropertyChanged;
            _plcEntity.Extensions.CollectionChanged -= OnExtensionsCollectionChanged;
            if (CpuDeviceViewModel != null)
            {
                CpuDeviceViewModel.UnsubscribeEvent();
                CpuDeviceViewModel.PropertyChanged -= OnErrorsChanged;
            }
            if (Cartridge1DeviceViewModel != null)
            {
                Cartridge1DeviceViewModel.UnsubscribeEvent();
                Cartridge1DeviceViewModel.PropertyChanged -= OnErrorsChanged;
            }
            if (Cartridge2DeviceViewModel != null)
            {
                Cartridge2DeviceViewModel.UnsubscribeEvent();
                Cartridge2DeviceViewModel.PropertyChanged -= OnErrorsChanged;
            }
            // Detached before the Clear below, so clearing does not run UpdateConsumption or raise
            // list notifications on a view model being released.
            ModuleDeviceViewModels.CollectionChanged -= ModuleDeviceViewModelsOnCollectionChanged;
            foreach(var module in ModuleDeviceViewModels)
            {
                // Each module releases its own subscriptions before the list is emptied.
                module.UnsubscribeEvent();
                module.PropertyChanged -= OnErrorsChanged;
            }
            ModuleDeviceViewModels.Clear();
        }
    }
}
