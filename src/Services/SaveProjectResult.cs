namespace JaldeMex.Automation.SoMachineBasic.Business.Services
{
    /// <summary>
    /// Result of a project save.
    /// </summary>
    public enum SaveProjectResult
    {
        /// <summary>
        /// The project was saved.
        /// </summary>
        Success = 0,

        /// <summary>
        /// The save failed.
        /// </summary>
        Error = 1,

        /// <summary>
        /// The save was cancelled by the user.
        /// </summary>
        Cancel = 2,

        /// <summary>
        /// The file can't be written (read-only).
        /// </summary>
        CannotSave = 3
    }
}
