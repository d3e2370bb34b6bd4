namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff
{
    /// <summary>
    /// Defines the state of the result span by the diff algorithme
    /// </summary>
    public enum DiffResultSpanStatus
    {
        /// <summary>
        /// no diff, list match
        /// </summary>
        NoChange = 0,

        /// <summary>
        /// Content of the source list is modified with the destination list with the same counter
        /// </summary>
        Replace = 1,

        /// <summary>
        /// Content in destination index
        /// </summary>
        DeleteSource = 2,

        /// <summary>
        /// Content is added into the destination list
        /// </summary>
        AddDestination = 3,
    }
}
