using System;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects
{
    /// <summary>
    /// The status word of an analog channel (%IWS / %QWS beside %IW / %QW).
    /// </summary>
    [Serializable]
    public class AnalogIoStatus : BasePlcObject
    {
        private int? _value;

        /// <summary>
        /// Creates an empty status (used by the serializer).
        /// </summary>
        public AnalogIoStatus()
        {
        }

        /// <summary>
        /// Creates the status word of the channel: its address is the channel's with an S after
        /// the word letter ("%IW1.2" gives "%IWS1.2").
        /// </summary>
        public AnalogIoStatus(AnalogIO channel)
        {
            if (channel != null && !string.IsNullOrEmpty(channel.Address) && channel.Address.Length > 3)
            {
                Address = channel.Address.Substring(0, 3) + "S" + channel.Address.Substring(3);
            }
        }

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
        /// Takes symbol and comment of another status word.
        /// </summary>
        public void Load(AnalogIoStatus source)
        {
            if (source != null)
            {
                LoadSymbolAndComment(source);
            }
        }
    }
}
