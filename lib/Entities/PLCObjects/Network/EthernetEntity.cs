using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network
{
    /// <summary>
    /// The Ethernet port of the controller: addressing and services.
    /// </summary>
    [Serializable]
    public class EthernetEntity : BaseEntity
    {
        private string _interfaceName;
        private string _networkName = "M221";
        private IpAllocationModes _ipAllocationMode;
        private string _ipAddress = "0.0.0.0";
        private string _subnetMask = "0.0.0.0";
        private string _gatewayAddress = "0.0.0.0";
        private TransfertRates _transfertRate;
        private EthernetProtocols _ethernetProtocol;
        private bool _programmingProtocolEnabled = true;
        private bool _autoDiscoveryProtocolEnabled = true;
        private bool _modbusServerEnabled;
        private bool _ethernetIpAdapterEnabled;
        private ModbusEntity _modbusTcpSlave = new ModbusEntity();
        private EthernetIpEntity _ethernetIpEntity = new EthernetIpEntity();

        /// <summary>
        /// Gets or sets the interface name.
        /// </summary>
        public string InterfaceName
        {
            get { return _interfaceName; }
            set
            {
                if (!Equals(_interfaceName, value))
                {
                    _interfaceName = value;
                    RaisePropertyChanged("InterfaceName");
                }
            }
        }

        /// <summary>
        /// Gets or sets the network (device) name.
        /// </summary>
        public string NetworkName
        {
            get { return _networkName; }
            set
            {
                if (!Equals(_networkName, value))
                {
                    _networkName = value;
                    RaisePropertyChanged("NetworkName");
                }
            }
        }

        /// <summary>
        /// Gets or sets how the port gets its address.
        /// </summary>
        public IpAllocationModes IpAllocationMode
        {
            get { return _ipAllocationMode; }
            set
            {
                if (_ipAllocationMode != value)
                {
                    _ipAllocationMode = value;
                    RaisePropertyChanged("IpAllocationMode");
                }
            }
        }

        /// <summary>
        /// Gets or sets the fixed IP address.
        /// </summary>
        public string IpAddress
        {
            get { return _ipAddress; }
            set
            {
                if (!Equals(_ipAddress, value))
                {
                    _ipAddress = value;
                    RaisePropertyChanged("IpAddress");
                }
            }
        }

        /// <summary>
        /// Gets or sets the subnet mask.
        /// </summary>
        public string SubnetMask
        {
            get { return _subnetMask; }
            set
            {
                if (!Equals(_subnetMask, value))
                {
                    _subnetMask = value;
                    RaisePropertyChanged("SubnetMask");
                }
            }
        }

        /// <summary>
        /// Gets or sets the gateway address.
        /// </summary>
        public string GatewayAddress
        {
            get { return _gatewayAddress; }
            set
            {
                if (!Equals(_gatewayAddress, value))
                {
                    _gatewayAddress = value;
                    RaisePropertyChanged("GatewayAddress");
                }
            }
        }

        /// <summary>
        /// Gets or sets the transfer rate.
        /// </summary>
        public TransfertRates TransfertRate
        {
            get { return _transfertRate; }
            set
            {
                if (_transfertRate != value)
                {
                    _transfertRate = value;
                    RaisePropertyChanged("TransfertRate");
                }
            }
        }

        /// <summary>
        /// Gets or sets the frame format.
        /// </summary>
        public EthernetProtocols EthernetProtocol
        {
            get { return _ethernetProtocol; }
            set
            {
                if (_ethernetProtocol != value)
                {
                    _ethernetProtocol = value;
                    RaisePropertyChanged("EthernetProtocol");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether programming over Ethernet is allowed.
        /// </summary>
        public bool ProgrammingProtocolEnabled
        {
            get { return _programmingProtocolEnabled; }
            set
            {
                if (_programmingProtocolEnabled != value)
                {
                    _programmingProtocolEnabled = value;
                    RaisePropertyChanged("ProgrammingProtocolEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the controller answers discovery.
        /// </summary>
        public bool AutoDiscoveryProtocolEnabled
        {
            get { return _autoDiscoveryProtocolEnabled; }
            set
            {
                if (_autoDiscoveryProtocolEnabled != value)
                {
                    _autoDiscoveryProtocolEnabled = value;
                    RaisePropertyChanged("AutoDiscoveryProtocolEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the Modbus TCP server runs.
        /// </summary>
        public bool ModbusServerEnabled
        {
            get { return _modbusServerEnabled; }
            set
            {
                if (_modbusServerEnabled != value)
                {
                    _modbusServerEnabled = value;
                    RaisePropertyChanged("ModbusServerEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the EtherNet/IP adapter runs.
        /// </summary>
        public bool EthernetIpAdapterEnabled
        {
            get { return _ethernetIpAdapterEnabled; }
            set
            {
                if (_ethernetIpAdapterEnabled != value)
                {
                    _ethernetIpAdapterEnabled = value;
                    RaisePropertyChanged("EthernetIpAdapterEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Modbus TCP settings.
        /// </summary>
        public ModbusEntity ModbusTcpSlave
        {
            get { return _modbusTcpSlave; }
            set
            {
                if (!Equals(_modbusTcpSlave, value))
                {
                    _modbusTcpSlave = value;
                    RaisePropertyChanged("ModbusTcpSlave");
                }
            }
        }

        /// <summary>
        /// Gets or sets the EtherNet/IP settings.
        /// </summary>
        public EthernetIpEntity EthernetIpEntity
        {
            get { return _ethernetIpEntity; }
            set
            {
                if (!Equals(_ethernetIpEntity, value))
                {
                    _ethernetIpEntity = value;
                    RaisePropertyChanged("EthernetIpEntity");
                }
            }
        }

        /// <summary>
        /// Takes the settings of another Ethernet port.
        /// </summary>
        public void Load(EthernetEntity source)
        {
            CopySerializedProperties(source);
        }

    }
}
