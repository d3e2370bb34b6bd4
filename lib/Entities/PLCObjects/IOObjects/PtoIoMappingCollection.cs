using System;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects
{
    /// <summary>
    /// The I/O mappings of the pulse generators of a controller, one for each generator and type.
    /// </summary>
    [Serializable]
    public class PtoIoMappingCollection
    {
        /// <summary>
        /// Gets or sets the mappings.
        /// </summary>
        public List<PulseTrainOutputMapping> PtoMappings { get; set; } = new List<PulseTrainOutputMapping>();
    }
}
