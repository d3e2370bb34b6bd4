namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace
{
    /// <summary>
    /// Limits of the remote graphic terminal.
    /// </summary>
    public static class DisplayConstant
    {
        /// <summary>
        /// Number of parameters a page can be given when it is opened (page parameters 1 to 5).
        /// </summary>
        public const int MaxPageParameter = 5;
    }
}
