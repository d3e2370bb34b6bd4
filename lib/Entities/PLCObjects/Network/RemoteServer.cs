using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network
{
    /// <summary>
    /// A Modbus TCP server scanned by the controller: an I/O scanner device reached by its IP
    /// address instead of a serial slave number.
    /// </summary>
    public class RemoteServer : SerialLineIoScannerDeviceEntity
    {
        private string _slaveAddress;
        private string _channelUnitId;
        private string _initRequestUnitId;
        private string _responseTime;

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteServer"/> class.
        /// </summary>
        public RemoteServer()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteServer"/> class with the given modules.
        /// </summary>
        public RemoteServer(IEnumerable<ModuleExtensionObject> modulesExtensionObject)
            : base(modulesExtensionObject)
        {
        }

        /// <summary>
        /// Gets or sets the IP address of the server.
        /// </summary>
        public new string SlaveAddress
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
        /// Gets or sets the Modbus unit id of the channels.
        /// </summary>
        public string ChannelUnitId
        {
            get { return _channelUnitId; }
            set
            {
                if (_channelUnitId != value)
                {
                    _channelUnitId = value;
                    RaisePropertyChanged("ChannelUnitId");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Modbus unit id of the init requests.
        /// </summary>
        public string InitRequestUnitId
        {
            get { return _initRequestUnitId; }
            set
            {
                if (_initRequestUnitId != value)
                {
                    _initRequestUnitId = value;
                    RaisePropertyChanged("InitRequestUnitId");
                }
            }
        }

        /// <summary>
        /// Gets or sets the response timeout (ms) as written in the configuration.
        /// </summary>
        public new string ResponseTime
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
    }
}
