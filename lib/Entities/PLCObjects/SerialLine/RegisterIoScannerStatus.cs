using System;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine
{
    /// <summary>
    /// A status word of an I/O scanner channel or device.
    /// </summary>
    [Serializable]
    public class RegisterIoScannerStatus : BasePlcObject
    {
        private short? _value;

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
    }
}
