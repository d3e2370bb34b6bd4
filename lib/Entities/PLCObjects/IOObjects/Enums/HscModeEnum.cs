namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums
{
    /// <summary>
    /// Counting mode of a high speed counter.
    /// </summary>
    public enum HscModeEnum
    {
        /// <summary>None.</summary>
        None = 0,
        /// <summary>None.</summary>
        DISABLED = None,
        /// <summary>Normal.</summary>
        Normal = 1,
        /// <summary>OneShot.</summary>
        OneShot = 2,
        /// <summary>Modulo.</summary>
        Modulo = 3,
        /// <summary>ModuloLoop.</summary>
        ModuloLoop = 4,
        /// <summary>Dual.</summary>
        Dual = 5,
        /// <summary>PulseUp.</summary>
        PulseUp = 6,
        /// <summary>PulseDown.</summary>
        PulseDown = 7,
        /// <summary>PulseBoth.</summary>
        PulseBoth = 8,
        /// <summary>PERIODIC_PULSE_MEASUREMENT.</summary>
        PERIODIC_PULSE_MEASUREMENT = 9
    }
}
