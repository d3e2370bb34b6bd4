/*
 * Holds a connected device's editable network settings for data binding and validates them through
 * IDataErrorInfo. Each Fixed* setter copies a new value into its working counterpart, so assigning
 * the Fixed* values seeds what the user edits. The allocation mode decides which checks run: DHCP
 * checks only the device name, while Static checks address, mask and gateway in a cascade where a
 * later field is checked only once the earlier ones pass. Because those checks depend on each
 * other, changing any of the three addresses raises notifications for all three so bound views
 * re-query their errors.
 */
using System;
using System.Text.RegularExpressions;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Objects;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel
{
    public class NetworkDeviceViewModel : ConnectedDeviceViewModel, IDataErrorInfo
    {
        private String _ipAddress;

        private String _readReference;
        private String _fwVersion;

        private String _dhcpState;

        private Boolean _isBlinking;

        /// <summary>
        /// Copies a changed value into IpAddress, whose setter notifies the address, mask and
        /// gateway bindings.
        /// </summary>
        public string FixedIpAddress
        {
            get { return _fixedIpAddress; }
            set
            {
                if (_fixedIpAddress != value)
                {
                    _fixedIpAddress = value;
                    IpAddress = value;
                }
                // ExposedName reads FixedIpAddress directly, so it is notified here. This runs for
                // any non-empty value, even one equal to the current value.
                if (!String.IsNullOrEmpty(value))
                {
                    OnPropertyChanged("ExposedName");
                }
            }
        }

        public bool SaveSettings
        {
            get { return _saveSettings; }
            set
            {
                if (_saveSettings != value)
                {
                    _saveSettings = value;
                    OnPropertyChanged("SaveSettings");
                }
            }
        }

        /// <summary>
        /// Seeds MacAddress, which raises no change notification of its own.
        /// </summary>
        public String FixedMacAddress
        {
            get { return _fixedMacAddress; }
            set
            {
                if (_fixedMacAddress != value)
                {
                    _fixedMacAddress = value;
                    MacAddress = value;
                }
            }
        }
        public String FixedNetbiosName { get; set; }
        public String FixedRemoteCommunicationAccess { get; set; }
        private string _connectionNetworkName;

        /// <summary>
        /// Seeds ConnectionNetworkName through its property so its notification fires.
        /// </summary>
        public String FixedConnectionNetworkName
        {
            get { return _fixedConnectionNetworkName; }
            set
            {
                if (_fixedConnectionNetworkName != value)
                {
                    _fixedConnectionNetworkName = value;
                    ConnectionNetworkName = value;
                }
            }
        }

        private IpAllocationModes _networkIpAllocationMode;

        /// <summary>
        /// Assigns through the NetworkIpAllocationMode property rather than its field, so seeding
        /// the mode also recomputes name editability and re-notifies the dependent bindings.
        /// </summary>
        public IpAllocationModes FixedNetworkIpAllocationMode
        {
            get { return _fixedNetworkIpAllocationMode; }
            set
            {
                if (_fixedNetworkIpAllocationMode != value)
                {
                    _fixedNetworkIpAllocationMode = value;
                    NetworkIpAllocationMode = value;
                }
            }
        }

        private String _networkSubnetMask;

        public String FixedNetworkSubnetMask
        {
            get { return _fixedNetworkSubnetMask; }
            set
            {
                if (_fixedNetworkSubnetMask != value)
                {
                    _fixedNetworkSubnetMask = value;
                    NetworkSubnetMask = value;
                }
            }
        }

        private String _networkGatewayAddress;

        public String FixedNetworkGatewayAddress
        {
            get { return _fixedNetworkGatewayAddress; }
            set
            {
                if (_fixedNetworkGatewayAddress != value)
                {
                    _fixedNetworkGatewayAddress = value;
                    NetworkGatewayAddress = value;
                }
            }
        }

        private String _fixedMacAddress;
        private String _fixedIpAddress;
        private String _fixedConnectionNetworkName;
        private IpAllocationModes _fixedNetworkIpAllocationMode;
        private String _fixedNetworkSubnetMask;
        private String _fixedNetworkGatewayAddress;
        /// <summary>
        /// Written directly by the NetworkIpAllocationMode setter as well as through its own
        /// property.
        /// </summary>
        private Boolean _networkNameModificationAllowed;
        private Boolean _saveSettings;

        /// <summary>
        /// NetworkNameModificationAllowed
        /// </summary>
        public Boolean NetworkNameModificationAllowed
        {
            get { return _networkNameModificationAllowed; }
            set
            {
                if (_networkNameModificationAllowed != value)
                {
                    _networkNameModificationAllowed = value;
                    OnPropertyChanged("NetworkNameModificationAllowed");
                }
            }
        }

        /// <summary>
        /// The mode decides whether the device name can be edited and which indexer checks are
        /// active. A change is therefore followed by notifications for every property whose
        /// validation depends on it.
        /// </summary>
        public IpAllocationModes NetworkIpAllocationMode
        {
            get { return _networkIpAllocationMode; }
            set
            {
                if (_networkIpAllocationMode != value)
                {
                    _networkIpAllocationMode = value;

                    if (_networkIpAllocationMode == IpAllocationModes.DHCP)
                    {
                        // The field is written instead of the property, so no notification fires
                        // here. The OnCleanPropertyChanged call below raises it once for either
                        // branch.
                        _networkNameModificationAllowed = true;
                    }
                    else
                    {
                        _networkNameModificationAllowed = false;

                        if (_networkIpAllocationMode == IpAllocationModes.Static)
                        {
                            NetworkGatewayAddress = NetworkGatewayAddress;
                            NetworkSubnetMask = NetworkSubnetMask;
                            IpAddress = IpAddress;
                        }
                    }

                    // The indexer turns the name, address, mask and gateway checks on or off by
                    // mode. Re-notifying them all makes errors appear or clear without further
                    // edits: switching from DHCP to Static makes an invalid IpAddress show its
                    // error at once.
                    OnPropertyChanged("NetworkIpAllocationMode");
                    OnCleanPropertyChanged("NetworkNameModificationAllowed");
                    OnCleanPropertyChanged("IpAddress");
                    OnCleanPropertyChanged("NetworkGatewayAddress");
                    OnCleanPropertyChanged("NetworkSubnetMask");
                    OnCleanPropertyChanged("ConnectionNetworkName");
                }
            }
        }

        /// <summary>
        /// ConnectionNetworkName
        /// </summary>
        public string ConnectionNetworkName
        {
            get { return _connectionNetworkName; }
            set
            {
                if (_connectionNetworkName != value)
                {
                    _connectionNetworkName = value;
                    OnPropertyChanged("ConnectionNetworkName");
                }
            }
        }

        /// <summary>
        /// NetworkGatewayAddress
        /// </summary>
        public String NetworkGatewayAddress
        {
            get { return _networkGatewayAddress; }
            set
            {
                // All three addresses are notified because the subnet mask check is skipped while
                // IpAddress has an error, and the gateway check while either of the other two has
                // one. A change to one address can therefore change the error shown on another.
                if (_networkGatewayAddress != value)
                {
                    _networkGatewayAddress = value;
                    OnPropertyChanged("IpAddress");
                    OnCleanPropertyChanged("NetworkSubnetMask");
                    OnPropertyChanged("NetworkGatewayAddress");
                }
            }
        }

        /// <summary>
        /// NetworkSubnetMask
        /// </summary>
        public String NetworkSubnetMask
        {
            get { return _networkSubnetMask; }
            set
            {
                // Notifies all three addresses for the same reason as the gateway setter, since
                // the mask takes part in both the address and the gateway checks.
                if (_networkSubnetMask != value)
                {
                    _networkSubnetMask = value;
                    OnPropertyChanged("IpAddress");
                    OnCleanPropertyChanged("NetworkSubnetMask");
                    OnPropertyChanged("NetworkGatewayAddress");
                }
            }
        }

        public Boolean IsBlinking
        {
            get { return _isBlinking; }
            set
            {
                if (_isBlinking != value)
                {
                    _isBlinking = value;
                    OnPropertyChanged("IsBlinking");
                }
            }
        }

        /// <summary>
        /// Read Reference
        /// </summary>
        public String ReadReference
        {
            get { return _readReference; }
            set
            {
                // Mirrors the value read from the device into Reference and raises that
                // notification here as well.
                if (_readReference != value)
                {
                    _readReference = value;
                    OnPropertyChanged("ReadReference");
                    Reference = value;
                    OnPropertyChanged("Reference");
                }
            }
        }

        /// <summary>
        /// Fw Version
        /// </summary>
        public String FwVersion
        {
            get { return _fwVersion; }
            set
            {
                if (_fwVersion != value)
                {
                    _fwVersion = value;
                    // Every uppercase 'V' is removed before parsing, so "V1.2.3" becomes "1.2.3".
                    // The replace is case-sensitive, so a lowercase 'v' is kept.
                    FirmwareVersion = new FirmwareVersion( _fwVersion.Replace("V", string.Empty) );
                    OnPropertyChanged("FwVersion");
                }
            }
        }

        /// <summary>
        /// IpAddress
        /// </summary>
        public String IpAddress
        {
            get { return _ipAddress; }
            set
            {
                // Notifies the mask and gateway too, because their checks depend on this address
                // and only run once it is error-free.
                if (_ipAddress != value)
                {
                    _ipAddress = value;
                    OnPropertyChanged("IpAddress");
                    OnCleanPropertyChanged("NetworkSubnetMask");
                    OnPropertyChanged("NetworkGatewayAddress");
                }
            }
        }

        /// <summary>
        /// Dhcp State
        /// </summary>
        public String DhcpState
        {
            get { return _dhcpState; }
            set
            {
                if (_dhcpState != value)
                {
                    _dhcpState = value;
                    OnPropertyChanged("DhcpState");
                }
            }
        }

        /// <summary>
        /// Raises no change notification, so bindings are not refreshed when FixedMacAddress or a
        /// caller changes it.
        /// </summary>
        public String MacAddress { get; set; }

        /// <summary>
        /// Shows FixedIpAddress rather than the edited IpAddress, so it keeps the value the device
        /// was seeded with while the user edits.
        /// </summary>
        public string ExposedName
        {
            get { return FixedIpAddress; }
        }

        public void SaveAdvancedViewModel()
        {
        }

        /// <summary>
        /// Calls the base implementation directly, so an override of OnPropertyChanged in a derived
        /// type does not run for these notifications.
        /// </summary>
        protected void OnCleanPropertyChanged(String propertyName)
        {
            base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// True only when every check combined in Error returns null or empty.
        /// </summary>
        public bool IsNetworkDeviceValid
        {
            get { return string.IsNullOrEmpty(Error); }
        }


        public String Error
        {
            get
            {
                // String concatenation treats null as empty, so null helper results add nothing.
                // Any single non-empty message makes the whole result non-empty.
                return this["IpAddress"] + this["NetworkGatewayAddress"] + this["NetworkSubnetMask"] + this["ConnectionNetworkName"];
            }
        }

        public String this[String columnName]
        {
            get
            {
                switch (columnName)
                {
                    // Only checked under DHCP. The name must be non-empty and contain only ASCII
                    // letters, digits and underscores, so "Plc_01" passes while "Plc-01" or "Plc
                    // 01" fails.
                    case "ConnectionNetworkName":
                        if (NetworkIpAllocationMode != IpAllocationModes.DHCP)
                        {
                            break;
                        }
                        var regex = new Regex("^[a-zA-Z0-9_]+$");
                        if (string.IsNullOrEmpty(ConnectionNetworkName))
                        {
                            return LocalizationResources.EthernetConfDeviceNameEmpty;
                        }
                        if (!regex.IsMatch(ConnectionNetworkName))
                        {
                            return String.Format(LocalizationResources.EthernetConfBadDeviceName, ConnectionNetworkName);
                        }
                        break;
                    case "IpAddress":
                        if (NetworkIpAllocationMode != IpAllocationModes.Static)
                        {
                            break;
                        }
                        // Only active in Static mode. The address is checked on its own first. The
                        // combined address-and-mask check runs only when both values pass
                        // individually, so a malformed mask alone never yields an error for
                        // IpAddress.
                        var error = IpAddressHelper.GetErrorOnIpAddress(IpAddress, true);
                        if (string.IsNullOrEmpty(error)
                            && string.IsNullOrEmpty(IpAddressHelper.GetErrorOnIpAddress(NetworkSubnetMask, true)))
                        {
                            error = IpAddressHelper.GetErrorOnIpAddressAndSubnetMask(IpAddress, NetworkSubnetMask);
                        }
                        return error;
                    case "NetworkSubnetMask":
                        // Skipped while IpAddress has any error, so problems are reported one at a
                        // time, starting with the address.
                        if (NetworkIpAllocationMode != IpAllocationModes.Static || !string.IsNullOrEmpty(this["IpAddress"]))
                        {
                            break;
                        }
                        // The mask-specific check runs first, and the combined address-and-mask
                        // check runs only if it passes.
                        var mask = IpAddressHelper.GetErrorOnSubnetMask(IpAddress, NetworkSubnetMask);
                        if (string.IsNullOrEmpty(mask))
                        {
                            mask = IpAddressHelper.GetErrorOnIpAddressAndSubnetMask(IpAddress, NetworkSubnetMask);
                        }
                        return mask;
                    case "NetworkGatewayAddress":
                        // Runs only in Static mode and only after both IpAddress and
                        // NetworkSubnetMask are error-free. Each evaluation re-runs those cases
                        // through the indexer.
                        if (NetworkIpAllocationMode != IpAllocationModes.Static
                            || !string.IsNullOrEmpty(this["IpAddress"])
                            || !string.IsNullOrEmpty(this["NetworkSubnetMask"]))
                        {
                            break;
                        }
                        // Three checks run in order, each only if the previous one returned null
                        // or empty: the gateway as an address, the gateway against the device
                        // address and mask, then the gateway with the mask. The first error found
                        // is returned.
                        var gateway = IpAddressHelper.GetErrorOnIpAddress(NetworkGatewayAddress, true);
                        if (string.IsNullOrEmpty(gateway))
                        {
                            gateway = IpAddressHelper.GetErrorOnGatewayAddress(IpAddress, NetworkGatewayAddress, NetworkSubnetMask);
                        }
                        if (string.IsNullOrEmpty(gateway))
                        {
                            gateway = IpAddressHelper.GetErrorOnIpAddressAndSubnetMask(NetworkGatewayAddress, NetworkSubnetMask);
                        }
                        return gateway;
                    default:
                        break;
                }

                // Reached for unknown column names and for any check the current mode switches
                // off.
                return string.Empty;
            }
        }
    }
}
