namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff
{
    /// <summary>
    /// Indicate the progress that an IL program compare operation has made
    /// </summary>
    public enum ModificationProgress
    {
        /// <summary>
        /// Initial value
        /// </summary>
        None,

        /// <summary>
        /// First line of change
        /// </summary>
        First,

        /// <summary>
        /// Line in between the first and the last line of change
        /// </summary>
        InProgress,

        /// <summary>
        /// End of list line
        /// </summary>
        Last,

        /// <summary>
        /// Navigate over rungs and if only one delete a rung
        /// </summary>
        FirstDeleteRung
    }
}
