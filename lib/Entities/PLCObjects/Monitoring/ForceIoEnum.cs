namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Monitoring
{
    /// <summary>
    /// Forcing state of an I/O.
    /// </summary>
    public enum ForceIoEnum
    {
        /// <summary>NotForced.</summary>
        NotForced = 0,
        /// <summary>NotForced.</summary>
        NonForced = NotForced,
        /// <summary>NotForced.</summary>
        None = NotForced,
        /// <summary>ForceTrue.</summary>
        ForceTrue = 1,
        /// <summary>ForceFalse.</summary>
        ForceFalse = 2
    }
}
