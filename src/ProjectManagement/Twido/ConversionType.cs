namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido
{
    /// <summary>
    /// Type of conversion
    /// </summary>
    public enum ConversionType
    {
        /// <summary>
        /// To remove
        /// </summary>
        Removed,

        /// <summary>
        /// To move to another address
        /// </summary>
        Moved,

        /// <summary>
        /// To modified
        /// </summary>
        Modified
    }
}
