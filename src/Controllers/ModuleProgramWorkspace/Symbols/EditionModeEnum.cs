namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Symbols
{
    /// <summary>
    /// Enum of the edition mode available
    /// </summary>
    public enum EditionModeEnum
    {
        /// <summary>
        /// Symbol edition mode
        /// </summary>
        Symbol,

        /// <summary>
        /// Address edition mode
        /// </summary>
        Address
    }
}
