/*
 * Keeps the current project's list of remote IP addresses and the IsInProject flag of the shared
 * Ethernet devices in step, in both directions. A change to the list runs UpdateRemoteIpAddresses,
 * which sets the flags, and Update writes one device's flag back into the list. The subscription
 * to the list follows the project lifecycle: it is dropped while a project loads, then restored
 * and followed by a full sync once the project has loaded.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Entities.Events;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection
{
    public class RemoteIpAddressesController : BaseController<IModuleCommissioningView>
    {
        #region Fields

        private ConnectionDevicesController _connectionDevicesController;
        /// <summary>
        /// While true, Update ignores its calls, so flag changes made by UpdateRemoteIpAddresses
        /// are not written back into the list.
        /// </summary>
        private bool _localUpdate;
        #endregion

        #region Properties

        /// <summary>
        /// Read from the current project on each access, so it follows project replacement and may
        /// be null.
        /// </summary>
        private RemoteAddresses RemoteIpAddresses
        {
            get
            {
                return CurrentProject.GlobalProperties.RemoteIpAddresses;
            }
        }
        #endregion

        #region Ctor

        public RemoteIpAddressesController(ConnectionDevicesController connectionDevicesController)
        {
            _connectionDevicesController = connectionDevicesController;
            _localUpdate = false;

            // Subscribing before the first sync means later list changes are picked up as well.
            Subscribe();
            UpdateRemoteIpAddresses();
        }

        #endregion

        #region Methods

        private void RemoteIpAddressesPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to IpAddresses triggers a sync.
            if (e.PropertyName.Equals("IpAddresses"))
            {
                UpdateRemoteIpAddresses();
            }
        }

        protected override void OnCurrentProjectLoading(object sender, ProjectLoadedEventArgs e)
        {
            base.OnCurrentProjectLoading(sender, e);

            // Detaching from the outgoing project's address object prevents its handler from
            // staying attached once the project is replaced.
            Unsubscribe();
        }

        protected override void OnCurrentProjectLoaded(object sender, ProjectLoadedEventArgs args)
        {
            base.OnCurrentProjectLoaded(sender, args);

            Subscribe();
            UpdateRemoteIpAddresses();
        }
        #endregion

        #region Commands

        public bool AddRemoteIpCommandCanExecute()
        {
            var devicesViewModel = _connectionDevicesController.ConnectionViewModel.DevicesViewModel;

            // Requires a non-empty lookup text for which the view model's indexer reports no
            // error, and no active connection.
            return !string.IsNullOrEmpty(devicesViewModel.RemoteLookup) && string.IsNullOrEmpty(devicesViewModel["RemoteLookup"]) && !ApplicationContext.IsConnected;
        }

        public void AddRemoteIpCommandExecute()
        {
            var devicesViewModel = _connectionDevicesController.ConnectionViewModel.DevicesViewModel;
            // The lookup address is normalized before it is added, then the lookup field is
            // cleared and the resulting device, which may be null, is selected.
            var remoteLookup = IpAddressHelper.RemoveUnwantedZeroOnIpAddressString(devicesViewModel.RemoteLookup);
            var device = AddRemoteIp(remoteLookup);

            devicesViewModel.RemoteLookup = string.Empty;
            _connectionDevicesController.SelectedDevice = device;
        }

        #endregion

        #region External Methods

        /// <summary>
        /// Adds the device's IP address to the project list when the device is IsInProject and the
        /// address is missing, and removes it when the device is not in the project and the address
        /// is present, so no address is added twice. The handler is detached during the edit so the
        /// list change does not run UpdateRemoteIpAddresses.
        /// </summary>
        internal void Update(NetworkCpuViewModel device)
        {
            if (device != null && !_localUpdate)
            {
                Unsubscribe();

                if (RemoteIpAddresses != null)
                {
                    ObservableCollection<string> remoteIpAddresses = RemoteIpAddresses.IpAddresses;

                    if (device.IsInProject && !remoteIpAddresses.Contains(device.IpAddress))
                    {
                        remoteIpAddresses.Add(device.IpAddress);
                    }
                    else if (!device.IsInProject && remoteIpAddresses.Contains(device.IpAddress))
                    {
                        remoteIpAddresses.Remove(device.IpAddress);
                    }
                }

                Subscribe();
            }
        }

        #endregion

        #region Private Methods

        private void Subscribe()
        {
            if (RemoteIpAddresses != null)
            {
                RemoteIpAddresses.PropertyChanged += RemoteIpAddressesPropertyChanged;
            }
        }

        private void Unsubscribe()
        {
            if (RemoteIpAddresses != null)
            {
                RemoteIpAddresses.PropertyChanged -= RemoteIpAddressesPropertyChanged;
            }
        }

        private NetworkCpuViewModel AddRemoteIp(string ipAddress)
        {
            var device = _connectionDevicesController.GetEthernetDevice(ipAddress);

            if (device == null)
            {
                // The second lookup finds a device only if adding the address led to one being
                // created, for example through RemoteIpAddressesPropertyChanged and
                // UpdateRemoteIpAddresses; otherwise null is returned.
                RemoteIpAddresses.IpAddresses.Add(ipAddress);
                device = _connectionDevicesController.GetEthernetDevice(ipAddress);
            }

            if (device != null)
            {
                device.IsInProject = true;
            }

            return device;
        }

        private void UpdateRemoteIpAddresses()
        {
            // Every device flagged IsInProject starts as obsolete and is removed from that list
            // when its address is still in the project. For example, with A and B flagged and the
            // list holding A and C, A stays flagged, a device is created for C, and B is
            // unflagged.
            var obsoleteDevices =
                _connectionDevicesController.ConnectionViewModel.DevicesViewModel.EthernetDevices.Where(
                    e => e.IsInProject).ToList();

            if (RemoteIpAddresses != null)
            {
                foreach (string ipAddress in RemoteIpAddresses.IpAddresses)
                {
                    var device = _connectionDevicesController.GetEthernetDevice(ipAddress);

                    if (device == null)
                    {
                        device = new NetworkCpuViewModel { IsInProject = true, IpAddress = ipAddress };

                        _connectionDevicesController.AddEthernetDevice(device);
                    }
                    else if (device.IsInProject)
                    {
                        obsoleteDevices.Remove(device);
                    }
                    else
                    {
                        // Setting the flag on an existing device is bracketed by _localUpdate, so
                        // Update does not react to it.
                        _localUpdate = true;

                        device.IsInProject = true;

                        _localUpdate = false;
                    }
                }
            }

            _localUpdate = true;

            foreach (var obsoleteDevice in obsoleteDevices)
            {
                obsoleteDevice.IsInProject = false;
            }
            _localUpdate = false;
        }
        #endregion
    }
}
