using System;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine
{
    /// <summary>
    /// The Modbus settings of a serial line that talks to a remote display.
    /// </summary>
    [Serializable]
    public class SerialLineDisplayEntity : BaseEntity
    {
        private int _slaveId;
        private Addressing _addressing;
        private TransmissionMode _transmissionMode;

        /// <summary>
        /// Gets or sets the slave address on the line.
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
        /// Gets or sets the addressing of the line (slave or master).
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
        /// Gets or sets the transmission mode of the line.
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
        /// Takes the settings of another display line.
        /// </summary>
        public void Load(SerialLineDisplayEntity source)
        {
            CopySerializedProperties(source);
        }
    }
}
