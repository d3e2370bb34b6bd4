namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff
{
    /// <summary>
    /// Available level for the diff engine
    /// </summary>
    public enum DiffEngineLevel
    {
        /// <summary>
        /// Optimize the diff engent for a fast comparaison
        /// </summary>
        FastImperfect = 0,

        /// <summary>
        /// Optimize the diff engent for a fast an efficient comparaison
        /// </summary>
        Medium,

        /// <summary>
        /// Optimize the diff engent for a slow but perfect comparaison
        /// </summary>
        SlowPerfect,
    }
}
