namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums
{
    /// <summary>
    /// Enumeration which defines the comparison block validation states.
    /// </summary>
    [System.Flags]
    public enum ComparisonBlockValidationStates
    {
        /// <summary>
        /// Valid state.
        /// </summary>
        Valid = 1 << 0,

        /// <summary>
        /// Inexistant descriptor.
        /// </summary>
        InexistantDescriptor = 1 << 1,

        /// <summary>
        /// Invalid descriptor.
        /// </summary>
        InvalidDescriptor = 1 << 2,

        /// <summary>
        /// Invalid comparison expression.
        /// </summary>
        InvalidComparisonExpression = 1 << 3
    }
}
