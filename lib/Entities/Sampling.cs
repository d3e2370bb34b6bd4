using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;

namespace JaldeMex.Automation.SoMachineBasic.Entities
{
    /// <summary>
    /// A sampling period of an analog channel type.
    /// </summary>
    public class Sampling
    {
        /// <summary>
        /// The value the configuration stores for this sampling.
        /// </summary>
        public DynamiqueEnumType ValueSampling { get; set; }
    }
}
