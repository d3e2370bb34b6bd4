namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums
{
    /// <summary>
    /// Functional mode of the digital I/O of a module.
    /// </summary>
    public enum DIOFunctionalMode
    {
        /// <summary>Standard mode.</summary>
        Normal = 0,
        /// <summary>Standard mode.</summary>
        Independent = Normal,
        /// <summary>Positive logic (sink inputs).</summary>
        PositiveLogic = 1,
        /// <summary>All channels used as inputs.</summary>
        Input = 2,
        /// <summary>NPN or PNP source.</summary>
        NPNOrPNPSource = 3
    }
}
