using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine
{
    /// <summary>
    /// A device scanned by an I/O scanner.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(Network.RemoteServer))]
    public class SerialLineIoScannerDeviceEntity : BaseEntity
    {
        private int _deviceId;
        private string _name;
        private string _deviceTypeName;
        private int _deviceTypeId;
        private IoScannerDeviceType _deviceGeneralType;
        private string _address;
        private string _slaveAddress = "1";
        private string _responseTime = "1000";
        private string _resetVariable;

        /// <summary>
        /// Creates a device without modules (used by the serializer).
        /// </summary>
        public SerialLineIoScannerDeviceEntity()
            : this(null)
        {
        }

        /// <summary>
        /// Creates a device with the given extension modules (a bus coupler's modules).
        /// </summary>
        public SerialLineIoScannerDeviceEntity(IEnumerable<ModuleExtensionObject> modulesExtensionObject)
        {
            ModulesExtensionObject = modulesExtensionObject == null
                ? new ObservableCollection<ModuleExtensionObject>()
                : new ObservableCollection<ModuleExtensionObject>(modulesExtensionObject);
        }

        /// <summary>
        /// Gets or sets the extension modules behind the device (bus couplers).
        /// </summary>
        public ObservableCollection<ModuleExtensionObject> ModulesExtensionObject { get; set; }

        /// <summary>
        /// Gets or sets the channels (requests) of the device.
        /// </summary>
        public ObservableCollection<SerialLineIoScannerChannelEntity> Channels { get; set; } = new ObservableCollection<SerialLineIoScannerChannelEntity>();

        /// <summary>
        /// Gets or sets the requests sent when the scanner starts.
        /// </summary>
        public ObservableCollection<SerialLineIoScannerInitRequestEntity> InitRequests { get; set; } = new ObservableCollection<SerialLineIoScannerInitRequestEntity>();

        /// <summary>
        /// Gets or sets the position of the device in the scanner.
        /// </summary>
        public int DeviceId
        {
            get { return _deviceId; }
            set
            {
                if (_deviceId != value)
                {
                    _deviceId = value;
                    RaisePropertyChanged("DeviceId");
                }
            }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (!Equals(_name, value))
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the device type.
        /// </summary>
        public string DeviceTypeName
        {
            get { return _deviceTypeName; }
            set
            {
                if (!Equals(_deviceTypeName, value))
                {
                    _deviceTypeName = value;
                    RaisePropertyChanged("DeviceTypeName");
                }
            }
        }

        /// <summary>
        /// Gets or sets the id of the device type.
        /// </summary>
        public int DeviceTypeId
        {
            get { return _deviceTypeId; }
            set
            {
                if (_deviceTypeId != value)
                {
                    _deviceTypeId = value;
                    RaisePropertyChanged("DeviceTypeId");
                }
            }
        }

        /// <summary>
        /// Gets or sets the kind of device.
        /// </summary>
        public IoScannerDeviceType DeviceGeneralType
        {
            get { return _deviceGeneralType; }
            set
            {
                if (_deviceGeneralType != value)
                {
                    _deviceGeneralType = value;
                    RaisePropertyChanged("DeviceGeneralType");
                }
            }
        }

        /// <summary>
        /// Gets or sets the address of the device (slave address or IP address).
        /// </summary>
        public string Address
        {
            get { return _address; }
            set
            {
                if (!Equals(_address, value))
                {
                    _address = value;
                    RaisePropertyChanged("Address");
                }
            }
        }

        /// <summary>
        /// Gets or sets the slave address (a Modbus address on a serial line, an IP address on Modbus TCP).
        /// </summary>
        public string SlaveAddress
        {
            get { return _slaveAddress; }
            set
            {
                if (_slaveAddress != value)
                {
                    _slaveAddress = value;
                    RaisePropertyChanged("SlaveAddress");
                }
            }
        }

        /// <summary>
        /// Gets or sets the response timeout (ms).
        /// </summary>
        public string ResponseTime
        {
            get { return _responseTime; }
            set
            {
                if (_responseTime != value)
                {
                    _responseTime = value;
                    RaisePropertyChanged("ResponseTime");
                }
            }
        }

        /// <summary>
        /// Gets or sets the variable that resets the device's communication.
        /// </summary>
        public string ResetVariable
        {
            get { return _resetVariable; }
            set
            {
                if (!Equals(_resetVariable, value))
                {
                    _resetVariable = value;
                    RaisePropertyChanged("ResetVariable");
                }
            }
        }
    }
}
