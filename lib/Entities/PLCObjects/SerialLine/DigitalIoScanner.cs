using System;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine
{
    /// <summary>
    /// A bit exchanged by an I/O scanner (%IN / %QN).
    /// </summary>
    [Serializable]
    public class DigitalIoScanner : BasePlcObject
    {
        private string _channel;
        private bool? _value;
        private short _fallbackValue;

        /// <summary>
        /// Gets or sets the channel the bit belongs to.
        /// </summary>
        public string Channel
        {
            get { return _channel; }
            set
            {
                if (!Equals(_channel, value))
                {
                    _channel = value;
                    RaisePropertyChanged("Channel");
                }
            }
        }

        /// <summary>
        /// Gets or sets the monitored value.
        /// </summary>
        public bool? Value
        {
            get { return _value; }
            set
            {
                if (!Equals(_value, value))
                {
                    _value = value;
                    RaisePropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// Gets or sets the value the bit takes when the link is lost.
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
    }
}
