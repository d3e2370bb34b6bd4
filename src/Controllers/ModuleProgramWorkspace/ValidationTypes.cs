using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    /// <summary>
    /// bit flag enum for validation types
    /// </summary>
    [Flags]
    public enum ValidationTypes
    {
        /// <summary>
        /// none
        /// </summary>
        None = 0,

        /// <summary>
        /// symbol
        /// </summary>
        Symbol = 1 << 0,

        /// <summary>
        /// descriptor
        /// </summary>
        Descriptor = 1 << 1,

        /// <summary>
        /// label or subroutine
        /// </summary>
        LabelOrSubroutine = 1 << 2,

        /// <summary>
        /// events
        /// </summary>
        Events = 1 << 3,

        /// <summary>
        /// all
        /// </summary>
        All = 1 << 4,

        /// <summary>
        /// Generate only error message of pou and rung validation
        /// </summary>
        PouAndRung = 1 << 5
    }
}
