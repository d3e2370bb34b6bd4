using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects
{
    /// <summary>
    /// The I/O mapping of a frequency generator: its output.
    /// </summary>
    [Serializable]
    public class FreqGenMapping : PulseTrainOutputMapping
    {
        /// <summary>
        /// Gets or sets the output of the generator.
        /// </summary>
        [PropertyIdentifier("FreqGenOutputMapping")]
        public PropertyMapping FreqGenOutputMapping { get; set; }
    }
}
