namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel
{
    /// <summary>
    /// How strings end in memory.
    /// </summary>
    public enum StringEndChars
    {
        /// <summary>No end character.</summary>
        None = 0,
        /// <summary>No end character.</summary>
        NoEndChar = None,
        /// <summary>An end character.</summary>
        EndChar = 1,
        /// <summary>An end character.</summary>
        EndChars = EndChar,
        /// <summary>Strings end with a 0 character.</summary>
        EndChar0 = EndChar,
        /// <summary>Strings end with a 0 character and carry their length.</summary>
        EndChars0Length = 2
    }
}
