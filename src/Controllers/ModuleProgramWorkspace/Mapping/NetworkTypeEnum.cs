using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping
{
    /// <summary>
    /// Enum for configuration network element
    /// </summary>
    public enum NetworkTypeEnum
    {
        /// <summary>
        /// Input Assembly row
        /// </summary>
        InputAssembly = 0,

        /// <summary>
        /// Output Assembly row
        /// </summary>
        OutputAssembly = 1,

        /// <summary>
        /// Input Register row
        /// </summary>
        InputRegister = 2,

        /// <summary>
        /// Holding Register row
        /// </summary>
        HoldingRegister = 3,
    }
}
