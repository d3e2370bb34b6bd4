/*
 * Keeps the Ethernet device list of the connection view in step with the fixed IP address set on
 * the current project's CPU. The constructor and each project load attach to the CPU's Ethernet
 * configuration and then recompute the flags. The start of a project load detaches, so the old
 * project's configuration no longer triggers updates. A change of the address or of the allocation
 * mode recomputes too: stale flags are cleared, then the device of the address is flagged or
 * added.
 */
using System.ComponentModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel;
using JaldeMex.Automation.SoMachineBasic.Entities.Events;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection
{
    /// <summary>
    /// Keeps the IP address configured for the project's controller among the Ethernet devices: the
    /// device of that address is flagged IsConfigured, every other device is not.
    /// </summary>
    public class ConfiguredIpAddressController : BaseController<IModuleCommissioningView>
    {
        #region Fields

        private readonly ConnectionDevicesController _connectionDevicesController;
        /// <summary>
        /// The Ethernet configuration listened to; null when there is no project or CPU, and
        /// between project loading and loaded.
        /// </summary>
        private EthernetEntity _ethernetConfiguration;

        #endregion

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfiguredIpAddressController"/> class.
        /// </summary>
        public ConfiguredIpAddressController(ConnectionDevicesController connectionDevicesController)
        {
            _connectionDevicesController = connectionDevicesController;

            // Subscribe must run first, because UpdateConfiguredIpAddress reads the configuration
            // that Subscribe stores.
            Subscribe();
            UpdateConfiguredIpAddress();
        }

        #endregion

        #region Methods

        protected override void OnCurrentProjectLoading(object sender, ProjectLoadedEventArgs e)
        {
            base.OnCurrentProjectLoading(sender, e);
            // Detaching here stops the outgoing project's configuration from calling back while
            // the new project loads.
            Unsubscribe();
        }

        protected override void OnCurrentProjectLoaded(object sender, ProjectLoadedEventArgs args)
        {
            base.OnCurrentProjectLoaded(sender, args);

            Subscribe();
            UpdateConfiguredIpAddress();
        }

        private void EthernetConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two properties decide the configured address.
            if (e.PropertyName == "IpAddress" || e.PropertyName == "IpAllocationMode")
            {
                UpdateConfiguredIpAddress();
            }
        }

        /// <summary>
        /// Flags the device of the configured fixed address (creating it when it isn't listed) and clears
        /// the flag of the others.
        /// </summary>
        private void UpdateConfiguredIpAddress()
        {
            // The address stays null unless the mode is Fixe and an address is set; with a
            // non-fixed mode every flag is cleared below and nothing is added.
            string configuredAddress = null;
            if (_ethernetConfiguration != null
                && _ethernetConfiguration.IpAllocationMode == IpAllocationModes.Fixe
                && !string.IsNullOrEmpty(_ethernetConfiguration.IpAddress))
            {
                configuredAddress = _ethernetConfiguration.IpAddress;
            }

            var ethernetDevices = _connectionDevicesController.ConnectionViewModel.DevicesViewModel.EthernetDevices;
            // The filter is copied before flags change; a device already at the configured address
            // keeps its flag, so it is not cleared and set again.
            foreach (var device in ethernetDevices.Where(d => d.IsConfigured && d.IpAddress != configuredAddress).ToList())
            {
                device.IsConfigured = false;
            }

            if (configuredAddress == null)
            {
                return;
            }

            // A configured address with no listed device gets a new entry, already flagged.
            var configuredDevice = _connectionDevicesController.GetEthernetDevice(configuredAddress);
            if (configuredDevice == null)
            {
                _connectionDevicesController.AddEthernetDevice(new NetworkCpuViewModel { IsConfigured = true, IpAddress = configuredAddress });
            }
            else
            {
                configuredDevice.IsConfigured = true;
            }
        }

        private void Subscribe()
        {
            var project = CurrentProject;
            // With no project or no CPU there is nothing to listen to.
            _ethernetConfiguration = project == null || project.HardwareConfiguration.Plc.Cpu == null
                ? null
                : project.HardwareConfiguration.Plc.Cpu.EthernetConfiguration;
            if (_ethernetConfiguration != null)
            {
                _ethernetConfiguration.PropertyChanged += EthernetConfigurationPropertyChanged;
            }
        }

        private void Unsubscribe()
        {
            if (_ethernetConfiguration != null)
            {
                _ethernetConfiguration.PropertyChanged -= EthernetConfigurationPropertyChanged;
                _ethernetConfiguration = null;
            }
        }

        #endregion
    }
}
