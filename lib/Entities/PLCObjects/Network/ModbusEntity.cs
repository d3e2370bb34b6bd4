using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network
{
    /// <summary>
    /// Modbus settings: Modbus TCP server and I/O scanner (its devices and objects) of the Ethernet
    /// port, or Modbus addressing of a serial line.
    /// </summary>
    [Serializable]
    public class ModbusEntity : IoScannerEntityBase
    {
        private bool _modbusServerEnabled;
        private bool _isIoScanner;
        private int? _unitId;
        private int _holdingRegister;
        private int _inputRegister;
        private string _ipMasterAddress;
        private int _slavePort = 502;
        private bool _useTimeout;
        private int _timeout;
        private int _slaveId = 1;
        private Addressing _addressing;
        private TransmissionMode _transmissionMode;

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
        /// Gets or sets whether the Modbus TCP I/O scanner runs.
        /// </summary>
        public bool IsIoScanner
        {
            get { return _isIoScanner; }
            set
            {
                if (_isIoScanner != value)
                {
                    _isIoScanner = value;
                    RaisePropertyChanged("IsIoScanner");
                }
            }
        }

        /// <summary>
        /// Gets or sets the unit id the server answers to (any when null).
        /// </summary>
        public int? UnitId
        {
            get { return _unitId; }
            set
            {
                if (!Equals(_unitId, value))
                {
                    _unitId = value;
                    RaisePropertyChanged("UnitId");
                }
            }
        }

        /// <summary>
        /// Gets or sets how many holding registers the Modbus server maps.
        /// </summary>
        public int HoldingRegister
        {
            get { return _holdingRegister; }
            set
            {
                if (_holdingRegister != value)
                {
                    _holdingRegister = value;
                    RaisePropertyChanged("HoldingRegister");
                }
            }
        }

        /// <summary>
        /// Gets or sets how many input registers the Modbus server maps.
        /// </summary>
        public int InputRegister
        {
            get { return _inputRegister; }
            set
            {
                if (_inputRegister != value)
                {
                    _inputRegister = value;
                    RaisePropertyChanged("InputRegister");
                }
            }
        }

        /// <summary>
        /// Gets or sets the address of the master allowed to connect.
        /// </summary>
        public string IpMasterAddress
        {
            get { return _ipMasterAddress; }
            set
            {
                if (!Equals(_ipMasterAddress, value))
                {
                    _ipMasterAddress = value;
                    RaisePropertyChanged("IpMasterAddress");
                }
            }
        }

        /// <summary>
        /// Gets or sets the port of the server.
        /// </summary>
        public int SlavePort
        {
            get { return _slavePort; }
            set
            {
                if (_slavePort != value)
                {
                    _slavePort = value;
                    RaisePropertyChanged("SlavePort");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the connection times out.
        /// </summary>
        public bool UseTimeout
        {
            get { return _useTimeout; }
            set
            {
                if (_useTimeout != value)
                {
                    _useTimeout = value;
                    RaisePropertyChanged("UseTimeout");
                }
            }
        }

        /// <summary>
        /// Gets or sets the connection timeout (s).
        /// </summary>
        public int Timeout
        {
            get { return _timeout; }
            set
            {
                if (_timeout != value)
                {
                    _timeout = value;
                    RaisePropertyChanged("Timeout");
                }
            }
        }

        /// <summary>
        /// Gets or sets the slave address on a serial line.
        /// </summary>
        public int SlaveId
        {
            get { return _slaveId; }
            set
            {
                if (_slaveId != value)
                {
                    _slaveId = value;
                    RaisePropertyChanged("SlaveId");
                }
            }
        }

        /// <summary>
        /// Gets or sets the addressing of the serial line (slave or master).
        /// </summary>
        public Addressing Addressing
        {
            get { return _addressing; }
            set
            {
                if (!Equals(_addressing, value))
                {
                    _addressing = value;
                    RaisePropertyChanged("Addressing");
                }
            }
        }

        /// <summary>
        /// Gets or sets the transmission mode of a serial line.
        /// </summary>
        public TransmissionMode TransmissionMode
        {
            get { return _transmissionMode; }
            set
            {
                if (_transmissionMode != value)
                {
                    _transmissionMode = value;
                    RaisePropertyChanged("TransmissionMode");
                }
            }
        }

        /// <summary>
        /// Gets whether the settings changed since they were last cleaned.
        /// </summary>
        [XmlIgnore]
        public bool Dirty
        {
            get { return IsDeepDirty(); }
        }

        /// <summary>
        /// Marks the settings unchanged.
        /// </summary>
        public void SetClean()
        {
            SetDeepClean();
        }

        /// <summary>
        /// Takes the settings of other Modbus settings (devices shared).
        /// </summary>
        public void Load(ModbusEntity source)
        {
            CopySerializedProperties(source);
        }

    }
}
