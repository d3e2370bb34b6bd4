using System;

namespace JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog
{
    /// <summary>
    /// The configurations in which an I/O scanner device of the catalogue may be scanned.
    /// </summary>
    [Flags]
    public enum DeviceSupportedConfiguration
    {
        /// <summary>No configuration.</summary>
        None = 0,

        /// <summary>Scanned over a serial line.</summary>
        SerialLine = 1,

        /// <summary>Scanned over Ethernet.</summary>
        Ethernet = 2,

        /// <summary>Every configuration.</summary>
        All = SerialLine | Ethernet
    }
}
