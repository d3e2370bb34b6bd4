namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore
{
    /// <summary>
    /// How a reported progress is applied to the progress bar.
    /// </summary>
    public enum ProgressMode
    {
        /// <summary>The percentage is the new value.</summary>
        Normal = 0,
        /// <summary>The percentage replaces the current value.</summary>
        Replace = 0,
        /// <summary>The percentage is added to the current value.</summary>
        Increase = 1
    }
}
