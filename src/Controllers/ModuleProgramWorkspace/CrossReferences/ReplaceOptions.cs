namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.CrossReferences
{
    /// <summary>
    /// Enum the contains the replace options.
    /// </summary>
    public enum ReplaceOptions
    {
        /// <summary>
        /// Replace all.
        /// </summary>
        All = 0,

        /// <summary>
        /// Replace selected lines.
        /// </summary>
        SelectedResults = 1
    }
}
