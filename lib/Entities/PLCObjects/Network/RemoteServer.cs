using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network
{
    /// <summary>
    /// A device scanned by the Modbus TCP I/O scanner: its IP address is the slave address, and it is reached
    /// under a unit id for its channels and one for its init requests.
    /// </summary>
    [Serializable]
    public class RemoteServer : SerialLineIoScannerDeviceEntity
    {
        private string _initRequestUnitId;
        private string _channelUnitId;

        /// <summary>
        /// Creates a device without modules.
        /// </summary>
        public RemoteServer()
        {
        }

        /// <summary>
        /// Creates a device with the given extension modules (a bus coupler's modules).
        /// </summary>
        public RemoteServer(IEnumerable<ModuleExtensionObject> modulesExtensionObject)
            : base(modulesExtensionObject)
        {
        }

        /// <summary>
        /// Gets or sets the Modbus unit id the init requests are sent to.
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
        /// Gets or sets the Modbus unit id the channels exchange with.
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
    }
}
