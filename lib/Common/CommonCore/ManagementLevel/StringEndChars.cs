namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel
{
    /// <summary>
    /// How strings end in memory (bits 1-2 of the controller's global flags).
    /// </summary>
    public enum StringEndChars
    {
        /// <summary>No end character.</summary>
        None = 0,
        /// <summary>No end character.</summary>
        NoEndChar = None,
        /// <summary>The string ends with a 0 character.</summary>
        EndChar0 = 1,
        /// <summary>The string ends with a 0 character and carries its length.</summary>
        EndChars0Length = 2
    }
}
