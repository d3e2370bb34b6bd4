namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel
{
    /// <summary>
    /// The role of the controller on a Modbus link.
    /// </summary>
    public enum Addressing
    {
        /// <summary>Slave.</summary>
        Slave = 0,
        /// <summary>Master.</summary>
        Master = 1,
        /// <summary>Gateway.</summary>
        Gateway = 2
    }
}
