namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    using System.ComponentModel;

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
    using JaldeMex.Automation.SoMachineBasic.Business.Resources;
    using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
    using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;

    /// <summary>
    /// EthernetViewModel is the ViewModel of EthernetEntity
    /// </summary>
    public class EthernetViewModel : DirtyViewModelBase, IDataErrorInfo, IDirtyViewModel, IReleaseEvent
    {
        /// <summary>
        /// The source of the EthernetViewModel
        /// </summary>
        private readonly EthernetEntity _source;

        /// <summary>
        /// The cpu
        /// </summary>
        private readonly CpuDeviceObject _cpu;

        /// <summary>
        /// The interface name
        /// </summary>
        private string _interfaceName;

        /// <summary>
        /// The network name
        /// </summary>
        private string _networkName;

        /// <summary>
        /// The ip allocation mode
        /// </summary>
        private IpAllocationModes _ipAllocationMode;

        /// <summary>
        /// The address
        /// </summary>
        private string _address;

        /// <summary>
        /// The subnet mask
        /// </summary>
        private string _subnetMask;

        /// <summary>
        /// The gateway address
        /// </summary>
        private string _gatewayAddress;

        /// <summary>
        /// The transfert rate
        /// </summary>
        private TransfertRates _transfertRate;

        /// <summary>
        /// The ethernet protocol
        /// </summary>
        private EthernetProtocols _ethernetProtocol = EthernetProtocols.Ethernet;

        /// <summary>
        /// The programming protocol enabled
        /// </summary>
        private bool _programmingProtocolEnabled;

        /// <summary>
        /// The ethernet ip adapter enabled
        /// </summary>
        private bool _ethernetIpAdapterEnabled;

        /// <summary>
        /// The modbus server enabled
        /// </summary>
        private bool _modbusServerEnabled;

        /// <summary>
        ///  The AutoDiscoveryProtocolEnabled
        /// </summary>
        private bool _autoDiscoveryProtocolEnabled;

        /// <summary>
        /// Initializes a new instance of the <see cref="EthernetViewModel" /> class.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="cpu">The cpu</param>
        public EthernetViewModel(EthernetEntity source, CpuDeviceObject cpu)
        {
            // Subscribes to the entity and to its EthernetIpEntity and ModbusTcpSlave children, so
            // all three must be non-null when the view model is built.
            _source = source;
            _cpu = cpu;
            // Only this subscription is removed in UnsubscribeEvent; the two child subscriptions
            // stay attached after release.
            _source.PropertyChanged += OnSourcePropertyChanged;
            _source.EthernetIpEntity.PropertyChanged += OnEthernetIpEntityPropertyChanged;
            _source.ModbusTcpSlave.PropertyChanged += OnModbusTcpSlavePropertyChanged;

            // Loads every field from the source through the property setters and then marks the
            // view model clean, so it starts with no pending edits.
            CleanCurrentViewModel();
        }

        /// <summary>
        /// Gets the source.
        /// </summary>
        /// <value>The source.</value>
        public EthernetEntity Source
        {
            get { return _source; }
        }

        /// <summary>
        /// Gets or sets the name of the interface.
        /// </summary>
        /// <value>The name of the interface.</value>
        public string InterfaceName
        {
            get
            {
                return _interfaceName;
            }

            set
            {
                _interfaceName = value;
                OnPropertyChanged("InterfaceName");
            }
        }

        /// <summary>
        /// Gets or sets the name of the network.
        /// </summary>
        /// <value>The name of the network.</value>
        public string NetworkName
        {
            get
            {
                return _networkName;
            }

            set
            {
                _networkName = value;
                OnPropertyChanged("NetworkName");
            }
        }

        /// <summary>
        /// Gets or sets the ip allocation mode.
        /// </summary>
        /// <value>The ip allocation mode.</value>
        public IpAllocationModes IpAllocationMode
        {
            get
            {
                return _ipAllocationMode;
            }

            set
            {
                _ipAllocationMode = value;
                OnPropertyChanged("IpAllocationMode");
                // The address, mask, gateway and network name are validated only in certain
                // allocation modes, so their error state is refreshed whenever the mode changes.
                OnCleanPropertyChanged("IpAddress");
                OnCleanPropertyChanged("SubnetMask");
                OnCleanPropertyChanged("GatewayAddress");
                OnCleanPropertyChanged("NetworkName");
            }
        }

        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        /// <value>The address.</value>
        public string IpAddress
        {
            get
            {
                return _address;
            }

            set
            {
                // Stays 0 when there was no previous address or its first octet is not a number,
                // so the first numeric octet entered always counts as a change.
                int oldIPValue = 0;
                if (!string.IsNullOrEmpty(_address))
                {
                    if (!int.TryParse(_address.Split('.')[0], out oldIPValue))
                    {
                        oldIPValue = 0;
                    }
                }

                // A null value makes the Split below throw, so the setter expects a non-null
                // string.
                _address = value;
                int ipValue;
                if (int.TryParse(_address.Split('.')[0], out ipValue) && oldIPValue != ipValue)
                {
                    if (ipValue >= 1 && ipValue < 128)
                    {
                        // The backing field is set directly, so no separate mask notification
                        // comes from here; the clean notification below refreshes it.
                        _subnetMask = "255.0.0.0";
                    }
                    else if (ipValue >= 128 && ipValue < 192)
                    {
                        _subnetMask = "255.255.0.0";
                    }
                    else if (ipValue >= 192 && ipValue < 224)
                    {
                        _subnetMask = "255.255.255.0";
                    }
                }

                // The mask and gateway are checked against the address, so their errors must be
                // re-evaluated after it changes.
                OnPropertyChanged("IpAddress");
                OnCleanPropertyChanged("SubnetMask");
                OnCleanPropertyChanged("GatewayAddress");
            }
        }

        /// <summary>
        /// Gets or sets the subnet mask.
        /// </summary>
        /// <value>The subnet mask.</value>
        public string SubnetMask
        {
            get
            {
                return _subnetMask;
            }

            set
            {
                _subnetMask = value;
                // Raising IpAddress, not SubnetMask, as the change marks the edit through the
                // address, whose validation also uses the mask; the mask and gateway are then
                // refreshed without being reported as changes.
                OnPropertyChanged("IpAddress");
                OnCleanPropertyChanged("SubnetMask");
                OnCleanPropertyChanged("GatewayAddress");
            }
        }

        /// <summary>
        /// Gets or sets the gateway address.
        /// </summary>
        /// <value>The gateway address.</value>
        public string GatewayAddress
        {
            get
            {
                return _gatewayAddress;
            }

            set
            {
                _gatewayAddress = value;
                OnPropertyChanged("GatewayAddress");
            }
        }

        /// <summary>
        /// Gets or sets the transfert rate.
        /// </summary>
        /// <value>The transfert rate.</value>
        public TransfertRates TransfertRate
        {
            get
            {
                return _transfertRate;
            }

            set
            {
                _transfertRate = value;
                OnPropertyChanged("TransfertRate");
            }
        }

        /// <summary>
        /// Gets or sets the ethernet protocol.
        /// </summary>
        /// <value>The ethernet protocol.</value>
        public EthernetProtocols EthernetProtocol
        {
            get
            {
                return _ethernetProtocol;
            }

            set
            {
                _ethernetProtocol = value;
                OnPropertyChanged("EthernetProtocol");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [programming protocol enabled].
        /// </summary>
        /// <value><c>true</c> if [programming protocol enabled]; otherwise, <c>false</c>.</value>
        public bool ProgrammingProtocolEnabled
        {
            get
            {
                return _programmingProtocolEnabled;
            }

            set
            {
                _programmingProtocolEnabled = value;
                OnPropertyChanged("ProgrammingProtocolEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [ethernet ip adapter enabled].
        /// </summary>
        /// <value><c>true</c> if [ethernet ip adapter enabled]; otherwise, <c>false</c>.</value>
        public bool EthernetIpAdapterEnabled
        {
            get
            {
                return _ethernetIpAdapterEnabled;
            }

            set
            {
                _ethernetIpAdapterEnabled = value;
                OnPropertyChanged("EthernetIpAdapterEnabled");
                // WarnEipEnabled depends on this flag, so bindings to it must be told to re-read
                // it.
                OnPropertyChanged("WarnEipEnabled");
            }
        }

        /// <summary>
        /// Gets a value indicating whether [warn EIP enabled].
        /// </summary>
        /// <value><c>true</c> if [warn EIP enabled]; otherwise, <c>false</c>.</value>
        public bool WarnEipEnabled
        {
            get
            {
                // True when the EtherNet/IP configuration is enabled while the adapter on this
                // port is switched off.
                return (!EthernetIpAdapterEnabled) && _source.EthernetIpEntity.EthernetIpEnabled;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [modbus server enabled].
        /// </summary>
        /// <value><c>true</c> if [modbus server enabled]; otherwise, <c>false</c>.</value>
        public bool ModbusServerEnabled
        {
            get
            {
                return _modbusServerEnabled;
            }

            set
            {
                _modbusServerEnabled = value;
                OnPropertyChanged("ModbusServerEnabled");
                // WarnMbsEnabled depends on this flag, so bindings to it must be told to re-read
                // it.
                OnPropertyChanged("WarnMbsEnabled");
            }
        }

        /// <summary>
        /// Gets a value indicating whether [warn MBS enabled].
        /// </summary>
        /// <value><c>true</c> if [warn MBS enabled]; otherwise, <c>false</c>.</value>
        public bool WarnMbsEnabled
        {
            get
            {
                // True when the Modbus server configuration is enabled while the server on this
                // port is switched off.
                return (!ModbusServerEnabled) && _source.ModbusTcpSlave.ModbusServerEnabled;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [auto discovery protocol enabled].
        /// </summary>
        /// <value><c>true</c> if [auto discovery protocol enabled]; otherwise, <c>false</c>.</value>
        public bool AutoDiscoveryProtocolEnabled
        {
            get
            {
                return _autoDiscoveryProtocolEnabled;
            }

            set
            {
                _autoDiscoveryProtocolEnabled = value;
                OnPropertyChanged("AutoDiscoveryProtocolEnabled");
            }
        }

        /// <summary>
        /// Gets a value indicating whether IsXintuCpu for ETH1
        /// </summary>
        public bool IsXintuCpu
        {
            get
            {
                return CatalogHelper.IsXintuCpu(_cpu.Reference);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the view model is deep dirty.
        /// Deep dirty means that an object contained in this view model is dirty.
        /// </summary>
        /// <value><c>true</c> if the instance is Deep dirty;otherwise, <c>false</c>.</value>
        public bool DeepDirty
        {
            get
            {
                return Dirty;
            }
        }

        /// <summary>
        /// Saves the current view model into its source.
        /// </summary>
        public void SaveCurrentViewModel()
        {
            // An invalid edit is never written back; the view model stays dirty and keeps the
            // user's input.
            if (IsValid)
            {
                // Each value is normalised before it is saved, and the displayed value is
                // refreshed so the screen shows what is actually stored.
                _address = IpAddressHelper.RemoveUnwantedZeroOnIpAddressString(_address);
                OnCleanPropertyChanged("IpAddress");
                _subnetMask = IpAddressHelper.RemoveUnwantedZeroOnIpAddressString(_subnetMask);
                OnCleanPropertyChanged("SubnetMask");
                _gatewayAddress = IpAddressHelper.RemoveUnwantedZeroOnIpAddressString(_gatewayAddress);
                OnCleanPropertyChanged("GatewayAddress");

                _source.EthernetProtocol = _ethernetProtocol;
                _source.SubnetMask = _subnetMask;
                _source.GatewayAddress = _gatewayAddress;
                _source.InterfaceName = _interfaceName;
                _source.IpAddress = _address;
                _source.IpAllocationMode = _ipAllocationMode;
                _source.NetworkName = _networkName;
                _source.SubnetMask = _subnetMask;               
                _source.TransfertRate = _transfertRate;
                _source.ProgrammingProtocolEnabled = _programmingProtocolEnabled;
                _source.EthernetIpAdapterEnabled = _ethernetIpAdapterEnabled;
                _source.ModbusServerEnabled = _modbusServerEnabled;
                _source.AutoDiscoveryProtocolEnabled = _autoDiscoveryProtocolEnabled;

                SetClean();
            }
        }

        /// <summary>
        /// Cleans the current view model from its source.
        /// </summary>
        public void CleanCurrentViewModel()
        {
            // SubnetMask is set before IpAddress because the IpAddress setter may overwrite the
            // mask from the address class. It is set again after IpAddress so the source's own
            // mask is the one that remains.
            EthernetProtocol = _source.EthernetProtocol;
            SubnetMask = _source.SubnetMask;
            GatewayAddress = _source.GatewayAddress;
            InterfaceName = _source.InterfaceName;
            IpAddress = _source.IpAddress;
            IpAllocationMode = _source.IpAllocationMode;
            NetworkName = _source.NetworkName;
            SubnetMask = _source.SubnetMask;
            TransfertRate = _source.TransfertRate;
            ProgrammingProtocolEnabled = _source.ProgrammingProtocolEnabled;
            EthernetIpAdapterEnabled = _source.EthernetIpAdapterEnabled;
            ModbusServerEnabled = _source.ModbusServerEnabled;
            AutoDiscoveryProtocolEnabled = _source.AutoDiscoveryProtocolEnabled;

            // This runs after the setters because each of them marks the view model dirty.
            SetClean();
        }

        /// <summary>
        /// Gets whether this instance is valid.
        /// </summary>
        /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
        public bool IsValid
        {
            get
            {
                return string.IsNullOrEmpty(Error);
            }
        }

        /// <summary>
        /// Handler of <see cref="PropertyChangedEventHandler"/> for <see cref="_source"/>
        /// </summary>
        /// <param name="sender">EthernetEntity that raise the event.</param>
        /// <param name="e">Information about PropertyChanged event.</param>
        private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            EthernetEntity ethernetEntity = sender as EthernetEntity;
            if (ethernetEntity == null)
            {
                return;
            }

            // Only these two flags are copied from the entity; any other entity change is not
            // reflected here until CleanCurrentViewModel runs.
            if (e.PropertyName.Equals("ModbusServerEnabled"))
            {
                ModbusServerEnabled = ethernetEntity.ModbusServerEnabled;
            }
            else if (e.PropertyName.Equals("EthernetIpAdapterEnabled"))
            {
                EthernetIpAdapterEnabled = ethernetEntity.EthernetIpAdapterEnabled;
            }

            // The Changed Properties have no effect on the Viemodel
            SetClean();
        }

        /// <summary>
        /// Handler of <see cref="PropertyChangedEventHandler"/> for <see cref="_source.EthernetIpEntity"/>
        /// </summary>
        /// <param name="sender">EthernetIpEntity that raise the event.</param>
        /// <param name="e">Information about PropertyChanged event.</param>
        private void OnEthernetIpEntityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "EthernetIpEnabled")
            {
                OnPropertyChanged("WarnEipEnabled");
            }
        }

        /// <summary>
        /// Handler of <see cref="PropertyChangedEventHandler"/> for <see cref="_source.ModbusTcpSlave"/>
        /// </summary>
        /// <param name="sender">ModbusTcpSlave that raise the event.</param>
        /// <param name="e">Information about PropertyChanged event.</param>
        private void OnModbusTcpSlavePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ModbusServerEnabled")
            {
                OnPropertyChanged("WarnMbsEnabled");
            }
        }

        #region Implementation of IDataErrorInfo

        /// <summary>
        /// Gets the error message for the property with the given name.
        /// </summary>
        /// <param name="columnName">Property name.</param>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "NetworkName":
                        System.Text.RegularExpressions.Regex regexNetworkName = new System.Text.RegularExpressions.Regex("^[a-zA-Z0-9_]+$");
                        // The device name is required and restricted to letters, digits and
                        // underscores only in Bootp mode; in other modes any name passes.
                        if (string.IsNullOrEmpty(NetworkName) && IpAllocationMode == IpAllocationModes.Bootp)
                        {
                            return LocalizationResources.EthernetConfDeviceNameEmpty;
                        }

                        // A null name outside Bootp mode would make IsMatch throw, because this
                        // check runs before the mode test.
                        if ((!regexNetworkName.IsMatch(NetworkName)) && IpAllocationMode == IpAllocationModes.Bootp)
                        {
                            return string.Format(LocalizationResources.EthernetConfBadDeviceName, NetworkName);
                        }

                        return string.Empty;
                    case "IpAddress":
                        if (IpAllocationMode == IpAllocationModes.Static)
                        {
                            string errorMessage = IpAddressHelper.GetErrorOnIpAddress(IpAddress, true);

                            // The address-and-mask pair is checked only once the address and the
                            // mask are each well formed on their own, so the user sees a single
                            // error at a time.
                            if (string.IsNullOrEmpty(errorMessage)
                                &&
                                string.IsNullOrEmpty(IpAddressHelper.GetErrorOnIpAddress(SubnetMask, true)))
                            {
                                errorMessage = IpAddressHelper.GetErrorOnIpAddressAndSubnetMask(IpAddress, SubnetMask);
                            }

                            return errorMessage;
                        }

                        return string.Empty;
                    case "SubnetMask":
                        // Mask errors are reported only after the address itself is valid.
                        if (IpAllocationMode == IpAllocationModes.Static && string.IsNullOrEmpty(this["IpAddress"]))
                        {
                            string errorMessage = IpAddressHelper.GetErrorOnSubnetMask(IpAddress, SubnetMask);

                            if (string.IsNullOrEmpty(errorMessage))
                            {
                                errorMessage = IpAddressHelper.GetErrorOnIpAddressAndSubnetMask(IpAddress, SubnetMask);
                            }

                            return errorMessage;
                        }

                        return string.Empty;
                    case "GatewayAddress":
                        // Gateway errors are reported only when both the address and the mask are
                        // free of errors, since the gateway check needs both of them.
                        if (IpAllocationMode == IpAllocationModes.Static && string.IsNullOrEmpty(this["IpAddress"])
                            && string.IsNullOrEmpty(this["SubnetMask"]))
                        {
                            string errorMessage = IpAddressHelper.GetErrorOnIpAddress(GatewayAddress, true);

                            if (string.IsNullOrEmpty(errorMessage))
                            {
                                errorMessage = IpAddressHelper.GetErrorOnGatewayAddress(IpAddress, GatewayAddress, SubnetMask);
                            }

                            if (string.IsNullOrEmpty(errorMessage))
                            {
                               errorMessage = IpAddressHelper.GetErrorOnIpAddressAndSubnetMask(GatewayAddress, SubnetMask);
                            }

                            return errorMessage;
                        }

                        return string.Empty;
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets an error message indicating what is wrong with this object.
        /// </summary>
        public string Error
        {
            get
            {
                // The property errors are concatenated, so the result is empty only when every
                // check passes; IsValid relies on this.
                return this["NetworkName"] + this["IpAddress"] + this["GatewayAddress"] + this["SubnetMask"];
            }
        }
        #endregion

        /// <summary>
        /// Releases event
        /// </summary>
        public void UnsubscribeEvent()
        {
            // Only the entity subscription is removed here.
            if (_source != null)
            {
                _source.PropertyChanged -= OnSourcePropertyChanged;
            }
        }
    }
}
