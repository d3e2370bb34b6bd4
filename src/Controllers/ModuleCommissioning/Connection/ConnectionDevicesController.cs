/*
 * Keeps two observable device lists for the connection view, a local list (USB, serial and modem
 * entries) and an Ethernet list, and tracks which device is selected. Devices come in through
 * AddLocalDevice and AddEthernetDevice, which keep each list ordered and subscribe to the device's
 * PropertyChanged. When a device's flags change, the matching helper controller is told, and
 * UpdateLocalDevices or UpdateEthernetDevices removes devices that no longer have a reason to
 * stay. After every list change, the current selection is stored as the last connected device and
 * then matched again in the new list. The ShowCom and ShowNetManage user settings decide which
 * entries the filtered lists expose, and selection changes go to ConnectionPollingService before
 * the change notifications are raised.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection
{
    #region usings

    using global::JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel;
    using global::JaldeMex.Automation.SoMachineBasic.Business.Helpers;
    using global::JaldeMex.Automation.SoMachineBasic.Business.Services;
    using global::JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
    using global::JaldeMex.Automation.SoMachineBasic.Entities;
    using global::JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Microsoft.Practices.Prism.ViewModel;

    #endregion usings

    public class ConnectionDevicesController : BaseController<IModuleCommissioningView>
    {
        #region Fields

        /// <summary>
        /// Backing field for SelectedDevice. The Update methods write it directly to put the
        /// previous selection back, which bypasses the setter's polling hand-off and notifications.
        /// </summary>
        private ConnectedCpuViewModel _selectedDevice;
        /// <summary>
        /// Snapshot taken by StoreLastConnectedDevice just before reselection.
        /// SetDefaultSelectedDevice uses it to find the equivalent entry in the changed list by
        /// key, modem id, COM port or IP rather than by reference.
        /// </summary>
        private ConnectedCpuViewModel _lastConnectedCpu;

        #endregion Fields

        #region Properties

        public ConnectionViewModel ConnectionViewModel { get; private set; }

        private LocalDevicesController LocalDevicesController { get; set; }

        public ModemDevicesController ModemDevicesController { get; private set; }

        public ConfiguredIpAddressController ConfiguredIpAddressController { get; private set; }

        private GlobalDeviceListController GlobalDeviceListController { get; set; }

        public RemoteIpAddressesController RemoteIpAddressesController { get; private set; }

        public NetManageController NetManageController { get; private set; }

        /// <summary>
        /// Reads and writes the shared UserSettings instance instead of a field. The setter raises
        /// only when the value actually changes, and it also raises FilteredLocalDevices because
        /// that filter reads this flag.
        /// </summary>
        public bool ShowCom
        {
            get
            {
                return UserSettings.Instance.ShowComPorts;
            }

            set
            {
                if(UserSettings.Instance.ShowComPorts != value)
                {
                    UserSettings.Instance.ShowComPorts = value;

                    RaisePropertyChanged(PropertySupport.ExtractPropertyName(() => ShowCom));
                    RaisePropertyChanged(PropertySupport.ExtractPropertyName(() => FilteredLocalDevices));
                }
            }
        }

        /// <summary>
        /// With ShowCom off, COM-port entries are hidden except the selected one while connected,
        /// so an active serial connection stays visible. The Where is lazy and is evaluated again
        /// on each enumeration, so callers must raise the property to refresh bindings.
        /// </summary>
        public IEnumerable<LocalCpuViewModel> FilteredLocalDevices
        {
            get
            {
                return ShowCom == false ? ConnectionViewModel.DevicesViewModel.LocalDevices.Where(d => d.IsComPort == false || (d == SelectedDevice && ApplicationContext.IsConnected)) : ConnectionViewModel.DevicesViewModel.LocalDevices;
            }
        }

        public bool ShowNetManage
        {
            get
            {
                return UserSettings.Instance.ShowNetManage;
            }
            set
            {
                if(UserSettings.Instance.ShowNetManage != value)
                {
                    UserSettings.Instance.ShowNetManage = value;

                    RaisePropertyChanged(PropertySupport.ExtractPropertyName(() => ShowNetManage));
                    RaisePropertyChanged(PropertySupport.ExtractPropertyName(() => FilteredEthernetDevices));
                }
            }
        }

        /// <summary>
        /// With ShowNetManage off, only global, in-project or configured devices are shown, plus
        /// the selected device while connected. For example, an unconfigured device that is found
        /// neither globally nor in the project disappears until the setting is turned on.
        /// </summary>
        public IEnumerable<NetworkCpuViewModel> FilteredEthernetDevices
        {
            get
            {
                return ShowNetManage == false ? ConnectionViewModel.DevicesViewModel.EthernetDevices.Where(d => d.IsGlobal ||
                                                                                       d.IsInProject ||
                                                                                       d.IsConfigured ||
                                                                                       (d == SelectedDevice && ApplicationContext.IsConnected)) : ConnectionViewModel.DevicesViewModel.EthernetDevices;
            }
        }

        public ConnectedCpuViewModel SelectedDevice
        {
            get
            {
                return _selectedDevice;
            }
            set
            {
                // Set the new cpu to monitor before the deselection of the device
                // Be careful, we abort the monitoring only at the deselection of a device
                // That's why we give you the new device to monitor in the deselection event
                ConnectionPollingService.Instance.CpuToMonitor = value;

                // The two events are raised by name only, not as real properties. Handlers of
                // SelectedDeviceChanging still read the old device through this property, and
                // handlers of SelectedDeviceChanged read the new one.
                RaisePropertyChanged("SelectedDeviceChanging");
                _selectedDevice = value;
                RaisePropertyChanged("SelectedDeviceChanged");

                if(_selectedDevice != null && (NetManageController != null))
                {
                    // For a local device the as-cast yields null, and that null is what
                    // GetFlashabilisation receives.
                    NetManageController.GetFlashabilisation(_selectedDevice as NetworkCpuViewModel);
                }

                RaisePropertyChanged(PropertySupport.ExtractPropertyName(() => SelectedDevice));
            }
        }

        #endregion Properties

        #region Constructor

        public ConnectionDevicesController()
            : base()
        {
            // ConnectionViewModel is created first because the list subscriptions below and the
            // initial updates all go through its DevicesViewModel.
            ConnectionViewModel = new ConnectionViewModel(CurrentProject.GlobalProperties);

            LocalDevicesController = new LocalDevicesController(this, 3000);
            GlobalDeviceListController = new GlobalDeviceListController(this);
            ModemDevicesController = new ModemDevicesController(this);
            ConfiguredIpAddressController = new ConfiguredIpAddressController(this);
            RemoteIpAddressesController = new RemoteIpAddressesController(this);
            NetManageController = new NetManageController(this);

            _selectedDevice = null;

            // Be aware of events
            ConnectionViewModel.DevicesViewModel.LocalDevices.CollectionChanged += (s, e) =>
            {
                RaisePropertyChanged(PropertySupport.ExtractPropertyName(() => FilteredLocalDevices));
                StoreLastConnectedDevice();
                SetDefaultSelectedDevice();
            };

            ConnectionViewModel.DevicesViewModel.EthernetDevices.CollectionChanged += (s, e) =>
            {
                RaisePropertyChanged(PropertySupport.ExtractPropertyName(() => FilteredEthernetDevices));
                StoreLastConnectedDevice();
                SetDefaultSelectedDevice();
            };

            UserSettings.Instance.PropertyChanged += (s, e) =>
            {
                // The change is marshalled to the main thread before the notifications are raised,
                // so bindings update there whichever thread changed the setting.
                AsyncHelper.ExecuteActionInMainThread(new Action(() =>
                {
                    if(e.PropertyName == "ShowComPorts")
                    {
                        RaisePropertyChanged(PropertySupport.ExtractPropertyName(() => ShowCom));
                        RaisePropertyChanged(PropertySupport.ExtractPropertyName(() => FilteredLocalDevices));
                    }
                    else if(e.PropertyName == "ShowNetManage")
                    {
                        RaisePropertyChanged(PropertySupport.ExtractPropertyName(() => ShowNetManage));
                        RaisePropertyChanged(PropertySupport.ExtractPropertyName(() => FilteredEthernetDevices));
                    }
                }));
            };

            // force updating list
            UpdateLocalDevices();
            // The initial pass runs with no selection, so it removes every entry that has none of
            // the keep flags.
            UpdateEthernetDevices();
        }

        #endregion Constructor

        /// <summary>
        /// ApplicationContext.IsConnected feeds both filters, but nothing in this class listens for
        /// it, so callers use this method to make the bound lists evaluate again.
        /// </summary>
        public void RefreshLists()
        {
            AsyncHelper.ExecuteActionInMainThread(new Action(() =>
                {
                    RaisePropertyChanged(PropertySupport.ExtractPropertyName(() => FilteredLocalDevices));
                    RaisePropertyChanged(PropertySupport.ExtractPropertyName(() => FilteredEthernetDevices));
                }));
        }

        public ModemCpuViewModel GetModemDevice(SerialLineConfigurationEntity modem)
        {
            // Matches on the modem entity Id and returns null when no modem entry has that Id.
            return ConnectionViewModel.DevicesViewModel.LocalDevices.FirstOrDefault(d => d is ModemCpuViewModel && ((ModemCpuViewModel)d).Entity.Id == modem.Id) as ModemCpuViewModel;
        }

        /// <summary>
        /// Insert the passed device in alphabetical order
        /// </summary>
        /// <param name="device"></param>
        public void AddLocalDevice(LocalCpuViewModel device)
        {
            // The device is subscribed before insertion, so flag changes raised by the
            // CollectionChanged reselection are already watched.
            Subscribe(device);

            var localDevices = ConnectionViewModel.DevicesViewModel.LocalDevices;
            for(int idx = 0; idx < localDevices.Count; ++idx)
            {
                // The comparison ignores case, and the device goes before the first name that
                // sorts after it, so equal names go after the existing ones. For example, adding
                // "beta" to ["Alpha", "Gamma"] gives compare("beta","Alpha") > 0 and then
                // compare("beta","Gamma") < 0, so it is inserted at index 1.
                if(String.Compare(device.ExposedName, localDevices[idx].ExposedName, true) < 0)
                {
                    localDevices.Insert(idx, device);
                    return;
                }
            }

            localDevices.Add(device);
        }

        private void UpdateLocalDevices()
        {
            var localDevices = ConnectionViewModel.DevicesViewModel.LocalDevices;

            var currentCpu = _selectedDevice;

            List<LocalCpuViewModel> toBeRemoved =
                localDevices.Where(d => (d != currentCpu) && d.IsGlobal == false && d.IsInProject == false && d.IsUsb == false && d.IsComPort == false).ToList();

            LocalCpuViewModel register = currentCpu as LocalCpuViewModel;
            // The selected device is removed only when it has no keep flag and there is no
            // connection. While connected, it stays even with every flag false.
            if((register != null) && register.IsGlobal == false && register.IsInProject == false && register.IsUsb == false && register.IsComPort == false && ApplicationContext.IsConnected == false)
            {
                toBeRemoved.Add(register);
            }

            foreach(var device in toBeRemoved)
            {
                // Unsubscribing first stops a removed device from triggering another pruning pass
                // through its PropertyChanged.
                Unsubscribe(device);
                localDevices.Remove(device);
            }

            // After Remove
            if(localDevices.Contains(currentCpu))
            {
                _selectedDevice = currentCpu;
            }

            AsyncHelper.ExecuteActionInMainThread(new Action(() =>
                {
                    RaisePropertyChanged(PropertySupport.ExtractPropertyName(() => FilteredLocalDevices));
                }));
        }

        public NetworkCpuViewModel GetEthernetDevice(string ipAddress)
        {
            // The IP match ignores case, and the first matching entry wins.
            return ConnectionViewModel.DevicesViewModel.EthernetDevices.FirstOrDefault(e => e.IpAddress.Equals(ipAddress, StringComparison.InvariantCultureIgnoreCase));
        }

        public void AddEthernetDevice(NetworkCpuViewModel device)
        {
            Subscribe(device);

            var ethernetDevices = ConnectionViewModel.DevicesViewModel.EthernetDevices;
            // Configured devices always go to index 0. The rest of the method relies on at most
            // one configured entry, kept at the front.
            if(device.IsConfigured)
            {
                ethernetDevices.Insert(0, device);
                return;
            }

            for(int idx = ethernetDevices.Any(d => d.IsConfigured) ? 1 : 0; idx < ethernetDevices.Count; ++idx)
            {
                if(IpAddressHelper.Compare(device.IpAddress, ethernetDevices[idx].IpAddress) < 0)
                {
                    ethernetDevices.Insert(idx, device);
                    return;
                }
            }

            ethernetDevices.Add(device);
        }

        /// <summary>
        /// Besides the pruning used for local devices, this repositions the device passed as
        /// isConfiguredDevice after its IsConfigured flag changes.
        /// </summary>
        private void UpdateEthernetDevices(NetworkCpuViewModel isConfiguredDevice = null)
        {
            var ethernetDevices = ConnectionViewModel.DevicesViewModel.EthernetDevices;

            var currentCpu = _selectedDevice;

            List<NetworkCpuViewModel> toBeRemoved =
                ethernetDevices.Where(e => (e != currentCpu) && e.IsGlobal == false && e.IsInProject == false &&
                                                    e.IsConfigured == false && e.IsNetManage == false).ToList();
            NetworkCpuViewModel register = currentCpu as NetworkCpuViewModel;
            if((register != null) && register.IsGlobal == false && register.IsInProject == false && register.IsConfigured == false && register.IsNetManage == false && ApplicationContext.IsConnected == false)
            {
                toBeRemoved.Add(register);
            }

            foreach(var device in toBeRemoved)
            {
                Unsubscribe(device);
                ethernetDevices.Remove(device);
            }

            // Update configured devices
            if((isConfiguredDevice != null) && ethernetDevices.Contains(isConfiguredDevice))
            {
                int previousIdx = ethernetDevices.IndexOf(isConfiguredDevice);

                // If configured, device as to be put in the first place (if not already)
                if(isConfiguredDevice.IsConfigured)
                {
                    if(previousIdx > 0)
                    {
                        ethernetDevices.Move(previousIdx, 0);
                    }
                }
                else
                {
                    bool insertCompleted = false;

                    // Not configured anymore
                    for(int idx = ethernetDevices[0].IsConfigured ? 1 : 0; idx < ethernetDevices.Count; ++idx)
                    {
                        if(IpAddressHelper.Compare(isConfiguredDevice.IpAddress, ethernetDevices[idx].IpAddress) < 0)
                        {
                            // Move removes the item before inserting it, so a target after the old
                            // slot shifts down by one. For example, with [A .7, B .5, C .9] and A
                            // no longer configured, the loop stops at C (index 2), decrements to
                            // 1, and Move(0,1) gives [B, A, C].
                            if(previousIdx < idx)
                            {
                                --idx;
                            }

                            ethernetDevices.Move(previousIdx, idx);
                            insertCompleted = true;
                            break;
                        }
                    }

                    // Put as last
                    if(insertCompleted == false)
                    {
                        // If no address sorts after the device, it moves to the last slot.
                        ethernetDevices.Move(previousIdx, ethernetDevices.Count - 1);
                    }
                }
            }

            // After Remove
            if(ethernetDevices.Contains(currentCpu))
            {
                // As in the local update, the surviving previous selection is restored directly
                // after removals may have changed it.
                _selectedDevice = currentCpu;
            }

            AsyncHelper.ExecuteActionInMainThread(new Action(() =>
                {
                    RaisePropertyChanged(PropertySupport.ExtractPropertyName(() => FilteredEthernetDevices));
                }));
        }

        /// <summary>
        /// Each branch matches the last device by a stable identity, so a new view-model instance
        /// for the same hardware is found. A failed match assigns null through the setter before
        /// the fallback runs. If _lastConnectedCpu is null, the current selection is left as it is
        /// unless it is already null.
        /// </summary>
        public void SetDefaultSelectedDevice()
        {
            if(_lastConnectedCpu != null)
            {
                // Usb's check is first because it is in the same base than Com's check
                UsbCpuViewModel usbDeviceViewModel = _lastConnectedCpu as UsbCpuViewModel;
                if(usbDeviceViewModel != null)
                {
                    SelectedDevice = ConnectionViewModel.DevicesViewModel.LocalDevices.Where(e => e is UsbCpuViewModel).Cast<UsbCpuViewModel>().FirstOrDefault(d => d.Key == usbDeviceViewModel.Key);
                }
                else
                {
                    ModemCpuViewModel modemDeviceViewModel = _lastConnectedCpu as ModemCpuViewModel;
                    if(modemDeviceViewModel != null)
                    {
                        SelectedDevice = ConnectionViewModel.DevicesViewModel.LocalDevices.Where(e => e is ModemCpuViewModel).Cast<ModemCpuViewModel>().FirstOrDefault(d => d.Entity.Id == modemDeviceViewModel.Entity.Id);
                    }
                    else
                    {
                        SerialCpuViewModel serialDeviceViewModel = _lastConnectedCpu as SerialCpuViewModel;
                        if(serialDeviceViewModel != null)
                        {
                            SelectedDevice = ConnectionViewModel.DevicesViewModel.LocalDevices.Where(e => e is SerialCpuViewModel).Cast<SerialCpuViewModel>().FirstOrDefault(d => d.ComPort == serialDeviceViewModel.ComPort);
                        }
                        else
                        {
                            NetworkCpuViewModel networkDeviceViewModel = _lastConnectedCpu as NetworkCpuViewModel;
                            if(networkDeviceViewModel != null)
                            {
                                // There is no Ethernet fallback. When the IP is gone, only the
                                // local USB or serial fallback below can apply.
                                SelectedDevice = GetEthernetDevice(networkDeviceViewModel.IpAddress);
                            }
                        }
                    }
                }
            }

            if(SelectedDevice == null)
            {
                // prefer to select Usb localhost
                var defaultDevice = FilteredLocalDevices.FirstOrDefault(d => d is UsbCpuViewModel) ?? FilteredLocalDevices.FirstOrDefault(d => d is SerialCpuViewModel);
                SelectedDevice = defaultDevice;
            }
        }

        public void StoreLastConnectedDevice()
        {
            // Called by both collection handlers right before SetDefaultSelectedDevice, so the
            // snapshot is the selection as it was when the list changed.
            _lastConnectedCpu = _selectedDevice;
        }

        #region private methods

        private void Subscribe(LocalCpuViewModel device)
        {
            // The Subscribe and Unsubscribe overloads are chosen by static type, so local and
            // Ethernet devices each reach their own handler.
            device.PropertyChanged += LocalDevicePropertyChanged;
        }

        private void Unsubscribe(LocalCpuViewModel device)
        {
            device.PropertyChanged -= LocalDevicePropertyChanged;
        }

        private void LocalDevicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var register = sender as LocalCpuViewModel;
            if(register != null)
            {
                if(e.PropertyName == "IsGlobal")
                {
                    // The as-cast hands null to GlobalDeviceListController for non-modem local
                    // devices.
                    GlobalDeviceListController.Update(register as ModemCpuViewModel);
                    UpdateLocalDevices();
                }
                else if(e.PropertyName == "IsInProject")
                {
                    // The project change goes to ModemDevicesController first, then the list is
                    // pruned to reflect the new flag.
                    ModemDevicesController.Update(register as ModemCpuViewModel);
                    UpdateLocalDevices();
                }
                else if(e.PropertyName == "IsUsb" ||
                    e.PropertyName == "IsComPort")
                {
                    // The type flags only affect whether the device is kept, so only pruning is
                    // needed.
                    UpdateLocalDevices();
                }
            }
        }


        private void Subscribe(NetworkCpuViewModel device)
        {
            device.PropertyChanged += EthernetDevicePropertyChanged;
        }

        private void Unsubscribe(NetworkCpuViewModel device)
        {
            device.PropertyChanged -= EthernetDevicePropertyChanged;
        }

        private void EthernetDevicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var register = sender as NetworkCpuViewModel;
            if(register != null)
            {
                if(e.PropertyName == "IsGlobal")
                {
                    // Global-list changes go to GlobalDeviceListController, and project changes go
                    // to RemoteIpAddressesController, before pruning.
                    GlobalDeviceListController.Update(register);
                    UpdateEthernetDevices();
                }
                else if(e.PropertyName == "IsInProject")
                {
                    RemoteIpAddressesController.Update(register);
                    UpdateEthernetDevices();
                }
                else if(e.PropertyName == "IsNetManage")
                {
                    // IsNetManage only affects whether the device is kept, so only pruning is
                    // needed.
                    UpdateEthernetDevices();
                }
                else if(e.PropertyName == "IsConfigured")
                {
                    // Only this flag passes the device, so that the update can move it to or away
                    // from the front slot.
                    UpdateEthernetDevices(register);
                }
            }
        }
        #endregion private methods
    }
}
