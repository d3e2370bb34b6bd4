using System;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Tools;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects
{
    /// <summary>
    /// A system word (%SW); its value is known while monitoring.
    /// </summary>
    [Serializable]
    public class SystemWord : BasePlcObject, IMonitorableSingleObject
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

        /// <summary>
        /// Gets the value as an unsigned word (0 while unknown).
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public ushort NonNullableUnsignedValue
        {
            get { return unchecked((ushort)(_value ?? 0)); }
        }
    }
}
