/*
 * Keeps the shared device list of ConnectionDevicesController in step with the controllers
 * reported by a listening CoreEntry, and sends commands to those controllers through
 * NamedPipeSender. Each ControllerDataChanged event adds or refreshes a device for every online
 * controller that has an IP address, marking it IsNetManage, and clears the flag on flagged
 * devices that are no longer reported. A device is matched to its controller by IP address while
 * syncing, and by MAC address against the controller ID when a command is sent. Dispose stops the
 * listener and releases it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Elau.Netmanage.Core;
using Elau.Netmanage.Core.Commands;
using Elau.Netmanage.Core.Controller;
using Elau.Netmanage.Core.Controller.ControllerData;
using Elau.Netmanage.Core.RemoteFunctionCall.WCF;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection
{
    /// <summary>
    /// <see cref="NetManageController"/> uses NetManage to configure communication with the controller.
    /// </summary>
    public class NetManageController : IDisposable
    {
        /// <summary>
        /// Holds the shared device list, selection and application state that every handler and
        /// command here reads or changes; it is set once by the constructor.
        /// </summary>
        private ConnectionDevicesController _connectionDevicesController;
        /// <summary>
        /// Supplies ControllersDataArchive and the change event; it stays null only if constructing
        /// it threw, which is why Dispose checks it.
        /// </summary>
        private CoreEntry _coreEntry;

        public NetManageController(ConnectionDevicesController connectionDevicesController)
        {
            _connectionDevicesController = connectionDevicesController;

            try
            {
                // Construction, listening, subscription and the first refresh share one try block,
                // so a failure at any step is logged and the later steps are skipped instead of
                // the exception reaching the caller.
                _coreEntry = new CoreEntry();
                _coreEntry.StartListening();

                if (_coreEntry.ControllersDataArchive != null)
                {
                    _coreEntry.ControllersDataArchive.ControllerDataChanged += OnControllerDataChanged;
                }
                else
                {
                    this.LogDurationWarn("ConnectionPollingService.Instance.ControllersDataArchive is null, smb not able to subscribe to ControllerDataChanged event");
                }
                // RefreshRemoteIp removes the handler and adds it again, so subscribing above as
                // well still leaves exactly one subscription.
                RefreshRemoteIp();
            }
            catch (Exception ex)
            {
                this.LogError(ex.ToString());
            }
        }

        #region Private Method for NetManage

        /// <summary>
        /// Returns only non-null controllers that are online and have a non-empty ID; both
        /// OnControllerDataChanged and GetControllerFromNetworkDevice build their results from this
        /// list.
        /// </summary>
        private IEnumerable<Controller> GetUpdatedNetManageList()
        {
            // The archive data is copied into a typed array, and the query below is deferred, so
            // its filter runs each time the caller enumerates the result.
            var controllers = new ControllerCollection(_coreEntry.ControllersDataArchive.Data).GetAllController().ToArray(typeof(Controller)) as Controller[];

            return from c in controllers
                   where c != null && c.ControllerLifeState == LifeState.eOnline && !string.IsNullOrEmpty(c.ID)
                   select c;
        }

        /// <summary>
        /// Called by the constructor and by RefreshRemoteIpCommandExecute; it makes sure change
        /// events are received and then asks for a communication refresh.
        /// </summary>
        private void RefreshRemoteIp()
        {
            if (_coreEntry.ControllersDataArchive != null)
            {
                // Removing the handler before adding it keeps at most one OnControllerDataChanged
                // subscription, however many times a refresh is requested.
                _coreEntry.ControllersDataArchive.ControllerDataChanged -= OnControllerDataChanged;
                _coreEntry.ControllersDataArchive.ControllerDataChanged += OnControllerDataChanged;
            }
            else
            {
                this.LogDurationWarn("ConnectionPollingService.Instance.ControllersDataArchive is null, smb not able to subscribe to ControllerDataChanged event");
            }

            var refreshRemoteIpWorker = new BackgroundWorker();
            refreshRemoteIpWorker.DoWork +=
                (s4, e4) =>
                    {
                        // The refresh command runs on a background thread, so the caller is not
                        // blocked, and any exception it throws is caught and discarded inside the
                        // worker.
                        try
                        {
                            INetmanageCommand executedCommand = new RefreshCommunicationCommand(null);
                            new NamedPipeSender().ExecuteNetmanageCommand(ref executedCommand);
                        }
                        catch (Exception)
                        { 
                        }
                    };
            // No reference to the worker is kept, so it disposes itself once its work is done.
            refreshRemoteIpWorker.RunWorkerCompleted +=
                (s5, e5) =>
                    {
                        ((BackgroundWorker)s5).Dispose();
                    };
            refreshRemoteIpWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Sends a signal command for the controller with this ID; it does nothing when the archive
        /// is missing or holds no data for the ID.
        /// </summary>
        private void PacDriveSignal(string id, int signalMode, bool acceptMode)
        {
            if (_coreEntry.ControllersDataArchive != null)
            {
                ControllerData controllerData = _coreEntry.ControllersDataArchive.GetControllerData(id);
                if (controllerData != null)
                {
                    string macAddress = controllerData.ConnectionInformation.MacAddress;
                    // When the archive has no MAC address for the controller, a fixed all-FF
                    // address is sent instead, so the command can still be built.
                    if (macAddress == null)
                    {
                        macAddress = "FF:FF:FF:FF:FF:FF";
                    }

                    INetmanageCommand executedCommand = new NetmanageSignalCommand(
                        id,
                        macAddress,
                        signalMode,
                        acceptMode);
                    new NamedPipeSender().ExecuteNetmanageCommand(ref executedCommand);
                }
            }
        }

        /// <summary>
        /// Called when [controller data changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnControllerDataChanged(object sender, EventArgs eventArgs)
        {
            // Get All Net Manage Devices previously in device
            List<NetworkCpuViewModel> txRefDevices =
                _connectionDevicesController.ConnectionViewModel.DevicesViewModel.EthernetDevices.Where(
                    e => e.IsNetManage).ToList();

            // txRefDevices starts with every device that is currently flagged IsNetManage; each
            // one that is still reported is removed from it below, so whatever remains at the end
            // has dropped out. Only controllers with a connection IP take part, because they are
            // matched to devices by that address.
            IEnumerable<Controller> netManageControllerList =
                GetUpdatedNetManageList().Where(c => !String.IsNullOrEmpty(c.ConnectionIpAddress));

            foreach (Controller c in netManageControllerList)
            {
                var netManageDevice = new NetManageDevice(c);
                NetworkCpuViewModel existingEthernetDevice =
                    _connectionDevicesController.GetEthernetDevice(netManageDevice.IpAddress);
                if (existingEthernetDevice == null)
                {
                    // new device
                    var ethDevice = new NetworkCpuViewModel { IsNetManage = true };
                    // A new device gets every field, including the IP address, because isConnected
                    // is passed as false.
                    UpdateNetworkDeviceFromController(ethDevice, netManageDevice, false);

                    _connectionDevicesController.AddEthernetDevice(ethDevice);
                }
                else
                {
                    if (existingEthernetDevice.IsNetManage)
                    {
                        // update, only if it's the device currently connected
                        bool shouldUpdateFields =
                            _connectionDevicesController.SelectedDevice == existingEthernetDevice &&
                            _connectionDevicesController.ApplicationContext.IsConnected;
                        // shouldUpdateFields is true only for the selected device while the
                        // application is connected; in that case the device keeps its IP address
                        // and only the other fields are refreshed.
                        UpdateNetworkDeviceFromController(existingEthernetDevice, netManageDevice, shouldUpdateFields);
                        //The dti exists in DevicesViewModel, 
                        //so remove this one from txRefDevices which will cause delete logic later. 
                        txRefDevices.Remove(existingEthernetDevice);
                    }
                    else
                    {
                        // A device that matches by IP but was not a NetManage device only gets the
                        // flag here, and its fields are filled on a later event through the branch
                        // above; because it was never in txRefDevices, it is not cleared in this
                        // pass.
                        existingEthernetDevice.IsNetManage = true;
                    }
                }
            }

            // Devices that are no longer reported stay in the list and only lose the NetManage
            // flag.
            foreach (NetworkCpuViewModel txDevice in txRefDevices)
            {
                txDevice.IsNetManage = false;
            }
        }

        /// <summary>
        /// Updates the network device from controller.
        /// </summary>
        /// <param name="ethDevice">The eth device.</param>
        /// <param name="controller">The controller.</param>
        /// <param name="isConnected">if set to <c>true</c> [is connected].</param>
        private void UpdateNetworkDeviceFromController(
            NetworkCpuViewModel ethDevice,
            NetManageDevice controller,
            bool isConnected)
        {
            // A true isConnected leaves IpAddress untouched, so the address of the device in use
            // is not overwritten.
            if (!isConnected)
            {
                ethDevice.IpAddress = controller.IpAddress;
            }

            ethDevice.Reference = controller.Reference;
            ethDevice.FwVersion = controller.FirmwareVersion;
            ethDevice.ProjectName = controller.ProjectName;
            ethDevice.IpAllocationMode = GetBootTypeFromValue(controller.IpMode);
            ethDevice.GatewayAddress = controller.GatewayAddress;
            ethDevice.SubnetMask = controller.SubnetMask;
            ethDevice.NetworkName = controller.NetworkName;
            ethDevice.MacAddress = controller.MacAddress;

            // Passing the controller along means GetFlashabilisation does not need to look it up
            // again.
            GetFlashabilisation(ethDevice, controller);
        }

        /// <summary>
        /// Reverses GetBootTypeFromValue: Static gives 1, DHCP 2 and BOOTP 3, and any other mode is
        /// sent as 1, the same as Static.
        /// </summary>
        private int GetIntFromBootType(IpAllocationModes boot)
        {
            switch (boot)
            {
                case IpAllocationModes.BOOTP:
                    return 3;
                case IpAllocationModes.DHCP:
                    return 2;
                case IpAllocationModes.Static:
                    return 1;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Parses the controller's IP mode text, where "2" gives DHCP and "3" gives BOOTP; "1", any
        /// other number and text that is not an integer, such as "abc", all give Static. For
        /// example, "2" becomes DHCP here and returns to 2 through GetIntFromBootType.
        /// </summary>
        private IpAllocationModes GetBootTypeFromValue(string bootValue)
        {
            int bootType;
            if (int.TryParse(bootValue, out bootType))
            {
                switch (bootType)
                {
                    case 2:
                        return IpAllocationModes.DHCP;
                    case 3:
                        return IpAllocationModes.BOOTP;
                    case 1:
                        return IpAllocationModes.Static;

                    // Static and Unknow
                    default:
                        return IpAllocationModes.Static;
                }
            }

            return IpAllocationModes.Static;
        }

        /// <summary>
        /// Finds the online controller whose ID equals the device's MAC address, ignoring case. It
        /// returns null when cpu or its MAC address is null, the archive is missing, or no
        /// controller matches, and callers treat null as the device being unreachable.
        /// </summary>
        private NetManageDevice GetControllerFromNetworkDevice(NetworkCpuViewModel cpu)
        {
            if (cpu != null && cpu.MacAddress != null && _coreEntry.ControllersDataArchive != null)
            {
                IEnumerable<Controller> devices = GetUpdatedNetManageList();
                var activeController = devices.FirstOrDefault(
                    c => c.ID.Equals(cpu.MacAddress, StringComparison.InvariantCultureIgnoreCase));
                if (activeController != null)
                {
                    return new NetManageDevice(activeController);
                }
            }
            
            return null;
        }

        #endregion

        #region Net Manage Device communication commands

        /// <summary>
        /// Sends the device's current address settings to its controller, with the NetBIOS name
        /// taken from the controller. If no online controller matches the device's MAC address, the
        /// user is warned that the connection was lost, and nothing is sent when cpu or its MAC
        /// address is empty.
        /// </summary>
        public void EditCommunication(NetworkCpuViewModel cpu)
        {
            if (cpu != null && !string.IsNullOrEmpty(cpu.MacAddress))
            {
                var controller = GetControllerFromNetworkDevice(cpu);
                if (controller != null)
                {
                    // SaveSettings selects the flag that follows each setting, 2 when set and 1
                    // otherwise, and that same value goes with the IP address, mask, gateway,
                    // NetBIOS name, IP mode and network name.
                    int valuetosave = cpu.SaveSettings ? 2 : 1;
                    INetmanageCommand executedCommand = new NetmanageEditCommunicationCommand(
                        controller.ID,
                        cpu.MacAddress,
                        "User",
                        "Password",
                        cpu.IpAddress,
                        valuetosave,
                        cpu.SubnetMask,
                        valuetosave,
                        cpu.GatewayAddress,
                        valuetosave,
                        controller.NetbiosName,
                        valuetosave,
                        GetIntFromBootType(cpu.IpAllocationMode),
                        valuetosave,
                        cpu.NetworkName,
                        valuetosave,
                        string.Empty,
                        0);
                    new NamedPipeSender().ExecuteNetmanageCommand(ref executedCommand);
                }
                else
                {
                    var notifyUser = ServiceLocator.Current.GetInstance<INotifyUser>();
                    notifyUser.Display(
                        LocalizationResources.ConnectionLost,
                        InformationLevel.Warning);
                }
            }
        }

        /// <summary>
        /// Sets IsBlinking to true when SignalState parses to 1 or more and to false for 0 or less.
        /// When no controller is found or the state does not parse as an integer in the current
        /// culture, IsBlinking keeps its previous value.
        /// </summary>
        public void GetFlashabilisation(NetworkCpuViewModel cpu, NetManageDevice controller = null)
        {
            if (controller == null)
            {
                controller = GetControllerFromNetworkDevice(cpu);
            }

            int netManageSignalState;
            if (controller != null && Int32.TryParse(controller.SignalState, NumberStyles.Integer, CultureInfo.CurrentCulture, out netManageSignalState))
            {
                cpu.IsBlinking = netManageSignalState >= 1;
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// A communication refresh is allowed only while the application is not connected.
        /// </summary>
        public bool RefreshRemoteIpCommandCanExecute()
        {
            return !_connectionDevicesController.ApplicationContext.IsConnected;
        }

        public void RefreshRemoteIpCommandExecute()
        {
            RefreshRemoteIp();
        }

        /// <summary>
        /// Requires a selected NetManage device and no operation in progress; unlike changing the
        /// IP address, it is allowed while connected.
        /// </summary>
        public bool StartFlashingLedsCommandCanExecute()
        {
            var cpu = _connectionDevicesController.SelectedDevice as NetworkCpuViewModel;
            return cpu != null
                   && !_connectionDevicesController.ApplicationContext.OperationInProgress
                   && cpu.IsNetManage;
        }

        public void StartFlashingLedsCommandExecute()
        {
            var cpu = _connectionDevicesController.SelectedDevice as NetworkCpuViewModel;
            if (cpu != null)
            {
                var controller = GetControllerFromNetworkDevice(cpu);
                if (controller != null)
                {
                    try
                    {
                        // The command sends whatever state IsBlinking already holds: true sends
                        // mode 1 with accept set to true, and false sends mode 0 with accept set
                        // to false. Exceptions are logged at info level and not rethrown.
                        if (cpu.IsBlinking)
                        {
                            PacDriveSignal(controller.ID, 1, true);
                        }
                        else
                        {
                            PacDriveSignal(controller.ID, 0, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        this.LogInfo(
                            "Exception in StartFlashingLedsCommandExecute",
                            ex);
                    }
                }
            }
        }

        /// <summary>
        /// Requires a selected NetManage device, no operation in progress and no active connection.
        /// </summary>
        public bool ChangeRemoteIpCommandCanExecute()
        {
            var cpu = _connectionDevicesController.SelectedDevice as NetworkCpuViewModel;

            return cpu != null
                   && !_connectionDevicesController.ApplicationContext.OperationInProgress
                   && !_connectionDevicesController.ApplicationContext.IsConnected
                   && cpu.IsNetManage;
        }

        public void ChangeRemoteIpCommandExecute()
        {
            // Get config from selected Net Manage device
            var ethDevice = _connectionDevicesController.SelectedDevice as NetworkCpuViewModel;
            if (ethDevice != null)
            {
                // Create a temporary network device to store current selected device info in order to keep this one unchanged.
                var tmpDevice = new NetworkCpuViewModel { MacAddress = ethDevice.MacAddress, NetworkName = ethDevice.NetworkName, IpAllocationMode = ethDevice.IpAllocationMode, IpAddress = ethDevice.IpAddress, SubnetMask = ethDevice.SubnetMask, GatewayAddress = ethDevice.GatewayAddress };

                // The dialog receives a copy of the address settings, so edits made there leave
                // the selected device unchanged; this controller is passed along with the copy.
                _connectionDevicesController.AttachedView.DisplayIpAddressConfiguration(this, tmpDevice);
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// The null check covers a constructor that failed before CoreEntry was created.
        /// </summary>
        public void Dispose()
        {
            if (_coreEntry != null)
            {
                _coreEntry.StopListening();
                _coreEntry.Dispose();
            }
        }
        #endregion
    }
}
