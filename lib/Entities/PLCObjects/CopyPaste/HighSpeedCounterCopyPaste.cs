using System;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.CopyPaste
{
    /// <summary>
    /// A high speed counter on the clipboard.
    /// </summary>
    [Serializable]
    public class HighSpeedCounterCopyPaste : BaseEntity
    {
        private HighSpeedCounter _highSpeedCounter;
        private string _reference;

        /// <summary>
        /// Gets or sets the counter.
        /// </summary>
        public HighSpeedCounter HighSpeedCounter
        {
            get { return _highSpeedCounter; }
            set
            {
                if (!Equals(_highSpeedCounter, value))
                {
                    _highSpeedCounter = value;
                    RaisePropertyChanged("HighSpeedCounter");
                }
            }
        }

        /// <summary>
        /// Gets or sets the catalogue reference of the device the configuration was copied from.
        /// </summary>
        public string Reference
        {
            get { return _reference; }
            set
            {
                if (_reference != value)
                {
                    _reference = value;
                    RaisePropertyChanged("Reference");
                }
            }
        }
    }
}
