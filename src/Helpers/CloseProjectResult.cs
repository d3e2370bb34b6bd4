namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    /// <summary>
    /// Result of a close requested by an external application.
    /// </summary>
    public enum CloseProjectResult
    {
        /// <summary>
        /// The project may be closed.
        /// </summary>
        Ok = 0,

        /// <summary>
        /// An operation (download …) is in progress: the project is not closed.
        /// </summary>
        NotClosedDueDownLoadInProgress = 1
    }
}
