namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.Main
{
    /// <summary>
    /// Reason why undo/redo actions are suspended.
    /// </summary>
    public enum SuspendReason
    {
        /// <summary>
        /// Undo/redo is not suspended.
        /// </summary>
        None = 0
    }
}
