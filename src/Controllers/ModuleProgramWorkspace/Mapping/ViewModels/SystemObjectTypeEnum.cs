using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    /// <summary>
    /// Enum for the System type object
    /// </summary>
    public enum SystemObjectTypeEnum
    {
        /// <summary>
        /// System bits
        /// </summary>
        Bits = 0,

        /// <summary>
        /// System words
        /// </summary>
        Words = 1,
    }
}
