using System.ComponentModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection
{
    /// <summary>
    /// Class to manage changes in Global Device list. Will handle all connection cases
    /// </summary>
    internal class GlobalDeviceListController
    {
        private ConnectionDevicesController _connectionDevicesController;
        /// <summary>
        /// Set to true around every write this class makes to the shared settings or to a device's
        /// IsGlobal flag, and reset to false right after. Both Update methods and the settings
        /// handler check it, which breaks the loop between the device list and the user settings.
        /// </summary>
        private bool _localUpdate; //flag to locally updated the user settings (to prevent infinite local loop)

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="connectionDevicesController"> Connection Device controller</param>
        public GlobalDeviceListController(ConnectionDevicesController connectionDevicesController)
        {
            _connectionDevicesController = connectionDevicesController;
            _localUpdate = false;

            //Add all elements that already are in the Global List
            UpdateFromGlobalIps();
            UpdateFromGlobalModems();

            //Subscribe to user settings changes
            JaldeMex.Automation.SoMachineBasic.Entities.UserSettings.Instance.PropertyChanged += UserSettingsPropertyChanged;
        }

        private void UserSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Events raised while this class writes the settings itself are ignored, so its own
            // changes never come back as a reload. A null argument carries no property name and is
            // skipped.
            if (_localUpdate || e == null)
            {
                return;
            }

            //Global list was changed and not in the context of this class, update
            AsyncHelper.ExecuteActionInMainThread(() =>
            {
                if (e.PropertyName == "GlobalIps")
                {
                    UpdateFromGlobalIps();
                }
                else if (e.PropertyName == "GlobalModems")
                {
                    UpdateFromGlobalModems();
                }
            }, true);
        }

        /// <summary>
        /// Local device to be updated.
        /// </summary>
        internal void Update(ModemCpuViewModel device)
        {
            if (device != null && !_localUpdate)
            {
                // Modems are matched by entity Id, not by reference, because the shared list holds
                // its own copies.
                var globalElement = UserSettings.Instance.GlobalModems.FirstOrDefault(elem => elem.Id == device.Entity.Id);

                if (device.IsGlobal && globalElement == null)
                {
                    //Add device to Global Settings
                    device.Entity.Updated += ModemEntityUpdated;
                    // The shared list gets a copy loaded from the device entity rather than the
                    // entity itself. Later edits reach it only through ModemEntityUpdated.
                    var entity = new SerialLineConfigurationEntity();
                    entity.Load(device.Entity);
                    JaldeMex.Automation.SoMachineBasic.Entities.UserSettings.Instance.GlobalModems.Add(entity);

                    // GlobalModemsUpdated raises a settings change. The flag stops this class from
                    // reloading the list it has just written.
                    _localUpdate = true;
                    JaldeMex.Automation.SoMachineBasic.Entities.UserSettings.Instance.GlobalModemsUpdated();
                    _localUpdate = false;
                }
                else if (!device.IsGlobal && globalElement != null)
                {
                    //Remove device from Global Settings
                    device.Entity.Updated -= ModemEntityUpdated;
                    JaldeMex.Automation.SoMachineBasic.Entities.UserSettings.Instance.GlobalModems.Remove(globalElement);

                    _localUpdate = true;
                    JaldeMex.Automation.SoMachineBasic.Entities.UserSettings.Instance.GlobalModemsUpdated();
                    _localUpdate = false;
                }
            }
        }

        /// <summary>
        /// Local device to be updated.
        /// </summary>
        internal void Update(NetworkCpuViewModel device)
        {
            if (device != null && !_localUpdate)
            {
                // Network devices are matched by IP address alone, so two view models with the
                // same address share one shared entry.
                bool globalIpElement = UserSettings.Instance.GlobalIps.Contains(device.IpAddress);

                if (device.IsGlobal && !globalIpElement)
                {
                    //Add device to Global Settings
                    UserSettings.Instance.GlobalIps.Add(device.IpAddress);

                    _localUpdate = true;
                    UserSettings.Instance.GlobalIpsUpdated();
                    _localUpdate = false;
                    return;
                }
                else if (!device.IsGlobal)
                {
                    //Remove device from Global Settings if it exists
                    if (globalIpElement)
                    {
                        UserSettings.Instance.GlobalIps.Remove(device.IpAddress);
                        _localUpdate = true;
                        UserSettings.Instance.GlobalIpsUpdated();
                        _localUpdate = false;
                    }
                }
            }
        }

        private void UpdateFromGlobalIps()
        {
            //Get current list
            var connectedGblList = _connectionDevicesController.ConnectionViewModel.DevicesViewModel.EthernetDevices.Where(e => e.IsGlobal).ToList();
            foreach (var ip in UserSettings.Instance.GlobalIps)
            {
                var device = _connectionDevicesController.GetEthernetDevice(ip);
                if (device == null)
                {
                    // Device does not exist - Add it as Global
                    device = new NetworkCpuViewModel() { IsGlobal = true, IpAddress = ip };
                    _connectionDevicesController.AddEthernetDevice(device);
                }
                else if (device.IsGlobal)
                {
                    // Device is already global (we do not need to propagate changes)
                    connectedGblList.Remove(device);
                }
                else
                {
                    // Device exist and is not global - Update it
                    _localUpdate = true;
                    // The flag is raised because setting IsGlobal can call back into Update and
                    // write the same address to the settings again.
                    device.IsGlobal = true;
                    _localUpdate = false;
                }
            }

            // Remove all devices that did not exist in the Global List
            _localUpdate = true;
            foreach (var device in connectedGblList)
            {
                device.IsGlobal = false;
            }
            _localUpdate = false;
        }

        private void UpdateFromGlobalModems()
        {
            var localDevicesCollection = _connectionDevicesController.ConnectionViewModel.DevicesViewModel.LocalDevices;
            //Gel global sub list
            var connectedGblList = localDevicesCollection.Where(e => e.IsGlobal).ToList();

            foreach (var serialLineConfigurationEntity in UserSettings.Instance.GlobalModems)
            {
                var device = _connectionDevicesController.GetModemDevice(serialLineConfigurationEntity);

                if (device == null)
                {
                    // Device does not exist - Add it as Global
                    device = new ModemCpuViewModel(localDevicesCollection.Where(d => d.IsComPort), serialLineConfigurationEntity)
                    {
                        IsGlobal = true
                    };

                    // Added devices are subscribed so that later edits to their entity are copied
                    // into the shared settings.
                    device.Entity.Updated += ModemEntityUpdated;
                    _connectionDevicesController.AddLocalDevice(device);
                }
                else if (device.IsGlobal)
                {
                    // Device is already global (we do not need to propagate changes)
                    connectedGblList.Remove(device);
                    // The settings win over local values. CleanViewModel runs after the load so
                    // that the loaded values do not show as unsaved edits.
                    device.Entity.Load(serialLineConfigurationEntity);
                    device.CleanViewModel();
                }
                else
                {
                    // Device exist and is not global - Update it
                    _localUpdate = true;
                    device.IsGlobal = true;
                    _localUpdate = false;

                    device.Entity.Load(serialLineConfigurationEntity);
                    device.CleanViewModel();
                }
            }

            //Remove all devices that did not exist in the Global List
            _localUpdate = true;
            foreach (var device in connectedGblList)
            {
                var modem = device as ModemCpuViewModel;
                if (modem != null)
                {
                    // Unsubscribing here stops edits on a device that is no longer shared from
                    // being copied back.
                    modem.Entity.Updated -= ModemEntityUpdated;
                }
                device.IsGlobal = false;
            }
            _localUpdate = false;
        }

        private void ModemEntityUpdated(object sender, System.EventArgs e)
        {
            var modemEntity = sender as SerialLineConfigurationEntity;
            if (modemEntity != null)
            {
                var globalElement = UserSettings.Instance.GlobalModems.FirstOrDefault(elem => elem.Id == modemEntity.Id);
                if (globalElement != null)
                {
                    // Copies the edited entity into the shared copy found by Id. Entities with no
                    // shared entry are ignored.
                    globalElement.Load(modemEntity);
                    _localUpdate = true;
                    Entities.UserSettings.Instance.GlobalModemsUpdated();
                    _localUpdate = false;
                }
            }
        }
    }
}
