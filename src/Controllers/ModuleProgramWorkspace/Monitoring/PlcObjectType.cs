namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Monitoring
{
    /// <summary>
    /// The type of PLC object
    /// </summary>
    public enum PlcObjectType
    {
        /// <summary>
        /// Analog word
        /// </summary>
        Analog = 0,

        /// <summary>
        /// Discret bit
        /// </summary>
        Discrete = 1,

        /// <summary>
        /// Enumeration type, for instance : Step Counter %SCi.V 
        /// </summary>
        Enumeration = 2,
    }
}
