namespace JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog
{
    /// <summary>
    /// The configurations in which an I/O scanner device of the catalogue may be scanned.
    /// </summary>
    public enum DeviceSupportedConfiguration
    {
        /// <summary>Every configuration.</summary>
        All = 0,

        /// <summary>Scanned over a serial line.</summary>
        SerialLine = 1,

        /// <summary>Scanned over Ethernet (Modbus TCP).</summary>
        Ethernet = 2
    }
}
