using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects
{
    /// <summary>
    /// The I/O mapping of a pulse (PLS) generator: its output.
    /// </summary>
    [Serializable]
    public class PlsMapping : PulseTrainOutputMapping
    {
        /// <summary>
        /// Gets or sets the output of the generator.
        /// </summary>
        [PropertyIdentifier("PlsOutputMapping")]
        public PropertyMapping PlsOutputMapping { get; set; }
    }
}
