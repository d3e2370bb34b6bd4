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
    }
}
