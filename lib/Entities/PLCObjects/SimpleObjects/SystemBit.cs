using System;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Tools;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects
{
    /// <summary>
    /// A system bit (%S); its value is known while monitoring.
    /// </summary>
    [Serializable]
    public class SystemBit : BasePlcObject, IMonitorableSingleObject
    {
        private bool? _value;

        /// <summary>
        /// Gets or sets the value.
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
    }
}
