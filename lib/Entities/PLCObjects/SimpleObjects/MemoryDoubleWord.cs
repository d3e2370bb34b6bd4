using System;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Tools;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects
{
    /// <summary>
    /// A memory double word (%MD); its value is known while monitoring.
    /// </summary>
    [Serializable]
    public class MemoryDoubleWord : MemoryObject, IMonitorableSingleObject
    {
        private int? _value;

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public int? Value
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
    }
}
