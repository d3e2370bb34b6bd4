using System;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities
{
    /// <summary>
    /// Base of a controller device: its Ethernet port and its second serial line.
    /// </summary>
    [Serializable]
    public class ControllerBaseObject : DeviceObject
    {
        private EthernetEntity _ethernetConfiguration = new EthernetEntity();
        private SerialLineEntity _additionalSerialLineConfiguration;

        /// <summary>
        /// Gets or sets the Ethernet port configuration.
        /// </summary>
        public EthernetEntity EthernetConfiguration
        {
            get { return _ethernetConfiguration; }
            set
            {
                if (!Equals(_ethernetConfiguration, value))
                {
                    _ethernetConfiguration = value;
                    RaisePropertyChanged("EthernetConfiguration");
                }
            }
        }

        /// <summary>
        /// Gets or sets the configuration of the second embedded serial line.
        /// </summary>
        public SerialLineEntity AdditionalSerialLineConfiguration
        {
            get { return _additionalSerialLineConfiguration; }
            set
            {
                if (!Equals(_additionalSerialLineConfiguration, value))
                {
                    _additionalSerialLineConfiguration = value;
                    RaisePropertyChanged("AdditionalSerialLineConfiguration");
                }
            }
        }
    }
}
