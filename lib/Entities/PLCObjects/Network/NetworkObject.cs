using System;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network
{
    /// <summary>
    /// A word exchanged on Ethernet (Modbus TCP register or EtherNet/IP assembly word).
    /// </summary>
    [Serializable]
    public class NetworkObject : BasePlcObject
    {
        private int? _value;
        private short _fallbackValue;

        /// <summary>
        /// Gets or sets the monitored value.
        /// </summary>
        public int? Value
        {
            get { return _value; }
            set
            {
                if (_value != value)
                {
                    _value = value;
                    RaisePropertyChanged("Value", false, true);
                }
            }
        }

        /// <summary>
        /// Gets or sets the value the word takes when the link is lost.
        /// </summary>
        public short FallbackValue
        {
            get { return _fallbackValue; }
            set
            {
                if (_fallbackValue != value)
                {
                    _fallbackValue = value;
                    RaisePropertyChanged("FallbackValue");
                }
            }
        }

        /// <summary>
        /// A word with a fallback value is a configured word.
        /// </summary>
        public override bool IsConfigurationByDefault()
        {
            return _fallbackValue == 0;
        }
    }
}
