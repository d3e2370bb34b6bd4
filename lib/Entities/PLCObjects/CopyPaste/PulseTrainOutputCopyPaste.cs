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
        private string _reference;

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
