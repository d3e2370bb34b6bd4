using System;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine
{
    /// <summary>
    /// A word exchanged by an I/O scanner (%IWN / %QWN).
    /// </summary>
    [Serializable]
    public class RegisterIoScanner : BasePlcObject
    {
        private string _channel;
        private short? _value;
        private short _fallbackValue;

        /// <summary>
        /// Gets or sets the channel the word belongs to.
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
        public short? Value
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
    }
}
