namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// Function of a fast counter (%FC).
    /// </summary>
    public enum FastCounterConfigurationEnum
    {
        /// <summary>None.</summary>
        None,

        /// <summary>Up counter.</summary>
        UpCounter,

        /// <summary>Down counter.</summary>
        DownCounter,

        /// <summary>Freq.</summary>
        Freq,

        /// <summary>Period.</summary>
        Period
    }
}
