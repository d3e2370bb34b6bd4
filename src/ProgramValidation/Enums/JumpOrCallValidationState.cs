namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums
{
    /// <summary>
    /// Enumeration defining the jump or call validation state.
    /// </summary>
    public enum JumpOrCallValidationState
    {
        /// <summary>
        /// Valid state.
        /// </summary>
        Valid,

        /// <summary>
        /// Missing label or subroutine.
        /// </summary>
        MissingLabelOrSubroutine,

        /// <summary>
        /// Inexistant label or subroutine.
        /// </summary>
        InexistantLabelOrSubroutine,

        /// <summary>
        /// Subroutine already used.
        /// </summary>
        SubroutineAlreadyUsed,

        /// <summary>
        /// Nested subroutine.
        /// </summary>
        NestedSubroutine,

        /// <summary>
        /// Subroutine in JMPC/N not allowed
        /// </summary>
        SubroutineInJumpcn,

        /// <summary>
        /// Jump/JumpCn instructions can not use a SR_ inside a UDF pou
        /// </summary>
        SubroutineUsingInUdfPou
    }
}
