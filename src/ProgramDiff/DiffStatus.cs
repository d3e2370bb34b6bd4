namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff
{
    /// <summary>
    /// Match or nomatch with a threshold
    /// </summary>
    internal enum DiffStatus
    {
        /// <summary>
        /// Value is matched
        /// </summary>
        Matched = 1,

        /// <summary>
        /// Value is unmatched
        /// </summary>
        NoMatch = -1,

        /// <summary>
        /// Initial state
        /// </summary>
        Unknown = -2,
    }
}
