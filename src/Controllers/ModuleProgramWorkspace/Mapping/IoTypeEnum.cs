using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping
{
    /// <summary>
    /// Enum for Device IO configuration
    /// </summary>
    public enum IoTypeEnum
    {
        /// <summary>
        /// Integrated input Bit
        /// </summary>
        DigitalInput = 0,

        /// <summary>
        /// Integrated Output Bit
        /// </summary>
        DigitalOutput = 1,

        /// <summary>
        /// Integrated Input Word
        /// </summary>
        AnalogInput = 2,

        /// <summary>
        /// Integrated Output Word
        /// </summary>
        AnalogOutput = 3,
    }
}
