namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation
{
    // TMU-2192
    /// <summary>
    /// Enum defining the type of Multi operand device usage error
    /// </summary>
    public enum AddressErrorType
    {
        // TMU-2192 
        // if a discret io is used in multiple parameters in multi-operand function inside UFDB
        /// <summary>
        /// Allowed
        /// </summary>
        Allowed = 0,

        /// <summary>
        /// DiscretIoMultipleUsage
        /// </summary>
        DiscretIoMultipleUsage = 1,

        /// <summary>
        /// MotionTaskTableMultipleUsage
        /// </summary>
        MotionTaskTableMultipleUsage = 2,

        /// <summary>
        /// MemoryWordMultiOperandOnlineNotAllocated
        /// </summary>
        MemoryWordMultiOperandOnlineNotAllocated = 3,

        /// <summary>
        /// A UDF object used outside the UDF pou that defines it.
        /// </summary>
        OutOfUdfPouUsing = 4,

        /// <summary>
        /// A UDFB pou has more instances than allowed.
        /// </summary>
        TooMuchUdfbInstance = 5,
    }
}
