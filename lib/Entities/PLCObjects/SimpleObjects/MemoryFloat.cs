using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects
{
    /// <summary>
    /// A memory float (%MF); its value is known while monitoring.
    /// </summary>
    [Serializable]
    public class MemoryFloat : MemoryObject
    {
        private float? _value;

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public float? Value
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
