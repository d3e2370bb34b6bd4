using System;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Tools;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects
{
    /// <summary>
    /// A memory word (%MW); its value is known while monitoring.
    /// </summary>
    [Serializable]
    public class MemoryWord : MemoryObject, IMonitorableSingleObject
    {
        private short? _value;

        /// <summary>
        /// Gets or sets the value.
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
    }
}
