using System;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.CopyPaste
{
    /// <summary>
    /// A pulse generator on the clipboard.
    /// </summary>
    [Serializable]
    public class PulseTrainOutputCopyPaste : BaseEntity
    {
        private PulseTrainOutput _pulseTrainOutput;

        /// <summary>
        /// Gets or sets the pulse generator.
        /// </summary>
        public PulseTrainOutput PulseTrainOutput
        {
            get { return _pulseTrainOutput; }
            set
            {
                if (!Equals(_pulseTrainOutput, value))
                {
                    _pulseTrainOutput = value;
                    RaisePropertyChanged("PulseTrainOutput");
                }
            }
        }
    }
}
