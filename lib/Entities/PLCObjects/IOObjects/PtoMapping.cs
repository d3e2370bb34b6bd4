using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects
{
    /// <summary>
    /// The I/O mapping of a pulse train output (PTO): its two outputs in pulse/direction and CW/CCW modes,
    /// and its reference, Z-phase and probe inputs.
    /// </summary>
    [Serializable]
    public class PtoMapping : PulseTrainOutputMapping
    {
        /// <summary>
        /// Gets or sets the first output in pulse/direction mode.
        /// </summary>
        [PropertyIdentifier("PulseDirectionFirstOutputMapping")]
        public PropertyMapping PulseDirectionFirstOutputMapping { get; set; }

        /// <summary>
        /// Gets or sets the second output in pulse/direction mode.
        /// </summary>
        [PropertyIdentifier("PulseDirectionSecondOutputMapping")]
        public PropertyMapping PulseDirectionSecondOutputMapping { get; set; }

        /// <summary>
        /// Gets or sets the first output in CW/CCW mode.
        /// </summary>
        [PropertyIdentifier("CwCcwFirstOutputMapping")]
        public PropertyMapping CwCcwFirstOutputMapping { get; set; }

        /// <summary>
        /// Gets or sets the second output in CW/CCW mode.
        /// </summary>
        [PropertyIdentifier("CwCcwSecondOutputMapping")]
        public PropertyMapping CwCcwSecondOutputMapping { get; set; }

        /// <summary>
        /// Gets or sets the reference input.
        /// </summary>
        [PropertyIdentifier("RefInputMapping")]
        public PropertyMapping RefInputMapping { get; set; }

        /// <summary>
        /// Gets or sets the Z-phase input.
        /// </summary>
        [PropertyIdentifier("ZPhaseInputMapping")]
        public PropertyMapping ZPhaseInputMapping { get; set; }

        /// <summary>
        /// Gets or sets the probe input.
        /// </summary>
        [PropertyIdentifier("ProbeInputMapping")]
        public PropertyMapping ProbeInputMapping { get; set; }
    }
}
