namespace JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog
{
    /// <summary>
    /// The kind of a catalogue entry, read from the "Kind" attribute of a device in the catalogue file.
    /// </summary>
    public enum DeviceKind
    {
        /// <summary>Unknown kind.</summary>
        None = 0,

        /// <summary>A logic controller of the main family.</summary>
        Cpu = 1,

        /// <summary>A logic controller of the second family (HMI controller).</summary>
        XintuCpu = 2,

        /// <summary>A cartridge plugged into a controller.</summary>
        Cartridge = 3,

        /// <summary>An I/O expansion module.</summary>
        Module = 4,

        /// <summary>A bus expander (transmitter/receiver) module.</summary>
        Expander = 5,

        /// <summary>A bus coupler heading remote expansion modules.</summary>
        BusCoupler = 6,

        /// <summary>A modem connected to a serial line.</summary>
        Modem = 7
    }
}
