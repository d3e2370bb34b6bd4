namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums
{
    /// <summary>
    /// Enumeration which defines the loops or condition validation states.
    /// </summary>
    public enum LoopsOrConditionsValidationState
    {
        /// <summary>
        /// Valid state.
        /// </summary>
        Valid = 1 << 0,

        /// <summary>
        /// Invalid descriptor.
        /// </summary>
        InvalidDescriptor = 1 << 1,

        /// <summary>
        /// Out of bound index error.
        /// </summary>
        OutOfBoundIndexError = 1 << 2,

        // Start of Halcyon packet : TMU-829
        // HLC218394: FunctionnalLevelError: Not yet compatible with SoMachinemotion or already obsolete for SoMachine
        /// <summary>
        /// Functionnal level error.
        /// </summary>
        FunctionnalLevelError = 1 << 3,
        // End of Halcyon packet : TMU-829
    }
}
