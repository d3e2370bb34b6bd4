namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums
{
    /// <summary>
    /// Functional mode of the digital I/O of a module.
    /// </summary>
    public enum DIOFunctionalMode
    {
        /// <summary>Standard mode, the default of a module.</summary>
        Normal = 0,
        /// <summary>Same as Normal: NPN or PNP source, the default of a module.</summary>
        NPNOrPNPSource = Normal,
        /// <summary>Positive logic (sink inputs).</summary>
        PositiveLogic = 1,
        /// <summary>All channels used as inputs.</summary>
        Input = 2,
        /// <summary>Outputs independent, with a hold-up time.</summary>
        Independent = 3
    }
}
