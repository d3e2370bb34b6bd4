namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff
{
    /// <summary>
    /// Define what type of modification is needed in the il code
    /// </summary>
    public enum ModificationType
    {
        /// <summary>
        /// Insert a new line of IL code...
        /// </summary>
        Insert,

        /// <summary>
        /// Replace an existing line of IL code
        /// </summary>
        Replace,

        /// <summary>
        /// Delete an existing line of IL
        /// </summary>
        Delete,
    }
}
