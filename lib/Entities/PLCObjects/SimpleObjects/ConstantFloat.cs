using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects
{
    /// <summary>
    /// A constant float (%KF).
    /// </summary>
    [Serializable]
    public class ConstantFloat : ConstantObject
    {
        private float _value;

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public float Value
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
