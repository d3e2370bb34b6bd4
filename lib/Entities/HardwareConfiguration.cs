using System;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

namespace JaldeMex.Automation.SoMachineBasic.Entities
{
    /// <summary>
    /// The hardware side of a project: the controller and what is plugged on it.
    /// </summary>
    [Serializable]
    public class HardwareConfiguration : BaseEntity
    {
        private PlcEntity _plc = new PlcEntity();

        /// <summary>
        /// Gets or sets the controller configuration.
        /// </summary>
        public PlcEntity Plc
        {
            get { return _plc; }
            set
            {
                if (!Equals(_plc, value))
                {
                    _plc = value;
                    RaisePropertyChanged("Plc");
                }
            }
        }
    }
}
