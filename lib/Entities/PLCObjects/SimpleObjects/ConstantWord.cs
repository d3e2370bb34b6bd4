using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects
{
    /// <summary>
    /// A constant word (%KW).
    /// </summary>
    [Serializable]
    public class ConstantWord : ConstantObject
    {
        private short _value;

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public short Value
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
