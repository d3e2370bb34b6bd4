namespace JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog
{
    /// <summary>
    /// Names of the detail fields of a catalogue device read through <see cref="CatalogHelper.GetDetailFieldValue"/>.
    /// The catalogue file names each detail field exactly as this enumeration does.
    /// </summary>
    public enum DetailFields
    {
        /// <summary>Whether the controller's fast counters are supported ("true"/"false").</summary>
        Cpu_HighSpeedCounter_Fast_Support,

        /// <summary>Whether the high-speed counters' phase inputs may be interconnected.</summary>
        Cpu_HighSpeedCounter_PhaseConnector_Interconnection_Support,

        /// <summary>Whether the high-speed counters support the preset/catch (prelatch) function.</summary>
        Cpu_HighSpeedCounter_Prelatch_Support,

        /// <summary>Whether the high-speed counters support the CW/CCW mode.</summary>
        CwCcw,

        /// <summary>Whether the high-speed counters support the one-shot mode.</summary>
        OneShot,

        /// <summary>Whether the high-speed counters support the modulo loop mode.</summary>
        ModuloLoopMode,

        /// <summary>Unit of the resistance values of analog channels.</summary>
        PhysicalUnitResistanceValue,

        /// <summary>Unit of the temperature values of analog channels.</summary>
        PhysicalUnitTemperatureValue,

        /// <summary>Unit of the sensitivity values of analog channels.</summary>
        PhysicalUnitSensitivityValue,

        /// <summary>Unit of the input filter of analog channels.</summary>
        PhysicalUnitInputFilterValue,

        /// <summary>Whether the counters support the fast up/down mode.</summary>
        fastUpDown,

        /// <summary>Whether the quadrature counters support saturation.</summary>
        saturationQuad,

        /// <summary>Whether the quadrature inputs are for an encoder only.</summary>
        encoderOnlyQuad
    }
}
