using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects
{
    /// <summary>
    /// Motion capabilities of a controller's pulse train outputs.
    /// </summary>
    [Serializable]
    public class PtoConfiguration
    {
        /// <summary>
        /// Gets or sets how many motion task tables (%MT) the controller holds.
        /// </summary>
        public int MotionTaskTableMax { get; set; }
    }
}
