using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects
{
    /// <summary>
    /// The I/O mapping of one pulse generator of a controller for one of its types.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(PtoMapping)), XmlInclude(typeof(PlsMapping)), XmlInclude(typeof(PwmMapping)), XmlInclude(typeof(FreqGenMapping))]
    public abstract class PulseTrainOutputMapping
    {
        /// <summary>
        /// Gets or sets the generator type the mapping is for.
        /// </summary>
        public PtoTypeEnum Type { get; set; }

        /// <summary>
        /// Gets or sets the index of the generator.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets the global index of the generator that shares its outputs with this one.
        /// </summary>
        public int SharedIndex { get; set; }

        /// <summary>
        /// Gets or sets the identifiers of the mapping properties the catalogue gives for this generator.
        /// </summary>
        public List<string> Properties { get; set; } = new List<string>();
    }
}
