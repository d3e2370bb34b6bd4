using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects
{
    /// <summary>
    /// The I/O mapping of a pulse width modulation (PWM) generator: its output.
    /// </summary>
    [Serializable]
    public class PwmMapping : PulseTrainOutputMapping
    {
        /// <summary>
        /// Gets or sets the output of the generator.
        /// </summary>
        [PropertyIdentifier("PwmOutputMapping")]
        public PropertyMapping PwmOutputMapping { get; set; }
    }
}
