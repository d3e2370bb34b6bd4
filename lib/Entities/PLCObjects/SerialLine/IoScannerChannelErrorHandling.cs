namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine
{
    /// <summary>
    /// What a channel's inputs take when the device does not answer.
    /// </summary>
    public enum IoScannerChannelErrorHandling
    {
        /// <summary>The inputs keep their last value.</summary>
        KeepLastValue = 0,
        /// <summary>The inputs take their fallback value.</summary>
        UseErrorValue = 1
    }
}
